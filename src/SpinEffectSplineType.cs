/// <summary>
/// Which path of the spin effect a SpinEffectSpline draws: the items' orbit or their collapse
/// into the centre.
/// </summary>
public enum SpinEffectSplineType
{
    Orbit,
    Collapse
}
