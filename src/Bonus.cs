/*
 * A pooled on-screen reward pickup. Create takes an instance from the fast pool and sets the
 * amount, currency and fly target. Init then plays a jump to a precomputed spot and schedules an
 * automatic collect. Collection goes through FlyAndCollect, which can be reached from that timer,
 * a click, an autocollect-all event or a nearby click on another bonus; the m_isUsed flag lets
 * only the first of these act. FlyAndCollect tweens the bonus toward its target, credits the
 * currency or raises a virtual update, then DestroyBonus returns the object to the pool a second
 * later. CreateBonusForMovesLimtCounter is a separate path for the level-completed dialog: it
 * marks the bonus used up front and updates the dialog counter instead of crediting.
 */
using DG.Tweening;
using System;
using UnityEngine;
using Random = UnityEngine.Random;

using UnityEngine.UI;

public class Bonus : MonoBehaviour, IFastPoolItem
{
	/// <summary>
	/// Seconds after Init before FlyAndCollect runs on its own, if nothing has collected the bonus
	/// first.
	/// </summary>
	private const float AUTOCOLLECT_AFTER_DROP_DELAY = 2f;
	/// <summary>
	/// One tween id shared by the jump tween of every bonus; DOTween.Kill with this id stops every
	/// tween tagged with it.
	/// </summary>
	private const int ANIMATION_JUMP_ID = 2144123;
	
	/// <summary>
	/// Pool prefab, loaded once on demand by LoadPrefab and used as the pool key by all instances.
	/// </summary>
	private static GameObject s_prefab;
	/// <summary>
	/// Shared spawn counter, raised on each pooled spawn and lowered on each return but never below
	/// zero.
	/// </summary>
	private static int m_counter;
	
	/// <summary>
	/// Spawn index copied from m_counter; it delays the fly start by 0.1 s per step, so m_id 3
	/// waits 0.3 s.
	/// </summary>
	private int m_id;
	private BonysType m_bonusType = BonysType.Usual;
	
	/// <summary>
	/// Set once collection starts, so FlyAndCollect and the nearby-click handler act only once per
	/// use; Init clears it for pooled reuse.
	/// </summary>
	private bool m_isUsed;
	private Button m_button;
	
	/// <summary>
	/// When true, Collect raises a virtual resource event instead of adding the currency.
	/// </summary>
	private bool m_virtual;
	
	public CanvasGroup CanvasGroup;
	
	public int Amount { get; set; }
	
	public CurrencyType CurrencyType { get; set; }
	
	public Transform FlyTarget { get; set; }
	
	bool m_isJumping;

	[SerializeField] Image	m_image;
	[SerializeField] Image	m_glow;
    private BonusDef m_def;

    private static void LoadPrefab()
    {
        if (s_prefab == null)
        {
            s_prefab = ResourcesManager.Instance.Load<GameObject>("Bonuses/Bonus");
        }
    }

    private void Awake()
	{
        LoadPrefab();
        // First child Button, cached because Init, Collect and the moves-counter path toggle its
        // interactable flag.
        m_button = GetComponentInChildren<Button>();
    }
	
	private void Start()
	{
		EventDispatcher.Instance.AddListener<AutocollectAllResourecesEvent>(OnAutocollectAllResourecesEvent);
        EventDispatcher.Instance.AddListener<ResourceCollectedByClickEvent>(OnResourceCollectedByClickEvent);
	}
	
	private void FixedUpdate()
	{
		if (m_isJumping)
		{
		}
	}

    private void Update()
    {
	}
        
