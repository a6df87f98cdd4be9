/*
 * Builds a level scene by hand and checks how the HUD, goo, collectibles, checkpoints and
 * end-of-level gears behave as simulated time advances. BuildLevel resets the shared SFGooGlobals
 * and seeds the PlayerPrefs keys for level 1. It also registers a LevelUp world and assigns the
 * static fields that Collect and Finish then use, so it must run before them. Collect and Finish
 * drive play by firing 2D trigger contacts from Tentacle and stepping the host clock. MapTests
 * imports these helpers statically, so changes to them reach both test classes.
 */
using GooglePlayGames;
using LocalizationEditor;
using Soomla.Levelup;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

/// Playing a level: a scene with a HUD, a goo of two tentacles, blobs and a level end.
public class LevelTests : GameTest
{
	/// <summary>
	/// Filled by BuildLevel and read by Collect, Finish and the tests; each BuildLevel call
	/// overwrites them, so they describe only the most recent level.
	/// </summary>
	internal static SFHUD Hud;
	internal static SFGoo Goo;
	internal static Collider2D Tentacle;
	/// <summary>
	/// Prefabs is kept inactive, so objects under it, such as the end-level gears, neither run nor
	/// turn up in FindObjectOfType; LevelEnd is the trigger that Finish touches.
	/// </summary>
	internal static GameObject Prefabs, LevelEnd;

	/// <summary>
	/// SetParent with worldPositionStays false keeps the new object's local transform values, and a
	/// null parent leaves the object at the scene root.
	/// </summary>
	internal static GameObject Go(string name, Transform parent, params System.Type[] types)
	{
		GameObject go = new GameObject(name, types);
		if (parent != null) go.transform.SetParent(parent, false);
		return go;
	}

	/// <summary>
	/// UI components need a RectTransform, so it is added before T; the T component is returned
	/// rather than its GameObject.
	/// </summary>
	internal static T Ui<T>(string name, Transform parent) where T : Component
	{
		return Go(name, parent, typeof(RectTransform), typeof(T)).GetComponent<T>();
	}

	/// <summary>
	/// Gives SFTheButton the Button, Image and Animator that A8 drives through its click animation.
	/// </summary>
	internal static SFTheButton TheButton(string name, Transform parent)
	{
		return Go(name, parent, typeof(RectTransform), typeof(Button), typeof(Image), typeof(Animator), typeof(SFTheButton)).GetComponent<SFTheButton>();
	}

	/// The in-game HUD a level scene holds.
	internal static SFHUD MakeHud()
	{
		GameObject hud = Go("HUD", null, typeof(RectTransform), typeof(Canvas), typeof(CanvasGroup), typeof(Animator));
		// This local shadows the static Hud field; BuildLevel assigns the returned value to the
		// field.
		SFHUD Hud = hud.AddComponent<SFHUD>();
		Hud.anim = hud.GetComponent<Animator>();
		Hud.LeftButton = Ui<Button>("Left", hud.transform);
		Hud.RightButton = Ui<Button>("Right", hud.transform);
		Hud.JumpButton = Ui<Button>("Jump", hud.transform);
		Hud.SmashButton = Ui<Button>("Smash", hud.transform);
		// Only the four control buttons exist at this point, so only they get an Image; the Resume
		// button added later has none.
		foreach (Button b in hud.GetComponentsInChildren<Button>()) b.gameObject.AddComponent<Image>();
		Hud.VirtualPadLeft = Ui<SFVirtualPad>("Pad", hud.transform);
		Hud.PauseImage = Go("PauseImage", hud.transform);
		Hud.CollectiblesGameObject = Go("Collectibles", hud.transform);
		Hud.TimeCountDownObject = Go("Countdown", hud.transform);
		// C2 reads the countdown text from this child through GetComponentInChildren.
		Ui<Text>("Text", Hud.TimeCountDownObject.transform);
		// The countdown starts hidden; C2 asserts that a time-trial level shows it.
		Hud.TimeCountDownObject.SetActive(false);
		Hud.TimeText = Ui<Text>("TimeText", hud.transform);
		Hud.CollectibleText = Ui<Text>("CollectibleText", hud.transform);
		Hud.LevelNameText = Ui<Text>("LevelName", hud.transform);
		Hud.FinalCollectiblesText = Ui<Text>("FinalCollectibles", hud.transform);
		Hud.FinalTimeText = Ui<Text>("FinalTime", hud.transform);
		Hud.DeathCountText = Ui<Text>("Deaths", hud.transform);
		Hud.NumberOfTurnsText = Ui<Text>("Turns", hud.transform);
		Hud.PauseMenu = Go("PauseMenu", hud.transform, typeof(RectTransform), typeof(Animator));
		Ui<Button>("Resume", Hud.PauseMenu.transform);
		// Hidden until OnPauseButtonClicked; C3 checks it is active while paused and hidden again
		// after resuming.
		Hud.PauseMenu.SetActive(false);
		Hud.ControlsMenuWindow = Ui<SFControlsMenu>("Controls", hud.transform);
		Hud.ControlsMenuWindow.gameObject.SetActive(false);
		// Three heart images, matching the health of 3 that C6 reaches after healing.
		Hud.Hearts = new[] { Ui<Image>("H0", hud.transform), Ui<Image>("H1", hud.transform), Ui<Image>("H2", hud.transform) };
		return Hud;
	}

