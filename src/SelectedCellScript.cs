/*
 * Fades a selected-cell sprite in or out on request, ignoring requests that match the current
 * state and replacing any unfinished fade.
 */
using DG.Tweening;
using UnityEngine;

public class SelectedCellScript : MonoBehaviour
{
    private const float ANIMATION_LENGTH_SHOW = 0.25f;
    private const float ANIMATION_LENGTH_HIDE = 0.2f;
    private AnimationCellTypeEnum m_animationCellType;
    [SerializeField] private SpriteRenderer m_spriteRenderer;
    private object m_UniqueId;

    public AnimationCellTypeEnum AnimationCellType
    {
        get { return m_animationCellType; }
        set { m_animationCellType = value; }
    }

    private void Start()
    {
        // Per-instance tween id, used to kill this cell's previous sequence.
        m_UniqueId = UniqueAnimationId.Get();
    }

    public void SetAlphaForActiveCell(SelectedCellAnimationDef def)
    {
        // When the state already matches, the callback in def is not invoked.
        if (m_animationCellType == def.AnimationType) { return; }   //If this cell already have needed alpha(visible/not visible)
        AnimationCellType = def.AnimationType;
        float duration = def.AnimationType == AnimationCellTypeEnum.Show ? ANIMATION_LENGTH_SHOW : ANIMATION_LENGTH_HIDE;
        float alpha = def.AnimationType == AnimationCellTypeEnum.Show ? 1 : 0;
        // Killing by id lets a hide interrupt a show: show takes 0.25 s to alpha 1 and hide takes
        // 0.2 s to alpha 0.
        DOTween.Kill(m_UniqueId);
        DOTween.Sequence().SetId(m_UniqueId).Append(m_spriteRenderer.DOFade(alpha, duration))
               .AppendCallback(def.Callback);
    }
}
