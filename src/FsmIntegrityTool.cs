/*
 * Moves an FSM object out of known states into replacement states: each pair maps a From state to
 * the To state to force. CheckAndFix compares the object's current state with the pairs in the
 * order they were added and applies only the first match, through FsmController.
 */
using System.Collections.Generic;
using Logger = Sellevo.Core.Logger;

public class FsmIntegrityTool
{
    private FsmObject m_fsmObject;
    public List<FsmIntegrityPair> m_pairs = new List<FsmIntegrityPair>();
    public FsmIntegrityTool(FsmObject obj)
    {
        m_fsmObject = obj;
    }

    /// <summary>
    /// Looks the object up by name in FsmController.
    /// </summary>
    public FsmIntegrityTool(string objName)
    {
        FsmObject result = FsmController.Instance.GetFsmObject(objName);
        m_fsmObject = result;
    }

    public FsmIntegrityTool AddPair(FsmState from, FsmState to)
    {
        m_pairs.Add(new FsmIntegrityPair() {From = from, To = to});
        return this;
    }

    /// <summary>
    /// Builds both states under the object's own name, so the state names given here are local to
    /// that object.
    /// </summary>
    public FsmIntegrityTool AddPair(string from, string to)
    {
        var realFrom = new FsmState(m_fsmObject.Name, from);
        var realTo = new FsmState(m_fsmObject.Name, to);
        
        m_pairs.Add(new FsmIntegrityPair(){From = realFrom, To =  realTo});
        
        return this;
    }

    // возвращает истину если было трейсфера!
    public bool CheckAndFix()
    {
        var currentState = m_fsmObject.CurrentState;
        // When the current state reads as the object's "Hi" state, no pair is checked and the
        // method returns false.
        if (currentState.ToString() == new FsmState(m_fsmObject.Name, "Hi"))
        {
            return false;
        }
        foreach (var pair in m_pairs)
        {
            // The first matching pair wins; later pairs with the same From are never applied.
            if (currentState == pair.From)
            {
                Logger.LogFormat("FsmIntegrityHelper: Fix state for {0}: from: {1} to: {2}", m_fsmObject.Name, currentState, pair.To);
                FsmController.Instance.SetStateForObject(m_fsmObject, pair.To);
                return true;
            }
        }
        return false;
    }
}
