/*
 * Draws John's quest state by switching child objects on and off: the caged and released sprites
 * are mutually exclusive, and the flickering overlay is layered on top of them. The two other
 * paths hand their end to the quest: the animated release and the scissors flight each raise
 * ForceFsmTransitionEvent from a callback.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Graphics of the first John quest (JohnLogic): John caged or released, flickering once the
/// quest has started. Releasing live runs the spin effect and forces Released at its end; found
/// scissors fly to John and move the quest on to their dialog.
/// </summary>
public class JohnGraphics : ObjectGraphics
{
    [SerializeField, Header("Sprites")] private GameObject m_notReleased;
    [SerializeField] private GameObject m_released;
    [SerializeField] private GameObject m_flickering;
    [SerializeField, Header("Effects")] private SpinEffect2 m_spinEffect;

    [SerializeField, Header("Scissors flight")] private Transform m_flyStart;
    [SerializeField] private Transform m_flyEnd;

    public void SetGraphicsNotReleased()
    {
        SetReleased(false);
    }

    /// <summary>
    /// Without animation the sprites swap at once and no transition is raised. With animation, the
    /// Released transition is forced from the spin effect's second callback, and the sprites swap
    /// only in its third.
    /// </summary>
    public void SetGraphicsReleased(bool animated)
    {
        if (!animated)
        {
            SetReleased(true);
            return;
        }

        StartZoom();
        m_spinEffect.Run(delegate
        {
        }, delegate
        {
            EventDispatcher.Instance.Raise(new ForceFsmTransitionEvent
            {
                State = new FsmState(FsmStateJohn.Released)
            });
        }, delegate
        {
            SetReleased(true);
        });
    }

    public void SetGraphicsFlickering()
    {
        if (m_flickering != null)
        {
            m_flickering.SetActive(true);
        }
    }

    public void FindScissors()
    {
        // The flight carries one SpecialScissors. The quest moves to HasScissorsAheadOfTimeBuble
        // only in OnComplete, so the state change waits for the flight to end.
        EventDispatcher.Instance.Raise(new StartFlyResourceToObjectEvent
        {
            StartPosition = m_flyStart.position,
            EndPosition = m_flyEnd.position,
            Prices = new List<Price> { new Price { Currency = CurrencyType.SpecialScissors, Amount = 1 } },
            OnComplete = () =>
            {
                EventDispatcher.Instance.Raise(new ForceFsmTransitionEvent
                {
                    State = new FsmState(FsmStateJohn.HasScissorsAheadOfTimeBuble)
                });
            }
        });
    }

    /// <summary>
    /// Missing sprite references are skipped. Flickering is switched off on release but left as it
    /// is for SetReleased(false), so a caged John keeps flickering once SetGraphicsFlickering
    /// turned it on.
    /// </summary>
    private void SetReleased(bool isReleased)
    {
        if (m_notReleased != null)
        {
            m_notReleased.SetActive(!isReleased);
        }

        if (m_released != null)
        {
            m_released.SetActive(isReleased);
        }

        if (isReleased && m_flickering != null)
        {
            m_flickering.SetActive(false);
        }
    }
}
