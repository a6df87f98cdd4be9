/*
 * Drives the level-select map: it builds each level's mode buttons and lock states from
 * PlayerPrefs, pans the scroll view and camera to a chosen level, and starts that level in the
 * chosen mode. Start first writes the level layout into PIM-prefixed prefs and, while
 * SoomlaLevelUp has no initial world, builds one whose state MigrateData copies into PIS-prefixed
 * prefs a single time; the buttons then read those PIS prefs. Clicking a level selects it and
 * focuses the camera, clicking one of its mode legs sets the global play mode and loads the level,
 * and returning from a completed level makes OnLoaderDisabled walk to the next button and possibly
 * animate its unlock. The _pendingAnimation and _pendingFadeout flags are shared by these handlers
 * and, through UpdateBackButtonState, block the back button and navigation input. LevelButtons
 * must hold the button with LevelIndex n at array index n-1, because several methods index it by
 * LevelIndex.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.Events;
using Soomla.Levelup;
using System;
using Soomla.Store;
using UnityEngine.Purchasing;

public class SFMapScreen : MonoBehaviour
{
    public SFStartScreen StartScreen;
    public Camera MainCamera;
    public Text MissionText;

    public GameObject NormalButtonTemplate;
    public GameObject TimeTrialButtonTemplate;
    public GameObject SurvivalButtonTemplate;
    public GameObject ChallengeButtonTemplate;
    public GameObject MissionGearTemplate;

    public SFTheButton BackButton;
    public Button NextButton;
    public Button PrevButton;
    public Text CrystalCountText;
    public SFSplineWalker Walker;

    public SFTheButton MapUpgradeButton;
    public SFPowerUpsDialog UpgradeDialog;

    public ScrollRect ScrollRect;
    /// <summary>
    /// Its magnitude drives the camera zoom-out in Update while no level has camera focus.
    /// </summary>
    public Vector2 scroll_velocity;

    [HideInInspector]
    public bool CameraFocus = false;

    [System.Serializable]
    public class SFChapter
    {
      [SerializeField]
      public int NumberOfLevels;
    }    

    [Header("Level Texts")]
    [Tooltip("Information text for boss level buttons")]
    public string BossText = "Defeat the level boss to unlock the energy crystal";

    [Tooltip("Information text when all the modes are completed and player has acquired the crystal")]
    public string AllCompletedText = "You have unlocked the energy crystal for this level";

    [Tooltip("If Normal Mode is not completed and level has also a survival mode")]
    public string NormalModeNotToSurvivalText = "Collect 80% of all blobs to unlock survival mode";
    
    [Tooltip("If Normal Mode is not completed and level has only this mode")]
    public string NormalModeOnlyText = "Collect 80% of all blobs to unlock the energy crystal";

    [Tooltip("If Normal Mode is completed and level has a survival mode which is not completed")]
    public string NormalModeCompletedToSurvivalText = "Complete survival mode to unlock time trial mode";
    
    [Tooltip("If Normal Mode is completed and level has a survival mode which is also completed and there is also an uncompleted time trial mode")]
    public string NormalModeCompletedToTimeTrialText = "Complete time trial model to unlock the energy crystal";

    [SerializeField]
    public SFChapter[] Chapters;

    public Canvas StaticObjectsCanvas;

    public GameObject NumberOfTurnsGO;
    public GameObject GameOverDialogGO;
    public GameObject GoPremiumDialogGO;
    public GameObject ThanksDialogGO;
    public GameObject NoAdsDialogGO;
    public Text NumberOfTurnsText;
    public Text RefillTimerText;
    public Text FullText;
    public SFTheButton BuyTurnsButton;

    private bool _lifeSystemActive;
    
    public SFControlsMenu ControlsMenuWindow;

    private float _oldZpos;
    private SFLevelButton _selectedLevelButton;
    private SFScrollRectSnapper _scrollRectSnapper;

    private Vector3 _oldCameraPos = new Vector3();
    /// <summary>
    /// Ordered by LevelIndex, starting at 1: Start and SetupSoomlaWorld read the previous button at
    /// LevelIndex - 2 and the next at LevelIndex, so a gap or a different order selects the wrong
    /// neighbour or goes out of range.
    /// </summary>
    public SFLevelButton[] LevelButtons;
    private float _camZoom;    

    private SFNavigationScreen _navigationScreen;
    /// <summary>
    /// True from a level selection, a first-time unlock or a deselection until the leg animation or
    /// the unlock handler clears it; it blocks the back button and navigation input meanwhile.
    /// </summary>
    private bool _pendingAnimation;
    private bool _pendingFadeout;
    /// <summary>
    /// Set only while the fade back to the start screen runs, so level clicks in that window are
    /// ignored.
    /// </summary>
    private bool _buttonsLocked;

    private void Awake()
    {
        _scrollRectSnapper = GetComponentInChildren<SFScrollRectSnapper>();
        _navigationScreen = GetComponent<SFNavigationScreen>();

        _pendingFadeout = false;
        _pendingAnimation = false;

        // The start screen reports its fade-out through these callbacks, so the back button stays
        // disabled for the length of the fade.
        StartScreen.OnFadeOutStarted = () => {
            _pendingFadeout = true;
            UpdateBackButtonState();
        };

        StartScreen.OnFadeOutEnded = () => {
            _pendingFadeout = false;
            UpdateBackButtonState();
        };
    }

    private void UpdateBackButtonState()
    {
       // Input is blocked if either a map animation or a start screen fade is in progress; both
       // flags must be false before the back button and navigation work again.
       bool blocked = _pendingAnimation || _pendingFadeout;

       if (BackButton != null) 
       {
          BackButton.GetComponent<Button>().interactable = !blocked;
       }

       // Navigation input is blocked along with the button, so controller or keyboard navigation
       // cannot start actions during an animation either.
       _navigationScreen.IgnoreInput(blocked);
    }

    // Use this for initialization
    public void Start ()
    {
        SFTutorialScreen.Progress = 0;

        // A video is preloaded only after the premium check has finished and shown the player is
        // not premium.
        if(SFSingleton<SFLifeManager>.Instance.IsPremiumCheckCompleted() && !SFSingleton<SFLifeManager>.Instance.IsPremium()){
          SFSingleton<SFLifeManager>.Instance.PreloadNextVideo();
        }

        // Restores normal time in case the previous scene left the game paused, so tweens and
        // Update movement run.
        Time.timeScale = 1;
        SFDebug.Log("Start called setting listener for loaderdisabled");
        // OnLoaderDisabled runs once the level loader is disabled and plays the walk or unlock
        // toward the next level.
        SFEventDelegator.AddListener(SFEventDelegator.SFCallback.LevelLoaderDisabled, OnLoaderDisabled);

        BackButton.OnClickAction = OnMapBackButtonClicked;
        MapUpgradeButton.OnClickAction = OnUpgradeButtonClicked;

        _oldZpos = MainCamera.transform.position.z;
        // Must run before the loop below: on a first run, MigrateData inside it writes the PIS
        // prefs that the loop reads for unlock and completion state.
        SetupSoomlaWorld();

        int crystalCount = 0;

        // LevelIndex of the button just reached after a completed level, or -1. Example: walker at
        // path index 3 gives index 4, so the button with LevelIndex 5 is chosen.
        int selectLockLevel = -1;
        if(SFGooGlobals.LevelCompleted == true)
        {
            int index = Walker.GetCurrentPathIndex()+1;

            // Path indices are 0-based and LevelIndex is 1-based, which is why the lookup adds
            // one.
            var level = LevelButtons.FirstOrDefault(b => b.LevelIndex == index + 1);
            if(level != null)
            {
               selectLockLevel = level.LevelIndex;
            }
        }

        foreach (var btn in LevelButtons)
        {
            btn.OnSelected = OnLevelButtonClicked;
            btn.OnLegClickedAction = OnLegClicked;
            btn.OnUnLocked = OnLevelButtonUnLocked;
            btn.OnUnLockedFinished = OnLevelButtonUnLockedFinished;
            btn.OnFocus = OnLevelButtonFocus;
            btn.OnLegAnimationFinishedAction = OnLegAnimationFinishedAction;

            bool locked = false;

            if (btn.IsFirstLevel)
            {
               locked = false;
               btn.SetLocked(false);
            }
            else
            {
                // A level is locked when its unlock pref is missing or 0, or when the demo build
                // stops before this LevelIndex.
                locked = PlayerPrefs.GetInt(SFGooGlobals.GetPrefId("PISLevelUnlocked", btn.UniqueId), 0) == 0 || (SFGooGlobals.DemoVersion && btn.LevelIndex > SFGooGlobals.NumberOfDemoLevels);

                var prevButton = LevelButtons[btn.LevelIndex - 2];
                // The reached level is also shown locked when its predecessor has been completed
                // exactly once, that is, the first time; OnLoaderDisabled then plays the unlock
                // animation instead of showing it already open.
                btn.SetLocked(locked || (btn.LevelIndex == selectLockLevel && GetLevelCompletedTimes(prevButton.UniqueId) == 1));
            }

            if (!btn.IsBossLevel)
            {
                // Slot 0 holds the normal-mode button; its interactable state follows the saved
                // unlock pref rather than the extra first-completion lock above.
                btn.AttachButton(NormalButtonTemplate, 0, !locked);
            }
            else
            {
                btn.AttachButton(ChallengeButtonTemplate, 0, !locked);
            }

            // Each mode's completion enables the next mode's button: normal enables survival, and
            // survival (or normal, when there is no survival) enables time trial. modeCompleted ends as the
            // completion of the last mode in that chain, which decides the crystal.
            bool modeCompleted = PlayerPrefs.GetInt(SFGooGlobals.GetPrefId("PISNormalCompleted", btn.UniqueId), 0) == 1;
            btn.AttachGear(MissionGearTemplate, 0, modeCompleted);
            btn.NormalModeCompleted = modeCompleted;
            
            if (btn.HasSurvival)
            {
                btn.AttachButton(SurvivalButtonTemplate, 1, modeCompleted);

                modeCompleted = PlayerPrefs.GetInt(SFGooGlobals.GetPrefId("PISSurvivalCompleted", btn.UniqueId), 0) == 1;
                btn.AttachGear(MissionGearTemplate, 1, modeCompleted);
                btn.SurvivalModeCompleted = modeCompleted;
            }

            if(btn.HasTimeTrial)
            {
                btn.AttachButton(TimeTrialButtonTemplate, 2, modeCompleted);

                modeCompleted = PlayerPrefs.GetInt(SFGooGlobals.GetPrefId("PISTimeTrialCompleted", btn.UniqueId), 0) == 1;
                btn.AttachGear(MissionGearTemplate, 2, modeCompleted);
                btn.TimetrialModeCompleted = modeCompleted;
            }

            // A crystal is counted when the last mode in the level's chain is completed.
            if(modeCompleted)
            {
                crystalCount++;
            }
        }

        CrystalCountText.text = " x " + crystalCount;

        var lifeManager = SFSingleton<SFLifeManager>.Instance;
        if(lifeManager != null)
        {
          _lifeSystemActive = !lifeManager.IgnoreSystem();
          // When the life system is ignored, the turns widget is hidden and no buy or premium
          // callbacks are set.
          if(_lifeSystemActive)
          {
              BuyTurnsButton.OnClickAction = ShowUpdateTurnsDialog;
              lifeManager.OnBuyPremiumCompletedAction = delegate()
              {
                  ThanksDialogGO.SetActive(true); 
                  NumberOfTurnsGO.SetActive(false);
                  // Buying premium also enables the start screen's editor button.
                  StartScreen.EditorButton.GetComponent<Button>().interactable = true;
              };

              lifeManager.OnVideoNotAvailableAction = delegate()
              {
                  NoAdsDialogGO.SetActive(true); 
              };

              // A game-over flag left by the previous scene opens the turns dialog once and is
              // then cleared so it does not show again.
              if(lifeManager.ShowGameOverScreen)
              {
                ShowUpdateTurnsDialog();
                lifeManager.ShowGameOverScreen = false;
              }
          }
          else
          {
            NumberOfTurnsGO.SetActive(false);  
          }            
        }

        // The upgrade button is hidden until at least one crystal has been earned.
        if(crystalCount == 0)
        {
          MapUpgradeButton.gameObject.SetActive(false);
        }
    }

    public void OnEnable () 
    {                
        // Deactivating and reactivating the canvas runs its disable and enable cycle each time the
        // map is shown.
        StaticObjectsCanvas.gameObject.SetActive(false);
        StaticObjectsCanvas.gameObject.SetActive(true);

        Walker.OnMapScreenEnabled ();

       // After a completed level the scroll targets the next level rather than the current one.
       // Example: path index 2 with LevelCompleted gives index 3 and the button with LevelIndex 4.
       int index = SFGooGlobals.LevelCompleted ? Walker.GetCurrentPathIndex()+1 : Walker.GetCurrentPathIndex();

       // Demo builds clamp to the last demo level, so the map never scrolls past the demo's range.
       if(SFGooGlobals.DemoVersion && index > (SFGooGlobals.NumberOfDemoLevels-1))
           index = SFGooGlobals.NumberOfDemoLevels-1;

        var nextLevel = LevelButtons.FirstOrDefault (b => b.LevelIndex == index + 1);
        if (nextLevel == null)
            return;

        float x, y;
        GetButtonNormalizedScrollPosition(nextLevel, out x, out y);
        ScrollRect.horizontalNormalizedPosition = x;
        ScrollRect.verticalNormalizedPosition = y;
        
        // Setup Selectable objects
        if (_navigationScreen != null)
        {
          // The same 0-based index selects the default navigation target, matching the button
          // scrolled into view.
          _navigationScreen.SetDefaultSelectableObjectIndex(index);
        }    

        if(SFGooGlobals.GainedCrystal)
        {            
            // The crystal flag is consumed here, so the glow plays once per gained crystal.
            SFGooGlobals.GainedCrystal = false;            
            MapUpgradeButton.PlayGlowEffect();   
        }

        OnGameControllerStateUpdated();
        // Removed again in OnDisable, so the map listens to controller changes only while it is
        // shown.
        SFEventDelegator.AddListener(SFEventDelegator.SFCallback.GameControllerConfigurationStateUpdated, OnGameControllerStateUpdated);      
    }

    private void OnDisable()
    {
        SFEventDelegator.RemoveListener(SFEventDelegator.SFCallback.GameControllerConfigurationStateUpdated, OnGameControllerStateUpdated);    
    }    

    private void OnGameControllerStateUpdated()
    {
        var inputManager = SFSingleton<SFInputManager>.Instance;
        if (inputManager == null)
            return;

        // The debug controls dialog is filled and shown only when the input manager asks for it.
        if (!inputManager.ShowControlsConfigurationDialog())
            return;

        if (ControlsMenuWindow == null)
            return;

        ControlsMenuWindow.AddController("IS ANDROID TV          : " + inputManager.isAndroidTv());
        ControlsMenuWindow.AddController("PENDING CONFIGURATION  : " + inputManager.GetInputDevice().PendingConfiguration);
        ControlsMenuWindow.AddController("CONFIGURED FOR SESSION : " + inputManager.GetInputDevice().ConfiguredForSession);
        ControlsMenuWindow.Activate();
    }

    public void Update()
    {
        // A non-zero value from ExecuteAction means the upgrades input was triggered this frame,
        // which acts as a click on the upgrade button.
        if ( SFSingleton<SFInputManager>.Instance.ExecuteAction(SFControlGameAction.ShowUpgradesAndSkinsWindow, true, SFNavigationOrientation.Horizontal) != 0.0f)
        {
            MapUpgradeButton.OnClicked();
        }

        if(_lifeSystemActive)
        {
          var lifeManager = SFSingleton<SFLifeManager>.Instance;
          if(lifeManager != null)
          {
            RefillTimerText.text = lifeManager.GetRemainingTimeBeforeTurnRefill();
            // An empty refill timer string means no refill is pending, which shows the full label
            // instead.
            FullText.gameObject.SetActive(RefillTimerText.text.Length == 0);
            NumberOfTurnsText.text = ""+lifeManager.GetNumberOfCurrentTurns();
          }
        }

            // TWEEN
        if (!CameraFocus)
        {
            // Faster scrolling zooms further out. Examples: speed 0 gives -20, clamped to -38;
            // speed 100 gives -40; speed 200 gives -60, clamped to -45.
            _camZoom = Mathf.Clamp(-20f - (scroll_velocity.magnitude / 5f), -45f, -38f);
            // Lerping by deltaTime each frame moves the camera a fraction of the remaining
            // distance, so the zoom eases toward the target instead of jumping.
            float z = Mathf.Lerp(MainCamera.transform.position.z, _camZoom, Time.deltaTime);
            MainCamera.transform.position = new Vector3(MainCamera.transform.position.x, MainCamera.transform.position.y, z);
        }
    }
    
    void ShowUpdateTurnsDialog()
    {
        // Full turns lead to the premium offer; otherwise the player ran out of turns and sees the
        // game-over dialog.
        if(SFSingleton<SFLifeManager>.Instance.HasFullTurns())
          GoPremiumDialogGO.SetActive(true);
        else
          GameOverDialogGO.SetActive(true);
    }

    /// <summary>
    /// Writes the level layout into PIM-prefixed prefs on every call, so static HasCrystal and
    /// GetCrystalCount can work without the buttons; the Soomla world and the one-time migration
    /// are built only when SoomlaLevelUp has no initial world yet.
    /// </summary>
    public void SetupSoomlaWorld()
    {
        PlayerPrefs.SetInt("PIMNumLevels", LevelButtons.Length);
        for (var i = 0; i < LevelButtons.Length; i++)
        {
            var level = LevelButtons[i];
            // Array index to UniqueId mapping, read back by GetCrystalCount.
            PlayerPrefs.SetInt(SFGooGlobals.GetPrefId("PIMLevelUniqueId", i), level.UniqueId);
            PlayerPrefs.SetFloat(SFGooGlobals.GetPrefId("PIMTimeTrialSecs", level.UniqueId), level.TimeTrialSecs);
            PlayerPrefs.SetInt(SFGooGlobals.GetPrefId("PIMHasSurvival", level.UniqueId), level.HasSurvival ? 1 : 0);
            PlayerPrefs.SetInt(SFGooGlobals.GetPrefId("PIMHasTimeTrial", level.UniqueId), level.HasTimeTrial ? 1 : 0);

            // LevelIndex is 1-based, so used as a 0-based array index it points at the following
            // level; the last level gets no next-level entry.
            var nextLevelIndex = level.LevelIndex;
            if (nextLevelIndex < LevelButtons.Length)
            {
                var nextLevel = LevelButtons[nextLevelIndex];
                PlayerPrefs.SetInt(SFGooGlobals.GetPrefId("PIMNextLevel", level.UniqueId), nextLevel.UniqueId);
            }
        }

        if (SoomlaLevelUp.InitialWorld == null)
        {
            var world1 = new World("world1", null, null, null, null);
            foreach (var button in LevelButtons)
            {
                var level = new Level("Level" + button.UniqueId) { Name = button.LevelName };
                world1.AddInnerWorld(level);

                //first level is unlocked by default.
                if (!button.IsFirstLevel && !button.IsBonusLevel)
                {
                    var prevButton = LevelButtons[button.LevelIndex - 2];
                    level.Gate = new WorldCompletionGate("Gate" + button.UniqueId, "Level" + prevButton.UniqueId);
                }

                // The boolean on each Score marks whether higher values are better: true for the
                // collectible percentage, false for the death count and best time.
                var colScore = new Score("CollectibleScore" + button.UniqueId, button.LevelName + " Collectible Percentage", true);
                level.AddScore(colScore);
                // The collectible mission is recorded at 100, meaning every collectible in the
                // level.
                var colMission = new RecordMission("CollectibleMission" + button.UniqueId, button.LevelName + " All Collectibles", colScore.ID, 100);
                level.AddMission(colMission);

                if (button.HasSurvival)
                {
                    var score = new Score("SurvivalScore" + button.UniqueId, button.LevelName + " Death Count", false);
                    // The death count starts at 100 and its mission is met by a record of 0, that
                    // is, finishing without losing a life.
                    score.StartValue = 100;
                    level.AddScore(score);
                    var mission = new RecordMission("SurvivalMission" + button.UniqueId, button.LevelName + " No Lives Lost", score.ID, 0);
                    level.AddMission(mission);
                }

                if (button.HasTimeTrial)
                {
                    var ttScore = new Score("TimeTrialScore" + button.UniqueId, button.LevelName + " Best Time", false);
                    // Best time starts at a large value so any real run becomes the first record.
                    ttScore.StartValue = 100000;
                    level.AddScore(ttScore);

                    var ttMission = new RecordMission("TimeTrialMission" + button.UniqueId, button.LevelName + " Time Trial", ttScore.ID, button.TimeTrialSecs);
                    // The mission's record gate is given the target seconds and score id
                    // explicitly after construction.
                    var ttGate = (RecordGate)ttMission.Gate;
                    ttGate.DesiredRecord = button.TimeTrialSecs;
                    ttGate.AssociatedScoreId = ttScore.ID;

                    level.AddMission(ttMission);
                }
            }
            SoomlaLevelUp.Initialize(world1);

            // Runs only inside the first-time world setup, so the Soomla data exists before it is
            // copied.
            MigrateData();
        }
    }

    /// <summary>
    /// Copies Soomla gate, level and mission state into the PIS prefs the map reads, guarded by the
    /// MigratedData flag so it runs once per install; a missing gate leaves a non-first level
    /// locked.
    /// </summary>
    private void MigrateData()
    {
        if (PlayerPrefs.GetInt("MigratedData", 0) != 0)
            return;

        foreach (var button in LevelButtons)
        {
            var unlocked = false;

            if(button.IsFirstLevel)            
            {
               unlocked = true;
            }
            else
            {
               var gate = SoomlaLevelUp.GetGate("Gate" + button.UniqueId);
               if (gate != null)
               {
                  unlocked = gate.IsOpen();
               }
            }

            PlayerPrefs.SetInt(SFGooGlobals.GetPrefId("PISLevelUnlocked", button.UniqueId), unlocked ? 1 : 0);

            Soomla.Levelup.Level level = SoomlaLevelUp.GetLevel("Level" + button.UniqueId);
            if (level != null)
            {
                long timesCompleted = LevelStorage.GetTimesCompleted(level);
                // The completion count is cast from long to int to fit PlayerPrefs.
                PlayerPrefs.SetInt(SFGooGlobals.GetPrefId("PISNumTimesLevelCompleted", button.UniqueId), (int)timesCompleted);
            }

            var collectibleMission = SoomlaLevelUp.GetMission("CollectibleMission" + button.UniqueId);
            if (collectibleMission != null)
            {
                PlayerPrefs.SetInt(SFGooGlobals.GetPrefId("PISNormalCompleted", button.UniqueId), collectibleMission.IsCompleted() ? 1 : 0);
            }

            if (button.HasSurvival)
            {
                var survivalMission = SoomlaLevelUp.GetMission("SurvivalMission" + button.UniqueId);
                if (survivalMission != null)
                {
                    Debug.Log("survivalmission"+button.UniqueId+" completed="+survivalMission.IsCompleted());
                    PlayerPrefs.SetInt(SFGooGlobals.GetPrefId("PISSurvivalCompleted", button.UniqueId), survivalMission.IsCompleted() ? 1 : 0);
                }
            }

            if (button.HasTimeTrial)
            {
                var timeTrialMission = SoomlaLevelUp.GetMission("TimeTrialMission" + button.UniqueId);
                if (timeTrialMission != null)
                {
                    PlayerPrefs.SetInt(SFGooGlobals.GetPrefId("PISTimeTrialCompleted", button.UniqueId), timeTrialMission.IsCompleted() ? 1 : 0);
                }
            }
        }

        // Set last, so the copy runs again if it did not finish.
        PlayerPrefs.SetInt("MigratedData", 1);
    }

    /// <summary>
    /// Guards run in order: a fade in progress, no turns left (which opens the turns dialog), the
    /// level already selected, and a locked level; only then is the previous selection cleared and
    /// the new one focused.
    /// </summary>
    public void OnLevelButtonClicked(SFLevelButton levelButton)
    {
        if (_buttonsLocked)
            return;

        if(!SFSingleton<SFLifeManager>.Instance.IgnoreSystem() && SFSingleton<SFLifeManager>.Instance.GetNumberOfCurrentTurns() == 0)
        {
          ShowUpdateTurnsDialog();
          return;
        }

        if(_selectedLevelButton == levelButton)
        {
            SFDebug.Log("Level : "+_selectedLevelButton.LevelName+" is the same with the current : "+levelButton.LevelName);
            return;
        }

        if(levelButton != null && levelButton.IsLocked())
        {
            SFDebug.Log("Level : "+levelButton.LevelName+" is locked");
            return;
        }

        if(_selectedLevelButton)
        {
            _selectedLevelButton.SetSelected(false);
        }

        Animator anim = GetComponent<Animator>();
        anim.SetBool("IsLevelSelected", true);

        // The walker is sent to this level's path index, LevelIndex - 1, before the selection is
        // stored.
        SnapToLevel(levelButton.LevelIndex);
        _selectedLevelButton = levelButton;

        FocusCamera(levelButton);
        SetMissionText(levelButton);
        _selectedLevelButton.SetSelected(true);

        // Blocks back and navigation until OnLegAnimationFinishedAction reports the leg animation
        // done.
        _pendingAnimation = true;
        UpdateBackButtonState();
    }

    /// <summary>
    /// Called when a button's unlock animation fires; it selects the unlocked level and clears the
    /// pending animation. When the level is already selected or null, the pending flag is cleared
    /// only in the demo build.
    /// </summary>
    public void OnLevelButtonUnLocked(SFLevelButton levelButton)
    {
        if (_selectedLevelButton == levelButton)
        {
            if(SFGooGlobals.DemoVersion)
            {
              _pendingAnimation = false;
              UpdateBackButtonState();
            }

            return;
        }

        if (levelButton == null)
        {
            if(SFGooGlobals.DemoVersion)
            {
              _pendingAnimation = false;
              UpdateBackButtonState();
            }

            return;
        }

        if (_selectedLevelButton)
            _selectedLevelButton.SetSelected(false);

        Animator anim = GetComponent<Animator>();
        anim.SetBool("IsLevelSelected", true);

        _selectedLevelButton = levelButton;        
        SetMissionText(levelButton);            

        _selectedLevelButton.SetSelected(true);
        
        _pendingAnimation = false;
        UpdateBackButtonState();
    }

    /// <summary>
    /// After the unlock animation completes, the button is marked unlocked and the walker moves one
    /// path step past its current position, with 0.7 passed as the move's second argument.
    /// </summary>
    void OnLevelButtonUnLockedFinished(SFLevelButton button)
    {
        var currIndex = Walker.GetCurrentPathIndex();
        var dst = currIndex + 1;        

        button.OnButtonUnLocked();
        Walker.SetDestinationIndex(dst, 0.7f);
    }

    /// <summary>
    /// Unlike a click, focusing only moves the camera and updates the mission text after the focus
    /// animation ends; the selection and the pending flag are left unchanged.
    /// </summary>
    public void OnLevelButtonFocus(SFLevelButton levelButton)
    {
        if (_selectedLevelButton == levelButton)
        {
            return;
        }

        if (levelButton == null)
        {
            return;
        }
            
        FocusCamera(levelButton, () => 
        { 
          SetMissionText(levelButton); 
        });
    }            

    /// <summary>
    /// Boss levels always show the boss text. Otherwise the all-completed text is the default and
    /// is replaced by the hint for the first unfinished mode in the order normal, survival, time
    /// trial. Example: normal done, survival present and not done, time trial present gives the
    /// survival hint that mentions the trial.
    /// </summary>
    void SetMissionText(SFLevelButton levelButton)
    {
        if (levelButton.IsBossLevel)
        {
            MissionText.text = LocalizationEditor.LEManager.GetLocString("lvl_info_boss");
        }
        else
        {
            MissionText.text =  LocalizationEditor.LEManager.GetLocString("lvl_info_all_completed");

            if(!levelButton.NormalModeCompleted)
            {
                if(levelButton.HasSurvival)
                  MissionText.text = LocalizationEditor.LEManager.GetLocString("lvl_info_normal_not");
                else
                  MissionText.text = LocalizationEditor.LEManager.GetLocString("lvl_info_normal_only");
            }              
            else if(levelButton.HasSurvival && !levelButton.SurvivalModeCompleted)
            {
                if(levelButton.HasTimeTrial)
                  MissionText.text = LocalizationEditor.LEManager.GetLocString("lvl_info_compl_survival");
                else
                  MissionText.text = LocalizationEditor.LEManager.GetLocString("lvl_info_compl_survival_notrial");
            }
            else if(levelButton.HasTimeTrial && !levelButton.TimetrialModeCompleted)
                MissionText.text = LocalizationEditor.LEManager.GetLocString("lvl_info_normal_to_time");
        }
    }
        
    /// <summary>
    /// With no turns left the turns dialog opens instead; otherwise an ad may be shown first, and
    /// the level starts only when the ad closes.
    /// </summary>
    public void OnLegClicked(int index)
    {    
        if(!SFSingleton<SFLifeManager>.Instance.IgnoreSystem() && SFSingleton<SFLifeManager>.Instance.GetNumberOfCurrentTurns() == 0)
        {
          ShowUpdateTurnsDialog();
          return;
        }

      if(SFAdRotator.GetInstance().CanShowAd())
      {            
        SFAdRotator.GetInstance().OnAdRotatorClosed = delegate()
        {
           LegClicked(index);
        };

        SFAdRotator.GetInstance().Show();
      }
      else
      {
         LegClicked(index);
      }        
    }

    /// <summary>
    /// Leg indices 0, 1 and 2 match the slots used for the normal, survival and time trial buttons
    /// in Start; any other index keeps the previous play mode.
    /// </summary>
    void LegClicked(int index)
    {
        if(index == 0)
        {
            SFGooGlobals.GooPlayMode = SFGooPlayMode.Normal;
        }
        else if(index == 1)
        {
            SFGooGlobals.GooPlayMode = SFGooPlayMode.Survival;
        }
        else if(index == 2)
        {
            SFGooGlobals.GooPlayMode = SFGooPlayMode.TimeTrial;
        }

        if(_selectedLevelButton != null)
        {
            // Stores UniqueId, not LevelIndex, as the global level index for the loaded level.
            SFGooGlobals.LevelIndex = _selectedLevelButton.UniqueId;
            SFGooGlobals.IsBossLevel = _selectedLevelButton.IsBossLevel;

            OnLoadLevel();
        }
    }    

    public void OnLoadLevel()
    {
        if (_selectedLevelButton == null)
            return;

        SFGooGlobals.CurrentLevelName = _selectedLevelButton.LevelNameText.text;          
        
        // Resets the camera point zoom before the next scene.
        SFCameraPoint.gzoom = 0;

        // Level 1 in normal mode opens the intro scene instead of the level loader.
        if (_selectedLevelButton.LevelIndex == 1 && SFGooGlobals.GooPlayMode == SFGooPlayMode.Normal)
        {
            Application.LoadLevel("intro");
        }
        else
        {            
            // The load runs after a 0.05 second timer, and it reads _selectedLevelButton when the
            // timer fires, not when it is set.
            SFTimerManager.GetInstance().AddTimer(0.05f, delegate()
            {
                SFGooLevelLoader.GetInstance().LoadLevel("" + _selectedLevelButton.LevelIndex, null);
            });            
        }
    }

    /// <summary>
    /// Values below 1 and indices with no button are ignored; otherwise the walker heads for the
    /// 0-based path index and is made active.
    /// </summary>
    public void SnapToLevel (int levelIndex)
    {
        if (levelIndex < 1)
        {
            return;
        }

        var selectedLevelButton = LevelButtons.FirstOrDefault(x => x.LevelIndex == levelIndex);
        if (selectedLevelButton == null)
            return;

        Walker.SetDestinationIndex(levelIndex - 1);
        Walker.gameObject.SetActive(true);
    }

    /// <summary>
    /// Consumes the LevelCompleted flag so the walk to the next level plays once per completion.
    /// </summary>
    void OnLoaderDisabled()
    {
        SFDebug.Log("OnLoaderDisabled LevelCompleted="+SFGooGlobals.LevelCompleted);
        if (!SFGooGlobals.LevelCompleted)            
            return;

        SFGooGlobals.LevelCompleted = false;

        var index = Walker.GetCurrentPathIndex()+1;

        // Demo builds stop at the last demo level, as in OnEnable.
        if(SFGooGlobals.DemoVersion && index > (SFGooGlobals.NumberOfDemoLevels-1))
           index = SFGooGlobals.NumberOfDemoLevels-1;
        
        var button = LevelButtons.FirstOrDefault(b => b.LevelIndex == index + 1);
        if(button == null)
            return;

        // After the focus ends, a first completion of the previous level plays the unlock
        // animation with input blocked; a repeat completion marks the button unlocked and walks
        // the walker straight there.
        FocusCamera(button, null, () =>
        {
            var prevButton = LevelButtons[button.LevelIndex - 2];
            if (GetLevelCompletedTimes(prevButton.UniqueId) == 1)
            {               
                _pendingAnimation = true;
                UpdateBackButtonState();
                button.UnLock();
            }
            else
            {
              button.OnButtonUnLocked();
              Walker.SetDestinationIndex(index, 0.7f);
            }

        });
    }

    /// <summary>
    /// Reads only prefs, so it works before the map is built. A crystal needs normal mode completed
    /// plus every other mode the level has. Example: normal and survival done but time trial
    /// present and not done gives false.
    /// </summary>
    public static bool HasCrystal(int uniqueId)
    {
        var normalCompleted = PlayerPrefs.GetInt(SFGooGlobals.GetPrefId("PISNormalCompleted", uniqueId), 0) == 1;
        var hasSurvival = PlayerPrefs.GetInt(SFGooGlobals.GetPrefId("PIMHasSurvival", uniqueId), 0) == 1;
        var survivalCompleted = PlayerPrefs.GetInt(SFGooGlobals.GetPrefId("PISSurvivalCompleted", uniqueId), 0) == 1;
        var hasTimeTrial = PlayerPrefs.GetInt(SFGooGlobals.GetPrefId("PIMHasTimeTrial", uniqueId), 0) == 1;
        var timeTrialCompleted = PlayerPrefs.GetInt(SFGooGlobals.GetPrefId("PISTimeTrialCompleted", uniqueId), 0) == 1;

        return normalCompleted && (!hasSurvival || survivalCompleted) && (!hasTimeTrial || timeTrialCompleted);
    }

    public static int GetCrystalCount()
    {
        // Before SetupSoomlaWorld has written the level count, the -1 default skips the loop and
        // returns 0.
        int numLevels = PlayerPrefs.GetInt("PIMNumLevels", -1);
        int crystalCount = 0;
        for (int i = 0; i < numLevels; i++)
        {
            int uniqueId = PlayerPrefs.GetInt(SFGooGlobals.GetPrefId("PIMLevelUniqueId", i), -1);
            // An index with no stored UniqueId is logged and skipped instead of counted.
            if (uniqueId == -1)
            {
                SFDebug.LogError("level button index " + i + " does not have uniqueid!!! world model not initialized?");
                continue;
            }
            if (HasCrystal(uniqueId))
                crystalCount++;
        }
        return crystalCount;
    }
        
    /// <summary>
    /// Animates scroll and camera Z together over 0.5 seconds. afterFocusHandler runs when the
    /// value reaches 1; endHandler is passed to the timer manager as its end callback.
    /// </summary>
    private void FocusCamera(SFLevelButton levelButton, UnityAction afterFocusHandler = null, UnityAction endHandler = null)
    {
        float targetX, targetY;
        GetButtonNormalizedScrollPosition(levelButton, out targetX, out targetY);

        float startX = ScrollRect.horizontalNormalizedPosition;
        float startY = ScrollRect.verticalNormalizedPosition;
        
        float startZ = MainCamera.transform.position.z;
        // Mobile and PC use different focus depths from the navigation manager.
        float targetZ = (Application.isMobilePlatform ? SFSingleton<SFNavigationManager>.Instance.MobileFocus : SFSingleton<SFNavigationManager>.Instance.PcFocus);

        SFTimerManager.GetInstance().AddAnimator(0, 1, 0.5f, delegate (float val)
        {
            var scrollX = Mathf.Clamp(Mathf.Lerp(startX, targetX, val), 0f, 1f);
            // The vertical target sits 0.02 below the button's position; both axes are clamped to
            // the 0 to 1 range of normalized scroll.
            var scrollY = Mathf.Clamp(Mathf.Lerp(startY, targetY - 0.02f, val), 0f, 1f);

            if (ScrollRect != null)
            {
                ScrollRect.horizontalNormalizedPosition = scrollX;
                ScrollRect.verticalNormalizedPosition = scrollY;
            }

            MainCamera.transform.position = new Vector3(MainCamera.transform.position.x, MainCamera.transform.position.y, Mathf.Lerp(startZ, targetZ, val));
            
            if (val == 1)
            {
                CameraFocus = true;

                if (afterFocusHandler != null)
                    afterFocusHandler();
            }
        }, false, 0.0f, "default", true, endHandler);        
    }

    /// <summary>
    /// Turns the button's centre into normalized scroll positions. Example: content 2000 wide,
    /// viewport 500, button centre 1000 from the content's left edge gives (1000 - 250) / (2000 -
    /// 500) = 0.5.
    /// </summary>
    private void GetButtonNormalizedScrollPosition(SFLevelButton levelButton, out float horzPos, out float vertPos)
    {
        var content = ScrollRect.content.GetComponent<RectTransform>();
        var viewport = ScrollRect.GetComponent<RectTransform>();
        var button = levelButton.GetComponent<RectTransform>();

        Vector3[] contentCorners = new Vector3[4];
        Vector3[] viewportCorners = new Vector3[4];
        Vector3[] buttonCorners = new Vector3[4];
        content.GetWorldCorners(contentCorners);
        viewport.GetWorldCorners(viewportCorners);
        button.GetWorldCorners(buttonCorners);

        var contentSize = contentCorners[2] - contentCorners[0];
        var viewportSize = viewportCorners[2] - viewportCorners[0];
        // Subtracting half the viewport places the button in the viewport's centre rather than at
        // its corner.
        var buttonTarget = (buttonCorners[2] + buttonCorners[0]) * 0.5f - viewportSize * 0.5f - contentCorners[0];
        horzPos = buttonTarget.x / (contentSize.x - viewportSize.x);
        vertPos = buttonTarget.y / (contentSize.y - viewportSize.y);
    }

    /// <summary>
    /// Setting _pendingAnimation here blocks back and navigation until the deselect animation
    /// reports that it finished.
    /// </summary>
    public void UnSelectLevel()
    {
        if(_selectedLevelButton)
        {
            Animator anim = GetComponent<Animator>();
            anim.SetBool("IsLevelSelected", false);

            _pendingAnimation = true;
            UpdateBackButtonState();

            _selectedLevelButton.SetSelected(false);
            _selectedLevelButton = null;
        }
    }

    /// <summary>
    /// Back steps out one layer at a time: close the upgrade dialog, then deselect the level, then
    /// leave for the start screen. Nothing happens while a tutorial runs.
    /// </summary>
    public void OnMapBackButtonClicked()
    {
    if(SFTutorial.IsTutorialActive())
        return;

      if(UpgradeDialog.gameObject.active)
      {
         UpgradeDialog.gameObject.SetActive(false);    
      }
      else if (_selectedLevelButton != null)
      {
          UnSelectLevel();
          // Clearing focus lets Update take over the camera zoom again.
          CameraFocus = false;
      }
      else
      {
        if(SFScreenFader.GetInstance() != null)
        {
          // Level clicks are ignored until the fade-out finishes and the start screen is shown.
          _buttonsLocked = true;
          SFScreenFader.GetInstance().FadeOut(0.3f, delegate()
          {
              gameObject.SetActive(false);
              StartScreen.gameObject.SetActive(true);
              SFScreenFader.GetInstance().FadeIn(0.5f, delegate(){});
              _buttonsLocked = false;
          });
        }
        else
        {
          gameObject.SetActive(false);
          StartScreen.gameObject.SetActive(true);
        }        
        
        // Music theme 0 starts when leaving the map, whether or not a fader is present.
        SFSingleton<SFMusicThemeManager>.Instance.StartPlaying(0, null);       
      }
    }

    void OnLegAnimationFinishedAction()
    {
        _pendingAnimation = false;
        UpdateBackButtonState();
    }

    /// <summary>
    /// When an ad can be shown, the upgrade dialog opens only after the ad closes.
    /// </summary>
    public void OnUpgradeButtonClicked()
    {
      if(SFAdRotator.GetInstance().CanShowAd())
      {            
        SFAdRotator.GetInstance().OnAdRotatorClosed = delegate()
        {
            UpgradeDialog.gameObject.SetActive(true);
        };

        SFAdRotator.GetInstance().Show();
      }
      else
      {
         UpgradeDialog.gameObject.SetActive(true);
      }        
    }

    /// <summary>
    /// Returns 0 for a level never completed; 1 means it has just been completed for the first
    /// time.
    /// </summary>
    private int GetLevelCompletedTimes(int uniqueId)
    {
        return PlayerPrefs.GetInt(SFGooGlobals.GetPrefId("PISNumTimesLevelCompleted", uniqueId), 0);
    }

    /// <summary>
    /// Shows or hides the whole back button object.
    /// </summary>
    public void SetBackButtonInteractable(bool interactable)
    {
        BackButton.gameObject.SetActive(interactable);
    }
}
