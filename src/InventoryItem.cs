/*
 * Drives one inventory slot holding a booster piece that is paid for with a single currency. Its
 * stock comes from the user's saved currency balance, and while stock remains the slot shows a
 * piece that can be dragged onto the board. Touch handling tells a short tap from a drag. A tap on
 * an empty, buyable slot opens the matching shop, and a tap on a blocked slot explains at which
 * level it unlocks. Dispatcher events keep the piece and icon in step after moves, toggles and
 * tag-matched refresh requests.
 */
using UnityEngine;
using Sellevo.Core;
using Config;
using CodeStage.AntiCheat.ObscuredTypes;

public class UpdateInventoryPieceEvent : GameEvent
{
    public int Tag;
}

public class InventoryItem : RegionForPiece
{
    private const float DISTACE = 10f;
    private const float Z_ORDER_WHEN_COLLIDER_MODIFIED = -0.001f;

    [SerializeField]
    private PieceType m_currentType;
    [SerializeField]
    protected CurrencyType m_currencyType;
    private Vector3 m_startToch;
    private bool m_isBlocked = false;

    [SerializeField]
    private InventoryIndicator m_indicator;

    [SerializeField]
    private SpriteRenderer m_icon;
    [SerializeField]
    private string m_icoPath;
    private bool m_allowBuy = true;
    private bool m_isFree;

    [SerializeField]
    protected InventoryPanelUpdater m_panelUpdater;

    public bool AllowPieceCreateInAwake = true;

    /// <summary>
    /// Collider geometry for the normal slot and for a widened variant that is almost twice as wide
    /// and shifted left by its offset.
    /// </summary>
    private readonly Vector2 COLLLIDER_SIZE_INITIAL = new Vector2(101, 93);
    private readonly Vector2 COLLLIDER_SIZE_MODIFIED = new Vector2(198.4445f, 95);
    private readonly Vector2 COLLLIDER_OFFSET_INITIAL = new Vector2(0f, 0f);
    private readonly Vector2 COLLLIDER_OFFSET_MODIFIED = new Vector2(-48.5f, 0f);

	public bool IsFree
	{
		get { return m_isFree; }
		set {
			// The flag is stored before the null check, so a missing panel updater still changes
			// AvailableCount but leaves the panels as they were.
			m_isFree = value;
			if (m_panelUpdater == null)
			{
				Logger.LogError("InventoryItem::IsFree - m_panelUpdater == null");
				return;
			}

			if (value)
			{
				m_panelUpdater.ShowFreePanelAndHideIndicator();
			}
			else
			{
				m_panelUpdater.HideFreePanelAndShowIndicator();
			}
		}
	}

	protected void UpdateInventoryIcon()
	{
		if (!gameObject.activeSelf)
		{
			return;
		}
		SpriteLoader iconLoader = m_icon.gameObject.GetComponent<SpriteLoader>();

		// Priority order: a blocked slot shows the lock, an empty slot shows its own icon, and a
		// slot holding a piece gets a transparent pixel so only the piece is seen.
		if (IsBlocked)
		{
			// Set locked icon
			iconLoader.TexturePath = "Gameboard/Inventory/slot_lock";
		}
		else if (GetContainedPieceType() == PieceType.None)
		{
			// Set icon to inventory
			iconLoader.TexturePath = m_icoPath;
		}
		else
		{
			Jump();
	
			// Set transparent icon
			iconLoader.TexturePath = "transparent_pixel";
		}
	}

    public void ToggleIndicator(bool val)
    {
        m_indicator.gameObject.SetActive(val);
        // Hiding the indicator also disables buying from a tap, which is how IsBlocked stops the
        // purchase dialog.
        m_allowBuy = val;
    }

    private bool IsBlockedInventory()
    {
        return true;
    }

    public bool IsBlocked
    {
        get { return m_isBlocked; }
        set
        {
            m_isBlocked = value;
            ToggleIndicator(!m_isBlocked);
            UpdateInventoryIcon();
        }
    }

    public int AvailableCount
    {
        get {
            // A free slot counts as exactly one charge; otherwise the count is the saved value
            // stored under the currency's enum name, defaulting to 0.
            return IsFree ? 1 : (int)Config.UserManager.Instance.GetValue<ObscuredInt>(m_currencyType.ToString(), 0);
        }
    }

