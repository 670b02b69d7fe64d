/// <summary>
/// The finger texture of the tutorial hand: resting, touching, dragging.
/// </summary>
public enum TutorialHandState
{
    Normal,
    Touch,
    Drag
}
