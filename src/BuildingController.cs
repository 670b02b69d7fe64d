/*
 * Drives one map building through its numbered build states. It saves the current state under the
 * building's guid and rebuilds the child sprites and prefabs from that state's element list in the
 * BuildingDesc. Batch start and end events bracket a screenshot pass: start loads the saved state
 * in forced mode, and end deletes the sprites, turns the prefabs back on and schedules the build
 * panel and a pending-reward check. A level-up can come from the panel button, a tutorial event or
 * an automatic upgrade; it charges the current state's cost, advances and saves the state, raises
 * reward and analytics events on the last state, and refreshes the panel. Resource events keep the
 * panel's counters in step with the player's stored currency while the building is unfinished.
 */
using System;
using System.Collections.Generic;
using Config;

using System.Linq;
using System.Text;

using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using UnityEngine;

using UnityEngine.Events;
using Logger = Sellevo.Core.Logger;

/// <summary>
/// Implements IResourceEndPosition so flying resources can target the panel image returned by
/// GetResourceEndGameObject.
/// </summary>
public class BuildingController :MonoBehaviour,IResourceEndPosition
{
	
	public BuildingDesc Desc
	{
		get { return m_desc; }
		set { m_desc = value; }
	}

	public  Transform PanelContainer
	{
		get { return m_panelContainer;}
		
	}

	public Transform CoinsContainer
	{
		get { return m_coinsContainer; }
		set { m_coinsContainer = value; }
	}

	public Transform SpriteContainer { get; private set; }

	public Transform PrefabsContainer { get; private set; }

	public Transform MarkersContainer { get; private set; }

	public BuildingPanel BuildingPanel {
		get { return m_buildingElementPanel; }
	}

	public int Level {
		get { return m_level; }
	}

	/// <summary>
	/// A constant that also forms part of the storage key and is passed to the panel.
	/// </summary>
	public SpecialBuildingType BuildingType { get { return SpecialBuildingType.Building; } }

	[SerializeField]
	private BuildingDesc m_desc;

	[SerializeField] private bool m_isAutoFocus = true;
	[SerializeField]
	[HideInInspector]
	private int m_cashLevel;

	[SerializeField]
	private Transform m_panelContainer;

	[SerializeField]
	private Transform m_coinsContainer;

	private MapSpawnFireworks m_spawnFireworks;

	/// <summary>
	/// Stays null until CreateBuildingElementPanel runs after a batch ends with the intro
	/// completed; every handler that touches the panel returns early while it is null.
	/// </summary>
	private BuildingPanel m_buildingElementPanel;

	private AnimationStarter m_animStarterImages;
	private AnimationStarter m_animStarterPrefabs;

	private int m_level;
	/// <summary>
	/// True only in the Awake that first detects the unlock; later sessions find the stored flag
	/// already set and leave this false, so the panel sees the unlock once.
	/// </summary>
	private bool m_isUnlock;

	private void Awake()
	{
		SpriteContainer     = transform.FindChild("Images");
		PrefabsContainer    = transform.FindChild("Prefabs");
		MarkersContainer    = transform.FindChild("Markers");
		m_spawnFireworks    = GetComponent<MapSpawnFireworks>();
		m_animStarterImages = SpriteContainer.GetComponent<AnimationStarter>();
		m_animStarterPrefabs = SpriteContainer.GetComponent<AnimationStarter>();

		SubscribeBatchEvents();
		// Falls back to the serialized Desc.State when nothing has been saved for this building
		// yet.
		int state = UserManager.Instance.GetValue(GetKeyBuildingSetting(), Desc.State);
		// Buildings already at their last state never subscribe to resource or tutorial events, so
		// those paths cannot level them up again.
		if (state < m_desc.LastStateNumber())
		{
			SubscribeResourcesEvents();
		}

		// Unlock is checked only for unbuilt buildings that name an unlock level: the last
		// unlocked level must be at or after it, and the completed stage for that level must reach
		// UnlockStage.
		if (state == 0 && !string.IsNullOrEmpty(Desc.UnlockLevel))
		{
			var idLastUnlockLevel    = LevelsController.Instance.GetLastUnlockedLevelId();
			var lastUnlockStage = LevelsController.Instance.GetLastCompletedStageForLevel(Desc.UnlockLevel);
			var needUpdate = LevelUtils.CompareLevelsPositions(idLastUnlockLevel, Desc.UnlockLevel, LevelComparsionResult.AfterOrSame) && (lastUnlockStage >= Desc.UnlockStage);
			var isUnlock   = UserManager.Instance.GetValue(GetKeyIsUnlock(), false);
			if (needUpdate && !isUnlock)
			{
				m_isUnlock= true;
				UserManager.Instance.SetValue(GetKeyIsUnlock(), true);
			}
		}

		// Calls TryRandomeSpeed on each AnimationStarter found under Prefabs at startup.
		AnimationStarter[] starters = PrefabsContainer.GetComponentsInChildren<AnimationStarter>();
		foreach (AnimationStarter animationStarter in starters)
			animationStarter.TryRandomeSpeed();
	}

