using System.Collections;

namespace Automator
{
    /// <summary>
    /// Sets the saved attempt count of a level's stage; the respawn picks its piece sequence by it,
    /// so the queued placements meet the pieces they were written for.
    /// </summary>
    public class BotActionSetAttemptForLevel : BotActionBase
    {
        private readonly LevelDef m_level;
        private readonly int m_attempt;

        public BotActionSetAttemptForLevel(LevelDef level, int attempt)
        {
            m_level = level;
            m_attempt = attempt;
        }

        protected override IEnumerator Run()
        {
            LevelsController.Instance.SetStageAttempts(m_level.Id, m_level.Stage, m_attempt);
            Complete("Attempt " + m_attempt + " for " + m_level);
            yield break;
        }
    }
}