	/// <summary>
	/// Sets up level 1 in the given mode with blobs collectibles; loadScene false builds into the
	/// current scene instead of loading scene "1".
	/// </summary>
	internal static void BuildLevel(SFGooPlayMode mode, int blobs = 5, bool loadScene = true)
	{
		// The globals are static and keep values from earlier tests, so they are reset first; C6's
		// death count of 1 is measured from this 0.
		SFGooGlobals.GooPlayMode = mode;
		SFGooGlobals.LevelIndex = 1;
		SFGooGlobals.DeathCount = 0;
		SFCheckPoint.ClearCheckPoints();
		PlayerPrefs.SetInt("PIMNextLevel1", 2);
		PlayerPrefs.SetInt("PIMHasSurvival1", 1);
		PlayerPrefs.SetInt("PIMHasTimeTrial1", 1);
		// Level 1 leads to level 2, has survival and time-trial modes, and gives a time trial 5
		// seconds; C2 runs past this limit, and C4's end text shows it as 00:05.
		PlayerPrefs.SetFloat("PIMTimeTrialSecs1", 5f);
		if (loadScene) Host.LoadScene("1");
		// The LevelUp world that the map sets up.
		Level level = new Level("Level1");
		World world = new World("world1", null, null, null, null);
		world.AddInnerWorld(level);
		// Registers the collectible, survival and time-trial scores under the level, then a record
		// mission on the time-trial score with the value 5.
		foreach (string score in new[] { "CollectibleScore1", "SurvivalScore1", "TimeTrialScore1" }) level.AddScore(new Score(score, score, false));
		level.AddMission(new RecordMission("TimeTrialMission1", "", "TimeTrialScore1", 5));
		SoomlaLevelUp.Initialize(world);
		Prefabs = Go("Prefabs", null);
		Prefabs.SetActive(false);
		SFEndlevelgears gears = Go("EndLevel", Prefabs.transform, typeof(RectTransform)).AddComponent<SFEndlevelgears>();
		gears.RetryButton = TheButton("Retry", gears.transform);
		gears.NextButton = TheButton("Next", gears.transform);
		gears.NextModeButton = TheButton("NextMode", gears.transform);
		gears.Gears = new[] { Ui<Animator>("G0", gears.transform), Ui<Animator>("G1", gears.transform), Ui<Animator>("G2", gears.transform) };
		gears.CollectedText = Ui<Text>("Collected", gears.transform);
		gears.TimeText = Ui<Text>("Time", gears.transform);
		gears.Buttons = Go("Buttons", gears.transform);

		Hud = MakeHud();
		// The HUD receives the gears through end_level; Finish looks for an active SFEndlevelgears
		// only after the level end has been reached.
		Hud.end_level = gears.transform;

		GameObject goo = Go("Goo", null);
		// Tentacle0's collider is the other collider in every trigger these tests fire; Tentacle1
		// sits 2 units to its right.
		Tentacle = Go("Tentacle0", goo.transform, typeof(BoxCollider2D), typeof(Rigidbody2D), typeof(SFTentacle)).GetComponent<Collider2D>();
		Go("Tentacle1", goo.transform, typeof(BoxCollider2D), typeof(Rigidbody2D), typeof(SFTentacle)).transform.position = new Vector3(2, 0, 0);
		Goo = goo.AddComponent<SFGoo>();
		// With the default five blobs, the HUD reads x/4. Four collected finishes a normal level
		// and three does not, as C2, C4 and the Rules test assert.
		for (int i = 0; i < blobs; i++) Go("Blob" + i, null, typeof(BoxCollider2D), typeof(SFCollectible));
		LevelEnd = Go("LevelEnd", null, typeof(BoxCollider2D), typeof(SFLevelEnd));
		// Steps the host once so everything built here is running before the caller acts.
		Host.Step();
	}

