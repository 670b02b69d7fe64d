/*
 * Shared base for shop entries: it blocks repeated clicks, starts coin and store purchases through
 * the application's purchase service, and grants resources afterwards. Start calls Decoration,
 * which subclasses override to fill their labels before calling back into the base to listen for
 * ShopButtonUnlock. OnClick sets a lock that BuyForCoin and BuyForMoney check, and
 * ShopButtonUnlock or a failed store purchase clears it. BuyForMoney subscribes to the service's
 * success and failure events, which SuccessPurchase, NotSuccessPurchase and OnDestroy remove.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DialogShopScrollItemBase : MonoBehaviour
{
	/// <summary>
	/// Set by OnClick; while true, BuyForCoin and BuyForMoney do nothing.
	/// </summary>
	private bool m_isButtonLock;

	protected virtual void Start ()
	{
		Decoration();
	}

	/// <summary>
	/// Removes every handler so a destroyed item gets no more callbacks from the service or
	/// dispatcher.
	/// </summary>
	public void OnDestroy()
	{
		ApplicationController.Instance.PurchaseService.OnSuccessPurchase -= SuccessPurchase;
		ApplicationController.Instance.PurchaseService.OnNotSuccessPurchase -= NotSuccessPurchase;
		EventDispatcher.Instance.RemoveListener<ShopButtonUnlock>(OnUnlockButton);
	}

	private void OnUnlockButton(ShopButtonUnlock ev)
	{
		m_isButtonLock = false;
	}

	protected virtual void Decoration()
	{
		// Registered here rather than in Start, so subclasses that override Start still listen
		// once they are drawn.
		EventDispatcher.Instance.AddListener<ShopButtonUnlock>(OnUnlockButton);
	}
	
	public virtual void OnClick()
	{
		// Subclasses call their Buy method before this, so the current click passes and only later
		// ones are blocked.
		m_isButtonLock = true;
		GameSoundManager.PlayButtonClickEffect();
	}
	
	protected void BuyForCoin(int price, System.Action onSuccess, bool isNeedNotSuccessAction, string analytics)
	{
		if (m_isButtonLock) return;
		
		// Coin purchases report back through onSuccess, not through the service events.
		ApplicationController.Instance.PurchaseService.PurchaseForGold (price, onSuccess, isNeedNotSuccessAction, analytics);
	}
	
	protected void BuyForMoney(string id)
	{
		if (m_isButtonLock) 
			return;

		// These events fire for every subscriber; subclass overrides compare the id with their own
		// product.
		ApplicationController.Instance.PurchaseService.OnSuccessPurchase += SuccessPurchase; 
		ApplicationController.Instance.PurchaseService.OnNotSuccessPurchase += NotSuccessPurchase;
		ApplicationController.Instance.PurchaseService.Purchase (id);
	}

	protected virtual void SuccessPurchase(string id)
	{
		// Detaches the store handlers; subclasses reach it through base.SuccessPurchase.
		ApplicationController.Instance.PurchaseService.OnSuccessPurchase -= SuccessPurchase;
		ApplicationController.Instance.PurchaseService.OnNotSuccessPurchase -= NotSuccessPurchase;
	}

	protected virtual void NotSuccessPurchase(string id)
	{
		ApplicationController.Instance.PurchaseService.OnSuccessPurchase -= SuccessPurchase;
		ApplicationController.Instance.PurchaseService.OnNotSuccessPurchase -= NotSuccessPurchase;
		// A failure also clears the click lock so the player can try again.
		m_isButtonLock = false;
	}

	/// <summary>
	/// Closes the first open DialogShop whose DialogType equals type and returns it as
	/// DialogGeneric2, or returns null when none matches.
	/// </summary>
	protected DialogGeneric2 CloseDialogByType(ShopType type)
	{
		var dialogs = DialogsController.Instance.GetDialog<DialogShop>();
		DialogGeneric2 dialog = null;
		foreach (DialogBase dialogFor in dialogs)
		{
			if (((DialogShop)dialogFor).DialogType != type) continue;
		
			dialog = (DialogGeneric2) dialogFor;
			dialog.CloseDialog();
			break;
		}
		return dialog;
	}
	
	/// <summary>
	/// With isAdd the resource is added and a sync is triggered before the service update; with
	/// isAdd false only the service call runs, as the starter pack does after adding resources
	/// itself.
	/// </summary>
	protected void UpdateGameInventory(CurrencyType currency, int amount, System.Action onHideDialog = null, bool isAdd = true)
	{
		if (isAdd)
		{
			AddResource(currency, amount);
			Social.SyncController.Instance.OnImportantEvent();			
		}
		ApplicationController.Instance.PurchaseService.UpdateGameInventory (currency, amount, onHideDialog);
	}
	
	protected void AddResource(CurrencyType currency, int amount, string analyticsSource = "dlg_shop_item")
	{
		CurrencyHelper.AddResource(currency, amount, analyticsSource);
		EventDispatcher.Instance.Raise(new UpdateResourceValueEvent
		{
			Currency = currency,
			Total = Config.UserManager.Instance.GetValue(currency.ToString(), (CodeStage.AntiCheat.ObscuredTypes.ObscuredInt) 0) - amount
		});

		// Coin rewards raise an extra event for the UI.
		if (currency == CurrencyType.Coin)
		{
			EventDispatcher.Instance.Raise(new UpdateAccordanceWithMapDefForUiEvent()
			{
			    ItemType = currency,
			    RewardValue = amount
			});
		}
	}

	/// <summary>
	/// Amounts below 100 get an x marker: isLeft keeps the number on the left, so 5 gives 5x or,
	/// with false, x5, while 100 gives just 100.
	/// </summary>
	protected void SetAmount(Text label, int value, bool isLeft = true)
	{
		if (isLeft)
		{
			label.text = value + (value < 100 ? "x" : string.Empty);
		}
		else
		{
			label.text = (value < 100 ? "x" : string.Empty) + value;
		}
	}

	/// <summary>
	/// Same formatting for TextMeshPro labels.
	/// </summary>
	protected void SetAmount(TextMeshProUGUI label, int value, bool isLeft = true)
	{
		if (isLeft)
		{
			label.text = value + (value < 100 ? "x" : string.Empty);
		}
		else
		{
			label.text = (value < 100 ? "x" : string.Empty) + value;
		}
	}
}
