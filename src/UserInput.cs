/*
 * Follows one pointer over the board from press to release each frame, reading the first touch or
 * the left mouse button and converting its screen position to world space. On press it stores the
 * start position and the pressed cell. While the pointer is held, and on the release frame, it
 * marks the press as moved once the pointer goes past a tolerance and updates the hover from a
 * probe point. On release without such a move it raises the release event and, when a piece is
 * selected, the placement tap. The dragged piece and the selected piece come from dispatcher
 * events, game over clears both, and hover changes reach listeners through three C# events.
 */
using System;
using UnityEngine;

/// <summary>
/// Pointer over the board: which cell is hovered while a touch (or the left mouse button) is down,
/// with enter/move/leave events for the renderer's cell highlight. While a piece is dragged the
/// probe point is the piece (drawn 0.7 of its height above the finger). A tap on the board raises
/// PiecePressEvent/PieceReleaseEvent for the cell and, while a region has a piece selected,
/// TapGameBoardWhenPieceSelectedEvent to place it there.
/// </summary>
public class UserInput : MonoBehaviour
{
    /// <summary>
    /// A world-space distance from the press point. Going past it marks the press as moved, and a
    /// moved press raises neither a release nor a tap.
    /// </summary>
    private const float TAP_MOVE_TOLERANCE = 5f;

    private GameBoardRenderer m_renderer;
    private GameBoardSettings m_settings;

    private bool m_isGameBoardHover;
    /// <summary>
    /// Holds the cell under the probe point, or null. UpdateHover changes it together with
    /// m_isGameBoardHover.
    /// </summary>
    private CellPoint? m_hoveredCell;

    /// <summary>
    /// Only drag-move events set this. It is cleared on drag start, on every release and on game
    /// over, and while set it raises the probe point.
    /// </summary>
    private Piece m_draggingPiece;
    private SelectedPieceDef m_selectedPiece;

    private bool m_isPointerDown;
    private bool m_isDragMoved;
    private Vector3 m_pointerDownPosition;
    private CellPoint? m_pressedCell;

    public event Action OnGameBoardHoverEnter;
    public event Action<CellPoint, Piece> OnGameBoardHoverMove;
    public event Action OnGameBoardHoverLeave;

    public bool IsGameBoardHover
    {
        get { return m_isGameBoardHover; }
    }

    public CellPoint? HoveredCell
    {
        get { return m_hoveredCell; }
    }

    public SelectedPieceDef SelectedPiece
    {
        get { return m_selectedPiece; }
    }

    /// <summary>
    /// Listeners are added in Awake and removed in OnDestroy, so the dispatcher keeps no handler of
    /// a destroyed component.
    /// </summary>
    private void Awake()
    {
        EventDispatcher.Instance.AddListener<PieceDragStartEvent>(OnPieceDragStartEvent);
        EventDispatcher.Instance.AddListener<PieceDragMoveEvent>(OnPieceDragMoveEvent);
        EventDispatcher.Instance.AddListener<PieceSelectedEvent>(OnPieceSelectedEvent);
        EventDispatcher.Instance.AddListener<PieceDeselectedEvent>(OnPieceDeselectedEvent);
        EventDispatcher.Instance.AddListener<GameOverEvent>(OnGameOverEvent);
    }

    private void OnDestroy()
    {
        EventDispatcher.Instance.RemoveListener<PieceDragStartEvent>(OnPieceDragStartEvent);
        EventDispatcher.Instance.RemoveListener<PieceDragMoveEvent>(OnPieceDragMoveEvent);
        EventDispatcher.Instance.RemoveListener<PieceSelectedEvent>(OnPieceSelectedEvent);
        EventDispatcher.Instance.RemoveListener<PieceDeselectedEvent>(OnPieceDeselectedEvent);
        EventDispatcher.Instance.RemoveListener<GameOverEvent>(OnGameOverEvent);
    }

    private void Start()
    {
        // Until this runs, GetCellAt returns null and Update returns early.
        m_renderer = GetComponent<GameBoardRenderer>();
        m_settings = GetComponent<GameBoardSettings>();
    }

    /// <summary>
    /// The board cell at a world position, or null outside the grid.
    /// </summary>
    public CellPoint? GetCellAt(Vector3 worldPosition)
    {
        if (m_renderer == null || m_settings == null)
        {
            return null;
        }

        // A point belongs to a cell when it lies within half a cell of the cell's centre on both
        // axes.
        var half = m_settings.SizeOfOneCell / 2;
        // Every cell is tested in column-major order and the first match is returned, so on a
        // shared edge the lower i, then the lower j, wins. An 8 by 9 board needs up to 72 tests
        // per call.
        for (var i = 0; i < m_settings.FieldWidth; i++)
        {
            for (var j = 0; j < m_settings.FieldHeight; j++)
            {
                var p = new CellPoint(i, j);
                var center = m_renderer.GetCellWorldPositionInUnits(p);
                if (Mathf.Abs(worldPosition.x - center.x) <= half.x && Mathf.Abs(worldPosition.y - center.y) <= half.y)
                {
                    return p;
                }
            }
        }

        return null;
    }

