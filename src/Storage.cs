/*
 * Runs the storage slot, a region that holds at most one piece set aside by the player. A piece
 * gets there by drag-drop or, in tap mode, by tapping the storage after selecting a piece.
 * Selection and drag events are tracked in m_selectedPieceDef and m_currentlyDraggingPiece. A
 * hover test based on raycasts scales the storage sprite up and down. When a drop is accepted,
 * DropPieceToStorage copies the piece type and skin into this region and moves the piece's soul
 * entry to the Storage key. It then notifies the source region and may start the storage tutorial.
 */
using UnityEngine;
using Sellevo.Core;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using Config;

/// <summary>
/// Raised by DropPieceToStorage with the type of the piece just stored.
/// </summary>
public class PiecePlacedToStorageEvent : GameEvent
{
	// Fields
	public PieceType PieceType;
}

public class Storage : RegionForPiece
{
	// Fields
	private SelectedPieceDef m_selectedPieceDef;
	[SerializeField]
	private GameObject m_storageSprite;
	[SerializeField]
	private AnimationCurve m_scaleCurve;
	[SerializeField]
	private TextMesh m_label;
	/// <summary>
	/// Prevents OnHoverStart or OnHoverEnd from firing again while the hover state stays the same.
	/// </summary>
	private bool m_isHover;
	private Vector3 m_defaultScale;
	/// <summary>
	/// Guards ScaleToMax and ScaleToMin, so each tween only starts on a real change in state.
	/// </summary>
	private bool m_isNormalScaleNow;
	/// <summary>
	/// Set from drag-move events. While it is null, the hover test does nothing.
	/// </summary>
	private Piece m_currentlyDraggingPiece;
	private readonly float SCALE_MIN = 1f;
	private readonly float SCALE_MAX = 1.2f;
	private readonly object SCALE_ANIM_ID = UniqueAnimationId.Get();

	// Properties
	public int UsagesCount { get; private set; }

	protected override void Start()
	{
		base.Start();
		m_dragSource = PieceDragSource.Storage;
		EventDispatcher.Instance.AddListener<CleanStorageEvent>(OnCleanStorageEvent, ListnerPriority.Normal);
		EventDispatcher.Instance.AddListener<PieceSelectedEvent>(OnPieceSelectedEvent, ListnerPriority.Normal);
		EventDispatcher.Instance.AddListener<PieceDeselectedEvent>(OnPieceDeselectedEvent, ListnerPriority.Normal);
		EventDispatcher.Instance.AddListener<PieceDragDropEvent>(OnPieceDragDropEvent, ListnerPriority.Normal);
		EventDispatcher.Instance.AddListener<CommonBehaviourTouchMovedEvent>(OnCommonBehaviourTouchMovedEvent, ListnerPriority.Normal);
		EventDispatcher.Instance.AddListener<PieceDragMoveEvent>(OnPieceDragMoveEvent, ListnerPriority.Normal);
		EventDispatcher.Instance.AddListener<MoveMadeEvent>(OnMoveMade, ListnerPriority.Low);
		m_defaultScale = m_storageSprite.transform.localScale;
		m_isNormalScaleNow = true;
		m_label.text = Localizator.Instance.Get("gameboard.btn.storage");
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		EventDispatcher.Instance.RemoveListener<CleanStorageEvent>(OnCleanStorageEvent, ListnerPriority.Normal);
		EventDispatcher.Instance.RemoveListener<PieceSelectedEvent>(OnPieceSelectedEvent, ListnerPriority.Normal);
		EventDispatcher.Instance.RemoveListener<PieceDeselectedEvent>(OnPieceDeselectedEvent, ListnerPriority.Normal);
		EventDispatcher.Instance.RemoveListener<PieceDragDropEvent>(OnPieceDragDropEvent, ListnerPriority.Normal);
		EventDispatcher.Instance.RemoveListener<CommonBehaviourTouchMovedEvent>(OnCommonBehaviourTouchMovedEvent, ListnerPriority.Normal);
		EventDispatcher.Instance.RemoveListener<PieceDragMoveEvent>(OnPieceDragMoveEvent, ListnerPriority.Normal);
		EventDispatcher.Instance.RemoveListener<MoveMadeEvent>(OnMoveMade, ListnerPriority.Low);
	}

	private void OnPieceDragMoveEvent(PieceDragMoveEvent e)
	{
		// Drags from the inventory are excluded from the hover scaling.
		if (e.Source == PieceDragSource.Inventory)
		{
			m_currentlyDraggingPiece = null;
			return;
		}
		m_currentlyDraggingPiece = e.Piece;
	}

	private void OnMoveMade(MoveMadeEvent e)
	{
		m_isHelp = false;
		Jump();
	}

