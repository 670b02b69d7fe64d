/*
 * Supplies the horizontal axis to the infinite scroll, with x positions and offsets negated and -1
 * as the axis sign.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfiniteHorizontalScroll : InfiniteScroll
{
    protected override float GetSize(RectTransform item)
    {
        // An item's extent is its layout minimum width plus group spacing, so a minimum width of
        // 100 with spacing 10 gives 110.
        return item.GetComponent<LayoutElement>().minWidth + content.GetComponent<HorizontalLayoutGroup>().spacing;
    }

    protected override float GetDimension(Vector2 vector)
    {
        return vector.x;
    }

    protected override Vector2 GetVector(float value)
    {
        return new Vector2(-value, 0);
    }

    protected override float GetPos(RectTransform item)
    {
        return -item.localPosition.x - content.localPosition.x;
    }

    protected override int OneOrMinusOne()
    {
        return -1;
    }
}
