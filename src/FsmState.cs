/*
 * A serializable state value stored as one "Object:State" string, with "None" for no state.
 * Equality, hashing and the == operators all compare this string. Against strings it uses the
 * stored text, and against enums it uses the text built by AnyEnumToFsmStateString. ToEnumInt goes
 * the other way, from the stored text to a value of an enum type named "FsmState" plus the object
 * part.
 */
using System;
using UnityEngine;

/// <summary>
/// FsmState
/// </summary>
[Serializable]
public class FsmState
{
    public static readonly string STATE_NONE_STRING = "None";

    [SerializeField]
    private string m_id = STATE_NONE_STRING;


    private FsmState()
    {
    }

    public FsmState(string stateAsString)
    {
        // A string without ":" is logged as an error but still stored unchanged.
        if (!stateAsString.Contains(":") && stateAsString != STATE_NONE_STRING)
        {
            Sellevo.Core.Logger.LogErrorFormat("FsmState (string) ctor requires full string like 'obj:state'. Provided string: {0}", stateAsString);
        }

        m_id = stateAsString;
    }

    public FsmState(string objectName, string state)
    {
        m_id = objectName + ":" + state;
    }

    public FsmState(Enum stateAsEnum)
    {
        m_id = AnyEnumToFsmStateString(stateAsEnum);
    }

    public string GetObjectName()
    {
        try
        {
            // Split never fails on a non-null id, so a string without ":" returns the whole id,
            // for example "None".
            return m_id.Split(':')[0];
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

    public string GetStateName()
    {
        try
        {
            // For an id without ":", index 1 is out of range, so this returns an empty string.
            return m_id.Split(':')[1];
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

    public static FsmState None
    {
        // Creates a new instance on each read; it compares equal to others by id.
        get { return new FsmState(STATE_NONE_STRING); }
    }

    private bool Equals(FsmState other)
    {
        return string.Equals(m_id, other.m_id);
    }

    public override bool Equals(object obj)
    {
        if (ReferenceEquals(null, obj))
        {
            return false;
        }
        if (ReferenceEquals(this, obj))
        {
            return true;
        }
        // Instances of a derived type never equal a plain FsmState.
        if (obj.GetType() != GetType())
        {
            return false;
        }
        return Equals((FsmState)obj);
    }

    public override int GetHashCode()
    {
        return (m_id != null ? m_id.GetHashCode() : 0);
    }

    public static string AnyEnumToFsmStateString(Enum val)
    {
        // Uses the enum's full type name with "FsmState" removed. For example, a value Open of
        // enum FsmStateShop gives "Shop:Open".
        return string.Format("{0}:{1}", val.GetType().ToString().Replace("FsmState", string.Empty), val.ToString());
    }

    public override string ToString()
    {
        return m_id;
    }

    public int ToEnumInt()
    {
        int value = -1;
        // "None" and any id that cannot be converted give -1.
        if (m_id == "None")
        {
            return value;
        }

        try
        {
            // trying convert anyway

            var left = m_id.Split(':');
            if (left.Length != 2)
            {
                return value;
            }

            // Looks up the enum type by "FsmState" plus the object part; parsing the state name
            // ignores case.
            var enumType = Type.GetType("FsmState"+left[0]);
            if (enumType == null)
            {
                return value;
            }

            var enumObj = Enum.Parse(enumType, left[1], true);
            value = (int)enumObj;
        }
        catch (Exception)
        {
            Sellevo.Core.Logger.LogWarningFormat("FsmState to int failed for: {0}", m_id);
        }

        return value;
    }

    // Safe comparision

    public static bool operator ==(FsmState state1, string state2)
    {
        // A null state on the left throws here, unlike the FsmState-to-FsmState operator.
        return state1.ToString() == state2;
    }

    public static bool operator !=(FsmState state1, string state2)
    {
        return state1.ToString() != state2;
    }

    public static bool operator ==(string state2, FsmState state1)
    {
        return state1.ToString() == state2;
    }

    public static bool operator !=(string state2, FsmState state1)
    {
        return state1.ToString() != state2;
    }

    public static bool operator ==(FsmState state2, FsmState state1)
    {
        try
        {
            // A NullReferenceException from either side is caught and logged, and the states count
            // as not equal.
            return state1.ToString() == state2.ToString();
        }
        catch (NullReferenceException e)
        {
            Sellevo.Core.Logger.LogWarning(e.Message);
            return false;
        }
    }

    public static bool operator ==(FsmState state2, Enum state1)
    {
        return state2.ToString() == FsmState.AnyEnumToFsmStateString(state1);
    }

    public static bool operator !=(FsmState state2, Enum state1)
    {
        return !(state2 == state1);
    }

    public static bool operator !=(FsmState state2, FsmState state1)
    {
        return !(state2 == state1);
    }
}