	private void OnCommonBehaviourTouchMovedEvent(CommonBehaviourTouchMovedEvent e)
	{
		if (m_boxCollider == null || m_currentlyDraggingPiece == null)
		{
			return;
		}

		Vector3 position = e.TouchPosition;
		// Moves the test point up by 0.7 of the piece height, the same shift
		// IsIntersectionWithStorage uses for drops. Hovering then lines up with where a drop would
		// be accepted.
		position.y += m_currentlyDraggingPiece.GetHeight() * 0.7f;
		RaycastHit2D hit = Physics2D.Raycast(position, Vector2.zero);
		if (hit.collider != null && hit.collider == m_boxCollider)
		{
			if (!m_isHover)
			{
				m_isHover = true;
				OnHoverStart();
			}
		}
		else if (m_isHover)
		{
			m_isHover = false;
			OnHoverEnd();
		}
	}

	private void OnPieceSelectedEvent(PieceSelectedEvent e)
	{
		m_selectedPieceDef = new SelectedPieceDef { Piece = e.Piece, Source = e.Source };
	}

	private void OnPieceDeselectedEvent(PieceDeselectedEvent e)
	{
		// Clears the selection only when the deselect comes from the same source, so a deselect
		// from another region leaves it in place.
		if (m_selectedPieceDef != null && m_selectedPieceDef.Source == e.Source)
		{
			m_selectedPieceDef = null;
		}
	}

	private void OnCleanStorageEvent(CleanStorageEvent e)
	{
		m_label.gameObject.SetActive(true);
		CleanObject();
	}

	protected override void OnTouchEnded(Vector3 touchPosition)
	{
		base.OnTouchEnded(touchPosition);
		// Tap-to-store only applies while the storage is empty and a piece is selected.
		if (m_piece != null || m_selectedPieceDef == null)
		{
			return;
		}
		if (m_selectedPieceDef.Source != PieceDragSource.Respawn && m_selectedPieceDef.Source != PieceDragSource.Helipad && m_selectedPieceDef.Source != PieceDragSource.Inventory)
		{
			return;
		}

		SelectedPieceDef selected = m_selectedPieceDef;
		PieceDragDropEvent evnt = new PieceDragDropEvent
		{
			Source = new PieceDragSourceDef { Id = selected.Source, Tag = selected.Tag },
			Piece = selected.Piece
		};
		// ignoreOffset is true because a tap has no dragged piece height to allow for.
		if (!CanDropPieceToStorage(evnt, true))
		{
			return;
		}

		// Cleared before the delayed drop so that a second tap during the move is ignored.
		m_selectedPieceDef = null;
		EventDispatcher.Instance.Raise(new MoveSelectedPieceToPositionEvent
		{
			Dt = DURATION_MOVE_HOME,
			Position = transform.position,
			Source = new PieceDragSourceDef { Id = selected.Source, Tag = selected.Tag }
		});
		// Waits the same DURATION_MOVE_HOME used by the move event, so the piece is set here once
		// its animation has finished.
		DOTween.Sequence()
			.AppendInterval(DURATION_MOVE_HOME)
			.OnComplete(() =>
			{
				DropPieceToStorage(evnt);
				GameSoundManager.PlayInstallationFiguresEffect();
			});
		ScaleToMax();
	}

	private void AfterDropToStorage()
	{
		UsagesCount++;
		// No tutorial is run if the board check returns true or the tutorial state is already
		// nonzero. For example, the first store on level 5 runs the tutorial, while on level 12
		// the state is just set to 1.
		if (GameManager.Instance.GameBoard.CheckAndProcessSituationOnField() || UserManager.Instance.GetValue<int>("TutorialStorageState", 0) != 0)
		{
			return;
		}
		if (GameManager.Instance.CurrentLevel.LevelNumber > 9)
		{
			UserManager.Instance.SetValue<int>("TutorialStorageState", 1);
			return;
		}
		GameManager.Instance.GameBoard.TutorialController.RunStorageTutorial(true);
	}

	private bool CanDropPieceToStorage(PieceDragDropEvent e, bool ignoreOffset)
	{
		if (!IsTouchEnabled || !gameObject.activeSelf)
		{
			return false;
		}
		// Pieces from these sources can never be stored.
		if (e.Source.Id == PieceDragSource.Storage
			|| e.Source.Id == PieceDragSource.RespawnLevitation
			|| e.Source.Id == PieceDragSource.Inventory
			|| e.Source.Id == PieceDragSource.Shop)
		{
			return false;
		}
		if (e.Source.Id == PieceDragSource.Helipad && e.Piece.CurrentType == PieceType.Helicopter)
		{
			return false;
		}
		// The drop point has to fall inside the storage rectangle and the slot has to be empty.
		return IsIntersectionWithStorage(e.Piece, ignoreOffset) && m_piece == null && e.Piece.CurrentType != PieceType.None;
	}

