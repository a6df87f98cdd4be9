using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's goo: a body of tentacle parts with health, collectibles, input and skin colours.
/// </summary>
public class SFGoo : MonoBehaviour
{
    public static Vector3 pos;

    public SFHUD HUD;

    public int CollectibleCount;
    public int TotalCollectibleCount;

    /// <summary>
    /// Stays true while the goo has not been hurt in this level.
    /// </summary>
    public bool Flawless = true;
    public bool HasInput = true;
    public bool PushGoo;

    public int Health;
    public float InjureCooldown = 1f;
    public float RespawnDelay = 1.5f;
    public float MoveForce = 30f;
    public float JumpImpulse = 10f;

    public Color Blob_Color = Color.green;
    public Color Blob_Rim = Color.white;

    SFTentacle[] _parts;
    bool _dead;
    bool _levelEnded;
    bool _inWater;
    bool _skinSet;
    float _lastInjureTime = -100f;
    float _move;
    bool _jump;
    Vector3 _startPos;
    List<int> _usedFingers = new List<int>();

    void Awake()
    {
        _parts = GetComponentsInChildren<SFTentacle>(true);
    }

    void Start()
    {
        if (HUD == null)
        {
            HUD = FindObjectOfType<SFHUD>();
        }
        TotalCollectibleCount = FindObjectsOfType<SFCollectible>().Length;
        Health = SFHUD.CurrentMaxHealthSlots;
        _startPos = transform.position;

        // A checkpoint reached earlier in this level is where the goo comes back; otherwise the
        // level starts now.
        Vector3 checkPoint;
        if (SFCheckPoint.GetLastCheckPoint(out checkPoint))
        {
            MoveTo(checkPoint);
        }
        else
        {
            SFGooGlobals.LevelStartTime = Time.time;
        }

        SFSkinManager skinManager = SFSingleton<SFSkinManager>.Instance;
        // A goo whose skin another part set (a picker, a skin box) keeps it.
        if (!_skinSet && skinManager != null && skinManager.GetCurrentSkin() != null)
        {
            SetGooSkin(skinManager.GetCurrentSkin());
        }
        UpdateHearts();
        pos = GetAveragePos();
    }

    void Update()
    {
        pos = GetAveragePos();
        _move = 0f;
        if (!HasInput || _dead || HUD == null || HUD.ButtonHandler == null)
        {
            return;
        }
        _usedFingers.Clear();
        HUD.ButtonHandler.CheckInput(_usedFingers);
        if (HUD.ButtonHandler.IsButtonDown(HUD.LeftButton))
        {
            _move -= 1f;
        }
        if (HUD.ButtonHandler.IsButtonDown(HUD.RightButton))
        {
            _move += 1f;
        }
        if (HUD.ButtonHandler.IsButtonClicked(HUD.JumpButton))
        {
            _jump = true;
        }
    }

    void FixedUpdate()
    {
        // Without input a pushed goo keeps rolling right, as after the level end.
        float move = HasInput ? _move : (PushGoo ? 1f : 0f);
        foreach (SFTentacle part in _parts)
        {
            Rigidbody2D body = part.GetComponent<Rigidbody2D>();
            if (body == null)
            {
                continue;
            }
            body.AddForce(new Vector2(move * MoveForce, 0f));
            if (_jump)
            {
                body.velocity = new Vector2(body.velocity.x, JumpImpulse);
            }
        }
        _jump = false;
    }

    public Vector3 GetAveragePos()
    {
        if (_parts == null || _parts.Length == 0)
        {
            return transform.position;
        }
        Vector3 sum = Vector3.zero;
        foreach (SFTentacle part in _parts)
        {
            sum += part.transform.position;
        }
        return sum / _parts.Length;
    }

    public Vector2 GetAverageVelocity()
    {
        Vector2 sum = Vector2.zero;
        int count = 0;
        foreach (SFTentacle part in _parts)
        {
            Rigidbody2D body = part.GetComponent<Rigidbody2D>();
            if (body != null)
            {
                sum += body.velocity;
                count++;
            }
        }
        return count == 0 ? Vector2.zero : sum / count;
    }

