/*
 * Extends CatmullRomSpline with a serialized path type, exposed through the PathType property.
 */
using UnityEngine;

public class SpinEffectSpline : CatmullRomSpline
{
    [SerializeField] private SpinEffectSplineType m_pathType;

    public SpinEffectSplineType PathType
    {
        get { return m_pathType; }
        set { m_pathType = value; }
    }
}
