/*
 * Listens for building collect-resource events and, for an event meant for this building, spawns a
 * BuildingCoinsReward prefab under the building's coin container. Start finds the
 * BuildingController and subscribes, and OnDestroy unsubscribes. A coin event shows the level's
 * CoinValueLevelUp when it is positive; any other event shows the level's bonus, but only when its
 * amount is positive and its type is neither Coin nor Unknown. Before spawning, the reward is
 * saved as not yet collected, and the reward object later saves it as collected.
 */
using System;
using Config;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BuildingCollectResource : MonoBehaviour
{
    /// <summary>
    /// Must be set in the inspector or through TargetPosition; Start asserts it, and it is handed
    /// to each spawned reward.
    /// </summary>
    [SerializeField]
    [Tooltip("Объект, в которую улетит собранный ресурс")]
    private Transform m_objectTargetPosition;

    private BuildingController m_buildingController;
    private Transform m_coinsContainer;

    public Transform TargetPosition
    {
        get
        {
            return m_objectTargetPosition;
        }
        set
        {
            m_objectTargetPosition = value;
        }
    }

    void Awake()
    {
    }

    void Start()
    {
        Sellevo.Core.Logger.Assert(m_objectTargetPosition != null, "SpecialBuildingCollectResource::Start() - m_objectTargetPosition == null");

        // Searches this object and its children; the controller's Desc decides which events belong
        // to this building.
        m_buildingController = base.gameObject.GetComponentInChildren<BuildingController>();
        Sellevo.Core.Logger.Assert(m_buildingController != null, "RainbowScript::Start() - m_buildingController == null");

        SubscribeEvent();
    }

    void OnDestroy()
    {
        UnSubscribeEvent();
    }

    private void SubscribeEvent()
    {
        EventDispatcher.Instance.AddListener<BuildingCollectResourceEvent>(OnSpecialBuildingCollectResourceEvent, ListnerPriority.Normal);
    }

    private void UnSubscribeEvent()
    {
        EventDispatcher.Instance.RemoveListener<BuildingCollectResourceEvent>(OnSpecialBuildingCollectResourceEvent, ListnerPriority.Normal);
    }

    private void OnSpecialBuildingCollectResourceEvent(BuildingCollectResourceEvent e)
    {
        // Each listening building gets every event, so events for other buildings are dropped
        // here.
        if (e.Desc == m_buildingController.Desc)
        {
            BuildingState state = e.Desc.GetBuildingLevel();

            if (e.Type == CurrencyType.Coin)
            {
                if (state.CoinValueLevelUp > 0)
                {
                    // This amount becomes the reward's Price amount, which for coins also decides
                    // how many icons appear.
                    ShowCoinsLevelUp(e.Desc, CurrencyType.Coin, state.CoinValueLevelUp, e.ForceCollect);
                }
            }
            else if (state.BonusAmount > 0 && state.BonusType != CurrencyType.Coin && state.BonusType != CurrencyType.Unknown)
            {
                ShowCoinsLevelUp(e.Desc, state.BonusType, state.BonusAmount, e.ForceCollect);
            }
        }
    }

    private void ShowCoinsLevelUp(BuildingDesc desc, CurrencyType type, int coinsCount, bool forceCollect)
    {
        BuildingController.SaveToConfigRewardCoins(desc, desc.State, false);

        CreateAndShowCoins_OLD(m_buildingController.CoinsContainer, desc, type, coinsCount, forceCollect);

    }

    private void CreateAndShowCoins_OLD(Transform startTransform, BuildingDesc desc, CurrencyType type, int coinsCount, bool forceCollect)
    {
        GameObject prefab = ResourcesManager.Instance.Load<GameObject>("Map/Buildings/SimpleBuilding/BuildingCoinsPosition", true);

        GameObject go = Instantiate(prefab);
        // Passing false keeps the prefab's local layout, so its children keep their offsets as
        // landing spots.
        go.transform.SetParent(startTransform, false);

        BuildingCoinsReward buildingCoinsReward = go.GetComponent<BuildingCoinsReward>();

        buildingCoinsReward.AppliesBuildingType = m_buildingController.BuildingType;
        buildingCoinsReward.ObjectTargetPosition = m_objectTargetPosition;
        buildingCoinsReward.RewardPrice = new Price() { Currency = type, Amount = coinsCount };
        buildingCoinsReward.CoinsCount = coinsCount;
        buildingCoinsReward.StartTransform = startTransform;
        buildingCoinsReward.ForceCollect = forceCollect;

        buildingCoinsReward.CreateAndShow_OLD(desc);
    }
}
