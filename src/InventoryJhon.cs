/*
 * Specializes the inventory slot for a helicopter piece. Instead of the shared refresh event, it
 * listens for tag-matched helipad updates and rebuilds its piece as a helicopter in the Active
 * state. After a use it marks its drag source as the helipad. Tap-mode move requests are followed
 * only for the selected piece whose source is the inventory with this slot's tag.
 */
using UnityEngine;
using Config;

public class InventoryJhon : InventoryItem
{
	private Helicopter m_jhon;
	
	protected override void Awake()
	{
        base.Awake();
    }
	
	protected override void Start()
	{
		base.Start();
        m_dragSource = PieceDragSource.Inventory;

		// Awake may already have placed a piece; it is switched to the Active helicopter state
		// once Start runs.
		if(m_piece != null)
		{
			m_jhon = m_piece.GetComponent<Helicopter>();
			if(m_jhon != null)
			{
				m_jhon.SetState(HelicopterState.Active);
			}
		}

        EventDispatcher.Instance.AddListener<UpdateHelipadPieceEvent>(OnUpdateHelipadPieceEvent, ListnerPriority.High);
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();
        EventDispatcher.Instance.RemoveListener<UpdateHelipadPieceEvent>(OnUpdateHelipadPieceEvent, ListnerPriority.High);
    }

    protected override void OnToggleInventoryForPieceEvent(ToggleInventoryForPieceEvent e)
    {
        base.OnToggleInventoryForPieceEvent(e);
    }

    protected override void OnTouchEnded(Vector3 touchPosition)
    {
        base.OnTouchEnded(touchPosition);
    }

    /// <summary>
    /// Left empty because helipad update events drive this slot's refresh instead.
    /// </summary>
    protected override void OnUpdateInventoryPieceEvent(UpdateInventoryPieceEvent e)
    {
        // Nothing to do.
    }

    public Helicopter GetHelicopterClass()
    {
        Helicopter jhon = null;
        if (m_piece != null)
        {
            jhon = m_piece.GetComponent<Helicopter>();
        }
        return jhon;
    }

    private void SpawnHelicopter(HelicopterState state, bool jump = false)
    {
        SetPiece(PieceType.Helicopter, DEFAULT_PIECE_POSITION);
        // Assumes the spawned piece carries a Helicopter component; the scale is reapplied after
        // the state is set.
        var heli = m_piece.GetComponent<Helicopter>();
        if (jump)
        {
            heli.CanAnimateJump = true;
        }
        heli.SetState(state);
        
        m_piece.gameObject.transform.localScale = Vector3.one * m_pieceScale;
    }

    private void OnUpdateHelipadPieceEvent(UpdateHelipadPieceEvent e)
    {
        if (e.Tag != this.Tag)
        {
            return;
        }

        m_dragSource = PieceDragSource.Inventory;

        // UpdateInventoryPiece clears the slot and reports whether stock allows a piece; only then
        // is it replaced by an Active helicopter.
        if (UpdateInventoryPiece())
        {
            SpawnHelicopter(HelicopterState.Active);
        }

        UpdateInventoryIcon();
    }

    public override void CreateNewPiece()
    {
        SpawnHelicopter(HelicopterState.Active);
    }

    protected override void SetPiece(PieceType type, Vector3 position, int skin = 0, bool inShop = false)
    {
        base.SetPiece(type, position, skin, inShop);

        // A new helicopter starts deselected, and every piece is snapped to the default sprite
        // position whatever position was passed in.
        if (type == PieceType.Helicopter)
        {
            this.DeselectPiece(PieceDeselectReason.Custom);
        }

        Piece piece = this.GetPiece();
        if (piece != null)
        {
            piece.transform.localPosition = GetDefaultSpritePosition();
        }
    }

    public override bool Use()
    {
        base.Use();

        // After a use, the slot's piece is treated as coming from the helipad.
        if (m_dragSource == PieceDragSource.Inventory)
        {
            m_dragSource = PieceDragSource.Helipad;
        }

        UpdateInventoryIcon();
        
        return true;
    }

    protected override void OnMoveSelectedPieceToPositionEvent(MoveSelectedPieceToPositionEvent e)
    {
        if (!m_isTapModeEnabled)
        {
            return;
        }

        if (m_isPieceSelected
            && e.Source.Id == PieceDragSource.Inventory
            && e.Source.Tag == m_tag)
        {
            this.MoveSelectedPieceToPosition(e.Position, e.Dt);
        }
    }
}
