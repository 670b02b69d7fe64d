/*
 * Shows one purchase offer in a shop dialog and runs its purchase. Assigning Data stores the
 * PurchaseData and redraws the item through Decoration, which fills icon, title, amount and price
 * and treats an empty PurchaseId as an offer paid in game currency. OnClick picks BuyForCoin with
 * SuccessPurchaseByCoin or BuyForMoney, whose store result comes back through SuccessPurchase.
 * Both success paths close the matching shop dialog and grant the goods only after its hide
 * animation ends. Start is overridden empty, so drawing happens only when Data is set.
 */
using Sellevo.Core;
using UnityEngine.UI;

public class DialogShopItem : DialogShopScrollItemBase
{
	[UnityEngine.SerializeField]private Image m_icon;
	[UnityEngine.SerializeField]private UnityEngine.GameObject m_iconCoin;
	[UnityEngine.SerializeField]private Text m_title;
	[UnityEngine.SerializeField]private Text m_btnLabel;
	[UnityEngine.SerializeField]private Text m_amount;
	[UnityEngine.SerializeField]private Text m_price;
	[UnityEngine.SerializeField]private int m_index;

	public int					Index => m_index;
	public Button       		Button;
	
	private PurchaseData        m_data;
	private ShopType            m_shopType;

	/// <summary>
	/// Turns the item into a free claim for the tutorial by hiding the coin icon, price and amount
	/// and relabelling the button with the claim text; the assert expects Decoration to have
	/// already drawn an amount of 1, shown as 1x.
	/// </summary>
	public void PrepareDataForTutorial()
	{
		Logger.Assert(m_amount.text.Equals("1x"), "DialogShopItem::PrepareDataForTutorial() - m_amount.text != '1'");
		m_iconCoin.SetActive(false);
		m_price.gameObject.SetActive(false);
		m_amount.gameObject.SetActive(false);

		var btnText = Button.GetComponentInChildren<Text>();
		btnText.text = Localizator.Instance.Get("dialog.boosterBuy.claim.button");
	}

	public void DisableButton()
	{
		Button.interactable = false;
	}
	
	/// <summary>
	/// Overrides the base Start without calling it, so nothing is drawn at Start and Decoration
	/// runs from the Data setter instead.
	/// </summary>
	protected override void Start ()
	{
		
	}

	protected override void Decoration ()
	{
		// A null or empty PurchaseId marks an offer paid with in-game currency; otherwise it is a
		// store product id.
		var isCoinType = string.IsNullOrEmpty(Data.PurchaseId);

		if (m_icon != null)
		{
			m_icon.GetComponent<ImageLoader>().TexturePath=Data.Icon;
			// SetNativeSize resizes the Image to the pixel size of its current sprite.
			m_icon.SetNativeSize();
		}
		m_title.text = Localizator.Instance.Get(m_data.Title).Replace("\n", " ");
		if (m_amount != null)
		{
			SetAmount(m_amount, (int)m_data.Purchase.Amount);
			// SetAmount appends an x to amounts below 100, and such labels move 35 units left: 5
			// becomes 5x at x -35, while 250 stays at x 0.
			m_amount.transform.localPosition = new UnityEngine.Vector2(m_amount.text.IndexOf("x") != -1 ? -35 : 0, -50);
		}
		
		if (m_iconCoin != null)
		{
			m_iconCoin.SetActive(isCoinType);
			// Negative spacing pulls the coin icon closer to the price while it is shown.
			m_iconCoin.GetComponentInParent<UnityEngine.UI.HorizontalLayoutGroup>().spacing = isCoinType ? -20 : 0;
		}

		if (isCoinType)
		{
			// Life offers use the buyFor button text; other coin offers use the plain buy text.
			m_btnLabel.text = Localizator.Instance.Get("dialog.shop.button."  + (Data.Purchase.Currency == CurrencyType.Life ? "buyFor" : "buy"));
			m_price.text = m_data.Price.Amount.ToString();
		}
		else
		{
			m_btnLabel.text = Localizator.Instance.Get("dialog.shop.button.buy");
			// Store products show the price string the purchase service returns for the id.
			m_price.text = ApplicationController.Instance.PurchaseService.GetPriceById(Data.PurchaseId);
		}
		
		// Base Decoration registers the ShopButtonUnlock listener that clears the click lock.
		base.Decoration();
	}
	
	public override void OnClick ()
	{
		if (string.IsNullOrEmpty(Data.PurchaseId))
		{
			AnalyticsEvents.SelectAmount =(int)Data.Purchase.Amount;
			BuyForCoin((int)m_data.Price.Amount, SuccessPurchaseByCoin, true, "shop");
		}
		else
		{
			// SelectTier is the position in OfferDada, filled by GameData.GetNeededCoinsProduct,
			// whose value equals this amount; FindIndex yields -1 when none matches.
			AnalyticsEvents.SelectTier =  AnalyticsEvents.OfferDada.FindIndex(pair => pair.Value == (int)Data.Purchase.Amount);
			BuyForMoney(Data.PurchaseId);
		}
		// The lock is set only after BuyForCoin or BuyForMoney has checked it, so this click goes
		// through and later clicks are ignored until unlocked.
		base.OnClick();
	}

	protected override void SuccessPurchase(string id)
	{
		// The service event reaches every subscribed item, so results for other product ids are
		// ignored and this item stays subscribed.
		if (id != Data.PurchaseId)
		{
			return;
		}
		base.SuccessPurchase(id);
		
		AnalyticsEvents.SendInAppEventForCoin(id, Data.Purchase);
		// CloseDialogByType closes the first coin-type shop dialog; the inventory update is queued
		// for the end of its hide animation.
		DialogBaseHelper.AddCallbackOnEvent<DialogGeneric2>(CloseDialogByType(ShopType.Coin), DialogState.EndHideAnimation, ()=>{UpdateGameInventory(Data.Purchase.Currency, (int)Data.Purchase.Amount); });
	}
	
	private void SuccessPurchaseByCoin()
	{
        // Starts as the offered amount; the Life case below replaces it.
        CodeStage.AntiCheat.ObscuredTypes.ObscuredInt amount = Data.Purchase.Amount;
		switch (Data.Purchase.Currency)
		{
			case CurrencyType.PgotCrystal: 	
			{ 
				m_shopType = ShopType.Crystal; 
				break;
			}
			case CurrencyType.PgotSaw:   	
			{ 
				m_shopType = ShopType.Lightning; 
				break;
			}
			case CurrencyType.PgotJohn:      { m_shopType = ShopType.John;
				break;
			}
			case CurrencyType.Life:         
			{
				m_shopType = ShopType.Life;
				// Lives are only topped up to the cap: with max 5 and current 3, amount becomes
				// min(5, 2) = 2 whatever the offer says.
				amount = (CodeStage.AntiCheat.ObscuredTypes.ObscuredInt)UnityEngine.Mathf.Min(LifeController.Instance.MaxLivesCount, LifeController.Instance.MaxLivesCount - LifeController.Instance.CurrentLivesCount) ;
				break;
			}
		}

        // For currencies without a case above, m_shopType keeps whatever it held before, and that
        // type picks the dialog to close.
        DialogBaseHelper.AddCallbackOnEvent<DialogGeneric2>(CloseDialogByType(m_shopType), DialogState.EndHideAnimation, () => { UpdateGameInventory(Data.Purchase.Currency, amount); });
	}


	/// <summary>
	/// The setter needs a non-null value, since Decoration reads it immediately.
	/// </summary>
	public PurchaseData Data
	{
		get {return m_data;}
		set
		{
			m_data = value;
			Decoration();
		}
	}
}
