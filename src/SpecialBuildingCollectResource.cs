/*
 * Spawns reward coins for one special building when collect events name its building type. Start
 * finds the SpecialBuildingController among the children and only then subscribes, so the handlers
 * always have a controller; OnDestroy unsubscribes. Each path picks a host of spawn points from
 * the reward mode, picks a building element, takes the child point whose AppliesToElement matches,
 * and saves the reward mode via SaveToConfigRewardCoins. It then instantiates a coin prefab under
 * that point, with a castle variant for Element5. The coin component gets the first price from
 * GetListResourceCollected and m_objectTargetPosition as the place the coins fly to.
 */
using System.Collections.Generic;
using System.Linq;
using Config;
using Sellevo.Core;
using UnityEngine;

/// <summary>
/// Event payload. Element None means "use the latest completely built element" (see GetElement),
/// and TypeCoinReward selects the spawn-point host.
/// </summary>
public class CollectResourceDef
{
    public BuildingElementEnum Element = BuildingElementEnum.None;
    public SpecialBuildingType Building;
    public SpecialElementCoinsCount TypeCoinReward;
    public bool TapToCoinTimeAndAutomaticCollect;
}

/// <summary>
/// CreateData fills StartPosition; CreateCoinsAndShow then fills EndPosition and Reward before
/// passing the def to the coin component.
/// </summary>
public class ShowResourceDef : CollectResourceDef
{
    public Transform StartPosition;
    public Transform EndPosition;
    public Price Reward;
}

public class SpecialBuildingCollectResource : MonoBehaviour 
{
    [SerializeField, Tooltip("Внутри этого GameObject'a должны находится позиции обозначающие позицию создания БОЛЬШОГО количества монет за отстройку элемента здания."), Header("Position Objects")] 
    private GameObject m_hostObjectsPositionLevelUp;
    /// <summary>
    /// Children of both hosts need a SpecialBuildingElementType whose AppliesToElement matches the
    /// element being rewarded, or GetElementPosition asserts.
    /// </summary>
    [SerializeField, Tooltip("Внутри этого GameObject'a должны находится позиции обозначающие позицию создания ОДНОЙ монеты. Монета создается через определенное время.")]
    private GameObject m_hostObjectsPositionTime;
    [SerializeField, Tooltip("Объект, в которую улетит собранный ресурс")] 
    private Transform m_objectTargetPosition;

    private SpecialBuildingController m_buildingController;
    /// <summary>
    /// Gets each coin component created by CreateAndShowCoins_OLD.
    /// </summary>
    private List<SpecialBuildingCoinsReward> m_hostsForCoins;

    //---------------------------------------------------------------------------------------------------
	private void Start () 
    {
	    Logger.Assert(m_hostObjectsPositionLevelUp != null, "SpecialBuildingCollectResource::Start() - m_hostObjectsPosition == null");
        Logger.Assert(m_objectTargetPosition != null, "SpecialBuildingCollectResource::Start() - m_objectTargetPosition == null");

        m_buildingController = gameObject.GetComponentInChildren<SpecialBuildingController>();
        Logger.Assert(m_buildingController != null, "RainbowScript::Start() - m_buildingController == null");

        m_hostsForCoins = new List<SpecialBuildingCoinsReward>();

        SubscribeEvent();
    }

    //---------------------------------------------------------------------------------------------------
	private void OnDestroy () 
    {
        UnSubscribeEvent();
	}

    //---------------------------------------------------------------------------------------------------
    private void SubscribeEvent()
    {
        EventDispatcher.Instance.AddListener<SpecialBuildingCollectResourceEvent>(OnSpecialBuildingCollectResourceEvent);
        EventDispatcher.Instance.AddListener<SpecialBuildingCollectResourceOneEvent>(OnSpecialBuildingCollectResourceOneEvent);
        EventDispatcher.Instance.AddListener<SpecialBuildingCollectResource2Event>(OnSpecialBuildingCollectResource2Event);
    }

    //---------------------------------------------------------------------------------------------------
    private void UnSubscribeEvent()
    {
        EventDispatcher.Instance.RemoveListener<SpecialBuildingCollectResourceEvent>(OnSpecialBuildingCollectResourceEvent);
        EventDispatcher.Instance.RemoveListener<SpecialBuildingCollectResourceOneEvent>(OnSpecialBuildingCollectResourceOneEvent);
        EventDispatcher.Instance.RemoveListener<SpecialBuildingCollectResource2Event>(OnSpecialBuildingCollectResource2Event);
    }

