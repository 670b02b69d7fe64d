/*
 * Spawns reward icons over a building, animates them popping in and bobbing, then flies them to
 * the matching UI counter, credits the reward and destroys itself. CreateAndShow_OLD disables the
 * Button and calls CreateCoins, which spawns icons that jump to this object's child Transforms (a
 * computed number for coins, one icon for other currencies) and re-enables the Button once they
 * have landed. CreateButtonClick routes a click to CollectAndDestroy, which ForceCollect also
 * triggers automatically. m_listCoins holds the spawned icons, and m_dictionaryCoinObjects maps
 * each icon to its bobbing tween id so collection can stop it. m_parent keeps StartTransform's
 * original parent, because StartTransform is moved under the ContentForMap object while icons are
 * shown and is put back before this object is destroyed.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Views;
using CodeStage.AntiCheat.ObscuredTypes;
using Config;
using DG.Tweening;
using Sellevo.Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Logger = Sellevo.Core.Logger;

public class BuildingCoinsReward : MonoBehaviour
{
    /// <summary>
    /// Filled in by CreateCoins only after an icon lands; CollectAndDestroy looks ids up here to
    /// stop the looping bob before the icon flies.
    /// </summary>
    private Dictionary<GameObject, object> m_dictionaryCoinObjects =
        new Dictionary<GameObject, object>();

    /// <summary>
    /// Must be null on entry to CreateCoins (asserted); CollectAndDestroy clears it rather than
    /// nulling it, so the Count check there turns a second call into a no-op.
    /// </summary>
    private List<GameObject> m_listCoins;
    /// <summary>
    /// Index used by CollectAndDestroy for the launch stagger and for first/last detection;
    /// CreateCoins declares its own local of the same name instead.
    /// </summary>
    private int counter;
    private const float delay = 0.07f;
    private const float durationMove = 0.6f;
    private const float durationShowCoins = 0.15f;
    private const float durationJumpCoins = 0.5f;
    private const float powerJumpCoins = 90;
    private const float startScaleCoins = 0.2f;
    /// <summary>
    /// Gap between successive icons appearing; CreateCoins raises it to 0.2 when ForceCollect is
    /// set.
    /// </summary>
    private float delayCoins = 0.09f;
    private float delayAll = 0;

    public SpecialBuildingType AppliesBuildingType;
    public Transform ObjectTargetPosition;
    public Price RewardPrice;
    public int CoinsCount;
    public Transform StartTransform;
    public bool ForceCollect;

    private ShowResourceDef CoinsData;
    /// <summary>
    /// Original parent of StartTransform, recorded in CreateCoins; if it is null when the last icon
    /// arrives, StartTransform is not re-parented and this object is not destroyed.
    /// </summary>
    public GameObject m_parent;


    public void Update()
    {

    }

    private void CreateCoin()
    {
        Logger.Assert(m_listCoins == null, "SpecialBuildingCoinsReward::CreateCoins()");

        m_listCoins = new List<GameObject>();

        // Coins
        EmptyImage coin = EmptyImage.FastInstantiate("Bonuses/iconCoin", StartTransform.gameObject);
        m_listCoins.Add(coin.gameObject);
        CanvasGroup canvas = coin.GetComponent<CanvasGroup>();
        canvas.alpha = 0;

        coin.transform.localScale = new Vector3(startScaleCoins, startScaleCoins, startScaleCoins);
        coin.transform.DOScale(Vector3.one, durationShowCoins);
        DOTween.To(() => canvas.alpha, x => canvas.alpha = x, 1, durationShowCoins);

        object id = UniqueAnimationId.Get();
        m_dictionaryCoinObjects.Add(coin.gameObject, id);

        DOTween.Sequence()
                   .Append(coin.transform.DOLocalJump(coin.transform.localPosition, 20, 1, 1.7f, false))
                   .SetEase(Ease.InOutSine)
                   .SetLoops(9999)
                   .SetId(id);

        DOTween.Sequence()
            .AppendInterval(startScaleCoins)
            .AppendCallback(() =>
            {
                GetButton().enabled = true;
            });
    }

    private void CreateCoins(BuildingDesc desc)
    {
        Logger.Log("CreateCoins");
        // With ForceCollect, icons appear 0.2 s apart instead of 0.09 s, so 10 coins are all down
        // at 10 × 0.2 + 0.5 = 2.5 s, when collection starts on its own.
        if (ForceCollect)
        {
            delayCoins = startScaleCoins;
        }

        // Read before StartTransform is re-parented; the child transforms serve as landing spots
        // for the icons, and the first entry is this object's own Transform, which the loop skips.
        Transform[] childTransforms = base.gameObject.GetComponentsInChildren<Transform>();
        string path = string.Empty;

        string emptyImage = "System/EmptyImage";

        // Picks a prefab path for non-coin currencies; coins are spawned through WinSceneCoin
        // further down, and for a currency not listed the path stays empty.
        switch (RewardPrice.Currency)
        {
            case CurrencyType.Coin:
                path = emptyImage;
                break;
            case global::CurrencyType.PgotCrystal:
                path = "Map/Buildings/BuildingsResource/ImageCrystal";
                break;
            case global::CurrencyType.PgotSaw:
                path = "Map/Buildings/BuildingsResource/ImageThunder";
                break;
            case global::CurrencyType.PgotJohn:
                path = "Map/Buildings/BuildingsResource/ImageJohn";
                break;
            case global::CurrencyType.Life:
                path = "Map/Buildings/BuildingsResource/ImageLife";
                break;
            default:
                new ArgumentOutOfRangeException();
                break;
        }

        GameObject iconImage = ResourcesManager.Instance.Load<GameObject>(path, true);

        Logger.Assert(m_listCoins == null, "SpecialBuildingCoinsReward::CreateCoins()");

        m_listCoins = new List<GameObject>();

        int correctCounter = 0;
        // Non-coin rewards spawn a single icon; coin rewards spawn as many as CalculateCountCoins
        // returns, limited by the number of child transforms.
        int counterCoins = 1;

        if (RewardPrice.Currency == CurrencyType.Coin)
        {
            counterCoins = CalculateCountCoins();
        }

        int counter = 0;

        Logger.Assert(m_parent == null, "m_parent != null");
        // StartTransform's parent is saved so it can be restored after collection; StartTransform
        // itself, carrying this object, is moved into ContentForMap so the icons show on the map
        // layer.
        m_parent = StartTransform.gameObject.transform.parent.gameObject;

        GameObject contentForMap = GameObject.FindWithTag("ContentForMap");
        Logger.Assert(contentForMap != null, "BuildingCoinsReward::CreateCoin() - ContentForMap = null");
        StartTransform.SetParent(contentForMap.transform);
        foreach (var transformCoin in childTransforms)
        {
            // Skips the first transform, which belongs to this object itself.
            if (counter == 0)
            {
                counter = 1;
                continue;
            }

            correctCounter++;
            // counter - 1 - игнорируем первый
            Transform finalTransform = transformCoin;
            GameObject go = null;

            if (RewardPrice.Currency == CurrencyType.Coin)
            {
                go = WinSceneCoin.FastInstantiateForMap(StartTransform.gameObject);
            }
            else
            {
                go = path.Equals(emptyImage) ? EmptyImage.FastInstantiate(StartTransform.gameObject).gameObject : Instantiate(iconImage);
                go.transform.SetParent(StartTransform, false);
            }

            m_listCoins.Add(go);
            CanvasGroup canvas = go.GetComponent<CanvasGroup>();

            canvas.alpha = 0;

            // Stagger: with delayCoins 0.09 the third icon starts at 3 × 0.09 = 0.27 s, and every
            // tween of that icon waits the same delay.
            var finalDelay = (delayCoins * correctCounter);
            go.transform.localScale = new Vector3(1, 1, 1);

            if (RewardPrice.Currency == CurrencyType.Coin)
            {
                // Map coins draw through a SpriteRenderer, so its alpha is faded in separately
                // from the CanvasGroup.
                SpriteRenderer spriteRenderer = go.GetComponentInChildren<SpriteRenderer>();

                var temp = spriteRenderer.color;
                temp.a = 0;
                spriteRenderer.color = temp;
                DOTween.Sequence()
                    .AppendInterval(finalDelay)
                    .Append(spriteRenderer.DOFade(1, durationShowCoins));
            }

            DOTween.Sequence()
                .AppendInterval(finalDelay)
                .Append(go.transform.DOScale(Vector3.one, durationShowCoins));

            DOTween.Sequence()
                .AppendInterval(finalDelay)
                .Append(DOTween.To(() => canvas.alpha, x => canvas.alpha = x, 1, durationShowCoins));

            // The icon jumps to its child's local position; only after landing does it get an
            // animation id, play the reward sound and start an endless 20-unit bob tagged with
            // that id.
            DOTween.Sequence()
                .AppendInterval(finalDelay)
                .Append(go.transform.DOLocalJump(finalTransform.localPosition, powerJumpCoins, 1, durationJumpCoins, true))
                .AppendCallback(() =>
                    {
                        object id = UniqueAnimationId.Get();
                        m_dictionaryCoinObjects.Add(go, id);

                        GameSoundManager.PlayRewardEffect(RewardPrice.Currency);

                        DOTween.Sequence()
                            .Append(go.transform.DOLocalJump(go.transform.localPosition, 20, 1, 1.7f, false))
                            .SetEase(Ease.InOutSine)
                            .SetLoops(9999)
                            .SetId(id);
                    });
            
            // Stops once counterCoins icons exist; with fewer child transforms the loop ends
            // earlier on its own.
            if (counterCoins == correctCounter)
            {
                break;
            }
        }

        // Time at which the last planned icon has landed, based on counterCoins rather than the
        // number actually spawned; 10 coins at 0.09 s give 0.9 + 0.5 = 1.4 s.
        var finalDelayAll = (delayCoins * counterCoins) + durationJumpCoins;
        DOTween.Sequence()
            .AppendInterval(finalDelayAll)
            .AppendCallback(() =>
            {
                if (ForceCollect)
                {
                    CollectAndDestroy(desc);
                }
            });
            
        // Invoke finds the method by name, so renaming EnableButton breaks this call.
        Invoke("EnableButton", finalDelayAll);
    }

    private void EnableButton()
    {
        GetButton().enabled = true;
    }

    public void CreateAndShow_OLD(BuildingDesc desc)
    {
        // The Button stays disabled until the icons have landed, so collection cannot start
        // mid-animation.
        GetButton().enabled = false;
        // create and show coins
        CreateCoins(desc);

        // click
        CreateButtonClick(desc);
    }

    private void CreateButtonClick(BuildingDesc desc)
    {
        Button button = GetButton();

        button.onClick.AddListener(() =>
        {
            // Disabled at once so repeated clicks do not start more collections.
            this.GetButton().enabled = false;
            // все коины идут к барникам
            // в конце анимации они исчезают
            CollectAndDestroy(desc);
        });
    }

    private Transform GetTargetTransform(CurrencyType type)
    {
        string path = string.Empty;

        switch (type)
        {
            case CurrencyType.Coin:
                path = "CoinUI";
                break;
            case CurrencyType.PgotCrystal:
                path = "CrystalUI";
                break;
            case CurrencyType.PgotSaw:
                path = "SawUI";
                break;
            case CurrencyType.PgotJohn:
                path = "JohnUI";
                break;
            case CurrencyType.Life:
                path = "LifeUI";
                break;
            default:
                new ArgumentOutOfRangeException();
                break;
        }
        return GameObject.FindGameObjectWithTag(path).transform;
    }

    public void CollectAndDestroy(BuildingDesc desc)
    {
        // protect
        if (m_listCoins.Count == 0)
        {
            return;
        }

        GameObject newHost = GameObject.FindGameObjectWithTag("ContentForMap");
        Logger.Assert(newHost != null, "BuildingCollectResource::CreateButtonClick() -> button.onClick - newHost = null");

        // Reversed so the last icon spawned is the first to fly.
        m_listCoins.Reverse();

        CurrencyType currency = RewardPrice.Currency;

        Transform uiTargetTransform = GetTargetTransform(currency);

        foreach (var coin in m_listCoins)
        {
            FlyToMovingTagret fly = coin.AddComponent<FlyToMovingTagret>();

            // Launch stagger of 0.07 s per icon, so the fourth icon (counter 3) leaves at 0.21 s;
            // this uses the field counter, which is not reset here.
            var finalDelay = (delay * counter);

            LayoutElement layoutElemen = coin.GetComponent<LayoutElement>();
            // Takes the icon out of layout control so its movement is not overridden by a layout
            // group.
            layoutElemen.ignoreLayout = true;
            GameObject go = coin;

            fly.SetId(counter + 1);
            fly.LastId = m_listCoins.Count;
            fly.StartTransform = go.transform;
            fly.TargetTransform = uiTargetTransform;

            // Only the first flying icon carries the crediting callback, so the reward is added
            // once, when that icon first reaches the target.
            if (counter == 0)
            {
                // при первом препятствии - увеличиваем хранилище
                fly.CallbackFirstIntersection = () =>
                {
                    switch (RewardPrice.Currency)
                    {
                        case global::CurrencyType.Coin:
                            // The old balance is read before AddResource so the text event can
                            // animate from old to old + Amount, for example 120 to 220 for a
                            // 100-coin reward.
                            ObscuredInt oldValue = UserManager.Instance.GetValue(RewardPrice.Currency.ToString(), (ObscuredInt)0);
                            int newValue = (int)oldValue + (int)RewardPrice.Amount;
                            CurrencyHelper.AddResource(RewardPrice.Currency, (int)RewardPrice.Amount, "building");
                            EventDispatcher.Instance.Raise(new UpdateTextResourceWidthAnimationEvent()
                                                               {
                                                                   type = RewardPrice.Currency,
                                                                   newValue = newValue,
                                                                   oldValue = oldValue,
                                                                   startDelay = 0f
                                                               });
                            break;

                        case CurrencyType.Life:
                            LifeController.Instance.AddLife();
                            break;

                        default:
                            CurrencyHelper.AddResource(RewardPrice.Currency, (int)RewardPrice.Amount, "building");
                            break;
                    }
                    // Marks the reward as collected (true), the counterpart of the false written
                    // by BuildingCollectResource when the reward was shown.
                    BuildingController.SaveToConfigRewardCoins(desc, desc.State, true);
                };
            }

            // When the last icon arrives, StartTransform goes back to m_parent after 2 s and this
            // object is destroyed 0.5 s after that.
            if (counter + 1 == m_listCoins.Count)
            {
                fly.CallbackLastIntersection = () =>
                {
                    // если собрали все монеты, то удаляем объект коина
                    GameObject rewardObject = base.gameObject;
                    DOTween.Sequence()
                        .AppendInterval(2f)
                        .AppendCallback(() =>
                        {
                            GameObject tempParent = m_parent;
                            Transform tempTransform = StartTransform;

                            if (tempParent == null)
                            {
                                return;
                            }
                            tempTransform.SetParent(tempParent.transform);
                            Destroy(rewardObject, 0.5f);
                        });
                };
            }

            // коллбэка на каждое препятствие - проигрываем звук сбора монеток
            fly.CallbackIntersection = () =>
            {
                GameSoundManager.PlayRewardEffect(currency);
                EventDispatcher.Instance.Raise(new BulbImageEvent()
                                                {
                                                    ObjectForBulbAnimation = uiTargetTransform
                                                });

                DOTween.Sequence()
                    .Append(go.transform.DOScale(Vector3.zero, 0.05f)
                            .SetEase(Ease.OutBack))
                    .OnComplete(() =>
                    {
                        WinSceneCoin winSceneCoin = go.GetComponent<WinSceneCoin>();
                        if (winSceneCoin != null)
                        {
                            winSceneCoin.FastDestroy();
                        }
                        else
                        {
                            Destroy(go);
                        }
                    });
            };

            DOTween.Sequence()
                .AppendInterval(finalDelay)
                .AppendCallback(() =>
                    {
                        // After the stagger the bob tween is killed so it does not fight the
                        // flight, and the icon is moved to ContentForMap before FlyToMovingTagret
                        // is given its 0.5 s flight time.
                        object id;
                        m_dictionaryCoinObjects.TryGetValue(go, out id);
                        DOTween.Kill(id);

                        go.transform.SetParent(newHost.transform);  
                        fly.TotalTime = 0.5f;
                    });

            counter++;
        }

        // Cleared rather than nulled, so later calls return at the Count check.
        m_listCoins.Clear();
    }

    private Button GetButton()
    {
        return base.gameObject.GetComponent<Button>();
    }

    private int CalculateCountCoins()
    {
        // Amount 500 gives (500 − 50) / (450 / 6) = 450 / 75 = 6, so 4 + 6 = 10 icons; integer
        // division truncates toward zero, so amounts up to 124 give 4 and 125 gives 5.
        int allCoins = (int)RewardPrice.Amount;

        int max = 6;
        int maxCoin = 450;
        int inclineCoin = allCoins - 50;
        int count = 4 + (inclineCoin / (maxCoin / max));
        return count;
    }
}
