/// <summary>
/// Animator triggers of a highlighted tutorial cell (the names are the trigger names).
/// </summary>
public enum TutorialCellAnimationTrigger
{
    ToSoft,
    ToNormal
}