    //---------------------------------------------------------------------------------------------------
    private void OnSpecialBuildingCollectResource2Event(SpecialBuildingCollectResource2Event e)
    {
        // Events for other buildings are ignored. Time rewards with automatic collect assert and
        // return without spawning anything.
        if (e.CollectDef.Building != m_buildingController.BuildingType) return;

			if(e.CollectDef.TapToCoinTimeAndAutomaticCollect && e.CollectDef.TypeCoinReward == SpecialElementCoinsCount.Time)
			{
				Logger.Assert (false, "SpecialBuildingCollectResource::OnSpecialBuildingCollectResource2Event() - Ad hoc actions not implemented");
				return;
			}
        CreateCoinsAndShow(CreateData(e.CollectDef));
    }

    //---------------------------------------------------------------------------------------------------
    private void OnSpecialBuildingCollectResourceOneEvent(SpecialBuildingCollectResourceOneEvent e)
    {
        if (e.Building == m_buildingController.BuildingType)
        {
            ShowCoinTime(e.Element);
        }
    }
    
    //---------------------------------------------------------------------------------------------------
    private void OnSpecialBuildingCollectResourceEvent(SpecialBuildingCollectResourceEvent e)
    {
        if (e.Building == m_buildingController.BuildingType)
        {
            ShowCoinsLevelUp(e.Element, e.ForceCollect);
        }
    }

    //---------------------------------------------------------------------------------------------------
    private SpecialBuildingElementType[] GetObjectsPosition(CollectResourceDef def)
    {
        SpecialBuildingElementType[] elementsPosition = null;
        // ManyCoins maps to the level-up host and Time to the time host; any other mode leaves the
        // result null and asserts.
        if (def.TypeCoinReward == SpecialElementCoinsCount.ManyCoins)
        {
            elementsPosition = m_hostObjectsPositionLevelUp.GetComponentsInChildren<SpecialBuildingElementType>();
        }
        else if (def.TypeCoinReward == SpecialElementCoinsCount.Time)
        {
            elementsPosition = m_hostObjectsPositionTime.GetComponentsInChildren<SpecialBuildingElementType>();
        }

        Logger.Assert(elementsPosition != null, "SpecialBuildingCollectResource::CollectResource() - elementsPosition = null");
        return elementsPosition;
    }

    private SpecialBuildingElementType[] GetObjectsPosition(SpecialElementCoinsCount elementCoinsCount)
    {
        SpecialBuildingElementType[] elementsPosition = null;
        // Same mapping for the other enum: Max maps to the level-up host and One to the time host.
        if (elementCoinsCount == SpecialElementCoinsCount.Max)
        {
            elementsPosition = m_hostObjectsPositionLevelUp.GetComponentsInChildren<SpecialBuildingElementType>();
        }
        else if (elementCoinsCount == SpecialElementCoinsCount.One)
        {
            elementsPosition = m_hostObjectsPositionTime.GetComponentsInChildren<SpecialBuildingElementType>();
        }

        Logger.Assert(elementsPosition != null, "SpecialBuildingCollectResource::CollectResource() - elementsPosition = null");
        return elementsPosition;
    }

    //---------------------------------------------------------------------------------------------------
    private BuildingElementEnum GetCurrentBuildingElement(bool allowMinusOne)
    {
        // if NONE (all is recieved) -- element is complete -> select last element
        var buildingElement = m_buildingController.GetCurrentBuildingElement();
        // None means every element has been received, so the max building level number is cast to
        // the element enum.
        if (buildingElement == BuildingElementEnum.None)
        {
            // now if called then all elements are recieved
            buildingElement = (BuildingElementEnum)m_buildingController.GetMaxBuildingLevel();
        }
        else if (allowMinusOne)
        {
            // current element is not complete -- select part of previous
            buildingElement -= 1;
            // With allowMinusOne an unfinished element falls back to the one before it; for
            // example a current Element3 yields Element2. Stepping back to None asserts.
            Logger.Assert(buildingElement != BuildingElementEnum.None, "SpecialBuildingCollectResource::CollectResource() - buildingElement = null");
        }
        return buildingElement;
    }

