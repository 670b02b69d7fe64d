/*
 * Runs one shop slot that shows a piece for sale along with its price panel, and lets the player
 * drag that piece out only while the price can be paid. Availability is worked out in
 * UpdateGrayState, which runs again whenever the piece is set, coins change, levitation starts or
 * ends, or content is refreshed. That result is stored in m_isEnable, which the touch handlers
 * check before passing a drag to the base region. Start has to create the price panel and set the
 * piece before it subscribes to events. SetupContent and UpdateContent let outside code rebuild
 * the slot later.
 */
using UnityEngine;
using System.Linq;
using Sellevo.Core;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using Config;
using UnityEngine.UI;

public class ShopItem : RegionForPiece
{
	// Fields
	[SerializeField]
	private PieceType m_currentType;
	[SerializeField]
	private bool m_inventoryMode;
	[SerializeField]
	private Price m_price;
	[SerializeField]
	private bool m_loadPriceFromConfig;
	/// <summary>
	/// Loaded in Awake, so Start and CreatePricePanel can rely on it being there.
	/// </summary>
	private GameObject m_textPricePrefab;
	/// <summary>
	/// Written only by ToggleCollider, from UpdateGrayState's priced branch. A slot with unknown
	/// currency or zero amount keeps whatever value it last had, which starts as false, so its
	/// touch handlers stop before calling the base.
	/// </summary>
	private bool m_isEnable;
	[SerializeField]
	private GameObject m_selectedBack;
	[SerializeField]
	private GameObject m_normalBack;
	[SerializeField]
	private Material m_materialNormal;
	[SerializeField]
	private Material m_materialLocked;
	private BoxCollider2D m_collider;
	private bool m_isPieceLevitation;
	private GameObject m_priceContainer;
	/// <summary>
	/// Slot position when the touch began. If the slot has moved since then, for example because
	/// the shop list scrolled, the touch is not treated as a drag or tap.
	/// </summary>
	private Vector3 m_regionPositionOnTouchBegan;

	// Properties
	public Price Price
	{
		get
		{
			// If the price comes from config, the stored amount is zeroed before it is returned.
			// Start writes this back into m_price.
			if (m_loadPriceFromConfig)
			{
				m_price.Amount = 0;
			}
			return m_price;
		}
	}

	private void SubscribeToEvents()
	{
		EventDispatcher.Instance.AddListener<UpdateItemShopEvent>(OnUpdateItemShopEvent, ListnerPriority.Normal);
		EventDispatcher.Instance.AddListener<UpdateResourceValueEvent>(OnResourceCollectedEvent, ListnerPriority.Normal);
	}

	private void UnsubscribeFromEvents()
	{
		EventDispatcher.Instance.RemoveListener<UpdateItemShopEvent>(OnUpdateItemShopEvent, ListnerPriority.Normal);
		EventDispatcher.Instance.RemoveListener<UpdateResourceValueEvent>(OnResourceCollectedEvent, ListnerPriority.Normal);
	}

	private void OnResourceCollectedEvent(UpdateResourceValueEvent e)
	{
		if (e.Currency == CurrencyType.Coin)
		{
			UpdateGrayState(false, false);
		}
	}

	private void OnUpdateItemShopEvent(UpdateItemShopEvent e)
	{
		// Rebuilds the current piece, which through the SetPiece override also recomputes
		// availability.
		SetPiece(m_currentType, DEFAULT_PIECE_POSITION, 0, true);
	}

	private void Awake()
	{
		m_collider = GetComponent<BoxCollider2D>();
		m_textPricePrefab = ResourcesManager.Instance.Load<GameObject>("Shop/TextShopItemPrice", true);
		m_dragSource = PieceDragSource.Shop;
	}

	protected override void Start()
	{
		base.Start();
		if (m_loadPriceFromConfig)
		{
			m_price = Price;
		}
		CreatePricePanel();
		SetPiece(m_currentType, DEFAULT_PIECE_POSITION, 0, true);
		SubscribeToEvents();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		UnsubscribeFromEvents();
	}

