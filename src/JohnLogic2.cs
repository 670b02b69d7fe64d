/// <summary>
/// Overrides cancelling of the resource request: from BlackSmithOffer it forces WantResources and
/// redraws the broken look at once, casting m_graphics to JohnGraphics2; from any other state it
/// highlights levels.
/// </summary>
public class JohnLogic2 : ObjectLogicType1
{
    public override void OnWantResourcesCancel()
    {
        if (m_fsmObject.CurrentState == FsmStateJohn2.BlackSmithOffer)
        {
            EventDispatcher.Instance.Raise(new ForceFsmTransitionEvent
            {
                State = new FsmState(FsmStateJohn2.WantResources)
            });
            
            ((JohnGraphics2)m_graphics).SetGraphicsBroken(base.m_fsmObject.CurrentState, false);
        }
        else
        {
            HighlightLevelsForCurrentStateIfExists(true, false);
        }
    }
}
