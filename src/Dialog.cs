/// <summary>
/// What is left of the first dialog generation: the duration of a dialog's fade.
/// </summary>
public static class Dialog
{
    public const float InterpolationSpeed = 0.2f;
}