	internal static void Collect(int count)
	{
		// Triggers the first count blobs in the order FindObjectsOfType returns them. Because of
		// the post-decrement, a count of 0 or less touches none, and a count above the blob total
		// touches all.
		foreach (SFCollectible blob in Object.FindObjectsOfType<SFCollectible>())
			if (count-- > 0) Host.Trigger2D(blob.gameObject, Tentacle, true);
		Host.Step();
	}

	internal static SFEndlevelgears Finish()
	{
		// Touches the level end, waits 1.2 s before looking up the gears, then waits 1.5 s more
		// before returning them.
		Host.Trigger2D(LevelEnd, Tentacle, true);
		Host.RunSeconds(1.2f);
		SFEndlevelgears gears = Object.FindObjectOfType<SFEndlevelgears>();
		Host.RunSeconds(1.5f);
		return gears;
	}

	[Fact]
	public void A7_Toast()
	{
		SFInGameMessage.ShowMessage(LEKeys.skin_unlocked);
		SFInGameMessage toast = Object.FindObjectOfType<SFInGameMessage>();
		Assert.Equal(LEManager.GetLocString(LEKeys.skin_unlocked), toast.UiText.text);
		// One second in, the toast is fully opaque; within 5.5 s in all it is destroyed.
		Host.RunSeconds(1f);
		Assert.Equal(1f, toast.UiCanvasGroup.alpha);
		Host.RunSeconds(4.5f);
		// Assert.False passes on a destroyed object because Unity's equality operator treats it as
		// null.
		Assert.False(toast);
	}

	[Fact]
	public void C1_TitleCard()
	{
		// A survival run of level 3 that also has a time trial; the title card must still pick the
		// survival mode text and objective.
		SFGooGlobals.CurrentLevelName = "The Lab";
		SFGooGlobals.GooPlayMode = SFGooPlayMode.Survival;
		SFGooGlobals.LevelIndex = 3;
		SFGooGlobals.IsBossLevel = false;
		PlayerPrefs.SetInt("PIMHasTimeTrial3", 1);
		SFLevelTitle title = Make<SFLevelTitle>();
		title.text = Ui<Text>("Name", title.transform);
		title.ModeText = Ui<Text>("Mode", title.transform);
		title.ObjectiveText = Ui<Text>("Objective", title.transform);
		title.Canv = Ui<Canvas>("Canvas", title.transform);
		Host.Step();
		Assert.Equal("The Lab", title.text.text);
		Assert.Equal(LEManager.GetLocString(LEKeys.txt_mode_survival), title.ModeText.text);
		Assert.Equal(LEManager.GetLocString(LEKeys.lvl_info_compl_survival), title.ObjectiveText.text);
	}

	[Fact]
	public void C2_HUD()
	{
		BuildLevel(SFGooPlayMode.TimeTrial);
		Assert.True(Hud.TimeCountDownObject.activeSelf);
		Collect(1);
		Assert.Equal("1/4", Hud.CollectibleText.text);
		Host.RunSeconds(2f);
		Assert.Equal("2", Hud.TimeText.text);
		Assert.Equal("00:02", Hud.TimeCountDownObject.GetComponentInChildren<Text>().text);
		// Adding 3.5 s brings the run to 5.5 s, past the 5 s limit: the HUD hides, input stops and
		// the time trial is not marked completed.
		Host.RunSeconds(3.5f);
		Assert.False(Hud.gameObject.activeSelf);
		Assert.False(Goo.HasInput);
		Assert.Equal(0, PlayerPrefs.GetInt("PISTimeTrialCompleted1", 0));
	}

