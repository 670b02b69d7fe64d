using System;
using UnityEngine;

/// <summary>
/// Repairs quest objects saved in the middle of an animation: a state that is only passed
/// through while something is built, created or released ("Rebuilding", "HammerCreating",
/// "Releasing", ...) is moved on to its result ("Rebuilded", "HammerCreated", "Released", ...),
/// because the animation that would finish it is gone after a restart.
/// </summary>
public static class FsmIntegrityHelper
{
    private const string TRANSIENT_SUFFIX = "ing";
    private const string RESULT_SUFFIX = "ed";

    /// <summary>
    /// Returns true when at least one object's state was changed.
    /// </summary>
    public static bool FixAll()
    {
        bool fixedAny = false;
        foreach (FsmObject fsmObject in UnityEngine.Object.FindObjectsOfType<FsmObject>())
        {
            FsmIntegrityTool tool = CreateTool(fsmObject);
            if (tool != null && tool.CheckAndFix())
            {
                fixedAny = true;
            }
        }
        return fixedAny;
    }

    private static FsmIntegrityTool CreateTool(FsmObject fsmObject)
    {
        Type enumType = Type.GetType("FsmState" + fsmObject.Name);
        if (enumType == null || !enumType.IsEnum)
        {
            return null;
        }

        var tool = new FsmIntegrityTool(fsmObject);
        string[] names = Enum.GetNames(enumType);
        foreach (string name in names)
        {
            if (!name.EndsWith(TRANSIENT_SUFFIX))
            {
                continue;
            }

            string result = name.Substring(0, name.Length - TRANSIENT_SUFFIX.Length) + RESULT_SUFFIX;
            if (Array.IndexOf(names, result) >= 0)
            {
                tool.AddPair(name, result);
            }
        }

        // The anvil's creation ends in the blacksmith having it.
        if (fsmObject.Name == "BlackSmith")
        {
            tool.AddPair(new FsmState(FsmStateBlackSmith.AnvilCreating), new FsmState(FsmStateBlackSmith.HasAnvil));
        }

        return tool;
    }
}
