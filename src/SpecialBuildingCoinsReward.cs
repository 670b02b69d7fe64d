/*
 * Spawns reward coins over a special building element, animates them popping out and bobbing in
 * place, and on a tap flies them to the on-screen coin counter while crediting the player's
 * balance. Initialize stores a ShowResourceDef and runs CreateAndShow, which builds either a
 * single coin or a spread of coins and then wires the button. CreateAndShow_OLD does the same but
 * chooses by the serialized ElementCoinsCount field. The button is disabled at creation and turned
 * back on by a timed callback once the spawn animation ends. Each coin's looping bob tween is
 * stored under a unique id, so CollectAndDestroy can kill it before the coin's flight starts.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Sellevo.Core;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Analytics;
using Logger = Sellevo.Core.Logger;

/// <summary>
/// Each spawn method asserts that m_listCoins is still null, so an instance is expected to create
/// its coins only once.
/// </summary>
public class SpecialBuildingCoinsReward : MonoBehaviour
{
    /// <summary>
    /// Coins spawned by this instance, in spawn order; CollectAndDestroy reverses the list and then
    /// clears it.
    /// </summary>
    private List<GameObject> m_listCoins;
    /// <summary>
    /// Maps each coin to the id of its looping bob tween, so the tween can be killed by id when the
    /// coin is collected.
    /// </summary>
    private Dictionary<GameObject, object> m_dictionaryCoinObjects = new Dictionary<GameObject, object>();
    /// <summary>
    /// Stagger index used only by CollectAndDestroy; the spawn methods declare local variables of
    /// the same name. The first-coin and last-coin checks in CollectAndDestroy expect it to start
    /// at 0.
    /// </summary>
    private int counter;
    public SpecialBuildingType AppliesBuildingType;

    public Transform ObjectTargetPosition;
    public Price RewardPrice;
    public SpecialElementCoinsCount ElementCoinsCount;
    public Transform StartTransform;
    public BuildingElementEnum BuildingElement;
    public bool ForceCollect;

    ShowResourceDef CoinsData;
    /// <summary>
    /// Original parent of StartTransform, saved by CreateCoins before StartTransform is moved under
    /// ContentForMap, and restored when the last coin arrives.
    /// </summary>
    public GameObject m_parent;
    /// <summary>
    /// Seconds between one coin's appearance and the next. CreateCoins sets it to startScaleCoins
    /// when ForceCollect is on, and CreateCoins2 does so when CoinsData asks for automatic collect.
    /// </summary>
    private float delayCoins = 0.2f;

    /// <summary>
    /// Seconds between successive coins leaving for the counter in CollectAndDestroy.
    /// </summary>
    private	const float delay = 0.07f;
	private const float durationShowCoins = 0.15f;
	private const float durationJumpCoins = 0.5f;
	private const float powerJumpCoins	= 90f;
    private const float startScaleCoins = 0.2f;

    public void Start()
    {
    }

    public void Update()
    {
	
	}

    /// <summary>
    /// Shows one coin that grows from 0.2 to full scale and fades in over 0.15 s. It then bobs 20
    /// units in place with 9999 loops of 1.7 s each.
    /// </summary>
    public void CreateCoin()
    {
        Logger.Assert(m_listCoins == null, "SpecialBuildingCoinsReward::CreateCoins()");
        m_listCoins = new List<GameObject>();

        GameObject coinObject = ((Component)EmptyImage.FastInstantiate("Bonuses/iconCoin", StartTransform.gameObject)).gameObject;

        m_listCoins.Add(coinObject);

        CanvasGroup canvas = coinObject.GetComponent<CanvasGroup>();
        canvas.alpha = 0;

        coinObject.transform.localScale = new Vector3(startScaleCoins, startScaleCoins, startScaleCoins);
        coinObject.transform.DOScale(Vector3.one, durationShowCoins);
        DOTween.To(() => canvas.alpha, x => canvas.alpha = x, 1, durationShowCoins);
        var seq2 = DOTween.Sequence().Append(coinObject.transform.DOLocalJump(coinObject.transform.localPosition, 20f, 1, 1.7f)).SetEase(Ease.InOutSine).SetLoops(9999);
        
        // The id ties the bob sequence to this coin, so a later DOTween.Kill can stop it.
        object id = UniqueAnimationId.Get();
                        
        m_dictionaryCoinObjects.Add(coinObject, id);

        seq2.SetId(id);

        // startScaleCoins (0.2) is used here as a wait in seconds, just longer than the 0.15 s
        // show-in; after it the button becomes tappable.
        Sequence seq3 = DOTween.Sequence().AppendInterval(startScaleCoins).AppendCallback(() =>
        {
            GetButton().enabled = true;
        });
    }

    /// <summary>
    /// Sends one coin from StartTransform to each child transform of this object. Each coin starts
    /// delayCoins later than the previous one.
    /// </summary>
    public void CreateCoins() 
    {
        if (ForceCollect)
        {
            delayCoins = startScaleCoins;
        }

        // Unity returns this object's own Transform first, and the loop skips it so that coins
        // only target children.
        Transform[] transformChildren = this.gameObject.GetComponentsInChildren<Transform>();
        Logger.Assert(m_listCoins == null, "SpecialBuildingCoinsReward::CreateCoins()");
        m_listCoins = new List<GameObject>();

        int counter = 0;
        int countCoins = CalculateCountCoins();
        int numberedFirstObject = 0;

        Sellevo.Core.Logger.Assert(m_parent == null, "m_parent != null");

        // The old parent is saved before the reparent below, so the last arriving coin in
        // CollectAndDestroy can put StartTransform back.
        m_parent = StartTransform.gameObject.transform.parent.gameObject;

        GameObject contentForMap = GameObject.FindWithTag("ContentForMap");
        Sellevo.Core.Logger.Assert(contentForMap != null, "BuildingCoinsReward::CreateCoin() - ContentForMap = null");
        StartTransform.SetParent(contentForMap.transform);
        
        foreach (Transform transform in transformChildren)
        {
            if (numberedFirstObject == 0)
            {
                numberedFirstObject = 1;
                continue;
            }

            Transform targetTransform = transform;

            GameObject coinObject = null;

            // Coin rewards use the WinSceneCoin map object; any other currency uses a plain
            // EmptyImage object.
            if (RewardPrice.Currency == CurrencyType.Coin)
            {
                coinObject = WinSceneCoin.FastInstantiateForMap(StartTransform.gameObject);
            }
            else
            {
                coinObject = ((Component)EmptyImage.FastInstantiate(StartTransform.gameObject)).gameObject;
            }

            m_listCoins.Add(coinObject);

            CanvasGroup canvas = coinObject.GetComponent<CanvasGroup>();
            canvas.alpha = 0;

            // For example, with delayCoins 0.2 the coin at counter 3 starts appearing after 0.6 s.
            float currentDelay = delayCoins * counter;

            coinObject.transform.localScale = new Vector3(startScaleCoins, startScaleCoins, startScaleCoins);

            // A CanvasGroup's alpha does not reach a SpriteRenderer, so the coin sprite is faded
            // in separately, with the same delay and duration.
            if (RewardPrice.Currency == CurrencyType.Coin)
            {
                SpriteRenderer spriteRenderer = coinObject.GetComponentInChildren<SpriteRenderer>();
                Color color = spriteRenderer.color;
                color.a = 0f;
                spriteRenderer.color = color;

                DOTween.Sequence().AppendInterval(currentDelay).Append(spriteRenderer.DOFade(1f, durationShowCoins));
            }

            DOTween.Sequence().AppendInterval(currentDelay).Append(coinObject.transform.DOScale(Vector3.one, durationShowCoins));
            DOTween.Sequence().AppendInterval(currentDelay).Append(DOTween.To(() => canvas.alpha, x => canvas.alpha = x, 1, durationShowCoins));
            // Each coin jumps in an arc of height 90 over 0.5 s to the local position of its
            // target child, with snapping enabled.
            DOTween.Sequence().AppendInterval(currentDelay).Append(coinObject.transform.DOLocalJump(targetTransform.localPosition, powerJumpCoins, 1, durationJumpCoins, true));
            // When the coin lands, its bob tween starts and is registered under a new id, and the
            // reward sound plays once per coin.
            Sequence sequence =  DOTween.Sequence().AppendInterval(currentDelay + durationJumpCoins).AppendCallback( () =>
                {
                    // анимация подпрыгивания - падения монет (начальное расположение)
                    object id = UniqueAnimationId.Get();
                    
                    m_dictionaryCoinObjects.Add(coinObject, id);

                    GameSoundManager.PlayRewardEffect(RewardPrice.Currency);

                    DOTween.Sequence().Append(coinObject.transform.DOLocalJump(coinObject.transform.localPosition, 20f, 1, 1.7f)).SetEase(Ease.InOutSine).SetLoops(9999).SetId(id);
                    
                }
            );

            // The check runs after the coin is spawned, so up to countCoins + 1 coins appear; with
            // countCoins 2, coins are made at counter 0, 1 and 2. Fewer appear when there are
            // fewer children.
            if (countCoins == counter)
            {
                break;
            }
            counter++;
        }

        // The moment the coin at counter countCoins lands: with countCoins 10 and delayCoins 0.2,
        // 0.2 × 10 + 0.5 = 2.5 s. Auto-collect and re-enabling the button both wait this long.
        float magicalResult = delayCoins * countCoins + durationJumpCoins;
        Sequence seq = DOTween.Sequence().AppendInterval(magicalResult).AppendCallback(() => {
            if (ForceCollect)
                CollectAndDestroy();
        });

        Sequence seq2 = DOTween.Sequence().AppendInterval(magicalResult).AppendCallback(() =>
        {
            GetButton().enabled = true;
        });
    }

    /// <summary>
    /// Follows the same spread as CreateCoins but is driven by CoinsData. Every coin is an
    /// EmptyImage coin spawned at CoinsData.StartPosition, no sound plays, and StartTransform and
    /// m_parent are left unchanged.
    /// </summary>
    public void CreateCoins2()
    {
        if (CoinsData.TapToCoinTimeAndAutomaticCollect)
        {
            delayCoins = startScaleCoins;
        }

        Transform[] transformChildren = this.gameObject.GetComponentsInChildren<Transform>();
        Logger.Assert(m_listCoins == null, "SpecialBuildingCoinsReward::CreateCoins()");
        m_listCoins = new List<GameObject>();

        int counter = 0;
        int countCoins = CalculateCountCoins();

        int numbered = 0;

        foreach (Transform transform in transformChildren)
        {
            if (numbered == 0)
            {
                numbered = 1;
                continue;
            }

            Transform targetTransform = transform;
            GameObject coinObject = ((Component)EmptyImage.FastInstantiate("Bonuses/iconCoin", CoinsData.StartPosition.gameObject)).gameObject;

            m_listCoins.Add(coinObject);

            CanvasGroup canvas = coinObject.GetComponent<CanvasGroup>();
            canvas.alpha = 0;

            float currentDelay = delayCoins * counter;

            coinObject.transform.localScale = new Vector3(startScaleCoins, startScaleCoins, startScaleCoins);

          
            DOTween.Sequence().AppendInterval(currentDelay).Append(coinObject.transform.DOScale(Vector3.one, durationShowCoins));
            DOTween.Sequence().AppendInterval(currentDelay).Append(DOTween.To(() => canvas.alpha, x => canvas.alpha = x, 1, durationShowCoins));
            DOTween.Sequence().AppendInterval(currentDelay).Append(coinObject.transform.DOLocalJump(targetTransform.localPosition, powerJumpCoins, 1, durationJumpCoins, true));
            Sequence sequence = DOTween.Sequence().AppendInterval(currentDelay + durationJumpCoins).AppendCallback(() =>
            {
                // анимация подпрыгивания - падения монет (начальное расположение)
                object id = UniqueAnimationId.Get();

                m_dictionaryCoinObjects.Add(coinObject, id);
                    
                DOTween.Sequence().Append(coinObject.transform.DOLocalJump(coinObject.transform.localPosition, 20f, 1, 1.7f)).SetEase(Ease.InOutSine).SetLoops(9999).SetId(id);
                    

            }
            );

            if (countCoins == counter)
            {
                break;
            }
            counter++;
        }

        float magicalResult = delayCoins * countCoins + durationJumpCoins;
        Sequence seq = DOTween.Sequence().AppendInterval(magicalResult).AppendCallback(() => {
            if (CoinsData.TapToCoinTimeAndAutomaticCollect)
                CollectAndDestroy();
        });

        Sequence seq2 = DOTween.Sequence().AppendInterval(magicalResult).AppendCallback(() =>
        {
            GetButton().enabled = true;
        });
    }

    /// <summary>
    /// CoinsData must be set before CreateAndShow runs, because both spawning and the click handler
    /// read it.
    /// </summary>
    public void Initialize(ShowResourceDef def)
    {
        CoinsData = def;

        CreateAndShow();
    }

    private void CreateAndShow()
    {
        // Stays disabled until the timed callback in the chosen spawn method turns it back on.
        GetButton().enabled = false;
        if (CoinsData.TypeCoinReward == SpecialElementCoinsCount.ManyCoins)
        {
            CreateCoins2();
        }
        else if (CoinsData.TypeCoinReward == SpecialElementCoinsCount.Time)
        {
            CreateCoin();
        }
        else
        {
            // For any other TypeCoinReward only the assert fires: no coins are made, but the click
            // handler is still added.
            Logger.Assert(false, "SpecialBuildingCoinsReward::CreateAndShow() - ElementCoinsCount is unkown value");
        }

        CreateButtonClick2();
    }

    /// <summary>
    /// Uses the ElementCoinsCount field (Max or One) instead of CoinsData, and wires
    /// CreateButtonClick instead of CreateButtonClick2.
    /// </summary>
    public void CreateAndShow_OLD()
    {
        GetButton().enabled = false;
        if (ElementCoinsCount == SpecialElementCoinsCount.Max)
        {
            CreateCoins();
        }
        else if(ElementCoinsCount == SpecialElementCoinsCount.One) 
        {
            CreateCoin();
        }
        else
        {
            Logger.Assert(false, "SpecialBuildingCoinsReward::CreateAndShow() - ElementCoinsCount is unkown value");
        }

        CreateButtonClick();
    }

	
    private void CreateButtonClick()
    {
        var button = GetButton();

        // The handler disables the button first, so repeated taps during the collect animation
        // don't run it again.
        button.onClick.AddListener(() =>
        {
            GetButton().enabled = false;

            if (ElementCoinsCount == SpecialElementCoinsCount.Max)
            {
                CollectAndDestroy();
            }
            else if (ElementCoinsCount == SpecialElementCoinsCount.One)
            {
                GameObject coin = m_listCoins.First();
                CanvasGroup canvas = coin.GetComponent<CanvasGroup>();
                DOTween.To(() => canvas.alpha, x => canvas.alpha = x, 0, durationShowCoins);

                // For a single coin, no balance is changed here. An event with ForceCollect set is
                // raised for this building element, and the coin and this object are destroyed
                // after the 0.15 s fade.
                EventDispatcher.Instance.Raise(new SpecialBuildingCollectResourceEvent() { Building = this.AppliesBuildingType, Element = this.BuildingElement, ForceCollect = true });

                Sequence sequence = DOTween.Sequence().AppendInterval(durationShowCoins).AppendCallback(() =>
                {
                    Object.Destroy(coin);
                    Object.Destroy(gameObject);
                });
            }
        });
    }

    private void CreateButtonClick2()
    {
        var button = GetButton();

        button.onClick.AddListener(() =>
        {
            GetButton().enabled = false;

            if (CoinsData.TypeCoinReward == SpecialElementCoinsCount.ManyCoins)
            {
                CollectAndDestroy2();
            }
            else if (CoinsData.TypeCoinReward == SpecialElementCoinsCount.Time)
            {
                GameObject coin = m_listCoins.First();
                CanvasGroup canvas = coin.GetComponent<CanvasGroup>();
                DOTween.To(() => canvas.alpha, x => canvas.alpha = x, 0, durationShowCoins);

                // Tapping the single Time coin raises an event describing a ManyCoins reward with
                // automatic collect for the same building and element. The coin and this object
                // are removed after the 0.15 s fade.
                EventDispatcher.Instance.Raise(new SpecialBuildingCollectResource2Event() { CollectDef = new CollectResourceDef() { TapToCoinTimeAndAutomaticCollect = true, Building = CoinsData.Building, Element = CoinsData.Element, TypeCoinReward = SpecialElementCoinsCount.ManyCoins} });

                Sequence sequence = DOTween.Sequence().AppendInterval(durationShowCoins).AppendCallback(() =>
                {
                    Object.Destroy(coin);
                    Object.Destroy(gameObject);
                });
            }
        });
    }

    /// <summary>
    /// Sends every coin to the object tagged CoinUI. Each coin gets a FlyToMovingTagret, is
    /// excluded from layout, and starts 0.07 s after the previous one. The method returns at once
    /// on an empty list, which is the state after any earlier call, since the list is cleared at
    /// the end.
    /// </summary>
    public void CollectAndDestroy()
    {
        if (m_listCoins.Count == 0) return;

        GameObject newHost = GameObject.FindGameObjectWithTag("ContentForMap");
        Logger.Assert(newHost != null, "BuildingCollectResource::CreateButtonClick() -> button.onClick - newHost = null");
        // After the reverse, the last spawned coin flies first.
        m_listCoins.Reverse();

        var uiTargetTransform = GameObject.FindGameObjectWithTag("CoinUI").transform;

        foreach (GameObject go in m_listCoins)
        {
            FlyToMovingTagret cmp = go.AddComponent<FlyToMovingTagret>();

            // For example, the fourth coin (counter 3) waits 0.07 × 3 = 0.21 s.
            float tmpDelay = delay * counter;

            LayoutElement layOut = go.GetComponent<LayoutElement>();
            layOut.ignoreLayout = true;

            // Ids run from 1 up to the coin count, and LastId holds that count.
            cmp.SetId(counter + 1);
            cmp.LastId = m_listCoins.Count;
            cmp.StartTransform = go.transform;
            cmp.TargetTransform = uiTargetTransform;

            if (counter == 0)
            {
                // The balance is credited once, when the first coin reaches the counter. The
                // amount goes into the balance of the reward's own Currency.
                cmp.CallbackFirstIntersection = () =>
                {
                    // Reads the stored balance under the currency's name, defaulting to 0. For
                    // example, 120 stored plus an Amount of 30 saves 150, and the display animates
                    // from 120 to 150.
                    ObscuredInt coin = Config.UserManager.Instance.GetValue<ObscuredInt>(RewardPrice.Currency.ToString(), 0);
                    ObscuredInt newValue = (ObscuredInt)((int)coin + (int)RewardPrice.Amount);
                    Config.UserManager.Instance.SetValue(RewardPrice.Currency.ToString(), newValue);

                    EventDispatcher.Instance.Raise(new UpdateTextResourceWidthAnimationEvent() { type = RewardPrice.Currency, newValue = newValue, oldValue = coin, startDelay = 0.0f});
                    
                    // Records this building element's reward as None in config, so it counts as
                    // collected.
                    SpecialBuildingController.SaveToConfigRewardCoins(AppliesBuildingType, BuildingElement, SpecialElementCoinsCount.None);
                };
            }

            // The last coin to arrive puts StartTransform back under m_parent and destroys this
            // object. The reparent is skipped when m_parent is null, as in the CreateCoins2 path,
            // which never sets it.
            if (counter + 1 == m_listCoins.Count)
            {
                cmp.CallbackLastIntersection = () =>
                    {
                        GameObject parentForCoins = m_parent;
                        if (parentForCoins != null)
                        {
                            Transform original = StartTransform;
                            original.SetParent(parentForCoins.transform);
                        }

                        Object.Destroy(gameObject);
                    };
            }

            // On each arrival the target image flashes, and the coin shrinks to zero in 0.05 s
            // before WinSceneCoin.FastDestroy removes it.
            cmp.CallbackIntersection = () =>
                {
                    EventDispatcher.Instance.Raise(new BulbImageEvent() { ObjectForBulbAnimation = uiTargetTransform });

                    var seqq = DOTween.Sequence().Append(go.transform.DOScale(Vector3.zero, 0.05f).SetEase(Ease.OutBack)).OnComplete(() =>
                        {
                            go.GetComponent<WinSceneCoin>().FastDestroy();
                        });

                    }; 

            // The looping bob tween keeps setting the coin's local position, so it is killed
            // before the coin is moved under ContentForMap and given a 0.5 s flight.
            Sequence sequence = DOTween.Sequence().AppendInterval(tmpDelay).AppendCallback(() =>
                {
                    object id;

                    m_dictionaryCoinObjects.TryGetValue(go, out id);

                    DOTween.Kill(id);

                    go.transform.SetParent(newHost.transform);

                    cmp.TotalTime = 0.5f;
                }
            );
            counter++;
        }

        // The callbacks captured each coin directly, so clearing the list does not cancel the
        // flights already scheduled.
        m_listCoins.Clear(); 
    }




    public void CollectAndDestroy2()
    {
    }
	
	// PRIVATE METHODS
	
    private Button GetButton()
    {
        return this.gameObject.GetComponent<Button>();
    }

    /// <summary>
    /// Maps the reward amount to a coin count as 2 + (Amount − 50) / 56, using integer division;
    /// 450 / 8 truncates to 56.
    /// </summary>
    private int CalculateCountCoins()
    {
        int result = 0;
        float priceAmount = 0;

        priceAmount = (float)RewardPrice.Amount;

        // Исходные данные
        int intervalLength = 8;
        int deltaMax = 450;
        int deltaMin = 50;
        // Сумма
        float d = (int)priceAmount - deltaMin;
        // Начальное кол-во
        int n0 = 2;

        // For example, Amount 50 through 105 gives 2, Amount 106 gives 3, and Amount 500 gives 2 +
        // 450 / 56 = 10.
        result = n0 + (int)d / (deltaMax / intervalLength);

        return result;
    }
}
