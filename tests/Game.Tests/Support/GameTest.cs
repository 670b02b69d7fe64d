using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// The engine stand-in keeps one scene, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Base of the tests: each test starts as a fresh run of the game would, in the checkout (so that
// Application.dataPath reaches StreamingAssets/) and with a data folder of its own.
public abstract class GameTest : IDisposable
{
    public static readonly string CheckoutFolder = FindCheckoutFolder();

    [ModuleInitializer]
    internal static void EnterCheckout()
    {
        Directory.SetCurrentDirectory(CheckoutFolder);
    }

    protected GameTest()
    {
        Directory.SetCurrentDirectory(CheckoutFolder);
        ForgetPreviousRun();
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")));
    }

    public virtual void Dispose()
    {
        ForgetPreviousRun();
    }

    // Destroys every object and drops the game's singletons, as a new process would.
    private static void ForgetPreviousRun()
    {
        Host.Reset();
        foreach (Type type in typeof(ApplicationController).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition))
        {
            FieldInfo instance = type.GetField("s_instance", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static);
            if (instance != null && !instance.IsInitOnly && !instance.IsLiteral)
            {
                instance.SetValue(null, null);
            }
        }
    }

    private static string FindCheckoutFolder([CallerFilePath] string supportFile = "")
    {
        return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(supportFile), "..", "..", ".."));
    }
}
