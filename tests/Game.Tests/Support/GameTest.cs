using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using CodeStage.AntiCheat.ObscuredTypes;
using Config;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The engine stand-in keeps one scene, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Base of the tests: each test starts as a fresh run of the game would, in the checkout (so that
// Application.dataPath reaches StreamingAssets/) and with a data folder and a sign-in service's account store
// of its own. It also boots the game
// as the example host does (GameScenes), to the title screen and to the map.
public abstract class GameTest : IDisposable
{
    public static readonly string CheckoutFolder = FindCheckoutFolder();

    private bool m_curtainHidden;
    private readonly List<string> m_loggedExceptions = new List<string>();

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
        Environment.SetEnvironmentVariable("RAVE_ACCOUNTS_DIR", Path.Combine(Path.GetTempPath(), "game-tests-accounts-" + Guid.NewGuid().ToString("N")));
        EventDispatcher.Instance.AddListener<SceneTransitionEndedEvent>(OnSceneTransitionEnded);
        Debug.MessageLogged += OnMessageLogged;
    }

    public virtual void Dispose()
    {
        Debug.MessageLogged -= OnMessageLogged;
        ForgetPreviousRun();
    }

    // Exceptions logged while the test ran (those in tween callbacks are logged, as DOTween does, and not
    // reported to Host.Exceptions).
    protected IReadOnlyList<string> LoggedExceptions
    {
        get { return m_loggedExceptions; }
    }

    // Whether the last scene transition ended with the curtain hidden.
    protected bool CurtainHidden
    {
        get { return m_curtainHidden; }
    }

    protected string Errors()
    {
        return string.Join("\n", Host.Exceptions.Select(e => e.ToString()).Concat(m_loggedExceptions));
    }

    // Boot scene until VariantLoader has the four bundles (it then opens the title screen).
    protected void LoadBundles()
    {
        GameScenes.RegisterAll();
        GameScenes.LoadBootScene();
        Assert.True(Host.RunUntil(() => VariantLoader.Instance != null && VariantLoader.Instance.GetBundles().Length == 4, 600), "bundles: " + Errors());
    }

    // Boot scene -> bundles -> Main with its curtain hidden once the social start-up is done.
    protected void StartToTitle()
    {
        m_curtainHidden = false;
        LoadBundles();
        Assert.True(Host.RunUntil(() => ScenesManager.Instance.CurrentScene == Scenes.Main && m_curtainHidden, 600), "title: " + Errors());
    }

    // Play on the title screen -> Preloader -> Map, through the five MapLoader steps and the curtain.
    protected void PlayToMap()
    {
        m_curtainHidden = false;
        Tap("ButtonPlay");
        WaitForMap();
    }

    protected void ReloadMap(Dictionary<object, object> sceneParams)
    {
        m_curtainHidden = false;
        ScenesManager.Instance.LoadScene(Scenes.Map, sceneParams);
        WaitForMap();
    }

    // The Game scene with a level, as DialogLoadLevel's Play loads it (onComplete: what it does while the
    // curtain is up, e.g. lock a life), once the curtain is gone and the pieces have landed.
    protected GameBoard LoadLevel(string level, int stage, Action onComplete = null)
    {
        m_curtainHidden = false;
        ScenesManager.Instance.LoadScene(Scenes.Game, new Dictionary<object, object>
        {
            { GlobalParams.Level, level },
            { GlobalParams.Stage, stage.ToString() }
        }, onComplete);
        Assert.True(Host.RunUntil(() => ScenesManager.Instance.CurrentScene == Scenes.Game && GameManager.Instance.GameBoard != null
            && m_curtainHidden, 600), "game: " + Errors());
        Host.RunFrames(120);
        return GameManager.Instance.GameBoard;
    }

    // The newest dialog of type T on the dialog stack, once it is displayed.
    protected T WaitForDialog<T>(int maxFrames = 600) where T : DialogBase
    {
        T dialog = null;
        Assert.True(Host.RunUntil(() =>
        {
            dialog = DialogsController.Instance.GetDialog<T>().Cast<T>().LastOrDefault();
            return dialog != null && dialog.CurrentDialogState == DialogState.Displayed;
        }, maxFrames), typeof(T).Name + " was not displayed: " + Errors());
        return dialog;
    }

    // Presses the button found by that name or path.
    protected static void Tap(string buttonName)
    {
        GameObject button = GameObject.Find(buttonName);
        Assert.NotNull(button);
        button.GetComponent<Button>().onClick.Invoke();
    }

    // A player's tap: a pointer click, which reaches a control only while it is active and interactable.
    protected static void Click(Component control)
    {
        ExecuteEvents.Execute(control.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
    }

    // Presses the buttonIndex-th button the dialog added (in the order it added them).
    protected static void Press(DialogGeneric2 dialog, int buttonIndex)
    {
        dialog.GetComponentsInChildren<ButtonScript>()[buttonIndex].Button.onClick.Invoke();
    }

    protected static int Amount(CurrencyType currency)
    {
        return UserManager.Instance.GetValue<ObscuredInt>(currency.ToString(), 0);
    }

    // The text that the map's resource counter of that name shows.
    protected static string CounterText(string counter)
    {
        return ((Text)GameScenes.GetField(GameObject.Find(counter).GetComponent<ResourceItem>(), "m_text")).text;
    }

    protected static int MovesLeft()
    {
        return GameManager.Instance.MissionController.GetCurrentMovesLimitMission().CurrentValue;
    }

    // A second start of the game over the same data folder: all it held in memory is dropped, as when
    // its process ends.
    protected void Restart()
    {
        ForgetPreviousRun();
        EventDispatcher.Instance.AddListener<SceneTransitionEndedEvent>(OnSceneTransitionEnded);
    }

    private void WaitForMap()
    {
        Assert.True(Host.RunUntil(() => ScenesManager.Instance.CurrentScene == Scenes.Map && m_curtainHidden, 600), "map: " + Errors());
        Host.RunFrames(10);
    }

    private void OnSceneTransitionEnded(SceneTransitionEndedEvent e)
    {
        m_curtainHidden = e.State == SceneTransitionState.Hided;
    }

    private void OnMessageLogged(string condition, string stackTrace, LogType type)
    {
        if (type == LogType.Exception)
        {
            m_loggedExceptions.Add(condition + "\n" + stackTrace);
        }
    }

    // Destroys every object and drops what the game keeps in statics, as a new process would: the pools'
    // lists (emptied as on a scene change), the data read from the bundles, the singletons, and the
    // references to objects of the old world and the caches of them.
    private static void ForgetPreviousRun()
    {
        PoolsInitializer.ClearAll();
        Host.Reset();
        GameData.Destroy();
        LevelsController.Destroy();
        foreach (Type type in typeof(ApplicationController).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition))
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly))
            {
                if (field.IsLiteral)
                {
                    continue;
                }
                if (!field.IsInitOnly && (field.Name == "s_instance" || typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType)))
                {
                    field.SetValue(null, null);
                }
                else if (typeof(System.Collections.ICollection).IsAssignableFrom(field.FieldType) && field.FieldType.IsGenericType
                    && field.FieldType.GetGenericArguments().Any(a => typeof(UnityEngine.Object).IsAssignableFrom(a)))
                {
                    MethodInfo clear = field.FieldType.GetMethod("Clear", Type.EmptyTypes);
                    object cache = field.GetValue(null);
                    if (clear != null && cache != null)
                    {
                        clear.Invoke(cache, null);
                    }
                }
            }
        }
    }

    private static string FindCheckoutFolder([CallerFilePath] string supportFile = "")
    {
        return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(supportFile), "..", "..", ".."));
    }
}
