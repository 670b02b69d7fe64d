/// <summary>
/// Per-stage progress record; Stage is 1-based when built by AddStages.
/// </summary>
public class StageData
{
    public int Stage;
    public bool IsUnlocked;
    public bool IsCompleted;
    public int Attempts;
    public int ScoreRecord;
}