    private void Update()
    {
        if (m_renderer == null || GameManager.Instance.GameBoard == null)
        {
            return;
        }

        Vector3 screen;
        bool down, up, held;
        ReadPointer(out screen, out down, out held, out up);
        var world = CommonBehaviour.ScreenToWorld(screen);

        if (down)
        {
            m_isPointerDown = true;
            m_isDragMoved = false;
            m_pointerDownPosition = world;
            m_pressedCell = GetCellAt(world);
            // The press event needs a board cell and enabled input, but the press itself is
            // recorded in any case, so a later release still ends it.
            if (m_pressedCell.HasValue && InputController.Instance.InputEnabled)
            {
                EventDispatcher.Instance.Raise(new PiecePressEvent {Point = m_pressedCell.Value});
            }
        }

        // This block also runs on the release frame, so the hover reflects the release point
        // before the release is handled.
        if (m_isPointerDown && (held || up))
        {
            // Once set, the flag stays set until the next press, so moving away and back still
            // counts as a move. Starting at (0,0), the pointer at (6,0) is 6 away, which is more
            // than 5, so the press is moved.
            if (Vector2.Distance(m_pointerDownPosition, world) > TAP_MOVE_TOLERANCE)
            {
                m_isDragMoved = true;
            }

            var probe = world;
            if (m_draggingPiece != null)
            {
                // A piece that is 1 unit high puts the probe 0.7 units above the finger.
                probe.y += m_draggingPiece.GetHeight() * 0.7f;
            }

            UpdateHover(GetCellAt(probe));
        }

        if (up && m_isPointerDown)
        {
            m_isPointerDown = false;
            // The release cell is taken under the finger, not under the raised probe.
            var cell = GetCellAt(world);
            if (!m_isDragMoved && cell.HasValue && InputController.Instance.InputEnabled)
            {
                EventDispatcher.Instance.Raise(new PieceReleaseEvent {Point = cell.Value});
                // The placement tap is raised only while a piece is selected and none is being
                // dragged.
                if (m_selectedPiece != null && m_selectedPiece.Piece != null && m_draggingPiece == null)
                {
                    EventDispatcher.Instance.Raise(new TapGameBoardWhenPieceSelectedEvent
                    {
                        Piece = m_selectedPiece.Piece,
                        Source = new PieceDragSourceDef {Id = m_selectedPiece.Source, Tag = m_selectedPiece.Tag},
                        Point = cell
                    });
                }
            }

            // The drag is cleared on every release, even when input is disabled.
            m_draggingPiece = null;
        }
        else if (!m_isPointerDown && m_isGameBoardHover)
        {
            // The hover is kept for the frame of the release (the drop reads it) and left after.
            UpdateHover(null);
        }
    }

    private void UpdateHover(CellPoint? cell)
    {
        if (cell.HasValue)
        {
            if (!m_isGameBoardHover)
            {
                m_isGameBoardHover = true;
                if (OnGameBoardHoverEnter != null)
                {
                    OnGameBoardHoverEnter();
                }
            }

            // A move is reported only when the cell changes, so entering the board raises Enter
            // and then Move.
            var changed = !m_hoveredCell.HasValue || !m_hoveredCell.Value.Equals(cell.Value);
            m_hoveredCell = cell;
            if (changed && OnGameBoardHoverMove != null)
            {
                // The second argument is the dragged piece, which may be null.
                OnGameBoardHoverMove(cell.Value, m_draggingPiece);
            }
        }
        else
        {
            m_hoveredCell = null;
            // Leave fires only when a hover was active, so calling this repeatedly with null is
            // harmless.
            if (m_isGameBoardHover)
            {
                m_isGameBoardHover = false;
                if (OnGameBoardHoverLeave != null)
                {
                    OnGameBoardHoverLeave();
                }
            }
        }
    }

    private static void ReadPointer(out Vector3 screen, out bool down, out bool held, out bool up)
    {
        // Touch takes precedence and only the first touch is read; the mouse is ignored while a
        // touch exists.
        if (Input.touchCount > 0)
        {
            var touch = Input.GetTouch(0);
            screen = touch.position;
            down = touch.phase == TouchPhase.Began;
            up = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
            // The Moved and Stationary phases both count as held.
            held = !down && !up;
            return;
        }

        screen = Input.mousePosition;
        down = Input.GetMouseButtonDown(0);
        up = Input.GetMouseButtonUp(0);
        // held is false on the frames where the button goes down or up.
        held = Input.GetMouseButton(0) && !down && !up;
    }

    private void OnPieceDragStartEvent(PieceDragStartEvent e)
    {
        // A new drag starts with no piece; the first move event supplies it.
        m_draggingPiece = null;
    }

    private void OnPieceDragMoveEvent(PieceDragMoveEvent e)
    {
        m_draggingPiece = e.Piece;
    }

    private void OnPieceSelectedEvent(PieceSelectedEvent e)
    {
        m_selectedPiece = new SelectedPieceDef {Piece = e.Piece, Source = e.Source, Tag = e.Tag};
    }

    private void OnPieceDeselectedEvent(PieceDeselectedEvent e)
    {
        // Only a deselect whose source and tag match the current selection clears it, so a
        // deselect for an older selection leaves a newer one in place.
        if (m_selectedPiece != null && m_selectedPiece.Source == e.Source && m_selectedPiece.Tag == e.Tag)
        {
            m_selectedPiece = null;
        }
    }

    private void OnGameOverEvent(GameOverEvent e)
    {
        m_selectedPiece = null;
        m_draggingPiece = null;
        // Ends any active hover and raises Leave.
        UpdateHover(null);
    }
}
