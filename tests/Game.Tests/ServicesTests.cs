/*
 * Drives the game's service code, with Host frames and the test hooks of the libraries it calls.
 * This covers the store, lives and rewarded video, ads, the game server, offers, crash reports,
 * updates, analytics, achievements, notifications and cloud saves. Results are asserted through
 * PlayerPrefs, Soomla.KeyValueStorage and the calls the libraries record. ServicesTests needs no
 * server. ServicesHTests writes a server.json, starts a GameServer.Server from it and publishes
 * its hosts in an environment variable for the run. ServicesCloudTests covers cloud save and quest
 * achievements built by reflection. Restart separates phases whose results must last into a fresh
 * start.
 */
using System;
using System.IO;
using System.Linq;
using Assets.Common.Source.Achievements;
using com.cyvafen.utils;
using GooglePlayGames;
using Soomla.Store;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class ServicesTests : GameTest
{
	/// <summary>
	/// Store assets with one currency, coin_currency, and no goods, packs or categories. Tests that
	/// check coin balances initialize the store with it.
	/// </summary>
	public class Coins : IStoreAssets
	{
		public int GetVersion() { return 1; }
		public VirtualCurrency[] GetCurrencies() { return new[] { new VirtualCurrency("Coins", "", "coin_currency") }; }
		public VirtualGood[] GetGoods() { return new VirtualGood[0]; }
		public VirtualCurrencyPack[] GetCurrencyPacks() { return new VirtualCurrencyPack[0]; }
		public VirtualCategory[] GetCategories() { return new VirtualCategory[0]; }
	}

	static T Child<T>(Component parent, string name) where T : Component
	{
		// The child is made under the parent's transform, so it lies in the parent's hierarchy.
		return Make<T>(name, parent.transform);
	}

	static Canvas Dialog<T>(out T dialog) where T : Component
	{
		// The canvas starts inactive, and the returned canvas is what tests check to see whether
		// the dialog shows itself.
		dialog = Make<T>();
		Canvas canvas = Child<Canvas>(dialog, "Canvas");
		canvas.gameObject.SetActive(false);
		return canvas;
	}

	// F1, F3: the life manager hears the store and the ad networks once it has started.
	static SFLifeManager Lives()
	{
		// Takes the singleton and gives it three steps. Calling this twice in one test returns the
		// same instance and only adds more steps.
		SFLifeManager lives = SFLifeManager.Instance;
		Host.Step(3);
		return lives;
	}

	[Fact]
	public void F1_Premium()
	{
		// The first purchase, with nothing paid, leaves the player not premium. After
		// SetPaidForTest the dialog is activated and used again. The second purchase makes the
		// player premium, runs the completion action, and reports the Purchased event.
		SFLifeManager lives = Lives();
		var dialog = Make<SFPremiumConfirmationDialog>();
		bool completed = false;
		lives.OnBuyPremiumCompletedAction = () => completed = true;
		dialog.BuyPremium();
		Host.RunSeconds(0.2f);
		Assert.False(lives.IsPremium());
		Assert.False(SFIAPManager.Instance.IsGooSagaFreePurchased());

		UnityPurchasing.SetPaidForTest(SFIAPManager.GooSagaFreeProductId);
		dialog.gameObject.SetActive(true);
		dialog.BuyPremium();
		Host.RunSeconds(0.2f);
		Assert.True(lives.IsPremium() && completed);
		Assert.True(SFIAPManager.Instance.IsGooSagaFreePurchased());
		Assert.Contains("Purchased", AppMetrica.Instance.Events);
	}

	[Fact]
	public void PremiumOwnershipIsCheckedAtStart()
	{
		// Marks the product paid before the life manager starts, so ownership must be found at
		// start without any purchase call.
		UnityPurchasing.SetPaidForTest(SFIAPManager.GooSagaFreeProductId);
		Assert.True(Lives().IsPremium());
		Assert.True(Lives().IsPremiumCheckCompleted());
	}

	[Fact]
	public void F2_Lives()
	{
		// Max turns come from the key-value store as "5". After Reset the lives system is inactive
		// and ignored, and the player holds 5 turns, stored back as "5". The ad rotator refuses to
		// show ads in this state.
		Soomla.KeyValueStorage.SetValue("ParamNumberOfMaxTurns", "5");
		PlayerPrefs.SetInt("FFL", 1);
		SFLifeManager lives = Lives();
		lives.Reset();
		Assert.False(lives.IsActive());
		Assert.True(lives.IgnoreSystem());
		Assert.Equal(5, lives.GetNumberOfCurrentTurns());
		Assert.Equal("5", Soomla.KeyValueStorage.GetValue("_currentNumberOfTurns"));
		Assert.False(SFAdRotator.GetInstance().CanShowAd());

		// The map and the HUD as the scenes hold them: both hide their turn counters.
		GameObject mapGo = LevelTests.Go("Map", null, typeof(RectTransform));
		// The map is built inactive and activated only after every field is set, so it wakes with
		// a complete setup.
		mapGo.SetActive(false);
		SFMapScreen map = mapGo.AddComponent<SFMapScreen>();
		mapGo.AddComponent<SFNavigationScreen>();
		map.MainCamera = Make<Camera>();
		map.StartScreen = Make<SFStartScreen>();
		map.BackButton = LevelTests.TheButton("Back", mapGo.transform);
		map.MapUpgradeButton = LevelTests.TheButton("Upgrade", mapGo.transform);
		map.CrystalCountText = Child<Text>(map, "Crystals");
		map.StaticObjectsCanvas = Child<Canvas>(map, "Static");
		map.Walker = Child<SFSplineWalker>(map, "Walker");
		map.Walker.Paths = new[] { Child<SFBezierSpline>(map, "Path") };
		map.Walker.Paths[0].Reset();
		map.LevelButtons = new SFLevelButton[0];
		map.NumberOfTurnsGO = new GameObject("Turns");
		map.NumberOfTurnsText = Child<Text>(map.NumberOfTurnsGO.transform, "Count");
		mapGo.SetActive(true);

		SFHUD hud = LevelTests.Go("HUD", null, typeof(RectTransform), typeof(Canvas), typeof(Animator)).AddComponent<SFHUD>();
		hud.PauseMenu = new GameObject("Pause");
		GameObject off = new GameObject("Off");
		off.SetActive(false);
		hud.ControlsMenuWindow = Child<SFControlsMenu>(off.transform, "Controls");
		// Each pad button gets an Image before its Button, so the Button has a graphic.
		Button[] pad = new[] { "Left", "Right", "Jump", "Smash" }.Select(n => Child<Image>(hud, n).gameObject.AddComponent<Button>()).ToArray();
		hud.LeftButton = pad[0]; hud.RightButton = pad[1]; hud.JumpButton = pad[2]; hud.SmashButton = pad[3];
		hud.VirtualPadLeft = Child<SFVirtualPad>(hud, "Pad");
		hud.PauseImage = new GameObject("PauseImage");
		hud.ControllerGameObject = off;
		hud.TimeText = Child<Text>(hud, "Time");
		// The HUD is given a goo with a tentacle, like the one a level holds.
		LevelTests.Go("Tentacle", Make<SFGoo>("Goo").transform, typeof(BoxCollider2D), typeof(Rigidbody2D), typeof(SFTentacle));
		hud.CollectiblesGameObject = new GameObject("Collectibles");
		hud.NumberOfTurnsText = Child<Text>(hud, "Turns");
		// After two steps both the map's and the HUD's turn counters must be hidden.
		Host.Step(2);
		Assert.False(map.NumberOfTurnsGO.activeSelf);
		Assert.False(hud.NumberOfTurnsText.gameObject.activeSelf);
	}

	[Fact]
	public void F3_RewardedVideo()
	{
		SFAdLoadingScreenDialog overlay;
		// With no ad available, PlayVideo reports through OnVideoNotAvailableAction. Once the ad
		// hook reports an ad, the second PlayVideo comes while the preload is still loading. Three
		// steps later one video is counted, turns are full at 3 and stored as "3", and the loading
		// canvas is hidden.
		Canvas canvas = Dialog(out overlay);
		overlay.UiCanvas = canvas;
		SFLifeManager lives = Lives();
		bool notAvailable = false;
		lives.OnVideoNotAvailableAction = () => notAvailable = true;
		lives.PlayVideo();
		Assert.True(notAvailable);

		// With lives off nothing restores the saved turns: none until a video's end refills them.
		Assert.False(lives.HasFullTurns());
		AppLovin.AdAvailableForTest = true;
		Host.Step();
		lives.PreloadNextVideo();
		canvas.gameObject.SetActive(true);
		lives.PlayVideo(); // while the preload is still loading
		Host.Step(3);
		Assert.Equal(1, PlayerPrefs.GetInt("NumVideosWatched"));
		Assert.True(lives.HasFullTurns());
		Assert.Equal(3, lives.GetNumberOfCurrentTurns());
		Assert.Equal("3", Soomla.KeyValueStorage.GetValue("_currentNumberOfTurns"));
		Assert.False(canvas.gameObject.activeSelf);
		lives.PlayVideo();
		Host.Step(3);
		Assert.Equal(2, PlayerPrefs.GetInt("NumVideosWatched"));
		// Watched1Video is reported only after the first video. WatchVideo is reported for both.
		Assert.Equal(new[] { "WatchVideo", "Watched1Video", "WatchVideo" }, AppMetrica.Instance.Events.Where(e => e.StartsWith("Watch")));
	}

	[Fact]
	public void F4_Ads()
	{
		SFOfflineAdDialog offline;
		Canvas canvas = Dialog(out offline);
		offline.UiCanvas = canvas;
		offline.PriceText = Child<Text>(offline, "Price");
		Host.Step();
		int closed = 0;
		SFAdRotator rotator = SFAdRotator.GetInstance();
		rotator.OnAdRotatorClosed = () => closed++;
		// An OfflineAdChance of 100 picks the offline dialog, which shows its price text. Escape
		// and two steps close it and fire the closed action once.
		SFLifeManager.Instance.OfflineAdChance = 100;
		rotator.Show();
		Assert.True(canvas.gameObject.activeSelf);
		Assert.Equal("Get it now! Only 1.99$", offline.PriceText.text);
		Host.TapKey(KeyCode.Escape);
		Host.Step(2);
		Assert.False(canvas.gameObject.activeSelf);
		Assert.Equal(1, closed);

		UniWebView.AdAvailableForTest = true;
		rotator.OnAdRotatorClosed = () => closed++;
		// A chance of 0 with a web ad available shows the web view instead. The view's URL with
		// its first seven characters dropped is read as a file that must contain the close link.
		// Three steps later the view is hidden and the closed count is 2.
		SFLifeManager.Instance.OfflineAdChance = 0;
		rotator.Show();
		UniWebView view = GameObject.Find("UniWebViewObject").GetComponent<UniWebView>();
		Assert.True(view.IsShown);
		Assert.Contains("uniwebview://onclose", System.IO.File.ReadAllText(view.currentUrl.Substring(7)));
		Host.Step(3);
		Assert.False(view.IsShown);
		Assert.Equal(2, closed);
	}
}

