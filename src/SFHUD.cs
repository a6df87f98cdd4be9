/*
 * Runs the in-level heads-up display. It wires the on-screen buttons into an SFControlsHandler,
 * updates the collectible, timer, heart and turn counters every frame, and drives the pause,
 * controls-configuration and end-of-level flows. Pausing and resuming share
 * PauseMenuAnimationIsPlaying as a lock and drive Time.timeScale through SFTimerManager animators;
 * both also change music volume and broadcast GameplayPause. ShowFinishMenu is reached from Update
 * when a time trial runs out, or from outside callers. It records progress in PlayerPrefs, posts
 * scores and achievements, ends the level-up library level, and then routes the spawned end-level
 * buttons back to the retry, continue and next-mode handlers here. Controller and boss events
 * arrive through SFEventDelegator listeners added in OnEnable and removed in OnDisable.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SFHUD : MonoBehaviour
{
	/// <summary>
	/// LeftButton, RightButton, JumpButton and SmashButton are handed to SFControlsHandler in
	/// Start, listed in the same order as the control states declared there.
	/// </summary>
	public Button LeftButton;

	public Button RightButton;

	public Button JumpButton;

	public Button SmashButton;

	public Button CrouchButton;

	public SFVirtualPad VirtualPadRight;

	public SFVirtualPad VirtualPadLeft;

	/// <summary>
	/// Built in Start from the canvas camera and four buttons. OnControlsMenuStateChanged switches
	/// its ignore-input state on and off.
	/// </summary>
	[HideInInspector]
	public SFControlsHandler ButtonHandler;

	public Text LevelNameText;

	public Text JumpText;

	public GameObject CollectiblesGameObject;

	public GameObject TimeCountDownObject;

	public Text TimeText;

	public Text CollectibleText;

	public GameObject PauseMenu;

	public GameObject FinishMenu;

	public Text FinalCollectiblesText;

	public Text DeathCountText;

	public Text FinalTimeText;

	public Font PreloadFont;

	public Image[] Hearts;

	public Sprite HeartOff;

	public Sprite HeartOn;

	public Text NumberOfTurnsText;

	/// <summary>
	/// Set as soon as pausing starts but cleared only when the resume timer fires, so it stays true
	/// through the pause menu's closing animation. Update reads it to choose between pausing and
	/// resuming.
	/// </summary>
	public bool Paused;

	public Animator anim;

	/// <summary>
	/// Collectible count last written to CollectibleText. Update compares the goo's live count
	/// against it to detect new pickups.
	/// </summary>
	[HideInInspector]
	public int collectible_text;

	private SFGoo goo;

	/// <summary>
	/// Time.time of the most recent pickup. The collectible panel closes 5 seconds after it.
	/// </summary>
	private float collect_time;

	/// <summary>
	/// True while the collectible panel is open, so the opening trigger fires once per run of
	/// pickups rather than on each one.
	/// </summary>
	private bool collecting;

	/// <summary>
	/// Static heart-slot counts shared by all instances. CurrentMaxHealthSlots sets the horizontal
	/// offset of the turns label in OnNumberOfTurnsUpdated.
	/// </summary>
	[HideInInspector]
	public static int InitialHealthSlots = 3;

	[HideInInspector]
	public static int MaxHealthSlots = 6;

	[HideInInspector]
	public static int CurrentMaxHealthSlots = 3;

	/// <summary>
	/// show_hearts and hearts_time keep the hearts panel open. Update fires hearts_end once 5
	/// seconds of Time.time have passed since hearts_time.
	/// </summary>
	[HideInInspector]
	public bool show_hearts;

	[HideInInspector]
	public float hearts_time;

	public Transform end_level;

	public SFHealthBar HealthBar;

	/// <summary>
	/// Records that UpdateHealthBarActiveState hid a visible health bar, so a later reactivation
	/// restores only a bar that this class hid.
	/// </summary>
	private bool _healthBarWasActive;

	/// <summary>
	/// Makes the timeout in Update call ShowFinishMenu only once, even though the remaining time
	/// stays negative on later frames.
	/// </summary>
	private bool _runOutOfTime;

	/// <summary>
	/// Lock shared by pause and resume. While it is set, both return at once, so a second press
	/// cannot start the opposite transition midway.
	/// </summary>
	private bool PauseMenuAnimationIsPlaying;

	private Button[] buttons;

	public SFControlsMenu ControlsMenuWindow;

	public GameObject PauseImage;

	public GameObject ControllerGameObject;

	public Image ControllerImage;

	public Image DisconnectImage;

	/// <summary>
	/// When true, OnPauseButtonClicked does nothing. Resuming is not affected.
	/// </summary>
	public bool DisablePause;

	/// <summary>
	/// Makes ShowFinishMenu run only once for this HUD instance.
	/// </summary>
	private bool _finished;

	private void Start()
	{
		this.buttons = this.PauseMenu.GetComponentsInChildren<Button>();
		Canvas canvas = base.GetComponent<Canvas>();
		// Both arrays list their entries in the same order: left, right, jump, smash. Each state
		// is lockable and accepts slides that start outside the button.
		this.ButtonHandler = new SFControlsHandler(canvas.worldCamera, new Button[]
		{
			this.LeftButton,
			this.RightButton,
			this.JumpButton,
			this.SmashButton
		}, new SFControlState[]
		{
			new SFControlState
			{
				IsLockable = true,
				AllowSlideFromOutside = true,
				ControlActionType = SFControlGameAction.MoveLeft
			},
			new SFControlState
			{
				IsLockable = true,
				AllowSlideFromOutside = true,
				ControlActionType = SFControlGameAction.MoveRight
			},
			new SFControlState
			{
				IsLockable = true,
				AllowSlideFromOutside = true,
				ControlActionType = SFControlGameAction.JumpConfirm
			},
			new SFControlState
			{
				IsLockable = true,
				AllowSlideFromOutside = true,
				ControlActionType = SFControlGameAction.Smash
			}
		});
		// The collectibles panel is hidden outside Normal mode. The block below turns it back on
		// only in Normal mode.
		if (SFGooGlobals.GooPlayMode != SFGooPlayMode.Normal)
		{
			this.CollectiblesGameObject.SetActive(false);
		}
		// Starts the level-up library's record for this level. If a time-trial mission exists, its
		// gate's DesiredRecord becomes the countdown length; a DesiredRecord of 90 makes
		// TimeTrialTime 90. The cast assumes that gate is a RecordGate.
		if (Soomla.Levelup.SoomlaLevelUp.InitialWorld != null)
		{
			Soomla.Levelup.Level level = Soomla.Levelup.SoomlaLevelUp.GetLevel("Level" + SFGooGlobals.LevelIndex);
			if (level != null)
			{
				SFDebug.Log("Starting level : " + level.Name);
				level.Start();
				Soomla.Levelup.Mission mission = Soomla.Levelup.SoomlaLevelUp.GetMission("TimeTrialMission" + SFGooGlobals.LevelIndex);
				SFDebug.Log("hudcanvas start get time trial mission. mission=" + mission);
				if (mission != null)
				{
					Soomla.Levelup.RecordGate recordGate = (Soomla.Levelup.RecordGate)mission.Gate;
					SFGooGlobals.TimeTrialTime = (float)recordGate.DesiredRecord;
					SFDebug.Log("hucanvas start timetrialtime=" + SFGooGlobals.TimeTrialTime);
				}
			}
		}
		// At most one counter panel is enabled here: collectibles in Normal mode or the countdown
		// in TimeTrial. Survival turns on neither.
		if (SFGooGlobals.GooPlayMode == SFGooPlayMode.Normal && this.CollectiblesGameObject != null)
		{
			this.CollectiblesGameObject.SetActive(true);
		}
		else if (SFGooGlobals.GooPlayMode == SFGooPlayMode.TimeTrial && this.TimeCountDownObject != null)
		{
			this.TimeCountDownObject.SetActive(true);
		}
		// The cached goo is read every frame by Update and by the pause and finish flows.
		this.goo = SFGooGlobals.FindGoo();
		// With useParameter false, the passed false is ignored and visibility is worked out from
		// the current input device.
		this.SetOnScreenControlsVisibilityState(false, false);
		// Sets the turns label and the hearts panel at start instead of waiting for a
		// NumberOfTurnsUpdated event.
		this.OnNumberOfTurnsUpdated();
	}

	/// <summary>
	/// Handles ControllerChanged. It recomputes whether the touch controls show and opens the
	/// controls configuration dialog when the input manager asks for it. It also fades the
	/// controller icon when a controller connects or disconnects.
	/// </summary>
	private void SetOnScreenControlsState()
	{
		SFInputManager inputManager = SFInputManager.Instance;
		if (inputManager == null)
		{
			return;
		}
		SFInputDevice inputDevice = inputManager.GetInputDevice();
		// A keyboard counts as no controller. On-screen buttons show only when no controller is
		// attached and the build is neither standalone nor Android TV.
		bool controllerAttached = inputDevice != null && inputDevice.ControllerType != SFControllerType.None && inputDevice.ControllerType != SFControllerType.Keyboard;
		bool showOnScreenButtons = !controllerAttached && !inputManager.IsStandAloneBuild() && !inputManager.isAndroidTv();
		// When the configuration dialog opens, any pause is resumed first, then gameplay is muted
		// and blocked. The dialog's close callback undoes the block.
		if (inputManager.ShowControlsConfigurationDialog())
		{
			if (this.Paused)
			{
				this.OnResumeButtonClicked();
			}
			this.OnControlsMenuStateChanged(true);
			if (this.ControlsMenuWindow != null)
			{
				this.ControlsMenuWindow.Activate(delegate
				{
					this.OnControlsMenuStateChanged(false);
				});
			}
		}
		this.SetOnScreenControlsVisibilityState(showOnScreenButtons, true);
		// True only when the icon's active state disagrees with the new connection state, meaning
		// a connect or disconnect really happened. Otherwise no fade starts.
		bool stateChanged = (this.ControllerGameObject.active && !controllerAttached) || (!this.ControllerGameObject.active && controllerAttached);
		if (!stateChanged)
		{
			return;
		}
		SFTimerManager timerManager = SFTimerManager.GetInstance();
		if (timerManager != null)
		{
			// On connect, the icon is activated first so the fade can be seen. On disconnect, it
			// stays active until the animator's completion callback hides it.
			if (controllerAttached)
			{
				this.ControllerGameObject.SetActive(true);
			}
			// The colour is captured once, so both images take ControllerImage's RGB and only the
			// alpha changes in the callback.
			Color color = this.ControllerImage.color;
			// DisconnectImage shows only when the controller was removed.
			this.DisconnectImage.enabled = !controllerAttached;
			timerManager.AddAnimator(1f, 0f, 2f, delegate(float value)
			{
				this.ControllerImage.color = new Color(color.r, color.g, color.b, value);
				this.DisconnectImage.color = new Color(color.r, color.g, color.b, value);
			}, false, 0f, "controllerStateChangedTimer", true, delegate
			{
				// Completion callback of the fade; it deactivates the icon only after a
				// disconnect.
				if (!controllerAttached)
				{
					this.ControllerGameObject.SetActive(false);
				}
			});
		}
	}

	/// <summary>
	/// Shows or hides the four touch-button images, the left virtual pad and the pause image
	/// together. With useParameter false, it ignores showOnScreenButtons and recomputes it the same
	/// way SetOnScreenControlsState does. In that case it returns without changes when no input
	/// manager exists.
	/// </summary>
	private void SetOnScreenControlsVisibilityState(bool showOnScreenButtons, bool useParameter)
	{
		if (!useParameter)
		{
			SFInputManager inputManager = SFInputManager.Instance;
			if (inputManager == null)
			{
				return;
			}
			SFInputDevice inputDevice = inputManager.GetInputDevice();
			bool controllerAttached = inputDevice != null && inputDevice.ControllerType != SFControllerType.None && inputDevice.ControllerType != SFControllerType.Keyboard;
			showOnScreenButtons = (!controllerAttached && !inputManager.IsStandAloneBuild() && !inputManager.isAndroidTv());
		}
		// Only the first Image found on each button or its children is toggled. The Button objects
		// themselves stay active.
		Image jumpImage = this.JumpButton.GetComponentInChildren<Image>(true);
		jumpImage.enabled = showOnScreenButtons;
		Image leftImage = this.LeftButton.GetComponentInChildren<Image>(true);
		leftImage.enabled = showOnScreenButtons;
		Image rightImage = this.RightButton.GetComponentInChildren<Image>(true);
		rightImage.enabled = showOnScreenButtons;
		Image smashImage = this.SmashButton.GetComponentInChildren<Image>(true);
		smashImage.enabled = showOnScreenButtons;
		this.VirtualPadLeft.gameObject.SetActive(showOnScreenButtons);
		this.PauseImage.SetActive(showOnScreenButtons);
	}

	/// <summary>
	/// True means the controls menu is opening, so HUD input,
	/// raycasts and the health bar are turned off, music is lowered and gameplay pause is
	/// broadcast.
	/// </summary>
	private void OnControlsMenuStateChanged(bool menuOpen)
	{
		// Passing false reverses each step. The health bar change lags the CanvasGroup and volume
		// changes by the 0.3 second timer in UpdateHealthBarActiveState.
		this.ButtonHandler.SetIgnoreInputState(menuOpen);
		this.VirtualPadLeft.SetIgnoreInputState(menuOpen);
		this.UpdateHealthBarActiveState(!menuOpen);
		CanvasGroup canvasGroup = base.GetComponent<CanvasGroup>();
		canvasGroup.interactable = !menuOpen;
		canvasGroup.blocksRaycasts = !menuOpen;
		if (!menuOpen)
		{
			SFSingleton<SFMusicThemeManager>.Instance.RaiseVolume();
		}
		else
		{
			SFSingleton<SFMusicThemeManager>.Instance.LowerVolume();
		}
		SFEventDelegator.Broadcast(SFEventType.GameplayPause, menuOpen);
	}

	private void Update()
	{
		// While the controls menu window is visible, the whole per-frame update is skipped: pause
		// toggling, the countdown, counter text and panel timeouts all wait until it closes.
		if (this.ControlsMenuWindow.IsWindowVisible())
		{
			return;
		}
		// Any non-zero value from the ChangeGameState action toggles pause. The lock inside both
		// handlers drops presses made during a transition.
		float changeGameState = SFSingleton<SFInputManager>.Instance.ExecuteAction(SFControlGameAction.ChangeGameState, true, SFNavigationOrientation.Horizontal);
		if (changeGameState != 0f)
		{
			if (!this.Paused)
			{
				this.OnPauseButtonClicked();
			}
			else
			{
				this.OnResumeButtonClicked();
			}
		}
		// Time.time is scaled time, so it does not advance while timeScale is 0 during pause, and
		// paused time is left out of elapsed.
		float elapsed = UnityEngine.Time.time - SFGooGlobals.LevelStartTime;
		if (this.TimeCountDownObject != null && this.TimeCountDownObject.activeSelf)
		{
			// With TimeTrialTime 60 and elapsed 61.2, remaining is -1.2. On the first such frame
			// this opens the finish menu with runOutOfTime true, and the label is clamped to show
			// 0.
			float remaining = SFGooGlobals.TimeTrialTime - elapsed;
			if (remaining < 0f)
			{
				if (!this._runOutOfTime)
				{
					SFDebug.Log(string.Concat(new object[]
					{
						"hudcanvas time trial run out of time deltatime=",
						elapsed,
						" timetrialtime=",
						SFGooGlobals.TimeTrialTime
					}));
					this._runOutOfTime = true;
					this.ShowFinishMenu(true, null);
				}
				remaining = 0f;
			}
			Text countDownText = this.TimeCountDownObject.GetComponentInChildren<Text>();
			countDownText.text = SFGooGlobals.FormatTime(remaining);
		}
		// Whole seconds, truncated, so an elapsed time of 12.9 shows as 12.
		this.TimeText.text = string.Empty + (int)elapsed;
		// Runs on each frame in which the count rose. The first rise opens the panel with the
		// collectible trigger, and every rise plays collectible_collect and restarts the 5 second
		// window.
		if (this.goo.CollectibleCount > this.collectible_text)
		{
			if (!this.collecting)
			{
				this.anim.SetTrigger("collectible");
				this.collecting = true;
			}
			this.anim.SetTrigger("collectible_collect");
			this.collect_time = UnityEngine.Time.time;
			this.collectible_text = this.goo.CollectibleCount;
			// The shown target is 80 percent of the total, truncated. A total of 25 shows as x/20
			// and 7 shows as x/5, the same targets the integer 80*total/100 in ShowFinishMenu
			// gives for these totals.
			this.CollectibleText.text = string.Concat(new object[]
			{
				this.goo.CollectibleCount,
				"/",
				(int)(this.goo.TotalCollectibleCount * 0.8f)
			});
		}
		// collectible_end fires once, 5 seconds after the last pickup. The hearts_end check below
		// works the same way from hearts_time.
		if (this.collecting && this.collect_time < UnityEngine.Time.time - 5f)
		{
			this.anim.SetTrigger("collectible_end");
			this.collecting = false;
		}
		if (this.show_hearts && this.hearts_time < UnityEngine.Time.time - 5f)
		{
			this.anim.SetTrigger("hearts_end");
			this.show_hearts = false;
		}
	}

	/// <summary>
	/// Starts pausing. It takes the lock, turns off HUD interaction and the health bar, fills the
	/// pause summary and opens the hearts panel. It then feeds Time.timeScale from an animator
	/// started with 1 and 0 and shows the pause menu.
	/// </summary>
	public void OnPauseButtonClicked()
	{
		if (this.DisablePause)
		{
			return;
		}
		if (this.PauseMenuAnimationIsPlaying)
		{
			return;
		}
		// The menu's navigation component is enabled only for the pause; resuming disables it
		// again.
		SFNavigationScreen navigationScreen = this.PauseMenu.GetComponent<SFNavigationScreen>();
		if (navigationScreen != null)
		{
			navigationScreen.enabled = true;
		}
		this.PauseMenuAnimationIsPlaying = true;
		this.Paused = true;
		this.UpdateHealthBarActiveState(false);
		CanvasGroup canvasGroup = base.GetComponent<CanvasGroup>();
		canvasGroup.interactable = false;
		canvasGroup.blocksRaycasts = false;
		// The summary shows the full collectible total, not the 80 percent target used by the live
		// counter.
		float elapsed = UnityEngine.Time.time - SFGooGlobals.LevelStartTime;
		this.FinalCollectiblesText.text = string.Concat(new object[]
		{
			this.goo.CollectibleCount,
			"/",
			this.goo.TotalCollectibleCount
		});
		this.FinalTimeText.text = SFGooGlobals.FormatTime(elapsed);
		this.DeathCountText.text = string.Empty + SFGooGlobals.DeathCount;
		// The level name is filled only when the level-up library has a level for this index;
		// otherwise the label keeps its earlier text.
		if (Soomla.Levelup.SoomlaLevelUp.InitialWorld != null)
		{
			Soomla.Levelup.Level level = Soomla.Levelup.SoomlaLevelUp.GetLevel("Level" + SFGooGlobals.LevelIndex);
			if (null != level)
			{
				this.LevelNameText.text = LocalizationEditor.LEManager.GetLocString("lvl_" + SFGooGlobals.LevelIndex + "_name");
			}
		}
		// The hearts panel opens with the pause, and the resume timer fires hearts_end.
		this.show_hearts = true;
		this.hearts_time = UnityEngine.Time.time;
		this.anim.SetTrigger("hearts");
		// The value callback writes straight into Time.timeScale, and the completion callback
		// releases the lock, so resuming is refused until this animator ends.
		SFTimerManager.GetInstance().AddAnimator(1f, 0f, 0.4f, delegate(float val)
		{
			UnityEngine.Time.timeScale = val;
		}, false, 0f, "default", true, delegate
		{
			this.PauseMenuAnimationIsPlaying = false;
		});
		// The menu object is activated now, and a timer sets its Animator's IsVisible 0.2 seconds
		// later.
		this.PauseMenu.SetActive(true);
		SFTimerManager.GetInstance().AddTimer(0.2f, delegate
		{
			Animator animator = this.PauseMenu.GetComponent<Animator>();
			animator.SetBool("IsVisible", true);
		}, true, string.Empty);
		// The same GameplayPause broadcast and volume change are made by
		// OnControlsMenuStateChanged.
		SFSingleton<SFMusicThemeManager>.Instance.LowerVolume();
		SFEventDelegator.Broadcast(SFEventType.GameplayPause, true);
	}

	/// <summary>
	/// Reverses pausing. The lock is released and Paused is cleared only by a timer 1 second later,
	/// so during that second further ChangeGameState presses are dropped and Paused still reads
	/// true.
	/// </summary>
	public void OnResumeButtonClicked()
	{
		if (this.PauseMenuAnimationIsPlaying)
		{
			return;
		}
		SFNavigationScreen navigationScreen = this.PauseMenu.GetComponent<SFNavigationScreen>();
		if (navigationScreen != null)
		{
			navigationScreen.enabled = false;
		}
		this.PauseMenuAnimationIsPlaying = true;
		this.UpdateHealthBarActiveState(true);
		CanvasGroup canvasGroup = base.GetComponent<CanvasGroup>();
		canvasGroup.interactable = true;
		canvasGroup.blocksRaycasts = true;
		Animator animator = this.PauseMenu.GetComponent<Animator>();
		animator.SetBool("IsVisible", false);
		SFTimerManager.GetInstance().AddTimer(1f, delegate
		{
			this.PauseMenu.SetActive(false);
			this.Paused = false;
			this.anim.SetTrigger("hearts_end");
			this.show_hearts = false;
			this.PauseMenuAnimationIsPlaying = false;
		}, true, string.Empty);
		// Time.timeScale is fed from an animator started with 0 and 1, which runs alongside the 1
		// second timer above.
		SFTimerManager.GetInstance().AddAnimator(0f, 1f, 0.3f, delegate(float val)
		{
			UnityEngine.Time.timeScale = val;
		}, false, 0f, "default", true, null);
		SFDebug.Log("OnResumeButtonclicked");
		SFSingleton<SFMusicThemeManager>.Instance.RaiseVolume();
		SFEventDelegator.Broadcast(SFEventType.GameplayPause, false);
	}

	/// <summary>
	/// In the level editor, the editor's exit handler takes over completely. Otherwise the run is
	/// abandoned: checkpoints are cleared, time scale restored, a running or paused level ended as
	/// not completed, the mode reset to Normal, and the main scene loaded with the map screen
	/// requested.
	/// </summary>
	public void OnMainMenuClicked()
	{
		if (SFGooGlobals.GooEditor)
		{
			SFGooEditor gooEditor = UnityEngine.Object.FindObjectOfType<SFGooEditor>();
			if (gooEditor != null)
			{
				gooEditor.OnEndLevelExitButtonClicked();
			}
			return;
		}
		SFCheckPoint.ClearCheckPoints();
		// The pause animator may have left timeScale at 0, so it is restored before leaving the
		// scene.
		UnityEngine.Time.timeScale = 1f;
		if (Soomla.Levelup.SoomlaLevelUp.InitialWorld != null)
		{
			Soomla.Levelup.Level level = Soomla.Levelup.SoomlaLevelUp.GetLevel("Level" + SFGooGlobals.LevelIndex);
			if (level.State == Soomla.Levelup.Level.LevelState.Running || level.State == Soomla.Levelup.Level.LevelState.Paused)
			{
				level.End(false);
			}
		}
		SFGooGlobals.GooPlayMode = SFGooPlayMode.Normal;
		SFGooGlobals.ShowMapScreen = true;
		SFSingleton<SFMusicThemeManager>.Instance.SetWaterState(false);
		// Uses the level loader when one exists and falls back to Application.LoadLevel otherwise.
		// The retry, next-mode and continue paths follow the same pattern.
		if (SFGooLevelLoader.GetInstance() != null)
		{
			SFGooLevelLoader.GetInstance().LoadLevel(SFGooGlobals.MainSceneName, null, false);
		}
		else
		{
			UnityEngine.Application.LoadLevel(SFGooGlobals.MainSceneName);
		}
	}

	/// <summary>
	/// When an ad can be shown, NextModeButtonClicked is assigned as the rotator's
	/// OnAdRotatorClosed callback before Show. Otherwise it runs at once. OnRetryButtonClicked and
	/// OnContinueButtonClicked work the same way.
	/// </summary>
	public void OnNextModeButtonClicked()
	{
		if (SFAdRotator.GetInstance().CanShowAd())
		{
			SFAdRotator.GetInstance().OnAdRotatorClosed = this.NextModeButtonClicked;
			SFAdRotator.GetInstance().Show();
		}
		else
		{
			this.NextModeButtonClicked();
		}
	}

	/// <summary>
	/// Reloads the current scene in the next mode of the cycle Normal, Survival, TimeTrial, then
	/// Normal again; finishing Survival reloads the same scene as TimeTrial. It also resets deaths
	/// and checkpoints and marks the level completed. In the editor, the editor's retry handler is
	/// used instead.
	/// </summary>
	public void NextModeButtonClicked()
	{
		if (SFGooGlobals.GooEditor)
		{
			SFGooEditor gooEditor = UnityEngine.Object.FindObjectOfType<SFGooEditor>();
			gooEditor.OnEndLevelRetryButtonClicked();
			return;
		}
		UnityEngine.Time.timeScale = 1f;
		SFGooGlobals.DeathCount = 0;
		SFGooGlobals.ShowMapScreen = true;
		SFGooGlobals.LevelCompleted = true;
		SFCheckPoint.ClearCheckPoints();
		switch (SFGooGlobals.GooPlayMode)
		{
		case SFGooPlayMode.Normal:
			SFGooGlobals.GooPlayMode = SFGooPlayMode.Survival;
			break;
		case SFGooPlayMode.Survival:
			SFGooGlobals.GooPlayMode = SFGooPlayMode.TimeTrial;
			break;
		case SFGooPlayMode.TimeTrial:
			SFGooGlobals.GooPlayMode = SFGooPlayMode.Normal;
			break;
		}
		if (SFGooLevelLoader.GetInstance() != null)
		{
			// The loader takes the loaded scene index as a string and is passed a callback that
			// sets timeScale back to 1.
			SFGooLevelLoader.GetInstance().LoadLevel(string.Empty + UnityEngine.Application.loadedLevel, delegate
			{
				UnityEngine.Time.timeScale = 1f;
			}, false);
		}
		else
		{
			// Without the loader, the music manager is told about the reload right after
			// LoadLevel.
			UnityEngine.Application.LoadLevel(UnityEngine.Application.loadedLevel);
			SFSingleton<SFMusicThemeManager>.Instance.NotifyLevelWasLoaded();
		}
	}

	public void OnQuitButtonClicked()
	{
		UnityEngine.Time.timeScale = 1f;
		UnityEngine.Application.Quit();
	}

	/// <summary>
	/// Ends the level once per HUD. It records progress and metrics, ends the level-up library
	/// level with scores and hides this HUD, then after 1 second spawns end_level and configures
	/// its SFEndlevelgears. runOutOfTime marks a time-trial timeout. A non-null animFinishedAction
	/// switches Normal mode to the flawless rule and is passed on as the gears' ShowButtonsAction.
	/// </summary>
	public void ShowFinishMenu(bool runOutOfTime = false, UnityAction animFinishedAction = null)
	{
		if (this._finished)
		{
			return;
		}
		this._finished = true;
		SFCheckPoint.ClearCheckPoints();
		// In the editor, only checkpoints are cleared and the editor is notified; no progress,
		// scores or achievements are written.
		if (SFGooGlobals.GooEditor)
		{
			SFGooEditor gooEditor = UnityEngine.Object.FindObjectOfType<SFGooEditor>();
			gooEditor.NotifyLevelFinished();
			return;
		}
		SFSingleton<SFAppMetrica>.Instance.ReportEvent("FinishedFirstLevel", true);
		UnityEngine.PlayerPrefs.SetInt("FFL", 1);
		int levelIndex = SFGooGlobals.LevelIndex;
		// Read before any progress is written, so the second HasCrystal check further down can
		// tell whether this finish newly earned the crystal. It also decides JumpToEnd.
		bool alreadyCompleted = SFMapScreen.HasCrystal(levelIndex);
		if (levelIndex == 1)
		{
			SFSingleton<SFAppMetrica>.Instance.ReportFirstLevelCompleted();
		}
		SFSingleton<SFAppMetrica>.Instance.ReportEvent("FinishedLevel" + levelIndex, true);
		// Increments the per-level completion counter. The next level is unlocked only when a
		// PIMNextLevel entry exists, since -1 means none.
		int timesCompleted = UnityEngine.PlayerPrefs.GetInt(SFGooGlobals.GetPrefId("PISNumTimesLevelCompleted", levelIndex), 0);
		UnityEngine.PlayerPrefs.SetInt(SFGooGlobals.GetPrefId("PISNumTimesLevelCompleted", levelIndex), timesCompleted + 1);
		int nextLevel = UnityEngine.PlayerPrefs.GetInt(SFGooGlobals.GetPrefId("PIMNextLevel", levelIndex), -1);
		if (nextLevel != -1)
		{
			UnityEngine.PlayerPrefs.SetInt(SFGooGlobals.GetPrefId("PISLevelUnlocked", nextLevel), 1);
		}
		if (SFGooGlobals.GooPlayMode == SFGooPlayMode.Normal)
		{
			// Normal mode completes on the goo's Flawless flag when animFinishedAction is set.
			// Otherwise it needs at least 80 percent of the collectibles with integer math, so a
			// total of 25 needs 20 and a total of 7 needs 5.
			int requiredCollectibles = 80 * this.goo.TotalCollectibleCount / 100;
			bool completed = false;
			if (animFinishedAction != null)
			{
				completed = this.goo.Flawless;
			}
			else
			{
				completed = (this.goo.CollectibleCount >= requiredCollectibles);
			}
			if (completed)
			{
				UnityEngine.PlayerPrefs.SetInt(SFGooGlobals.GetPrefId("PISNormalCompleted", levelIndex), 1);
			}
		}
		else if (SFGooGlobals.GooPlayMode == SFGooPlayMode.Survival)
		{
			UnityEngine.PlayerPrefs.SetInt(SFGooGlobals.GetPrefId("PISSurvivalCompleted", levelIndex), 1);
		}
		else if (SFGooGlobals.GooPlayMode == SFGooPlayMode.TimeTrial)
		{
			// A time trial counts as completed when elapsed is within PIMTimeTrialSecs, which
			// defaults to 10 when unset. This limit is separate from the TimeTrialTime read in
			// Start.
			float timeTrialSecs = UnityEngine.PlayerPrefs.GetFloat(SFGooGlobals.GetPrefId("PIMTimeTrialSecs", SFGooGlobals.LevelIndex), 10f);
			float elapsed = UnityEngine.Time.time - SFGooGlobals.LevelStartTime;
			if (elapsed <= timeTrialSecs)
			{
				UnityEngine.PlayerPrefs.SetInt(SFGooGlobals.GetPrefId("PISTimeTrialCompleted", levelIndex), 1);
			}
			// The score is posted only for runs that did not time out, to the first leaderboard
			// with this LevelId, as elapsed times 1000: 42.5 seconds posts 42500.
			if (!runOutOfTime && SFPlatformAchievementsManager.GetInstance() != null)
			{
				SFPlatformLeaderboard leaderboard = SFPlatformAchievementsManager.GetInstance().Leaderboards.FirstOrDefault((SFPlatformLeaderboard x) => x.LevelId == SFGooGlobals.LevelIndex);
				if (leaderboard != null)
				{
					float scoreMultiplier = 1000f;
					SFPlatformAchievementsManager.GetInstance().PostScore(leaderboard, (long)(elapsed * scoreMultiplier));
				}
			}
		}
		bool hasSurvival = UnityEngine.PlayerPrefs.GetInt(SFGooGlobals.GetPrefId("PIMHasSurvival", levelIndex), 0) == 1;
		bool hasTimeTrial = UnityEngine.PlayerPrefs.GetInt(SFGooGlobals.GetPrefId("PIMHasTimeTrial", levelIndex), 0) == 1;
		// Crystal-count events at 5, 10, 16 and 20, plus the crystal and boss achievements, fire
		// only when the crystal was absent before this finish and is present now.
		if (!alreadyCompleted && SFPlatformAchievementsManager.GetInstance() != null)
		{
			bool hasCrystal = SFMapScreen.HasCrystal(levelIndex);
			if (hasCrystal)
			{
				int crystalCount = SFMapScreen.GetCrystalCount();
				if (crystalCount >= 5)
				{
					SFSingleton<SFAppMetrica>.Instance.ReportEvent("Got5Crystals", true);
				}
				if (crystalCount >= 10)
				{
					SFSingleton<SFAppMetrica>.Instance.ReportEvent("Got10Crystals", true);
				}
				if (crystalCount >= 16)
				{
					SFSingleton<SFAppMetrica>.Instance.ReportEvent("Got16Crystals", true);
				}
				if (crystalCount >= 20)
				{
					SFSingleton<SFAppMetrica>.Instance.ReportEvent("Got20Crystals", true);
				}
				SFDebug.Log("crystal obtained");
				SFPlatformAchievementsManager.GetInstance().IncrementSteamStat("StatCrystals");
				SFPlatformAchievementsManager.GetInstance().IncrementAchievement("Evolution1");
				SFPlatformAchievementsManager.GetInstance().IncrementAchievement("Evolution2");
				SFPlatformAchievementsManager.GetInstance().IncrementAchievement("Evolution3");
				SFPlatformAchievementsManager.GetInstance().IncrementAchievement("Evolution4");
				if (SFGooGlobals.IsBossLevel)
				{
					SFPlatformAchievementsManager.GetInstance().IncrementSteamStat("StatBosses");
					SFPlatformAchievementsManager.GetInstance().IncrementAchievement("Bosses");
				}
			}
		}
		this.IncrementAchievements();
		if (Soomla.Levelup.SoomlaLevelUp.InitialWorld != null)
		{
			Soomla.Levelup.Level level = Soomla.Levelup.SoomlaLevelUp.GetLevel("Level" + SFGooGlobals.LevelIndex);
			Soomla.Levelup.Score collectibleScore = Soomla.Levelup.SoomlaLevelUp.GetScore("CollectibleScore" + SFGooGlobals.LevelIndex);
			Soomla.Levelup.Score survivalScore = Soomla.Levelup.SoomlaLevelUp.GetScore("SurvivalScore" + SFGooGlobals.LevelIndex);
			Soomla.Levelup.Score timeTrialScore = Soomla.Levelup.SoomlaLevelUp.GetScore("TimeTrialScore" + SFGooGlobals.LevelIndex);
			// Scores start from defaults of 0, 1000 and 100000, and only the current mode's score
			// is overwritten before level.End(true). A timed-out time trial keeps the 100000
			// default.
			collectibleScore.SetTempScore(0.0);
			if (survivalScore != null)
			{
				survivalScore.SetTempScore(1000.0);
			}
			if (timeTrialScore != null)
			{
				timeTrialScore.SetTempScore(100000.0);
			}
			if (SFGooGlobals.GooPlayMode == SFGooPlayMode.Normal)
			{
				int requiredCollectibles = 80 * this.goo.TotalCollectibleCount / 100;
				if (animFinishedAction != null)
				{
					collectibleScore.SetTempScore((!this.goo.Flawless) ? 0 : 100);
				}
				else
				{
					// A percentage of the 80 percent target, so it can pass 100: 15 of a 20 target
					// gives 75, and 22 gives 110.
					int percentage = 100 * this.goo.CollectibleCount / requiredCollectibles;
					collectibleScore.SetTempScore(percentage);
				}
			}
			else if (SFGooGlobals.GooPlayMode == SFGooPlayMode.Survival)
			{
				survivalScore.SetTempScore(0.0);
			}
			else if (SFGooGlobals.GooPlayMode == SFGooPlayMode.TimeTrial && !runOutOfTime)
			{
				float elapsed = UnityEngine.Time.time - SFGooGlobals.LevelStartTime;
				timeTrialScore.SetTempScore(elapsed);
			}
			level.End(true);
		}
		// Deactivating the HUD runs OnDisable and stops Update. The goo loses input and is pushed
		// only outside TimeTrial and when animFinishedAction is null.
		base.gameObject.SetActive(false);
		this.goo.HasInput = false;
		this.goo.PushGoo = (SFGooGlobals.GooPlayMode != SFGooPlayMode.TimeTrial && animFinishedAction == null);
		// end_level is spawned at the origin after 1 second. A further 0.01 second timer then
		// looks up its SFEndlevelgears with FindObjectOfType.
		SFTimerManager.GetInstance().AddTimer(1f, delegate
		{
			UnityEngine.Object.Instantiate(this.end_level, Vector3.zero, Quaternion.identity);
			SFTimerManager.GetInstance().AddTimer(0.01f, delegate
			{
				// Unity's overloaded == reports a destroyed HUD as null, for example after a scene
				// change, and the setup is then skipped.
				if (this == null)
				{
					return;
				}
				SFEndlevelgears endLevelGears = UnityEngine.Object.FindObjectOfType<SFEndlevelgears>();
				endLevelGears.RetryButton.OnClickAction = this.OnRetryButtonClicked;
				endLevelGears.NextButton.OnClickAction = this.OnContinueButtonClicked;
				endLevelGears.NextModeButton.OnClickAction = this.OnNextModeButtonClicked;
				// hard_mode starts true when the level has a survival mode or animFinishedAction
				// is set. The mode branches below can still override the gear fields.
				endLevelGears.hard_mode = (hasSurvival || animFinishedAction != null);
				endLevelGears.time_trial = hasTimeTrial;
				endLevelGears.current_gear = 0;
				endLevelGears.ShowButtonsAction = animFinishedAction;
				// current_gear is 0 for Normal, 1 for Survival and 2 for TimeTrial. The flawless
				// variant of Normal shows a single gear worth 0 or 1.
				if (SFGooGlobals.GooPlayMode == SFGooPlayMode.Normal)
				{
					if (animFinishedAction == null)
					{
						endLevelGears.current_gear = 0;
						endLevelGears.max_collectibles = 80 * this.goo.TotalCollectibleCount / 100;
						endLevelGears.collected_collectibles = this.goo.CollectibleCount;
					}
					else
					{
						endLevelGears.current_gear = 0;
						endLevelGears.normal_mode = false;
						endLevelGears.hard_mode = true;
						endLevelGears.time_trial = false;
						endLevelGears.max_collectibles = 1;
						endLevelGears.collected_collectibles = ((!this.goo.Flawless) ? 0 : 1);
					}
				}
				else if (SFGooGlobals.GooPlayMode == SFGooPlayMode.Survival)
				{
					endLevelGears.current_gear = 1;
					endLevelGears.max_collectibles = 1;
					endLevelGears.collected_collectibles = 1;
				}
				else if (SFGooGlobals.GooPlayMode == SFGooPlayMode.TimeTrial)
				{
					endLevelGears.current_gear = 2;
					endLevelGears.time_elapsed = UnityEngine.Time.time - SFGooGlobals.LevelStartTime;
					// Reads the time limit from the same mission Start used, truncated to whole
					// seconds. The casts assume a RecordMission whose gate is a RecordGate.
					Soomla.Levelup.RecordMission recordMission = (Soomla.Levelup.RecordMission)Soomla.Levelup.SoomlaLevelUp.GetMission("TimeTrialMission" + SFGooGlobals.LevelIndex);
					Soomla.Levelup.RecordGate recordGate = (Soomla.Levelup.RecordGate)recordMission.Gate;
					endLevelGears.time_limit = (int)recordGate.DesiredRecord;
				}
				// JumpToEnd is set only when the crystal was already held before this finish and
				// the run did not time out. Initialize runs last, after every field has been set.
				endLevelGears.JumpToEnd = (alreadyCompleted && !runOutOfTime);
				endLevelGears.Initialize();
			}, true, string.Empty);
		}, true, string.Empty);
	}

	public void OnRetryButtonClicked()
	{
		if (SFAdRotator.GetInstance().CanShowAd())
		{
			SFAdRotator.GetInstance().OnAdRotatorClosed = this.RetryButtonClicked;
			SFAdRotator.GetInstance().Show();
		}
		else
		{
			this.RetryButtonClicked();
		}
	}

	/// <summary>
	/// Reloads the current scene in the same play mode. It ends a running or paused level as not
	/// completed, resets deaths and checkpoints, and turns the water music state off. In the
	/// editor, the editor's retry handler takes over.
	/// </summary>
	public void RetryButtonClicked()
	{
		if (SFGooGlobals.GooEditor)
		{
			SFGooEditor gooEditor = UnityEngine.Object.FindObjectOfType<SFGooEditor>();
			gooEditor.OnEndLevelRetryButtonClicked();
			return;
		}
		UnityEngine.Time.timeScale = 1f;
		if (Soomla.Levelup.SoomlaLevelUp.InitialWorld != null)
		{
			Soomla.Levelup.Level level = Soomla.Levelup.SoomlaLevelUp.GetLevel("Level" + SFGooGlobals.LevelIndex);
			if (level.State == Soomla.Levelup.Level.LevelState.Running || level.State == Soomla.Levelup.Level.LevelState.Paused)
			{
				level.End(false);
			}
		}
		SFGooGlobals.DeathCount = 0;
		SFCheckPoint.ClearCheckPoints();
		SFSingleton<SFMusicThemeManager>.Instance.SetWaterState(false);
		if (SFGooLevelLoader.GetInstance() != null)
		{
			SFGooLevelLoader.GetInstance().LoadLevel(string.Empty + UnityEngine.Application.loadedLevel, delegate
			{
				UnityEngine.Time.timeScale = 1f;
			}, false);
		}
		else
		{
			UnityEngine.Application.LoadLevel(UnityEngine.Application.loadedLevel);
			SFSingleton<SFMusicThemeManager>.Instance.NotifyLevelWasLoaded();
		}
	}

	public void OnContinueButtonClicked()
	{
		if (SFAdRotator.GetInstance().CanShowAd())
		{
			SFAdRotator.GetInstance().OnAdRotatorClosed = this.ContinueButtonClicked;
			SFAdRotator.GetInstance().Show();
		}
		else
		{
			this.ContinueButtonClicked();
		}
	}

	/// <summary>
	/// Returns to the main scene in Normal mode with the map shown and LevelCompleted set. Unlike
	/// the main-menu path, it does not end a level or clear checkpoints itself.
	/// </summary>
	public void ContinueButtonClicked()
	{
		UnityEngine.Time.timeScale = 1f;
		SFGooGlobals.GooPlayMode = SFGooPlayMode.Normal;
		SFGooGlobals.ShowMapScreen = true;
		SFGooGlobals.LevelCompleted = true;
		if (SFGooLevelLoader.GetInstance() != null)
		{
			SFGooLevelLoader.GetInstance().LoadLevel(SFGooGlobals.MainSceneName, null, false);
		}
		else
		{
			UnityEngine.Application.LoadLevel(SFGooGlobals.MainSceneName);
		}
	}

	/// <summary>
	/// Clears the pause lock, independently of the timers in the pause and resume handlers.
	/// </summary>
	public void OnPauseMenuAnimationFinished()
	{
		this.PauseMenuAnimationIsPlaying = false;
	}

	/// <summary>
	/// The ControllerChanged listener is always added. Hiding the health bar and adding the
	/// boss-battle and turns listeners happen only when HealthBar is assigned. OnDisable removes
	/// all five listeners either way.
	/// </summary>
	private void OnEnable()
	{
		SFDebug.Log("OnEnable");
		SFEventDelegator.MarkAsPermanent(SFEventType.ControllerChanged);
		SFEventDelegator.AddListener(SFEventType.ControllerChanged, new SFCallback.SFCallbackHandler(this.SetOnScreenControlsState));
		if (this.HealthBar == null)
		{
			return;
		}
		this.HealthBar.gameObject.SetActive(false);
		SFEventDelegator.MarkAsPermanent(SFEventType.BossBattleEnabled);
		SFEventDelegator.MarkAsPermanent(SFEventType.BossBattleHealthUpdated);
		SFEventDelegator.MarkAsPermanent(SFEventType.BossBattleDisabled);
		SFEventDelegator.MarkAsPermanent(SFEventType.NumberOfTurnsUpdated);
		SFEventDelegator.AddListener<float, Color, Color, float>(SFEventType.BossBattleEnabled, new SFCallback.SFCallbackHandler<float, Color, Color, float>(this.OnBossEnabled));
		SFEventDelegator.AddListener<float>(SFEventType.BossBattleHealthUpdated, new SFCallback.SFCallbackHandler<float>(this.OnBossHealthUpdated));
		SFEventDelegator.AddListener(SFEventType.BossBattleDisabled, new SFCallback.SFCallbackHandler(this.OnBossDisabled));
		SFEventDelegator.AddListener(SFEventType.NumberOfTurnsUpdated, new SFCallback.SFCallbackHandler(this.OnNumberOfTurnsUpdated));
	}

	private void OnDisable()
	{
		SFEventDelegator.RemoveListener<float, Color, Color, float>(SFEventType.BossBattleEnabled, new SFCallback.SFCallbackHandler<float, Color, Color, float>(this.OnBossEnabled));
		SFEventDelegator.RemoveListener<float>(SFEventType.BossBattleHealthUpdated, new SFCallback.SFCallbackHandler<float>(this.OnBossHealthUpdated));
		SFEventDelegator.RemoveListener(SFEventType.BossBattleDisabled, new SFCallback.SFCallbackHandler(this.OnBossDisabled));
		SFEventDelegator.RemoveListener(SFEventType.ControllerChanged, new SFCallback.SFCallbackHandler(this.SetOnScreenControlsState));
		SFEventDelegator.RemoveListener(SFEventType.NumberOfTurnsUpdated, new SFCallback.SFCallbackHandler(this.OnNumberOfTurnsUpdated));
	}

	/// <summary>
	/// Applies the change 0.3 seconds later. Hiding acts only on a visible bar and records it in
	/// _healthBarWasActive; showing restores only a bar recorded that way, so a bar hidden by
	/// OnBossDisabled stays hidden after resume.
	/// </summary>
	private void UpdateHealthBarActiveState(bool activate)
	{
		if (this.HealthBar == null)
		{
			return;
		}
		SFTimerManager.GetInstance().AddTimer(0.3f, delegate
		{
			if (activate)
			{
				if (this._healthBarWasActive)
				{
					this.HealthBar.gameObject.SetActive(true);
					this._healthBarWasActive = false;
				}
			}
			else if (this.HealthBar.gameObject.active)
			{
				this.HealthBar.gameObject.SetActive(false);
				this._healthBarWasActive = true;
			}
		}, true, string.Empty);
	}

	/// <summary>
	/// Shows the bar and sets it to maxHealth first. Color.clear and -1 act as keep-current values,
	/// leaving StartColor, EndColor or UpdateDuration unchanged.
	/// </summary>
	private void OnBossEnabled(float maxHealth, Color startColor, Color endColor, float updateDuration = -1f)
	{
		if (this.HealthBar == null)
		{
			return;
		}
		this.HealthBar.gameObject.SetActive(true);
		this.HealthBar.SetHealth(maxHealth);
		if (startColor != Color.clear)
		{
			this.HealthBar.StartColor = startColor;
		}
		if (endColor != Color.clear)
		{
			this.HealthBar.EndColor = endColor;
		}
		if (updateDuration != -1f)
		{
			this.HealthBar.UpdateDuration = updateDuration;
		}
	}

	private void OnBossHealthUpdated(float newHealth)
	{
		if (this.HealthBar == null)
		{
			return;
		}
		this.HealthBar.UpdateHealth(newHealth);
	}

	private void OnBossDisabled()
	{
		if (this.HealthBar == null)
		{
			return;
		}
		this.HealthBar.gameObject.SetActive(false);
	}

	/// <summary>
	/// Each group unlocks at most once per level, tracked by a PlayerPrefs key made of the prefix
	/// plus the level index. Normal needs every collectible, and Survival needs a flawless run.
	/// TimeTrial needs a finish more than 10 seconds under PIMTimeTrialSecs: a 60 second limit
	/// finished in 45 qualifies, since 15 is more than 10.
	/// </summary>
	private void IncrementAchievements()
	{
		if (SFPlatformAchievementsManager.GetInstance() == null)
		{
			return;
		}
		if (SFGooGlobals.GooPlayMode == SFGooPlayMode.Normal)
		{
			string key = "AchCollector" + SFGooGlobals.LevelIndex;
			bool unlocked = UnityEngine.PlayerPrefs.GetInt(key, 0) == 1;
			if (!unlocked && this.goo.CollectibleCount >= this.goo.TotalCollectibleCount)
			{
				UnityEngine.PlayerPrefs.SetInt(key, 1);
				SFPlatformAchievementsManager.GetInstance().IncrementSteamStat("StatCollector");
				SFPlatformAchievementsManager.GetInstance().IncrementAchievement("Collector1");
				SFPlatformAchievementsManager.GetInstance().IncrementAchievement("Collector2");
				SFPlatformAchievementsManager.GetInstance().IncrementAchievement("Collector3");
			}
		}
		else if (SFGooGlobals.GooPlayMode == SFGooPlayMode.Survival)
		{
			string key = "AchSurvivalist" + SFGooGlobals.LevelIndex;
			bool unlocked = UnityEngine.PlayerPrefs.GetInt(key, 0) == 1;
			if (!unlocked && this.goo.Flawless)
			{
				UnityEngine.PlayerPrefs.SetInt(key, 1);
				SFPlatformAchievementsManager.GetInstance().IncrementSteamStat("StatSurvivalist");
				SFPlatformAchievementsManager.GetInstance().IncrementAchievement("Survivalist1");
				SFPlatformAchievementsManager.GetInstance().IncrementAchievement("Survivalist2");
				SFPlatformAchievementsManager.GetInstance().IncrementAchievement("Survivalist3");
			}
		}
		else if (SFGooGlobals.GooPlayMode == SFGooPlayMode.TimeTrial)
		{
			float elapsed = UnityEngine.Time.time - SFGooGlobals.LevelStartTime;
			float timeTrialSecs = UnityEngine.PlayerPrefs.GetFloat(SFGooGlobals.GetPrefId("PIMTimeTrialSecs", SFGooGlobals.LevelIndex), 10f);
			string key = "AchSpeedDemon" + SFGooGlobals.LevelIndex;
			bool unlocked = UnityEngine.PlayerPrefs.GetInt(key, 0) == 1;
			if (!unlocked && timeTrialSecs - elapsed > 10f)
			{
				UnityEngine.PlayerPrefs.SetInt(key, 1);
				SFPlatformAchievementsManager.GetInstance().IncrementSteamStat("StatSpeedDemon");
				SFPlatformAchievementsManager.GetInstance().IncrementAchievement("SpeedDemon1");
				SFPlatformAchievementsManager.GetInstance().IncrementAchievement("SpeedDemon2");
				SFPlatformAchievementsManager.GetInstance().IncrementAchievement("SpeedDemon3");
			}
		}
	}

	/// <summary>
	/// When the life manager is present and not ignoring the system, the turns label is placed past
	/// the heart slots and the hearts panel opens; with 3 slots the x offset is 3*35+30 = 135. With
	/// no life manager, or when it ignores the system, the label is hidden.
	/// </summary>
	private void OnNumberOfTurnsUpdated()
	{
		SFLifeManager lifeManager = SFLifeManager.Instance;
		if (lifeManager != null)
		{
			if (!lifeManager.IgnoreSystem())
			{
				float offsetX = SFHUD.CurrentMaxHealthSlots * 35 + 30;
				this.NumberOfTurnsText.transform.localPosition = new Vector3(offsetX, this.NumberOfTurnsText.transform.localPosition.y, this.NumberOfTurnsText.transform.localPosition.z);
				this.NumberOfTurnsText.text = "x " + lifeManager.GetNumberOfCurrentTurns();
				this.show_hearts = true;
				this.hearts_time = UnityEngine.Time.time;
				this.anim.SetTrigger("hearts");
			}
			else if (this.NumberOfTurnsText.gameObject.activeInHierarchy)
			{
				this.NumberOfTurnsText.gameObject.SetActive(false);
			}
		}
		else if (this.NumberOfTurnsText.gameObject.activeInHierarchy)
		{
			this.NumberOfTurnsText.gameObject.SetActive(false);
		}
	}
}
