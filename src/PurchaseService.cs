/*
 * Runs the player-facing side of purchases: store purchases by product id, coin-priced purchases
 * with confirmation dialogs, and the reward presentation that follows. Purchase starts the store
 * flow and blocks repeat calls until OnPurchase or the no-internet dialog clears
 * m_isPurchaseLoading. OnPurchase and PurchaseForGold both finish through EventsCreate, which
 * raises OnSuccessPurchase or OnNotSuccessPurchase. A successful store purchase with no success
 * subscriber is treated as a restore. Its rewards are queued in m_restorePurchase and granted one
 * at a time, each through UpdateGameInventory's animated dialog, whose hide callback starts the
 * next.
 */
using Config;
using Sellevo.Core;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PurchaseService
{
    public event Action<string> OnSuccessPurchase;
    public event Action<string> OnNotSuccessPurchase;

    /// <summary>
    /// True from Purchase until OnPurchase or the no-internet dialog's callback; while set,
    /// Purchase ignores calls, so repeated taps start only one purchase.
    /// </summary>
    bool m_isPurchaseLoading;
    private const string PURCHASE_SERVICE_KEY = "purchaseServiceKey";

    /// <summary>
    /// Persisted through UserManager under PURCHASE_SERVICE_KEY. The setter writes only while the
    /// stored value is false, so once true it stays true, and a later failed purchase passing false
    /// does not clear it.
    /// </summary>
    public bool IsPaying
    {
        get { return UserManager.Instance.GetValue(PURCHASE_SERVICE_KEY, false); }
        set
        {
            if (UserManager.Instance.GetValue(PURCHASE_SERVICE_KEY, false))
                return;

            UserManager.Instance.SetValue(PURCHASE_SERVICE_KEY, value);
        }
    }

    /// <summary>
    /// Pending rewards for a restore. Restore takes them from the front, and FindRestorePurchase
    /// treats a non-empty list as a restore chain already under way.
    /// </summary>
    List<Price> m_restorePurchase = new List<Price>();

    /// <summary>
    /// Reads the store's price text for the product; a missing product, a missing price entry or
    /// any exception yields the localized placeholder label instead.
    /// </summary>
    public string GetPriceById(string id)
    {
        try
        {
            var productInfo = PurchaseController.sharedInstance.productInformation(id);
            string price;
            if (productInfo != null && productInfo.TryGetValue("price", out price))
                return price;
        }
        catch
        {
        }
        return Localizator.Instance.Get("inapps.no.price.label");
    }

    public void Purchase(string id)
    {
        if (m_isPurchaseLoading)
            return;

        m_isPurchaseLoading = true;

        // Without a connection, the guard is released only when the error dialog's callback runs,
        // which also unlocks the shop buttons.
        if (!bfgManager.checkForInternetConnection())
        {
            StandardDialogsFactory.ShowNoInternetError(() =>
            {
                m_isPurchaseLoading = false;
                EventDispatcher.Instance.Raise(new ShopButtonUnlock());
            });
            return;
        }

        // The loading dialog stays up until OnPurchase raises HideLoadingEvent.
        DialogLoading.CreateAndShow();
        PurchaseController.sharedInstance.processBeginPurchase(id);
    }

    /// <summary>
    /// Charges price coins from the stored balance. With too few coins, it shows a dialog whose
    /// button can open the coin shop for the shortfall and reports failure at once. With enough, it
    /// asks for confirmation unless price is 0. Example: 80 coins and price 100 pass a shortfall of
    /// 20 to SetNeededCoins.
    /// </summary>
    public void PurchaseForGold(int price, Action onSuccess, bool isNeedNotSuccessAction, string analytics)
    {
        var coins = UserManager.Instance.GetValue(CurrencyType.Coin.ToString(), (ObscuredInt)0);
        var isNoMoney = (int)coins < price;

        if (isNoMoney)
        {
            DialogBaseHelper.AddCallbackOnEvent(
                DialogGenericHelper.AddCallbackOnCloseButton(
                    DialogGenericHelper.AddButton(
                        DialogGenericHelper.AddTitle(DialogMessageBox.CreateAndShow(),
                            Localizator.Instance.Get("inapps.dialog.title"))
                            .SetMessage(Localizator.Instance.Get("inapps.dialog.message"))
                            .SetMessageAlignment(TextAnchor.MiddleCenter),
                        new DialogButtonDef(),
                        () =>
                        {
                            // When no follow-up is wanted, the button just closes the dialog.
                            if (!isNeedNotSuccessAction)
                                return;

                            DialogGenericHelper.AddCallbackOnCloseButton(
                                DialogShop.CreateAndShow(ShopType.Coin, false).SetNeededCoins(price - (int)coins),
                                    () =>
                            {
                                EventDispatcher.Instance.Raise(new ShopButtonUnlock());
                            });
                        }, false),
                        () => { EventDispatcher.Instance.Raise(new ShopButtonUnlock()); }),
                        DialogState.EndHideAnimation,
                        () => { EventDispatcher.Instance.Raise(new ShopNeedCoins()); }
            );

            // Failure is reported immediately, while the dialog is still showing.
            EventsCreate(false);
            return;
        }

        // Shared by the OK button and the zero-price path: subtract coins, run the caller's
        // action, then report success with an empty id, which never starts a restore.
        var buttonOkAction = new UnityAction(() =>
        {
            CurrencyHelper.SubstractResource(CurrencyType.Coin, price, analytics);
            onSuccess();
            EventsCreate(true);
        });

        // A free purchase skips the confirmation dialog.
        if (price == 0)
        {
            buttonOkAction();
            return;
        }

        // Cancel and close only unlock the shop buttons; neither reports failure through
        // OnNotSuccessPurchase.
        DialogGenericHelper.AddCallbackOnCloseButton(
            DialogGenericHelper.AddButton(
                DialogGenericHelper.AddButton(
                    DialogGenericHelper.AddTitle(DialogMessageBox.CreateAndShow(),
                        Localizator.Instance.Get("inapps.control.title"))
                        .SetMessage(Localizator.Instance.Get("inapps.control.message"))
                        .SetMessageAlignment(TextAnchor.MiddleCenter),
                        new DialogButtonDef
                        {
                            ButtonType = DialogButtonType.Orange,
                            Text = Localizator.Instance.Get("common.btn.ok")
                        },
                        () => { buttonOkAction(); }, false),
                    new DialogButtonDef
                    {
                        ButtonType = DialogButtonType.Blue,
                        Text = Localizator.Instance.Get("common.btn.cancel")
                    }, () => { EventDispatcher.Instance.Raise(new ShopButtonUnlock()); }, false),
            () => { EventDispatcher.Instance.Raise(new ShopButtonUnlock()); });
    }

    /// <summary>
    /// Completion point for a store purchase. It clears the loading guard, records IsPaying and
    /// hides the loading dialog. On failure it shows a dialog and reports failure after the hide
    /// animation ends; on success it reports at once.
    /// </summary>
    public void OnPurchase(string id, bool isSuccess)
    {
        m_isPurchaseLoading = false;
        IsPaying = isSuccess;

        EventDispatcher.Instance.Raise(new HideLoadingEvent());

        if (!isSuccess)
        {
            DialogBaseHelper.AddCallbackOnEvent(
                DialogGenericHelper.AddCallbackOnCloseButton(
                    DialogGenericHelper.AddButton(
                        DialogGenericHelper.AddTitle(DialogMessageBox.CreateAndShow(),
                            Localizator.Instance.Get("inapps.unsuccessfullyPurchased.dialog.title"))
                            .SetMessage(Localizator.Instance.Get("inapps.unsuccessfullyPurchased.dialog.message"))
                            .SetMessageAlignment(TextAnchor.MiddleCenter),
                        new DialogButtonDef
                        {
                            ButtonType = DialogButtonType.Orange,
                        }),
                    () => { EventDispatcher.Instance.Raise(new ShopButtonUnlock()); }),
                DialogState.EndHideAnimation,
                () => { EventsCreate(false, id); }
            );

            return;
        }

        EventsCreate(true, id);
    }

    /// <summary>
    /// Failure always goes to OnNotSuccessPurchase subscribers. Success goes to OnSuccessPurchase
    /// when anyone subscribed; only without a subscriber and with a non-empty id are the product's
    /// rewards looked up for a restore.
    /// </summary>
    void EventsCreate(bool isSuccess, string id = "")
    {
        if (!isSuccess)
        {
            if (OnNotSuccessPurchase != null)
                OnNotSuccessPurchase(id);
            return;
        }

        if (OnSuccessPurchase != null)
        {
            OnSuccessPurchase(id);
            return;
        }

        if (string.IsNullOrEmpty(id))
            return;

        FindRestorePurchase(id);
    }

    /// <summary>
    /// Collects rewards for the id: the Purchase of a coin pack product with that PurchaseId, and
    /// every price of a pack with it. Emptiness is checked before adding, so only the first id
    /// shows the dialog; later ids extend the queue the running chain drains. If nothing matches
    /// and the queue was empty, the dialog still shows and Restore finds nothing.
    /// </summary>
    void FindRestorePurchase(string id)
    {
        var isNeedRestore = m_restorePurchase.Count > 0;

        var coinData = GameData.Instanse.GetPackProductByType(CurrencyType.Coin).Find((data) => { return data.PurchaseId == id; });
        var packData = GameData.Instanse.Packs.Find((data) => { return data.PurchaseId == id; });
        
        if (coinData != null) 
        {
            m_restorePurchase.Add(coinData.Purchase);
        }

        if (packData != null)
        {
            m_restorePurchase.AddRange(packData.Purchases);
        }
                
        if (isNeedRestore) 
            return;

        DialogBaseHelper.AddCallbackOnEvent(
            DialogGenericHelper.AddButton(
            DialogGenericHelper.AddTitle(DialogMessageBox.CreateAndShow(),
                Localizator.Instance.Get("inapps.successfullyPurchased.dialog.title"))
                .SetMessage(Localizator.Instance.Get("inapps.restore.dialog.message"))
                .SetMessageAlignment(TextAnchor.MiddleCenter),
                 new DialogButtonDef
                {
                    ButtonType = DialogButtonType.Orange,
                }), DialogState.EndHideAnimation, Restore);
    }

    /// <summary>
    /// Grants the first queued reward, raises the counter updates, and passes itself as
    /// UpdateGameInventory's hide callback, so the next reward follows once that dialog closes. The
    /// chain stops when the queue is empty. Example: a queue of [Coin 500, Life 2] shows two
    /// dialogs in that order.
    /// </summary>
    private void Restore()
    {
        if (m_restorePurchase.Count == 0) return;

        var price = m_restorePurchase[0];

        m_restorePurchase.Remove(price);

        CurrencyHelper.AddResource(price.Currency, (int)price.Amount, "restore");

        // Total is the stored balance minus the amount; with 1500 stored and 500 granted, it is
        // 1000.
        EventDispatcher.Instance.Raise(new UpdateResourceValueEvent()
        {
            Currency = price.Currency,
            Total = (int)UserManager.Instance.GetValue(price.Currency.ToString(), (ObscuredInt)0) - (int)price.Amount
        });

        if (price.Currency == CurrencyType.Coin)
        {
            EventDispatcher.Instance.Raise(new UpdateAccordanceWithMapDefForUiEvent()
            {
                ItemType = price.Currency,
                RewardValue = (int)price.Amount
            });
        }

        UpdateGameInventory(price.Currency, (int) price.Amount, Restore);
    }

    /// <summary>
    /// Disables input, then waits 1.1 s for coins or 0.7 s otherwise. It then lifts the matching
    /// counter canvas above dialogs and shows the inventory dialog for the amount. The canvas
    /// order, layer and raycaster are restored when the dialog's animations complete, and input
    /// returns once it is displayed. On hide, the shop buttons unlock, matching slots refill and
    /// onHideDialog runs.
    /// </summary>
    public void UpdateGameInventory(CurrencyType currency, int amount, Action onHideDialog)
    {
        Sellevo.Core.Logger.LogWarning("PurchaseService::UpdateGameInventory - InputEnabled = false");
        InputController.Instance.InputEnabled = false;

        DOTween.Sequence().AppendInterval(currency == CurrencyType.Coin ? 1.1f : 0.7f).AppendCallback(() =>
        {
            var canvas = GetCanwasWithTag(currency);
            var raycaster = canvas == null ? null : canvas.GetComponent<GraphicRaycaster>();
            // These defaults matter only when no canvas is found, in which case nothing is
            // restored later.
            var sortingOrderDef = 1;
            var sortingLayerDef = string.Empty;
            if (canvas != null)
            {
                sortingOrderDef = canvas.sortingOrder;
                sortingLayerDef = canvas.sortingLayerName;
                // Sorting order 100 on layer Dialogs puts the counter over the dialog; its
                // raycaster is switched off so the raised counter takes no clicks meanwhile.
                canvas.sortingOrder = 100;
                canvas.sortingLayerName = "Dialogs";
                raycaster.enabled = false;
            }

            DialogBaseHelper.AddCallbackOnEvent(
                DialogBaseHelper.AddCallbackOnEvent(
                    DialogBuyInventory.CreateAndShow()
                        .SetOnCompleteAll(() =>
                        {
                            if (canvas == null) return;

                            canvas.sortingOrder = sortingOrderDef;
                            canvas.sortingLayerName = sortingLayerDef;
                            raycaster.enabled = true;
                        }), DialogState.Displayed, () =>
                        {
                            InputController.Instance.InputEnabled = true;
                            Sellevo.Core.Logger.LogWarning("PurchaseService::UpdateGameInventory - InputEnabled = true");
                        }),
                DialogState.EndHideAnimation, () =>
                {
                    EventDispatcher.Instance.Raise(new ShopButtonUnlock());
                    FillInventorySlots(currency);

                    if (onHideDialog != null)
                        onHideDialog();
                }).Init(currency, amount);

            // Raised right after the dialog is created, inside the delayed callback, with the same
            // balance-minus-amount total as Restore.
            EventDispatcher.Instance.Raise(new UpdateResourceValueEvent()
            {
                Currency = currency,
                Total = (int)UserManager.Instance.GetValue(currency.ToString(), (ObscuredInt)0) - amount
            });

            if (currency == CurrencyType.Coin)
            {
                EventDispatcher.Instance.Raise(new UpdateAccordanceWithMapDefForUiEvent()
                {
                    ItemType = currency,
                    RewardValue = amount
                });
            }
        });
    }

    /// <summary>
    /// A booster bought during a level fills its slot on the board (John's through the helipad event).
    /// </summary>
    private static void FillInventorySlots(CurrencyType currency)
    {
        // Every InventoryItem in the scene is checked, so all slots of the bought currency are
        // refreshed, not only the first.
        foreach (InventoryItem slot in UnityEngine.Object.FindObjectsOfType<InventoryItem>())
        {
            if (slot.CurrencyType != currency)
                continue;
            if (slot is InventoryJhon)
                EventDispatcher.Instance.Raise(new UpdateHelipadPieceEvent { Tag = slot.Tag });
            else
                EventDispatcher.Instance.Raise(new UpdateInventoryPieceEvent { Tag = slot.Tag });
        }
    }

    /// <summary>
    /// Only Coin and Life have counter canvases. Other currencies, a missing tagged object, or an
    /// object without a Canvas give null, and UpdateGameInventory then leaves the layering alone.
    /// </summary>
    private Canvas GetCanwasWithTag(CurrencyType type)
    {
        GameObject canvasObj;
        switch (type)
        {
            case CurrencyType.Coin:
                    canvasObj = GameObject.FindGameObjectWithTag("CoinCounterUI");
                    break;
            case CurrencyType.Life:
                    canvasObj = GameObject.FindGameObjectWithTag("LifeCounterUI");
                    break;
            default: return null;
        }
        
        return canvasObj == null ? null : canvasObj.GetComponent<Canvas>();
    }
}