	private void OnBatchStart(BatchStartEvent e)
	{
		PrepareBuildingToScreenshot();
	}

	private void OnBatchEnd(BatchEndEvent e)
	{
		// The sprites made for the screenshot are destroyed, then the prefabs the forced load left
		// inactive are switched on with their particle systems stopped.
		CleatAfterScreenshot();
		// Invoke finds methods by their name string, so both strings must stay identical to the
		// method names, first character included; the delays run panel creation before the reward
		// check.
		Invoke("CreateBuildingElementPanel", 0.01f);
		Invoke("СheckDisplayCoinsReward", 0.1f);
		foreach (var trans in PrefabsContainer)
		{
			((Transform)trans).gameObject.SetActive(true);
			ParticleSystem particle = ((Transform)trans).GetComponent<ParticleSystem>();
			if (particle != null)
				particle.Stop();
		}
	}

	private void OnDestroy()
	{
		// Both listener sets are removed, even when Awake skipped the resource subscription.
		UnSubscribeBatchEvents();
		UnSubscribeResourcesEvents();
	}

	private void SubscribeBatchEvents()
	{   
		// Listeners are registered only in play mode, so InitEditor can run Awake in the editor
		// without touching the dispatcher.
		if (!Application.isPlaying)
			return;
		EventDispatcher.Instance.AddListener<BatchStartEvent>(OnBatchStart, ListnerPriority.Normal);
		EventDispatcher.Instance.AddListener<BatchEndEvent>(OnBatchEnd, ListnerPriority.Normal);
	}

	private void SubscribeResourcesEvents()
	{ 
		if (!Application.isPlaying)
			return;
		EventDispatcher.Instance.AddListener<UpdateResourceAnimationEvent>(OnUpdateResourceAnimationEvent, ListnerPriority.Normal);
		EventDispatcher.Instance.AddListener<UpdateResourceValueEvent>(OnUpdateResourceValueEvent, ListnerPriority.Normal);
		EventDispatcher.Instance.AddListener<TutorialMapBuildingClickBuildEvent>(OnTutorialMapBuildingClickBuildEvent, ListnerPriority.Normal);
	}

	private void UnSubscribeBatchEvents()
	{
		if(!Application.isPlaying)
			return;
		EventDispatcher.Instance.RemoveListener<BatchStartEvent>(OnBatchStart, ListnerPriority.Normal);
		EventDispatcher.Instance.RemoveListener<BatchEndEvent>(OnBatchEnd, ListnerPriority.Normal);
	}

	private void UnSubscribeResourcesEvents()
	{
		if(!Application.isPlaying)
			return;
		EventDispatcher.Instance.RemoveListener<UpdateResourceAnimationEvent>(OnUpdateResourceAnimationEvent, ListnerPriority.Normal);
		EventDispatcher.Instance.RemoveListener<UpdateResourceValueEvent>(OnUpdateResourceValueEvent, ListnerPriority.Normal);
		EventDispatcher.Instance.RemoveListener<TutorialMapBuildingClickBuildEvent>(OnTutorialMapBuildingClickBuildEvent, ListnerPriority.Normal);
	}
	

	/// <summary>
	/// Loads the saved state with force set, which puts sprites on layer 15, stops particles and
	/// leaves new prefabs inactive; it may then schedule an automatic upgrade.
	/// </summary>
	public void PrepareBuildingToScreenshot()
	{
		UpdateStateBuildingElements();
	}

