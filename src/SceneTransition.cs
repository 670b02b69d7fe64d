/*
 * Runs one persistent loading screen between scenes, driven entirely by events.
 * StartSceneTransitionEvent shows or hides the panel, with an optional fade, and then raises the
 * caller's event. The animated paths also raise SceneTransitionEndedEvent. While the screen is
 * shown, a tween fakes progress; SceneTransitionLoadSceneEvent starts an asynchronous load whose
 * polled progress replaces the fake one. Both tweens share one id, so a single Kill stops
 * whichever is running.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Sellevo.Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Logger = Sellevo.Core.Logger;

/// <summary>
/// состояния, в которых может пебывать перелоджка
/// </summary>
public enum SceneTransitionState
{
    /// <summary>
    /// неизвестно
    /// </summary>
    Unknown,

    /// <summary>
    /// перед запуском
    /// </summary>
    Showed,

    /// <summary>
    /// после скрытия
    /// </summary>
    Hided,
}



/// <summary>
/// вызывается при попытке смены состояния перелоджки (т.е. ее показать или, наоборот, скрыть)
/// </summary>
public class StartSceneTransitionEvent : GameEvent
{
    /// <summary>
    /// в какое состояние нжуно перевести
    /// </summary>
    public SceneTransitionState State;

    /// <summary>
    /// нужна ли анимация
    /// </summary>
    public bool Animated;

    /// <summary>
    /// событие котрое нужно поднять после смены состояния
    /// </summary>
    public GameEvent EventToRaise;

    /// <summary>
    /// Show progress bar on transition
    /// </summary>
    public bool ShowProgress;

    /// <summary>
    /// ctor
    /// </summary>
    public StartSceneTransitionEvent()
    {
        ShowProgress = false;
    }
}

/// <summary>
/// вызывается для что бы перелоджка начала грузить сцену
/// </summary>
public class SceneTransitionLoadSceneEvent : GameEvent
{
    /// <summary>
    /// название сцены, которую нужно загрузить
    /// </summary>
    public Scenes Scene;

    /// <summary>
    /// прараметры, которые необходимо передать при загрузке
    /// </summary>
    public Dictionary<object, object> SceneParams;
}

/// <summary>
/// вызывается когда перелоджка отработала
/// </summary>
public class SceneTransitionEndedEvent : GameEvent
{
    /// <summary>
    /// состояние в которое была произведена смена
    /// </summary>
    public SceneTransitionState State;

    public bool IsIntro;
}

/// <summary>
/// Класс, которые отвечает за загрузку новых сцен.
/// работает как связующее звено между 2-мя сценами.
/// </summary>
public class SceneTransition : MonoBehaviour
{
    /// <summary>
    /// The duration in seconds of both the fade-in in Show and the fade-out in Hide.
    /// </summary>
    public const float AnimationLength = 0.3f;
    private const float MIN_PROGRESSBAR_SIZE = 40f;
    private const float MAX_PROGRESSBAR_SIZE = 400f;
    /// <summary>
    /// Help message keys get a random suffix from 1 up to, but not including, this value.
    /// </summary>
    private const int HELP_COUNT = 8;

    private static SceneTransition m_instanse;
    private int m_progresValue;
    /// <summary>
    /// The tween id shared by the emulated progress and the scene-load polling, so that one
    /// DOTween.Kill stops either of them.
    /// </summary>
    private object ANIM_PROGRESSBAR = UniqueAnimationId.Get();

    private void Awake()
    {
        if (m_instanse != null)
        {
            // Returning right after DestroyImmediate keeps a duplicate from taking over the
            // instance or showing itself.
            GameObject.DestroyImmediate(gameObject);
            return;
        }

        m_instanse = this;
        m_canvasGroup = GetComponent<CanvasGroup>();
        if (m_showOnAwake)
        {
            this.Show(new StartSceneTransitionEvent() {ShowProgress = m_allowProgressbar});
        }

        // Keeps the screen alive across scene loads, so it can still hide itself once the new
        // scene is ready.
        DontDestroyOnLoad(gameObject);
    }

    private CanvasGroup m_canvasGroup;

    [SerializeField]
    private GameObject m_panel;

    [SerializeField]
    private GameObject m_progressBarHost;
    [SerializeField]
    private GameObject m_progressBarGauge;

    [SerializeField]
    private Text m_helpMessage;

    [SerializeField]
    private bool m_showOnAwake;
    [SerializeField]

    private bool m_allowProgressbar;

    [SerializeField]
    private GameObject blockingLayer;

    // подписываемся на все нужные нам события
    private void Start()
    {
        EventDispatcher.Instance.AddListener<StartSceneTransitionEvent>(OnStartSceneTransitionEvent);
        EventDispatcher.Instance.AddListener<SceneTransitionLoadSceneEvent>(OnLoadScene);
    }

    // отписываемся от событий
    private void OnDestroy()
    {
        EventDispatcher.Instance.RemoveListener<StartSceneTransitionEvent>(OnStartSceneTransitionEvent);
        EventDispatcher.Instance.RemoveListener<SceneTransitionLoadSceneEvent>(OnLoadScene);
    }

    private void ToggleProgressBar(bool isEnabled)
    {
        m_progressBarHost.SetActive(isEnabled);
        // Disabling kills any progress tween and leaves the gauge full. Enabling resets it to
        // empty and starts emulated progress for a nominal 30 s.
        if (!isEnabled)
        {
            DOTween.Kill(ANIM_PROGRESSBAR);
        }

        this.SetProgress(isEnabled ? 0 : 100);
        if (isEnabled)
        {
            float TIME = 30.0f;
            this.StartEmulationOfProgress(TIME);
        }
    }

    private void StartEmulationOfProgress(float time)
    {
        // This only fakes progress. Each step waits and then sets a fixed value, and the waits
        // grow by one second per step, so 10, 20, 30, 40 and 50 land at 0, 1, 3, 6 and 10 s.
        Sequence sq = DOTween.Sequence().SetId(ANIM_PROGRESSBAR);
        int[] arr = new int[]
        {
            10, 20, 30, 40, 50
        };
        for (var i = 0; i < 5; i++)
        {
            var x = i * 1f;
            var value = arr[i];
            sq.AppendInterval(x);
            sq.AppendCallback(() => SetProgress(value));
        }

        const int SPEED = 6;
        // With time 30 and SPEED 6, i runs from 6 through 23 and each value is 50 + (int)(50/24 *
        // i). The first step sets 62 six seconds after 50, and the last step sets 97.
        for (int i = SPEED; i < time - SPEED; i++)
        {
            var x = i * 1f;
            var value = 50 + (int) (50f / (time - SPEED) * i);
            sq.AppendInterval(x);
            sq.AppendCallback(() => SetProgress(value));
        }
    }

    private void OnLoadScene(SceneTransitionLoadSceneEvent e)
    {
        // Stops the emulated progress so that the real load progress takes over the gauge.
        DOTween.Kill(ANIM_PROGRESSBAR);

        var async_op = Application.LoadLevelAsync(e.Scene.ToString());
        // Polls the load every 0.05 s under the same id. While it loads, the gauge shows the
        // operation's progress scaled to 0-100. Once the load is done, the poll kills itself and
        // notifies ScenesManager.
        DOTween.Sequence()
            .SetId(ANIM_PROGRESSBAR)
            .AppendCallback(() =>
            {
                if (async_op.isDone)
                {
                    DOTween.Kill(ANIM_PROGRESSBAR);
                    ScenesManager.Instance.OnLoadComplete();
                }
                else
                {
                    SetProgress((int) (async_op.progress * 100));
                }
            })
            .AppendInterval(0.05f).SetLoops(int.MaxValue);
    }

    private void SetProgress(int value)
    {
        var rect = m_progressBarGauge.GetComponent<RectTransform>();
        if (rect == null)
        {
            return;
        }

        // The width grows linearly from 40 by 360 across values 0-100, clamped: 0 gives 40, 50
        // gives 220, and 100 or more gives 400. The height is kept.
        rect.sizeDelta = new Vector2(MIN_PROGRESSBAR_SIZE + 360f*Mathf.Clamp(value/100f, 0f, 1f), rect.sizeDelta.y);
    }

    // слушатель событий
    private void OnStartSceneTransitionEvent(StartSceneTransitionEvent e)
    {
        // Unknown is ignored, and a value outside the enum throws.
        switch (e.State)
        {
            case SceneTransitionState.Unknown:
                break;

            case SceneTransitionState.Showed:
                this.Show(e);
                break;

            case SceneTransitionState.Hided:
                this.Hide(e.Animated, e.EventToRaise);
                break;

            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    // скрывает экран
    private void Hide(bool animated, GameEvent eventToRaise)
    {
        // Fills the gauge and stops any progress or polling tween before the screen goes away.
        SetProgress(100);
        DOTween.Kill(ANIM_PROGRESSBAR);

        if (animated)
        {
            // Starts from fully opaque so the fade always runs its full length. The panel and the
            // blocking layer are switched off only after the fade ends.
            m_canvasGroup.alpha = 1f;

            DOTween
            .Sequence()
            .Append(DOTween.To(() => m_canvasGroup.alpha, x => m_canvasGroup.alpha = x, 0, AnimationLength))
                .AppendCallback(() =>
                {
                    this.ToggleProgressBar(false);
                    m_panel.SetActive(false);
                    blockingLayer.SetActive(false);

                    // SceneTransitionEndedEvent is raised before the caller's event, so its
                    // listeners run first.
                    EventDispatcher.Instance.Raise(new SceneTransitionEndedEvent {State = SceneTransitionState.Hided});
                    if (eventToRaise != null)
                    {
                        EventDispatcher.Instance.Raise(eventToRaise);
                    }
                });
        }
        else
        {
            // Without animation the screen vanishes at once. Only the caller's event is raised,
            // and that happens before the progress bar is reset.
            m_panel.SetActive(false);
            m_canvasGroup.alpha = 0f;

            if (eventToRaise != null)
            {
                EventDispatcher.Instance.Raise(eventToRaise);
            }

            this.ToggleProgressBar(false);
            blockingLayer.SetActive(false);
        }
    }

    // показывает экран
    private void Show(StartSceneTransitionEvent e)
    {
        bool animated = e.Animated;
        GameEvent eventToRaise = e.EventToRaise;

        this.ToggleProgressBar(true);
        this.SetHelp();
        // The blocking layer goes up before any fade begins; Hide takes it down again.
        blockingLayer.SetActive(true);
        if (animated)
        {
            m_panel.SetActive(true);
            m_canvasGroup.alpha = 0f;

            DOTween
                .Sequence()
                .Append(DOTween.To(() => m_canvasGroup.alpha, x => m_canvasGroup.alpha = x, 1, AnimationLength))
                .AppendCallback(() =>
                {
                    // Raised only once the fade-in completes, followed by the caller's event. The
                    // instant path below raises only the caller's event.
                    EventDispatcher.Instance.Raise(new SceneTransitionEndedEvent
                    {
                        State = SceneTransitionState.Showed,
                    });

                    if (eventToRaise != null)
                    {
                        EventDispatcher.Instance.Raise(eventToRaise);
                    }
                });
        }
        else
        {
            m_panel.SetActive(true);
            m_canvasGroup.alpha = 1f;

            if (eventToRaise != null)
            {
                EventDispatcher.Instance.Raise(eventToRaise);
            }
        }
    }

    private void SetHelp()
    {
        Logger.Log("SceneTransition::SetHelp() - currentScene = " + ScenesManager.Instance.CurrentScene);

        // Picks a key with a suffix from 1 to HELP_COUNT - 1. An empty localized string leaves the
        // previous help text in place.
        string message = Localizator.Instance.Get("sceneTransition.help.message" + UnityEngine.Random.Range(1, HELP_COUNT));
        if (!message.Equals(string.Empty))
        {
            m_helpMessage.text = message;
        }
    }
}