    /// <summary>
    /// Resets per-use state so a reused pooled instance starts fresh. It then starts the jump, a
    /// quick fade-in, the Animator after the jump (with up to 0.15 s of random extra) and the
    /// autocollect timer. CurrencyType must already be set, because the sound and SetupGraphics
    /// read it.
    /// </summary>
    public void Init(BonusAnimationDef def, BonusDef bonusDef)
	{
		GameSoundManager.PlayRewardEffect(CurrencyType);
		
		m_isUsed = false;
        m_button.interactable = true;
	    m_def = bonusDef;
		m_bonusType = BonysType.Usual;
	    SetupGraphics();
		
		var x = def.jumpFinalPos;
        var finalPosInLocal = (Vector3) x;
		// Same depth as the start position BonusEmmiter gives the bonus.
		finalPosInLocal.z = -7f;
		
		// Jump height is a random 150 to 200 with one bounce over def.jumpDuration, tagged so
		// FlyAndCollect can stop it.
		transform.DOLocalJump(finalPosInLocal, RandomUtils.IntRange(150, 200), 1, def.jumpDuration, false).SetId(ANIMATION_JUMP_ID);
		
		// A near-instant fade to zero, then a 0.1 s fade-in, so the image never shows at full
		// alpha from a previous use.
		DOTween.Sequence().Append(m_image.DOFade(0f, 0.0001f)).Append(m_image.DOFade(1f, 0.1f));
		DOTween.Sequence().Append(m_glow.DOFade(0f, 0.0001f)).Append(m_glow.DOFade(1f, 0.1f));
		
		DOTween.Sequence().AppendInterval(Random.Range(def.jumpDuration, def.jumpDuration + 0.15f)).OnComplete(() => {
			 GetComponent<Animator>().enabled = true;
		});
		
		DOTween.Sequence().AppendInterval(AUTOCOLLECT_AFTER_DROP_DELAY).OnComplete(FlyAndCollect);
	}
	
	private void OnDestroy()
	{
		EventDispatcher.Instance.RemoveListener<AutocollectAllResourecesEvent>(OnAutocollectAllResourecesEvent);
        EventDispatcher.Instance.RemoveListener<ResourceCollectedByClickEvent>(OnResourceCollectedByClickEvent);
    }
	
	private void OnAutocollectAllResourecesEvent(AutocollectAllResourecesEvent e)
	{
		FlyAndCollect();
	}

    private void OnResourceCollectedByClickEvent(ResourceCollectedByClickEvent e)
    {
        // A bonus already being collected, including the one that was clicked, ignores the event.
        if (m_isUsed) return;
        var myPos = (Vector2) transform.position;

        // Any other bonus within 5000 world units of the clicked position is collected too.
        if (Math.Abs(Vector2.Distance(myPos, e.Position)) < 5000f)
        {
            FlyAndCollect();
        }
    }

    /// <summary>
    /// Amount, CurrencyType and FlyTarget are set before Init, because Init plays the currency
    /// sound and picks the graphic from CurrencyType.
    /// </summary>
    public static Bonus Create(CurrencyType currencyType, int amount, Transform target, BonusAnimationDef animationDef, BonusDef bonusDef)
    {
        LoadPrefab();
		GameObject shard = FastPoolManager.GetPool(s_prefab).FastInstantiate();
		shard.transform.position = animationDef.pos;
		
		Bonus bonus = shard.GetComponent<Bonus>();
		bonus.Amount = amount;
		bonus.CurrencyType = currencyType;
		bonus.FlyTarget = target;
		bonus.Init(animationDef, bonusDef);
		
		return bonus;
	}