/// <summary>
/// Dispose stops the server if one was started, clears the hosts variable, and then calls the base
/// Dispose.
/// </summary>
public class ServicesHTests : GameTest, IDisposable
{
	GameServer.Server _server;

	void StartServer()
	{
		// The config gives country DE, role 2, a video reward of 40, 5 max turns, an APK version
		// of 1.5 with one URL, a server price of 70 for shield, and one offer worth 10 credits.
		string path = Path.Combine(DataDir, "server.json");
		File.WriteAllText(path, "{\"GameId\":\"YOUR_GAME_ID\",\"GameKey\":\"YOUR_GAME_KEY\",\"Country\":\"DE\",\"Role\":2,\"AlphaMobileToken\":\"tok\","
			+ "\"Options\":{\"VideoReward\":\"40\",\"NumberOfMaxTurns\":\"5\",\"ApkVersion\":\"1.5\",\"ApkUrlCount\":\"1\",\"ApkUrl1\":\"http://apk.example/goo.apk\",\"AutoUpdateCountries\":\"de,at\"},"
			+ "\"Products\":{\"shield\":70},\"Offers\":[{\"ad_id\":7,\"title\":\"Sample\",\"logo\":\"\",\"pkg_id\":\"com.example.sample\",\"credits\":10}]}");
		_server = new GameServer.Server(path);
		Environment.SetEnvironmentVariable("STANDIN_HOSTS", _server.Hosts);
	}

