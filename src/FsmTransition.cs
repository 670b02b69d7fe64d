/*
 * A component for one transition of an FsmObject on the same GameObject. It has serialized source
 * and destination states, a UnityEvent, after-completion actions, and condition lists. Awake
 * merges the state, level and price conditions into one list, which CheckConditions and
 * FsmController use. Perform either hands the transition to the UnityEvent listeners or completes
 * it at once and then raises one completion event per action. Completing means FsmController
 * stores StateTo and runs another Step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using System.Linq;

/// <summary>
/// Event is sent after transition performed.
/// </summary>
public class FsmTransitionCompletedEvent : GameEvent
{	
    public FsmTransition Transition;
    /// <summary>
    /// The action this event is raised for; one event is raised per action.
    /// </summary>
    public FsmTransitionOnCompletedAction OnCompletedAction;
}

/// <summary>
/// FsmTransition
/// </summary>
public class FsmTransition : MonoBehaviour
{
    [Serializable]
    public class TransitionEvent : UnityEvent<FsmTransition>
    {
    }

    [FormerlySerializedAs("onTransition")]
    [SerializeField]
    private TransitionEvent m_onTransition = new TransitionEvent();
    private TransitionEvent OnTransition
    {
        get { return m_onTransition; }
        // Name kept for serialized data stored under "onTransition".
        set { m_onTransition = value; }
    }


    [SerializeField]
    private FsmState m_stateFrom;
    /// <summary>
    /// Source State
    /// </summary>
    public FsmState StateFrom
    {
        get { return m_stateFrom; }
    }

    [SerializeField]
    private FsmState m_stateTo;
    /// <summary>
    /// Destination state
    /// </summary>
    public FsmState StateTo
    {
        get { return m_stateTo; }
    }


    [SerializeField]
    private List<FsmTransitionOnCompletedAction> m_actionsAfterComplete = new List<FsmTransitionOnCompletedAction>();

    [SerializeField]
    private List<FsmTransitionConditionPrice> m_conditionPrices = new List<FsmTransitionConditionPrice>();

    [SerializeField]
    private List<FsmState> m_conditionStates = new List<FsmState>();

    [SerializeField]
    private List<FsmTransitionConditionLevel> m_conditionLevels = new List<FsmTransitionConditionLevel>();

    /// <summary>
    /// The object name is read from m_object by ObjectName.
    /// </summary>
    private string m_objectName;
    private FsmObject m_object;

    // Handled conditions
    private List<IFsmTransitionCondition> m_conditions;
    /// <summary>
    /// Built in Awake and null before it.
    /// </summary>
    public List<IFsmTransitionCondition> Conditions
    {
        get { return m_conditions; }
    }

    public string ObjectName
    {
        get { return m_object.Name; }
    }

    public FsmObject FsmObject
    {
        get { return m_object; }
    }

    private void Awake()
    {
        // check object
        m_object = GetComponent<FsmObject>();
        if (m_object == null)
        {
            // Throws so that a transition without an FsmObject fails at load time.
            throw new Exception("FsmObject required for transition");
        }

        // check states
        if (m_stateFrom == FsmState.None || m_stateTo == FsmState.None)
        {
            var error = string.Format("FsmTransition state missed: {0}:{1}->{2}", m_object.Name, m_stateFrom, m_stateTo);
            throw new Exception(error);
        }

        // add state condition
        m_conditions = new List<IFsmTransitionCondition>();
        foreach (var state in m_conditionStates)
        {
#pragma warning disable 612
            // Each listed state is wrapped as a condition object.
            m_conditions.Add(new FsmTransitionConditionState(state));
#pragma warning restore 612
        }

        // add level condition
        foreach (var level in m_conditionLevels)
        {
            m_conditions.Add(level);
        }

        // add price condition
        var priceContainers = GetComponents<PriceContainer>();
        foreach (var condition in m_conditionPrices)
        {
            var cond = condition;
            // Finds the price container with the condition's tag on this GameObject.
            // SingleOrDefault throws if two containers share that tag; if none matches, the
            // condition is built with null prices.
            var container = priceContainers.SingleOrDefault(e => e.Tag == cond.PriceContainerTag);
            List<Price> prices = container != null ? container.Prices : null;
            var newPriceCond = new FsmTransitionConditionPrice(condition.PriceContainerTag, prices, condition.Condition);
            m_conditions.Add(newPriceCond);
        }

        // Compares the built list against the three serialized lists; only a mismatch is logged.
        if (m_conditions.Count != 
            m_conditionStates.Count + 
            m_conditionLevels.Count + 
            m_conditionPrices.Count)
        {
            Sellevo.Core.Logger.LogError("FsmTransition conditions is not loaded!");
        }
    }

    public void Complete()
    {
        // Completing lets the controller store StateTo and run another Step.
        FsmController.Instance.TransitionCompleted(this);
    }

    /// <summary>
    /// Perform transition
    /// </summary>
    public void Perform()
    {
        AnalyticsEvents.SendFsmEvent(this);
        
        // With no completion actions, the listeners are invoked and the state is not advanced
        // here. It advances only when something later calls Complete or sets the state.
        if (m_actionsAfterComplete.Count == 0)
        {
            if (OnTransition != null) {
                OnTransition.Invoke(this);
            }
        }
        else
        {
            // Complete runs first, so its chained Step and any transitions it fires finish before
            // the completion events are raised.
            Complete();

            foreach (var actionsAfterComplete in m_actionsAfterComplete)
            {
                EventDispatcher.Instance.Raise(new FsmTransitionCompletedEvent
                {
                    Transition = this,
                    OnCompletedAction = actionsAfterComplete
                });
            }
        }
    }

    /// <summary>
    /// Check all transition conditions
    /// </summary>
    /// <returns></returns>
    public bool CheckConditions()
    {
        if (m_conditions.Count == 0)
        {
            // A transition with no conditions never passes, so Step never fires it; only a forced
            // event can.
            return false;
        }

        // All stops at the first condition that fails, so later conditions are not evaluated.
        return m_conditions.All(condition => condition.Check());
    }
}
