/*
 * Holds at most one piece in a screen region and lets the player tap it to select it or drag it
 * out, then sends it home. A touch that moves more than a few units from where it began becomes a
 * drag, and the piece follows above the finger. Releasing raises a drop event, while a touch that
 * never became a drag raises a cancel event and selects the piece. Regions coordinate selection
 * only through EventDispatcher events filtered by drag source and tag, so at most one region keeps
 * a piece selected. Start registers every listener and OnDestroy removes the same set, so the two
 * lists must change together.
 */
using System;
using System.Linq;
using DG.Tweening;
using UnityEngine.UI;
using DG.Tweening.Plugins.Options;

public class RegionForPiece : CommonBehaviour
{
    /// <summary>
    /// Compared with a strict greater-than against the distance from the touch start, so a move of
    /// exactly 5 units is still treated as a tap.
    /// </summary>
    private const float TOUCH_MOVE_SENSITIVITY = 5f;
    /// <summary>
    /// Jump runs only when the MovesLimit mission's current value equals MOVES_FIRST or
    /// MOVES_SECOND.
    /// </summary>
    private const int MOVES_FIRST = 7;
    private const int MOVES_SECOND = 3;

    /// <summary>
    /// Used for the return-home tween, the shine fade-out, and as the upper bound of Jump's random
    /// delay.
    /// </summary>
    protected const float DURATION_MOVE_HOME = 0.3f;

    private TutorialArrow m_arrow;

    /// <summary>
    /// Instance fields, so each region gets its own ids, which are passed to DOTween SetId and Kill
    /// to stop one kind of tween on this region only.
    /// </summary>
    protected readonly object ANIMATION_ID_SHINE = UniqueAnimationId.Get();
    protected readonly UnityEngine.Vector3 DEFAULT_PIECE_POSITION = new UnityEngine.Vector3(0, 0, -8f);
    readonly private object ANIMATION_ID_CANT_PLACE = UniqueAnimationId.Get();
    readonly private object ANIMATION_ID_TOGGLE = UniqueAnimationId.Get();
    readonly private object ANIMATION_ARROW_ID = UniqueAnimationId.Get();

    [UnityEngine.SerializeField]
    protected float m_pieceScale = 1f;

    /// <summary>
    /// Piece in this region
    /// </summary>
    protected Piece m_piece;

    // Reset position of the piece
    protected UnityEngine.Vector3 m_startPiecePosition;

    /// <summary>
    /// This region is a drag source for pieces
    /// </summary>
    protected PieceDragSource m_dragSource;

    /// <summary>
    /// The distance to drag the finger in order to start piece dragging 
    /// </summary>
    protected float m_touchMoveDistance;
    /// <summary>
    /// Touch position at OnTouchBegan; m_touchMoveDistance is measured from here on every move, not
    /// from the previous move.
    /// </summary>
    protected UnityEngine.Vector3 m_touchMoveStartPos;

    /// <summary>
    /// Shine object showing the region is selected
    /// </summary>
    [UnityEngine.SerializeField]
    protected UnityEngine.GameObject m_shine;

    protected bool m_isPieceSelected;
    protected bool m_isDragInProgress;
    /// <summary>
    /// Armed by OnTouchBegan and consumed by ResetState, which reselects the piece when it is set.
    /// DeselectPiece and ResetState both clear it.
    /// </summary>
    protected bool m_isNeedToSelectPieceAfterReset;
    /// <summary>
    /// While true, the IsDragInProgress setter ignores attempts to set it to false.
    /// </summary>
    protected bool m_isReturnToPositionInProgress;
    protected bool m_isTouchEnabled = true;
    /// <summary>
    /// Set by Jump, which returns early once it is set, so Jump animates at most once until
    /// something clears it.
    /// </summary>
    protected bool m_isHelp;
    /// <summary>
    /// Collected from the piece in SetPiece and switched on or off by EnablePartiles.
    /// </summary>
    private UnityEngine.ParticleSystem[] m_particles;
    // Indicates if region supports piece selection or not
    [UnityEngine.SerializeField]
    protected bool m_isTapModeEnabled;

    // Unique tag (for different regions with one dragsource)
    [UnityEngine.SerializeField]
    protected int m_tag;

    // The offset on Y when piece is selected
    [UnityEngine.SerializeField]
    protected int m_offsetOnSelect;
    protected GameBoard m_gameboard;
    /// <summary>
    /// Toggle enables or disables this collider together with touch handling.
    /// </summary>
    protected UnityEngine.Collider2D m_boxCollider;

    bool m_isMoveToPositionInProgress;

    public float GetPieceScale()
    {
        return this.m_pieceScale;
    }

