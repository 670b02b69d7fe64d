/*
 * Drives the army object's visuals from its FSM state. ArmyLogic calls UpdateGraphics, which runs
 * UpdateSoldiers, then UpdateTorches, then sets the cannoner host from the same state. Soldier
 * groups appear one after another, and animated states play DOTween-timed spawn triggers. Some of
 * the delayed callbacks force the next FSM state or highlight levels through the logic component
 * fetched in Start. Batch start and end events are subscribed in Awake and removed in OnDestroy.
 * Once level 17 is unlocked, those events freeze and relayer every soldier and then destroy them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;

public class ArmyGraphics : ObjectGraphics {
	[SerializeField]
	private GameObject m_cannonerHost;
	[SerializeField]
	private List<ArmySoldiersGroup> m_soldiersGroups;
	[SerializeField]
	private GameObject m_torches;
	[SerializeField]
	private float m_delayAfterLastSoldier;
	[SerializeField]
	private float m_delayAfterTorches;
	[SerializeField]
	private float m_delayBeforeHlResources;
	[SerializeField]
	private float m_delayForSoldierSpawn;
	/// <summary>
	/// Fetched in Start and read inside delayed DOTween callbacks, so it must be set before any
	/// animated update fires.
	/// </summary>
	private ArmyLogic m_logic;
	/// <summary>
	/// Set only when OnBatchStart actually prepared the soldiers, so OnBatchEnd destroys them only
	/// after that pass.
	/// </summary>
	private bool m_batchHappend;

	protected override void Start()
	{
		base.Start();
		this.m_logic = base.GetComponent<ArmyLogic>();
	}

	/// <summary>
	/// Gives each soldier in the group an animator speed drawn from the 0.9 to 1.1 range, so their
	/// loops drift apart instead of playing in lockstep.
	/// </summary>
	private void UnsyncSoldiers(int groupIndex)
	{
		foreach (GameObject current in this.m_soldiersGroups[groupIndex].Soldiers)
		{
			current.gameObject.GetComponent<Animator>().speed = RandomUtils.FloatRange(0.9f, 1.1f);
		}
	}

	private void ShowSoldier(int groupIndex, bool animated)
	{
		// Indices past the list are ignored, so a prefab with fewer groups just shows fewer
		// soldiers.
		if (groupIndex >= this.m_soldiersGroups.Count)
		{
			return;
		}
		// The static path, used on load or for groups shown earlier, sends every soldier straight
		// to Idle.
		if (!animated)
		{
			foreach (GameObject current in this.m_soldiersGroups[groupIndex].Soldiers)
			{
				current.GetComponent<Animator>().SetTrigger("Idle");
			}
		}
		else
		{
			Sequence sequence = DOTween.Sequence();
			GameSoundManager.PlayFlowersEffect();
			for (int i = 0; i < this.m_soldiersGroups[groupIndex].Soldiers.Count; i++)
			{
				// Copied out of the list so each callback captures its own soldier.
				GameObject soldier = this.m_soldiersGroups[groupIndex].Soldiers[i];
				// Intervals add up in the sequence, so soldier i spawns after delay × (1 + 2 + … +
				// i). With a delay of 0.2 and three soldiers, the triggers fire at 0, 0.2 and 0.6
				// s.
				sequence.AppendInterval(i * this.m_delayForSoldierSpawn);
				sequence.AppendCallback(delegate
				{
					soldier.GetComponent<Animator>().SetTrigger("Spawn");
				});
			}
		}
	}

	private void UpdateTorches(FsmState state, bool animated)
	{
		int stateValue = state.ToEnumInt();
		// Torches are handled only from state ordinal 11 upward; lower states leave the torches
		// animator untouched.
		if (stateValue >= 11)
		{
			// Only an animated entry into Rebuilding plays the spawn; a loaded or later state just
			// shows the torches idle.
			bool spawnTorches = state == FsmStateArmy.Rebuilding && animated;
			this.m_torches.GetComponent<Animator>().SetTrigger((!spawnTorches) ? "Idle" : "Spawn");
			if (spawnTorches)
			{
				// Pans the camera to the torches over 0.3 s and forces Rebuilded after
				// m_delayAfterTorches, so the spawn is on screen before the state moves on.
				MapController.Instance.TouchCameraControl.ScrollToPositionInWorld(this.m_torches.transform.position, true, 0.3f, new Ease?(Ease.InOutCubic), TouchCameraControl.ZoomState.Def);
				Sequence time = DOTween.Sequence();
				time.AppendInterval(this.m_delayAfterTorches);
				time.AppendCallback(delegate
				{
					EventDispatcher.Instance.Raise(new ForceFsmTransitionEvent
					{
						State = new FsmState(FsmStateArmy.Rebuilded)
					});
				});
			}
		}
	}

	private void UpdateSoldiers(FsmState state, bool animated)
	{
		int stateValue = state.ToEnumInt();
		// Ordinals up to 6 have no soldiers, and returning here also skips the level highlight at
		// the end.
		if (stateValue <= 6)
		{
			return;
		}
		// Soldier states reveal groups cumulatively: earlier groups are shown idle and unsynced,
		// and only the newest group may animate. That newest group is unsynced only on the static
		// path.
		if (state == FsmStateArmy.Soldier1)
		{
			this.ShowSoldier(0, animated);
			if (!animated)
			{
				this.UnsyncSoldiers(0);
			}
		}
		else if (state == FsmStateArmy.Soldier2)
		{
			this.ShowSoldier(0, false);
			this.ShowSoldier(1, animated);
			this.UnsyncSoldiers(0);
			if (!animated)
			{
				this.UnsyncSoldiers(1);
			}
		}
		else if (state == FsmStateArmy.Soldier3)
		{
			this.ShowSoldier(0, false);
			this.ShowSoldier(1, false);
			this.ShowSoldier(2, animated);
			this.UnsyncSoldiers(0);
			this.UnsyncSoldiers(1);
			if (!animated)
			{
				this.UnsyncSoldiers(2);
			}
			if (animated)
			{
				// After the last group spawns, waits m_delayAfterLastSoldier and then forces
				// HasResourses.
				Sequence sequence = DOTween.Sequence();
				sequence.AppendInterval(this.m_delayAfterLastSoldier);
				sequence.AppendCallback(delegate
				{
					EventDispatcher.Instance.Raise(new ForceFsmTransitionEvent
					{
						State = new FsmState(FsmStateArmy.HasResourses)
					});
				});
			}
		}
		else
		{
			// Any other state above 6, including the torch states, shows all three groups idle and
			// unsynced.
			this.ShowSoldier(0, false);
			this.ShowSoldier(1, false);
			this.ShowSoldier(2, false);
			this.UnsyncSoldiers(0);
			this.UnsyncSoldiers(1);
			this.UnsyncSoldiers(2);
		}
		// Every animated state past 6 also highlights the current levels after
		// m_delayBeforeHlResources, so in Soldier3 this timer runs alongside the HasResourses one.
		if (animated)
		{
			Sequence sequence2 = DOTween.Sequence();
			sequence2.AppendInterval(this.m_delayBeforeHlResources);
			sequence2.AppendCallback(delegate
			{
				this.m_logic.HighlightLevelsForCurrentStateIfExists(true, false);
			});
		}
	}

	public void UpdateGraphics(FsmState newState, bool animated)
	{
		this.UpdateSoldiers(newState, animated);
		this.UpdateTorches(newState, animated);
		if (newState == FsmStateArmy.SpawnCannoner)
		{
			if (animated)
			{
				// Alpha starts at 0, so the host is invisible when activated, before SpawnInForest
				// plays. After a fixed 1.02 s the logic raises CannonerBubble.
				this.m_cannonerHost.GetComponent<CanvasGroup>().alpha = 0f;
				this.m_cannonerHost.SetActive(true);
				this.m_cannonerHost.GetComponent<Animator>().SetTrigger("SpawnInForest");
				Sequence time = DOTween.Sequence();
				time.AppendInterval(1.02f);
				time.AppendCallback(delegate
				{
					this.m_logic.ShowCannonerBubble();
				});
			}
			else
			{
				this.m_cannonerHost.SetActive(true);
				this.m_cannonerHost.GetComponent<Animator>().SetTrigger("ShowInForest");
			}
		}
		else if (newState == FsmStateArmy.WantResources && !animated)
		{
			// On load in WantResources the cannoner stays in the forest until level 15-1 is
			// unlocked. ArmyLogic unlocks that level when it changes state from WantResources.
			if (!LevelsController.Instance.IsLevelUnlocked("15-1"))
			{
				this.m_cannonerHost.SetActive(true);
				this.m_cannonerHost.GetComponent<Animator>().SetTrigger("ShowInForest");
			}
			else
			{
				this.m_cannonerHost.SetActive(false);
			}
		}
		// Outside the four cannoner states the host is hidden. An animated WantResources leaves it
		// as the previous state set it.
		if (newState != FsmStateArmy.SpawnCannoner && newState != FsmStateArmy.CannonerBubble && newState != FsmStateArmy.RobinQuestBubble && newState != FsmStateArmy.WantResources)
		{
			this.m_cannonerHost.SetActive(false);
		}
	}

	private void Awake()
	{
		this.SubscribeEvents();
	}

	private void OnDestroy()
	{
		this.UnSubscribeEvents();
	}

	/// <summary>
	/// Removal in UnSubscribeEvents uses the same delegate types and priority as these adds.
	/// </summary>
	private void SubscribeEvents()
	{
		EventDispatcher.Instance.AddListener<BatchStartEvent>(new SimpleEventDispatcher.EventDelegate<BatchStartEvent>(this.OnBatchStart), ListnerPriority.Normal);
		EventDispatcher.Instance.AddListener<BatchEndEvent>(new SimpleEventDispatcher.EventDelegate<BatchEndEvent>(this.OnBatchEnd), ListnerPriority.Normal);
	}

	private void UnSubscribeEvents()
	{
		EventDispatcher.Instance.RemoveListener<BatchStartEvent>(new SimpleEventDispatcher.EventDelegate<BatchStartEvent>(this.OnBatchStart), ListnerPriority.Normal);
		EventDispatcher.Instance.RemoveListener<BatchEndEvent>(new SimpleEventDispatcher.EventDelegate<BatchEndEvent>(this.OnBatchEnd), ListnerPriority.Normal);
	}

	private void OnBatchStart(BatchStartEvent e)
	{
		// Only once level 17 is unlocked: each soldier's animator is stopped, the soldier is
		// activated with all its children, and its sprites move to layer 15.
		if (LevelsController.Instance.IsLevelUnlocked("17"))
		{
			this.m_batchHappend = true;
			foreach (ArmySoldiersGroup current in this.m_soldiersGroups)
			{
				List<GameObject> soldiers = current.Soldiers;
				using (List<GameObject>.Enumerator enumerator = soldiers.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						GameObject soldier = enumerator.Current;
						soldier.GetComponent<Animator>().enabled = false;
						soldier.SetActiveRecursively(true);
						SpriteRenderer[] componentsInChildren = soldier.GetComponentsInChildren<SpriteRenderer>();
						for (int i = 0; i < componentsInChildren.Length; i++)
						{
							SpriteRenderer spriteRenderer = componentsInChildren[i];
							spriteRenderer.gameObject.layer = 15;
						}
					}
				}
			}
		}
	}

	private void OnBatchEnd(BatchEndEvent e)
	{
		// Destroys every soldier object that OnBatchStart prepared.
		if (this.m_batchHappend)
		{
			foreach (ArmySoldiersGroup current in this.m_soldiersGroups)
			{
				List<GameObject> soldiers = current.Soldiers;
				using (List<GameObject>.Enumerator enumerator = soldiers.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						GameObject soldier = enumerator.Current;
						UnityEngine.Object.Destroy(soldier.gameObject);
					}
				}
			}
		}
	}
}
