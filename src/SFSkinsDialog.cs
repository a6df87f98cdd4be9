using UnityEngine;

public class SFSkinsDialog : MonoBehaviour 
{
    
    /// <summary>
    /// <para>Reference to the close button. The actual implementation is being done in the Awake. </para>
    /// </summary>
    public SFTheButton CloseButton;

    public SFSelectedSkinArea SelectedSkinArea;

    public GameObject PowerUpsCrystal;

    public CanvasGroup PowerUpsCanvaGroup;

    public SFGoo PowerUpsGoo;

    // Use this for initialization
    void Awake()
    {
        //add to SFTheButton a possibly customised onClickEvent to now have a single place to modify
        CloseButton.OnClickAction = OnCloseButtonClicked;
    }

    /// <summary>
    /// Shows the skin tutorial only after the main tutorial and after a first skin unlock
    /// (SkinTutorial 1), then sets it to 2 so it never shows again.
    /// </summary>
    void OnEnable()
    {
        if (PlayerPrefs.GetInt("tutorialfinished", 0) == 1 && PlayerPrefs.GetInt("SkinTutorial", 0) == 1)
        {
            SFTutorial.ShowTutorial("TutorialSkinInfo", null, 0, true);
            PlayerPrefs.SetInt("SkinTutorial", 2);
        }
    }

    public void OnCloseButtonClicked()
    {
        // The short delay lets the button's click feedback play before the dialog hides.
        SFTimerManager timerManager = SFTimerManager.GetInstance();
        if (timerManager != null)
        {
            timerManager.AddTimer(0.15f, () => 
                {
                    // Restores the power-ups area that was hidden while this dialog was open; both
                    // branches must stay in step.
                    this.gameObject.SetActive(false);
                    SelectedSkinArea.Enable();
                    PowerUpsCanvaGroup.alpha = 1;
                    PowerUpsCanvaGroup.interactable = true;
                    PowerUpsCanvaGroup.blocksRaycasts = true;
                    PowerUpsGoo.gameObject.SetActive(true);
                    PowerUpsCrystal.SetActive(true);
                }
                ,false);
        }
        else
        { 
                // Without a timer manager the same restore runs at once.
                this.gameObject.SetActive(false);
                SelectedSkinArea.Enable();
                PowerUpsCanvaGroup.alpha = 1;
                PowerUpsCanvaGroup.interactable = true;
                PowerUpsCanvaGroup.blocksRaycasts = true;
                PowerUpsGoo.gameObject.SetActive(true);
                PowerUpsCrystal.SetActive(true);
        }
    }
}
