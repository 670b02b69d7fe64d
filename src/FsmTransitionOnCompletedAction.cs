/// <summary>
/// Six actions numbered from zero, None being the default.
/// </summary>
public enum FsmTransitionOnCompletedAction
{
    None,
    ShowBober,
    ShowDialog,
    HighlightLevel,
    ShowTarget,
    ReleaseMapBlocker
}
