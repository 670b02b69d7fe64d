using UnityEngine;

/// <summary>
/// Works around a Unity 5.2 bug: a nested Canvas with its own sorting loses it when it is
/// re-enabled or moved under another canvas. The sorting it had when it started is put back each
/// time it is enabled.
/// </summary>
[RequireComponent(typeof(Canvas))]
public class Canvas52BugWorkarround : MonoBehaviour
{
    private Canvas m_canvas;
    private bool m_overrideSorting;
    private string m_sortingLayerName;
    private int m_sortingOrder;

    private void Start()
    {
        m_canvas = GetComponent<Canvas>();
        m_overrideSorting = m_canvas.overrideSorting;
        m_sortingLayerName = m_canvas.sortingLayerName;
        m_sortingOrder = m_canvas.sortingOrder;
    }

    private void OnEnable()
    {
        if (m_canvas == null)
        {
            return;
        }
        m_canvas.overrideSorting = m_overrideSorting;
        m_canvas.sortingLayerName = m_sortingLayerName;
        m_canvas.sortingOrder = m_sortingOrder;
    }
}