	void IDisposable.Dispose()
	{
		if (_server != null) _server.Dispose();
		Environment.SetEnvironmentVariable("STANDIN_HOSTS", null);
		Dispose();
	}

	// H6: the server object starts with the scene's params and the shop; registration follows the country.
	SFServerParams Register()
	{
		// The scene's shop lists shield at a cost of 50, which is the price the server's 70 is
		// later compared with. RunUntil allows up to 120 frames, and its result is not checked
		// here, so a failed registration shows only in later asserts.
		SFServerParams serverParams = Make<SFServerParams>();
		SFShopItem shield = Make<SFShopItem>("shield", Make<SFShopCategory>("powerups", Make<SFShopManager>().transform).transform);
		shield.Id = shield.Name = "shield";
		shield.Cost = 50;
		Host.RunUntil(() => SFCyvaFenServer.GetInstance().IsRegistrationCompleted(), 120);
		return serverParams;
	}

	[Fact]
	public void H6_Server()
	{
		// The culture is switched to de-DE only around registration and restored straight after.
		// In that culture "1.5" must still read as 1.5. The other asserts echo server.json: DE,
		// role 2, reward 40 and one APK URL. After Restart, Reset gives the server's 5 turns.
		StartServer();
		// A device whose locale writes decimals with a comma reads the server's values as sent.
		System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		SFServerParams serverParams = Register();
		System.Globalization.CultureInfo.CurrentCulture = culture;
		Assert.Equal(1.5f, serverParams.ApkVersion);
		Assert.True(SFCyvaFenServer.GetInstance().IsRegistrationCompleted());
		Assert.Equal("DE", SFCyvaFenServer.GetInstance().GetCountryCode());
		Assert.Equal(2, SFCyvaFenServer.GetInstance().Role);
		Assert.Equal(40, serverParams.VideoReward);
		Assert.Single(serverParams.ApkUrls);
		string registration = _server.Received.First(r => r.StartsWith("/services/registeruser"));
		Assert.Contains("\"DeviceId\":\"" + SystemInfo.deviceUniqueIdentifier + "\"", registration);
		Restart();
		SFLifeManager lives = SFLifeManager.Instance;
		lives.Reset();
		Assert.Equal(5, lives.GetNumberOfCurrentTurns());
	}

