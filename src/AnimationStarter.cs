/*
 * Plays clips on a Unity Animation component using a serialized list of entries, taking the first
 * entry whose StateType matches the request. Show and hide calls copy that entry and pass it to
 * ExecuteState. ExecuteState starts the clip and then either runs the callback at once or passes
 * it to CoroutineExecuter with a delay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AnimationStarter : MonoBehaviour
{
    public enum StateType
    {
        Show,
        Idle,
        Hide,
        Randome
    }
    
    [Serializable]
    private class AnimationState
    {
        [HideInInspector]
        public string name { get { return StateType.ToString(); } }
        public bool ExecuteAfterAnimation = true;
        public float Delay = 0f;
        public StateType StateType;
        public AnimationClip Clip;

        public AnimationState(AnimationState state)
        {
            ExecuteAfterAnimation = state.ExecuteAfterAnimation;
            Delay = state.Delay;
            StateType = state.StateType;
            Clip = state.Clip;
        }
    }

    [SerializeField]
    private Animation m_animation;
    [SerializeField]
    private List<AnimationState> m_clips = null;

    public void TryRandomeSpeed()
    {
        if (m_clips == null || m_clips.Count == 0)
            return;
        // Only the first Randome entry is used. If that entry, its clip or the Animation is
        // missing, the speed is left unchanged.
        AnimationState state = m_clips.FirstOrDefault((t) => t.StateType == StateType.Randome);
        if (m_animation != null && state != null && state.Clip != null)
        {
            float randomeSpeed = UnityEngine.Random.Range(0.8f, 1.2f);
            // The speed is looked up by clip name, so a draw of 1.1 plays that clip 10% faster.
            m_animation[state.Clip.name].speed = randomeSpeed;
        }
    }

    public void ShowWithAnimation(Action callback = null)
    {
        if (m_clips.Count == 0)
            return;

        // An empty list drops the callback, but a list without a Show entry runs it immediately.
        AnimationState state = m_clips.FirstOrDefault((t) => t.StateType == StateType.Show);
        if (state != null) {
            ExecuteState(new AnimationState(state), callback);
        }
        else if (callback != null)
            callback();
    }

    public bool CanHide()
    {
        AnimationState state = m_clips.FirstOrDefault((t) => t.StateType == StateType.Hide);

        // Returns true for any Hide entry, even one without a clip.
        return state != null;
    }

    public void HideWithAnimation(Action callback = null)
    {
        if (m_clips.Count == 0)
            return;

        AnimationState state = m_clips.FirstOrDefault((t) => t.StateType == StateType.Hide);
        // With no Hide entry, the callback is never invoked.
        if (state != null)
            ExecuteState(new AnimationState(state), callback);
    }

    private void ExecuteState(AnimationState state, Action callback)
    {
        if (state != null) {
            bool animExist = state.Clip != null;
            if (animExist) {
                m_animation.Play(state.Clip.name);
            }
            // Here Delay is ignored: a 1.5 s clip gives a 1.5 s delay, and a missing clip gives 0.
            if (state.ExecuteAfterAnimation) {
                CoroutineExecuter.Execute (callback, animExist ? state.Clip.length : 0f);
            }
            else if (state.Delay == 0f) {
                if (callback != null)
                    callback ();
            }
            else {
                CoroutineExecuter.Execute (callback, state.Delay);
              }
            }
        }
    }