	public void CleatAfterScreenshot()
	{
		// Only SpriteRenderer objects under Images are destroyed; prefabs stay loaded, so
		// m_loadedPrefabs still matches the scene.
		SpriteRenderer[] sprites = SpriteContainer.GetComponentsInChildren<SpriteRenderer>();
		foreach (var sprite in sprites)
			Destroy(sprite.gameObject);
	}

	/// <summary>
	/// Calls to this exist only in editor builds; outside play mode it runs Awake to fill the
	/// container references.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void InitEditor()
	{
		if (!Application.isPlaying)
		{
			Awake();
		}
	}

	private void UpdateStateBuildingElements()
	{
		int state = UserManager.Instance.GetValue(GetKeyBuildingSetting(), Desc.State);
		LoadLevel(state,true);
		CheckAutoUpdate();
	}

	private void OnUpdateResourceValueEvent(UpdateResourceValueEvent e)
	{
		if(m_buildingElementPanel==null)
			return;
		BuildingState curState= Desc.GetBuildingLevel();
	
		// Refreshes the panel only when the changed currency is the one the current state costs.
		if (curState.CurrencyType == e.Currency)
			UpdateBuildingElementPanel();
	}

	public void OnClickLevelUp(bool autoUpdate)
	{
	
		// The cost is read before LevelUp so the charge uses the state being left. Example: at
		// state 1 costing 50 of a currency, LevelUp moves to state 2, 50 is subtracted and, since
		// State is now 2, the build sound plays.
		BuildingState curState = Desc.GetBuildingLevel();
		
		EventDispatcher.Instance.Raise(new SpecialBuildingUIEnableEvent(){isEnable = false});

		FlyResourcesToBuilding();
		LevelUp();
		CurrencyHelper.SubstractResource(curState.CurrencyType, curState.CurrencyAmount, "building");
		if (Desc.State == 2)
		{
			GameSoundManager.PlayBuildHouseEffect();
		}
		if (Desc.IsLastState())
		{
			// Analytics reports a rebuild only for buildings with more than two states.
			if (Desc.LastStateNumber() > 2)
			{
				AnalyticsController.Instance.Event(
					AnalyticsDetails1.Progression,
					AnalyticsDetails2.Building,
					AnalyticsDetails3.Rebuild,
					Desc.Guid,
					AnalyticsSets.Basic | AnalyticsSets.Player | AnalyticsSets.Economy,
					1L, 0L);
			}

			// Re-read after LevelUp so rewards come from the new final state: coins when
			// CoinValueLevelUp is positive, otherwise the state's bonus currency and amount.
			curState = Desc.GetBuildingLevel();
			if (curState != null && m_spawnFireworks != null)
			{

				if (curState.CoinValueLevelUp > 0)
					EventDispatcher.Instance.Raise(new BuildingCollectResourceEvent() { Desc = Desc, Type = CurrencyType.Coin, Count = curState.CoinValueLevelUp });
				else
					EventDispatcher.Instance.Raise(new BuildingCollectResourceEvent() { Desc = Desc, Type = curState.BonusType, Count = curState.BonusAmount });

				// The 0.5 s interval comes before the spawn; the StartCallback assigned here only
				// runs an empty zero-length sequence.
				DOTween.Sequence().AppendInterval(0.5f).AppendCallback(() => //Запускаем фейерверк
				{
					m_spawnFireworks.StartCallback = () =>
					{
					       DOTween.Sequence().AppendInterval(0.0f).AppendCallback(() =>
					       {
					       });
					};
					m_spawnFireworks.SpawnFireworks();
				});

			}
		}

		UpdateBuildingElementPanel();
		UpdateParentBuildingElementPanel();

		// Calling this again after each upgrade chains through consecutive auto-upgrade states,
		// each one waiting its own UpgradeDelay.
		CheckAutoUpdate();
	}