	[Fact]
	public void H6_ServerStoppedGameGoesOn()
	{
		StartServer();
		// With the server disposed before registration, no request arrives. The defaults stay in
		// place: a video reward of 25 and country US.
		_server.Dispose();
		SFServerParams serverParams = Register();
		Assert.Empty(_server.Received);
		Assert.False(SFCyvaFenServer.GetInstance().IsRegistrationCompleted());
		Assert.Equal(25, serverParams.VideoReward);
		Assert.Equal("US", SFCyvaFenServer.GetInstance().GetCountryCode());
		// Each request that waits for a failed registration hears of it once.
		int failed = 0;
		// The callback must fire once for the request waiting on the failed registration. The
		// second request passes a null callback.
		SFCyvaFenServer.GetInstance().SendRequest("getcredits", new JSONObject(), (ok, o, b) => failed++);
		Host.Step(2);
		SFCyvaFenServer.GetInstance().SendRequest("getcredits", new JSONObject(), null);
		Host.Step(2);
		Assert.Equal(1, failed);
	}

	// E8: the list shows the server's offers and the video offer; the Java plugin's redirect and install messages are sent as it would.
	[Fact]
	public void E8_OfferWall()
	{
		StartServer();
		// The offer and header templates sit under an inactive parent, so they stay out of the
		// list until copied. After registration, rows are awaited for up to 120 frames. Loading an
		// ad then adds the video row, whose reward of 40 matches the server's VideoReward.
		// Clicking that row credits 40 coins.
		SoomlaStore.Initialize(new ServicesTests.Coins());
		SFOfferManager offers = Make<SFOfferManager>();
		SFOfferList list = Make<SFOfferList>();
		list.gameObject.AddComponent<SFExpandableList>();
		ScrollRect scroll = list.gameObject.AddComponent<ScrollRect>();
		scroll.content = (RectTransform)new GameObject("Content", typeof(RectTransform)).transform;
		GameObject templates = new GameObject("Templates");
		templates.SetActive(false);
		list.OfferPrefab = Make<SFOfferElement>("Offer", templates.transform);
		list.OfferPrefab.TitleText = Make<Text>("Title", list.OfferPrefab.transform);
		list.OfferPrefab.RewardText = Make<Text>("Reward", list.OfferPrefab.transform);
		Make<Button>("Button", list.OfferPrefab.transform);
		list.ShopCategoryPrefab = (RectTransform)Make<Text>("Header", templates.transform).transform;
		list.ShopCategory = Make<SFShopCategory>("Coins");
		list.ConnectionErrorText = Make<Text>("Error").gameObject;
		Register();
		Func<SFOfferElement[]> rows = () => scroll.content.GetComponentsInChildren<SFOfferElement>();
		Host.RunUntil(() => rows().Length > 0, 120);
		Soomla.Vungle.SoomlaVungle.LoadAdForTests(30);
		Host.Step();
		Assert.Equal(new[] { "Sample +30", "Watch Video +40" }, rows().Select(r => r.TitleText.text + " " + r.RewardText.text));
		Host.Click(rows()[1].GetComponentInChildren<Button>().gameObject);
		Assert.Equal(40, StoreInventory.GetItemBalance("coin_currency"));

		Host.Click(rows()[0].GetComponentInChildren<Button>().gameObject);
		Assert.Contains("OpenOfferUrlStatic https://203.0.113.10/campaigns/thebait/offers/7", SFCyvaFenActivity.Calls);
		// The messages the plugin would send follow in order: the redirect stores the package as
		// pending, and two state changes follow. The wait then lasts until the server has received
		// an install request carrying the click7 referrer. Received is read under its lock because
		// the server adds to it while frames run. The balance ends at 70, which is 40 + 30, and
		// the list is empty.
		offers.SendMessage("UrlRedirectCompleted", "market://details?id=com.example.sample&referrer=click7");
		Assert.Equal("com.example.sample", Soomla.KeyValueStorage.GetValue("PendingOfferPackageName0"));
		offers.SendMessage("OnOfferChangedState", "com.example.sample;1");
		offers.SendMessage("OnOfferChangedState", "com.example.sample;2");
		Host.RunUntil(() => { lock (_server.Received) return _server.Received.Any(r => r.StartsWith("/campaigns/thebait/install") && r.Contains("click7")); }, 60);
		Host.Step();
		Assert.Equal(70, StoreInventory.GetItemBalance("coin_currency"));
		Assert.Empty(rows());
		// A list that is gone no longer hears of cached ads.
		UnityEngine.Object.Destroy(list.gameObject);
		Host.Step();
		SFServerParams.GetInstance().VideoAllowedPeriod = 0;
		Soomla.Vungle.SoomlaVungle.LoadAdForTests(30);
		Assert.Empty(rows());

		// After Restart, a fresh offer manager's handler must fire within 60 frames, and it must
		// find no offers.
		Restart();
		offers = Make<SFOfferManager>();
		bool got = false;
		offers.AddOnGotOffersHandler(() => got = true);
		Register();
		Assert.True(Host.RunUntil(() => got, 60));
		Assert.Empty(offers.Offers);
	}