	private void DropPieceToStorage(PieceDragDropEvent e)
	{
		SetPiece(e.Piece.CurrentType, DEFAULT_PIECE_POSITION, e.Piece.CurrentSkinIndex, false);

		PieceSoul soul;
		switch (e.Source.Id)
		{
			case PieceDragSource.Respawn:
				if (GameManager.Instance.GameBoard.Souls.TryGetValue(PieceDragSource.Respawn, out soul))
				{
					// Moves the soul entry under the Storage key so it follows the piece.
					PieceSoulDictionaryExtentions.RenameKey(GameManager.Instance.GameBoard.Souls, PieceDragSource.Respawn, PieceDragSource.Storage);
					SetPieceSoul(soul);
				}
				EventDispatcher.Instance.Raise(new UpdateRespawnPieceEvent());
				break;
			case PieceDragSource.Inventory:
				EventDispatcher.Instance.Raise(new UpdateInventoryPieceEvent { Tag = e.Source.Tag });
				break;
			case PieceDragSource.Helipad:
				if (GameManager.Instance.GameBoard.Souls.TryGetValue(PieceDragSource.Helipad, out soul))
				{
					PieceSoulDictionaryExtentions.RenameKey(GameManager.Instance.GameBoard.Souls, PieceDragSource.Helipad, PieceDragSource.Storage);
					SetPieceSoul(soul);
				}
				EventDispatcher.Instance.Raise(new UpdateHelipadPieceEvent { Tag = e.Source.Tag });
				// After a helipad piece is stored, selection moves to the respawn region.
				EventDispatcher.Instance.Raise(new SelectPieceInRegionEvent { Source = PieceDragSource.Respawn });
				break;
		}

		DeselectPiece(PieceDeselectReason.AnotherRegionSelected);
		m_label.gameObject.SetActive(false);
		// Forced, because m_piece is now set and would otherwise stop the shrink.
		ScaleToMin(true);
		EventDispatcher.Instance.Raise(new PiecePlacedToStorageEvent { PieceType = e.Piece.CurrentType });
		HideArrow();
		AfterDropToStorage();
	}

	private void OnPieceDragDropEvent(PieceDragDropEvent e)
	{
		if (CanDropPieceToStorage(e, false))
		{
			DropPieceToStorage(e);
		}
		else if (e.Source.Id == PieceDragSource.Helipad)
		{
			ScaleToMin(false);
		}
		m_currentlyDraggingPiece = null;
		// Once a piece is dragged out of the storage, the storage always returns to normal scale.
		if (e.Source.Id == PieceDragSource.Storage)
		{
			ScaleToMin(false);
		}
	}

	private bool IsIntersectionWithStorage(Piece p, bool ignoreOffset)
	{
		// During bot play, the bot's pointer position is used in place of the real mouse.
		Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		if (Automator.Bot.Instance.Mode == Automator.BotMode.Playing)
		{
			mousePosition = Automator.BotInput.Instance.MousePosition;
		}

		Vector2 size = gameObject.GetComponent<RectTransform>().sizeDelta;
		Vector2 center = gameObject.transform.position;
		float offset = 0f;
		if (p != null && !ignoreOffset)
		{
			offset = p.GetHeight();
		}

		float x = mousePosition.x;
		// Example: center (0,0) and size (100,60) give x from -50 to 50 and y from -30 to 30. With
		// a piece height of 20, the shift is 14, so a mouse y of -40 is tested as -26 and counts
		// as inside.
		float y = mousePosition.y + offset * 0.7f;
		float left = center.x - size.x / 2f;
		float right = center.x + size.x / 2f;
		float bottom = center.y - size.y / 2f;
		float top = center.y + size.y / 2f;

		return IComparableExtension.InRange<float>(x, left, right) && IComparableExtension.InRange<float>(y, bottom, top);
	}

	private void ScaleToMax()
	{
		// A storage that already holds a piece never enlarges.
		if (m_piece != null)
		{
			return;
		}
		if (m_isNormalScaleNow)
		{
			DOTween.Kill(SCALE_ANIM_ID, false);
			m_storageSprite.transform
				.DOScale(m_defaultScale * SCALE_MAX, AnimationCurveUtils.GetDuration(m_scaleCurve))
				.SetEase(m_scaleCurve)
				.SetId(SCALE_ANIM_ID);
			m_isNormalScaleNow = false;
		}
	}

	private void ScaleToMin(bool force = false)
	{
		// An occupied storage only shrinks when forced.
		if (m_piece != null && !force)
		{
			return;
		}
		if (!m_isNormalScaleNow)
		{
			DOTween.Kill(SCALE_ANIM_ID, false);
			m_storageSprite.transform
				.DOScale(m_defaultScale * SCALE_MIN, 0.25f)
				.SetEase(Ease.OutQuart)
				.SetId(SCALE_ANIM_ID);
			m_isNormalScaleNow = true;
		}
	}

	protected void OnHoverStart()
	{
		Sellevo.Core.Logger.Log("Storage: HOVER START");
		ScaleToMax();
	}

	protected void OnHoverEnd()
	{
		Sellevo.Core.Logger.Log("Storage: HOVER END");
		ScaleToMin(false);
	}

	public override bool IsFreeForHighlight()
	{
		return gameObject.activeSelf && IsTouchEnabled;
	}

	protected override void ResetState(bool animated = true)
	{
		base.ResetState(animated);
	}

	protected override void OnMoveSelectedPieceToPositionEvent(MoveSelectedPieceToPositionEvent e)
	{
		base.OnMoveSelectedPieceToPositionEvent(e);
	}
}