    /// <summary>
    /// Flies a bonus from def.StartTransform to def.MovePosition over a random 0.5 to 0.7 s while
    /// shrinking to 0.4. It then adds def.Amount to the dialog counter and fades out. Init is
    /// skipped, so there is no jump and no autocollect timer. m_isUsed is set and the button is
    /// disabled, so neither clicks nor events can collect this bonus.
    /// </summary>
    public static Bonus CreateBonusForMovesLimtCounter(BonusForMovesLimitCounterDef def, LevelCompleted dialog)
    {
        LoadPrefab();
        GameObject bonusGo = FastPoolManager.GetPool(s_prefab).FastInstantiate();
        // Keeps the start's x and y but takes its depth from the move target.
        bonusGo.transform.position = new Vector3(def.StartTransform.position.x, def.StartTransform.position.y, def.MovePosition.z);

        Bonus bonus = bonusGo.GetComponent<Bonus>();
        bonus.Amount = def.Amount;
        bonus.CurrencyType = def.CurrencyType;
        bonus.FlyTarget = def.TargetTransform;

        bonus.SetupGraphics();
        bonus.m_bonusType = BonysType.Special;

        GameObject bonusObject = bonus.gameObject;
        Canvas bonusCanvas = bonusObject.GetComponentInChildren<Canvas>();
        bonusCanvas.overrideSorting = true;
        // Sorted into the Dialogs layer at order 720 so it draws above the dialog.
        bonusCanvas.sortingLayerName = "Dialogs";
        bonusCanvas.sortingOrder = 720;
        bonusCanvas.gameObject.AddComponent<Canvas52BugWorkarround>();
        bonusCanvas.gameObject.AddComponent<SetMainCamera>();

        bonus.m_image.color = new Color(255, 255, 255, 0);
       
        bonus.m_image.DOFade(1f, 0.04f);

        bonus.m_glow.transform.localScale = new Vector3(0f, 0f, 0f);

        DOTween.Sequence().Append(bonus.m_glow.transform.DOScale(1.1f, 0.07f)).Append(bonus.m_glow.transform.DOScale(1f, 0.07f));

        bonus.m_isUsed = true;
        bonus.m_button.interactable = false;

        
        bonus.GetComponent<Animator>().enabled = false;

        float bonusSpeed = RandomUtils.FloatRange(0.5f, 0.7f);
        float scale = 0.4f;

        DOTween.Sequence().Append(bonus.transform.DOScale(scale, bonusSpeed)).OnComplete(
            () =>
            {
            });

        DOTween.Sequence().Append(bonus.transform.DOMove(def.MovePosition, bonusSpeed)
            .SetEase(Ease.InSine)).OnComplete(
            () =>
            {
                dialog.UpdateCounter(CurrencyType.Coin, def.Amount);
                dialog.StartCoinSparkle();
                ExtraMove move = bonus.GetComponentInChildren<ExtraMove>();
                Destroy(move.gameObject);
                float fadeDelay = 0.2f;

                // After 0.2 s the image fades over 0.35 s, then DestroyBonus returns the object to
                // the pool one second later.
                DOTween.Sequence().AppendInterval(fadeDelay).Append(bonus.m_image.DOFade(0f, 0.35f)).OnComplete(() =>
                {
                    bonus.DestroyBonus();
                });

                // A pop that runs alongside the fade: scale rises to 0.6 over 0.2 s, then settles
                // back to 0.4 over 0.4 s.
                DOTween.Sequence().Append(bonus.transform.DOScale(scale + 0.2f, fadeDelay).SetEase(Ease.OutBack)).
                Append(bonus.transform.DOScale(scale, fadeDelay + 0.2f).SetEase(Ease.OutBack));

                // The last bonus lets the dialog close and turns the button bulb animation off;
                // earlier ones keep it on.
                if (def.IsLastBonus)
                {
                    dialog.IsForceClose = true;
                    dialog.BulbAnimationButton(false);
                }
                else
                {
                    dialog.BulbAnimationButton(true);
                }
            });
        
        return bonus;
    }
    
	/// <summary>
	/// The three piece currencies spawn a child Piece from PieceFactory and set the image to the
	/// transparent pixel texture. Every other currency loads its bonus texture into the image.
	/// </summary>
	private void SetupGraphics()
	{
        var type = CurrencyType == CurrencyType.PgotCrystal ? PieceType.Crystal : CurrencyType == CurrencyType.PgotSaw ? PieceType.Saw : CurrencyType == CurrencyType.PgotJohn ? PieceType.Helicopter : PieceType.None; 
        if (type != PieceType.None)
        {
            // Kept in PieceBonus so DestroyPiece can return it to the PieceFactory pool.
            PieceBonus = PieceFactory.Instance.FastInstantiate(type, Vector3.zero, Quaternion.identity).GetComponent<Piece>();
            PieceBonus.transform.SetParent(transform, false);
            PieceBonus.SetSortingOrder(1);

                m_image.GetComponent<ImageLoader>().TexturePath = "transparent_pixel";
        }
        else
        {
            string path = GetTexturePathByType(CurrencyType);
            m_image.GetComponent<ImageLoader>().TexturePath = path;
        }
    }

    /// <summary>
    /// Looks up the Bonus texture kind for the currency.
    /// </summary>
    public static string GetTexturePathByType(CurrencyType type)
    {
        return CurrencyHelper.GetCurrencyTextureByType(type, WantFromResourceTexture.Bonus);
    }
    
    /// <summary>
    /// Uses the same Bonus texture kind as GetTexturePathByType.
    /// </summary>
    public static string GetUITexturePathByType(CurrencyType type)
    {
        return CurrencyHelper.GetCurrencyTextureByType(type, WantFromResourceTexture.Bonus);
    }
	
	public Piece PieceBonus;
	public InventoryItem Inventory;

    void Collect()
	{
		m_button.interactable = false;
		
		if (!m_virtual)
		{
			// Credits the real currency and tags the change with the source name match_bonus.
			CurrencyHelper.AddResource(CurrencyType, Amount, "match_bonus");
		}
		else
		{
			EventDispatcher.Instance.Raise(new UpdateResourceValueVirtualEvent { Currency = CurrencyType, Delta = Amount });
		}
	}
	
