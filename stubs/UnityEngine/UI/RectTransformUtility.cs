// Stand-in for the Unity engine: UnityEngine.RectTransformUtility, turning a screen point into a point
// in a RectTransform's own space. The screen point becomes a ray (through the camera, or straight
// along +z without one, as for a screen-space overlay canvas) that meets the rectangle's plane.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        /// <summary>
        /// False (and localPoint zero) when the ray runs parallel to the rectangle's plane.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 worldPoint;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out worldPoint))
            {
                return false;
            }
            Vector3 local = rect.InverseTransformPoint(worldPoint);
            localPoint = new Vector2(local.x, local.y);
            return true;
        }

        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            Vector3 origin;
            Vector3 direction;
            if (cam == null)
            {
                origin = new Vector3(screenPoint.x, screenPoint.y, 0f);
                direction = new Vector3(0f, 0f, 1f);
            }
            else
            {
                // Works for both projections: at depth 0 a perspective camera's point is the camera itself.
                origin = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
                direction = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 1f)) - origin;
            }

            Vector3 normal = rect.rotation * new Vector3(0f, 0f, -1f);
            float denominator = Vector3.Dot(direction, normal);
            if (Mathf.Abs(denominator) < 1e-6f)
            {
                return false;
            }
            float distance = Vector3.Dot(rect.position - origin, normal) / denominator;
            worldPoint = origin + direction * distance;
            return true;
        }
    }
}