    public virtual UnityEngine.Vector3 GetDefaultSpritePosition()
    {
        return DEFAULT_PIECE_POSITION;
    }

    /// <summary>
    /// Writing this also starts or stops the board's trail animation for the piece, except when the
    /// region's source is the shop or no board renderer exists.
    /// </summary>
    public bool IsMoveToPositionInProgress
    {
        get
        {
            return m_isMoveToPositionInProgress;
        }
        set
        {
            m_isMoveToPositionInProgress = value;

            // if drag from board - run trail animation
            if (DragSource != PieceDragSource.Shop && GameManager.Instance.GameBoardRenderer != null)
            {
                GameManager.Instance.GameBoardRenderer.AnimateTrail(m_piece, m_isMoveToPositionInProgress);
            }

        }
    }

    /// <summary>
    /// Setting false is ignored while a return-home tween runs; that tween's OnComplete clears the
    /// return flag first and then sets this to false. Every accepted write is copied into
    /// IsMoveToPositionInProgress, which drives the trail.
    /// </summary>
    protected bool IsDragInProgress
    {
        get
        {
            return m_isDragInProgress;
        }
        set
        {
            // check if pice is in return state
            if (IsReturnToPositionInProgress && !value)
            {
                return;
            }

            m_isDragInProgress = value;
            IsMoveToPositionInProgress = m_isDragInProgress;
        }
    }

    protected bool IsReturnToPositionInProgress
    {
        get
        {
            return m_isReturnToPositionInProgress;
        }
        set
        {
            m_isReturnToPositionInProgress = value;
        }
    }

    /// <summary>
    /// Disabling also asks to end any drag, which the IsDragInProgress guard may refuse during a
    /// return-home tween.
    /// </summary>
    public bool IsTouchEnabled
    {
        set
        {
            m_isTouchEnabled = value;
            if (!m_isTouchEnabled)
            {
                IsDragInProgress = false;
            }
        }
        get
        {
            return m_isTouchEnabled;
        }
    }

    protected bool IsPieceSelected
    {
        get
        {
            return m_isPieceSelected;
        }
    }

    public int Tag
    {
        get
        {
            return m_tag;
        }
    }

    public PieceDragSource DragSource
    {
        get
        {
            return m_dragSource;
        }
    }

    /// <summary>
    /// Reports PieceType.None for an empty region.
    /// </summary>
    public PieceType GetContainedPieceType()
    {
        return m_piece == null ? PieceType.None : m_piece.GetComponent<Piece>().CurrentType;
    }

    /// <summary>
    /// Caches the collider and board, subscribes to all events, then hides the shine at once
    /// without a fade.
    /// </summary>
    protected virtual void Start()
    {
        m_boxCollider = GetComponent<UnityEngine.Collider2D>();
        m_gameboard = UnityEngine.GameObject.FindObjectOfType<GameBoard>();

        EventDispatcher.Instance.AddListener<ResetDragSourcesEvent>(OnResetDragSourcesEvent);
        EventDispatcher.Instance.AddListener<GameOverEvent>(OnGameOverEvent);
        EventDispatcher.Instance.AddListener<RegionForPieceUpdatePiecePositionEvent>(OnRegionForPieceUpdatePiecePositionEvent);
        EventDispatcher.Instance.AddListener<ReviveEvent>(OnOnReviveEvent);

        EventDispatcher.Instance.AddListener<PieceSelectedEvent>(OnPieceSelectedEvent);
        EventDispatcher.Instance.AddListener<MoveSelectedPieceToPositionEvent>(OnMoveSelectedPieceToPositionEvent);
        EventDispatcher.Instance.AddListener<SelectPieceInRegionEvent>(OnSelectPieceInRegionEvent);
        EventDispatcher.Instance.AddListener<DeselectAllPiecesEvent>(OnDeselectAllPiecesEvent);
        EventDispatcher.Instance.AddListener<ToggleRegionsForPieceEvent>(OnToggleRegionsForPieceEvent);

        EventDispatcher.Instance.AddListener<StartPieceLevitation>(OnStartPieceLevitation);
        EventDispatcher.Instance.AddListener<EndPieceLevitation>(OnEndPieceLevitation);

        // With no piece, ResetState only clears the select-after-reset flag.
        if (m_piece == null)
        {
            ResetState(true);
        }

        HideShine(false);
    }

    private void Update()
    {
        if (m_piece && m_piece.GetRenderer())
        {
            // check alpha channel set in shader animations
            var alpha = m_piece.Color.a;

            var renderer = m_piece.GetRenderer();
            if (renderer != null)
            {
                var currColor = m_piece.Color;
                var newColor = new UnityEngine.Color(currColor.r, currColor.g, currColor.b, alpha);
                m_piece.Color = newColor;
            }
        }
    }

