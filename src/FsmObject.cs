/*
 * A scene component that gives a state machine its name, serialized current state, and the
 * FsmTransition components on the same GameObject. In Start it collects those transitions and
 * registers with FsmController, which may replace the current state with a saved one. It also
 * answers forced transition requests by performing a matching transition without checking its
 * conditions. LoadState hands the state over to the IFsmAgent component on the same GameObject.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// Event - FsmObjectStateChanged
/// </summary>
public class FsmObjectStateChangedEvent : GameEvent
{
    /// <summary>
    /// The object whose state changed; NewState is the state it changed to.
    /// </summary>
    public FsmObject Object;
    public FsmState NewState;
}

/// <summary>
/// FsmObject
/// </summary>
[DisallowMultipleComponent]
public class FsmObject : MonoBehaviour
{
    [SerializeField]
    private FsmState m_currentState;

    [SerializeField]
    private string m_name;

    /// <summary>
    /// Filled in Start; it stays null until then.
    /// </summary>
    private List<FsmTransition> m_transitions;

    private IFsmAgent m_agent;

    public string Name
    {
        get { return m_name; }
    }

    public List<FsmTransition> Transitions
    {
        get { return m_transitions; }
    }

    /// <summary>
    /// Get\Set Current state
    /// </summary>
    public FsmState CurrentState
    {
        get
        {
            return m_currentState;
        }

        set { m_currentState = value; }
    }

    private void Start()
    {
        // Start runs after Awake on the transition components, so their condition lists are built
        // before registration.
        m_transitions = GetComponents<FsmTransition>().ToList();
        FsmController.Instance.Register(this);

        EventDispatcher.Instance.AddListener<ForceFsmTransitionEvent>(OnForceFsmTransitionEvent);
    }

    /// <summary>
    /// Load FsmObject state - required to view at scene!
    /// </summary>
    public virtual void LoadState()
    {
        // Looked up on every call, so an agent added later is found.
        m_agent = GetComponent<IFsmAgent>();
        if (m_agent == null)
        {
            throw new MissingReferenceException("IFsmAgent component required!");
        }

        // first call to load state
        m_agent.Reset();
        m_agent.ChangeState(true, null);
    }

    private void OnDestroy()
    {
        FsmController.Instance.Unregister(this);
        EventDispatcher.Instance.RemoveListener<ForceFsmTransitionEvent>(OnForceFsmTransitionEvent);
    }

    // Force fsm transition request - happends when State Machine link to scene has changed
    private void OnForceFsmTransitionEvent(ForceFsmTransitionEvent e)
    {
        var toState = e.State;
        // Only transitions from the current state are considered, so objects without a matching
        // transition ignore the event.
        var transitionsFrom = m_transitions.Where(item => item.StateFrom == m_currentState).ToArray();
        if (transitionsFrom.Length > 0)
        {
            var transitionsTo = transitionsFrom.Where(item => item.StateTo == toState).ToArray();

            if (transitionsTo.Length > 1)
            {
                Sellevo.Core.Logger.LogWarningFormat("OnForceFsmTransitionEvent for {0} matched {1} transitions! Only first one will be executed.", m_name, transitionsTo.Length);
            }

            if (transitionsTo.Length > 0) // anyway execute first one
            {
                // Performs the transition without checking its conditions.
                transitionsTo[0].Perform();
            }
        }
    }
}
