/*
 * Implements the pooled coins of the win scene and the emitters that throw them. Each coin kind,
 * map or game board, has its own pool keyed by a prefab that is loaded once from Resources and
 * cached in a static field. A coin subscribes to the hide event when it starts or leaves the pool,
 * and unsubscribes when it returns. On return it is reset and detached so that the pool can hand
 * it out again. An emitter waits for its Delay, then spawns CoinsCount game coins and pushes them
 * with random forces. The same hide event kills the emitter's pending sequence, so coins that have
 * not spawned yet never appear.
 */
using System;
using DG.Tweening;
using Sellevo.Core;
using UnityEngine;

public class WinSceneCoin : MonoBehaviour, IFastPoolItem
{
    public static string PREFAB_PATH_MAP = "GameBoard/WinScene/WinSceneCoin";
    public static string PREFAB_PATH_GAME = "GameBoard/WinScene/WinSceneCoinGame";

    /// <summary>
    /// Set by the first hide event and not cleared again, so any later hide event is ignored by
    /// this coin.
    /// </summary>
    bool    isHided = false;
    static GameObject s_winSceneCoinPrefab = null;
    static GameObject s_winSceneCoinGamePrefab = null;

    private Animator    m_animator = null;
    private bool        m_firstInitialized = false;
    /// <summary>
    /// Guards against subscribing twice, because both Start and OnFastInstantiate call
    /// AddHideListener.
    /// </summary>
    private bool        m_hideListening = false;

    private void AddHideListener()
    {
        if (m_hideListening)
            return;
        m_hideListening = true;
        EventDispatcher.Instance.AddListener<WinSceneCoinHideEvent>(OnWinSceneCoinHideEvent);
    }

    /// <summary>
    /// Hands this object back to the pool it came from; map coins are the ones marked by
    /// m_firstInitialized.
    /// </summary>
    public void FastDestroy()
    {
        // Coins lacking that flag go back to the game board pool. If neither prefab has been
        // loaded, nothing happens.
        if (m_firstInitialized && s_winSceneCoinPrefab != null)
            FastPoolManager.GetPool(s_winSceneCoinPrefab, true).FastDestroy(this.gameObject.transform);
        else if (s_winSceneCoinGamePrefab != null)
            FastPoolManager.GetPool(s_winSceneCoinGamePrefab, true).FastDestroy(this.gameObject.transform);
    }
    public static GameObject FastInstantiateForMap(GameObject host)
    {
        if (s_winSceneCoinPrefab == null)
            s_winSceneCoinPrefab = ResourcesManager.Instance.Load<GameObject>(PREFAB_PATH_MAP);

        GameObject res = FastPoolManager.GetPool(s_winSceneCoinPrefab, true).FastInstantiate();
        WinSceneCoin winSceneCoin = res.GetComponent<WinSceneCoin>();
        // Only the first trip of an instance through this method adds the UI components and strips
        // the Rigidbody2D. Pooled reuses keep them as they are.
        if(!winSceneCoin.m_firstInitialized)
        {
            res.AddComponent<CanvasGroup>();
            res.AddComponent<UnityEngine.UI.LayoutElement>();
            winSceneCoin.PrepareMapUse();
            winSceneCoin.m_firstInitialized = true;
        }

        res.transform.SetParent( host.transform, false );
        // The Animator is disabled on every map instantiation, including reuses.
        res.GetComponent<Animator>().enabled = false;

        return res;
    }

    public static GameObject FastInstantiateOnGameBoard()
    {
        if(s_winSceneCoinGamePrefab == null)
            s_winSceneCoinGamePrefab = ResourcesManager.Instance.Load<GameObject>(PREFAB_PATH_GAME);

        // Game board coins keep their prefab setup and get no map preparation.
        return FastPoolManager.GetPool(s_winSceneCoinGamePrefab, true).FastInstantiate();
    }

    public void Awake()
    {
        m_animator = GetComponent<Animator>();
    }

    public void Start()
    {
        AddHideListener();
    }

    public void OnWinSceneCoinHideEvent( WinSceneCoinHideEvent e )
    {
        if( isHided )
            return;

        isHided = true;

        HideCoin();
    }

    private void HideCoin()
    {
        // Fades sprites and UI to transparent over a random 0.2 to 0.3 seconds, and only while the
        // object is active. Any exception is logged and not rethrown.
        if( gameObject != null && gameObject.activeSelf )
        {
            try
            {
                CascadeOpacity.AnimateSpritesAndUi(this.gameObject, 0.0f, RandomUtils.FloatRange (0.2f, 0.3f), 0);
            }
            catch(Exception e)
            {
                Logger.LogError("WinSceneCoin::HideCoin() - crash, " + e.Message);
            }
        }
    }

