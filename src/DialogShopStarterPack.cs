/*
 * Shows a time-limited starter pack bought through the store and removes itself when its timer
 * runs out. Decoration creates a StarterPackTimer from the pack's Delay and fills the title, store
 * price and per-currency amounts. Each frame, Update refreshes the countdown while CheckRemove
 * destroys the object once the timer is inactive. On a successful purchase all pack resources are
 * added at once and the shop closes. After the hide animation, SuccessPurchaseAnimation steps
 * through the purchases, each inventory update chaining the next through its callback.
 */
using TMPro;
using UnityEngine;

public class DialogShopStarterPack : DialogShopScrollItemBase
{
	[SerializeField] private TextMeshProUGUI m_title;
	[SerializeField] private TextMeshProUGUI m_buttonLabel;
	[SerializeField] private TextMeshProUGUI m_buttonPrice;
	[SerializeField] private TextMeshProUGUI m_coins;
	[SerializeField] private TextMeshProUGUI m_crystals;
	[SerializeField] private TextMeshProUGUI m_hearts;
	[SerializeField] private TextMeshProUGUI m_lightnings;
	[SerializeField] private TextMeshProUGUI m_timerLabel;

	/// <summary>
	/// Null until Decoration runs, which keeps Update idle before the first draw.
	/// </summary>
	private StarterPackTimer m_timer;
	/// <summary>
	/// Position of the next purchase for SuccessPurchaseAnimation.
	/// </summary>
	private int m_indexPurchase;

	public PackData Data { get; set; }

	private void Update()
	{
		if (m_timer == null)
			return;

		CheckRemove();
		m_timerLabel.text = m_timer.Time + "\n" + Localizator.Instance.Get("dialog.shop.timer.timeLeft.text");
	}

	protected override void Decoration()
	{
		m_timer = new StarterPackTimer(Data.Delay);
		// A pack that has already expired is destroyed as soon as it is drawn.
		CheckRemove();
		m_buttonLabel.text = Localizator.Instance.Get("dialog.shop.button.buyFor");
		m_title.text = Localizator.Instance.Get(Data.Title);
		m_buttonPrice.text = ApplicationController.Instance.PurchaseService.GetPriceById(Data.PurchaseId);
		
		foreach (Price purchaseData in Data.Purchases)
		{
			switch (purchaseData.Currency)
			{
				// false puts the x before the number, such as x5; currencies without a case here
				// get no label.
				case CurrencyType.Coin: 		{ SetAmount(m_coins, (int)purchaseData.Amount, false);			break;}
				case CurrencyType.PgotCrystal: 	{ SetAmount(m_crystals, (int)purchaseData.Amount, false);   	break;}
				case CurrencyType.PgotSaw:   	{ SetAmount(m_lightnings, (int)purchaseData.Amount, false);  	break;}
				case CurrencyType.Life:         { SetAmount(m_hearts, (int)purchaseData.Amount, false);      	break;}
			}
		}
	}

	private void CheckRemove()
	{
		if (m_timer.IsActive())
		{
			return;
		}

		Destroy(gameObject);
	}

	public override void OnClick()
	{
		BuyForMoney(Data.PurchaseId);
		base.OnClick();
	}

	protected override void SuccessPurchase(string id)
	{
		if (id != Data.PurchaseId)
			return;

		base.SuccessPurchase(id);

		m_timer.Finish();
		DialogShop.IsStarterPack = true;

		Data.Purchases.ForEach(price =>
		{
			// Resources are added here directly, so the animation pass later calls
			// UpdateGameInventory with isAdd false to avoid adding them twice.
			AddResource(price.Currency, (int) price.Amount, "starter_pack");
		});

		Social.SyncController.Instance.OnImportantEvent();
		AnalyticsEvents.SendInAppEventForStarterPack(Data.Purchases);
		DialogBaseHelper.AddCallbackOnEvent<DialogGeneric2>(CloseDialogByType(ShopType.All),
			DialogState.EndHideAnimation, SuccessPurchaseAnimation);
	}

	private void SuccessPurchaseAnimation()
	{
		// Each call passes itself as the callback, so three purchases give three service updates
		// in a row and the fourth call returns here.
		if (m_indexPurchase >= Data.Purchases.Count)
			return;
		
		Price data = Data.Purchases[m_indexPurchase];
		m_indexPurchase++;
		UpdateGameInventory(data.Currency, (int)data.Amount, SuccessPurchaseAnimation, false);
	}
}
