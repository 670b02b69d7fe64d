// The host's part: registers what each scene holds (GameScenes), starts the backend server stand-in when
// there is one, loads the boot scene and runs frames until the game quits or the frame count (first
// argument, default DEFAULT_FRAMES) is reached. Like a player, it taps Play on the title screen once the
// loading curtain has gone. What happens is printed by the game's own log.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    private const int DEFAULT_FRAMES = 600;

    private static bool s_quit;
    private static bool s_curtainHidden;

    public static int Main(string[] args)
    {
        int frames = DEFAULT_FRAMES;
        if (args.Length > 0 && (!int.TryParse(args[0], out frames) || frames <= 0))
        {
            Console.Error.WriteLine("usage: dotnet run --project example [frames]");
            return 1;
        }

        StartBackendServer();

        Debug.MessageLogged += (condition, stackTrace, type) =>
        {
            if (condition == "Application.Quit")
            {
                s_quit = true;
            }
        };
        EventDispatcher.Instance.AddListener<SceneTransitionEndedEvent>(e =>
        {
            Console.WriteLine("[host] curtain " + (e.State == SceneTransitionState.Hided ? "hidden" : "shown"));
            if (e.State == SceneTransitionState.Hided)
            {
                s_curtainHidden = true;
            }
        });
        EventDispatcher.Instance.AddListener<RaveInitializedEvent>(e => Console.WriteLine("[host] social start-up completed"));

        GameScenes.RegisterAll();
        GameScenes.LoadBootScene();

        bool playTapped = false;
        string scene = string.Empty;
        int mapLoaderStep = 0;
        int frame = 0;
        for (; frame < frames && !s_quit; frame++)
        {
            Host.RunFrame();

            if (Application.loadedLevelName != scene)
            {
                scene = Application.loadedLevelName;
                mapLoaderStep = 0;
                Console.WriteLine("[host] frame " + frame + ": scene loaded: " + scene);
            }

            MapLoader mapLoader = UnityEngine.Object.FindObjectOfType<MapLoader>();
            if (mapLoader != null)
            {
                int step = (int)GameScenes.GetField(mapLoader, "m_step");
                for (; mapLoaderStep < step; mapLoaderStep++)
                {
                    Console.WriteLine("[host] frame " + frame + ": MapLoader step " + mapLoaderStep + " done");
                }
            }

            if (!playTapped && s_curtainHidden && ScenesManager.Instance.CurrentScene == Scenes.Main)
            {
                MainScreenController main = UnityEngine.Object.FindObjectOfType<MainScreenController>();
                Console.WriteLine("[host] title screen: version '" + ((Text)GameScenes.GetField(main, "m_textVersion")).text
                    + "', play button '" + ((Text)GameScenes.GetField(main, "m_playButtonText")).text + "'");
                Console.WriteLine("[host] frame " + frame + ": tap Play");
                GameObject.Find("ButtonPlay").GetComponent<Button>().onClick.Invoke();
                playTapped = true;
            }
        }

        Console.WriteLine("[host] stopped after " + frame + " frames" + (s_quit ? " (the game quit)" : string.Empty)
            + ", scene: " + ScenesManager.Instance.CurrentScene);
        return 0;
    }

    /// <summary>
    /// The game's backend server stand-in (stubs/Plugins), if the plug-ins have one: a type named
    /// BackendServer with a static Start(). The game reaches it through the host in its config data.
    /// </summary>
    private static void StartBackendServer()
    {
        try
        {
            Assembly.Load("Plugins");
        }
        catch (Exception)
        {
        }

        foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
        {
            foreach (Type type in SafeTypes(assembly))
            {
                if (type.Name != "BackendServer")
                {
                    continue;
                }

                MethodInfo start = type.GetMethod("Start", BindingFlags.Public | BindingFlags.Static, null, Type.EmptyTypes, null);
                if (start != null)
                {
                    start.Invoke(null, null);
                    Console.WriteLine("[host] backend server started");
                }
                return;
            }
        }
        Console.WriteLine("[host] no backend server stand-in: the game works offline");
    }

    private static Type[] SafeTypes(Assembly assembly)
    {
        try
        {
            return assembly.GetTypes();
        }
        catch (ReflectionTypeLoadException e)
        {
            return Array.FindAll(e.Types, t => t != null);
        }
    }
}
