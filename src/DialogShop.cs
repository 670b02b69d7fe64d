/*
 * Shop dialog with several layouts chosen by ShopType: a full scrolling catalog, single-currency
 * pack offers, a life offer and out-of-moves or out-of-cells offers. CreateAndShow picks the
 * prefab path for the type, sets DialogType and IsMapLoad on the new instance and sends the showed
 * analytics event. Start then reads DialogType to fill items and titles and subscribes to resource
 * and need-coins events, which OnDestroy removes. In the full catalog, two tab toggles and the
 * vertical scrollbar are kept in step, so choosing a tab tweens the scroll and scrolling switches
 * the tab. When the hide animation ends, offer analytics are sent, and if the close button was
 * used, the level-failed dialog or the map scene follows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using Sellevo.Core;
using UnityEngine;
using UnityEngine.UI;

public class DialogShop : DialogGeneric2
{
    public static bool IsStarterPack;

    [SerializeField] [Header("Properties DialogShop")] private Text m_titleSecond;

    [SerializeField] private Text m_label;

    [SerializeField] private Text m_amount;

    [SerializeField] private Text m_amountLife;

    [SerializeField] private Toggle m_togglesBooster;

    [SerializeField] private Toggle m_togglesCoin;

    private ScrollRect m_scroll;

    private GameObject m_starterPack;

    private GameData m_data;

    /// <summary>
    /// Scrollbar targets for the booster and coin sections, set by CalculationScrollPosition; 1 is
    /// the top of a vertical scrollbar.
    /// </summary>
    private float m_boosterPosition;

    private float m_coinPosition;

    /// <summary>
    /// Set only by OnButtonClose and read after the hide animation, to tell close-button dismissals
    /// apart from any other way the dialog hides.
    /// </summary>
    private bool m_isCloseClick;

    /// <summary>
    /// True while a tab tween runs, so OnChengeOnScrollBox does not flip the toggles as the tween
    /// moves the scrollbar.
    /// </summary>
    private bool m_isClick;

    /// <summary>
    /// True while OnChengeOnScrollBox sets the toggles, so the resulting OnChengeCheckBox calls do
    /// not start a tween back.
    /// </summary>
    private bool m_isScroll;

    /// <summary>
    /// Set through SetNeededCoins and read by the Coin layout in Start to pick a matching product.
    /// </summary>
    private int m_neededCoinsAmount;

    public bool IsMapLoad { get; set; }

    public ShopType DialogType { get; set; }

    private void Start()
    {
        m_data = GameData.Instanse;
        m_isCloseClick = false;
        // DialogType and m_neededCoinsAmount are read here, so CreateAndShow and any
        // SetNeededCoins call must set them before Unity runs Start for this object.
        switch (DialogType)
        {
            case ShopType.All:
                StartAllShop();
                break;
            case ShopType.Crystal:
                StartPacksShop(m_data.GetPackProductByType(CurrencyType.PgotCrystal), "dialog.shop.сrystal.title", "dialog.shop.offer.сrystal.title");
                break;
            case ShopType.CrystalForTutorial:
            {
                // Fixed tutorial offer used in place of catalog data: index 0 gives 1 crystal for
                // 0 coins, and index 1 gives 3 crystals for 300 coins.
                List<PurchaseData> offer = new List<PurchaseData>
                {
                    new PurchaseData
                    {
                        PurchaseId = string.Empty,
                        Icon = "Pieces/gem",
                        Price = new Price
                        {
                            Amount = 0,
                            Currency = CurrencyType.Coin
                        },
                        Title = "dialog.shop.product.pgotcrystal.title",
                        Purchase = new Price
                        {
                            Amount = 1,
                            Currency = CurrencyType.PgotCrystal
                        }
                    },
                    new PurchaseData
                    {
                        PurchaseId = string.Empty,
                        Icon = "Pieces/gem",
                        Price = new Price
                        {
                            Amount = 300,
                            Currency = CurrencyType.Coin
                        },
                        Title = "dialog.shop.product.pgotcrystals.title",
                        Purchase = new Price
                        {
                            Amount = 3,
                            Currency = CurrencyType.PgotCrystal
                        }
                    }
                };
                StartPacksShopForCrystakTutorial(offer, "dialog.shop.сrystal.title", "dialog.shop.offer.сrystal.title");
                // From here on the dialog counts as a plain Crystal shop, so the hide analytics
                // report crystal rather than the tutorial type; the showed event was already sent
                // by CreateAndShow with the tutorial name.
                DialogType = ShopType.Crystal;
                break;
            }
            case ShopType.Lightning:
                StartPacksShop(m_data.GetPackProductByType(CurrencyType.PgotSaw), "dialog.shop.lightning.title", "dialog.shop.offer.lightning.title");
                break;
            case ShopType.John:
                StartPacksShop(m_data.GetPackProductByType(CurrencyType.PgotJohn), "dialog.shop.john.title", "dialog.shop.offer.john.title");
                break;
            case ShopType.Coin:
                StartPacksShop(m_data.GetNeededCoinsProduct(m_neededCoinsAmount), "dialog.shop.coin.title", "dialog.shop.offer.coin.title");
                break;
            case ShopType.Life:
                StartLifeShop();
                break;
            case ShopType.OutOfCells:
            case ShopType.OutOfMoves:
                StartOutOfShop();
                break;
        }
        // Listeners are added after the layout is built and removed in OnDestroy.
        EventDispatcher.Instance.AddListener<UpdateResourceValueEvent>(OnUpdateResourceEvent);
        EventDispatcher.Instance.AddListener<ShopNeedCoins>(OnScrollToCoins);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        EventDispatcher.Instance.RemoveListener<UpdateResourceValueEvent>(OnUpdateResourceEvent);
        EventDispatcher.Instance.RemoveListener<ShopNeedCoins>(OnScrollToCoins);
    }

    public DialogShop SetNeededCoins(int value)
    {
        m_neededCoinsAmount = value;
        return this;
    }

    private void StartAllShop()
    {
        // m_scroll is assigned only in this layout, and OnScrollToCoins relies on it staying null
        // in the others.
        m_scroll = GetComponentInChildren<ScrollRect>();
        SetTitle(Localizator.Instance.Get("dialog.shop.title"));
        GameObject starterPackPrefab = ResourcesManager.Instance.Load<GameObject>("Dialogs/Shop/DialogShopStarterPack", true);
        GameObject scrollItemPrefab = ResourcesManager.Instance.Load<GameObject>("Dialogs/Shop/DialogShopScrollItem", true);
        // Active starter packs go first and all products follow, so the pack count sets where the
        // products begin in the scroll content; CalculationScrollPosition counts on this order.
        foreach (PackData currentData in m_data.Packs)
        {
            if (!currentData.IsActive)
            {
                continue;
            }
            AddScrollItem(starterPackPrefab, m_scroll.content).GetComponent<DialogShopStarterPack>().Data = currentData;
        }
        foreach (ProductData data in m_data.Products)
        {
            AddScrollItem(scrollItemPrefab, m_scroll.content).GetComponent<DialogShopScrollItem>().Data = data;
        }
        CalculationScrollPosition();
    }

    public TutorialArrow CreateArrowToButton(int index, int order)
    {
        List<DialogShopItem> items = GetComponentsInChildren<DialogShopItem>().ToList();
        // Only indices 0 and 1 pass the assertion, and an item with a matching Index must exist
        // among the children, because its Button is read directly.
        Sellevo.Core.Logger.Assert(index >= 0 && index < 2, "DialogShop::CreateArrowToButton() - index error, index = " + index);
        DialogShopItem dialogShopItem = items.FirstOrDefault((DialogShopItem x) => x.Index == index);
        Button button = dialogShopItem.Button;
        TutorialArrow result = TutorialArrow.CreateAndShow(Direction.Up, button.transform, Vector2.zero, button.transform);
        // The arrow is rotated 180 degrees about Z from its Direction.Up placement, its scale is
        // reset to one, and its canvas is sorted at the given order.
        result.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, 180f));
        result.transform.localScale = Vector3.one;
        result.GetComponent<Canvas>().sortingOrder = order;
        return result;
    }

    private void StartPacksShopForCrystakTutorial(List<PurchaseData> offer, string title, string titleSecond)
    {
        int index = 0;
        // The items get the fixed offer first; then item 0 is prepared for the tutorial and item
        // 1's button is disabled, so only the free crystal can be taken.
        StartPacksShop(offer, title, titleSecond);
        List<DialogShopItem> items = GetComponentsInChildren<DialogShopItem>().ToList();
        Sellevo.Core.Logger.Assert(index >= 0 || index < 2, "DialogShop::CreateArrowToButton() - index error, index = " + index);
        DialogShopItem dialogShopItem = items.FirstOrDefault((DialogShopItem x) => x.Index == index);
        if (dialogShopItem != null)
        {
            dialogShopItem.PrepareDataForTutorial();
        }
        DialogShopItem dialogShopItem2 = items.FirstOrDefault((DialogShopItem x) => x.Index == 1);
        if (dialogShopItem2 != null)
        {
            dialogShopItem2.DisableButton();
        }
    }

    private void StartPacksShop(List<PurchaseData> offer, string title, string titleSecond)
    {
        DialogShopItem[] componentsInChildren = GetComponentsInChildren<DialogShopItem>();
        foreach (DialogShopItem dialogShopItem in componentsInChildren)
        {
            // Each item takes the offer entry at its own Index, so the list needs an entry for
            // every Index present in the prefab.
            dialogShopItem.Data = offer[dialogShopItem.Index];
        }
        SetTitle(Localizator.Instance.Get(title));
        m_titleSecond.text = Localizator.Instance.Get(titleSecond);
        m_label.text = Localizator.Instance.Get("dialog.shop.have.label");
        // The coin balance is read as an ObscuredInt under the Coin currency name, defaulting to
        // 0.
        m_amount.text = Config.UserManager.Instance.GetValue<ObscuredInt>(CurrencyType.Coin.ToString(), 0).ToString();
    }

    private void StartLifeShop()
    {
        DialogShopItem componentInChildren = GetComponentInChildren<DialogShopItem>();
        // Only the first offer and its first purchase are shown; the offer's Title becomes the
        // second title.
        ProductData productData = m_data.Offers[0];
        componentInChildren.Data = productData.Purchases[0];
        SetTitle(Localizator.Instance.Get("dialog.shop.life.title"));
        m_titleSecond.text = Localizator.Instance.Get(productData.Title);
        m_label.text = Localizator.Instance.Get("dialog.shop.have.label");
        m_amount.text = Config.UserManager.Instance.GetValue<ObscuredInt>(CurrencyType.Coin.ToString(), 0).ToString();
    }

    private void StartOutOfShop()
    {
        // The out-of item receives the dialog type; any type other than OutOfMoves gets the
        // free-cells titles.
        GetComponentInChildren<DialogShopOutOfItem>().Type = DialogType;
        if (DialogType == ShopType.OutOfMoves)
        {
            SetTitle(Localizator.Instance.Get("outOfMoves.dialog.title"));
            m_titleSecond.text = Localizator.Instance.Get("outOfMoves.dialog.secondTitle");
        }
        else
        {
            SetTitle(Localizator.Instance.Get("outOfFreeCells.dialog.title"));
            m_titleSecond.text = Localizator.Instance.Get("outOfFreeCells.dialog.secondTitle");
        }
        m_label.text = Localizator.Instance.Get("dialog.shop.have.label");
        m_amount.text = Config.UserManager.Instance.GetValue<ObscuredInt>(CurrencyType.Coin.ToString(), 0).ToString();
        // This layout also shows the current lives count next to the coin balance.
        m_amountLife.text = LifeController.Instance.CurrentLivesCount.ToString();
    }

    public void OnClick(GameObject priceObj)
    {
    }

    public void OnChengeCheckBox(Toggle toggle)
    {
        // Only a toggle turning on reacts; the one turning off and any change made by
        // OnChengeOnScrollBox are ignored.
        if (!toggle.isOn || m_isScroll)
        {
            return;
        }
        GameSoundManager.PlayButtonClickEffect();
        // Tweens the scrollbar value over 0.2 seconds to the coin or booster position and holds
        // m_isClick for the duration.
        DOTween.To(() => m_scroll.verticalScrollbar.value, delegate(float x)
        {
            m_scroll.verticalScrollbar.value = x;
        }, (toggle == m_togglesCoin) ? m_coinPosition : m_boosterPosition, 0.2f).OnStart(delegate
        {
            m_isClick = true;
        }).OnComplete(delegate
        {
            m_isClick = false;
        });
    }

    private void OnScrollToCoins(ShopNeedCoins e)
    {
        // Only the full catalog has a scroll, so need-coins events are ignored in other layouts.
        if (m_scroll == null)
        {
            return;
        }
        DOTween.To(() => m_scroll.verticalScrollbar.value, delegate(float x)
        {
            m_scroll.verticalScrollbar.value = x;
        }, m_coinPosition, 0.2f).OnStart(delegate
        {
            m_isClick = true;
        }).OnComplete(delegate
        {
            m_isClick = false;
        });
    }

    public void OnChengeOnScrollBox()
    {
        if (m_isClick)
        {
            return;
        }
        // Scrollbar values fall from 1 at the top, so a value above the coin position is still in
        // the booster part. For example, with m_coinPosition 0.58, a value of 0.7 selects boosters
        // and 0.4 selects coins.
        bool isAtBoosters = m_scroll.verticalScrollbar.value > m_coinPosition;
        m_isScroll = true;
        m_togglesBooster.isOn = isAtBoosters;
        m_togglesCoin.isOn = !isAtBoosters;
        m_isScroll = false;
    }

    private void OnUpdateResourceEvent(UpdateResourceValueEvent e)
    {
        // Guarded because a layout may have no amount label.
        if (m_amount == null)
        {
            return;
        }
        m_amount.text = Config.UserManager.Instance.GetValue<ObscuredInt>(CurrencyType.Coin.ToString(), 0).ToString();
    }

    private void CalculationScrollPosition()
    {
        // The step is the scrollbar distance per item, with childCount minus 1.5 as the span. The
        // coin section is placed after the starter packs, every product whose first purchase is
        // not priced in coins, and one more item. Example: 11 children give a step of 1/9.5 ≈
        // 0.105; with 1 starter pack and 2 non-coin products, m_coinPosition = 1 − 4 × 0.105 ≈
        // 0.58. Every product needs at least one purchase for this filter.
        float step = 1f / (m_scroll.content.childCount - 1.5f);
        int length = m_scroll.content.GetComponentsInChildren<DialogShopStarterPack>().Length;
        m_boosterPosition = 1f;
        m_coinPosition = 1f - (m_data.Products.FindAll((ProductData data) => data.Purchases[0].Price.Currency != CurrencyType.Coin).Count + length + 1) * step;
    }

    public override void OnButtonClose()
    {
        // The flag is recorded before the base close starts, so the hide callback sees it.
        m_isCloseClick = true;
        base.OnButtonClose();
    }

    protected override void CompleteEndHideAnimationCallback()
    {
        base.CompleteEndHideAnimationCallback();
        switch (DialogType)
        {
            case ShopType.Coin:
                // The flag passed is true when the dialog was not dismissed with the close button.
                AnalyticsEvents.SendCoinOfferEvent(!m_isCloseClick);
                break;
            case ShopType.Crystal:
            case ShopType.Lightning:
            case ShopType.John:
            case ShopType.CrystalForTutorial:
                AnalyticsEvents.SendBoosterOfferEvent(DialogType.ToString().ToLower(), !m_isCloseClick);
                break;
        }
        // Follow-up navigation happens only after a close-button dismissal.
        if (!m_isCloseClick)
        {
            return;
        }
        if (DialogType == ShopType.OutOfMoves || DialogType == ShopType.OutOfCells)
        {
            Sellevo.Core.Logger.Log("ShowLevelFailedDialog");
            // The level-failed dialog opens after a 0.3 second delay.
            DOTween.Sequence().AppendInterval(0.3f).AppendCallback(delegate
            {
                DialogLevelFailed.CreateAndShow(false);
            });
        }
        else if (IsMapLoad)
        {
            // In other layouts, the map scene loads only if the dialog was opened with isMapLoad
            // set.
            ScenesManager.Instance.LoadScene(Scenes.Map);
        }
    }

    protected override string CreateDialogNameForAnalytics(int startIndex, string dName)
    {
        // The base arguments are ignored; the name comes from DialogType alone.
        return GetNameDialogByTypeForAnalytics(DialogType);
    }

    public string GetNameDialogByTypeForAnalytics(ShopType type)
    {
        string text = string.Empty;
        switch (type)
        {
            case ShopType.All:
                text = "dialog_shop";
                break;
            case ShopType.Coin:
                text = "dialog_shop_coin";
                break;
            case ShopType.Crystal:
                text = "dialog_shop_crystal";
                break;
            case ShopType.CrystalForTutorial:
                text = "dialog_shop_crystal_tutorial";
                break;
            case ShopType.Lightning:
                text = "dialog_shop_lighthing";
                break;
            case ShopType.John:
                text = "dialog_shop_john";
                break;
            case ShopType.Life:
                text = "dialog_shop_life";
                break;
            case ShopType.OutOfCells:
                text = "dialog_shop_out_of_cells";
                break;
            case ShopType.OutOfMoves:
                text = "dialog_shop_out_of_moves";
                break;
        }
        // A ShopType with no case leaves the name empty, which trips the assertion; the empty
        // string is still returned.
        Sellevo.Core.Logger.Assert(!text.Equals(string.Empty), "DialogShop::GetNameDialogByTypeForAnalytics() - unkown type, dialogName string is empty");
        return text;
    }

    /// <summary>
    /// Left empty because CreateAndShow already sends the showed event with the type-based name.
    /// </summary>
    protected override void SendAnalyticsShowed()
    {
    }

    public static DialogShop CreateAndShow(ShopType type, bool isMapLoad = false)
    {
        // Inside the game scene, no shop opens while InputController reports Levitation or the
        // mission has succeeded; callers then get null and must handle it.
        if (ScenesManager.Instance.CurrentScene == Scenes.Game && (InputController.Instance.Levitation || GameManager.Instance.MissionController.Status == MissionStatus.Success))
        {
            return null;
        }
        string text = "Dialogs/Shop/";
        switch (type)
        {
            case ShopType.All:
                text += "DialogShop";
                break;
            case ShopType.Coin:
            case ShopType.Crystal:
            case ShopType.Lightning:
            case ShopType.John:
            case ShopType.CrystalForTutorial:
                text += "DialogShopPacks";
                break;
            case ShopType.Life:
                text += "DialogShopLife";
                break;
            case ShopType.OutOfCells:
                text += "DialogShopOutOfCells";
                break;
            case ShopType.OutOfMoves:
                text += "DialogShopOutOfMoves";
                break;
        }
        GameObject gameObject = DialogGeneric2.CreateCanvasAndCreateDialog(text);
        DialogShop component = gameObject.GetComponentInChildren<DialogShop>();
        // These are set right after instantiation and before Start runs, because Start chooses the
        // layout from DialogType.
        component.DialogType = type;
        component.IsMapLoad = isMapLoad;
        string value = component.GetNameDialogByTypeForAnalytics(component.DialogType).ToLower();
        AnalyticsEvents.SendDialogShowed(value);
        return component;
    }

    public static void PreloadLevelCompleted()
    {
        // Loads the full shop prefab, instantiates it once and destroys the copy right away;
        // nothing is kept.
        GameObject original = ResourcesManager.Instance.Load<GameObject>("Dialogs/Shop/DialogShop", true);
        GameObject obj = UnityEngine.Object.Instantiate(original);
        UnityEngine.Object.Destroy(obj);
    }

    public static GameObject AddScrollItem(GameObject prefab, Transform parent)
    {
        GameObject gameObject = UnityEngine.Object.Instantiate(prefab);
        // Passing worldPositionStays as false keeps the prefab's local layout values under the new
        // parent instead of preserving its world position.
        gameObject.transform.SetParent(parent, false);
        return gameObject;
    }
}
