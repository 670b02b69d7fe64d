/// <summary>
/// Value pair of two FsmState values, From and To.
/// </summary>
public struct FsmIntegrityPair
{
    public FsmState From;
    public FsmState To;
}