	void DestroyPiece()
	{
            // Inventory is cleared together with the piece, and only when a piece exists.
            if (PieceBonus != null)
            {
                PieceFactory.Instance.FastDestroy(PieceBonus);
                PieceBonus = null;
                Inventory = null;
            }
    }

	/// <summary>
	/// Frees the piece at once but pools the object only after 1 s, so running fades and scale
	/// tweens can finish; the scale is reset to one for the next use.
	/// </summary>
	void DestroyBonus()
	{
	    GameSoundManager.PlayRewardEffect(CurrencyType);
        DestroyPiece();

		DOTween.Sequence().AppendInterval(1f).AppendCallback(()=> {
			gameObject.transform.localScale = Vector3.one;
			FastPoolManager.GetPool(s_prefab).FastDestroy(gameObject);
		});
	}

	/// <summary>
	/// With a target, the fly starts after 0.1 s per m_id and tweens scale, position and both fades
	/// over 0.5 s, then runs endAction. Without a target, the bonus collects at once behind a 0.25
	/// s shrink and fade and raises no bag or mission events.
	/// </summary>
	private void FlyAndCollect()
	{
		if (m_isUsed) return;
		
		m_isUsed = true;
		
		// Stops the drop jump so it doesn't fight the move tween.
		DOTween.Kill(ANIMATION_JUMP_ID);
		
		UnityEngine.Events.UnityAction endAction = () =>
		{
			Collect();
            
            EventDispatcher.Instance.Raise(new BagBulbEvent { type = CurrencyType });
            // Reads the amount from m_def, which only Init sets; moves-counter bonuses never get
            // here because they are already marked used.
            EventDispatcher.Instance.Raise(new HighlightLevelTargetEvent { MissionName = MissionName.Collect, MissionItem = CurrencyType, Amount = m_def.Amount });
			DestroyBonus();
		};
		
		if (FlyTarget != null)
		{
			var finalPos = FlyTarget.transform.position;
			// Keeps its own depth so only x and y travel.
			finalPos.z = transform.position.z;
			
			const float bonusSpeed = 0.5f;
			DOTween.Sequence()
			.AppendInterval(0.1f * m_id)
			.AppendCallback(()=>
			{
				transform.DOScale(0.45f, bonusSpeed);
				transform.DOMove(finalPos, bonusSpeed).SetEase(Ease.InOutQuad);
				m_glow.DOFade(0f, bonusSpeed).SetEase(Ease.InCubic);
				m_image.DOFade(0f, bonusSpeed).SetEase(Ease.InCubic);
				
				// Special and cargo bonuses fly without an earn popup.
				if (m_bonusType != BonysType.Special && !m_def.Cargo)
				{
					EarnPopup.Create(CurrencyType, Amount, gameObject.transform.position);
				}
			})
			.AppendInterval(bonusSpeed).AppendCallback(() => { endAction(); });
		}
		else
		{
			EarnPopup.Create(CurrencyType, Amount, gameObject.transform.position);
			
			const float bonusSpeed = 0.25f;
			transform.DOScale(0.45f, bonusSpeed);
			m_glow.DOFade(0f, bonusSpeed).SetEase(Ease.InCubic);
			m_image.DOFade(0f, bonusSpeed).SetEase(Ease.InCubic);
			
			Collect();
			DestroyBonus();
		}
	}
	
	public void OnClick()
	{
		// FlyAndCollect marks this bonus used before the event is raised, so this bonus's own
		// handler skips it while nearby ones collect.
		FlyAndCollect();

        var myPos = (Vector2) transform.position;

        EventDispatcher.Instance.Raise(new ResourceCollectedByClickEvent {Position = myPos});
    }

    public bool Virtual 
	{
		get { return m_virtual; }
		set { m_virtual = value; }
	}
    
	public void OnFastInstantiate()
	{
		// Pool hook: takes the next counter value as this spawn's index.
		m_id = m_counter++;
    }
	
	public void OnFastDestroy()
	{
		if (m_counter > 0)
		{
			m_counter--;
        }
	}
}

/// <summary>
/// Per-drop reward data; Virtual sends the credit through a virtual event, and Cargo hides the earn
/// popup during the fly.
/// </summary>
public struct BonusDef
{
    public CurrencyType CurrencyType;
    public int Amount;
    public bool Virtual;
    public  bool Cargo;

    public override string ToString()
    {
        return string.Format("{0}: {1}", CurrencyType, Amount);
    }
}
