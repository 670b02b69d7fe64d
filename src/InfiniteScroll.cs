using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A ScrollRect whose items go round: an item scrolled out past the start is moved after the last one,
/// and when the start comes into view the last item is moved before the first. The subclasses give the
/// axis: GetVector(d) is the content's move when scrolling forward by d, GetDimension(v) the part of v
/// along the axis, OneOrMinusOne its sign (so GetDimension(v) * OneOrMinusOne() is how far v goes
/// forward), GetPos(item) how far the item has gone past the start and GetSize(item) its step.
/// </summary>
public abstract class InfiniteScroll : ScrollRect
{
    private Vector2 m_lastContentPosition;

    protected abstract float GetSize(RectTransform item);

    protected abstract float GetDimension(Vector2 vector);

    protected abstract Vector2 GetVector(float value);

    protected abstract float GetPos(RectTransform item);

    protected abstract int OneOrMinusOne();

    protected virtual void LateUpdate()
    {
        if (content == null || content.childCount < 2)
        {
            return;
        }

        float forward = GetDimension(content.anchoredPosition - m_lastContentPosition) * OneOrMinusOne();
        m_lastContentPosition = content.anchoredPosition;

        RectTransform first = (RectTransform)content.GetChild(0);
        RectTransform last = (RectTransform)content.GetChild(content.childCount - 1);
        if (forward > 0 && GetPos(first) > GetSize(first))
        {
            first.localPosition = last.localPosition - (Vector3)GetVector(GetSize(last));
            first.SetSiblingIndex(content.childCount - 1);
        }
        else if (forward < 0 && GetPos(first) < 0)
        {
            last.localPosition = first.localPosition + (Vector3)GetVector(GetSize(last));
            last.SetSiblingIndex(0);
        }
    }
}
