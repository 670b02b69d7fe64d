/*
 * Show and hide animations for the load-level dialog: the main panel drops in from above the
 * screen while the social panel rises from below. UpdateStartPosition must run before
 * StartShowAnimation, since it records the social panel's show position and parks both panels off
 * screen. Each animation invokes the stored completion callback once and clears it, asserting if
 * none was set.
 */
using DG.Tweening;
using Sellevo.Core;
using UnityEngine;
using Logger = Sellevo.Core.Logger;

public class DialogLoadLevelAnimations : DialogGenericStandartAnimations
{
    [SerializeField]
    private RectTransform m_dialogPanel;
    
    [SerializeField]
    private RectTransform m_socialPanel;

    private Vector2 m_socialHidePosition;
    private Vector2 m_socialShowPosition;
    
    public override void StartHideAnimation()
    {
        Vector2 cameraSize = CameraUtils.CameraSizeInPoints();
        Vector2 panelSize = m_dialogPanel.sizeDelta;
        // The target Y is the camera height plus the panel height, e.g. a 960-point camera and a
        // 600-point panel give 1560, above the top edge.
        Vector3 info = new Vector3(0, cameraSize.y + panelSize.y, m_dialogPanel.position.z);
        float duration = 0.4f;
        
        // Waits 0.2 s, then moves over 0.4 s with InBack. The callback waits only for this panel
        // move, while the social panel slides down in parallel.
        DOTween.Sequence()
               .AppendInterval(duration / 2)
               .Append(m_dialogPanel.DOMoveY(info.y, duration).SetEase(Ease.InBack))
               .OnComplete(() =>
                              {
                                  if (m_onCompleteCallback != null)
                                  {
                                      m_onCompleteCallback();
                                      m_onCompleteCallback = null;
                                  }
                                  else
                                  {
                                      Logger.Assert(false, "DialogGenericStandartAnimations::StartHideAnimation() - m_onCompleteCallback = null");
                                  }
                              });
        
        
        m_socialPanel.DOLocalMoveY(m_socialHidePosition.y, duration).SetEase(Ease.InCirc);
    }

    public override void StartShowAnimation()
    {
        // Two independent sequences run here. The panel lands at local Y 0 after
        // DelayStartAnimation, and the social panel starts 0.45 of DurationAnimation later and
        // takes 0.75 of it. Only the social sequence runs the callback, and it ends last, at Delay
        // plus 1.2 durations.
        DOTween.Sequence().AppendInterval( DelayStartAnimation )
               .Append( m_dialogPanel.DOLocalMoveY( 0, DurationAnimation ).SetEase( Ease.OutBack ) );
        
        DOTween.Sequence().AppendInterval( DelayStartAnimation + DurationAnimation * 0.45f )
               .Append( m_socialPanel.DOLocalMoveY( m_socialShowPosition.y, DurationAnimation * 0.75f ).SetEase( Ease.OutCirc ) )
               .OnComplete(() =>
                              {
                                  if (m_onCompleteCallback != null)
                                  {
                                      m_onCompleteCallback();
                                      m_onCompleteCallback = null;
                                  }
                                  else
                                  {
                                      Logger.Assert(false, "DialogGenericStandartAnimations::StartShowAnimation() - m_onCompleteCallback = null");
                                  }
                              });
    }

    public override void UpdateStartPosition()
    {
        Vector2 cameraSize = new Vector2( 0, DialogGeneric2.GetScreenHeight() );
        Vector2 panelSize = m_dialogPanel.sizeDelta;
        Vector3 info = new Vector3(0, cameraSize.y + panelSize.y, m_dialogPanel.position.z);
        m_dialogPanel.position = info;
        
        // The current local position is taken as the show position, so this must run while the
        // social panel sits where it should end up. The hide position is two panel heights lower
        // with X at 0, e.g. show Y -400 with height 150 gives hide Y -700.
        m_socialShowPosition = m_socialPanel.localPosition;
        Vector2 hidePosition = m_socialShowPosition;
        hidePosition.y -= m_socialPanel.sizeDelta.y * 2f;
        hidePosition.x = 0f;
        m_socialHidePosition = hidePosition;
        m_socialPanel.localPosition = m_socialHidePosition;
        
        // World X is then forced to 0, centring the social panel horizontally.
        Vector2 socialPanelInfo = m_socialPanel.position;
        socialPanelInfo.x = 0;
        m_socialPanel.position = socialPanelInfo;
    }
}