    public CurrencyType CurrencyType
    {
        get { return m_currencyType; }
    }

    public PieceType CurrentType
    {
        get { return m_currentType; }
    }

	public bool IsForceAllowCreateCrystalShopForTutorial
	{
		get;
		set;
	}

    public void CreateDialogPurchase()
    {
        bool isBlock = false;
        // The tutorial flag overrides the shop lock, so the crystal shop can open even while the
        // tutorial controller reports the shop as locked.
        if (IsForceAllowCreateCrystalShopForTutorial)
        {
            isBlock = false;
        }
        else
        {
            isBlock = GameManager.Instance.TutorialController.IsLockShop();
        }

        if (isBlock)
        {
            DialogMessageBox dialog = DialogGenericHelper.AddTitle<DialogMessageBox>(DialogMessageBox.CreateAndShow(), Localizator.Instance.Get("tutorial.shopLock.title"));
            dialog.SetMessageAlignment(TextAnchor.MiddleCenter);
            dialog.SetMessage(Localizator.Instance.Get("tutorial.shopLock.message"));
            dialog.AddNewButton(new DialogButtonDef());
            return;
        }

        // Only the three listed currencies open a shop; any other currency type does nothing here.
        switch (this.CurrencyType)
        {
            case CurrencyType.PgotCrystal:
            {
                DialogShop.CreateAndShow(IsForceAllowCreateCrystalShopForTutorial ? ShopType.CrystalForTutorial : ShopType.Crystal, false);
                break;
            }  
            case CurrencyType.PgotJohn:
            {
				DialogShop.CreateAndShow(ShopType.John, false);
                break;
            }
            case CurrencyType.PgotSaw:
            {
				DialogShop.CreateAndShow(ShopType.Lightning, false);
                break;
            }
        }
    }

    public virtual bool Use()
    {
        // A paid use spends exactly one unit of the slot's currency and asserts that the payment
        // succeeded; a free use spends nothing and only clears the free flag.
        if (!IsFree)
        {
            HideArrow();

            PaymentResult result = CurrencyHelper.TryPay(new Price() { Currency = m_currencyType, Amount = 1 }, false, false, "inventory");
            Logger.Assert(result.Has(PaymentResult.Success));
        }

        if (IsFree)
        {
            IsFree = false;
        }

		GameManager.Instance.SetUsedBooster(this.CurrencyType);
        return true;
    }

    protected virtual void Awake()
    {
        m_dragSource = PieceDragSource.Inventory;
        // Setting IsFree here also switches the panels, so m_panelUpdater has to be assigned
        // before Awake runs.
        IsFree = false;

        // A piece is placed at start only if the user owns at least one charge.
        if (AvailableCount > 0)
        {
            SetPiece(m_currentType, DEFAULT_PIECE_POSITION);
        }
    }

    protected override void Start()
    {
        base.Start();
        // Each listener added here is removed in OnDestroy with the same priority; the pairs must
        // stay matched.
        EventDispatcher.Instance.AddListener<UpdateInventoryPieceEvent>(OnUpdateInventoryPieceEvent, ListnerPriority.Normal);
        EventDispatcher.Instance.AddListener<ToggleInventoryForPieceEvent>(OnToggleInventoryForPieceEvent, ListnerPriority.Normal);
        EventDispatcher.Instance.AddListener<MoveMadeEvent>(OnMoveMade, ListnerPriority.Low);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        EventDispatcher.Instance.RemoveListener<UpdateInventoryPieceEvent>(OnUpdateInventoryPieceEvent, ListnerPriority.Normal);
        EventDispatcher.Instance.RemoveListener<ToggleInventoryForPieceEvent>(OnToggleInventoryForPieceEvent, ListnerPriority.Normal);
        EventDispatcher.Instance.RemoveListener<MoveMadeEvent>(OnMoveMade, ListnerPriority.Low);
    }

    private void SetColliderSizeToCoverEpic(bool covered)
    {
        var collider = (BoxCollider2D)m_boxCollider;
        if (covered)
        {
            collider.offset = COLLLIDER_OFFSET_MODIFIED;
            collider.size = COLLLIDER_SIZE_MODIFIED;
        }
        else
        {
            collider.offset = COLLLIDER_OFFSET_INITIAL;
            collider.size = COLLLIDER_SIZE_INITIAL;
        }
    }
    
