/*
 * Draws one purchase inside a product row built by DialogShopScrollItem and buys it either for
 * coins or through the store. The row calls SetLock before Start, so the button text it builds is
 * ready when the base Start runs Decoration. Decoration fills title, price, amount and icon and
 * shows the small coin icon only for coin prices. OnClick chooses the purchase path by price
 * currency, and both success paths close the All-type shop dialog and grant the purchase after its
 * hide animation.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DialogShopScrollInapps : DialogShopScrollItemBase
{
    [SerializeField] private ImageLoader m_icon;
    [SerializeField] private Image m_iconSmal;
    [SerializeField] private TextMeshProUGUI m_title;
    [SerializeField] private TextMeshProUGUI m_btnLabel;
    [SerializeField] private TextMeshProUGUI m_amount;
    [SerializeField] private TextMeshProUGUI m_price;

    /// <summary>
    /// Built by SetLock and copied to the button label by Decoration.
    /// </summary>
    private string m_btnText;

    public PurchaseData Data { get; set; }

    protected override void Decoration()
    {
        m_title.text = Localizator.Instance.Get(Data.Title);
        m_btnLabel.text = m_btnText;
        // An empty PurchaseId shows the configured coin price; otherwise the store price string
        // for the id is shown.
        m_price.text = string.IsNullOrEmpty(Data.PurchaseId) ? Data.Price.Amount.ToString() : ApplicationController.Instance.PurchaseService.GetPriceById(Data.PurchaseId);

        SetAmount(m_amount, (int)Data.Purchase.Amount);
        // Amounts under 100 carry an x and move 35 units left, at height -40.
        m_amount.transform.localPosition = new Vector2(m_amount.text.IndexOf("x") != -1 ? -35 : 0, -40);
        m_icon.TexturePath = Data.Icon;
        m_icon.GetComponent<Image>().SetNativeSize();
        m_iconSmal.gameObject.SetActive(Data.Price.Currency == CurrencyType.Coin);

        base.Decoration();
    }

    public override void OnClick()
    {
        if (Data.Price.Currency == CurrencyType.Coin)
        {
            // Coin-priced entries are paid in gold, with false passed for isNeedNotSuccessAction.
            BuyForCoin((int)Data.Price.Amount, SuccessPurchaseForCoin, false, "shop");
        }
        else
        {
            BuyForMoney(Data.PurchaseId);
        }

        base.OnClick();
    }

    protected override void SuccessPurchase(string id)
    {
        // Results for other product ids are ignored.
        if (id != Data.PurchaseId)
        {
            return;
        }

        AnalyticsEvents.SendInAppEventForCoin(id, Data.Purchase);
        // The purchase is reported to analytics first, then granted once the All-type shop dialog
        // has finished hiding.
        DialogBaseHelper.AddCallbackOnEvent<DialogGeneric2>(CloseDialogByType(ShopType.All),
            DialogState.EndHideAnimation, () => { UpdateGameInventory(Data.Purchase.Currency, (int)Data.Purchase.Amount); });
    }

    private void SuccessPurchaseForCoin()
    {
        DialogBaseHelper.AddCallbackOnEvent<DialogGeneric2>(CloseDialogByType(ShopType.All),
            DialogState.EndHideAnimation, () => { UpdateGameInventory(Data.Purchase.Currency, (int)Data.Purchase.Amount); });
    }

    /// <summary>
    /// Locks or unlocks the button by stage progress and builds the label from the lock or buyFor
    /// text with {0} replaced by the unlock level; it affects the label only if it runs before
    /// Decoration.
    /// </summary>
    public void SetLock(bool isLock, string level)
    {
        Button button = GetComponentInChildren<Button>();
        button.interactable = !isLock;
        m_btnText = Localizator.Instance.Get(isLock ? "dialog.shop.button.lock" : "dialog.shop.button.buyFor")
            .Replace("{0}", level);
    }
}