    public void Injure()
    {
        if (_dead || _levelEnded || Time.time - _lastInjureTime < InjureCooldown)
        {
            return;
        }
        _lastInjureTime = Time.time;
        Flawless = false;
        Health--;
        UpdateHearts();
        if (Health <= 0)
        {
            Die();
        }
    }

    /// <summary>
    /// True when a heart slot was filled; a goo at full health or dead is not healed.
    /// </summary>
    public bool IncreaseHealth()
    {
        if (_dead || Health >= SFHUD.CurrentMaxHealthSlots)
        {
            return false;
        }
        Health++;
        UpdateHearts();
        return true;
    }

    public bool IsDead()
    {
        return _dead;
    }

    public void LevelEnd()
    {
        _levelEnded = true;
        HasInput = false;
    }

    void Die()
    {
        _dead = true;
        HasInput = false;
        SFGooGlobals.DeathCount++;
        SFSingleton<SFMusicThemeManager>.Instance.NotifyGooDied();
        SFTimerManager.GetInstance().AddTimer(RespawnDelay, Respawn);
    }

    void Respawn()
    {
        if (this == null)
        {
            return;
        }
        if (SFGooGlobals.GooEditor)
        {
            // A play test starts again from its last checkpoint.
            SFGooEditor editor = FindObjectOfType<SFGooEditor>();
            editor.StopGame(false);
            editor.PlayGame(editor.FromLobby);
            return;
        }
        Vector3 checkPoint;
        MoveTo(SFCheckPoint.GetLastCheckPoint(out checkPoint) ? checkPoint : _startPos);
        _dead = false;
        HasInput = !_levelEnded;
        Health = SFHUD.CurrentMaxHealthSlots;
        UpdateHearts();
        SFSingleton<SFMusicThemeManager>.Instance.NotifyGooRespawned();
    }

    void MoveTo(Vector3 target)
    {
        transform.position += target - GetAveragePos();
        foreach (SFTentacle part in _parts)
        {
            Rigidbody2D body = part.GetComponent<Rigidbody2D>();
            if (body != null)
            {
                body.velocity = Vector2.zero;
            }
            part.InWater = false;
        }
        CheckIfInWater();
        pos = GetAveragePos();
    }

    /// <summary>
    /// The HUD shows the heart row for a while after every health change.
    /// </summary>
    void UpdateHearts()
    {
        if (HUD == null)
        {
            return;
        }
        if (HUD.Hearts != null)
        {
            for (int i = 0; i < HUD.Hearts.Length; i++)
            {
                HUD.Hearts[i].enabled = i < SFHUD.CurrentMaxHealthSlots;
                HUD.Hearts[i].sprite = i < Health ? HUD.HeartOn : HUD.HeartOff;
            }
        }
        HUD.show_hearts = true;
        HUD.hearts_time = Time.time;
        if (HUD.anim != null)
        {
            HUD.anim.SetTrigger("hearts");
        }
    }

    /// <summary>
    /// The goo is in water while any of its parts is.
    /// </summary>
    public void CheckIfInWater()
    {
        bool inWater = false;
        foreach (SFTentacle part in _parts)
        {
            inWater |= part.InWater;
        }
        if (inWater == _inWater)
        {
            return;
        }
        _inWater = inWater;
        SFSingleton<SFMusicThemeManager>.Instance.SetWaterState(inWater);
    }

    public void SetGooSkin(SFGooSkin skin)
    {
        _skinSet = true;
        Blob_Color = skin.Blob_Color;
        Blob_Rim = skin.Blob_Rim;
        UpdateGooSkin();
    }

    /// <summary>
    /// Paints the goo's renderers with the skin's body and rim colours.
    /// </summary>
    public void UpdateGooSkin()
    {
        foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true))
        {
            renderer.material.SetColor("_Color", Blob_Color);
            renderer.material.SetColor("_RimColor", Blob_Rim);
        }
    }
}
