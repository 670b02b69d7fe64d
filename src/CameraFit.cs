using UnityEngine;

/// <summary>
/// Fits an orthographic camera to a design size in world units (one unit per design pixel).
/// </summary>
public static class CameraFit
{
    /// <summary>
    /// The orthographic size that shows the whole design area on the current screen: its height,
    /// or its width when the screen is narrower than the design.
    /// </summary>
    public static float CalculateOrtho(Vector2 designSize)
    {
        float screenAspect = (float)Screen.width / Screen.height;
        float designAspect = designSize.x / designSize.y;
        float halfHeight = designSize.y / 2f;
        return screenAspect >= designAspect ? halfHeight : halfHeight * designAspect / screenAspect;
    }
}