    /// <summary>
    /// Removes exactly the listeners added in Start so the dispatcher no longer calls into a
    /// destroyed region.
    /// </summary>
    virtual protected void OnDestroy()
    {
        EventDispatcher.Instance.RemoveListener<ResetDragSourcesEvent>(OnResetDragSourcesEvent);
        EventDispatcher.Instance.RemoveListener<GameOverEvent>(OnGameOverEvent);
        EventDispatcher.Instance.RemoveListener<RegionForPieceUpdatePiecePositionEvent>(OnRegionForPieceUpdatePiecePositionEvent);
        EventDispatcher.Instance.RemoveListener<ReviveEvent>(OnOnReviveEvent);

        EventDispatcher.Instance.RemoveListener<PieceSelectedEvent>(OnPieceSelectedEvent);
        EventDispatcher.Instance.RemoveListener<MoveSelectedPieceToPositionEvent>(OnMoveSelectedPieceToPositionEvent);
        EventDispatcher.Instance.RemoveListener<SelectPieceInRegionEvent>(OnSelectPieceInRegionEvent);
        EventDispatcher.Instance.RemoveListener<DeselectAllPiecesEvent>(OnDeselectAllPiecesEvent);
        EventDispatcher.Instance.RemoveListener<ToggleRegionsForPieceEvent>(OnToggleRegionsForPieceEvent);

        EventDispatcher.Instance.RemoveListener<StartPieceLevitation>(OnStartPieceLevitation);
        EventDispatcher.Instance.RemoveListener<EndPieceLevitation>(OnEndPieceLevitation);
    }

    /// <summary>
    /// Empty hook that subclasses may override.
    /// </summary>
    virtual protected void OnEndPieceLevitation(EndPieceLevitation e)
    {

    }

    virtual protected void OnStartPieceLevitation(StartPieceLevitation e)
    {

    }

    /// <summary>
    /// Acts only when this region's source is listed. Enabling is skipped while the shop is open,
    /// and disabling a Helipad region is always instant, whatever e.Animated says.
    /// </summary>
    void OnToggleRegionsForPieceEvent(ToggleRegionsForPieceEvent e)
    {
        if (e.Sources.Contains(m_dragSource))
        {
            if (e.Enabled && GameManager.Instance.IsShopOpened)
            {
                return;
            }

            if (m_dragSource == PieceDragSource.Helipad && !e.Enabled)
            {
                this.Toggle(e.Enabled, false);
            }
            else
            {
                this.Toggle(e.Enabled, e.Animated);
            }

        }
    }

    /// <summary>
    /// Iterates a copy of the array and skips entries that Unity reports as null.
    /// </summary>
    void EnablePartiles(bool enabled)
    {
        if (m_particles != null)
        {
            foreach (var obj in m_particles.ToList())
            {
                if (obj != null)
                {
                    obj.gameObject.SetActive(enabled);
                }
            }
        }

    }

