/*
 * Shows a looping hint hand that moves from StartPoint to FinishPoint, with both shifted by
 * m_offset. It fades in and out and swaps the finger texture at each phase. Dispatcher events
 * drive it: a drag start, a tap while a piece is selected, or a levitation hides it, and a drop or
 * cancel shows it again. While m_isLevitationInProgress is set, drop, cancel and ResetDrag do
 * nothing. Tweens carry one of two ids, so hiding can kill the loop after its fade and showing can
 * cancel any pending kill or reshow. Start registers the listeners and OnDestroy removes them.
 */
using System;
using Assets.Scripts.EventHandling.Events;
using DG.Tweening;
using Sellevo.Core;
using UnityEngine;
using Logger = Sellevo.Core.Logger;

public class TutorialHandController : CommonBehaviour
{
    #region Fields

    /// <summary>
    /// Tag for the looping move sequence built by RunMoveAnimation, used by DOTween.Kill to stop
    /// it.
    /// </summary>
    private const int ANIMATION_ID_MOVE_HAND = 345143256;
    /// <summary>
    /// Tag shared by the delayed kill queued on hide and the delayed reshow queued by ResetDrag, so
    /// one Kill call in RunMoveAnimation cancels both.
    /// </summary>
    private const int ANIMATION_ID_KILL = 345143257;

    [SerializeField] private GameObject m_hand;
    [SerializeField] private Vector2 m_startPoint;
    [SerializeField] private Vector2 m_finishPoint;
    [SerializeField] private SpriteRenderer m_handSprite;
    [SerializeField] private SpriteRenderer m_fingerSprite;
    [SerializeField] private SpriteLoader m_fingerSpriteLoader;

    /// <summary>
    /// Set by LevitatePieceEvent or by a MoveMadeEvent with LevitationStarted, and cleared only by
    /// EndPieceLevitation; while true, the hand stays hidden whatever drag events arrive.
    /// </summary>
    private bool m_isLevitationInProgress;

    /// <summary>
    /// Added to the start and finish points to get world positions; for example, StartPoint (10,
    /// 20) gives from = (100, -80, -8.5).
    /// </summary>
    private readonly Vector3 m_offset = new Vector3(90, -100, -8.5f);

    #endregion

    #region Properties

    /// <summary>
    /// Read only when RunMoveAnimation builds a loop, so a new value takes effect on the next show,
    /// not on a loop already running.
    /// </summary>
    public Vector2 StartPoint
    {
        get { return m_startPoint; }
        set { m_startPoint = value; }
    }

    public Vector2 FinishPoint
    {
        get { return m_finishPoint; }
        set { m_finishPoint = value; }
    }

    #endregion

    #region Methods

    #region Start
    private void Start()
    {
        EventDispatcher.Instance.AddListener<PieceDragStartEvent>(OnPieceDragStartEvent);
        EventDispatcher.Instance.AddListener<PieceDragDropEvent>(OnPieceDragDropEvent);
        EventDispatcher.Instance.AddListener<PieceDragCancelEvent>(OnPieceDragCancelEvent);
        EventDispatcher.Instance.AddListener<TapGameBoardWhenPieceSelectedEvent>(OnTapGameBoardWhenPieceSelectedEvent);
        EventDispatcher.Instance.AddListener<ResetDragSourcesEvent>(OnResetDragSourcesEvent);
        EventDispatcher.Instance.AddListener<MoveMadeEvent>(OnMoveMadeEvent);
        EventDispatcher.Instance.AddListener<LevitatePieceEvent>(OnLevitatePieceEvent);
        EventDispatcher.Instance.AddListener<EndPieceLevitation>(OnEndPieceLevitation);
        transform.position = m_offset;
    }
    #endregion

