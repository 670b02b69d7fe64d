/*
 * Animated popup that offers extra moves for gold or lets the player decline. CreateAndShow only
 * instantiates the prefab. Start records each image's resting height and hides images, buttons and
 * title. Show plays the entrance and raises a lock event, while Hide reverses it and destroys the
 * object. OnClick runs the decline or gold-purchase path, and callbacks set through the fluent Add
 * methods run on decline or after a purchase.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;
using Object = UnityEngine.Object;

public class DialogUpSell : MonoBehaviour
{
	#region VARIABLES
	const float m_delay = 0.5f;
	[SerializeField]
	Image m_titleBack, m_Back;
	[SerializeField]
	Text m_title, m_btnNo, m_btnBuy, m_btnCoins;
	[SerializeField]
	RectTransform[] m_imgs, m_btns;

	/// <summary>
	/// Local y that images are parked at in Start and slide back to in Hide.
	/// </summary>
	float m_outY = -300;
	/// <summary>
	/// Resting local y of each image, indexed like m_imgs. Show slides the images back to these
	/// values, so it relies on Start having filled them.
	/// </summary>
	float[] m_position;
	Action m_onBuy, m_onClose;
	/// <summary>
	/// Set by the first accepted click and cleared only by a ShopButtonUnlock event. After Buy,
	/// further clicks are ignored until that event arrives.
	/// </summary>
	bool m_isButtonLock;

	TutorialSheriff	m_tutorialSheriff;

	public int CountShowed { get; set;}
	#endregion
	#region MONOBEHAVIOUR
	void Start()
	{
		GetComponent<Canvas>().worldCamera = Camera.main;
		var tut = FindObjectOfType<TutorialController>();
		var currentTut = tut.GetCurrentTutorial();

		if(currentTut != null)
		{
			// The as cast yields null for any other tutorial type, so only a TutorialSheriff is
			// notified on decline.
			m_tutorialSheriff = currentTut as TutorialSheriff;
		}
			
		m_position = new float[m_imgs.Length];
		for(int i = 0; i < m_imgs.Length; i++)
		{
			var img = m_imgs[i];
			m_position[i] = img.localPosition.y;
			img.localPosition = new Vector3(img.localPosition.x, m_outY);
		}
		foreach(var btn in m_btns)
		{
			btn.localScale = Vector3.zero;
		}
		m_titleBack.transform.localScale = Vector3.zero;

		m_title.DOFade(0, 0);
		m_titleBack.DOFade(0, 0);
		m_Back.DOFade(0, 0);
	}

	public void OnDestroy()
	{
		EventDispatcher.Instance.RemoveListener<ShopButtonUnlock>(OnUnlockButton, ListnerPriority.Normal);
	}

	void OnUnlockButton(ShopButtonUnlock ev)
	{
		m_isButtonLock = false;
	}

	public DialogUpSell AddOnCloseCallbac(Action onClose)
	{
		m_onClose = onClose;
		return this;
	}

	public DialogUpSell AddOnBuyCallbac(Action onBuy)
	{
		m_onBuy = onBuy;
		return this;
	}

	public DialogUpSell SetMovesCount(int count)
	{
		m_btnBuy.text = Localizator.Instance.Get("dialog.upSell.button.buy").Replace("{0}", count.ToString());
		return this;
	}

	void Decoration()
	{
		// The listener added here is removed in OnDestroy.
		EventDispatcher.Instance.AddListener<ShopButtonUnlock>( OnUnlockButton, ListnerPriority.Normal );
		m_title.text    = Localizator.Instance.Get("dialog.upSell.title");
		m_btnNo.text    = Localizator.Instance.Get("dialog.upSell.button.cancel");
		m_btnCoins.text = GameData.Instanse.InstantSherifMovesPrice.ToString();
	}

	public void OnClick(GameObject btn)
	{
		GameSoundManager.PlayButtonClickEffect();
		if(m_isButtonLock) return;
		m_isButtonLock = true;
		switch(btn.name)
		{
		case "ButtonNo":
				m_onClose();
				Hide();
				AnalyticsEvents.SendClickButton("sheriff_attack_not_afraid");

				if(m_tutorialSheriff != null)
				{
					m_tutorialSheriff.CreateSheriffBoberForStep2(CountShowed);
				}

			break;
		case "ButtonBuy":
			// The lock stays set on this path. OnBuy is passed to the purchase service as its
			// callback.
			ApplicationController.Instance.PurchaseService.PurchaseForGold(GameData.Instanse.InstantSherifMovesPrice, OnBuy, true, "upsell");
			break;
		}
	}

	void OnBuy()
	{
		if(m_onBuy != null)	m_onBuy();
		AnalyticsEvents.SendClickButton("sheriff_attack_buy_smoke");
		Hide();
	}

	public void Show()
	{
		GameSoundManager.PlayUIDialoguesEffect(GetType(), true);

		Decoration();
		// Fades the backdrop to alpha 155/255 over 1.25 s (0.5 × 2.5), and raises a lock that
		// stays until Hide raises the unlock.
		m_Back.DOFade(155f / 255f, m_delay * 2.5f);
		EventDispatcher.Instance.Raise(new SheriffButtonLock() { IsLock = true } );

		for(int i = 0; i < m_imgs.Length; i++)
		{
			var obj = m_imgs[i];
			// Copies i for the closures, because a for loop shares one variable and every callback
			// would otherwise read the final i. With 3 images the slides start at 0, 0.1 and 0.2
			// s, and the last lands at 0.7 s, which triggers the buttons and then the title.
			var counter = i;
			DOTween.Sequence().AppendInterval(i * 0.1f).AppendCallback(() =>
			{
				var move = obj.DOLocalMoveY(m_position[counter], m_delay, false).SetEase(Ease.OutBack);
				if(counter == m_imgs.Length - 1)
					move.OnComplete(()=>
					{
						foreach(var btn in m_btns)
						{
							btn.DOScale(Vector3.one, m_delay).SetEase(Ease.OutBack);
						}
						// Half a second after the buttons start scaling, the title fades in over
						// 0.5 s, stays 1.5 s, then shrinks and fades out.
						DOTween.Sequence().AppendInterval(m_delay).AppendCallback(() => 
						{
							m_titleBack.rectTransform.DOScale(Vector3.one, m_delay).SetEase(Ease.OutBack);
							m_title.DOFade(1, m_delay);
							m_titleBack.DOFade(1, m_delay);
						}).AppendInterval(1.5f).AppendCallback(() => 
						{
							m_titleBack.rectTransform.DOScale(Vector3.zero, m_delay);
							m_title.DOFade(0, m_delay);
							m_titleBack.DOFade(0, m_delay);
						});
					});
			});
		}
	}
	public void Hide()
	{
		GameSoundManager.PlayUIDialoguesEffect(GetType(), true);

		// Three steps 0.5 s apart. First the buttons shrink; then the unlock event, backdrop fade
		// and image slide-out run; then the object is destroyed, about 1 s after the call.
		DOTween.Sequence()
			.AppendCallback(() => 
			{
				foreach(var btn in m_btns)
				{
					btn.DOScale(Vector3.zero, m_delay).SetEase(Ease.InBack);
				}
			}).AppendInterval(m_delay).AppendCallback(() =>
			{
			EventDispatcher.Instance.Raise( new SheriffButtonLock { IsLock = false } );
			m_Back.DOFade(0, m_delay);
			foreach(var rctr in m_imgs)
			{
				rctr.DOLocalMoveY(m_outY, m_delay, false).SetEase(Ease.InBack);
			}
			}).AppendInterval(m_delay).AppendCallback (() =>
			{
				Object.DestroyImmediate(gameObject);
			});
	}
	#endregion
	#region PUBLIC_METHODS

	public static DialogUpSell CreateAndShow()
	{
		// Returns the component without animating; the entrance plays only when Show is called.
		return Instantiate(ResourcesManager.Instance.Load<GameObject>("UI/Sheriff", true)).GetComponent<DialogUpSell>();
	}
	#endregion
}