    /// <summary>
    /// Sets the collider and touch flag directly rather than through IsTouchEnabled, so the drag
    /// state is left untouched. Disabling hides the tip arrow and fades at once; enabling waits 0.2
    /// s first. Fades cover child SpriteRenderers, TextMeshes, UI Images and the piece.
    /// </summary>
    virtual protected void Toggle(bool enabled, bool animated = false)
    {
        // Force hide tip arrow 
        if (enabled == false)
        {
            HideArrow();
        }

        if (m_boxCollider != null)
        {
            m_boxCollider.enabled = enabled;
        }

        m_isTouchEnabled = enabled;

        float delay = 0f;

        if (enabled == false)
        {
            // Completing the shine tween runs its OnComplete, so a pending hide finishes by
            // deactivating the shine and a pending show ends at full alpha.
            DOTween.Kill(ANIMATION_ID_SHINE, true);
        }
        else
        {
            delay = 0.2f;
        }

        if (animated)
        {
            // Stops any earlier toggle fade without completing it, so a quick enable-disable pair
            // does not leave two fades fighting over the same alpha.
            DOTween
                .Kill(ANIMATION_ID_TOGGLE, false);

            DOTween
                .Sequence()
                .SetId(ANIMATION_ID_TOGGLE)
                .AppendInterval(delay)
                .AppendCallback(() =>
                {
                    // Children are gathered when the callback runs, after the delay, so objects
                    // added during the delay are faded too.
                    var sprites = this.gameObject.GetComponentsInChildren<UnityEngine.SpriteRenderer>();
                    foreach (var item in sprites)
                    {
                        var renderer = item;
                        DOTween
                            .To(
                                () => renderer.GetAlpha(),
                                x => renderer.SetAlpha(x),
                                enabled ? 1f : 0f,
                                0.15f)
                            .SetId(ANIMATION_ID_TOGGLE)
                            .SetEase(Ease.Linear);
                    }

                    var sprites2 = this.gameObject.GetComponentsInChildren<UnityEngine.TextMesh>();
                    foreach (var item in sprites2)
                    {
                        var renderer = item;
                        DOTween
                            .ToAlpha(
                                () => renderer.color,
                                x => renderer.color = x,
                                enabled ? 1f : 0f,
                                0.15f)
                            .SetId(ANIMATION_ID_TOGGLE)
                            .SetEase(Ease.Linear);
                    }

                    var sprites3 = this.gameObject.GetComponentsInChildren<UnityEngine.UI.Image>();
                    foreach (var item in sprites3)
                    {
                        var renderer = item;
                        renderer
                            .DOFade(enabled ? 1f : 0f, 0.15f)
                            .SetId(ANIMATION_ID_TOGGLE)
                            .SetEase(Ease.Linear);
                    }

                    if (m_piece != null)
                    {
                        DOTween
                            .ToAlpha(
                                () => m_piece.Color,
                                x => m_piece.Color = x,
                                enabled ? 1f : 0f,
                                0.15f)
                            .SetId(ANIMATION_ID_TOGGLE)
                            .SetEase(Ease.Linear);
                    }
                });
        }
        else
        {
            // Instant path: sets alpha to exactly 1 or 0 on the piece and every child renderer in
            // the same frame.
            if (m_piece != null)
            {
                m_piece.Alpha = (enabled) ? 1f : 0f;
            }

            var sprites = this.gameObject.GetComponentsInChildren<UnityEngine.SpriteRenderer>();
            foreach (var item in sprites)
            {
                UnityEngine.SpriteRenderer renderer = item;
                UnityEngine.Color clr = renderer.color;
                clr.a = (enabled) ? 1f : 0f;
                renderer.color = clr;
            }

            var sprites3 = this.gameObject.GetComponentsInChildren<UnityEngine.UI.Image>();
            foreach (var item in sprites3)
            {
                UnityEngine.UI.Image renderer = item;
                UnityEngine.Color clr = renderer.color;
                clr.a = (enabled) ? 1f : 0f;
                renderer.color = clr;
            }

            var sprites2 = this.gameObject.GetComponentsInChildren<UnityEngine.TextMesh>();
            foreach (var item in sprites2)
            {
                UnityEngine.TextMesh renderer = item;
                UnityEngine.Color clr = renderer.color;
                clr.a = (enabled) ? 1f : 0f;
                renderer.color = clr;
            }

        }

        // Particles switch immediately in both modes, even while an animated fade is still
        // pending.
        EnablePartiles(enabled);
    }

    /// <summary>
    /// Regions without tap mode never hold a selection, so they ignore this event.
    /// </summary>
    private void OnDeselectAllPiecesEvent(DeselectAllPiecesEvent e)
    {
        if (!m_isTapModeEnabled)
        {
            return;
        }

        DeselectPiece(PieceDeselectReason.DeselectAll);
    }

    void OnSelectPieceInRegionEvent(SelectPieceInRegionEvent e)
    {
        if (!m_isTapModeEnabled)
        {
            return;
        }

        // The source, tag and presence of a piece must all match before the piece is selected.
        if (e.Source == m_dragSource && m_piece != null && e.Tag == m_tag)
        {
            SelectPiece();
        }
    }

    /// <summary>
    /// Sends a selected piece to a position in a tap-then-target flow. Scale resets to 1 rather
    /// than m_pieceScale, and the sorting order rises to 15 for the flight. When the tween
    /// finishes, the move flag is cleared and the order drops to 2.
    /// </summary>
    protected void MoveSelectedPieceToPosition(UnityEngine.Vector3 pos, float dt)
    {
        m_piece.gameObject.transform.localScale = UnityEngine.Vector3.one;

        IsMoveToPositionInProgress = true;
        UpdateSortingLayer(IsMoveToPositionInProgress);

        HideShine(true);
        // The piece is selected here, so this raises PieceDeselectedEvent with MovePiece and
        // shifts the piece down by m_offsetOnSelect before the flight starts.
        DeselectPiece(PieceDeselectReason.MovePiece);

        // Do this before create sequence!
        DOTween.Kill(ANIMATION_ID_CANT_PLACE, false);

        SoundManager.PlaySound(Sounds.PIECE_FLY);
        // Keeps the piece's current world z so only x and y are tweened.
        UnityEngine.Vector3 dragPos = new UnityEngine.Vector3(pos.x, pos.y, m_piece.transform.position.z);
        DOTween
            .Sequence()
            .Append(m_piece.transform.DOMove(dragPos, dt, false).SetEase(Ease.InOutQuint))
            .AppendCallback(() =>
            {
                IsMoveToPositionInProgress = false;
                UpdateSortingLayer(IsMoveToPositionInProgress);
            });
    }

