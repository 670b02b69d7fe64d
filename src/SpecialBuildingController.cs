/*
 * Drives one map building whose level is kept in the user config; level i selects element prefab i
 * and, from GameData, its cost in the building currency and its coin rewards. Awake loads that
 * list and subscribes to dispatcher events. A batch start spawns elements for a screenshot; a
 * batch end destroys them, rebuilds the live element and, on short timers, creates the resource
 * panel and replays stored coin rewards. The panel button leads to OnClickLevelUp, which spends
 * the cost, raises the level, swaps old and new elements and moves the panel. Reading the level
 * through GetLevel may also write it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using Sellevo.Core;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Implements IResourceEndPosition through GetResourceEndGameObject and IsCurrencyExist, both
/// answered from the resource panel and m_currencyType.
/// </summary>
public class SpecialBuildingController : MonoBehaviour, IResourceEndPosition
{
    [Header("Settings")]
    [Tooltip("Тип Здания")]
    [SerializeField]
    SpecialBuildingType m_buildingType;

    [Tooltip("Ресурс, который игроку предстоит собирать для отстройки элементов здания")]
    [SerializeField]
    CurrencyType m_currencyType;

    [Tooltip("Массив позиций, по которым спозиционируется панель с ресурсами над зданием. Каждая позиция хранит в себе тип элемента")]
    [SerializeField]
    GameObject[] m_pointBuildingElementPanel;

    /// <summary>
    /// Parent for every instantiated element prefab; the animation container is handed to each
    /// element's Init alongside it.
    /// </summary>
    [SerializeField] Transform m_elementsContainer;

    [SerializeField] Transform m_animationElementsContainer;

    /// <summary>
    /// Level ids compared with the last unlocked level: m_unlockLevel gates the building itself
    /// through IsActivateCastle, and m_unlockPanelLevel gates creating the resource panel.
    /// </summary>
    [SerializeField] string m_unlockLevel;
    [SerializeField] string m_unlockPanelLevel;    

    /// <summary>
    /// Null until CreateBuildingElementPanel gets past its unlock check, which is why
    /// GetResourceEndGameObject and the panel update methods test it first.
    /// </summary>
    SpecialBuildingElementPanel m_buildingElementPanel;

    /// <summary>
    /// The element on show and, after a level-up, the one it replaced. OldBuildingElement stays set
    /// so both can animate, and rebuild fireworks look at it before the current one.
    /// </summary>
    SpecialBuildingElement CurrentBuildingElement;
    SpecialBuildingElement OldBuildingElement;

    /// <summary>
    /// Instances made only for a screenshot; CleatAfterScreenshot destroys them and empties the
    /// list.
    /// </summary>
    List<GameObject> m_clearedObjects = new List<GameObject>();

    /// <summary>
    /// Per-level descriptions from GameData: index i holds the cost and coin values for level i, so
    /// Count - 1 is the top level.
    /// </summary>
    List<BuildingElementDesc> m_buildingElements;

    /// <summary>
    /// Adds the level-0 prefab as a ruin for a screenshot, tracked with the other screenshot
    /// objects so it is removed with them.
    /// </summary>
    public void CreateClearedRuins()
    {
       SpecialBuildingElement go = ElementInstance(0);
       m_clearedObjects.Add(go.gameObject);
    }

    /// <summary>
    /// Builds a view for a screenshot. With the building active and level 3, elements 0, 1 and 2
    /// are instantiated; when not active, only the level-0 ruin; at level 0, nothing. The Show
    /// event then hands this object to listeners.
    /// </summary>
    public void PrepareBuildingToScreenshot()
    {
        int level = GetLevel(m_buildingType);

		if (level > 0) {
			if (IsActivateCastle()) {
                for (int i = 0; i <= level - 1; i++) {
					var go = ElementInstance(i);
					m_clearedObjects.Add(go.gameObject);
				}
			} else {
                CreateClearedRuins();
			}
		}

        EventDispatcher.Instance.Raise(new SpecialBuildingMakingScreenshot() { Building = BuildingType, ScreenshotState = SpecialScreenshot.Show, BuildingObject = this.gameObject });
        return;
    }

    public void CleatAfterScreenshot()
    {
        // Destroys every screenshot instance and empties the list so the next batch starts from
        // none; the Hide event follows.
        while (m_clearedObjects.Count > 0)
        {
            Destroy(m_clearedObjects[0]);
            m_clearedObjects.RemoveAt(0);
        }

        EventDispatcher.Instance.Raise(new SpecialBuildingMakingScreenshot() { Building = BuildingType, ScreenshotState = SpecialScreenshot.Hide, BuildingObject = this.gameObject });
        return;
    }

    public SpecialBuildingType BuildingType { get { return m_buildingType; } private set { } }
    public CurrencyType CurrencyType { get { return m_currencyType; } private set{} }
    
    /// <summary>
    /// The element list is loaded before subscribing because the batch handlers and all level math
    /// read m_buildingElements.
    /// </summary>
    void Awake()
    {
        Sellevo.Core.Logger.Assert(m_pointBuildingElementPanel.Length > 0, "Errorka : SpecialBuildingController::Start() - m_pointBuildingElementPanel.Length = 0");

        m_buildingElements = GameData.Instanse.GetSpecialBuildingDataByType(m_buildingType);
       
        SubscribeEvent();
    }

    void OnBatchStart(BatchStartEvent e)
    {
        PrepareBuildingToScreenshot();
    }

    /// <summary>
    /// Screenshot objects go first, then the live element is rebuilt for the current level. The
    /// panel and the coin replay run after 0.01 s and 0.1 s; Invoke finds them by name string, so
    /// these strings must match the method declarations character for character when anything is
    /// renamed.
    /// </summary>
    void OnBatchEnd(BatchEndEvent e)
    {
        CleatAfterScreenshot();

        UpdateStateBuildingElements();

        Invoke("CreateBuildingElementPanel", 0.01f);
        Invoke("СheckDisplayCoinsReward", 0.1f);
    }
	
	void OnDestroy()
    {
        UnSubscribeEvent();
	}

    void SubscribeEvent()
    {
        EventDispatcher.Instance.AddListener<BatchStartEvent>(OnBatchStart);
        EventDispatcher.Instance.AddListener<BatchEndEvent>(OnBatchEnd);
        EventDispatcher.Instance.AddListener<StartFireworksAndRebuildEvent>(OnSartSpawnFireworksRebuildEvent);
        EventDispatcher.Instance.AddListener<UpdateResourceAnimationEvent>(OnUpdateResourceAnimationEvent);
        EventDispatcher.Instance.AddListener<SpecialBuildingMakeScreenshotEvent>(OnSpecialBuildingMakeScreenshotEvent);
        EventDispatcher.Instance.AddListener<CreateFirstRoseBober>(OnCreateFirstRoseBober);
        EventDispatcher.Instance.AddListener<SpecialBuildingCreateClearedRuins>(OnSpecialBuildingCreateClearedRuins);


    }

    /// <summary>
    /// Removes every listener added in SubscribeEvent, so a destroyed building stops receiving
    /// dispatcher events; the two lists must be kept in step.
    /// </summary>
    void UnSubscribeEvent()
    {
        EventDispatcher.Instance.RemoveListener<BatchStartEvent>(OnBatchStart);
        EventDispatcher.Instance.RemoveListener<BatchEndEvent>(OnBatchEnd);
        EventDispatcher.Instance.RemoveListener<StartFireworksAndRebuildEvent>(OnSartSpawnFireworksRebuildEvent);
        EventDispatcher.Instance.RemoveListener<UpdateResourceAnimationEvent>(OnUpdateResourceAnimationEvent);
        EventDispatcher.Instance.RemoveListener<SpecialBuildingMakeScreenshotEvent>(OnSpecialBuildingMakeScreenshotEvent);
        EventDispatcher.Instance.RemoveListener<CreateFirstRoseBober>(OnCreateFirstRoseBober);
        EventDispatcher.Instance.RemoveListener<SpecialBuildingCreateClearedRuins>(OnSpecialBuildingCreateClearedRuins);


    }

    /// <summary>
    /// Only the building named in the event adds a ruin.
    /// </summary>
    private void OnSpecialBuildingCreateClearedRuins(SpecialBuildingCreateClearedRuins e)
    {
        if (e.Building == this.BuildingType)
        {
            CreateClearedRuins();
        }

    }    

    /// <summary>
    /// Not filtered by building here; CreateBoberTutorial itself restricts the tip to the castle.
    /// </summary>
    void OnCreateFirstRoseBober(CreateFirstRoseBober e)
    {
        CreateBoberTutorial();
    }

    void OnSpecialBuildingMakeScreenshotEvent(SpecialBuildingMakeScreenshotEvent e)
    {
    }

    /// <summary>
    /// Refreshes the panel for a reward in this building's currency: the bar gets the current
    /// balance and the reward amount, animated after ev.DelayStart. Comparing Currency again is how
    /// a found entry is told apart from the default that FirstOrDefault returns when nothing
    /// matches.
    /// </summary>
    void OnUpdateResourceAnimationEvent(UpdateResourceAnimationEvent ev)
    {
        Price price = ev.ListItems.Where(e => e.Currency == m_currencyType).FirstOrDefault();
        if (price.Currency == m_currencyType)
        {
            m_buildingElementPanel.CurrentValueResource = (int)Config.UserManager.Instance.GetValue<ObscuredInt>(m_currencyType.ToString(), 0);
            m_buildingElementPanel.ValueRewardResource = (int)price.Amount;
            m_buildingElementPanel.UpdatePanel(true, ev.DelayStart);
        }
    }

    /// <summary>
    /// Shows a one-time tip for the castle once its resource bar is full. When the tip finishes
    /// hiding, the flag is stored so the check above fails from then on; then, in 0.5 s steps,
    /// input is disabled and the map scrolls to the current element, zooms to it, and input is
    /// enabled again.
    /// </summary>
    public void CreateBoberTutorial()
    {
        if (!IsActivateCastle())
        {
            return;
        }
        
        bool wasShowTutorial = Config.UserManager.Instance.GetValue<bool>("TutorialBoberLevelOneResourceEnough", false);

        if (!wasShowTutorial && m_buildingType == SpecialBuildingType.Castle &&
            m_buildingElementPanel.CurrentValueResource >= m_buildingElementPanel.MaxValueResource)
        {
            DOTween.Sequence()
                .AppendCallback(() =>
                {
                    DialogBaseHelper.AddCallbackOnEvent<TextBober>
                        (TextBober.CreateAndShow(Localizator.Instance.Get("castle.bober.1")),
                        DialogState.EndHideAnimation,
                        delegate
                    {
                        // Captured once, so scroll and zoom both target the element that was
                        // current when the tip closed.
                        var element = GetCurrentBuildingObjectElement();
                            Config.UserManager.Instance.SetValue("TutorialBoberLevelOneResourceEnough", true);

                            DOTween.Sequence()
                            .AppendInterval(0.5f)
                                .AppendCallback(() =>
                                {
                                    InputController.Instance.InputEnabled = false;

                                    EventDispatcher.Instance.Raise(new ScrollMapToTransformEvent
                                    {
                                        Transform = element.transform,
                                        Animated = true,
                                    });
                                })
                            .AppendInterval(0.5f)
                            .AppendCallback(() =>
                            {
                                EventDispatcher.Instance.Raise(new MapZoomToTransformEvent()
                                {
                                    Transform = element.transform,
                                });
                            })
                            .AppendInterval(0.5f)
                            .AppendCallback(() =>
                            {
                                InputController.Instance.InputEnabled = true;
                            });
                    });
                });
        }
    }



	/// <summary>
	/// Plays fireworks for a rebuild of this building. The replaced element is preferred while it
	/// exists, and fireworks play only when its type matches e.BuildingItem; without a fireworks
	/// component the close callback is called at once instead, so it runs either way.
	/// </summary>
	void OnSartSpawnFireworksRebuildEvent(StartFireworksAndRebuildEvent e)
    {
        if (e.BuildingType == this.m_buildingType)
        {
            SpecialBuildingElement itemScript = OldBuildingElement == null ? CurrentBuildingElement : OldBuildingElement;

			if (itemScript.BuildingElementType == e.BuildingItem)
			{
				SpecialBuildingElement elementScript = itemScript.GetComponent<SpecialBuildingElement>();

				MapSpawnFireworks spawnFireworks = elementScript.SpawnFireworks;

				if (spawnFireworks)
				{
					spawnFireworks.CloseCallback = e.CloseCallback;
					spawnFireworks.SpawnFireworks();
				}
				else
				{
					e.CloseCallback();
				}
			}
        }
    }

    #region IResourceEndPosition

    /// <summary>
    /// Returns the panel image transform, or null when the panel or its image is missing.
    /// </summary>
    public Transform GetResourceEndGameObject()
    {
        if (m_buildingElementPanel == null)
            return null;

        GameObject go = m_buildingElementPanel.GetGameObjectImage();
        if (go == null)
            return null;

        return go.transform;
    }

    /// <summary>
    /// True only for this building's own currency.
    /// </summary>
    public bool IsCurrencyExist(CurrencyType type)
    {
        return type == CurrencyType;
    }

    #endregion

    /// <summary>
    /// Creates the resource panel once the last unlocked level reaches m_unlockPanelLevel. Its
    /// button is hidden while the building is not active; otherwise a click goes to OnClickLevelUp.
    /// The panel is then filled with values and placed at its anchor.
    /// </summary>
    void CreateBuildingElementPanel()
    {
        bool createPanel = LevelUtils.CompareLevelsPositions(LevelsController.Instance.GetLastUnlockedLevelId(), m_unlockPanelLevel, LevelComparsionResult.AfterOrSame);

        if (!createPanel)
        {
            return;
        }

        m_buildingElementPanel = SpecialBuildingElementPanel.Create();

        Sellevo.Core.Logger.Assert((m_pointBuildingElementPanel != null), "Errorka : m_pointBuildingElementPanel = null");

        m_buildingElementPanel.ResourceType = m_currencyType;

        // Особый случай для замка их скрывают 
        Button btn = m_buildingElementPanel.gameObject.GetComponentInChildren<Button>();

        Sellevo.Core.Logger.Assert(btn != null, "Errorka : btn = null");

        if (!IsActivateCastle())
        {
            btn.gameObject.SetActive(false);
        }
        else
        {
            btn.onClick.AddListener(OnClickLevelUp);
        }

        m_buildingElementPanel.BuildingType = BuildingType;

        UpdateBuildingElementPanel();
        UpdateParentBuildingElementPanel();
    }

    /// <summary>
    /// Fills the panel from stored values: current and top level, the balance of the building
    /// currency, and as its target the cost of the element at the current level, which is -1 past
    /// the last element.
    /// </summary>
    void UpdateBuildingElementPanel()
    {
        Sellevo.Core.Logger.Assert((m_buildingElementPanel != null), "SpecialBuildingController::UpdateBuildingElementPanel() - BuildingElementPanel = null");
        if (m_buildingElementPanel != null)
        {
            m_buildingElementPanel.CurrentBuildingLevel = GetLevel(m_buildingType);
            m_buildingElementPanel.MaxBuildingLevel = GetMaxBuildingLevel();

            m_buildingElementPanel.CurrentValueResource = (int)Config.UserManager.Instance.GetValue<ObscuredInt>(m_currencyType.ToString(), 0);
            m_buildingElementPanel.MaxValueResource = GetResourceCurrentBuildingElement();
            m_buildingElementPanel.BuildingType = m_buildingType;

            // это костыль, в результате которого убирают награду в сэмках со строительства зданий
            string pendingReward = Config.UserManager.Instance.GetValue<string>("PendingReward", string.Empty);
            bool pendingRewardIsEmpty = string.IsNullOrEmpty(pendingReward);

            // A pending reward is stored as a level id and a region index joined by '@'; the part
            // of that level's reward paid in this currency is taken off the shown balance. A
            // string without '@' makes data[1] out of range, and int.Parse throws on a non-number.
            if (!pendingRewardIsEmpty)
            {
                var data = pendingReward.Split('@');
                var level = data[0];
                var region = int.Parse(data[1]);

                var rewards = LevelsController.Instance.GetRewardForLevel(level, region);
                var item = rewards.FirstOrDefault(t => t.Currency == m_buildingElementPanel.ResourceType);

                if (item.Currency == m_buildingElementPanel.ResourceType)
                {
                    m_buildingElementPanel.CurrentValueResource -= (int)item.Amount;
                }
            }
            
            m_buildingElementPanel.UpdatePanel(false);
        }
    }

    /// <summary>
    /// Moves the panel to the anchor for the current element; past the top element nothing moves.
    /// An anchor whose AppliesToElement equals the current element wins at once; otherwise the last
    /// anchor marked None is used.
    /// </summary>
    void UpdateParentBuildingElementPanel()
    {
        if (m_buildingElementPanel == null)
            return;

        BuildingElementEnum componentBuildingElement = GetCurrentBuildingElement();

        if (componentBuildingElement > (BuildingElementEnum)GetMaxBuildingLevel())
            return;

        GameObject parentToBuildingPanel = null;
        bool moveBuilding = false;
        foreach (var obj in m_pointBuildingElementPanel)
        {
            var typeElement = obj.GetComponent<SpecialBuildingElementType>();

            var findComponentBuildingElement = typeElement.AppliesToElement;

            if (findComponentBuildingElement == componentBuildingElement)
            {
                parentToBuildingPanel = obj;
                if (m_buildingElementPanel.transform.parent != null && m_buildingElementPanel.transform.parent != parentToBuildingPanel)
                {
                    moveBuilding = true;
                }
                break;
            }
            else if (findComponentBuildingElement == BuildingElementEnum.None)
            {
                parentToBuildingPanel = obj;
            }
        }

        Sellevo.Core.Logger.Assert((parentToBuildingPanel != null), "Errorka :  SpecialBuildingController::UpdateParentBuildingElementPanel() - not found BuildingElementEnum.None");

        float FlyTime = 0.2f;

        // A relocation fades the panel out over 0.2 s, waits 4 s, reparents and repositions it,
        // then fades it back in; otherwise placement happens at once.
        if (moveBuilding)
        {
            var canvasGroup = m_buildingElementPanel.GetComponent<CanvasGroup>();
            DOTween.To(() => canvasGroup.alpha, x => canvasGroup.alpha = x, 0, FlyTime);

            DOTween.Sequence()
               .AppendInterval(4f)
               .AppendCallback(() =>
               {
                   // SetParent with false keeps local values; the world position is then
                   // overwritten with the anchor's, with z set to -150.
                   m_buildingElementPanel.gameObject.transform.SetParent(MapController.Instance.BuildingsPanelContainer, false);
                   m_buildingElementPanel.transform.position = parentToBuildingPanel.transform.position;

                   var Pos = m_buildingElementPanel.transform.position;
                   Vector3 toPos = new Vector3(Pos.x, Pos.y, -150);

                   m_buildingElementPanel.transform.position = toPos;

                   DOTween.To(() => canvasGroup.alpha, x => canvasGroup.alpha = x, 1f, FlyTime);

               });
        }
        else
        {
            m_buildingElementPanel.gameObject.transform.SetParent(MapController.Instance.BuildingsPanelContainer, false);
            m_buildingElementPanel.transform.position = parentToBuildingPanel.transform.position;

            var Pos = m_buildingElementPanel.transform.position;
            Vector3 toPos = new Vector3(Pos.x, Pos.y, -150);

            m_buildingElementPanel.transform.position = toPos;
        }

    }

    public GameObject GetCurrentBuildingObjectElement()
    {
        GameObject returnValue =  CurrentBuildingElement.gameObject;

        Sellevo.Core.Logger.Assert(returnValue != null, "SpecialBuildingController::GetCurrentBuildingObjectElement() - returnValue = null");
        return returnValue;
    }

    /// <summary>
    /// Coin price for an element's reward: Max gives the full CoinValue, One gives CoinValueReward.
    /// Any other value asserts and returns null; an element type missing from the list also
    /// asserts.
    /// </summary>
    public List<Price> GetListResourceCollected(BuildingElementEnum type, SpecialElementCoinsCount elementCoinsCount)
    {
        BuildingElementDesc element = m_buildingElements.FirstOrDefault(e => e.BuildingElementType == type);

        Sellevo.Core.Logger.Assert(element != null, "SpecialBuildingController::GetListResourceCollected() - element = null");

        List<Price> resourceCount = null;
        
        if (elementCoinsCount == SpecialElementCoinsCount.Max)
        {
            resourceCount = new List<Price>()
            {
                new Price()
                {
                    Amount = element.CoinValue,
                    Currency = CurrencyType.Coin
                }
            };
        }
		else if (elementCoinsCount == SpecialElementCoinsCount.One)
		{
			resourceCount = new List<Price>()
			{
				new Price()
				{
					Amount = element.CoinValueReward,
					Currency = CurrencyType.Coin
				}
			};
		}
        else
        {
            Sellevo.Core.Logger.Assert(false, "SpecialBuildingController::GetListResourceCollected() - elementCoinsCount is unkown value");
        }

        return resourceCount;

    }

    /// <summary>
    /// Same mapping driven by a ShowResourceDef. ManyCoins without automatic collection gives
    /// CoinValue; Time, or ManyCoins with automatic collection, gives CoinValueReward, because
    /// &amp;&amp; binds tighter than || in that condition. Other values assert and yield null.
    /// </summary>
    public List<Price> GetListResourceCollected(ShowResourceDef def) 		
    {
		BuildingElementDesc element = m_buildingElements.FirstOrDefault(e => e.BuildingElementType == def.Element);

		Sellevo.Core.Logger.Assert(element != null, "SpecialBuildingController::GetListResourceCollected() - element = null");

		List<Price> resourceCount = null;

		if (def.TypeCoinReward == SpecialElementCoinsCount.ManyCoins && !def.TapToCoinTimeAndAutomaticCollect)
		{
			resourceCount = new List<Price>()
			{
				new Price()
				{
					Amount = element.CoinValue,
					Currency = CurrencyType.Coin
				}
			};
		}
		else if (def.TypeCoinReward == SpecialElementCoinsCount.Time || def.TypeCoinReward == SpecialElementCoinsCount.ManyCoins && def.TapToCoinTimeAndAutomaticCollect)
        {
            resourceCount = new List<Price>()
			{
				new Price()
				{
					Amount = element.CoinValueReward,
					Currency = CurrencyType.Coin
				}
			};
		}
        else
        {
            Sellevo.Core.Logger.Assert(false, "SpecialBuildingController::GetListResourceCollected() - elementCoinsCount is unkown value");
        }

        return resourceCount;
    }

    /// <summary>
    /// Returns the last fully built element. At level 3 it is 2 cast to the enum; when the stored
    /// level is above the top index it is the top index; when level - 1 equals Element0 it logs an
    /// error and returns None, which also trips the assert.
    /// </summary>
    public BuildingElementEnum GetLatterCompletelyBuiltElement()
    {
        BuildingElementEnum ferchLatterElement = BuildingElementEnum.None;
        BuildingElementEnum latterElement = GetCurrentBuildingElement() -1;

        if (latterElement == BuildingElementEnum.Element0)
        {
            Sellevo.Core.Logger.LogError("SpecialBuildingController::GetLatterCompletelyBuiltElement() - latterElement == BuildingElementEnum.Element0");
        }
        else if (GetLevel(this.BuildingType) > GetMaxBuildingLevel())
        {
            ferchLatterElement = (BuildingElementEnum)GetMaxBuildingLevel();
        }
        else
        {
            ferchLatterElement = latterElement;
        }

        Sellevo.Core.Logger.Assert(ferchLatterElement != BuildingElementEnum.None, "SpecialBuildingController::GetLatterCompletelyBuiltElement() - latterElement == BuildingElementEnum.None");
        return ferchLatterElement;

    }

    /// <summary>
    /// Casts the level straight to the enum, so enum values must line up with element indices for
    /// the comparisons elsewhere to hold.
    /// </summary>
    public BuildingElementEnum GetCurrentBuildingElement()
    {
        return (BuildingElementEnum)GetLevel(m_buildingType);
    }

    void UpdateStateBuildingElements()
    {
        BuildingElementsStartAnimation(GetLevel(m_buildingType));
    }

    /// <summary>
    /// Active only when the map intro is completed and the last unlocked level is at or after
    /// m_unlockLevel; element spawning, the panel button and the tutorial depend on it.
    /// </summary>
    bool IsActivateCastle()
    {
        bool createPanel = LevelUtils.CompareLevelsPositions(LevelsController.Instance.GetLastUnlockedLevelId(), m_unlockLevel, LevelComparsionResult.AfterOrSame);
        return Config.UserManager.Instance.GetValue<bool>("Map/IsIntroCompleted", false) && createPanel;
    }

    /// <summary>
    /// With no element yet, one is spawned for the current level unless the level equals the
    /// element count, meaning all are built. On a level-up below that count, the shown element
    /// becomes OldBuildingElement and a new one is spawned. Both then animate, the last argument
    /// being true only when the level equals the count, and the old one is skipped at that point.
    /// </summary>
    void BuildingElementsStartAnimation(int currentBuildingLevel, bool isLevelUp = false)
    {
        if (CurrentBuildingElement == null)
        {
            if (currentBuildingLevel == m_buildingElements.Count)
            {
                return;
            }

			if (IsActivateCastle()) 
			{
				var newElem = ElementInstance(currentBuildingLevel);
				CurrentBuildingElement = newElem;
				CurrentBuildingElement.BuildingElementStartAnimation(m_buildingType, currentBuildingLevel, isLevelUp);
			}
        }

        if (isLevelUp)
        { // сохраняю компонент старой постройки
            if (currentBuildingLevel < m_buildingElements.Count)
            {
                OldBuildingElement = CurrentBuildingElement;
                var newElem = ElementInstance(currentBuildingLevel);
                CurrentBuildingElement = newElem;
            }
        }
        
        if (IsActivateCastle())
        {
            CurrentBuildingElement.BuildingElementStartAnimation(m_buildingType, currentBuildingLevel, isLevelUp, (currentBuildingLevel == m_buildingElements.Count));
            
            if (OldBuildingElement != null && currentBuildingLevel < m_buildingElements.Count)
            {
                OldBuildingElement.BuildingElementStartAnimation(m_buildingType, currentBuildingLevel, isLevelUp, (currentBuildingLevel == m_buildingElements.Count));
            }
        }

    }

    /// <summary>
    /// Loads the prefab named after the level, on a path that does not include the building type,
    /// instantiates it under m_elementsContainer keeping local values, and initialises it with both
    /// containers.
    /// </summary>
    SpecialBuildingElement ElementInstance(int currentBuildingLevel, bool isAnimated = false)
    {
        string path = "Map/Buildings/CastleHostElements/CastleElement_" + currentBuildingLevel;
        GameObject tmpGO = ResourcesManager.Instance.Load<GameObject>(path, false);

        SpecialBuildingElement tmpElement = Instantiate(tmpGO).GetComponent<SpecialBuildingElement>();
        tmpElement.transform.SetParent(m_elementsContainer, false);
        tmpElement.Init(m_elementsContainer, m_animationElementsContainer);

        return tmpElement;
    }

    /// <summary>
    /// Config key for a building's level, shared by reads, level-ups and the developer reset.
    /// </summary>
    public static string GetKeyBuildingConfig(SpecialBuildingType buildingType)
    {
		string key = "Map/SpecialBuildingLevel/" + buildingType;
        return key;
    }

    /// <summary>
    /// Reads the stored level. When it reads 0, this writes 1 if the building is active and 0
    /// otherwise, then reads again with default 1, so any call can change saved data.
    /// </summary>
    public int GetLevel(SpecialBuildingType buildingType)
    {
        var key = GetKeyBuildingConfig(buildingType);

        // Заглушка! Для замка 

        int level1 = Config.UserManager.Instance.GetValue<int>(key, 0);

        if (level1 == 0)
        {
            int value = IsActivateCastle() ? 1 : 0;

            Config.UserManager.Instance.SetValue(key, value);
        }

        return Config.UserManager.Instance.GetValue<int>(key, 1);
    }

    /// <summary>
    /// Top index of m_buildingElements: 5 elements give 4, an empty list gives -1.
    /// </summary>
    public int GetMaxBuildingLevel()
    {
        return m_buildingElements.Count - 1;
    }

    /// <summary>
    /// Returns the CostValue of the element whose index equals the level. With 5 elements, level 2
    /// gives the third cost and level 5 gives -1.
    /// </summary>
    public int GetResourceCurrentBuildingElement()
    {
        int enumCurrentBuildingElement = GetLevel(m_buildingType);
        int number = -1;

        foreach (var b in m_buildingElements)
        {
            int index = m_buildingElements.IndexOf(b);
            if (index == enumCurrentBuildingElement)
            {
                number = b.CostValue;
            }
        }

        return number;
    }

    /// <summary>
    /// Adds 1 to the stored level; analytics then receives the new level minus 1, the level just
    /// finished.
    /// </summary>
    void LevelUpBuilding()
    {
        string key = GetKeyBuildingConfig(m_buildingType);
        Config.UserManager.Instance.ShiftValue(key, 1);

        AnalyticsEvents.SendRebuildSpecialBuilding(this.BuildingType, GetLevel(this.BuildingType) - 1);
        
        Sellevo.Core.Logger.Log("GetLevel(m_buildingType) " + GetLevel(m_buildingType));
        Sellevo.Core.Logger.Log("GetMaxBuildingLevel " + GetMaxBuildingLevel());        
    }

    /// <summary>
    /// Handles the panel button. Short of resource, a localized tip for this building type appears;
    /// with enough, the UI is disabled and the map scrolls to the element being built. Any other
    /// state does nothing.
    /// </summary>
    public void OnClickLevelUp()
    {
        BuildingPanelState state = m_buildingElementPanel.PossibleBuildingNextElement();

        if (state == BuildingPanelState.LacksResource)
        {
            TextBober.CreateAndShow(Localizator.Instance.Get("specialBuilding.bober.enough.resource." + m_buildingType));
        }
		else if (state == BuildingPanelState.EnoughResource)
		{
			EventDispatcher.Instance.Raise(new SpecialBuildingUIEnableEvent { isEnable = false });

			EventDispatcher.Instance.Raise(new ScrollMapToTransformEvent
			{
				Transform = GetCurrentBuildingObjectElement().transform,
				Animated = true,
			});

			// The cost is taken before LevelUpBuilding because GetResourceCurrentBuildingElement
			// reads the level; in the other order the next element's cost would be charged.
			CurrencyHelper.SubstractResource(m_currencyType, GetResourceCurrentBuildingElement(), "special_building");

			var maxLevel = GetMaxBuildingLevel();
			var prevLevel = GetLevel(m_buildingType);

			LevelUpBuilding();

			BuildingElementsStartAnimation(GetLevel(m_buildingType), true);

			// prevLevel was read before the level-up, so equality with the top index means the
			// final element was just built: after 0.5 s its fireworks start, and their start
			// callback raises RainbowStartEvent.
			if (prevLevel == maxLevel)
			{
				SpecialBuildingElement itemScript = CurrentBuildingElement;

				if (itemScript != null && itemScript.SpawnFireworks != null)
				{
					GameSoundManager.PlayBuildObjectEffect();

					DOTween.Sequence().AppendInterval(0.5f)
						.AppendCallback(delegate
						{
							itemScript.SpawnFireworks.StartCallback = delegate
							{
								EventDispatcher.Instance.Raise(new RainbowStartEvent());

								DOTween.Sequence().AppendInterval(1.5f)
								.AppendCallback(() =>
								{
								});
							};

							itemScript.SpawnFireworks.SpawnFireworks();
						});
				}
			}

			EventDispatcher.Instance.Raise(new LevelUpSpecialBuildingEvent { BuildingController = this, BuildingTypeLevelUp = BuildingType });

            UpdateBuildingElementPanel();
            UpdateParentBuildingElementPanel();
        }
    }

    // При запуске панели разработчика на данной сцене - Сброс игры на исходное
    public void OnResetClick()
    {
        // Сброс уровня отстраиваемого здания
        Config.UserManager.Instance.SetValue(GetKeyBuildingConfig(m_buildingType), 1);

        // Сброс счетчика наград для отстраиваемых элементов
        foreach (var element in m_buildingElements)
        {
            // Each element's reward key is set to 0; СheckDisplayCoinsReward reads the same keys
            // after the map reloads.
            BuildingElementEnum bElement = element.BuildingElementType;
            Config.UserManager.Instance.SetValue(UMFields.MAP_SPECIAL_BUILDING_ELEMENT_REWARD_COINS(this.BuildingType, bElement), 0);
        }
        
        GameSoundManager.PlayButtonClickEffect();
        ScenesManager.Instance.LoadScene(Scenes.Map);
    }

    /// <summary>
    /// Raises a collect request for this building with no specific element, many coins and no
    /// automatic collection.
    /// </summary>
    public void CreateCoins()
    {
        EventDispatcher.Instance.Raise(new SpecialBuildingCollectResource2Event { CollectDef = new CollectResourceDef { Building = BuildingType, Element = BuildingElementEnum.None, TapToCoinTimeAndAutomaticCollect = false, TypeCoinReward = SpecialElementCoinsCount.ManyCoins} });
    }

    /// <summary>
    /// Adds 40 to the building currency and refreshes the panel when it exists.
    /// </summary>
    public void AddResource()
    {
        Config.UserManager.Instance.ShiftValue(m_currencyType.ToString(), (ObscuredInt)40);
        UpdateBuildingElementPanel();
    }

	/// <summary>
	/// Stores a reward state per building and element as an int; СheckDisplayCoinsReward reads it
	/// back after each batch.
	/// </summary>
	public static void SaveToConfigRewardCoins(SpecialBuildingType buildingType, BuildingElementEnum buildingElement, SpecialElementCoinsCount coinsCountType)
    {
        Config.UserManager.Instance.SetValue(UMFields.MAP_SPECIAL_BUILDING_ELEMENT_REWARD_COINS(buildingType, buildingElement), (int)coinsCountType);
    }    

    /// <summary>
    /// Replays stored reward states: One raises the single-coin collect event, Max the full collect
    /// event, and None or any other value raises nothing.
    /// </summary>
    void СheckDisplayCoinsReward()
    {
        foreach (var element in m_buildingElements)
        {
            BuildingElementEnum bElement = element.BuildingElementType;
            string key = UMFields.MAP_SPECIAL_BUILDING_ELEMENT_REWARD_COINS(this.BuildingType, bElement);

            SpecialElementCoinsCount coinsCountType = (SpecialElementCoinsCount)Config.UserManager.Instance.GetValue<int>(key, (int)SpecialElementCoinsCount.None);
            
            if (coinsCountType == SpecialElementCoinsCount.None)
            {
                continue;
            }

            if (coinsCountType == SpecialElementCoinsCount.One)
            {
                EventDispatcher.Instance.Raise(new SpecialBuildingCollectResourceOneEvent { Building = this.BuildingType, Element = bElement });
            }
            else if (coinsCountType == SpecialElementCoinsCount.Max)
            {
                EventDispatcher.Instance.Raise(new SpecialBuildingCollectResourceEvent { Building = this.BuildingType, Element = bElement });
            }
        }
    }
}