	[Fact]
	public void C3_Pause()
	{
		BuildLevel(SFGooPlayMode.Normal);
		// Pausing sets timeScale to 0 and shows the pause menu; resuming restores 1 and hides it.
		Hud.OnPauseButtonClicked();
		Host.RunSeconds(0.5f);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(Hud.PauseMenu.activeSelf && Hud.Paused);
		Assert.True(Hud.PauseMenu.GetComponent<Animator>().GetBool("IsVisible"));
		Hud.OnResumeButtonClicked();
		Host.RunSeconds(1.2f);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(Hud.PauseMenu.activeSelf || Hud.Paused);

		// A boss bar hidden by a pause comes back at the resume, but not once the boss is gone.
		Hud.gameObject.SetActive(false);
		// The HUD stays inactive while the bar is added and wired, so when the HUD is reactivated,
		// HealthSlider and HealthImage are already set.
		Hud.HealthBar = Go("Bar", Hud.transform, typeof(RectTransform), typeof(Slider), typeof(Image)).AddComponent<SFHealthBar>();
		Hud.HealthBar.HealthSlider = Hud.HealthBar.GetComponent<Slider>();
		Hud.HealthBar.HealthImage = Hud.HealthBar.GetComponent<Image>();
		Hud.gameObject.SetActive(true);
		SFEventDelegator.Broadcast(SFEventType.BossBattleEnabled, 3f, Color.clear, Color.clear, -1f);
		// In pass 0 the bar returns after resume; pass 1 follows BossBattleDisabled, so the bar
		// stays hidden.
		for (int i = 0; i < 2; i++)
		{
			Hud.OnPauseButtonClicked();
			Host.RunSeconds(0.5f);
			Assert.False(Hud.HealthBar.gameObject.activeSelf);
			Hud.OnResumeButtonClicked();
			Host.RunSeconds(1.2f);
			Assert.Equal(i == 0, Hud.HealthBar.gameObject.activeSelf);
			SFEventDelegator.Broadcast(SFEventType.BossBattleDisabled);
		}
	}

	/// <summary>
	/// Each mode completes level 1 with four of five blobs, setting its own completed key and
	/// lighting its gear: 0 for normal, 1 for survival, 2 for time trial.
	/// </summary>
	[Theory]
	[InlineData(SFGooPlayMode.Normal, "PISNormalCompleted1", 0)]
	[InlineData(SFGooPlayMode.Survival, "PISSurvivalCompleted1", 1)]
	[InlineData(SFGooPlayMode.TimeTrial, "PISTimeTrialCompleted1", 2)]
	public void C4_FinishLevel(SFGooPlayMode mode, string completedKey, int gear)
	{
		// A leaderboard for level 1 under an achievements manager; a score is expected under its
		// Google Play id only in time-trial mode.
		SFPlatformLeaderboard board = Make<SFPlatformLeaderboard>("Board", Make<SFPlatformAchievementsManager>().transform);
		board.LevelId = 1;
		board.GooglePlayId = "g_level1";
		BuildLevel(mode);
		Collect(4);
		// The 2 s here plus Finish's 1.2 s before the gears are found makes about 3.2 s, which the
		// time-trial text shows as 00:03 against the 5 s limit.
		Host.RunSeconds(2f);
		SFEndlevelgears gears = Finish();
		Assert.Equal(1, PlayerPrefs.GetInt(completedKey, 0));
		Assert.Equal(1, PlayerPrefs.GetInt("PISLevelUnlocked2", 0));
		Assert.Equal(1, PlayerPrefs.GetInt("PISNumTimesLevelCompleted1", 0));
		Assert.Equal(gear, gears.current_gear);
		Assert.True(gears.IsGearWon() && gears.Buttons.activeSelf);
		Assert.True(gears.Gears[gear].GetBool("IsActive"));
		Assert.Equal(mode != SFGooPlayMode.TimeTrial, gears.NextModeButton.gameObject.activeSelf);
		if (mode == SFGooPlayMode.Normal) Assert.Equal("4/4", gears.CollectedText.text);
		Assert.Equal(mode == SFGooPlayMode.TimeTrial, gears.TimeText.gameObject.activeSelf);
		if (mode == SFGooPlayMode.TimeTrial) Assert.Equal("00:03 / 00:05", gears.TimeText.text);
		if (mode == SFGooPlayMode.TimeTrial) Assert.Equal(new long[] { 2016 }, PlayGamesPlatform.Instance.Scores["g_level1"]);
		else Assert.False(PlayGamesPlatform.Instance.Scores.ContainsKey("g_level1"));
	}