	//Если город прокачался до этой постройки, то ее сразу надо обновить. Одни раз
	private void CheckAutoUpdate()
	{
		// Uses the same unlock test as Awake; the current state must also be flagged
		// IsAutoUpgradeState, and State + 1 must pass IsLevelExist.
		BuildingState curState= Desc.GetBuildingLevel();
		var idLastLevel    = LevelsController.Instance.GetLastUnlockedLevelId();
		var lastStage = LevelsController.Instance.GetLastCompletedStageForLevel(Desc.UnlockLevel);
		var needUpdate = LevelUtils.CompareLevelsPositions(idLastLevel,Desc.UnlockLevel, LevelComparsionResult.AfterOrSame) && lastStage >= Desc.UnlockStage;
		if (needUpdate && curState.IsAutoUpgradeState && IsLevelExist(Desc.State + 1)) 
		{
			CoroutineExecuter.Execute(() => OnClickLevelUp(true), curState.UpgradeDelay);  //Апгрейд после внутренней анимации по неизвестной причине
		}
	}

	public void FlyResourcesToBuilding()
	{
		if (m_buildingElementPanel==null)
			return;
		// The list always holds one entry, the current state's cost, so First cannot throw;
		// nothing flies for an Unknown currency or before the panel exists.
		var item = GetListResourceCollected().First();
		if (item.Currency != CurrencyType.Unknown)
		{
			var building = this;
			// The flight starts at the object tagged StoneUI and ends at this building's
			// transform.
			GameObject screen = GameObject.FindGameObjectWithTag("StoneUI");
			EventDispatcher.Instance.Raise(new StartFlyResourceUiToObjectEvent()
			{
				Start = screen.transform,
				End = building.transform,
				Prices = new List<Price>() { item },
				OnComplete = delegate { }
			});
		}
	}

	private void OnUpdateResourceAnimationEvent(UpdateResourceAnimationEvent ev)
	{
		if(m_buildingElementPanel==null)
			return;
		BuildingState curState= Desc.GetBuildingLevel();
		Price item = ev.ListItems.FirstOrDefault(e => e.Currency == curState.CurrencyType);
		// After FirstOrDefault, comparing the currency tells whether an entry for the current
		// state's currency was found.
		if (item.Currency == curState.CurrencyType)
		{
			Logger.Log("ValueRewardResource "+ item.Amount);
			// The matched amount is truncated to int for the panel.
			m_buildingElementPanel.ValueRewardResource = (int)item.Amount;
			m_buildingElementPanel.StateBuildingType = curState.StateType;
			m_buildingElementPanel.UpdatePanel();
		}
	}

	private void OnTutorialMapBuildingClickBuildEvent(TutorialMapBuildingClickBuildEvent ev)
	{
		// Tutorial clicks are matched by guid, so only the building named in the event levels up.
		if (ev.Guiid == Desc.Guid)
		{
			OnClickLevelUp(true);
		}
	}

	private void CreateBuildingElementPanel()
	{
		// IsIntroActive returns the stored Map/IsIntroCompleted flag, so no panel is built before
		// the intro is completed or when there is no panel anchor.
		if (!IsIntroActive() || m_panelContainer == null)
			return;

		var curState= Desc.GetBuildingLevel();
		m_buildingElementPanel = BuildingPanel.Create(true);
		m_buildingElementPanel.ResourceType = curState.CurrencyType;
		m_buildingElementPanel.ButtonBuild.onClick.AddListener(delegate
		{
			GameSoundManager.PlayPoupsEffect();
			OnClickLevelUp(false);
		});
		m_buildingElementPanel.BuildingType =BuildingType;
		
		// The first fill forces the panel's animation.
		UpdateBuildingElementPanel(true);
		UpdateParentBuildingElementPanel();
	}

	private void UpdateParentBuildingElementPanel()
	{
		if (m_buildingElementPanel == null)
			return;

		// Parents the panel under the map's shared container without keeping its world position,
		// then copies the anchor's world position so it sits over the building.
		m_buildingElementPanel.gameObject.transform.SetParent(MapController.Instance.BuildingsPanelContainer,false);
		m_buildingElementPanel.transform.position = m_panelContainer.transform.position;		
	}