    #region OnDestroy
    private void OnDestroy()
    {
        EventDispatcher.Instance.RemoveListener<PieceDragStartEvent>(OnPieceDragStartEvent);
        EventDispatcher.Instance.RemoveListener<PieceDragDropEvent>(OnPieceDragDropEvent);
        EventDispatcher.Instance.RemoveListener<PieceDragCancelEvent>(OnPieceDragCancelEvent);
        EventDispatcher.Instance.RemoveListener<TapGameBoardWhenPieceSelectedEvent>(OnTapGameBoardWhenPieceSelectedEvent);
        EventDispatcher.Instance.RemoveListener<ResetDragSourcesEvent>(OnResetDragSourcesEvent);
        EventDispatcher.Instance.RemoveListener<LevitatePieceEvent>(OnLevitatePieceEvent);
        EventDispatcher.Instance.RemoveListener<EndPieceLevitation>(OnEndPieceLevitation);
        EventDispatcher.Instance.RemoveListener<MoveMadeEvent>(OnMoveMadeEvent);
    }
    #endregion

    #region OnEndPieceLevitation
    private void OnEndPieceLevitation(EndPieceLevitation e)
    {
        m_isLevitationInProgress = false;
    }
    #endregion

    #region OnMoveMadeEvent
    private void OnMoveMadeEvent(MoveMadeEvent e)
    {
        if (e.LevitationStarted)
        {
            m_isLevitationInProgress = true;
            HideHand();
        }
    }
    #endregion

    #region OnLevitatePieceEvent
    private void OnLevitatePieceEvent(LevitatePieceEvent e)
    {
        m_isLevitationInProgress = true;
        HideHand();
    }
    #endregion

    #region OnPieceDragDropEvent
    private void OnPieceDragDropEvent(PieceDragDropEvent e)
    {
        // A drop during levitation is ignored, so the hand stays hidden until EndPieceLevitation
        // arrives and some later event shows it.
        if (m_isLevitationInProgress)
            return;

        ShowHand();
    }
    #endregion

    #region OnPieceDragCancelEvent
    private void OnPieceDragCancelEvent(PieceDragCancelEvent e)
    {
        if (m_isLevitationInProgress)
            return;

        // A cancel from the shop or inventory hides the hand now and reshows it 0.01 s later
        // through ResetDrag; any other source reshows at once.
        if (e.Source == PieceDragSource.Shop ||
            e.Source == PieceDragSource.Inventory)
        {
            HideHand();
            ResetDrag();
            return;
        }
        ShowHand();
    }
    #endregion

    #region OnResetDragSourcesEvent
    private void OnResetDragSourcesEvent(ResetDragSourcesEvent e)
    {
        ResetDrag();
    }
    #endregion

    #region OnPieceDragStartEvent
    private void OnPieceDragStartEvent(PieceDragStartEvent e)
    {
        HideHand();
    }
    #endregion

    #region OnTapGameBoardWhenPieceSelectedEvent
    private void OnTapGameBoardWhenPieceSelectedEvent(TapGameBoardWhenPieceSelectedEvent e)
    {
        HideHand();
    }
    #endregion

    #region ToggleTexture
    /// <summary>
    /// Maps each state to a texture path on the finger loader; a value outside the three cases
    /// throws ArgumentOutOfRangeException.
    /// </summary>
    private void ToggleTexture(TutorialHandState state)
    {
        switch (state)
        {
            case TutorialHandState.Normal:
                m_fingerSpriteLoader.TexturePath = "Tutorial/Finger";
                break;
            case TutorialHandState.Touch:
                m_fingerSpriteLoader.TexturePath = "Tutorial/FingerClick";
                break;
            case TutorialHandState.Drag:
                m_fingerSpriteLoader.TexturePath = "Tutorial/FingerDrag";
                break;
            default:
                throw new ArgumentOutOfRangeException("state");
        }
    }
    #endregion

    #region ToggleHandVisibility
    private void ToggleHandVisibility(bool isVisible)
    {
        // While the object is inactive, show and hide do nothing, so a Disable call makes every
        // event handler here a no-op.
        if (!gameObject.activeSelf)
        {
            return;
        }

        Logger.Log("ToggleHandVisibility: " + isVisible);

        // Showing rebuilds the loop from the start point, then fades the sprite renderers' colour
        // in over 0.2 s.
        if (isVisible)
        {
            RunMoveAnimation();
            m_handSprite.DOFade(1, 0.2f);
            m_fingerSprite.DOFade(1, 0.2f);
            return;
        }

        m_handSprite.DOFade(0, 0.1f);
        m_fingerSprite.DOFade(0, 0.1f);

        // The loop is killed 0.1 s later, once the fade has finished; passing true completes it
        // before the kill. The delay is tagged with the kill id, so a show that comes first
        // cancels it.
        DOTween.Sequence().PrependInterval(0.1f).SetId(ANIMATION_ID_KILL).OnComplete(() =>
        {
            DOTween.Kill(ANIMATION_ID_MOVE_HAND, true);
        });

        return;
    }
    #endregion

