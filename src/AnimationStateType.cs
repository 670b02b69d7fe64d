/// <summary>
/// Six states numbered from zero; None is the default value.
/// </summary>
public enum AnimationStateType
{
	None,
	Idle,
	Action,
	Match,
	Levitation,
	Tip
}
