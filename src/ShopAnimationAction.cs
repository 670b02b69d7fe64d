/// <summary>
/// Phases of the bottom panel's shop, sent in ShopAnimationActionEvent.
/// </summary>
public enum ShopAnimationAction
{
    Unknown,
    Showing,
    Showed,
    Hiding,
    Hided
}
