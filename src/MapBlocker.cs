/*
 * Reports the level that a map object still blocks, based on the current state of the FsmObject on
 * the same GameObject. Start caches that component and rejects a setup that fills both state
 * lists. As a result, GetLockedLevel works in one of two modes: a list of unlocked states, or a
 * list of locked states. GetLockedLevel needs Start to have run first.
 */
using System;
using System.Linq;

using UnityEngine;

using DG.Tweening;

using Config;

using CodeStage.AntiCheat.ObscuredTypes;

[RequireComponent(typeof(FsmObject))]
public class MapBlocker : MonoBehaviour
{
    [SerializeField] private FsmState[] m_statesWhenUnlocked = null;
    [SerializeField] private FsmState[] m_statesWhenLocked = null;

    [SerializeField] private string m_level;

    private FsmObject m_object;

    public FsmState[] StatesWhenUnlocked
    {
        get { return m_statesWhenUnlocked; }
    }

    public FsmState[] StatesWhenLocked
    {
        get { return m_statesWhenLocked; }
    }

    void Start()
    {
        m_object = GetComponent<FsmObject>();

        if (m_statesWhenUnlocked.Length > 0 && m_statesWhenLocked.Length > 0)
        {
            throw new Exception("Map Blocker: usage of both (locked & unlocked) arrays is prohibited!");
        }
    }

    void OnDestroy()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
    /// <summary>
    /// Returns m_level while the object counts as locked and null otherwise. For example, with
    /// m_statesWhenLocked = {A} and current state B, the second branch clears the result. With both
    /// lists empty, neither branch runs and m_level is always returned.
    /// </summary>
    public string GetLockedLevel()
    {
        string result = m_level;
        var objState = m_object.CurrentState;
        if (m_statesWhenUnlocked.Length > 0 && m_statesWhenUnlocked.Any(state => state == objState)) //if our map obj opened: result = allowed level 
        {
            result = null;
        }
        else if (m_statesWhenLocked.Length > 0 && !m_statesWhenLocked.Any(state => state == objState)) //if map obj is in none of the locked states: result = allowed level
        {
            result = null;
        }

        return result;
    }
}