    /// <summary>
    /// Only the selected region whose source id and tag both match the event moves its piece.
    /// </summary>
    virtual protected void OnMoveSelectedPieceToPositionEvent(MoveSelectedPieceToPositionEvent e)
    {
        if (!m_isTapModeEnabled)
        {
            return;
        }

        // Do we need move?
        if (m_isPieceSelected && e.Source.Id == m_dragSource && e.Source.Tag == m_tag)
        {
            MoveSelectedPieceToPosition(e.Position, e.Dt);
        }
    }

    /// <summary>
    /// When another region announces a selection, this region drops its own selection, so only one
    /// region stays selected.
    /// </summary>
    void OnPieceSelectedEvent(PieceSelectedEvent e)
    {
        if (!m_isTapModeEnabled)
        {
            return;
        }

        if (m_isPieceSelected)
        {
            // Another piece from another region is selected -> deselect this region
            if (e.Source != m_dragSource || e.Tag != m_tag)
            {
                DeselectPiece(PieceDeselectReason.AnotherRegionSelected);
            }
        }
    }

    /// <summary>
    /// Restores touch input only; the collider and alpha set by Toggle are left as they are.
    /// </summary>
    void OnOnReviveEvent(ReviveEvent e)
    {
        m_isTouchEnabled = true;
    }

    void OnRegionForPieceUpdatePiecePositionEvent(RegionForPieceUpdatePiecePositionEvent e)
    {
        UpdatePiecePosition();
    }

    /// <summary>
    /// Blocks touch through the field, bypassing the IsTouchEnabled setter's drag reset.
    /// </summary>
    virtual protected void OnGameOverEvent(GameOverEvent e)
    {
        m_isTouchEnabled = false;
    }

    /// <summary>
    /// An unselected region snaps back to its home position with a tween. A selected one stays in
    /// place and shakes to signal that the piece cannot be placed.
    /// </summary>
    protected void OnResetDragSourcesEvent(ResetDragSourcesEvent e)
    {
        if (!m_isPieceSelected)
        {
            ResetState(true);
        }
        else
        {
            AnimateCantPlaceIfSelected();
        }
    }

    /// <summary>
    /// Shakes between local x -7 and 7, each step 0.06 s; six loops of two steps give 0.72 s in
    /// total. It then eases to local x 0 in 0.03 s. The shake is skipped while a return home is
    /// running.
    /// </summary>
    virtual protected void AnimateCantPlaceIfSelected()
    {
        if (m_piece && m_isPieceSelected && !IsReturnToPositionInProgress)
        {
            DOTween
                .Sequence()
                .SetId(ANIMATION_ID_CANT_PLACE)
                .Append(m_piece.transform.DOLocalMoveX(-7, 0.06f, false))
                .Append(m_piece.transform.DOLocalMoveX(7f, 0.06f, false))
                .SetLoops(6)
                .OnComplete(() =>
                {
                    if (m_piece != null)
                    {
                        m_piece.transform.DOLocalMoveX(0f, 0.03f, false);
                    }
                });
        }
    }

    /// <summary>
    /// Replaces any existing piece. The factory creates the new one, it is parented here, its skin
    /// is set, and its sorting order is 1 in the shop or 0 elsewhere. Its local position is then
    /// recorded as home, and its particles and scale are captured.
    /// </summary>
    virtual protected void SetPiece(PieceType type, UnityEngine.Vector3 position, int skin = 0, bool inShop = false)
    {
        CleanObject();

        if (type != PieceType.None)
        {
            m_piece = PieceFactory.Instance.FastInstantiate(type, position, UnityEngine.Quaternion.identity, null).GetComponent<Piece>();

            // With worldPositionStays false, the piece keeps its transform values as local ones
            // under this region.
            m_piece.transform.SetParent(this.transform, false);

            m_piece.SetSkin(skin);
            m_piece.SetSortingOrder(inShop ? 1 : 0);

            // Remember piece position to animate trace
            UpdatePiecePosition();

            m_particles = m_piece.gameObject.GetComponentsInChildren<UnityEngine.ParticleSystem>();

            m_piece.gameObject.transform.localScale = UnityEngine.Vector3.one * m_pieceScale;
        }
    }

    /// <summary>
    /// Copies the piece's current local position as the home that ResetState and SelectPiece use.
    /// The update-position event also triggers it.
    /// </summary>
    virtual protected void UpdatePiecePosition()
    {
        if (m_piece)
        {
            m_startPiecePosition = new UnityEngine.Vector3(m_piece.transform.localPosition.x, m_piece.transform.localPosition.y, m_piece.transform.localPosition.z);
        }
    }

