/// <summary>
/// Who speaks in a TextBober bubble; Robin is the default speaker.
/// </summary>
public enum TextBoberEnum
{
    Robin,
    John,
    Sherif,
    Stage
}
