/*
 * Tests skin selection, unlocking and display through the SFSkinManager singleton and the
 * components that show skins on goo objects. The expected state at the start of each test is that
 * four skins exist, only index 0 ("Green") is unlocked and it is the current skin. GetSkin(i,
 * false) is expected to return null for a locked skin, while GetSkin(i, true) returns it anyway.
 * Restart checks that unlocks and the current choice persist. Skin boxes, the picker dialog and
 * skin effects are checked by comparing their goo or particle colours with the skin's colours
 * after host steps.
 */
using GooglePlayGames;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class SkinTests : GameTest
{
	static SFSkinManager Skins
	{
		get { return SFSingleton<SFSkinManager>.Instance; }
	}

	static SFGoo Goo(string name)
	{
		return Make<SFGoo>(name);
	}

	[Fact]
	public void G1_SkinsPersist()
	{
		Assert.Equal(4, Skins.GetNumberOfSkins());
		Assert.NotNull(Skins.GetSkin(0, false));
		for (int i = 1; i < 4; i++)
			Assert.Null(Skins.GetSkin(i, false));
		Assert.Equal("Green", Skins.GetCurrentSkin().SkinName);

		Skins.UnLockSkin(2);
		Skins.SetCurrentSkin(Skins.GetSkin(2, false));
		Restart();
		Assert.Equal("Blue", Skins.GetCurrentSkin().SkinName);
		Assert.Null(Skins.GetSkin(1, false));
		// A goo made after Restart takes the persisted current skin's colour within one step.
		SFGoo player = Goo("Goo");
		Host.Step();
		Assert.Equal(Skins.GetSkin(2, false).Blob_Color, player.Blob_Color);
	}

	[Fact]
	public void G2_SkinBox()
	{
		// Maps the "Skins" achievement to a Google Play id so the test can see whether it is
		// reported.
		SFPlatformAchievementsManager achievements = Make<SFPlatformAchievementsManager>();
		SFPlatformAchievement all = Make<SFPlatformAchievement>("Skins", achievements.transform);
		all.AchievementId = "Skins";
		all.GooglePlayId = "g_skins";
		SFSkinBox box = Make<SFSkinBox>("Box");
		box.Goo = Goo("Preview");
		box.SkinIndex = 1;
		Host.Step();
		Assert.True(box.gameObject.activeSelf);
		Assert.Equal(Skins.GetSkin(1, true).Blob_Color, box.Goo.Blob_Color);

		box.SpawnItem();
		Host.Step();
		Assert.NotNull(Skins.GetSkin(1, false));
		SFInGameMessage toast = Object.FindObjectOfType<SFInGameMessage>();
		// Unlocking through a box also shows a localized toast and sets the "SkinTutorial"
		// preference to 1.
		Assert.Equal(LocalizationEditor.LEManager.GetLocString("skin_unlocked"), toast.UiText.text);
		Assert.Equal(1, PlayerPrefs.GetInt("SkinTutorial"));

		box.SkinIndex = 2;
		box.SpawnItem();
		Host.Step();
		// A second unlock does not add another toast, and the achievement stays unreported while
		// skin 3 is locked.
		Assert.Single(Object.FindObjectsOfType<SFInGameMessage>());
		Assert.False(PlayGamesPlatform.Instance.Achievements.ContainsKey("g_skins"));
		box.SkinIndex = 3;
		box.SpawnItem();
		// Unlocking the last skin reports the achievement at 100 at once, without a host step.
		Assert.Equal(100.0, PlayGamesPlatform.Instance.Achievements["g_skins"]);
	}

	[Fact]
	public void G3_SkinPicker()
	{
		GameObject crystal = new GameObject("Crystal");
		CanvasGroup powerUps = Make<CanvasGroup>("PowerUps");
		SFGoo powerUpsGoo = Goo("PowerUpsGoo");
		GameObject dialogGo = new GameObject("SkinsDialog");
		// The dialog and the selected area start inactive. Activating the area after skin 2 is
		// unlocked shows the current skin, 0.
		dialogGo.SetActive(false);
		SFSkinsDialog dialog = dialogGo.AddComponent<SFSkinsDialog>();
		GameObject areaGo = new GameObject("Selected");
		areaGo.SetActive(false);
		SFSelectedSkinArea area = areaGo.AddComponent<SFSelectedSkinArea>();
		area.Goo = Goo("SelectedGoo");
		area.SkinsDialog = dialogGo;
		area.PowerUpsCrystal = dialog.PowerUpsCrystal = crystal;
		area.PowerUpsCanvaGroup = dialog.PowerUpsCanvaGroup = powerUps;
		area.PowerUpsGoo = dialog.PowerUpsGoo = powerUpsGoo;
		area.ClickAudioSource = area.gameObject.AddComponent<AudioSource>();
		area.NavigationScreen = Make<SFNavigationScreen>("Navigation");
		dialog.SelectedSkinArea = area;
		dialog.CloseButton = Make<SFTheButton>("Close");
		dialog.CloseButton.gameObject.AddComponent<UnityEngine.UI.Button>();
		SFGooSkinContainer[] picks = new SFGooSkinContainer[2];
		for (int i = 0; i < 2; i++)
		{
			picks[i] = Make<SFGooSkinContainer>("Skin" + i, dialogGo.transform);
			picks[i].SkinIndex = i + 1;
			picks[i].LockIcon = new GameObject("Lock");
			picks[i].Goo = Make<SFGoo>("Goo", picks[i].transform);
		}
		Skins.UnLockSkin(2);
		areaGo.SetActive(true);
		Host.Step();
		Assert.Equal(Skins.GetSkin(0, false).Blob_Color, area.Goo.Blob_Color);

		Host.Click(area.gameObject);
		Host.Step();
		Assert.True(dialogGo.activeSelf);
		for (int i = 0; i < 2; i++)
			Assert.Equal(Skins.GetSkin(i + 1, true).Blob_Color, picks[i].Goo.Blob_Color);
		Assert.Equal(0f, powerUps.alpha);
		Assert.False(powerUpsGoo.gameObject.activeSelf);
		Assert.True(picks[0].LockIcon.activeSelf);
		Assert.False(picks[1].LockIcon.activeSelf);

		// Clicking locked skin 1 leaves the choice at Green. Clicking unlocked skin 2 selects
		// Blue.
		Host.Click(picks[0].gameObject);
		Assert.Equal("Green", Skins.GetCurrentSkin().SkinName);
		Host.Click(picks[1].gameObject);
		Assert.Equal("Blue", Skins.GetCurrentSkin().SkinName);

		Host.SendAnimationEvent(dialog.CloseButton.gameObject, "OnPressAnimationFinished");
		// The dialog is expected to close and the power-ups to come back only after the close
		// animation event and 0.3 seconds.
		Host.RunSeconds(0.3f);
		Assert.False(dialogGo.activeSelf);
		Assert.Equal(1f, powerUps.alpha);
		Assert.True(powerUpsGoo.gameObject.activeSelf && crystal.activeSelf);
		Assert.Equal(Skins.GetSkin(2, false).Blob_Color, area.Goo.Blob_Color);
	}

	[Fact]
	public void G4_SkinParticles()
	{
		SFGoo goo = Goo("Goo");
		SFSkinEffect effect = Make<SFSkinEffect>("Effect", goo.transform);
		effect.parts = new[] { Make<ParticleSystem>("Body", effect.transform) };
		effect.parts_rim = new[] { Make<ParticleSystem>("Rim", effect.transform) };
		Host.Step();
		SFGooSkin gold = Skins.GetSkin(3, true);
		// After a step, the effect's body and rim particle start colours follow the new skin's
		// blob and rim colours.
		goo.SetGooSkin(gold);
		Host.Step();
		Assert.Equal(gold.Blob_Color, effect.parts[0].startColor);
		Assert.Equal(gold.Blob_Rim, effect.parts_rim[0].startColor);
	}

	[Fact]
	public void Skins_LockedOrUnknownCurrentSkinFallsBackToTheFirst()
	{
		// A value is stored under "gcs" while only skin 0 is unlocked. The current skin still
		// reads Green, and setting locked skin 3 also leaves Green. Once skins 1 to 3 are
		// unlocked, the stored value takes effect after Restart.
		Soomla.KeyValueStorage.SetValue("gcs", "3");
		Assert.Equal("Green", Skins.GetCurrentSkin().SkinName);
		Skins.SetCurrentSkin(Skins.GetSkin(3, true));
		Assert.Equal("Green", Skins.GetCurrentSkin().SkinName);

		Skins.UnLockSkin(1);
		Skins.UnLockSkin(2);
		Skins.UnLockSkin(3);
		Restart();
		Assert.Equal("Gold", Skins.GetCurrentSkin().SkinName);
	}
}