	private void UpdateBuildingElementPanel(bool isForceAnimation = false)
	{
		if (m_buildingElementPanel == null)
			return;
		var curState = Desc.GetBuildingLevel();
		m_buildingElementPanel.CurrentBuildingLevel = Desc.State;
		m_buildingElementPanel.MaxBuildingLevel = Desc.LastStateNumber();
		// The player's balance is stored under the currency type's name as key and defaults to 0.
		ObscuredInt value = UserManager.Instance.GetValue(""+curState.CurrencyType, (ObscuredInt) 0);
		m_buildingElementPanel.CurrentValueResource = value;
		m_buildingElementPanel.MaxValueResource = curState.CurrencyAmount;
		m_buildingElementPanel.StateBuildingType = curState.StateType;
		m_buildingElementPanel.UnlockLevel = Desc.UnlockLevel;
		// Auto-upgrade states set IsForceHide on the panel.
		m_buildingElementPanel.IsForceHide = curState.IsAutoUpgradeState;
		m_buildingElementPanel.ResourceType =curState.CurrencyType;
		m_buildingElementPanel.IsUnlock = m_isUnlock;
		m_buildingElementPanel.PrefabContainer = PrefabsContainer;
		m_buildingElementPanel.UpdatePanel(isForceAnimation);
	}

	private static bool IsIntroActive()
	{
		return UserManager.Instance.GetValue("Map/IsIntroCompleted", false);
	}
	public void LevelUp()
	{
		// The state is saved after LoadLevel; LoadLevel sets State even when the new level does
		// not exist.
		LoadLevel(Desc.State + 1);
		UserManager.Instance.SetValue(GetKeyBuildingSetting(), Desc.State);
	}

	public void LoadLevel(int level,bool force=false)
	{
		// Desc.State must be set first, because LoadAllElements indexes LevelsElements by
		// Desc.State rather than by its level argument.
		Desc.State = level;
		if (IsLevelExist(level))
		{
			LoadAllElements(level, force);
		}
	}

	private void ClearObjects(Transform container, bool force = false)
	{
		// Children are collected before anything is done to them, because ClearMarkObject
		// reparents or destroys them and would change the child list mid-loop.
		var markObjects = new List<GameObject>();
		foreach (Transform child in container)
		{
			markObjects.Add(child.gameObject);
		}
		ClearMarkObject(markObjects, force);
	}
	/// <summary>
	/// Holds the path hashes of prefab instances now under Prefabs; a listed hash blocks a new
	/// instance, so prefabs shared by consecutive states stay in place.
	/// </summary>
	List<int> m_loadedPrefabs = new List<int>();
	private void ClearPrefabs(Transform container, List<int> newPrefabsHashes, bool force = false)
	{
		var markObjects = new List<GameObject>();
		foreach (Transform child in container)
		{
			int hashId;
			// Instance names have the form hash#name; for example, "12345#Tree(Clone)" parses to
			// 12345 and is kept if the new state lists the same path. Children whose names do not
			// parse are always removed.
			if(Int32.TryParse(child.name.Split('#').First(), out hashId))
			{
				if(newPrefabsHashes.Contains(hashId))
					continue;
				m_loadedPrefabs.Remove(hashId);
			}
			
			markObjects.Add(child.gameObject);
		}
		ClearMarkObject(markObjects, force);
	}

	private void ClearMarkObject(List<GameObject> marks, bool force)
	{
		foreach (GameObject mark in marks)
		{
			var obj = mark;
			// Outside play mode or when forced, objects are destroyed at once. Otherwise each one
			// moves under Markers, out of the container being cleared, and plays its hide
			// animation first if its AnimationStarter allows it.
			if (!Application.isPlaying || force)
			{
				DestroyImmediate(obj.gameObject);
			}
			else
			{
				obj.transform.SetParent(MarkersContainer, false);
				var an = obj.GetComponent<AnimationStarter>();
				if (an != null && an.CanHide())
				{
					an.HideWithAnimation(() => DestroyImmediate(obj.gameObject));
				}
				else
				{
					DestroyImmediate(obj.gameObject);
				}

			}
		}
	}

	public bool IsLevelExist(int level)
	{   
		// Valid levels run from 1 to Count - 1; with 4 entries, levels 1 to 3 exist, so state 0
		// never loads elements and the last index is the final state.
		return (level>0 && level <  Desc.LevelsElements.Count);
	}