	protected override void OnEndPieceLevitation(EndPieceLevitation e)
	{
		base.OnEndPieceLevitation(e);
		m_isPieceLevitation = false;
		UpdateGrayState(false, false);
	}

	protected override void OnStartPieceLevitation(StartPieceLevitation e)
	{
		base.OnStartPieceLevitation(e);
		m_isPieceLevitation = true;
		UpdateGrayState(false, true);
	}

	public void Clear()
	{
		if (m_priceContainer != null)
		{
			Destroy(m_priceContainer);
			m_priceContainer = null;
		}
		// An unknown currency with zero amount makes UpdateGrayState skip its priced branch, so a
		// cleared slot stops raising availability events.
		m_price = new Price { Currency = CurrencyType.Unknown, Amount = 0 };
		m_currentType = PieceType.None;
		SetPiece(PieceType.None, DEFAULT_PIECE_POSITION, 0, true);
	}

	public void SetupContent(Price price, PieceType pieceType)
	{
		// Clear destroys the old price panel first, so the panel created below does not stack on
		// top of it.
		Clear();
		m_currentType = pieceType;
		m_price = price;
		SetPiece(m_currentType, DEFAULT_PIECE_POSITION, 0, true);
		CreatePricePanel();
	}

	public void UpdateContent()
	{
		if (m_priceContainer != null)
		{
			Destroy(m_priceContainer);
			m_priceContainer = null;
		}
		CreatePricePanel();
		UpdateGrayState(false, false);
	}

	protected override void SetPiece(PieceType type, Vector3 position, int skin = 0, bool inShop = false)
	{
		base.SetPiece(type, position, skin, inShop);
		// The availability state follows every piece change, including the ones made by Clear and
		// SetupContent.
		UpdateGrayState(false, false);
	}

	private void ToggleCollider(bool isEnabled)
	{
		m_isEnable = isEnabled;
	}

	private void CreatePricePanel()
	{
		if (m_currentType == PieceType.None)
		{
			return;
		}

		// The substrate goes under this slot and the price text goes inside the substrate, so
		// destroying m_priceContainer removes both.
		m_priceContainer = Instantiate(ResourcesManager.Instance.Load<GameObject>("Shop/SubstratePrice", true));
		m_priceContainer.transform.SetParent(transform, false);

		GameObject textPrice = Instantiate(m_textPricePrefab);
		textPrice.transform.SetParent(m_priceContainer.transform, false);

		Text priceText = textPrice.GetComponentInChildren<Text>();
		Image currencyIcon = textPrice.GetComponentInChildren<Image>();
		Image substrate = m_priceContainer.GetComponentInChildren<Image>();

		// Returns early only when both lookups fail. With one found, the code below still runs.
		if (priceText == null && currencyIcon == null)
		{
			return;
		}

		if (m_inventoryMode)
		{
			ObscuredInt count = UserManager.Instance.GetValue<ObscuredInt>(m_price.Currency.ToString(), 0);
			priceText.text = "x" + count;
			if (currencyIcon != null)
			{
				Destroy(currencyIcon.gameObject);
			}
			substrate.sprite = IconManager.Instance.GetSpriteById("Gameboard/GUI/shop_price_2");
		}
		else
		{
			priceText.text = m_price.Amount.ToString();
		}
	}

	protected override void OnTouchBegan(Vector3 touchPosition)
	{
		if (!m_isTouchEnabled || !InputController.Instance.InputEnabled || InputController.Instance.Levitation || DialogsController.Instance.GetCountDialogs() > 0)
		{
			return;
		}
		m_regionPositionOnTouchBegan = transform.position;
		if (!m_isEnable)
		{
			return;
		}
		base.OnTouchBegan(touchPosition);
	}

