/*
 * Static constructor runs once before first use, setting the flag when Application.isPlaying is
 * false.
 */
using UnityEngine;

static class UnitTestDetector
{
    static bool _runningFromNUnit;

    static UnitTestDetector()
    {
        if (!Application.isPlaying)
            _runningFromNUnit = true;
    }

    public static bool IsRunningFromNUnit { get { return _runningFromNUnit; } }
}