    public void ToggleColliderSizeToCoverEpic()
    {
        Logger.LogError("the function not working now");
    }

    private void OnEpicInventoryStateChangedEvent(EpicInventoryStateChangedEvent e)
    {
        if (e.InventoryItem.CurrentType == m_currentType)
        {
            ToggleColliderSizeToCoverEpic();
        }
    }

    private void OnMoveMade(MoveMadeEvent e)
    {
        UpdateInventoryIcon();
        m_isHelp = false;
    }

    protected virtual void OnToggleInventoryForPieceEvent(ToggleInventoryForPieceEvent e)
    {
        if (e.Type == CurrencyType)
        {
            Toggle(e.Enabled, e.Animated);
        }
    }

    protected override void OnTouchBegan(Vector3 touchPosition)
    {
        // The start point is kept so OnTouchEnded can tell a tap from a drag by distance.
        m_startToch = touchPosition;
        base.OnTouchBegan(touchPosition);
        HideArrow();
    }

    protected override void OnTouchEnded(Vector3 touchPosition)
    {
        // Only a touch that never became a drag counts as a tap.
        if (!m_isDragInProgress)
        {
            if (IsBlocked)
            {
                CreateDialogBlocked();
                // Returning here skips both the delayed icon refresh and the base touch-end
                // handling for a blocked slot.
                return;
            }
            else if (m_isTouchEnabled && InputController.Instance.InputEnabled && m_allowBuy && m_piece == null && Vector3.Distance(m_startToch, touchPosition) <= DISTACE)
            {
                CreateDialogPurchase();
            }
        }
        // The refresh runs 0.2 seconds later and is found by its method name, so renaming
        // UpdateInventoryIcon silently breaks this call.
        Invoke("UpdateInventoryIcon", 0.2f);
        base.OnTouchEnded(touchPosition);
    }

    private void CreateDialogBlocked()
    {
        int level = -1;
        // Each currency maps to the level that unlocks its slot; any other currency leaves -1 and
        // trips the assertion.
        switch (m_currencyType)
        {
            case CurrencyType.PgotCrystal: level = 5; break;
            case CurrencyType.PgotJohn : level = 13; break;
            case CurrencyType.PgotSaw: level = 7; break;
        }
        Logger.Assert(level > 0, "CreateDialogBlocked() - level = " + level);

        string message = string.Format(Localizator.Instance.Get("dialog.shop.inventory.blocked.text"), level);
        StandardDialogsFactory.ShowWithTitleMessageAndOk(Localizator.Instance.Get("dialog.shop.inventory.blocked.title"), message);
    }

    protected bool UpdateInventoryPiece()
    {
        var isNeedCreatePiece = false;

        // The slot is always cleared. A new piece is placed only when the slot is not free and has
        // stock, and the return value tells callers whether one was created.
        if (!IsFree && AvailableCount > 0)
        {
            CleanObject();
            SetPiece(m_currentType, DEFAULT_PIECE_POSITION);
            isNeedCreatePiece = true;
        }
        else
        {
            CleanObject();
        }

        return isNeedCreatePiece;
    }

    protected virtual void OnUpdateInventoryPieceEvent(UpdateInventoryPieceEvent e)
    {
        // Refresh requests are addressed by tag, so only the slot whose tag matches rebuilds its
        // piece.
        if (e.Tag == m_tag)
        {
            UpdateInventoryPiece();
        }
    }
    
    public bool IsDrag()
    {
        return IsDragInProgress;
    }

    public virtual void SetToggle(bool enabled, bool animated)
    {
        Toggle(enabled, animated);
    }

    public virtual void CreateNewPiece()
    {
		SetPiece(m_currentType, GetDefaultSpritePosition());
    }
    
    public Piece GetPiece()
    {
        return m_piece;
    }

    protected override void SetPiece(PieceType type, Vector3 position, int skin = 0, bool inShop = false)
    {
        base.SetPiece(type, position, skin, inShop);
    }

    protected override void CleanObject()
    {
        base.CleanObject();
    }

    public override bool IsFreeForHighlight()
    {
        // A slot can be highlighted only while it is active, has stock, is not being dragged and
        // accepts touch.
        return gameObject.activeSelf && AvailableCount > 0 && !IsDrag() && IsTouchEnabled;
    }
}