    //---------------------------------------------------------------------------------------------------
    private SpecialBuildingElementType GetElementPosition(SpecialBuildingElementType[] elements, BuildingElementEnum targetElement)
    {
        // Takes the first matching point; with no match it returns null after the assert.
        var element = elements.FirstOrDefault(e => e.AppliesToElement == targetElement);
        Logger.Assert(element != null, "SpecialBuildingCollectResource::CollectResource() - element = null");

        return element;
    }

    private BuildingElementEnum GetElement(CollectResourceDef def)
    {
        BuildingElementEnum returnValue = BuildingElementEnum.None;

        // An explicit element wins; None falls back to the controller's latest completely built
        // element. Element0 is not accepted as an explicit element.
        returnValue = (def.Element == BuildingElementEnum.None) ? m_buildingController.GetLatterCompletelyBuiltElement() : def.Element;

        Logger.Assert(def.Element != BuildingElementEnum.Element0, "SpecialBuildingCollectResource::GetElement() def.Element == BuildingElementEnum.Element0");
        Logger.Assert(returnValue != BuildingElementEnum.None, "SpecialBuildingCollectResource::GetElement() returnValue == BuildingElementEnum.None");

        return returnValue;
    }

    //---------------------------------------------------------------------------------------------------
    private ShowResourceDef CreateData(CollectResourceDef def)
    {
        Logger.Log("SpecialBuildingCollectResource::ShowCoinTime(CollectResourceDef)");

        // Получение точек
        SpecialBuildingElementType[] elementsPosition = GetObjectsPosition(def);

        // Получение элемента
        BuildingElementEnum buildingElement = GetElement(def);

        // Получение стартовой позиции для монет.
        SpecialBuildingElementType element = GetElementPosition(elementsPosition, buildingElement);
        GameObject hostForCoins = element.gameObject;

        // The reward mode is saved to config before the def is built, so it is recorded even
        // though spawning happens later in CreateCoinsAndShow.
        SpecialBuildingController.SaveToConfigRewardCoins(m_buildingController.BuildingType, buildingElement, def.TypeCoinReward);

        return new ShowResourceDef
        {
            Building = def.Building,
            Element = buildingElement,
            TypeCoinReward = def.TypeCoinReward,
            TapToCoinTimeAndAutomaticCollect = def.TapToCoinTimeAndAutomaticCollect,
            StartPosition = hostForCoins.transform
        };
    }
    
    //---------------------------------------------------------------------------------------------------
    private void ShowCoinTime(BuildingElementEnum buildingElement)
    {
        // Получение точек
        SpecialElementCoinsCount coinsCount = SpecialElementCoinsCount.One;
        // A single timed coin always uses the time host, with the element taken from the event as
        // given.
        SpecialBuildingElementType[] elementsPosition = GetObjectsPosition(coinsCount);

        // Получение элемента
        BuildingElementEnum buildingElementEnum = buildingElement;

        // Получение стартовой позиции для монет.
        SpecialBuildingElementType element = GetElementPosition(elementsPosition, buildingElementEnum);
        GameObject hostForCoins = element.gameObject;

        SpecialBuildingController.SaveToConfigRewardCoins(m_buildingController.BuildingType, buildingElementEnum, coinsCount);

        // Создание и показ одной монеты.
        CreateAndShowCoins_OLD(hostForCoins.transform, buildingElementEnum, coinsCount, false);
    }

    //---------------------------------------------------------------------------------------------------
    // highlevel
    private void ShowCoinsLevelUp(BuildingElementEnum forceShowToElement, bool forceCollect)
    {
        // Получение точек
        SpecialElementCoinsCount coinsCount = SpecialElementCoinsCount.Max;
        // For the castle at Element5 with a forced collect, points come from the time host (One)
        // instead of the level-up host. The coin count passed on below stays Max.
        SpecialElementCoinsCount appliesNumMode = forceCollect && m_buildingController.BuildingType == SpecialBuildingType.Castle
            && m_buildingController.GetCurrentBuildingElement() == BuildingElementEnum.Element5 ?
                SpecialElementCoinsCount.One : coinsCount;
        SpecialBuildingElementType[] elementsPosition = GetObjectsPosition(appliesNumMode);

        // Получение элемента - либо явный либо текущий -1
        BuildingElementEnum buildingElement = forceShowToElement != BuildingElementEnum.None ? forceShowToElement : GetCurrentBuildingElement(true);

        // Получение стартовой позиции для монет.
        SpecialBuildingElementType element = GetElementPosition(elementsPosition, buildingElement);

        GameObject hostForCoins = element.gameObject;

        // A forced collect is saved as One, and anything else as Max.
        SpecialBuildingController.SaveToConfigRewardCoins(m_buildingController.BuildingType, buildingElement,
            forceCollect ? SpecialElementCoinsCount.One : coinsCount);

        // Создание и показ указанного количества монет.
        CreateAndShowCoins_OLD(hostForCoins.transform, buildingElement, coinsCount, forceCollect);
    }


