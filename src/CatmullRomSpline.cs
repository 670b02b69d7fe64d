using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A Catmull-Rom curve through the positions of its control points (child transforms listed in
/// m_points); GetPoint(t) walks it from the first point (t = 0) to the last (t = 1).
/// </summary>
public class CatmullRomSpline : MonoBehaviour
{
    [SerializeField] protected List<Transform> m_points = new List<Transform>();

    public List<Transform> Points
    {
        get { return m_points; }
    }

    public Vector3 GetPoint(float t)
    {
        int count = m_points.Count;
        if (count == 0)
        {
            return transform.position;
        }
        if (count == 1)
        {
            return m_points[0].position;
        }

        float scaled = Mathf.Clamp01(t) * (count - 1);
        int segment = Mathf.Min((int)scaled, count - 2);
        float u = scaled - segment;

        Vector3 p0 = m_points[Mathf.Max(segment - 1, 0)].position;
        Vector3 p1 = m_points[segment].position;
        Vector3 p2 = m_points[segment + 1].position;
        Vector3 p3 = m_points[Mathf.Min(segment + 2, count - 1)].position;

        float u2 = u * u;
        float u3 = u2 * u;
        return 0.5f * ((2f * p1) + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u2 + (3f * p1 - p0 - 3f * p2 + p3) * u3);
    }
}
