using UnityEngine;
using UnityEngine.UI;
using LocalizationEditor;

public class SFHealthBar : MonoBehaviour 
{
    /// <summary>
    /// The Unity Slider object
    /// </summary>
    public Slider HealthSlider;

    public Image HealthImage;

    /// <summary>
    /// The color of the slider when the goo is full health
    /// </summary>
    [Header("Start Health")]
    public Color StartColor;

    /// <summary>
    /// The color of the slider when the goo is low on health
    /// </summary>
    [Header("End Health")]
    public Color EndColor;

    /// <summary>
    /// The time to animate the slider to a new health value
    /// </summary>
    public float UpdateDuration = 0.5f;

	// Use this for initialization
	void Start ()
    {
        HealthImage.color = StartColor;
	}

    /// <summary>
    /// Set the starting health value
    /// </summary>
    /// <param name="initialHealth"></param>
    public void SetHealth(float initialHealth)
    {
        // The initial health becomes the maximum, so later values are clamped to the range 0 to
        // initialHealth.
        HealthSlider.maxValue = initialHealth;
        HealthSlider.minValue = 0;
        HealthSlider.value = initialHealth;
    }

    /// <summary>
    /// Animate the health bar towards the new health value
    /// </summary>
    /// <param name="newHealth"></param>
    public void UpdateHealth(float newHealth)
    {
        // make sure the health bar stays within bounds
        if (newHealth < HealthSlider.minValue)
        {
            newHealth = HealthSlider.minValue;
        }
        if (newHealth > HealthSlider.maxValue)
        {
            newHealth = HealthSlider.maxValue;
        }

        // Animates from the displayed value, so a call during a running animation starts from
        // wherever it has reached.
        float startValue = HealthSlider.value;

        // Tweens the slider over UpdateDuration seconds, for example from 80 to 50 in 0.5 s.
        SFTimerManager.GetInstance().AddAnimator(startValue, newHealth, UpdateDuration, (value) => 
            {
                HealthSlider.value = value;
                HealthImage.color = Color.Lerp(EndColor, StartColor, value / HealthSlider.maxValue);
            }, 
            false, 
            0.0f, 
            "default",
            false,
            null);
    }
}
