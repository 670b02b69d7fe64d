using UnityEngine;

/// <summary>
/// Size of the main (orthographic) camera's view in world points: width and height.
/// </summary>
public static class CameraUtils
{
    public static Vector2 CameraSizeInPoints()
    {
        Camera camera = Camera.main;
        if (camera == null)
        {
            return Vector2.zero;
        }

        float height = camera.orthographicSize * 2f;
        return new Vector2(height * camera.aspect, height);
    }
}