	[Fact]
	public void E9_ServerPrices()
	{
		StartServer();
		Register();
		// Reads the shield's price as the amount of its virtual-item purchase. It is 50 from the
		// scene at first. Once the server's cost has been stored under shieldCost, the next start
		// shows 70.
		Func<int> price = () => ((PurchaseWithVirtualItem)((PurchasableVirtualItem)StoreInfo.GetItemByItemId("shield")).PurchaseType).Amount;
		Assert.Equal(50, price());
		Host.RunUntil(() => Soomla.KeyValueStorage.GetValue("shieldCost") != null, 60);
		// The goods are built once a run: the next start has the listed price.
		Restart();
		Register();
		Assert.Equal(70, price());
	}

	[Fact]
	public void H7_CrashReport()
	{
		StartServer();
		Make<SFErrorReporter>();
		// Two exceptions are logged within three steps, and only one crash report may reach the
		// server, the one for "first".
		Debug.LogException(new InvalidOperationException("first"));
		Debug.LogException(new InvalidOperationException("second"));
		Host.Step(3);
		string[] reports = _server.Received.Where(r => r.StartsWith("/services/crashreport")).ToArray();
		Assert.Single(reports);
		Assert.Contains("first", reports[0]);
	}

	[Fact]
	public void H8_Updater()
	{
		StartServer();
		SFApplicationUpdater updater = Make<SFApplicationUpdater>();
		updater.Ui = new GameObject("Ui");
		SFProgressBar bar = Make<SFProgressBar>("Bar", updater.Ui.transform);
		bar.FillImage = Make<Image>("Fill", bar.transform);
		updater.Ui.SetActive(false);
		string asked = null;
		updater.ShowMessageAction = (text, answer) => { asked = text; answer(true); };
		Register();
		// Version 1.4.2 is below the server's 1.5, so CheckForUpdate asks, and the stubbed answer
		// accepts. The version is set back right after the check. The update UI appears with an
		// empty bar and the download is started. An UpdateProgress of "1000" hides the UI.
		Application.version = "1.4.2"; // major.minor.patch
		updater.CheckForUpdate();
		Application.version = "1.0";
		Assert.NotNull(asked);
		Assert.True(updater.Ui.activeSelf);
		Assert.Equal(0f, bar.FillImage.fillAmount);
		Assert.Contains("UpdateAppStatic http://apk.example/goo.apk", SFCyvaFenActivity.Calls);
		updater.UpdateProgress("1000");
		Assert.False(updater.Ui.activeSelf);
	}

