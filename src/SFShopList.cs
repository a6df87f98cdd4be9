using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class SFShopList : MonoBehaviour
{
    /// <summary>
    /// shop item element prefab
    /// </summary>
    public SFShopItemElement ShopItemElementPrefab;

    /// <summary>
    /// category prefab
    /// </summary>
    public RectTransform ShopCategoryPrefab;

    /// <summary>
    /// image preview for expanded item
    /// </summary>
    public Image PreviewImage;

    private SFShopManager _shopManager;

    private ScrollRect _scrollRect;

    private Scrollbar _scrollbar;

    private SFExpandableList _expandableList;

    public SFShopCategory[] ShopCategories;

    public RectTransform NotEnoughCoinsDialog;

    /// <summary>
    /// Creator can decide if he want to handle initialization of shop items (e. g. create shop items manually)
    /// </summary>
    public bool _handleShopInitialization = false;

    /// <summary>
    /// Start handlers
    /// </summary>
    private void Start()
    {
        _scrollRect = GetComponent<ScrollRect>();
        _scrollbar = GetComponentInChildren<Scrollbar>();
        _expandableList = GetComponent<SFExpandableList>();
        _expandableList.ElementExpandedHandler = this.ElementExpandedHandler;

        _shopManager = Object.FindObjectOfType<SFShopManager>();
        if (_shopManager == null)
        {
            SFDebug.LogError("shop manager not found.");
            return;
        }
    
        if (_handleShopInitialization)
        {
            _shopManager.AddMarketItemsRefreshFinishedHandler(OnMarketItemsRefreshedFinished);
        } else
        {
            _shopManager.AddShopInitializedHandler(OnShopInitialized);
            _shopManager.AddMarketItemsRefreshFinishedHandler(OnMarketItemsRefreshedFinished);
        }

        _shopManager.AddItemPurchasedHandler(OnShopItemPurchased);
        _shopManager.AddItemEquippedHandler(OnShopItemEquipped);
        _shopManager.AddItemUnequippedHandler(OnShopItemUnequipped);
        _shopManager.AddItemUpgradeHandler(OnShopItemUpgraded);

        SFCyvaFenServer.GetInstance().AddRegistrationCompletedHandler((bool res) =>
        {
            if (!res) {
                return;
            }

            string referrer = SFCyvaFenServer.GetReferrer();
            if (string.IsNullOrEmpty(referrer)) {
                return;
            }
            JSONObject data = new JSONObject();
            data.AddField("Referrer", SFCyvaFenServer.GetReferrer());
            SFCyvaFenServer.GetInstance().SendRequest("updatereferrer", data, null);
        });
    }

    private void OnLanguageUpdated()
    {
        if (_scrollRect == null) {
            return;
        }

        SFShopItemElement[] items = _scrollRect.content.GetComponentsInChildren<SFShopItemElement>();
        foreach (var itemElement in items) {
            itemElement.ShopItemNameText.text = SFTranslation.SFTranslator.Instance.GetName(itemElement.GetShopItem().Id, itemElement.GetShopItem().Name);
            itemElement.ShopItemDescText.text = SFTranslation.SFTranslator.Instance.GetDescription(itemElement.GetShopItem().Id, itemElement.GetShopItem().Description);
        }
    }

    void OnEnable()
    {
        if (_expandableList == null)
        {
            return;
        }

        Animator currentExpandedElement = _expandableList.GetExpandedElement();
        _expandableList.ContractExpandedElement();
        if (currentExpandedElement != null)
        {
            _expandableList.ExpandElement(currentExpandedElement);
        }
    }

    /// <summary>
    /// Callback for initialized shop
    /// </summary>
    public void OnShopInitialized()
    {
        _shopManager.GetCategories();

        SFShopCategory[] categories = _shopManager.GetComponentsInChildren<SFShopCategory>();
        foreach (SFShopCategory category in ShopCategories)
        {
            SFShopItem[] shopItems = category.GetComponentsInChildren<SFShopItem>();
            if (ShopCategoryPrefab != null)
            {
                if (!category.CategoryId.Contains("currency_packs"))
                {
                    RectTransform categoryObj = Object.Instantiate(ShopCategoryPrefab);
                    categoryObj.transform.SetParent(_scrollRect.content, false);
                    var text = categoryObj.GetComponentInChildren<Text>();
                    if (text != null)
                    {
                        text.text = category.Name.ToUpper();
                    }
                }
            }


            foreach (SFShopItem shopItem in shopItems)
            {
                if (shopItem.ShopItemType == SFShopItem.EShopItemType.Upgradable)
                {
                    string currentUpgradeId = SFShopManager.GetGoodCurrentUpgrade(shopItem.Id);
                    if (currentUpgradeId.Length > 0)
                    {
                        SFShopItem currentUpgradeItem = _shopManager.GetShopItem(currentUpgradeId);
                        if (currentUpgradeItem == null)
                        {
                            continue;
                        }
                        else if (currentUpgradeItem.NextUpgrade != null)
                        {
                            continue;
                        }
                    } else
                    {
                        continue;
                    }
                }
                else if (shopItem.ShopItemType == SFShopItem.EShopItemType.Upgrade)
                {
                    string currentUpgradeId = SFShopManager.GetGoodCurrentUpgrade(shopItem.Upgradeable.Id);
                    SFDebug.Log("current upgrade=" + currentUpgradeId);
                    if (currentUpgradeId.Length == 0)
                    {
                        if (shopItem.PrevUpgrade != null)
                        {
                            continue;
                        }
                    } else {
                        if ((shopItem.PrevUpgrade == null) || (!currentUpgradeId.Equals(shopItem.PrevUpgrade.Id)))
                        {
                            continue;
                        }
                    }
                }

                SFShopItemElement itemElement = Object.Instantiate<SFShopItemElement>(ShopItemElementPrefab);
                itemElement.SetShopItem(shopItem);
                itemElement.transform.SetParent(_scrollRect.content, false);
                itemElement.BuyAction = OnBuyShopItem;
                itemElement.EquipAction = OnEquipShopItem;
                itemElement.UnequipAction = OnUnequipShopItem;
                itemElement.UpgradeAction = OnUpgradeShopItem;

                itemElement.SetCoinIconVisibility(shopItem.ShopItemType == SFShopItem.EShopItemType.CurrencyPack ? false : true); 

                UpdateElementState(itemElement);
            }
        }

        Animator firstElement = _scrollRect.content.GetComponentInChildren<Animator>();
        SFDebug.Log("expanding first element " + firstElement);
        if (firstElement != null)
        {
            _expandableList.ExpandElement(firstElement);
        }

        SFTranslation.SFTranslator.Instance.AddOnLanguageUpdatedHandler(OnLanguageUpdated);
    }


    /// <summary>
    /// Callback when GooglePlay finish market Refresh
    /// </summary>
    public void OnMarketItemsRefreshedFinished()
    {
        SFShopItemElement[] items = _scrollRect.content.GetComponentsInChildren<SFShopItemElement>();
        SFDebug.Log("[GOOGLE STORE TESTING] OnMarketItemsRefreshedFinished() START CHECKING PRODUCTS");
        foreach (SFShopItemElement itemElement in items)
        {
            SFShopItem item = itemElement.GetShopItem();            
            Soomla.Store.PurchasableVirtualItem purchasableVirtualItem = item.GetSoomlaPurchasableVirtualItem();

            SFDebug.Log("[GOOGLE STORE TESTING] OnMarketItemsRefreshedFinished() Updating Product : " + item.ProductId);
            if (!purchasableVirtualItem.PurchaseType.GetType().IsAssignableFrom(typeof(Soomla.Store.PurchaseWithMarket)))
            {
                continue;
            }

            SFDebug.Log("[GOOGLE STORE TESTING] OnMarketItemsRefreshedFinished() Product : " + item.ProductId + " CAN BE BOUGHT FROM MARKET");
            Soomla.Store.PurchaseWithMarket marketPurchase = (Soomla.Store.PurchaseWithMarket)purchasableVirtualItem.PurchaseType;
            Soomla.Store.MarketItem marketItem = marketPurchase.MarketItem;

            itemElement.UpdateElement(marketItem.MarketTitle, marketItem.MarketDescription, marketItem.MarketPriceAndCurrency);            
        }
    }

    /// <summary>
    /// Buy shop item
    /// </summary>
    public bool OnBuyShopItem(SFShopItem shopItem)
    {
        if (shopItem.ShopItemType != SFShopItem.EShopItemType.CurrencyPack && !shopItem.GetSoomlaPurchasableVirtualItem().CanAfford())
        {
            if (NotEnoughCoinsDialog != null)
            {
                NotEnoughCoinsDialog.gameObject.SetActive(true);
            }

            SFDebug.Log("not enough coins to purchase " + shopItem.Id);
            return false;
        }

        GetShopManager().BuyItem(shopItem.Id);

        return true;
    }

    /// <summary>
    /// Equip shop item
    /// </summary>
    public bool OnEquipShopItem(SFShopItem shopItem)
    {
        _shopManager.EquipItem(shopItem.Id);
        return true;
    }

    /// <summary>
    /// Unequip shop item
    /// </summary>
    public bool OnUnequipShopItem(SFShopItem shopItem)
    {
        _shopManager.UnequipItem(shopItem.Id);
        return true;
    }

    /// <summary>
    /// Upgrade shop item
    /// </summary>
    public bool OnUpgradeShopItem(SFShopItem shopItem)
    {
        if (!shopItem.GetSoomlaPurchasableVirtualItem().CanAfford())
        {
            if (NotEnoughCoinsDialog != null)
            {
                NotEnoughCoinsDialog.gameObject.SetActive(true);
            }
            SFDebug.Log("not enough coins to purchase " + shopItem.Id);
            return false;
        }

        GetShopManager().UpgradeItem(shopItem.Upgradeable.Id);
        return true;
    }

    private SFShopManager GetShopManager()
    {
        if (_shopManager == null)
        {
            _shopManager = Object.FindObjectOfType<SFShopManager>();
        }
        return _shopManager;
    }

    #region Callbacks
    /// <summary>
    /// Shop Itrem purchased callback
    /// </summary>
    /// <param name="shopItem"></param>
    private void OnShopItemPurchased(SFShopItem shopItem)
    {
        SFDebug.Log("shop list reports: purchased item " + shopItem.Id);

        if (shopItem.ShopItemType == SFShopItem.EShopItemType.Equippable)
        {
            _shopManager.EquipItem(shopItem.Id);
        }
        else
        {
            UpdateElementState(GetShopItemElement(shopItem.Id));
        }
    }

    private void OnShopItemEquipped(SFShopItem shopItem)
    {
        UpdateElementState(GetShopItemElement(shopItem.Id));
    }

    private void OnShopItemUnequipped(SFShopItem shopItem)
    {
        UpdateElementState(GetShopItemElement(shopItem.Id));
    }

    private void OnShopItemUpgraded(SFShopItem prevItem, SFShopItem currentItem)
    {
        SFShopItemElement[] items = _scrollRect.content.GetComponentsInChildren<SFShopItemElement>();

        int siblingIndex = -1;

        //remove the previous and add the current
        foreach (SFShopItemElement itemElement in items)
        {
            if (itemElement.GetShopItem() == null)
            {
                continue;
            }

            if (itemElement.GetShopItem().Id.Equals(currentItem.Id))
            {
                siblingIndex = itemElement.transform.GetSiblingIndex();
                Destroy(itemElement.gameObject);
            }
        }

        if (siblingIndex != -1)
        {
            SFShopItemElement itemElement = Object.Instantiate<SFShopItemElement>(ShopItemElementPrefab);
            itemElement.SetShopItem(currentItem.NextUpgrade ?? currentItem.Upgradeable);
            itemElement.transform.SetParent(_scrollRect.content, false);
            itemElement.transform.SetSiblingIndex(siblingIndex);
            itemElement.BuyAction = OnBuyShopItem;
            itemElement.EquipAction = OnEquipShopItem;
            itemElement.UnequipAction = OnUnequipShopItem;
            itemElement.UpgradeAction = OnUpgradeShopItem;

            UpdateElementState(itemElement);

            SFExpandableList elementExpandable = GetComponent<SFExpandableList>();
            if (elementExpandable != null)
            {
                elementExpandable.ExpandElement(itemElement.GetComponent<Animator>());
            }
        }
    }
    #endregion

    #region Element List
    private void ElementExpandedHandler(Animator animator)
    {
        if (PreviewImage == null)
        {
            return;
        }

        Animator previewImageAnimator = PreviewImage.GetComponent<Animator>();
        if (previewImageAnimator != null)
        {
            previewImageAnimator.SetTrigger("OnChangeItem");
        }

        SFAnimatorNotifier notifier = PreviewImage.GetComponent<SFAnimatorNotifier>();
        if (notifier != null)
        {
            notifier.TriggeredAction1 = ChangeImage;
        }
    }

    /// <summary>
    /// change preview image
    /// </summary>
    public void ChangeImage()
    {
        SFShopItemElement currentItemElement = _expandableList.GetExpandedElement().gameObject.GetComponent<SFShopItemElement>();

        if (PreviewImage != null && currentItemElement.GetShopItem() != null)
        {
            PreviewImage.sprite = currentItemElement.GetShopItem().PreviewSprite;
        }
    }
    #endregion

    /// <summary>
    /// helper methodes to get items from content
    /// </summary>
    /// <param name="itemid"></param>
    private SFShopItemElement GetShopItemElement(string itemid)
    {
        SFShopItemElement[] items = _scrollRect.content.GetComponentsInChildren<SFShopItemElement>();
        foreach (SFShopItemElement shopItemElement in items)
        {
            if (shopItemElement.GetShopItem() != null && shopItemElement.GetShopItem().Id.Equals(itemid))
            {
                return shopItemElement;
            }
        }

        return null;
    }

    private void UpdateElementState(SFShopItemElement element)
    {
        if (element == null)
        {
            return;
        }
        element.UpdateState();
    }

    public void OnNotEnoughCoinsCloseButtonPressed()
    {
        if (NotEnoughCoinsDialog != null)
        {
            NotEnoughCoinsDialog.gameObject.SetActive(false);
        }
    }
}