    private void OnCollisionEnter2D (Collision2D coll)
    {
        // Any collider whose name starts with "KillCoinCollider" counts as collecting the coin:
        // WinSceneHelper is told first, then the coin returns to its pool.
        if (coll.gameObject.name.StartsWith ("KillCoinCollider"))
        {
            EventDispatcher.Instance.Raise(new WinSceneCoinCollectedEvent());
            FastDestroy();
        }
    }

    public void PrepareMapUse()
    {
        Rigidbody2D rb = gameObject.GetComponent<Rigidbody2D>();
        // Map coins lose their physics body. Unity destroys the component at the end of the frame.
        GameObject.Destroy(rb);
    }
    
    public void OnFastInstantiate()
    {
        AddHideListener();
    }

    /// <summary>
    /// Unsubscribes here because a pooled coin is not destroyed; a later OnFastInstantiate adds the
    /// listener again.
    /// </summary>
    public void OnFastDestroy()
    {
        EventDispatcher.Instance.RemoveListener<WinSceneCoinHideEvent>(OnWinSceneCoinHideEvent);
        // Cleared so that the next OnFastInstantiate subscribes again.
        m_hideListening = false;

        // The coin sound plays on every return except in the Map scene.
        if(Application.loadedLevelName != Scenes.Map.ToString())
            GameSoundManager.PlayCoinEffect();

        // Kills running transform tweens before the reset, so that an active tween cannot
        // overwrite the reset values.
        this.transform.DOKill();
        this.transform.localScale = Vector3.one;
        this.transform.localPosition = Vector3.zero;
        this.transform.Rotate(0, 0, 0);
        this.transform.SetParent(null);
    }
}

public class WinSceneCoinsEmmiter : MonoBehaviour
{
    /// <summary>
    /// Each emitter gets its own id, so killing it stops only this emitter's sequence.
    /// </summary>
    public object TWEEN_ID = UniqueAnimationId.Get();

    [SerializeField]
    private Vector2 m_xForce;
    [SerializeField]
    private Vector2 m_yForce;

    private float m_delay;
    
    private float m_coinsCount;

    private void Start()
    {
        EventDispatcher.Instance.AddListener<WinSceneCoinHideEvent>(OnWinSceneCoinHideEvent);
    }

    private void OnDestroy()
    {
        EventDispatcher.Instance.RemoveListener<WinSceneCoinHideEvent>(OnWinSceneCoinHideEvent);
    }

    public void OnWinSceneCoinHideEvent(WinSceneCoinHideEvent e)
    {
        // Kills the sequence from Run. If the delay has not yet passed, this emitter never spawns
        // its coins.
        DOTween.Kill(TWEEN_ID);
    }

    public float Delay
    {
        get { return m_delay; }
        set { m_delay = value; }
    }

    public float CoinsCount
    {
        get { return m_coinsCount; }
        set { m_coinsCount = value; }
    }

    public void Run()
    {
        DOTween.Sequence().
            AppendInterval(m_delay).
            AppendCallback(() =>
            {
                GameSoundManager.PlayExplosionObjectsEffect();

                // Because CoinsCount is a float, the loop rounds up. For example, 2.5 spawns three
                // coins (i = 0, 1, 2).
                for (int i = 0; i < m_coinsCount; i++)
                {
                    // A single rewardCoins object is added only on the first pass, so none is
                    // added when CoinsCount is 0 or less.
                    if(i == 0) 
                    {
                        GameObject resPrefabB = ResourcesManager.Instance.Load<GameObject>("GameBoard/rewardCoins");
                        GameObject resB = Instantiate(resPrefabB);
                        resB.transform.parent = this.transform;
                        resB.transform.localPosition = Vector3.zero;
                    }

                    GameObject res = WinSceneCoin.FastInstantiateOnGameBoard();
                    res.transform.parent = this.transform;
                    res.transform.localPosition = Vector3.zero;
                    // The force components come from RandomUtils.FloatRange over m_xForce.x to
                    // m_xForce.y and m_yForce.x to m_yForce.y.
                    res.GetComponent<Rigidbody2D>().AddForce(new Vector2(RandomUtils.FloatRange(m_xForce.x, m_xForce.y), RandomUtils.FloatRange(m_yForce.x, m_yForce.y)));
                }
            }).
            SetId(TWEEN_ID); 
    }
}
