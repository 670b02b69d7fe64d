using UnityEngine;

/// <summary>
/// The helipad region of older boards: it holds the piece John lifted for the slot with its tag
/// (UpdateHelipadPieceEvent; None empties it) and is a drag source like the respawn. On current
/// boards the helicopter slot (InventoryJhon) does this job, and tutorials remove the helipad.
/// </summary>
public class Helipad : RegionForPiece
{
    protected override void Start()
    {
        base.Start();
        m_dragSource = PieceDragSource.Helipad;
        EventDispatcher.Instance.AddListener<UpdateHelipadPieceEvent>(OnUpdateHelipadPieceEvent);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        EventDispatcher.Instance.RemoveListener<UpdateHelipadPieceEvent>(OnUpdateHelipadPieceEvent);
    }

    private void OnUpdateHelipadPieceEvent(UpdateHelipadPieceEvent e)
    {
        if (e.Tag != m_tag)
        {
            return;
        }

        SetPiece(e.pieceToSet, DEFAULT_PIECE_POSITION);
        PieceSoul soul;
        if (m_gameboard != null && m_gameboard.Souls != null &&
            m_gameboard.Souls.TryGetValue(PieceDragSource.Helipad, out soul))
        {
            SetPieceSoul(soul);
        }
    }
}
