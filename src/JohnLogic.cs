/*
 * Maps the state machine of the map character to graphics and follow-up UI. ChangeState is the
 * entry point. It takes the target state from the transition, or the current state when no
 * transition is given, and refreshes graphics through UpdateGraphics. Unless the game is loading,
 * it then completes the transition and shows the bubble, dialog, level highlight or scissors
 * search tied to that state. Clicks and the scissors dialog buttons never set a state directly;
 * they raise ForceFsmTransitionEvent instead.
 */
using DG.Tweening;
using Spine.Unity;
using UnityEngine;

public class JohnLogic : MapFsmObject
{
    /// <summary>
    /// Assigned only in Start, so ChangeState relies on Start having run first.
    /// </summary>
    private JohnGraphics m_johnGraphics;

    [SerializeField]
    private LevelButton m_levelToOpenAfterRelease;

    private void Start()
    {
        m_johnGraphics = GetComponent<JohnGraphics>();
    }

    private void Update()
    {
    }

    public override void ChangeState(bool isLoading, FsmTransition transition)
    {
        var newState = transition != null ? transition.StateTo : m_fsmObject.CurrentState;
        UpdateGraphics(newState, !isLoading);

        // While loading, no transition is completed and no dialog, bubble or highlight is shown;
        // only the graphics and the two indicators below are refreshed.
        if (!isLoading)
        {
            if (newState == FsmStateJohn.AskScissorsBober)
            {
                CompleteTransition(transition);
                ShowBoberForCurrentStateIfExists();
            }
            else if (newState == FsmStateJohn.AskScissorsBuble)
            {
                CompleteTransition(transition);
                ShowDialogForCurrentStateIfExists(false);
            }
            else if (newState == FsmStateJohn.AskScissorsBober2)
            {
                CompleteTransition(transition);
                ShowBoberForCurrentStateIfExists();
            }
            else if (newState == FsmStateJohn.WantScissors)
            {
                CompleteTransition(transition);
                this.HighlightLevelsForCurrentStateIfExists(true, false);
            }
            else if (newState == FsmStateJohn.HasScissorsAheadOfTime)
            {
                CompleteTransition(transition);
                m_johnGraphics.FindScissors();
            }
            else if (newState == FsmStateJohn.HasScissorsAheadOfTimeBuble)
            {
                CompleteTransition(transition);
                ShowDialogForCurrentStateIfExists(false);
            }
            else if (newState == FsmStateJohn.HasScissorsAheadOfTimeBober)
            {
                CompleteTransition(transition);
                ShowBoberForCurrentStateIfExists();
            }
            else if (newState == FsmStateJohn.HasScissors)
            {
                CompleteTransition(transition);
                ShowDialogForCurrentStateIfExists(false);
            }
            else if (newState == FsmStateJohn.Released)
            {
                // The helipad flag is saved before the transition completes and the release event
                // is raised, so both happen with it already stored.
                Config.UserManager.Instance.SetValue("Map/IsHelipadUnlocked", true);
                CompleteTransition(transition);
                EventDispatcher.Instance.Raise(new MapBlockerReleasedEvent());
                // The level dialog opens 0.1 s after the release event.
                DOTween.Sequence().AppendInterval(0.1f).
                AppendCallback(() =>
                {
                    m_levelToOpenAfterRelease.CreateAndShowDialog();
                });
            }
            else
            {
                CompleteTransition(transition);
            }
        }

        // These two run in every case, whether loading or not.
        UpdateTargetBubleStateIfExists();
        UpdateMapObjectQuestButtonIfExists();
    }

    private void UpdateGraphics(FsmState newState, bool animated)
    {
        // Repeated calls with the same state do nothing, so an unchanged state never replays an
        // animation.
        if (m_currentGraphicsState != newState)
        {
            m_currentGraphicsState = newState;

            var enumInt = m_currentGraphicsState.ToEnumInt();
            // States numbered 9 and up get the released look, and lower ones get the unreleased
            // look.
            var releaseEnumState = 9;
            if (enumInt >= releaseEnumState)
            {
                // Only a live move into Releasing animates; loading a saved Releasing state, or
                // reaching any later state, jumps straight to the result.
                m_johnGraphics.SetGraphicsReleased(animated && newState == FsmStateJohn.Releasing);
            }
            else
            {
                m_johnGraphics.SetGraphicsNotReleased();
            }

            // Flickering is added for every state except the one numbered 0, on top of either
            // look.
            if (enumInt >= 1)
            {
                m_johnGraphics.SetGraphicsFlickering();
            }
        }
    }

    public override void OnClick()
    {
        // Both special cases apply only while "13" is the last unlocked level id; otherwise the
        // click goes to the base handler.
        if (m_fsmObject.CurrentState == FsmStateJohn.Hi &&
            LevelsController.Instance.GetLastUnlockedLevelId() == "13")
        {
            EventDispatcher.Instance.Raise(new ForceFsmTransitionEvent
            {
                State = new FsmState(FsmStateJohn.AskScissorsBober)
            });
        }
        else
        if (m_fsmObject.CurrentState == FsmStateJohn.HasScissorsAheadOfTimeBuble &&
            LevelsController.Instance.GetLastUnlockedLevelId() == "13")
        {
            EventDispatcher.Instance.Raise(new ForceFsmTransitionEvent
            {
                State = new FsmState(FsmStateJohn.HasScissors)
            });
        }
        else 
        {
            base.OnClick();
        }
    }

    public void OnWantScissorsOk()
    {
        EventDispatcher.Instance.Raise(new ForceFsmTransitionEvent
        {
            State = new FsmState(FsmStateJohn.Releasing)
        });
    }

    public void OnWantScissorsCancel()
    {
        // Cancelling from the bubble question moves on to AskScissorsBober2, and cancelling from
        // any other state only highlights the levels again.
        if (m_fsmObject.CurrentState == FsmStateJohn.AskScissorsBuble)
        {
            EventDispatcher.Instance.Raise(new ForceFsmTransitionEvent
            {
                State = new FsmState(FsmStateJohn.AskScissorsBober2)
            });
        }
        else
        {
            this.HighlightLevelsForCurrentStateIfExists(true, false);
        }
    }
}
