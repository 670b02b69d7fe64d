using System.Collections;

namespace Automator
{
    /// <summary>
    /// Selects the piece of a drag source's region (e.g. the inventory slot with that tag), as a tap
    /// on it does; the next BotActionPlacePieceToCell then places that piece.
    /// </summary>
    public class BotActionTapToPieceDragSource : BotActionBase
    {
        private readonly PieceDragSource m_source;
        private readonly int m_tag;

        public BotActionTapToPieceDragSource(PieceDragSource source, int tag)
        {
            m_source = source;
            m_tag = tag;
        }

        protected override IEnumerator Run()
        {
            EventDispatcher.Instance.Raise(new SelectPieceInRegionEvent { Source = m_source, Tag = m_tag });
            Complete("Tap " + m_source + " " + m_tag);
            yield break;
        }
    }
}
