// The host's part: registers what each scene holds (GameScenes), starts the backend server stand-in, loads
// the boot scene and runs frames until the game quits or the frame count (first argument, default
// DEFAULT_FRAMES) is reached. Like a player, it taps Play on the title screen once the
// loading curtain has gone. What happens is printed by the game's own log.
using System;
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

        // The game's backend server stand-in (stubs/Plugins); the game reaches it through the host in MainConfig.
        BackendServer.Start();
        Console.WriteLine("[host] backend server started");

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
}