    /// <summary>
    /// The piece is cleared before DeselectPiece, so deselection skips the downward shift but still
    /// raises PieceDeselectedEvent if the piece was selected.
    /// </summary>
    virtual protected void CleanObject()
    {
        if (m_piece != null)
        {
            PieceFactory.Instance.FastDestroy(m_piece);
            m_piece = null;
            DeselectPiece(PieceDeselectReason.Clean);
        }
    }

    /// <summary>
    /// Each touch starts as a potential tap. Drag state is cleared, reselect-after-reset is armed,
    /// and distance tracking starts from this point. Drag-start and autocollect events are raised
    /// only when the region holds a piece.
    /// </summary>
    protected override void OnTouchBegan(UnityEngine.Vector3 touchPosition)
    {
        if (!m_isTouchEnabled || !InputController.Instance.InputEnabled)
        {
            return;
        }

        IsDragInProgress = false;
        m_isNeedToSelectPieceAfterReset = true;

        m_touchMoveDistance = 0;
        m_touchMoveStartPos = touchPosition;

        if (m_piece != null)
        {
            EventDispatcher.Instance.Raise(new PieceDragStartEvent { piece = m_piece.GetComponent<Piece>(), source = m_dragSource });
            EventDispatcher.Instance.Raise(new AutocollectAllResourecesEvent());
        }
    }

    /// <summary>
    /// Once the finger is more than the threshold from the start, each move repositions the piece.
    /// If the finger comes back within the threshold, the piece stops following, but the drag flag
    /// stays set.
    /// </summary>
    protected override void OnTouchMoved(UnityEngine.Vector3 touchPosition)
    {
        if (!m_isTouchEnabled || !InputController.Instance.InputEnabled)
        {
            return;
        }

        if (m_piece == null)
        {
            return; // Nothing to drag (region is empty)
        }

        // Calculate touch move distance
        m_touchMoveDistance = UnityEngine.Vector2.Distance(m_touchMoveStartPos, touchPosition);

        if (m_touchMoveDistance > TOUCH_MOVE_SENSITIVITY)
        {
            m_piece.gameObject.transform.localScale = UnityEngine.Vector3.one;
            // Drag was started
            IsDragInProgress = true;

            // Do this before create sequence!
            DOTween.Kill(ANIMATION_ID_CANT_PLACE, false);

            // Deselect all pieces 
            var isNeedToSelectPieceAfterReset = m_isNeedToSelectPieceAfterReset;
            EventDispatcher.Instance.Raise(new DeselectAllPiecesEvent { Reason = PieceDeselectReason.DeselectAll });
            m_isNeedToSelectPieceAfterReset = isNeedToSelectPieceAfterReset;

            var pieceHeight = m_piece.GetHeight();
            // Lifts the piece above the finger by 0.7 of its height; a touch at y 200 with height
            // 100 puts it at y 270 before conversion to local space.
            var y = touchPosition.y + pieceHeight * 0.7f;
            UnityEngine.Vector3 pos = base.transform.InverseTransformPoint(new UnityEngine.Vector3(touchPosition.x, y));
            var posLocal = m_piece.transform.localPosition;
            // The new Vector3 has z 0, so the piece's own local z is put back to keep its depth.
            pos.z = posLocal.z;
            m_piece.transform.localPosition = pos;
            EventDispatcher.Instance.Raise(new PieceDragMoveEvent { Piece = m_piece.GetComponent<Piece>(), Source = m_dragSource });
        }
        // Order 15 keeps the dragged piece drawn above resting pieces at order 2.
        if (IsDragInProgress)
        {
            UpdateSortingLayer(true);
        }

    }

