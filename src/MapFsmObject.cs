using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Base of the quest objects' logic (the IFsmAgent of an FsmObject). It draws the object for its
/// state through the subclass and shows the content the scene attached for that state: speech
/// bubbles (IMapBober), dialogs (MapDialogDef), level highlights (LevelsHighlighter) and goal
/// bubbles (MapObjectTarget). A transition without completion actions reaches the agent through
/// OnTransition, which the transition's UnityEvent is bound to in the scene.
/// </summary>
[RequireComponent(typeof(FsmObject))]
public abstract class MapFsmObject : MonoBehaviour, IFsmAgent
{
    protected FsmObject m_fsmObject;
    protected FsmState m_currentGraphicsState = FsmState.None;

    private readonly List<LevelsHighlighter> m_highlighted = new List<LevelsHighlighter>();
    private bool m_isDialogVisible;

    public FsmObject FsmObject
    {
        get { return m_fsmObject; }
    }

    protected virtual void Awake()
    {
        m_fsmObject = GetComponent<FsmObject>();

        EventDispatcher.Instance.AddListener<ShowFsmObjectsCurrentBubbleEvent>(OnShowFsmObjectsCurrentBubbleEvent);
        EventDispatcher.Instance.AddListener<HighlightFsmObjectsCurrentLevelsEvent>(OnHighlightFsmObjectsCurrentLevelsEvent);
        EventDispatcher.Instance.AddListener<FsmTransitionCompletedEvent>(OnFsmTransitionCompletedEvent);
        EventDispatcher.Instance.AddListener<ToggleMapDialogEvent>(OnToggleMapDialogEvent);
    }

    protected virtual void OnDestroy()
    {
        EventDispatcher.Instance.RemoveListener<ShowFsmObjectsCurrentBubbleEvent>(OnShowFsmObjectsCurrentBubbleEvent);
        EventDispatcher.Instance.RemoveListener<HighlightFsmObjectsCurrentLevelsEvent>(OnHighlightFsmObjectsCurrentLevelsEvent);
        EventDispatcher.Instance.RemoveListener<FsmTransitionCompletedEvent>(OnFsmTransitionCompletedEvent);
        EventDispatcher.Instance.RemoveListener<ToggleMapDialogEvent>(OnToggleMapDialogEvent);
    }

    /// <summary>
    /// Bound in the scene to FsmTransition's UnityEvent: the transition is being performed live.
    /// </summary>
    public void OnTransition(FsmTransition transition)
    {
        ChangeState(false, transition);
    }

    /// <summary>
    /// Draws the state reached (UpdateGraphics); a live change (not loading) then completes the
    /// transition and shows what the scene attached to that state.
    /// </summary>
    public virtual void ChangeState(bool isLoading, FsmTransition transition)
    {
        FsmState newState = transition != null ? transition.StateTo : m_fsmObject.CurrentState;
        UpdateGraphics(newState, !isLoading);

        if (!isLoading)
        {
            CompleteTransition(transition);
            ShowContentIfStillIn(newState);
        }

        UpdateTargetBubleStateIfExists();
        UpdateMapObjectQuestButtonIfExists();
    }

    /// <summary>
    /// Called before the first ChangeState(true, null) of a map visit: nothing is drawn yet.
    /// </summary>
    public virtual void Reset()
    {
        m_currentGraphicsState = FsmState.None;
        m_highlighted.Clear();
    }

    /// <summary>
    /// A tap on the object: its dialog for the current state, else its speech bubble, else the
    /// levels it wants played.
    /// </summary>
    public virtual void OnClick()
    {
        if (ShowDialogForCurrentStateIfExists(false))
        {
            return;
        }

        if (ShowBoberForCurrentStateIfExists())
        {
            return;
        }

        HighlightLevelsForCurrentStateIfExists(true, false);
    }

    /// <summary>
    /// Draws the object for a state (animated when reached live): from ChangeState, and for the
    /// current state after a transition completed without this agent (one with completion actions).
    /// Nothing here; the hand-written logics (JohnLogic, BeekeeperLogic) draw in their own
    /// ChangeState only, through their own private UpdateGraphics.
    /// </summary>
    protected virtual void UpdateGraphics(FsmState newState, bool animated)
    {
    }

    /// <summary>
    /// Records newState as the state drawn; false when it already was (nothing to redraw).
    /// </summary>
    protected bool ChangeGraphicsState(FsmState newState)
    {
        if (m_currentGraphicsState == newState)
        {
            return false;
        }

        m_currentGraphicsState = newState;
        return true;
    }

    protected void CompleteTransition(FsmTransition transition)
    {
        if (transition != null)
        {
            transition.Complete();
        }
    }

