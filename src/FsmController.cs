/*
 * Runs a set of finite state machines, one per registered FsmObject, from a lazily created
 * singleton. Register stores each object with its transition list and restores the object's saved
 * state. Step goes through every object, performs the first transition from its current state
 * whose conditions pass, and is called again on flag changes, on step events and after each
 * completed transition. Flags and states are cached or set here and also saved through
 * Config.UserManager, under keys "Fsm/Flags/<flag>" and "Fsm/States/<object name>".
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

public class ForceFsmTransitionEvent : GameEvent
{
    /// <summary>
    /// The target state; every FsmObject receives this event and acts only if it has a transition
    /// from its current state to this state.
    /// </summary>
    public FsmState State;
}

public class FsmTransitionCompleted : GameEvent
{
}

/// <summary>
/// Raising this event makes the controller run one Step.
/// </summary>
public class FsmTransitionStepEvent : GameEvent
{
}

/// <summary>
/// FsmController
/// </summary>
public class FsmController
{
    #region Instance

    private static FsmController s_instance;

    /// <summary>
    /// Maps each registered object to the transition list it had at registration; this list is what
    /// Step scans.
    /// </summary>
    private readonly Dictionary<FsmObject, List<FsmTransition>> m_objects = new Dictionary<FsmObject, List<FsmTransition>>();
    /// <summary>
    /// Cache of flag values, filled from saved values on first read.
    /// </summary>
    private readonly Dictionary<string, bool> m_flags = new Dictionary<string, bool>();

    private FsmController()
    {
        LeakWatcher.Instance.Ctor(this);
        // Subscribes for the controller's whole life; Destroy removes the subscription.
        EventDispatcher.Instance.AddListener<FsmTransitionStepEvent>(OnFsmTransitionStepEvent);
    }

    ~FsmController()
    {
        LeakWatcher.Instance.Dtor(this);
    }

    public static FsmController Instance
    {
        get { return s_instance ?? (s_instance = new FsmController()); }
    }

    public void Destroy()
    {
        EventDispatcher.Instance.RemoveListener<FsmTransitionStepEvent>(OnFsmTransitionStepEvent);
        // After Destroy, the next Instance access builds a fresh controller with no objects or
        // cached flags.
        s_instance = null;
    }

    private void OnFsmTransitionStepEvent(FsmTransitionStepEvent e)
    {
        Step();
    }

    #endregion

    // ------------------------------------------------------------------------

    #region Objects API

    /// <summary>
    /// Register FsmObject
    /// </summary>
    /// <param name="obj"></param>
    public void Register(FsmObject obj)
    {
        // A duplicate registration is logged and ignored, so the first transition list stays in
        // use.
        if (m_objects.ContainsKey(obj))
        {
            Sellevo.Core.Logger.LogErrorFormat("Fsm object: {0} already registered", obj.Name);
            return;
        }
        m_objects.Add(obj, obj.Transitions);
        
        // The saved state wins over the serialized one. The object's current state string is only
        // the default when nothing was saved yet.
        string lastStateName = Config.UserManager.Instance.GetValue("Fsm/States/" + obj.Name, obj.CurrentState.ToString());
        obj.CurrentState = new FsmState(lastStateName);
    }

    /// <summary>
    /// Unregister FsmObject
    /// </summary>
    public void Unregister(FsmObject obj)
    {
        if (!m_objects.Remove(obj))
        {
            Sellevo.Core.Logger.LogWarningFormat("Fsm: Unregister obj '{0} failed - object not found!'", obj.Name);
        }
    }

    public void LoadStates()
    {
        foreach (KeyValuePair<FsmObject, List<FsmTransition>> kvp in m_objects)
        {
            // Called for every registered object; each LoadState throws if its object has no
            // IFsmAgent component.
            kvp.Key.LoadState();
        }
    }

    private string PrintObject(FsmObject obj)
    {
        StringBuilder sb = new StringBuilder();
        foreach (var transition in obj.Transitions)
        {
            // The " <--" marker shows transitions that leave the object's current state.
            sb.Append(string.Format("    {0} -> {1} {2}\n", transition.StateFrom, transition.StateTo, obj.CurrentState == transition.StateFrom ? " <--" : string.Empty));
            
            if (transition.Conditions.Count > 0)
            {
                foreach (var transitionCondition in transition.Conditions)
                {
                    try
                    {
                        // Conditions are evaluated for display. A condition that throws is logged,
                        // and its line is left out of the output.
                        var checked_ = transitionCondition.Check();
                        sb.Append(string.Format("       ({0}) {1}\n", checked_ ? "+" : "-", transitionCondition.GetDescription()));
                    }
                    catch (System.Exception)
                    {
                        Sellevo.Core.Logger.LogWarningFormat("Error when check {2} for object {0} ({3}->{4}): {1}",
                            obj.Name, transitionCondition.GetDescription(), transitionCondition.GetType(), transition.StateFrom, transition.StateTo);
                    }
                }
            }else{
                sb.Append(string.Format("       ({0}) {1}\n", " ", "[No conditions, manual triggering]"));
            }
        }
        return string.Format("FsmObject: {0} in state '{3}'\n  Transitions [{1}]:\n{2}", obj.Name, obj.Transitions.Count, sb.ToString(), obj.CurrentState);
    }

    public bool CheckTransitionConditions(FsmState from, FsmState to)
    {
        // The object is found by the object part of the source state, for example "Shop" for
        // "Shop:Open".
        var fsmObject = GetFsmObject(from.GetObjectName());
        if (fsmObject == null) 
        {
            return false;
        }

        bool checkFailed = false;
        bool lastCheck = false;
        foreach (var transition in fsmObject.Transitions)
        {
            // Only transitions that match both the from and the to state are checked.
            if (transition.StateFrom != @from || transition.StateTo != to) {
                // do nothing
            }else
            {
                var fsmTransitionConditions = transition.Conditions;
                foreach (var transitionCondition in fsmTransitionConditions)
                {
                    lastCheck = transitionCondition.Check();
                    if (!lastCheck) {
                        checkFailed = true;
                        break;
                    }
                }
                if (checkFailed == true) break;
            }
        }

        // Returns the value of the last condition evaluated. This is false when no transition
        // matches or the matching ones have no conditions, and false as soon as one condition
        // fails. When several transitions match and all pass, the last condition of the last one
        // decides.
        return lastCheck;
    }

    public FsmState GetStateOfObject(string objectName)
    {
        try
        {
            // SingleOrDefault throws when two registered objects share a name; here that is caught
            // and reported as null.
            var fsmObject = m_objects.Keys.SingleOrDefault(e => e.Name == objectName);
            return fsmObject != null ? fsmObject.CurrentState : null;
        }
        catch (System.Exception)
        {
            return null;
        }
    }

    public FsmObject GetFsmObject(string objectName)
    {
        // Same lookup as GetStateOfObject, but an exception for a duplicate name is passed to the
        // caller.
        return m_objects.Keys.SingleOrDefault(e => e.Name == objectName);
    }

    #endregion

    // ------------------------------------------------------------------------

    #region Flags API

    private void SetFlagInternal(string flag, bool value)
    {
        // The value is cached, saved, and followed by a Step, so a flag change can fire
        // transitions at once.
        m_flags[flag] = value;
        Config.UserManager.Instance.SetValue("Fsm/Flags/" + flag, value);
        Step();
    }

    public bool GetFlag(string flag)
    {
        bool value;
        if (!m_flags.TryGetValue(flag, out value))
        {
            // A flag never set or saved reads as false, and that value is cached from then on.
            value = Config.UserManager.Instance.GetValue("Fsm/Flags/" + flag, false);
            m_flags.Add(flag, value);
        }

        return value;
    }

    // NO synonyms!
    public void SetFlag(string flag, bool value = true)
    {
        SetFlagInternal(flag, value);
    }

    #endregion

    // ------------------------------------------------------------------------

    #region Fsm API

    public bool IsNextStepCauseTransition()
    {
        // Same search as Step, but it only reports whether some object has a transition that would
        // fire, and performs nothing.
        foreach (var kvp in m_objects)
        {
            FsmState state = kvp.Key.CurrentState;

            // find correct transition
            foreach (var transition in kvp.Value)
            {
                if (transition.StateFrom != state)
                {
                    continue;
                }

                // Transitions with no conditions always fail here, so only forced events can fire
                // them.
                bool check = transition.CheckConditions();
                if (check)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Each object performs at most one transition per call: the first one in list order from its
    /// current state whose conditions all pass. Perform can complete at once, which sets the state
    /// and calls Step again inside this loop. Chained transitions therefore run recursively before
    /// this loop moves on to the next object.
    /// </summary>
    public bool Step()
    {
        bool stepped = false;
        Stopwatch timer = new Stopwatch();
        timer.Start();
        foreach (var kvp in m_objects)
        {
            FsmState state = kvp.Key.CurrentState;

            // find correct transition
            foreach (var transition in kvp.Value)
            {
                if (transition.StateFrom != state)
                {
                    continue;
                }

                bool check = transition.CheckConditions();
                if (check)
                {
                    Sellevo.Core.Logger.Log(string.Format("FsmController: Perform transition: {0}: '{1}' -> '{2}'",
                        kvp.Key.Name, transition.StateFrom, transition.StateTo));
                    transition.Perform();
                    stepped = true;
                    break;
                }
            }
        }
        // True if at least one object performed a transition.
        return stepped;
    }

    public void TransitionCompleted(FsmTransition transition)
    {
        // The state is stored before the next Step, so that Step starts from the new state.
        SetStateForObject(transition.FsmObject, transition.StateTo);
        Step();
    }

    /// <summary>
    /// SetStateForObject
    /// </summary>
    public void SetStateForObject(FsmObject obj, FsmState state)
    {
        obj.CurrentState = state;
        // Every state change is saved, so Register can restore it in a later session.
        Config.UserManager.Instance.SetValue("Fsm/States/" + obj.Name, state.ToString());

        // Raised after both the in-memory state and the saved value are updated.
        EventDispatcher.Instance.Raise(new FsmObjectStateChangedEvent
        {
            NewState = state,
            Object = obj
        });
    }

    /// <summary>
    /// Sets state for non-mono fsm object (not yet loaded)
    /// </summary>
    /// <param name="state"></param>
    public void SetStateForNotLoadedObject(System.Enum state)
    {
        // Builds "Object:State" from the enum, for example "Shop:Open". Only the saved value is
        // written, and Register reads it when that object is created.
        var fsmState = new FsmState(FsmState.AnyEnumToFsmStateString(state));
        var objectName = fsmState.GetObjectName();
        Config.UserManager.Instance.SetValue("Fsm/States/" + objectName, fsmState.ToString());
    }

    public void Print()
    {
        var sb = new StringBuilder();
        foreach (var kvp in m_objects.Keys)
        {
            // Each object's description is written to the log.
            var objInfo = PrintObject(kvp);
            Sellevo.Core.Logger.Log(objInfo);
            sb.Append(objInfo);
            sb.Append("\n");
        }
    }

    #endregion
}
