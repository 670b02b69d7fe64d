using System;
using DG.Tweening;
using UnityEngine;
using Logger = Sellevo.Core.Logger;

/// <summary>
/// The default show and hide of a DialogGeneric2, on the dialog's own object: it slides down from
/// above the screen to its place (Ease.OutBack) and back up (Ease.InBack). Each animation ends by
/// calling, once, the callback the dialog set through OnCompleteCallback.
/// </summary>
public class DialogGenericStandartAnimations : MonoBehaviour
{
    [SerializeField]
    private float m_delayStartAnimation = 0f;

    [SerializeField]
    private float m_durationAnimation = 0.3f;

    protected Action m_onCompleteCallback;

    public Action OnCompleteCallback
    {
        set { m_onCompleteCallback = value; }
    }

    protected float DelayStartAnimation
    {
        get { return m_delayStartAnimation; }
    }

    protected float DurationAnimation
    {
        get { return m_durationAnimation; }
    }

    public virtual void StartShowAnimation()
    {
        DOTween.Sequence()
               .AppendInterval(DelayStartAnimation)
               .Append(transform.DOLocalMoveY(0, DurationAnimation).SetEase(Ease.OutBack))
               .OnComplete(CallOnComplete);
    }

    public virtual void StartHideAnimation()
    {
        transform.DOMoveY(GetHiddenY(), DurationAnimation).SetEase(Ease.InBack).OnComplete(CallOnComplete);
    }

    /// <summary>
    /// Puts the dialog above the screen, where the show starts.
    /// </summary>
    public virtual void UpdateStartPosition()
    {
        Vector3 position = transform.position;
        position.y = GetHiddenY();
        transform.position = position;
    }

    private float GetHiddenY()
    {
        RectTransform rectTransform = transform as RectTransform;
        float height = rectTransform != null ? rectTransform.sizeDelta.y : 0f;
        return DialogGeneric2.GetScreenHeight() + height;
    }

    private void CallOnComplete()
    {
        Action callback = m_onCompleteCallback;
        m_onCompleteCallback = null;
        if (callback != null)
        {
            callback();
        }
        else
        {
            Logger.Assert(false, "DialogGenericStandartAnimations::CallOnComplete() - m_onCompleteCallback = null");
        }
    }
}