    /// <summary>
    /// Returns the piece home at its region scale, with a tween or instantly, and reselects it if a
    /// touch armed that. The return flag stays raised until the piece arrives, so drag-end calls
    /// cannot clear the drag state early. The armed flag is cleared on every path, even when the
    /// region is empty.
    /// </summary>
    protected virtual void ResetState(bool animated = true)
    {
        if (m_piece != null)
        {
            m_piece.gameObject.transform.localScale = UnityEngine.Vector3.one * m_pieceScale;
            // Move piece to start position with animation
            IsReturnToPositionInProgress = true;

            if (animated)
            {
                var pos = m_startPiecePosition;
                if (IsDragInProgress)
                {
                    // When a reselect follows, SelectPiece does not move a dragging piece, so the
                    // lift is added here instead; home y 0 with offset 30 tweens to y 30.
                    pos.y += m_offsetOnSelect;
                }
                DOTween
                    .Sequence()
                    .Append(m_piece.transform.DOLocalMove(pos, DURATION_MOVE_HOME, false))
                    .OnComplete(() =>
                    {
                        // The return flag is cleared first because the IsDragInProgress setter
                        // rejects false while it is set.
                        IsReturnToPositionInProgress = false;
                        IsMoveToPositionInProgress = false;
                        IsDragInProgress = false;
                    });
            }
            else
            {
                // The instant path does not clear the drag flag, and a later drag-end or
                // IsDragInProgress=false call clears it.
                m_piece.transform.localPosition = m_startPiecePosition;
                IsReturnToPositionInProgress = false;
                IsMoveToPositionInProgress = false;
            }

            // Selection happens now, not when the tween ends, so the shine and PieceSelectedEvent
            // appear while the piece is still travelling.
            if (m_isNeedToSelectPieceAfterReset)
            {
                SelectPiece();
            }
        }

        m_isNeedToSelectPieceAfterReset = false;
    }
    /// <summary>
    /// Ends a touch. A drag raises a drop event with this region's source id and tag. A plain tap
    /// raises a cancel event and selects the piece. The piece then returns to the resting sorting
    /// order.
    /// </summary>
    protected override void OnTouchEnded(UnityEngine.Vector3 touchPosition)
    {
        if (!m_isTouchEnabled || !InputController.Instance.InputEnabled)
        {
            return;
        }

        if (m_piece != null && IsDragInProgress)
        {
            // Stops the trail before drop listeners react.
            IsMoveToPositionInProgress = false;
            EventDispatcher.Instance.Raise<PieceDragDropEvent>(new PieceDragDropEvent
            {
                Piece = m_piece.GetComponent<Piece>(),
                Source = new PieceDragSourceDef
                {
                    Id = m_dragSource,
                    Tag = m_tag
                }
            });
        }

        // Also runs for an empty region, so the cancel event is raised even with nothing to
        // select.
        if (!IsDragInProgress) // This is a touch not a drag
        {
            EventDispatcher.Instance.Raise(new PieceDragCancelEvent { Source = m_dragSource });
            SelectPiece();
        }
        // Ignored if a return-home tween started meanwhile; that tween's completion clears the
        // flag instead.
        IsDragInProgress = false;
        UpdateSortingLayer(false);
    }