    private GameObject CreatePrefab(ShowResourceDef def)
    {
        string path;
        // The castle variant applies only to Element5 without automatic timed collect.
        if (m_buildingController.BuildingType == SpecialBuildingType.Castle && def.Element == BuildingElementEnum.Element5 && !def.TapToCoinTimeAndAutomaticCollect)
        {
            path = @"Map/Buildings/SpecialBuilding/SpecialBuildingCoinsPositionCastle";
        }
        else
        {
            path = @"Map/Buildings/SpecialBuilding/SpecialBuildingCoinsPosition";
        }

        var go = Instantiate(ResourcesManager.Instance.Load<GameObject>(path));
        // worldPositionStays false keeps the prefab's local offset relative to the spawn point
        // instead of its world placement.
        go.transform.SetParent(def.StartPosition, worldPositionStays: false);
        return go;
    }

    //---------------------------------------------------------------------------------------------------
    // Создание и показ общего количество монет MAX
    private void CreateCoinsAndShow(ShowResourceDef def)
    {
        var go = CreatePrefab(def);

        def.EndPosition = m_objectTargetPosition;
        // Only the first price is used; if the list is empty, First throws
        // InvalidOperationException.
        var firstRewardPossibleOne = m_buildingController.GetListResourceCollected(def).First();
        def.Reward = firstRewardPossibleOne; // проходит по поезду / дереву элементов домика подбирает первую монетку

        SpecialBuildingCoinsReward createCoins = go.GetComponent<SpecialBuildingCoinsReward>();
        createCoins.Initialize(def);
    }

    //---------------------------------------------------------------------------------------------------
    // Создание и показ общего количество монет, которые были собраны (либо MAX, либо ONE)
    private void CreateAndShowCoins_OLD(Transform startTransform, BuildingElementEnum element,
        SpecialElementCoinsCount elementCoinsCount, bool forceCollect)
    {
        GameObject prefabCoins;
        // Same castle rule as CreatePrefab, here keyed on forceCollect instead of automatic
        // collect.
        if (m_buildingController.BuildingType == SpecialBuildingType.Castle && element == BuildingElementEnum.Element5 && !forceCollect)
        {
            prefabCoins = ResourcesManager.Instance.Load<GameObject>(@"Map/Buildings/SpecialBuilding/SpecialBuildingCoinsPositionCastle");
        }
        else
        {
            prefabCoins = ResourcesManager.Instance.Load<GameObject>(@"Map/Buildings/SpecialBuilding/SpecialBuildingCoinsPosition");
        }
        GameObject goCoins = (GameObject)Instantiate(prefabCoins);
        goCoins.transform.SetParent(startTransform, false);

        // A forced collect queries the reward list in One mode, even when coins are shown for Max.
        Price firstRewardPossibleOne = m_buildingController.GetListResourceCollected(element, 
            forceCollect ? SpecialElementCoinsCount.One : elementCoinsCount).First();

        SpecialBuildingCoinsReward createCoins = goCoins.GetComponent<SpecialBuildingCoinsReward>();
        createCoins.AppliesBuildingType = m_buildingController.BuildingType;
        createCoins.ObjectTargetPosition = m_objectTargetPosition;
        createCoins.RewardPrice = firstRewardPossibleOne;
        createCoins.ElementCoinsCount = elementCoinsCount;
        createCoins.StartTransform = startTransform;
        createCoins.BuildingElement = element;
        createCoins.ForceCollect = forceCollect;
        // All fields are assigned before CreateAndShow_OLD is called.
        createCoins.CreateAndShow_OLD();

        m_hostsForCoins.Add(createCoins);
    }
}
