/*
 * Slides the map resources panel in or out horizontally in response to ToggleMapResourcesPanel
 * events, and ignores repeated events with the same visibility. On the first toggle, the panel's
 * current x becomes its shown position, and the panel jumps to a start x of 2.7 times the camera
 * size's x. Each toggle then tweens between these two positions.
 */
using System;

using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;

public class ToggleMapResourcesPanel : GameEvent
{
    public bool IsVisible;
}

public class MapPanelResourcesController : MonoBehaviour
{
    private const int ANIMATION_ID = 75238234;

    private bool m_isVisible = false;

    float finalPos = 0;
    float startPos = 0;

    // Use this for initialization
    void Start()
    {
        EventDispatcher.Instance.AddListener<ToggleMapResourcesPanel>(OnToggleMapResourcesPanel);
    }

    void OnDestroy()
    {
        EventDispatcher.Instance.RemoveListener<ToggleMapResourcesPanel>(OnToggleMapResourcesPanel);
    }

    void OnToggleMapResourcesPanel(ToggleMapResourcesPanel e)
    {
        if (m_isVisible == e.IsVisible)
        {
            return;
        }

        m_isVisible = e.IsVisible;
        UpdateState();
    }

    void UpdateState()
    {
        var rt = GetComponent<RectTransform>();
        var ts = CameraUtils.CameraSizeInPoints();

        // A finalPos within 0.001 of zero marks the positions as not yet captured, so the capture
        // happens on the first toggle only.
        if (Math.Abs(finalPos - 0) < 0.001f)
        {
            finalPos = gameObject.transform.position.x;

            startPos = ts.x * 2.7f;

            gameObject.transform.position = new Vector3(startPos, gameObject.transform.position.y, gameObject.transform.position.z);
        }

        // Killing the tween by ANIMATION_ID stops any slide in progress, so a quick second toggle
        // starts from the current position instead of running two tweens at once.
        DOTween.Kill(ANIMATION_ID);
        CascadeOpacity.SetForUi(gameObject, 1f);

        if (m_isVisible)
        {
            // Showing eases out over 0.6 s, while hiding eases in over the same duration.
            rt.DOMoveX(finalPos, 0.6f).SetEase(Ease.OutExpo).SetId(ANIMATION_ID);
        }
        else
        {
            rt.DOMoveX(startPos, 0.6f).SetEase(Ease.InExpo).SetId(ANIMATION_ID);
        }
    }
}