    #region ResetDrag
    public void ResetDrag()
    {
        if (m_isLevitationInProgress)
            return;

        // Each call queues its own reshow. The first one to run calls RunMoveAnimation, which
        // kills every other pending reshow through the shared kill id, so only one loop starts.
        DOTween.Sequence()
            .SetId(ANIMATION_ID_KILL)
            .AppendInterval(0.01f)
            .AppendCallback(() =>
            {
                ShowHand();
            });
    }
    #endregion

    #region HideHand
    public void HideHand()
    {
        ToggleHandVisibility(false);
    }
    #endregion

    #region ShowHand
    public void ShowHand()
    {
        Logger.Log("ShowHand");
        ToggleHandVisibility(true);
    }
    #endregion

    #region RunMoveAnimation
    private void RunMoveAnimation()
    {
        // Cancels any pending hide kill or delayed reshow so it cannot stop the loop that is about
        // to start, then stops any loop already running so only one loop exists.
        DOTween.Kill(ANIMATION_ID_KILL);
        DOTween.Kill(ANIMATION_ID_MOVE_HAND);

        ToggleTexture(TutorialHandState.Normal);

        // Both ends use the offset's z of -8.5 here, but every move inside the loop forces z to
        // -17.
        var from = m_offset + new Vector3(m_startPoint.x, m_startPoint.y);
        var to = m_offset + new Vector3(m_finishPoint.x, m_finishPoint.y);

        m_hand.transform.position = from;

        Color alpha0 = new Color(1, 1, 1, 0);
        // Starts both materials fully transparent, so the first frame of the loop does not flash
        // the hand before its fade-in.
        m_handSprite.material.color = alpha0;
        m_fingerSprite.material.color = alpha0;


        // Each cycle lasts 1.6 s: 0.1 s fade-in, 0.1 s hold, 1 s move, 0.1 s hold, 0.2 s fade-out
        // and 0.1 s off-screen at (10000, 10000). int.MaxValue loops make it repeat until it is
        // killed by id.
        DOTween.Sequence()
                .SetLoops(int.MaxValue)
                .SetId(ANIMATION_ID_MOVE_HAND)
                .Append(m_hand.transform.DOMove(new Vector3(from.x, from.y, -17), 0))
                .AppendCallback(() => { ToggleTexture(TutorialHandState.Touch); })
                .Append(DOTween.To(
                  () => m_handSprite.material.color,
                  x => m_fingerSprite.material.color = m_handSprite.material.color = x,
                  new Color(1f, 1f, 1f, 1f),
                  0.1f))
                .AppendInterval(0.1f)
                .AppendCallback(() => { ToggleTexture(TutorialHandState.Drag); })
                .Append(m_hand.transform.DOMove(new Vector3(to.x, to.y, -17), 1f).SetEase(Ease.InSine))
                .AppendCallback(() => { ToggleTexture(TutorialHandState.Normal); })
                .AppendInterval(0.1f)
                .Append(DOTween.To(
                  () => m_handSprite.material.color,
                  x => m_fingerSprite.material.color = m_handSprite.material.color = x,
                  alpha0,
                  0.2f))
                .Append(m_hand.transform.DOMove(new Vector3(10000, 10000, -17), 0))
                .AppendInterval(0.1f);
    }
    #endregion

    #region Disable
    public void Disable()
    {
        // Deactivating the object makes ToggleHandVisibility return early. A tween already running
        // is not stopped by this call.
        gameObject.SetActive(false);
    }
    #endregion

    #region Enable
    public void Enable()
    {
        gameObject.SetActive(true);
    }
    #endregion
    
    #endregion
}