	[Fact]
	public void H9_StoreSync()
	{
		Make<SFHighwayManager>();
		Host.Step();
		Assert.True(Soomla.Highway.SoomlaHighway.Initialized);
	}

	[Fact]
	public void H4_Analytics()
	{
		// Without the flag, each event name is reported once. Passing false reports every call, so
		// the list holds "Once" a single time and "Each" twice.
		SFAppMetrica.Instance.ReportEvent("Once");
		SFAppMetrica.Instance.ReportEvent("Once");
		SFAppMetrica.Instance.ReportEvent("Each", false);
		SFAppMetrica.Instance.ReportEvent("Each", false);
		Assert.Equal(new[] { "Once", "Each", "Each" }, AppMetrica.Instance.Events);
	}

	[Fact]
	public void H1_PlatformAchievements()
	{
		SFPlatformAchievementsManager manager = Make<SFPlatformAchievementsManager>();
		SFPlatformAchievement skins = Make<SFPlatformAchievement>("Skins", manager.transform);
		// An achievement with TotalSteps 1 is unlocked to 100 by one increment. The three-step one
		// records a single step. The score is posted under the board's id, and the achievements
		// page is opened.
		skins.AchievementId = "Skins"; skins.GooglePlayId = "g_skins"; skins.TotalSteps = 1;
		SFPlatformAchievement collector = Make<SFPlatformAchievement>("Collector", manager.transform);
		collector.AchievementId = "Collector1"; collector.GooglePlayId = "g_collector"; collector.TotalSteps = 3;
		SFPlatformLeaderboard board = Make<SFPlatformLeaderboard>("Board", manager.transform);
		board.GooglePlayId = "g_level2";
		Host.Step();
		Assert.True(manager.IsAuthenticated());
		manager.IncrementAchievement("Skins");
		manager.IncrementAchievement("Collector1");
		manager.PostScore(board, 12345);
		manager.ShowAchievementsPage();
		Assert.Equal(100.0, PlayGamesPlatform.Instance.Achievements["g_skins"]);
		Assert.Equal(1, PlayGamesPlatform.Instance.AchievementSteps["g_collector"]);
		Assert.Equal(new long[] { 12345 }, PlayGamesPlatform.Instance.Scores["g_level2"]);
		Assert.Equal("achievements", PlayGamesPlatform.Instance.OpenedPage);
	}

	[Fact]
	public void H3_Notifications()
	{
		SFNotificationsManager manager = Make<SFNotificationsManager>();
		manager.OneSignalAppId = "app";
		Host.Step();
		// A 60 s delay is scheduled as 60000 ms. Red (255, 0, 0) is packed as 255 × 65536 =
		// 16711680. Cancelling id 3 removes it, and CancelAll empties the schedule.
		manager.SendNotification(3, 60, "Lives", "Full again", new Color32(255, 0, 0, 255));
		manager.SendRepeatingNotification(4, 10, 3600, "Goo", "Come back", new Color32(0, 0, 255, 255));
		var scheduled = net.agasper.unitynotification.UnityNotificationManager.Scheduled;
		Assert.Equal(60000, scheduled[3].DelayMs);
		Assert.Equal(16711680, scheduled[3].BgColor);
		manager.CancelNotification(3);
		Assert.False(scheduled.ContainsKey(3));
		manager.CancelAllNotifications();
		Assert.Empty(scheduled);
		var local = new Assets.Common.Source.Notifications.SFLocalNotificationsManager();
		// The local manager saves its scheduled ids to PlayerPrefs, here as "5:".
		local.SendNotification(5, 30, "Lives", "Full", new Color32(255, 0, 0, 255));
		local.SaveNotifications();
		Assert.Equal("5:", PlayerPrefs.GetString("notifications"));
		Assert.True(OneSignal.Device.Registered);
		// The game's handler only logs a received push.
		var logged = new System.Collections.Generic.List<string>();
		Application.logMessageReceived += (text, stack, type) => logged.Add(text);
		OneSignal.Device.NotificationHandler("hello", new System.Collections.Generic.Dictionary<string, object> { { "discount", 10 } }, true);
		Assert.Contains("SFNotificationsManager:HandleNotification:messagehello", logged);
		// GetAvailableIds runs before the self push, and exactly one notification must be posted.
		manager.GetAvailableIds();
		manager.SendSelfPushNotification("en", "Come back", 60);
		Assert.Single(OneSignal.Device.PostedNotifications);
	}

