using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs coroutines and delayed calls for code that is not a MonoBehaviour, on a hidden host
/// object that survives scene loads (made again if it was destroyed).
/// </summary>
public class CoroutineExecuter : MonoBehaviour
{
    private static CoroutineExecuter s_instance;

    private static CoroutineExecuter Host
    {
        get
        {
            if (s_instance == null)
            {
                var host = new GameObject("[CoroutineExecuter]");
                DontDestroyOnLoad(host);
                s_instance = host.AddComponent<CoroutineExecuter>();
            }
            return s_instance;
        }
    }

    public static void Execute(IEnumerator routine)
    {
        Host.StartCoroutine(routine);
    }

    /// <summary>
    /// Calls action after delaySeconds of game time.
    /// </summary>
    public static void Execute(Action action, float delaySeconds)
    {
        Host.StartCoroutine(CallLater(action, delaySeconds));
    }

    private static IEnumerator CallLater(Action action, float delaySeconds)
    {
        yield return new WaitForSeconds(delaySeconds);
        action();
    }
}
