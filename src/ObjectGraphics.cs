using UnityEngine;

/// <summary>
/// Base of the quest objects' graphics: zooms the map camera onto the object before an animation.
/// </summary>
public class ObjectGraphics : MonoBehaviour
{
    protected virtual void Start()
    {
    }

    protected void StartZoom()
    {
        EventDispatcher.Instance.Raise(new MapZoomToTransformEvent
        {
            Transform = transform
        });
    }
}