	[Fact]
	public void H10_FriendsReward()
	{
		SFLeaderBoardFriendReward reward = Make<SFLeaderBoardFriendReward>();
		reward.FriendCounterText = Make<Text>("Count", reward.transform);
		Animator animator = reward.gameObject.AddComponent<Animator>();
		// One friend of the two needed shows as "1/2". Ownership is passed to the Animator's
		// IsOwned bool.
		reward.SetNumFriends(1);
		Assert.Equal("1/2", reward.FriendCounterText.text);
		reward.SetOwned(true);
		Assert.True(animator.GetBool("IsOwned"));
	}
}

public class ServicesCloudTests : GameTest
{
	static SFCloudOptionsMenu Menu()
	{
		// The menu is built inactive and activated after its fields are set. The message text sits
		// two levels below an inactive popup root, and the test later checks that root's
		// activeSelf. The load button starts non-interactable. After one step, with an
		// authenticated achievements manager in the scene, the test expects it enabled.
		GameObject go = new GameObject("Cloud");
		go.SetActive(false);
		SFCloudOptionsMenu menu = go.AddComponent<SFCloudOptionsMenu>();
		menu.CloudEnabledToggle = Make<Toggle>("Toggle", menu.transform);
		GameObject popup = new GameObject("Popup");
		popup.SetActive(false);
		menu.CloudMessageText = Make<Text>("Text", Make<Transform>("B", Make<Transform>("A", popup.transform)));
		menu.SaveConfirmationDialog = new GameObject("Save");
		menu.LoadConfirmationDialog = new GameObject("Load");
		menu.ConfirmationDialog = new GameObject("Reset");
		menu.SaveConfirmationDialog.SetActive(false);
		menu.LoadConfirmationDialog.SetActive(false);
		menu.CloudSaveButton = Make<Button>("SaveButton", menu.transform);
		menu.CloudLoadButton = Make<Button>("LoadButton", menu.transform);
		menu.CloudLoadButton.interactable = false;
		go.SetActive(true);
		Host.Step();
		return menu;
	}

	static void Confirm(SFCloudOptionsMenu menu, bool save)
	{
		// Opens the save or load dialog, answers yes, and expects the dialog closed 0.3 s later.
		GameObject dialog = save ? menu.SaveConfirmationDialog : menu.LoadConfirmationDialog;
		if (save) menu.OnCloudSaveButtonClicked(); else menu.OnCloudLoadButtonClicked();
		Assert.True(dialog.activeSelf);
		if (save) menu.OnSaveGameYes(); else menu.OnLoadGameYes();
		Host.RunSeconds(0.3f);
		Assert.False(dialog.activeSelf);
	}

	[Fact]
	public void H5_Cloud()
	{
		Make<SFPlatformAchievementsManager>();
		Host.Step();
		SFCloudOptionsMenu menu = Menu();
		Assert.True(menu.CloudLoadButton.interactable);
		GameObject popup = menu.CloudMessageText.transform.root.gameObject;
		// Loading with nothing saved shows the failure text and the popup. Saving with one
		// completed level and gcs "2" shows success. Reset clears both values and loads the main
		// scene after two steps. A new menu's load then restores them and closes the menu. Turning
		// cloud off lasts across Restart.
		Confirm(menu, false);
		Assert.Equal(LocalizationEditor.LEManager.GetLocString(LocalizationEditor.LEKeys.txt_cloud_load_failed), menu.CloudMessageText.text);
		Assert.True(popup.activeSelf);

		PlayerPrefs.SetInt("PIMNumLevels", 1);
		PlayerPrefs.SetInt("PIMLevelUniqueId0", 4);
		PlayerPrefs.SetInt("PISNormalCompleted4", 1);
		Soomla.KeyValueStorage.SetValue("gcs", "2");
		Confirm(menu, true);
		Assert.Equal(LocalizationEditor.LEManager.GetLocString(LocalizationEditor.LEKeys.txt_cloud_save_success), menu.CloudMessageText.text);

		menu.OnResetProgressYes();
		Assert.Equal(0, PlayerPrefs.GetInt("PISNormalCompleted4"));
		Assert.Equal("0", Soomla.KeyValueStorage.GetValue("gcs"));
		Host.Step(2);
		Assert.Equal("main", Application.loadedLevelName);

		menu = Menu();
		Confirm(menu, false);
		Assert.False(menu.gameObject.activeSelf);
		Assert.Equal(1, PlayerPrefs.GetInt("PISNormalCompleted4"));
		Assert.Equal("2", Soomla.KeyValueStorage.GetValue("gcs"));

		menu.OnCloudToggled(false);
		Restart();
		Assert.False(Menu().CloudEnabledToggle.isOn);
	}