	[Fact]
	public void C5_AfterLevel()
	{
		// Both button paths use a level finished without collecting. The level is built again for
		// the second path because Retry reloaded the scene.
		BuildLevel(SFGooPlayMode.Survival);
		SFEndlevelgears gears = Finish();
		// The press action runs on the button's animation event, as A8 shows, so the test sends
		// that event directly.
		Host.SendAnimationEvent(gears.RetryButton.gameObject, "OnPressAnimationFinished");
		Host.Step(3);
		Assert.Equal("1", Application.loadedLevelName);
		Assert.False(gears);

		BuildLevel(SFGooPlayMode.Survival);
		gears = Finish();
		Host.SendAnimationEvent(gears.NextButton.gameObject, "OnPressAnimationFinished");
		Host.Step(3);
		Assert.Equal("main", Application.loadedLevelName);
		Assert.True(SFGooGlobals.ShowMapScreen && SFGooGlobals.LevelCompleted);
		Assert.Equal(SFGooPlayMode.Normal, SFGooGlobals.GooPlayMode);
	}

	[Fact]
	public void C6_GooHealth()
	{
		BuildLevel(SFGooPlayMode.Normal);
		// Touching this checkpoint at (10, 5, 0) sets where the goo is asserted to be after it
		// respawns.
		GameObject checkPoint = Go("CheckPoint", null, typeof(BoxCollider2D), typeof(SFCheckPoint));
		checkPoint.transform.position = new Vector3(10, 5, 0);
		Host.Trigger2D(checkPoint, Tentacle, true);
		SFHeartCollectible heart = Make<SFHeartCollectible>();
		heart.collect_effect = Go("Effect", Prefabs.transform).transform;

		// At full health the heart is left in place. After one injury brings health to 2, the same
		// heart is taken and health returns to 3.
		Host.Trigger2D(heart.gameObject, Tentacle, true);
		Host.Step();
		Assert.True(heart);
		Goo.Injure();
		Assert.Equal(2, Goo.Health);
		Host.Trigger2D(heart.gameObject, Tentacle, true);
		Host.Step();
		Assert.False(heart);
		Assert.Equal(3, Goo.Health);

		// Three injuries 1.1 s apart take health from 3 to 0 and count one death; 1.6 s later the
		// goo is alive at the checkpoint and no longer flawless.
		for (int i = 0; i < 3; i++) { Host.RunSeconds(1.1f); Goo.Injure(); }
		Assert.True(Goo.IsDead());
		Assert.Equal(1, SFGooGlobals.DeathCount);
		Host.RunSeconds(1.6f);
		Assert.False(Goo.IsDead());
		Assert.Equal(new Vector3(10, 5, 0), Goo.GetAveragePos());
		Assert.False(Goo.Flawless);
	}

	[Fact]
	public void Rules_NormalModeNeedsEightyPercentAndATimeTrialItsLimit()
	{
		// Three of five blobs is below the four that complete normal mode, yet level 2 is still
		// unlocked.
		BuildLevel(SFGooPlayMode.Normal);
		Collect(3);
		SFEndlevelgears gears = Finish();
		Assert.Equal(0, PlayerPrefs.GetInt("PISNormalCompleted1", 0));
		Assert.False(gears.IsGearWon() || gears.NextModeButton.gameObject.activeSelf);
		Assert.Equal(1, PlayerPrefs.GetInt("PISLevelUnlocked2", 0));

		// This time trial runs 6 s, past its 5 s limit, so it is not completed.
		BuildLevel(SFGooPlayMode.TimeTrial);
		SFGooGlobals.TimeTrialTime = 100f;
		Host.RunSeconds(6f);
		gears = Finish();
		Assert.Equal(0, PlayerPrefs.GetInt("PISTimeTrialCompleted1", 0));
		Assert.False(gears.IsGearWon());
	}
}
