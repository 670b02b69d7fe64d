/*
 * Drives the map character's visuals between a broken and a fixed look. SetGraphicsBroken shows
 * the broken object and the button groups. SetGraphicsFixed hides the buttons, then either
 * switches straight to the fixed look or, when animated, starts a chain: Fly sends one scissors
 * item from one marker to another, and its completion calls RebuildAnimated. RebuildAnimated runs
 * the spin effect, whose last callback plays the rebuild animation and later moves the state
 * machine on and opens the next level's dialog.
 */
using System.Collections.Generic;
using DG.Tweening;
using Game.Analytics;
using UnityEngine;


public class JohnGraphics2 : ObjectGraphicsType1
{
    [SerializeField, Header("Other")] 
    private Animator m_johnAnimator;
    [SerializeField] 
    private ImageLoader m_headLoader;
    [SerializeField]
    private LevelButton m_levelToOpenAfterRelease;
    
    [SerializeField, Header("Buttons")]
    private GameObject m_buttonsJohn;
    [SerializeField]
    private GameObject m_buttonsBlackSmith;
    
    [SerializeField, Header("Knife flight")]
    private Transform m_flyStart;
    [SerializeField]
    private Transform m_flyEnd;
    
    private void UpdateHeadTexture(bool isHappy)
    {
        string sadTexture = "Map/lj/LJmap_head_sad";
        string happyTexture = "Map/lj/LJmap_head_happy";

        if (isHappy)
        {
            m_headLoader.TexturePath = happyTexture;
        }
        else
        {
            m_headLoader.TexturePath = sadTexture;
        }
    }

    public override void SetGraphicsFixed(FsmState state, bool animated)
    {
        // Clears a pending Idle trigger so it cannot fire after the rebuild trigger set below.
        m_johnAnimator.ResetTrigger("Idle");
        m_buttonsJohn.SetActive(false);
        m_buttonsBlackSmith.SetActive(false);
        if (animated)
        {
            this.Fly();
        }
        else
        {
            m_broken.SetActive(false);
            m_fixed.SetActive(true);
         
            m_johnAnimator.SetTrigger(BuildingAnimationState.Rebuilded.ToString());
        }
    }
    
    private void RebuildAnimated()
    {
        StartZoom();
        UnityEngine.Events.UnityAction a_call = () =>
        {
            this.UpdateHeadTexture(true);
        };
        UnityEngine.Events.UnityAction b_call = () => { };
        
        UnityEngine.Events.UnityAction c_call = () =>
        {
            m_johnAnimator.SetTrigger(BuildingAnimationState.RebuildAnimated.ToString());

            // The state change comes 4 s after the rebuild trigger, leaving that time for the
            // animation.
            DOTween.Sequence().
                AppendInterval(4f).
                AppendCallback(() =>
                {
              
                    EventDispatcher.Instance.Raise(new ForceFsmTransitionEvent
                    {
                        State = new FsmState(FsmStateJohn2.Rebuilded)
                    });
                    
                    // Stored before the release event is raised, so any handler reading the flag
                    // sees true.
                    Config.UserManager.Instance.SetValue("Map/IsHelipadUnlocked", true);
                    EventDispatcher.Instance.Raise(new MapBlockerReleasedEvent());
                    // The dialog opens 0.1 s after the release event, not in the same step.
                    DOTween.Sequence().AppendInterval(0.1f).
                        AppendCallback(() =>
                        {
                            m_levelToOpenAfterRelease.CreateAndShowDialog();
                        });
                });
            
        };
        
        // The first callback switches the head to happy, the second does nothing, and the third
        // starts the rebuild.
        base.m_spinEffect.Run(a_call, b_call ,c_call);
    }

    public override void SetGraphicsBroken(FsmState state, bool animated)
    {
        m_johnAnimator.SetTrigger("Idle");
        m_broken.SetActive(true);
        m_fixed.SetActive(false);
        m_buttonsJohn.SetActive(true);
        // John's buttons always show here, but the blacksmith buttons show only while the state
        // machine is in WantResources.
        m_buttonsBlackSmith.SetActive(m_fsmObject.CurrentState == FsmStateJohn2.WantResources);
    }

    public void Fly()
    {
        EventDispatcher.Instance.Raise(new StartFlyResourceToObjectEvent()
        {
            StartPosition = m_flyStart.transform.position,
            EndPosition = m_flyEnd.transform.position,
            Prices = new List<Price>() { new Price() {Currency = CurrencyType.SpecialScissors, Amount = 1}},
            OnComplete = () =>
            {
                this.RebuildAnimated();
            }
        });
    }
}
