/*
 * Lazily created singleton that changes game scenes by loading the Preloader level asynchronously,
 * polling every 0.05 s with a tween sequence until it finishes, then raising an event that names
 * the target scene and its parameters. LoadScene raises the transition event and calls Load after
 * 0.3 s. Load records scene and parameters, which ReloadCurrentScene reuses; OnLoadComplete
 * re-enables input and announces the recorded scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;
using Sellevo.Core;
using Social;


public class ScenesManager
{
    private Scenes m_currentScene;
    private Dictionary<object, object> m_sceneParams;

    private static ScenesManager s_instance;
    /// <summary>
    /// Id of the polling sequence, so a new Load can kill a poll still running from an earlier
    /// call.
    /// </summary>
    private readonly object LOADING_UPDATER = UniqueAnimationId.Get();

    public ScenesManager ()
    {
    }

    public Dictionary<object, object> SceneParams
    {
        get { return m_sceneParams; }
    }

    public static ScenesManager Instance
    {
        get { return s_instance ?? (s_instance = new ScenesManager()); }
    }

    public Scenes CurrentScene
    {
        get { return m_currentScene; }
    }

    public void ClearSceneParams()
    {
        m_sceneParams = null;
    }

    public void LoadScene(Scenes scene, Dictionary<object, object> sceneParams = null, Action onComplete = null)
    {
        // The transition event below is raised at once; onComplete runs only after the 0.3 s
        // delay, just before Load.
        DOTween.Sequence().AppendInterval(0.3f).AppendCallback(() =>
        {
            if (onComplete != null)
                onComplete();

            Load(scene, sceneParams);
        });
        
        EventDispatcher.Instance.Raise(new StartSceneTransitionEvent() { State = SceneTransitionState.Showed, Animated = true });
    }

    public void Load(Scenes scene, Dictionary<object, object> sceneParams = null)
    {
        Sellevo.Core.Logger.Log("ScenesManager: LoadScene: " + scene);

        // Pending updates apply only when entering Map with no parameters.
        if (scene == Scenes.Map && sceneParams == null)
            UpdatesManager.Instance.ApplyPendingUpdate(true);

        // Read before m_currentScene is overwritten, so the first load from Unknown skips the
        // sync.
        bool syncController = m_currentScene != Scenes.Unknown;

        m_sceneParams = sceneParams;
        m_currentScene = scene;

        CleanupOnSceneChange();

        if (syncController)
            SyncController.Instance.OnSceneChange();

        // Only Preloader is loaded here; the real target travels in the event raised once this
        // finishes.
        AsyncOperation operation = Application.LoadLevelAsync(Scenes.Preloader.ToString());

		DOTween.Kill(LOADING_UPDATER, false);

		DOTween.Sequence()
			   .SetId(LOADING_UPDATER)
			   .AppendCallback(() =>
			   {
				// With SetLoops(int.MaxValue) this check repeats about every 0.05 s until the load
				// is done.
				if (!operation.isDone)
					return;

				DOTween.Kill(LOADING_UPDATER, false);
				EventDispatcher.Instance.Raise(new SceneTransitionLoadSceneEvent() { Scene = scene, SceneParams = sceneParams });
			   }).AppendInterval(0.05f).SetLoops(int.MaxValue);
    }

    public void OnLoadComplete()
    {
        InputController.Instance.InputEnabled = true;
        EventDispatcher.Instance.Raise(new SceneChangedEvent() { Scene = m_currentScene });
    }

    static string GetSceneNameInBundle(Scenes scene)
    {
        return scene.ToString();
    }

    public void ReloadCurrentScene()
    {
        Sellevo.Core.Logger.Log("ScenesManager: ReloadCurrentScene: " + m_currentScene);
        LoadScene(m_currentScene, m_sceneParams);
    }

    public void CleanupOnSceneChange()
    {
        PoolsInitializer.ClearAll();
        PieceFactory.Instance.Clear();
        ResourcesManager.Instance.Clear();
    }

    public IEnumerator LoadFirstScene()
    {
        AsyncOperation operation = Application.LoadLevelAsync(Scenes.Main.ToString());
        while (!operation.isDone) {
            yield return operation.isDone;
            Debug.Log("Load Main scene: " + operation.progress);
        }
        Debug.Log("Load Main scene: Done!");
        // Set only after the load finishes, so CurrentScene reads Unknown or the old scene until
        // then.
        m_currentScene = Scenes.Main;
    }
}