	public void LoadAllElements(int level, bool force=false)
	{
		if(level >= Desc.LevelsElements.Count)
			return;

		if (SpriteContainer != null)
			ClearObjects(SpriteContainer,force);
		
		// The new state's path hashes are gathered before clearing so ClearPrefabs can keep the
		// matching instances.
		List<int> newHashId = new List<int>();
		foreach (var element in Desc.LevelsElements[Desc.State].Elements)
			newHashId.Add(element.Path.GetHashCode());
		
		if (PrefabsContainer != null)
			ClearPrefabs(PrefabsContainer,newHashId,force);

		
		foreach (var element in Desc.LevelsElements[Desc.State].Elements)
		{
			if (element.Type == ElementType.Image)
			{
				var sprite = IconManager.Instance.GetSpriteById(element.Path);
				// A missing sprite is logged, but the object is still created with no sprite.
				if (sprite == null)
					Logger.LogErrorFormat("BuildingController: sprite is null for path: {0}", element.Path);
				var obj = new GameObject("Image");
				var renderer = obj.AddComponent<SpriteRenderer>();
				renderer.sprite = sprite;
				
				renderer.transform.SetParent(SpriteContainer);
				renderer.transform.localPosition = element.LocalPosition;
				renderer.transform.localScale = element.Scale;
				renderer.color = element.Color;
				renderer.transform.eulerAngles = element.LocalRotation;
				// Forced screenshot loads put sprites on layer 15; normal loads use the UI sorting
				// layer and play the Images show animation.
				if (force)
					renderer.gameObject.layer = 15;
				else
					renderer.sortingLayerName = "UI";
				
				if (m_animStarterImages != null && !force)
				{
					m_animStarterImages.ShowWithAnimation();
				}
			}
			else if (element.Type == ElementType.Prefab)
			{
				// A prefab element without paths logs a warning and returns, so the state's
				// remaining elements are not processed.
				if (string.IsNullOrEmpty(element.AssetPath) || string.IsNullOrEmpty(element.Path))
				{
					Logger.LogWarning("Prefab for level " + level + " is not found. Resave prefab " + gameObject.name);
					return;
				}
				GameObject inst =null;
				int hashId = element.Path.GetHashCode(); 
				// Paths already loaded are skipped; inst then stays null and the existing instance
				// keeps its transform.
				if (!m_loadedPrefabs.Contains(hashId))
				{
					var prefab = ResourcesManager.Instance.Load<GameObject>(element.Path);
					inst = Instantiate(prefab);
					// ClearPrefabs parses this hash prefix to decide which instances survive the
					// next state change.
					inst.gameObject.name = new StringBuilder().Append(hashId).Append("#").Append(inst.name).ToString();
					if(m_animStarterPrefabs!=null && !force)
						m_animStarterPrefabs.ShowWithAnimation();

					var trigger = inst.GetComponent<AnimationStarter>();
					if (force)
					{
							ParticleSystem particle = inst.GetComponent<ParticleSystem>();
							if (particle != null)
								particle.Stop();
					}

					if (trigger != null && !force)
					{
						// In normal play an animated prefab stays hidden until its show animation
						// completes; then it is activated and the panel is refreshed.
						inst.gameObject.SetActive(false);
						trigger.ShowWithAnimation(() =>
													{
														inst.gameObject.SetActive(true);
														
														if (m_buildingElementPanel != null)
														{
															m_buildingElementPanel.UpdatePanel();
														}
													});
						
					}

					if (trigger != null)
						trigger.TryRandomeSpeed();

					// Forced loads leave new prefabs inactive until OnBatchEnd activates them.
					if (force)
					{
						inst.gameObject.SetActive(false);
					}
					m_loadedPrefabs.Add(hashId);
				}

				if (inst!=null)
				{
					inst.transform.SetParent(PrefabsContainer);
					inst.transform.localPosition = element.LocalPosition;
					inst.transform.localScale = element.Scale;
					inst.transform.eulerAngles = element.LocalRotation;
				}
				
			}
		}

	}

	private void СheckDisplayCoinsReward()
	{
		// The pending reward is read under the current state's bonus currency; a positive value
		// raises a collect event with that amount.
		string keyValue = UMFields.MAP_BUILDING_ELEMENT_REWARD_COINS(Desc.Guid, Desc.GetBuildingLevel().BonusType);
		int rewardValue = UserManager.Instance.GetValue(keyValue, (ObscuredInt) 0);
		if (rewardValue > 0)
		{
			var desc = Desc;
			EventDispatcher.Instance.Raise(new BuildingCollectResourceEvent()
										   {
													Desc = desc,
													Type = Desc.GetBuildingLevel().BonusType,
													Count = rewardValue
										   });
		}
	}