	static void Item(Transform parent, string id, SFAchievementTriggerType type, float score, string next, int reward, int fishBites = -1)
	{
		// The item types are found by name in the assembly of SFAchievementsManager and filled
		// through public fields by reflection. The trigger is built from the type, score, an empty
		// array, two false flags and fishBites. The reward is a quantity of coin_currency.
		var asm = typeof(SFAchievementsManager).Assembly;
		const string ns = "Assets.Common.Source.Achievements.";
		var item = new GameObject(id).AddComponent(asm.GetType(ns + "SFAchievementItem"));
		item.transform.SetParent(parent);
		Action<object, string, object> set = (o, f, v) => o.GetType().GetField(f).SetValue(o, v);
		set(item, "Id", id);
		set(item, "Name", id);
		set(item, "NextAchievementID", next);
		set(item, "Trigger", Activator.CreateInstance(asm.GetType(ns + "SFAchievementTriggerItem"), type, score, new string[0], false, fishBites, false));
		object rewardItem = Activator.CreateInstance(asm.GetType(ns + "Representation.SFRewardItem"), true);
		set(rewardItem, "VirtualItemId", "coin_currency");
		set(rewardItem, "Quantity", reward);
		set(item, "Reward", rewardItem);
	}

	static SFGooAchievementsManager Quests(bool record = false)
	{
		SoomlaStore.Initialize(new ServicesTests.Coins());
		GameObject root = new GameObject("Achievements");
		root.tag = "Achievements";
		// The record set holds one requeued item with at most one active. The other set holds
		// collect, which is worth 5 coins and leads to fast, plus lose and fast, with two active
		// at a time. The configuration object is built inactive so its limits are set before it
		// wakes.
		if (record)
			Item(root.transform, "record", SFAchievementTriggerType.RecordTrigger, 5, "", 1, 2);
		else
		{
			Item(root.transform, "collect", SFAchievementTriggerType.VirtualItemUpdatedTrigger, 10, "fast", 5);
			Item(root.transform, "lose", SFAchievementTriggerType.LostTrigger, 3, "", 1);
			Item(root.transform, "fast", SFAchievementTriggerType.LostTrigger, 2, "", 1);
		}
		GameObject config = new GameObject("Config");
		config.SetActive(false);
		SFAchievementsConfiguration configuration = config.AddComponent<SFAchievementsConfiguration>();
		configuration.MaxActiveAchievements = record ? 1 : 2;
		configuration.RequeueAchievements = record;
		config.SetActive(true);
		return (SFGooAchievementsManager)SFSingleton<SFAchievementsManager>.Instance;
	}

	[Fact]
	public void H2_QuestAchievements()
	{
		// The first two quests are active. Ten coins complete collect and pay its 5. Game over
		// puts fast, collect's next quest, beside lose. After Restart the completion and the
		// active pair persist; OrderBy puts fast last, since false sorts before true. A record
		// update completes the record quest, and game over requeues it as active and incomplete.
		SFGooAchievementsManager quests = Quests();
		Assert.Equal(new[] { "collect", "lose" }, quests.GetActiveAchievements().Select(a => a.GetId()));
		quests.NotifyVirtualItemUpdated("coin_currency", 10);
		Assert.True(quests.IsAchievementCompleted("collect"));
		Assert.Equal(5, StoreInventory.GetItemBalance("coin_currency"));
		quests.OnGameOver();
		Assert.Equal(new[] { "lose", "fast" }, quests.GetActiveAchievements().Select(a => a.GetId()));
		Application.Quit();

		Restart();
		quests = Quests();
		Assert.True(quests.IsAchievementCompleted("collect"));
		Assert.Equal(new[] { "lose", "fast" }, quests.GetActiveAchievements().Select(a => a.GetId()).OrderBy(i => i == "fast"));

		// A run's time counts from its own start; a requeued record is open again.
		Restart();
		quests = Quests(true);
		quests.NotifyRecordUpdated(10, 16, 2);
		Assert.True(quests.IsAchievementCompleted("record"));
		quests.OnGameOver();
		Assert.Equal(new[] { "record" }, quests.GetActiveAchievements().Select(a => a.GetId()));
		Assert.False(quests.IsAchievementCompleted("record"));
	}
}
