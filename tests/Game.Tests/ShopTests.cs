/*
 * Tests the shop by building a small catalog under an SFShopManager, optionally a scrolling list
 * of rows for it, and then driving it by tapping rows and reading coins, balances, equipped and
 * upgrade state, row visuals and stored preferences. Shop builds the hierarchy and steps the host.
 * List adds the row and header templates the list copies. Rows, Row and Tap find and press the
 * rows in the list's scroll content. A test calls Shop before it uses any of these helpers, and E7
 * shows that state kept across Restart carries into a second Shop.
 */
using System.Linq;
using Soomla.Store;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class ShopTests : GameTest
{
	SFShopManager _manager;
	SFShopList _list;
	SFShopItemElement _row;

	/// <summary>
	/// Makes a 1x1 sprite with no texture; the tests only compare these sprites by reference, so
	/// each call gives a distinct marker.
	/// </summary>
	static Sprite Art()
	{
		return Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero);
	}

	static T Child<T>(string name, Component parent) where T : Component
	{
		return Make<T>(name, parent.transform);
	}

	/// <summary>
	/// Sets Id and Name to the same string, so Row and GetShopItem can both find the item by id.
	/// </summary>
	SFShopItem Item(Component parent, string id, SFShopItem.EShopItemType type, int cost)
	{
		SFShopItem item = Child<SFShopItem>(id, parent);
		item.Id = item.Name = id;
		item.ShopItemType = type;
		item.Cost = cost;
		return item;
	}

	SFShopCategory Category(string id)
	{
		SFShopCategory category = Child<SFShopCategory>(id, _manager);
		category.Name = category.CategoryId = id;
		return category;
	}

	/// <summary>
	/// Categories are children of the manager and items are children of their category, so
	/// hierarchy order sets category and row order. The beforeStart callback runs after the list is
	/// wired but before the two host steps, which lets E7 add a listener before the store starts.
	/// </summary>
	void Shop(bool list = true, System.Action beforeStart = null)
	{
		_manager = Make<SFShopManager>("Shop");
		SFShopCategory powerups = Category("powerups");
		Item(powerups, "heart", SFShopItem.EShopItemType.SingleUse, 10);
		// The Upgradable base item costs 0. Only its two Upgrade items carry prices, 15 and 25,
		// and they are linked to it and to each other in both directions.
		SFShopItem jump = Item(powerups, "jump", SFShopItem.EShopItemType.Upgradable, 0);
		SFShopItem jump1 = Item(powerups, "jump_1", SFShopItem.EShopItemType.Upgrade, 15);
		SFShopItem jump2 = Item(powerups, "jump_2", SFShopItem.EShopItemType.Upgrade, 25);
		jump1.Upgradeable = jump2.Upgradeable = jump;
		jump1.NextUpgrade = jump2;
		jump2.PrevUpgrade = jump1;
		// Giving magnet a lock icon is what E2 later expects to show as a locked row.
		Item(powerups, "magnet", SFShopItem.EShopItemType.SingleUse, 5).LockIconSprite = Art();
		SFShopCategory hats = Category("hats");
		Item(hats, "hat_red", SFShopItem.EShopItemType.Equippable, 20);
		Item(hats, "hat_blue", SFShopItem.EShopItemType.Equippable, 30);
		SFShopItem pack = Item(Category("currency_packs"), "coins_100", SFShopItem.EShopItemType.CurrencyPack, 0);
		pack.Quantity = 100;
		pack.ProductId = "com.game.coins100";
		pack.RealCost = 0.99f;
		if (list)
			List();
		beforeStart?.Invoke();
		Host.Step(2);
	}

	void List()
	{
		// The templates parent is inactive, so the row and header prototypes stay out of play and
		// serve only as copies for the list.
		GameObject templates = new GameObject("Templates");
		templates.SetActive(false);
		_row = Make<SFShopItemElement>("Row", templates.transform);
		// Rows need an Animator because the expandable list and the tests track expansion through
		// each row's Animator and its "Expanded" bool.
		_row.gameObject.AddComponent<Animator>();
		_row.ShopItemImage = Child<Image>("Icon", _row);
		_row.ShopItemNameText = Child<Text>("Name", _row);
		_row.ShopItemDescText = Child<Text>("Desc", _row);
		_row.LockDescText = Child<Text>("Lock", _row);
		_row.LockDescText.gameObject.SetActive(false);
		_row.BuyButton = Child<Button>("Buy", _row);
		_row.ButtonStateImage = _row.BuyButton.gameObject.AddComponent<Image>();
		_row.CostText = Child<Text>("Cost", _row);
		_row.QuantityText = Child<Text>("Qty", _row);
		_row.BuySprite = _row.ButtonStateImage.sprite = Art();
		_row.EquipSprite = Art(); _row.UnequipSprite = Art(); _row.UpgradeSprite = Art(); _row.MaxedSprite = Art(); _row.OnSprite = Art();
		_row.UpgradeImages = new[] { Child<Image>("Pip1", _row), Child<Image>("Pip2", _row) };
		GameObject header = new GameObject("Header", typeof(RectTransform));
		header.transform.SetParent(templates.transform);
		header.AddComponent<Text>();

		_list = Make<SFShopList>("ShopList");
		_list.gameObject.AddComponent<SFExpandableList>();
		// Rows and headers are looked up under this Content transform, not under the list itself.
		_list.gameObject.AddComponent<ScrollRect>().content = (RectTransform)new GameObject("Content", typeof(RectTransform)).transform;
		_list.ShopItemElementPrefab = _row;
		_list.ShopCategoryPrefab = (RectTransform)header.transform;
		// Categories come from the manager's children in hierarchy order: powerups, hats,
		// currency_packs.
		_list.ShopCategories = _manager.GetComponentsInChildren<SFShopCategory>();
		_list.NotEnoughCoinsDialog = (RectTransform)new GameObject("NotEnoughCoins", typeof(RectTransform)).transform;
		// The dialog starts hidden so E3 can show that a failed purchase turns it on.
		_list.NotEnoughCoinsDialog.gameObject.SetActive(false);
	}

	SFShopItemElement[] Rows()
	{
		return _list.GetComponent<ScrollRect>().content.GetComponentsInChildren<SFShopItemElement>();
	}

	SFShopItemElement Row(string id)
	{
		// Single throws when no row or more than one row has the id. This also checks that an item
		// appears once at most.
		return Rows().Single(r => r.GetShopItem().Id == id);
	}

	void Tap(string id)
	{
		Row(id).OnBuyClicked();
		// The host advances one step after the click so the row and the balances are refreshed
		// before the test asserts.
		Host.Step();
	}

	[Fact]
	public void E1_Catalog()
	{
		// Builds no list, so only the conversion of the catalog into store items and the
		// categories is checked.
		Shop(false);
		Assert.True(SoomlaStore.Initialized);
		Assert.IsType<SingleUseVG>(StoreInfo.GetItemByItemId("heart"));
		Assert.IsType<EquippableVG>(StoreInfo.GetItemByItemId("hat_red"));
		Assert.Equal(new[] { "jump_1", "jump_2" }, StoreInfo.GetUpgradesForVirtualGood("jump").Select(u => u.ItemId));
		VirtualCurrencyPack pack = (VirtualCurrencyPack)StoreInfo.GetItemByItemId("coins_100");
		Assert.Equal(100, pack.CurrencyAmount);
		Assert.Equal(10, ((PurchaseWithVirtualItem)_manager.GetShopItem("heart").GetSoomlaPurchasableVirtualItem().PurchaseType).Amount);
		Assert.Equal(new[] { "powerups", "hats", "currency_packs" }, _manager.GetCategories().Select(c => c.Name));
	}

	[Fact]
	public void E2_Browse()
	{
		Shop();
		Transform content = _list.GetComponent<ScrollRect>().content;
		// Only components that have a Text count here. Two header labels are expected, in upper
		// case, even though the currency pack still gets a row.
		Assert.Equal(new[] { "POWERUPS", "HATS" }, content.Cast<Transform>().Select(c => c.GetComponent<Text>()).Where(t => t != null).Select(t => t.text));
		// Of the upgrade chain, only jump_1 gets a row. Neither the base jump nor jump_2 is listed
		// before any purchase.
		Assert.Equal(new[] { "heart", "jump_1", "magnet", "hat_red", "hat_blue", "coins_100" }, Rows().Select(r => r.GetShopItem().Id));
		Assert.Equal("10", Row("heart").CostText.text);
		Assert.Equal("$0.99", Row("coins_100").CostText.text);
		Assert.True(Row("magnet").LockDescText.gameObject.activeSelf);
		Assert.False(Row("magnet").BuyButton.gameObject.activeSelf);
		// The first row, heart, is expected to start expanded.
		Assert.Same(Row("heart").GetComponent<Animator>(), _list.GetComponent<SFExpandableList>().GetExpandedElement());
		Assert.True(Row("heart").GetComponent<Animator>().GetBool("Expanded"));
	}

	[Fact]
	public void E3_BuyWithCoins()
	{
		Shop();
		// 25 coins minus heart's cost of 10 leaves 15. hat_blue then costs 30, which is more than
		// 15, so it fails and the dialog opens.
		_manager.AddCoins(25, false);
		Tap("heart");
		Assert.Equal(15, _manager.GetCoins());
		Assert.Equal(1, SFShopManager.GetItemBalance("heart"));
		Assert.Equal("1", Row("heart").QuantityText.text);
		Assert.Equal("Buy;heart;10;", PlayerPrefs.GetString("Buy"));
		Assert.Equal(1, PlayerPrefs.GetInt("stat_Buy"));

		Tap("hat_blue");
		Assert.True(_list.NotEnoughCoinsDialog.gameObject.activeSelf);
		Assert.Equal(15, _manager.GetCoins());
		Assert.Equal(0, SFShopManager.GetItemBalance("hat_blue"));
	}

	[Fact]
	public void E4_EquipAndUnequip()
	{
		Shop();
		// 100 minus hat_red's 20 and hat_blue's 30 leaves 50. Unequipping and then equipping
		// hat_red again is expected to cost nothing.
		_manager.AddCoins(100, false);
		Tap("hat_red");
		Assert.True(SFShopManager.IsItemEquipped("hat_red"));
		Assert.Same(_row.UnequipSprite, Row("hat_red").ButtonStateImage.sprite);
		Tap("hat_blue");
		Assert.True(SFShopManager.IsItemEquipped("hat_blue"));
		Assert.False(SFShopManager.IsItemEquipped("hat_red"));
		Assert.Same(_row.EquipSprite, Row("hat_red").ButtonStateImage.sprite);
		Tap("hat_blue");
		Assert.False(SFShopManager.IsItemEquipped("hat_blue"));
		Assert.Same(_row.EquipSprite, Row("hat_blue").ButtonStateImage.sprite);
		Tap("hat_red");
		Assert.True(SFShopManager.IsItemEquipped("hat_red"));
		Assert.Equal(50, _manager.GetCoins());
	}

	[Fact]
	public void E5_Upgrade()
	{
		Shop();
		_manager.AddCoins(100, false);
		Assert.Same(_row.UpgradeSprite, Row("jump_1").ButtonStateImage.sprite);
		Tap("jump_1");
		// After jump_1 is bought, its row is replaced in the same place by jump_2. 100 − 15 − 25
		// leaves 60 once both are bought.
		Assert.Equal(new[] { "heart", "jump_2" }, Rows().Take(2).Select(r => r.GetShopItem().Id));
		Assert.Equal(1, SFShopManager.GetGoodUpgradeLevel("jump"));
		Assert.Same(_row.OnSprite, Row("jump_2").UpgradeImages[0].sprite);
		Tap("jump_2");
		Assert.Same(_row.MaxedSprite, Row("jump").ButtonStateImage.sprite);
		Assert.Equal(2, SFShopManager.GetGoodUpgradeLevel("jump"));
		Assert.Equal(60, _manager.GetCoins());
	}

	[Fact]
	public void E6_CoinPacks()
	{
		Shop();
		// Without MarketPaidForTests, the market purchase adds no coins and writes nothing under
		// "BuyGoogleMarket".
		Tap("coins_100");
		Assert.Equal(0, _manager.GetCoins());
		Assert.Equal("", PlayerPrefs.GetString("BuyGoogleMarket"));

		SoomlaStore.MarketPaidForTests = true;
		Tap("coins_100");
		Assert.Equal(100, _manager.GetCoins());
		Assert.Equal("Buy;coins_100;0.99;", PlayerPrefs.GetString("BuyGoogleMarket"));
	}

	[Fact]
	public void E7_Wallet()
	{
		Shop(false);
		int balance = -1, earned = 0, heard = 0;
		// Registering a balance listener calls it once at once with the current balance, 0, which
		// is why heard is 1.
		_manager.AddBalanceChangedHandler((id, b, added) => { balance = b; heard++; });
		_manager.AddCoinEarnedHandler((id, amount) => earned += amount);
		Assert.Equal(0, balance);
		// A second listener gets its own starting balance; the first one is not told again.
		_manager.AddBalanceChangedHandler((id, b, added) => { });
		Assert.Equal(1, heard);
		// Only the call passed true reaches the coin-earned handler, so earned is 50 while the
		// balance is 50 + 5 = 55. Taking 20 leaves 35, which survives Restart.
		_manager.AddCoins(50, true);
		_manager.AddCoins(5, false);
		Assert.Equal(55, balance);
		Assert.Equal(50, earned);
		SFShopManager.TakeItem("coin_currency", 20);
		Assert.Equal(35, balance);
		Assert.Equal(35, _manager.GetCoins());

		Restart();
		// A listener added before the store starts hears the starting balance once it has started.
		balance = -1;
		Shop(false, () => _manager.AddBalanceChangedHandler((id, b, added) => balance = b));
		Assert.Equal(35, _manager.GetCoins());
		Assert.Equal(35, balance);
	}

	[Fact]
	public void Shop_OneRowExpandedAtATimeAndThePreviewFollowsIt()
	{
		Shop();
		SFExpandableList expandable = _list.GetComponent<SFExpandableList>();
		Image preview = Make<Image>("Preview");
		preview.gameObject.AddComponent<SFAnimatorNotifier>();
		_list.PreviewImage = preview;
		_manager.GetShopItem("hat_red").PreviewSprite = Art();
		expandable.ExpandElement(Row("hat_red").GetComponent<Animator>());
		Host.SendAnimationEvent(preview.gameObject, "TriggerAction1");
		Assert.Same(_manager.GetShopItem("hat_red").PreviewSprite, preview.sprite);
		// Expanding hat_red is expected to close heart, so only one row has "Expanded" set.
		Assert.Single(Rows(), r => r.GetComponent<Animator>().GetBool("Expanded"));
	}
}