	public List<Price> GetListResourceCollected()
	{
			// Returns a single-entry list holding the current state's cost amount and currency.
			BuildingState curState= Desc.GetBuildingLevel();
			List<Price> list = new List<Price>()
			{
					new Price()
					{
							Amount = (ObscuredInt)curState.CurrencyAmount,
							Currency = curState.CurrencyType
					}
			};
			return list;
	}

	public Transform GetResourceEndGameObject()
	{
		// Needs the panel to exist; returns null when the panel has no image.
		GameObject image = m_buildingElementPanel.GetGameObjectImage();
		return image!=null ? image.transform: null;
	}

	public bool IsCurrencyExist(CurrencyType type)
	{
		// Only the current state's cost currency counts.
		var curState= Desc.GetBuildingLevel();
		return type == curState.CurrencyType;
	}
	
	private string GetKeyBuilding()
	{
		// A guid of abc gives Map/BuildingLevel/Building_abc; the unlock flag and the saved state
		// add /IsUnlock and /Setting to this key.
		var str = new StringBuilder();
		str.Append("Map/BuildingLevel/");
		str.Append(SpecialBuildingType.Building);
		str.Append("_");
		str.Append(Desc.Guid);
		return str.ToString();
		
	}
	private string GetKeyIsUnlock()
	{
		return GetKeyBuilding() + "/IsUnlock";
	}
	
	private string GetKeyBuildingSetting()
	{
		return GetKeyBuilding() + "/Setting";
	}

	public static void SaveToConfigRewardCoins(BuildingDesc desc,int level, bool clear = false)
	{   
		
		// Writes pending rewards for the state at index level. The coin key gets CoinValueLevelUp
		// when it is positive, and the bonus key gets BonusAmount when positive and the bonus is
		// neither Coin nor Unknown; with clear set, the same keys are written as 0.
		int rewardValue = 0;
		BuildingState currentState = desc.LevelsElements[level];
		if (currentState.CoinValueLevelUp > 0)
		{
			if (!clear)
			{
				rewardValue = currentState.CoinValueLevelUp;
			}
			UserManager.Instance.SetValue(UMFields.MAP_BUILDING_ELEMENT_REWARD_COINS(desc.Guid, CurrencyType.Coin), (ObscuredInt) rewardValue);
		}

		if (currentState.BonusAmount > 0 && currentState.BonusType != CurrencyType.Coin && currentState.BonusType != CurrencyType.Unknown)
		{   
			rewardValue = 0;
			if (!clear)
			{
				rewardValue = currentState.BonusAmount;
			}
			UserManager.Instance.SetValue(UMFields.MAP_BUILDING_ELEMENT_REWARD_COINS(desc.Guid, currentState.BonusType), (ObscuredInt)rewardValue);
		}
	}
	
	[ContextMenu("FindCoinsImage")]
	public void FindCoinsImage()
	{
		// A context-menu action that points this building's BuildingCollectResource at a BulbImage
		// named Coin; if several exist, the last one found wins.
		var images = FindObjectsOfType<BulbImage>();
		foreach (var bulbImage in images)
		{
			if (bulbImage.name == "Coin")
			{
				var buildingCollectResource = GetComponent<BuildingCollectResource>();
				buildingCollectResource.TargetPosition = bulbImage.transform;
			}
		}
	}

	[ContextMenu("DeleteFirstLevel")]
	public void DeleteFirstLevel()
	{   
		// For every BuildingController whose parent is named Buildings, marks LevelsElements[0] as
		// an auto-upgrade state.
		var buildings = FindObjectsOfType<BuildingController>().ToList();
		var m = new List<BuildingController>();
		foreach (var building in buildings)
		{
			if (building.transform.parent.name == "Buildings")
			{
				m.Add(building);
			}
		}
		foreach (var buildingDesc in m)
		{
			buildingDesc.Desc.LevelsElements[0].IsAutoUpgradeState = true;
		}
	}
}

public class UniqueIdentifierAttribute : PropertyAttribute
{
}

/// <summary>
/// Raised on the last level-up and for stored pending rewards; ForceCollect is not set in this
/// file.
/// </summary>
public class BuildingCollectResourceEvent : GameEvent
{
	public Config.BuildingDesc Desc;
	public CurrencyType Type;
	public int Count;
	public bool ForceCollect;
}