	protected override void OnTouchMoved(Vector3 touchPosition)
	{
		// A vertical move between 15 and 30 units starts the drag. For example, deltaY 20 passes,
		// while deltaY 40 is ignored unless a drag is already in progress. The 20-unit limit on
		// slot movement stops a list scroll from becoming a drag.
		if (!m_isTouchEnabled || !InputController.Instance.InputEnabled || InputController.Instance.Levitation || DialogsController.Instance.GetCountDialogs() > 0
			|| Vector3.Distance(m_regionPositionOnTouchBegan, transform.position) > 20f)
		{
			return;
		}
		if (m_piece == null)
		{
			return;
		}
		float deltaY = touchPosition.y - m_touchMoveStartPos.y;
		if ((deltaY < 15f || deltaY > 30f) && !IsDragInProgress)
		{
			return;
		}
		if (!m_isEnable)
		{
			return;
		}
		// Turns off the shop scroll while the piece is dragged. OnTouchEnded turns it back on.
		EventDispatcher.Instance.Raise(new ToggleShopScrollEvent { IsEnabled = false });
		base.OnTouchMoved(touchPosition);
	}

	protected override void OnTouchEnded(Vector3 touchPosition)
	{
		if (!InputController.Instance.InputEnabled || InputController.Instance.Levitation || DialogsController.Instance.GetCountDialogs() > 0)
		{
			return;
		}
		if (Vector3.Distance(m_regionPositionOnTouchBegan, transform.position) > 15f)
		{
			return;
		}
		if (!m_isEnable)
		{
			// Tapping a locked, priced slot opens the coin shop when the TryPay result is not
			// Success or a piece is levitating.
			if (m_price.Currency != CurrencyType.Unknown && m_price.Amount > 0)
			{
				bool canPay = CurrencyHelper.TryPay(m_price, false, true, "inventory") == PaymentResult.Success;
				bool isAvailable = canPay && !m_isPieceLevitation;
				if (!isAvailable)
				{
					DialogShop.CreateAndShow(ShopType.Coin, false);
				}
			}
			return;
		}
		base.OnTouchEnded(touchPosition);
		EventDispatcher.Instance.Raise(new ToggleShopScrollEvent { IsEnabled = true });
	}

	protected override void HideShine(bool animated)
	{
		if (m_selectedBack == null)
		{
			return;
		}

		Image rndrSelected = m_selectedBack.GetComponent<Image>();
		Image rndrNormal = m_normalBack.GetComponent<Image>();
		// Passing true completes any running shine tweens before new ones start. Both sequences
		// below share ANIMATION_ID_SHINE, so one Kill stops both of them.
		DOTween.Kill(ANIMATION_ID_SHINE, true);
		m_normalBack.SetActive(true);

		if (animated)
		{
			// Cross-fades selected out and normal in over DURATION_MOVE_HOME. The completion
			// callbacks then set the final alpha values outright.
			DOTween.Sequence()
				.SetId(ANIMATION_ID_SHINE)
				.Append(rndrSelected.DOFade(0f, DURATION_MOVE_HOME))
				.OnComplete(() =>
				{
					Color color = rndrSelected.color;
					color.a = 0f;
					rndrSelected.color = color;
					m_selectedBack.SetActive(false);
				});
			DOTween.Sequence()
				.SetId(ANIMATION_ID_SHINE)
				.Append(rndrNormal.DOFade(1f, DURATION_MOVE_HOME))
				.OnComplete(() =>
				{
					Color color = rndrNormal.color;
					color.a = 1f;
					rndrNormal.color = color;
				});
		}
		else
		{
			Color selectedColor = rndrSelected.color;
			selectedColor.a = 0f;
			rndrSelected.color = selectedColor;
			m_selectedBack.SetActive(false);
			m_normalBack.SetActive(true);
			Color normalColor = rndrNormal.color;
			normalColor.a = 1f;
			rndrNormal.color = normalColor;
		}
	}

