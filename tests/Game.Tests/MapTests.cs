/*
 * Builds the main scene by hand and checks navigation, unlocking, level selection and mode
 * launching. The scene holds a start screen, a scrollable map of level buttons with three legs
 * each, a screen fader and a spline walker. BuildMain wires everything with the map inactive,
 * links the start screen, map and menu to each other, and assigns the fields the tests read;
 * OpenMap then presses play. Progress seeds saved progress before BuildMain runs. B5 uses the
 * statically imported LevelTests helpers to finish a level and return here.
 */
using LocalizationEditor;
using Soomla.Levelup;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static LevelTests;

/// The main scene: start screen, map with level buttons and their legs, a walker with two paths.
public class MapTests : GameTest
{
	/// <summary>
	/// Set by BuildMain and replaced on each call; OpenMap and the tests read them.
	/// </summary>
	SFStartScreen StartScreen;
	internal SFMapScreen Map;
	SFLevelButton[] Levels;
	SFScreenFader Fader;

	/// <summary>
	/// Makes two reset splines at x 0 and x 3 under the parent. B3 finds the walker one unit right
	/// of each path's origin: x 1 on path 0 and x 4 on path 1.
	/// </summary>
	static SFSplineWalker MakeWalker(Transform parent)
	{
		SFSplineWalker walker = Go("Walker", parent).AddComponent<SFSplineWalker>();
		walker.Paths = new SFBezierSpline[2];
		for (int i = 0; i < 2; i++)
		{
			walker.Paths[i] = Go("Path" + i, parent).AddComponent<SFBezierSpline>();
			walker.Paths[i].Reset();
			walker.Paths[i].transform.position = new Vector3(3 * i, 0, 0);
		}
		return walker;
	}