    /// <summary>
    /// Shows the content for a state entered live, unless completing the transition already
    /// stepped the object further (the next state's agent call showed its own).
    /// </summary>
    protected void ShowContentIfStillIn(FsmState state)
    {
        if (m_fsmObject.CurrentState != state)
        {
            return;
        }

        if (!ShowDialogForCurrentStateIfExists(false))
        {
            ShowBoberForCurrentStateIfExists();
        }
    }

    public bool ShowBoberForCurrentStateIfExists()
    {
        FsmState current = m_fsmObject.CurrentState;
        IMapBober bober = GetComponents<IMapBober>().FirstOrDefault(e => e.State == current);
        if (bober == null)
        {
            return false;
        }

        bober.Show();
        return true;
    }

    /// <summary>
    /// Opens the first dialog whose affected states hold the current one; on load only dialogs
    /// allowed on load. Nothing opens while this object's dialog is already on screen.
    /// </summary>
    public bool ShowDialogForCurrentStateIfExists(bool isLoading)
    {
        if (m_isDialogVisible)
        {
            return false;
        }

        FsmState current = m_fsmObject.CurrentState;
        MapDialogDef dialog = GetComponents<MapDialogDef>().FirstOrDefault(e =>
            e.AffectedStates != null && e.AffectedStates.Any(s => s == current) && (!isLoading || e.AllowOnLoad));
        if (dialog == null)
        {
            return false;
        }

        m_isDialogVisible = true;
        dialog.Show();
        return true;
    }

    /// <summary>
    /// Highlights the levels of every highlighter meant for the current state and clears the ones
    /// this object highlighted for an earlier state.
    /// </summary>
    public void HighlightLevelsForCurrentStateIfExists(bool animated, bool noScroll)
    {
        FsmState current = m_fsmObject.CurrentState;
        foreach (LevelsHighlighter highlighter in GetComponents<LevelsHighlighter>())
        {
            bool affected = highlighter.AffectedStates != null && highlighter.AffectedStates.Any(s => s == current);
            if (affected)
            {
                highlighter.Highlight(animated, noScroll);
                if (!m_highlighted.Contains(highlighter))
                {
                    m_highlighted.Add(highlighter);
                }
            }
            else if (m_highlighted.Remove(highlighter))
            {
                highlighter.ClearHighlight(animated);
            }
        }
    }

    public void UpdateTargetBubleStateIfExists()
    {
        foreach (MapObjectTarget target in GetComponents<MapObjectTarget>())
        {
            target.UpdateState();
        }
    }

    /// <summary>
    /// Refreshes the PriceContainer targets shown on the object's quest button: the goal bubbles
    /// listen to the same state, so they are refreshed together.
    /// </summary>
    public void UpdateMapObjectQuestButtonIfExists()
    {
        foreach (BubbleTargetsFull bubble in GetComponentsInChildren<BubbleTargetsFull>())
        {
            bubble.Refresh();
        }
    }

    private void OnShowFsmObjectsCurrentBubbleEvent(ShowFsmObjectsCurrentBubbleEvent e)
    {
        ShowDialogForCurrentStateIfExists(true);
    }

    private void OnHighlightFsmObjectsCurrentLevelsEvent(HighlightFsmObjectsCurrentLevelsEvent e)
    {
        HighlightLevelsForCurrentStateIfExists(e.Animated, e.NoScroll);
    }

    private void OnToggleMapDialogEvent(ToggleMapDialogEvent e)
    {
        if (e.Owner == gameObject)
        {
            m_isDialogVisible = e.IsDialogVisible;
        }
    }

    /// <summary>
    /// A transition with completion actions is completed at once by FsmTransition, which then asks
    /// for each action through this event.
    /// </summary>
    private void OnFsmTransitionCompletedEvent(FsmTransitionCompletedEvent e)
    {
        if (e.Transition == null || e.Transition.FsmObject != m_fsmObject)
        {
            return;
        }

        UpdateGraphics(m_fsmObject.CurrentState, true);

        switch (e.OnCompletedAction)
        {
            case FsmTransitionOnCompletedAction.ShowBober:
                ShowBoberForCurrentStateIfExists();
                break;
            case FsmTransitionOnCompletedAction.ShowDialog:
                ShowDialogForCurrentStateIfExists(false);
                break;
            case FsmTransitionOnCompletedAction.HighlightLevel:
                HighlightLevelsForCurrentStateIfExists(true, false);
                break;
            case FsmTransitionOnCompletedAction.ShowTarget:
                UpdateTargetBubleStateIfExists();
                break;
            case FsmTransitionOnCompletedAction.ReleaseMapBlocker:
                EventDispatcher.Instance.Raise(new MapBlockerReleasedEvent());
                break;
        }
    }
}