	protected override void ShowShine()
	{
		if (m_selectedBack == null)
		{
			return;
		}

		// Fades in the opposite direction from HideShine, over a fixed 0.15 seconds, and hides the
		// normal back once it is done.
		DOTween.Kill(ANIMATION_ID_SHINE, true);
		m_selectedBack.SetActive(true);
		Image rndrSelected = m_selectedBack.GetComponent<Image>();
		Image rndrNormal = m_normalBack.GetComponent<Image>();

		DOTween.Sequence()
			.SetId(ANIMATION_ID_SHINE)
			.Append(rndrSelected.DOFade(1f, 0.15f))
			.OnComplete(() =>
			{
				Color color = rndrSelected.color;
				color.a = 1f;
				rndrSelected.color = color;
			});
		DOTween.Sequence()
			.SetId(ANIMATION_ID_SHINE)
			.Append(rndrNormal.DOFade(0f, 0.15f))
			.OnComplete(() =>
			{
				Color color = rndrNormal.color;
				color.a = 0f;
				rndrNormal.color = color;
				m_normalBack.SetActive(false);
			});
	}

	public void UpdateGrayState(bool skipGraphicsUpdate, bool forceDisable = false)
	{
		// Returns for inactive slots, so a hidden slot keeps its old m_isEnable until this runs
		// again while it is visible.
		if (!gameObject.activeSelf || !gameObject.activeInHierarchy)
		{
			return;
		}
		if (m_price.Currency != CurrencyType.Unknown && m_price.Amount > 0)
		{
			bool canPay = CurrencyHelper.TryPay(m_price, false, true, "inventory") == PaymentResult.Success;
			// forceDisable comes from levitation start. m_isPieceLevitation keeps the slot locked
			// until levitation ends.
			bool isAvailable = canPay && !forceDisable && !m_isPieceLevitation;
			if (!skipGraphicsUpdate)
			{
				ToggleGraphicsState(isAvailable);
			}
			ToggleCollider(isAvailable);
			// Raised on every priced recompute, not just when availability changes.
			EventDispatcher.Instance.Raise(new ShopItemAvailabilityChangedEvent { IsAvailable = isAvailable, PieceType = m_currentType });
		}
	}

	private void ToggleGraphicsState(bool isLocked)
	{
		Image[] images = GetComponentsInChildren<Image>();
		SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>();

		foreach (Image image in images)
		{
			// A true argument, which means available when UpdateGrayState calls it, selects
			// m_materialNormal. False selects m_materialLocked.
			image.material = isLocked ? m_materialNormal : m_materialLocked;
		}

		foreach (SpriteRenderer spriteRenderer in renderers)
		{
			spriteRenderer.material = isLocked ? m_materialNormal : m_materialLocked;
			if (!spriteRenderer.enabled)
			{
				spriteRenderer.enabled = true;
			}
		}

		// Particle children of Saw and Crystal pieces are shown only in the true state.
		if (m_currentType == PieceType.Saw || m_currentType == PieceType.Crystal)
		{
			ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>();
			foreach (ParticleSystem particle in particles)
			{
				particle.gameObject.SetActive(isLocked);
			}
		}
	}

	protected override void OnMoveSelectedPieceToPositionEvent(MoveSelectedPieceToPositionEvent e)
	{
		if (!m_isTapModeEnabled)
		{
			return;
		}
		// Read before the base call, so the check uses the selection state from when the event
		// arrived.
		bool wasSelectedHere = m_isPieceSelected && e.Source.Id == m_dragSource;
		base.OnMoveSelectedPieceToPositionEvent(e);
		if (m_piece != null && wasSelectedHere)
		{
			SpriteRenderer spriteRenderer = m_piece.GetComponentInChildren<SpriteRenderer>();
			// Resets the piece's sprite to the normal material after it is moved.
			spriteRenderer.material = m_materialNormal;
		}
	}

	protected override void DeselectPiece(PieceDeselectReason reason)
	{
		// Outside tap mode, deselect requests are ignored.
		if (!m_isTapModeEnabled)
		{
			return;
		}
		base.DeselectPiece(reason);
	}
}