	/// <summary>
	/// levels is the number of level buttons, and setup runs on each button last, so it can
	/// override any field. loadScene false keeps the current scene and skips the final step, which
	/// B5 uses after a level has already returned to main.
	/// </summary>
	internal void BuildMain(int levels = 3, bool loadScene = true, System.Action<SFLevelButton> setup = null)
	{
		SFGooGlobals.GooPlayMode = SFGooPlayMode.Normal;
		if (loadScene) Host.LoadScene("main");
		GameObject prefabs = Go("Prefabs", null);
		// Inactive, so the mode-button and gear templates under it stay dormant.
		prefabs.SetActive(false);
		Go("Main Camera", null, typeof(Camera)).tag = "MainCamera";
		Fader = Go("Fader", null, typeof(RectTransform), typeof(CanvasGroup)).AddComponent<SFScreenFader>();
		Fader.Overlay = Fader.GetComponent<CanvasGroup>();
		// The fader starts clear; A2 checks it is clear again once the map is open.
		Fader.Overlay.alpha = 0f;

		GameObject map = Go("Map", null, typeof(RectTransform), typeof(Animator));
		// The map stays inactive while its fields are wired and is activated only after the start
		// screen is linked to it.
		map.SetActive(false);
		Map = map.AddComponent<SFMapScreen>();
		map.AddComponent<SFNavigationScreen>();
		Map.MainCamera = Camera.main;
		Map.MissionText = Ui<Text>("Mission", map.transform);
		Map.CrystalCountText = Ui<Text>("Crystals", map.transform);
		Map.NormalButtonTemplate = TheButton("Normal", prefabs.transform).gameObject;
		Map.SurvivalButtonTemplate = TheButton("Survival", prefabs.transform).gameObject;
		Map.TimeTrialButtonTemplate = TheButton("TimeTrial", prefabs.transform).gameObject;
		Map.ChallengeButtonTemplate = TheButton("Challenge", prefabs.transform).gameObject;
		Map.MissionGearTemplate = Ui<Animator>("Gear", prefabs.transform).gameObject;
		Map.BackButton = TheButton("Back", map.transform);
		Map.MapUpgradeButton = TheButton("Upgrade", map.transform);
		Map.UpgradeDialog = Ui<SFPowerUpsDialog>("Upgrades", map.transform);
		Map.UpgradeDialog.gameObject.SetActive(false);
		Map.ScrollRect = Ui<ScrollRect>("Scroll", map.transform);
		// A 1000-wide viewport over 3000-wide content. Buttons sit at x 0, 400, 800 from the
		// content's centre pivot, so centring level n gives a normalized scroll of (1500 +
		// 400(n−1) − 500) / 2000. That is 0.5 for level 1 and 0.7 for level 2, as B5 expects.
		Map.ScrollRect.GetComponent<RectTransform>().sizeDelta = new Vector2(1000, 500);
		Map.ScrollRect.content = Ui<RectTransform>("Content", Map.ScrollRect.transform);
		Map.ScrollRect.content.sizeDelta = new Vector2(3000, 1000);
		Map.StaticObjectsCanvas = Ui<Canvas>("Static", map.transform);
		Map.NumberOfTurnsGO = Go("Turns", map.transform);
		Map.Walker = MakeWalker(map.transform);
		Levels = new SFLevelButton[levels];
		for (int i = 0; i < levels; i++)
		{
			// Each button sits 400 units right of the previous one and is registered with the
			// navigation screen as a level button.
			SFLevelButton level = Levels[i] = Go("Level" + (i + 1), Map.ScrollRect.content, typeof(RectTransform), typeof(Animator)).AddComponent<SFLevelButton>();
			level.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 100);
			level.transform.localPosition = new Vector3(400 * i, 0, 0);
			map.GetComponent<SFNavigationScreen>().SelectableObjects.Add(new SFSelectableConfig { Object = level.gameObject, Type = SFSelectableObjectType.LevelButton });
			// UniqueId and LevelIndex are one-based. Only level 1 is marked first and has
			// survival, unless setup changes it.
			level.UniqueId = level.LevelIndex = i + 1;
			level.LevelName = "Level " + (i + 1);
			level.IsFirstLevel = i == 0;
			level.HasSurvival = i == 0;
			level.LevelNameText = Ui<Text>("Name", level.transform);
			// Each of the three legs has one button slot and one gear slot. B4 maps legs 0, 1 and
			// 2 to normal, survival and time trial, and all legs start hidden.
			level.Legs = new Animator[3];
			level.ButtonSlots = new Transform[3];
			level.GearSlots = new Transform[3];
			for (int j = 0; j < 3; j++)
			{
				level.Legs[j] = Ui<Animator>("Leg" + j, level.transform);
				level.Legs[j].gameObject.SetActive(false);
				level.ButtonSlots[j] = Go("Slot" + j, level.transform).transform;
				level.GearSlots[j] = Go("GearSlot" + j, level.transform).transform;
			}
			setup?.Invoke(level);
		}
		Map.LevelButtons = Levels;
		StartScreen = Go("Start", null).AddComponent<SFStartScreen>();
		StartScreen.MapScreen = Map;
		// The start screen and map point at each other, and SFMenu holds both.
		Map.StartScreen = StartScreen;
		map.SetActive(true);
		SFMenu menu = Make<SFMenu>();
		menu.StartScreen = StartScreen;
		menu.MapScreen = Map;
		if (loadScene) Host.Step();
	}

	internal void OpenMap()
	{
		// Presses play and waits 1 s for the switch to the map that A2 checks.
		StartScreen.OnPlayButtonClicked();
		Host.RunSeconds(1f);
	}

	internal static void Progress(params string[] keys)
	{
		// Sets MigratedData, which BuildMain otherwise sets on first run while unlocking level 1,
		// as the Rules test shows; each given key is then stored as 1.
		PlayerPrefs.SetInt("MigratedData", 1);
		foreach (string key in keys) PlayerPrefs.SetInt(key, 1);
	}

	[Fact]
	public void A2_MainMenu()
	{
		BuildMain();
		Assert.True(StartScreen.gameObject.activeSelf);
		Assert.False(Map.gameObject.activeSelf);
		OpenMap();
		Assert.True(Map.gameObject.activeSelf && !StartScreen.gameObject.activeSelf);
		Assert.Equal(0f, Fader.Overlay.alpha);
		Assert.True(Map.BackButton.GetComponent<Button>().interactable);
		Map.OnMapBackButtonClicked();
		Host.RunSeconds(1f);
		Assert.True(StartScreen.gameObject.activeSelf && !Map.gameObject.activeSelf);
	}

	[Fact]
	public void A8_AnimatedButton()
	{
		SFTheButton button = TheButton("Play", null);
		int clicks = 0;
		button.OnClickAction = () => clicks++;
		button.GetComponent<Button>().onClick.AddListener(button.OnClicked);
		Host.Step();
		// The click only starts the animation. OnClickAction runs when OnPressAnimationFinished
		// arrives, and the button stays non-interactable until about 0.6 s later.
		Assert.True(Host.Click(button.gameObject));
		Assert.True(button.GetComponent<Animator>().GetBool("OnClicked"));
		Host.SendAnimationEvent(button.gameObject, "OnPressAnimationFinished");
		Assert.Equal(1, clicks);
		Assert.False(button.GetComponent<Button>().interactable);
		Host.RunSeconds(0.6f);
		Assert.True(button.GetComponent<Button>().interactable);
	}

	[Fact]
	public void B1_MapState()
	{
		// Levels 1 and 2 end up unlocked; 3 to 6 stay locked, level 6 even with PISLevelUnlocked6
		// set.
		Progress("PISNormalCompleted1", "PISSurvivalCompleted1", "PISLevelUnlocked2", "PISNormalCompleted2", "PISLevelUnlocked6");
		BuildMain(6);
		OpenMap();
		Assert.Equal(new[] { false, false, true, true, true, true }, System.Array.ConvertAll(Levels, l => l.IsLocked()));
		Assert.Equal(" x 2", Map.CrystalCountText.text);
		Assert.True(Map.MapUpgradeButton.gameObject.activeSelf);
		// Level 1 has survival completed, so its slot-1 button is usable and its slot-1 gear lit;
		// level 3 is locked, so its normal button is not usable.
		Assert.True(Levels[0].ButtonSlots[1].GetComponentInChildren<Button>().interactable);
		Assert.False(Levels[2].ButtonSlots[0].GetComponentInChildren<Button>().interactable);
		Assert.True(Levels[0].GearSlots[1].GetComponentInChildren<Animator>().GetBool("IsActive"));
		// Opening the map writes the level count and level 1's next level to PlayerPrefs and
		// registers the survival mission.
		Assert.Equal(6, PlayerPrefs.GetInt("PIMNumLevels"));
		Assert.Equal(2, PlayerPrefs.GetInt("PIMNextLevel1"));
		Assert.NotNull(SoomlaLevelUp.GetMission("SurvivalMission1"));
	}

	[Fact]
	public void B2_SelectLevel()
	{
		// Level 2 is unlocked and, as BuildMain sets it up, offers only normal mode, so only leg 0
		// extends and the mission text is the normal-only string.
		Progress("PISLevelUnlocked2");
		BuildMain();
		OpenMap();
		Assert.True(Host.Click(Levels[1].gameObject));
		Host.RunSeconds(1f);
		Assert.True(Levels[1].Legs[0].gameObject.activeSelf && Levels[1].Legs[0].GetBool("IsExtended"));
		Assert.Equal(LEManager.GetLocString("lvl_info_normal_only"), Map.MissionText.text);
		Assert.True(Map.CameraFocus);
		// The walker's path index is the selected level's index minus one.
		Assert.Equal(1, Map.Walker.GetCurrentPathIndex());
		Map.OnMapBackButtonClicked();
		Host.RunSeconds(1f);
		Assert.False(Levels[1].Legs[0].GetBool("IsExtended") || Map.CameraFocus);
		Assert.True(Map.gameObject.activeSelf);
		// Level 3 is locked, so clicking it does not select it.
		Host.Click(Levels[2].gameObject);
		Assert.False(Levels[2].GetComponent<Animator>().GetBool("IsSelected"));

		// A level button selected before its first frame (its Start not yet run) shows selected.
		SFLevelButton fresh = Go("Level4", Map.ScrollRect.content, typeof(RectTransform), typeof(Animator)).AddComponent<SFLevelButton>();
		// Setting only Legs is enough for SetSelected to mark the button selected and extend its
		// leg.
		fresh.Legs = new[] { Ui<Animator>("Leg", fresh.transform) };
		fresh.SetSelected(true);
		Assert.True(fresh.GetComponent<Animator>().GetBool("IsSelected") && fresh.Legs[0].GetBool("IsExtended"));
	}

	[Fact]
	public void B3_Walker()
	{
		SFSplineWalker walker = MakeWalker(null);
		walker.OnMapScreenEnabled();
		Assert.Equal(new Vector3(1, 0, 0), walker.transform.position);
		walker.SetDestinationIndex(1);
		Host.RunSeconds(0.5f);
		Assert.Equal(1, walker.GetCurrentPathIndex());
		Assert.True(Vector3.Distance(new Vector3(4, 0, 0), walker.transform.position) < 0.01f);
		// After Restart, a new walker starts on path 1, the index reached before the restart.
		Restart();
		walker = MakeWalker(null);
		walker.OnMapScreenEnabled();
		Assert.Equal(1, walker.GetCurrentPathIndex());
	}

	[Fact]
	public void B4_StartLevel()
	{
		Progress("PISLevelUnlocked2", "PISNormalCompleted2", "PISSurvivalCompleted2", "PISLevelUnlocked3");
		// Each tuple gives the level, the leg clicked and the mode expected; setup makes level 3 a
		// boss level.
		foreach (var (level, leg, mode) in new[] { (2, 0, SFGooPlayMode.Normal), (2, 1, SFGooPlayMode.Survival), (2, 2, SFGooPlayMode.TimeTrial), (3, 0, SFGooPlayMode.Normal) })
		{
			// The scene is rebuilt on each pass because starting a level loads that level's scene.
			BuildMain(3, true, l => { l.HasSurvival = l.HasTimeTrial = true; l.IsBossLevel = l.LevelIndex == 3; });
			OpenMap();
			Host.Click(Levels[level - 1].gameObject);
			Host.RunSeconds(1f);
			// The mode button placed in the leg's slot is the slot's first child; its animation
			// event launches the level.
			Host.SendAnimationEvent(Levels[level - 1].ButtonSlots[leg].GetChild(0).gameObject, "OnPressAnimationFinished");
			Host.RunSeconds(0.2f);
			Assert.Equal("" + level, Application.loadedLevelName);
			Assert.Equal(level, SFGooGlobals.LevelIndex);
			Assert.Equal(mode, SFGooGlobals.GooPlayMode);
			Assert.Equal(level == 3, SFGooGlobals.IsBossLevel);
			Assert.Equal("Level " + level, SFGooGlobals.CurrentLevelName);
		}
	}

	[Fact]
	public void B5_NextLevelUnlocks()
	{
		// Progress with no keys only sets MigratedData. Winning level 1 in normal mode with four
		// blobs and pressing Next leads back to main, where BuildMain runs without loading the
		// scene again.
		Progress();
		BuildLevel(SFGooPlayMode.Normal);
		Collect(4);
		Host.SendAnimationEvent(Finish().NextButton.gameObject, "OnPressAnimationFinished");
		Host.RunUntil(() => Application.loadedLevelName == "main");
		BuildMain(3, false);
		Host.RunSeconds(1f);
		Assert.True(Map.gameObject.activeSelf);
		// On return, level 2 is still locked with its UnLock flag set. The UnLocked animation
		// event completes the unlock, selects the level and moves the walker to path 1.
		Assert.True(Levels[1].IsLocked() && Levels[1].GetComponent<Animator>().GetBool("UnLock"));
		Host.SendAnimationEvent(Levels[1].gameObject, "UnLocked");
		Host.RunSeconds(1.5f);
		Assert.False(Levels[1].IsLocked());
		Assert.True(Levels[1].GetComponent<Animator>().GetBool("IsSelected"));
		Assert.Equal(1, Map.Walker.GetCurrentPathIndex());
		Assert.False(SFGooGlobals.LevelCompleted);
		// The view ends on level 2 (x 400 in content 3000 wide, viewport 1000), not on level 1 (0.5).
		Assert.Equal(0.7f, Map.ScrollRect.horizontalNormalizedPosition, 3);
	}

	[Fact]
	public void B6_UpgradesDialog()
	{
		Progress("PISNormalCompleted1", "PISSurvivalCompleted1");
		BuildMain();
		OpenMap();
		// Completed normal and survival modes on level 1 let the upgrade button show, as in B1.
		// Back closes the open dialog and leaves the map open.
		Host.SendAnimationEvent(Map.MapUpgradeButton.gameObject, "OnPressAnimationFinished");
		Assert.True(Map.UpgradeDialog.gameObject.activeSelf);
		Map.OnMapBackButtonClicked();
		Assert.False(Map.UpgradeDialog.gameObject.activeSelf);
		Assert.True(Map.gameObject.activeSelf);
	}

	[Fact]
	public void Rules_OldProgressMigratesOnce()
	{
		// With no saved data, the first BuildMain unlocks only level 1 and marks the data
		// migrated. After level 2 is unlocked by hand and the host restarted, the second BuildMain
		// keeps that unlock, so migration does not run again.
		BuildMain();
		Assert.Equal(1, PlayerPrefs.GetInt("PISLevelUnlocked1"));
		Assert.Equal(0, PlayerPrefs.GetInt("PISLevelUnlocked2"));
		Assert.Equal(1, PlayerPrefs.GetInt("MigratedData"));
		PlayerPrefs.SetInt("PISLevelUnlocked2", 1);
		Restart();
		BuildMain();
		Assert.False(Levels[1].IsLocked());
	}
}