    /// <summary>
    /// After 1.5 s, creates a tutorial arrow under the canvas object named CanvasUI, offset 49
    /// units below the region and turned 180 degrees. Repeated calls before the arrow exists
    /// restart the wait.
    /// </summary>
    public void ShowArrow()
    {
        if (m_arrow == null)
        {
            DOTween.Kill(ANIMATION_ARROW_ID, false);

            DOTween
                .Sequence()
                .SetId(ANIMATION_ARROW_ID)
                .AppendInterval(1.5f)
                .AppendCallback(() =>
                {
                    var canvasUI = UnityEngine.GameObject.Find("CanvasUI").transform;
                    m_arrow = TutorialArrow.CreateAndShow(
                            Direction.Up,
                            gameObject.transform,
                            new UnityEngine.Vector2(0f, -49.0f),
                            canvasUI);

                    m_arrow.transform.rotation = UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(0f, 0f, 180f));
                });
        }
    }

    /// <summary>
    /// Cancels a pending arrow creation and hides an arrow that already exists.
    /// </summary>
    public void HideArrow()
    {
        DOTween.Kill(ANIMATION_ARROW_ID, false);
        if (m_arrow != null)
        {
            m_arrow.Hide();
        }
    }

    /// <summary>
    /// A cancelled touch sends the piece home; when the touch had armed reselect-after-reset,
    /// ResetState selects it again.
    /// </summary>
    protected override void OnTouchCanceled(UnityEngine.Vector3 touchPosition)
    {
        ResetState(true);
    }

    /// <summary>
    /// Lifts the piece by m_offsetOnSelect from home unless it is being dragged, shows the shine,
    /// and announces the selection so other regions deselect.
    /// </summary>
    protected virtual void SelectPiece()
    {
        if (!m_isTapModeEnabled)
        {
            return;
        }

        if (m_piece != null)
        {
            if (!IsDragInProgress)
            {
                m_piece.transform.localPosition = m_startPiecePosition + new UnityEngine.Vector3(0, m_offsetOnSelect, 0);
            }
            m_isPieceSelected = true;
            ShowShine();
            EventDispatcher.Instance.Raise(new PieceSelectedEvent(m_piece, m_dragSource, m_tag));
        }
    }

    /// <summary>
    /// Only a selected region raises PieceDeselectedEvent and moves its piece down by the select
    /// offset; home y 0 with offset 30 goes from 30 back to 0. Both paths clear the armed reselect
    /// flag and fade the shine out.
    /// </summary>
    protected virtual void DeselectPiece(PieceDeselectReason reason)
    {
        if (!m_isTapModeEnabled)
        {
            return;
        }

        if (m_isPieceSelected)
        {
            m_isPieceSelected = false;

            EventDispatcher.Instance.Raise(new PieceDeselectedEvent
            {
                Source = m_dragSource,
                Tag = m_tag,
                Reason = reason
            });

            if (m_piece != null)
            {
                m_piece.transform.Translate(new UnityEngine.Vector3(0, -m_offsetOnSelect, 0));
            }
        }
        else
        {
            m_isPieceSelected = false;
        }

        m_isNeedToSelectPieceAfterReset = false;
        HideShine(true);
    }

    /// <summary>
    /// Kills any running shine tween without completing it. The shine then fades over
    /// DURATION_MOVE_HOME or is cleared at once, and it is deactivated only after alpha reaches 0.
    /// </summary>
    protected virtual void HideShine(bool animated)
    {
        if (m_shine != null)
        {
            UnityEngine.SpriteRenderer rndr = m_shine.GetComponent<UnityEngine.SpriteRenderer>();

            DOTween.Kill(ANIMATION_ID_SHINE, false);

            if (animated)
            {
                DOTween
                    .Sequence()
                    .SetId(ANIMATION_ID_SHINE)
                    .Append(rndr.DOFade(0.0f, DURATION_MOVE_HOME))
                    .OnComplete(() =>
                    {
                        UnityEngine.Color clr = rndr.color;
                        clr.a = 0.0f;
                        rndr.color = clr;
                        m_shine.SetActive(false);
                    });
            }
            else
            {
                UnityEngine.Color clr = rndr.color;
                clr.a = 0.0f;
                rndr.color = clr;
                m_shine.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Activates the shine before fading it in over 0.15 s, because a fade on an inactive object
    /// would not be seen.
    /// </summary>
    protected virtual void ShowShine()
    {
        if (m_shine != null)
        {
            DOTween.Kill(ANIMATION_ID_SHINE, false);
            m_shine.SetActive(true);
            UnityEngine.SpriteRenderer rndr = m_shine.GetComponent<UnityEngine.SpriteRenderer>();
            DOTween
                .Sequence()
                .SetId(ANIMATION_ID_SHINE)
                .Append(rndr.DOFade(1.0f, 0.15f))
                .OnComplete(() =>
                {
                    UnityEngine.Color clr = rndr.color;
                    clr.a = 1.0f;
                    rndr.color = clr;
                });
        }
    }

    public void SetPieceSkin(int skin)
    {
        if (m_piece != null)
        {
            m_piece.GetComponent<Piece>().SetSkin(skin);
        }
    }

    /// <summary>
    /// Does nothing for an empty region.
    /// </summary>
    public void SetPieceSoul(PieceSoul soul)
    {
        if (m_piece != null)
        {
            GameBoardRenderer.AddSoulRelatedGraphics(m_piece, soul);
        }
    }

    /// <summary>
    /// Order 15 is used while the piece is dragged or flying, and 2 at rest; SetPiece starts pieces
    /// at 0, or 1 in the shop.
    /// </summary>
    protected void UpdateSortingLayer(bool dragMode)
    {
        if (m_piece != null)
        {
            m_piece.SetSortingOrder(dragMode ? 15 : 2);
        }
    }

    /** Jump once */
    protected void Jump()
    {
        // The help jump runs only on a region that has a piece, has not jumped before and reports
        // it is free for highlight.
        if (m_piece == null
            || m_isHelp)
        {
            return;
        }

        if (!IsFreeForHighlight())
        {
            return;
        }

        var mLimit = GameManager.Instance.MissionController.GetMission(MissionName.MovesLimit.ToString());
        var mCount = mLimit.CurrentValue;
        if (mCount != MOVES_FIRST && mCount != MOVES_SECOND)
        {
            return;
        }

        // A random delay of 0 to 0.3 s lets several regions that jump together start at different
        // moments. Each piece then makes two jumps 20 units high in place over 0.6 s.
        DOTween
            .Sequence()
            .AppendInterval(UnityEngine.Random.Range(0f, DURATION_MOVE_HOME))
            .AppendCallback(() =>
            {
                m_piece.transform.DOLocalJump(m_piece.transform.localPosition, 20f, 2, 0.6f, false);
            });

        m_isHelp = true;
    }

    /// <summary>
    /// The base region never counts as free, so Jump does nothing unless a subclass overrides this.
    /// </summary>
    public virtual bool IsFreeForHighlight()
    {
        return false;
    }
}
