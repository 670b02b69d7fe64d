using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DG.Tweening;
using Sellevo.Core;
using UnityEngine;
using UnityEngine.UI;
using Logger = Sellevo.Core.Logger;
using Object = UnityEngine.Object;


[RequireComponent(typeof (GameBoard))]
[RequireComponent(typeof (GameBoardSettings))]
public class GameBoardRenderer : MonoBehaviour
{

    #region Internal State

    [SerializeField]
    private Helipad m_helipad;

    [SerializeField]
    private bool m_drawGizmos;

    [SerializeField]
    private bool m_previewMode;

    // parents
    [SerializeField]
    protected Transform m_effectsContainer;

    private const int ANIMATION_ID = 1123345;

    #endregion

    [SerializeField]
    private CanvasGroup m_hintScoreEffect;
    [SerializeField]
    protected ParticleSystem m_trailParticle;

    #region Getters/Setters

    public TutorialCellsController TutorialCellsController
    {
        get { return m_tutorialCellsController; }
    }

    public Dictionary<CellPoint, float> ZOrdersForCells
    {
        get
        {
            return m_ZOrdersForCells;
        }
    }

    public CanvasGroup HintScoreEffect
    {
        get { return m_hintScoreEffect; }
    }

    public ParticleSystem TrailEffect
    {
        get { return m_trailParticle; }
    }

    public int CurrentlyPlaingAnimationsCount
    {
        get
        {
            return m_currentlyPlaingAnimationsCount;
        }
    }

    #endregion


    #region Hierarchy Management

    private TutorialCellsController m_tutorialCellsController;

    private bool m_pendingAnimations;

    private bool m_isShowAllPieces;

    void OnDrawGizmos()
    {
        if (m_drawGizmos)
        {
            if (m_cells == null)
            {
                return;
            }

            foreach (var pair in m_cells)
            {
                CellPoint p = pair.Key;
                DrawCell(p);
            }
        }
    }

    void Awake()
    {

        m_prefabModifiersCloud = ResourcesManager.Instance.Load<GameObject>("Modifiers/Cloud");

        m_dummyPieces = new List<GameObject>();
        m_pieces = new Dictionary<CellPoint, Piece>();
        m_modifiers = new Dictionary<CellPoint, GameObject>();
        m_animationQueue = new Queue<GameBoardAnimation>();
        m_cells = new Dictionary<CellPoint, GameObject>();
        m_filledCells = new Dictionary<CellPoint, CellGreen>();
        m_selectedCells = new Dictionary<CellPoint, SelectedCellScript>();

        if (TrailEffect)
        {
            TrailEffect.gameObject.SetActive(false);
        }
    }

    void Start()
    {

        FilledCell = ResourcesManager.Instance.Load<GameObject>("GameBoard/CellGreen");
        SelectedCell = ResourcesManager.Instance.Load<GameObject>("GameBoard/SelectCell");
        

        m_gameBoardSettings = GetComponent<GameBoardSettings>();
        m_gameBoard = GetComponent<GameBoard>();


        if (!m_previewMode)
        {
            m_userInput = GetComponent<UserInput>();
            m_matchAnimator = GetComponent<MatchAnimator>();
            m_bonusEmmiter = GetComponent<BonusEmmiter>();
            m_logicProcessor = GetComponent<LogicProcessor>();
            m_tutorialCellsController = new TutorialCellsController(this);

            m_levitationCellsController = new LevitationCellsController(this);

            var root = GameObject.Find("Root");
            transform.SetParent(root.transform);


        m_userInput.OnGameBoardHoverLeave += OnGameBoardHoverLeave;
        m_userInput.OnGameBoardHoverMove += OnGameBoardHoverMove;
            m_userInput.OnGameBoardHoverEnter += OnGameBoardHoverEnter;
            EventDispatcher.Instance.AddListener<AnimateMissionBuildPieceEvent>(OnAnimateMissionBuildPieceEvent);
            EventDispatcher.Instance.AddListener<GameboardAnimationsCompletedEvent>(OnGameboardAnimationsCompletedEvent);
            EventDispatcher.Instance.AddListener<GameOverEvent>(OnGameOverEvent);
            EventDispatcher.Instance.AddListener<DialogChangedStateEvent>(OnShowAllPieces);
            EventDispatcher.Instance.AddListener<ButterflyEndFlyingEvent>(OnButterflyEndFlyingEvent);
            EventDispatcher.Instance.AddListener<PieceDragStartEvent>(OnPieceDragStartEvent);
            EventDispatcher.Instance.AddListener<MoveMadeEvent>(OnMoveMadeEvent);
        }
    }




    void OnDestroy()
    {
        try
        {
            if (!m_previewMode)
            {
                EventDispatcher.Instance.RemoveListener<AnimateMissionBuildPieceEvent>(OnAnimateMissionBuildPieceEvent);
                EventDispatcher.Instance.RemoveListener<GameboardAnimationsCompletedEvent>(
                    OnGameboardAnimationsCompletedEvent);
                EventDispatcher.Instance.RemoveListener<GameOverEvent>(OnGameOverEvent);
                EventDispatcher.Instance.RemoveListener<DialogChangedStateEvent>(OnShowAllPieces);
                EventDispatcher.Instance.RemoveListener<ButterflyEndFlyingEvent>(OnButterflyEndFlyingEvent);
                EventDispatcher.Instance.RemoveListener<PieceDragStartEvent>(OnPieceDragStartEvent);
                EventDispatcher.Instance.RemoveListener<MoveMadeEvent>(OnMoveMadeEvent);
                if (m_tutorialCellsController != null)
                {
                    m_tutorialCellsController.OnDestroy();
                }

                if (m_levitationCellsController != null)
                {
                    m_levitationCellsController.OnDestroy();
                }
            }
            m_moveHighlightAnimator.CleanupEventsSubscribtion();
        }
        catch (Exception e)
        {

            Logger.LogError("CRASH - AAA, 4TO DELAT', BEDA!!!");
        }
    }
    private void OnShowAllPieces(DialogChangedStateEvent ev)
    {
        if(!m_isShowAllPieces && ev.Self != null && ev.Self as DialogGeneric2 != null && ev.Self.CurrentDialogState == DialogState.EndHideAnimation)
        {
            StartSpawnPiecesAnimation();
        }
    }
    #endregion

    public void Update()
    {
    }

    private void OnButterflyEndFlyingEvent(ButterflyEndFlyingEvent e)
    {
        SpawnButterfly();
    }

    public void AnimateTrail(Piece piece, bool isShow)
    {
        if (piece == null)
        {
            TrailEffect.transform.SetParent(m_effectsContainer);
            TrailEffect.Stop();
            return;
        }

        if (isShow)
        {
            TrailEffect.transform.localScale = Vector3.one;
            TrailEffect.transform.SetParent(piece.transform);
            TrailEffect.transform.position = piece.transform.position;
            TrailEffect.gameObject.SetActive(true);
            TrailEffect.Play(true);
        }
        else
        {
            TrailEffect.transform.SetParent(m_effectsContainer);
            TrailEffect.Stop();
        }
    }
    #region Event

    private void OnAnimateMissionBuildPieceEvent(AnimateMissionBuildPieceEvent e)
    {
        var buildMissionTarget = GameObject.Find("MissionTargetIco_Build");
        if (buildMissionTarget != null)
        {
            var point = CellPoint.Zero;
            if (e.PieceBuildedEvent.Point.HasValue)
            {
                point = e.PieceBuildedEvent.Point.Value;
            }
            var dummyPiece = AddDummyPieceToBoard(point, e.PieceBuildedEvent.PieceType, false);
            if (e.PieceBuildedEvent.CustomSpawnPosition.HasValue)
            {
                var customSpawnPosition = (Vector2)e.PieceBuildedEvent.CustomSpawnPosition.Value;
                dummyPiece.transform.position = new Vector3(customSpawnPosition.x, customSpawnPosition.y, dummyPiece.transform.position.z);
            }
            dummyPiece.SetSortingOrder(15);
            dummyPiece.SetSortingLayer("Default");

            

            var from = dummyPiece.transform.position;
            from.z = -30f;
            var finalPos = buildMissionTarget.transform.position;
            finalPos.z = -3f;
            dummyPiece.transform.position = from;
            dummyPiece.Color = new Color(0, 0, 0, 0);
            var delay = e.PieceBuildedEvent.MatchStep == 0 ? 0.4f :e.PieceBuildedEvent.MatchStep * 0.9f;

            float dist = Vector2.Distance(new Vector2(from.x, from.y), new Vector2(finalPos.x, finalPos.y));
            const float speed = 1200f;
            float correctedTime = dist / speed;

            AnimateTrail(dummyPiece, true);
            DOTween.Sequence().AppendInterval(delay).AppendCallback(() =>
            {
                dummyPiece.transform.DOMove(finalPos, correctedTime).SetEase(Ease.InOutQuad).OnComplete(
                    () =>
                    {
                        AnimateTrail(dummyPiece, false);
                    });
                dummyPiece.transform.DOScale(0.65f, correctedTime).OnComplete(
                    () =>
                    {
                        EventDispatcher.Instance.Raise(new HighlightLevelTargetEvent() { MissionName = MissionName.Build });
                        PieceFactory.Instance.FastDestroy(dummyPiece);
                    });
                dummyPiece.Color = new Color(1f, 1f, 1f, 1f);
            });
        }
    }

    public void SyncLogicAndView(bool isFastForward)
    {
        FillBoardFromLogicMatrix(isFastForward);
    }

    private void OnGameboardAnimationsCompletedEvent(GameboardAnimationsCompletedEvent e)
    {
        if (m_pendingAnimations)
        {
            m_pendingAnimations = false;
            AnimateAll(false);
        }
    }

    private void OnGameOverEvent(GameOverEvent e)
    {
        if (m_tutorialCellsController != null)
        {
            m_tutorialCellsController.ClearAllTutorialCells();
        }

    }
    #endregion
    #region Allow Fast Forward

    private void SpawnButterfly()
    {
        var point = new CellPoint(RandomUtils.IntRange(0, m_gameBoardSettings.FieldWidth - 1),
            RandomUtils.IntRange(0, m_gameBoardSettings.FieldHeight - 1));
        var pos = GetCellWorldPositionInUnits(point);
        var size = m_gameBoardSettings.SizeOfOneCell;
        pos.x += RandomUtils.Boolean() ? -size.x / 2 : size.x / 2;
        pos.y += RandomUtils.Boolean() ? -size.y / 2 : size.y / 2;
        EventDispatcher.Instance.Raise(new UpdateButterflyEvent() {Position = pos});
    }

    #region Setup

    public void Init()
    {
        GameManager.Instance.GameBoardRenderer = this;
        m_moveHighlightAnimator = new MoveHighlightAnimator(m_gameBoard, this);

        if (!m_previewMode)
        {
            m_moveHighlightAnimator.SubscribeEvents(m_userInput);
        }
        DrawLayout();
        CreateBuilding();
    }

    private void CreateBuilding()
    {
        var levelDef = m_gameBoard.Level.LevelConfig.GameBoardBuildingDef;
        if(levelDef == null)
        {
            return;
        }
        var targetType = levelDef.TargetType;
        var bg = (GameObject)GameObject.Instantiate(ResourcesManager.Instance.Load<GameObject>("GameBoard/Buildings/GameBoard"+targetType));
        var offset = Vector3.zero;
        bg.transform.SetParent(transform, false);
        switch (targetType.ToLower())
        {
            case "shippart1":
                offset.x += 1 * m_gameBoardSettings.SizeOfOneCell.x;
                offset.y += 3 * m_gameBoardSettings.SizeOfOneCell.y;
                break;
            case "shippart2":
                offset.x += 3 * m_gameBoardSettings.SizeOfOneCell.x;
                offset.y += 1 * m_gameBoardSettings.SizeOfOneCell.y;
                break;
            case "well":
            case "arty":
                break;
            case "crest":
            case "bakery":
                offset.x += 4 * m_gameBoardSettings.SizeOfOneCell.x + 13;
                offset.y += 4 * m_gameBoardSettings.SizeOfOneCell.y + 13;
                break;
            case "windmill":
            case "apiary":
            case "plagueboiler":
                offset.x += 2 * m_gameBoardSettings.SizeOfOneCell.x;
                offset.y += 3 * m_gameBoardSettings.SizeOfOneCell.y;
                break;
        }

        bg.transform.position = new Vector3(m_gameBoard.transform.position.x, m_gameBoard.transform.position.y, -2);
        bg.transform.position += offset;

        if (!m_previewMode)
        {
            bg.GetComponent<GameBoardBuilding>().Init(levelDef);
        }
    }
    #endregion
    #endregion

    #region Creating of objests

    private void DrawCell(CellPoint p)
    {
        Vector2 vec = transform.position;
        float widthOfADelta = m_gameBoardSettings.SizeOfOneCell.x;
        float heightOfADelta = m_gameBoardSettings.SizeOfOneCell.y;
        vec += new Vector2(p.x*widthOfADelta, p.y*heightOfADelta);

        Gizmos.color = Color.red;
        Vector2 left = new Vector2(vec.x - widthOfADelta/2, vec.y - heightOfADelta/2);
        Vector2 right = new Vector2(vec.x + widthOfADelta/2, vec.y - heightOfADelta/2);
        Vector2 rightTop = new Vector2(vec.x - widthOfADelta/2, vec.y + heightOfADelta/2);
        Vector2 topLeft = new Vector2(vec.x + widthOfADelta/2, vec.y + heightOfADelta/2);

        Gizmos.color = Color.red;

        Gizmos.DrawLine(left, rightTop);
        Gizmos.DrawLine(rightTop, topLeft);
        Gizmos.DrawLine(topLeft, right);
        Gizmos.DrawLine(right, left);

        Gizmos.DrawIcon(vec, "point.png", false);
    }

    // ReSharper disable once InconsistentNaming
    public void CreateSelectedCells()
    {
        var selectedCells = new GameObject();
        selectedCells.name = "Selected Cells Host";
        var localPosition = new Vector3(0,0,-6);
        selectedCells.transform.position = localPosition;
        selectedCells.transform.SetParent(transform, false);
        for (int j = m_gameBoardSettings.FieldHeight - 1; j >= 0; j--)
        {
            for (int i = 0; i < m_gameBoardSettings.FieldWidth; i++)
            {
                var cell = AddSelectedCell(new CellPoint(i, j));
                cell.transform.SetParent(selectedCells.transform);
            }
        }
    }

    #region Object management (API)



    private GameObject AddPieceToBoard(PieceType pieceType, CellPoint point, int skin = 0, PieceSoul soul = null)
    {
        if (m_pieces.ContainsKey(point))
        {
            Logger.LogWarning(string.Format("Can't set {0} to cell {1} - it's already occupied with {2}", pieceType,
                point, m_pieces[point]));

            return m_pieces[point].gameObject;
        }
        var piece = InstantiatePieceOnTheField(point, pieceType);
        m_pieces.Add(point, piece);
        piece.SetSkin(skin);
        if (piece.Grounded)
        {
            AddFilledCell(point, true);
        }

        if (!m_previewMode)
        {
            AddSoulRelatedGraphics(piece, soul);
        }

        if (m_previewMode)
        {
            piece.EnablePreviewMode();
        }
        return piece.gameObject;
    }

    private GameObject AddModifierToBoard(CellModifierType modifier, CellPoint p)
    {
        var offsetPos = GetCellPositionInUnits(p);
        
        var tempVector3 = (Vector3)offsetPos + m_prefabModifiersCloud.GetComponent<Transform>().position;
        tempVector3.z = m_ZOrdersForCells[p] - 8.5f;

        GameObject go = FastPoolManager.GetPool(m_prefabModifiersCloud, true).FastInstantiate(null);
        go.transform.SetParent(transform);

        go.transform.localPosition = tempVector3;

        go.name = "Cloud " + p.ToString();
        m_modifiers.Add(p, go);


        return go;
    }

    private GameObject RemoveModifierFromBoard(CellModifierType modifier, CellPoint p, bool destroyGameObject)
    {
        GameObject result = null;
        var modifierAt = GetModifierAt(p);
        if (modifierAt != null)
        {
            m_modifiers.Remove(p);
            if (destroyGameObject)
            {
                FastPoolManager.GetPool(m_prefabModifiersCloud, true).FastDestroy(modifierAt);
            }
            else
            {
                result = modifierAt;
            }
        }

        return result;
    }

    private Piece AddDummyPieceToBoard(CellPoint point, PieceType pieceType, bool respectFastForward, int skin = 0)
    {
        var piece = InstantiatePieceOnTheField(point, pieceType);
        piece.SetSkin(skin);
        if (respectFastForward)
        {
            m_dummyPieces.Add(piece.gameObject);
        }
        return piece;
    }


    private void CalculateZOrders()
    {
        m_ZOrdersForCells = new Dictionary<CellPoint, float>();
        int tempCount = 0;
        float zOrder = 0;
        for (int j = m_gameBoardSettings.FieldHeight - 1; j >= 0; j--)
        {
            for (int i = 0; i < m_gameBoardSettings.FieldWidth; i++)
            {
                tempCount++;
                zOrder = 1f - tempCount / 1000f;
                m_ZOrdersForCells[new CellPoint(i, j)] = zOrder;
            }
        }
    }

    private GameObject AddSelectedCell(CellPoint p)
    {
        if (m_selectedCells.ContainsKey(p) || SelectedCell == null)
        {
            return null;
        }

        var go = InstantiatePrefabOnTheField(SelectedCell, p.x, p.y, -2);
        var script = go.GetComponent<SelectedCellScript>();
        m_selectedCells.Add(p, script);
            
        script.SetAlphaForActiveCell(new SelectedCellAnimationDef()
        {
            AnimationType = AnimationCellTypeEnum.Hide
        });

        go.name = string.Format("{2}{0},{1}]", p.x, p.y, "SelectedCell [");
        return go;
    }

    private void AddFilledCell(CellPoint p, bool animated)
    {
        if (m_filledCells.ContainsKey(p))
        {
            return;
        }

        var zOrder = m_ZOrdersForCells[p] - 1.5f;
        var go = InstantiatePrefabOnTheField(FilledCell, p.x, p.y, zOrder).GetComponent<CellGreen>();
        m_filledCells.Add(p, go);
        if (animated)
        {
            go.ToggleVisibility(false,false);
            go.ToggleVisibility(true,true);
        }
        else
        {
            go.ToggleVisibility(true, false);
        }
        
    }

    #region Filled Cells
    public void RemoveFilledCell(CellPoint p, bool animated = true)
    {

        CellGreen go;
        if (m_filledCells.TryGetValue(p, out go))
        {
            m_filledCells.Remove(p);
            go.ToggleVisibility(false, animated, () =>
            {
                go.FastDestroy();

            });
            
        } 
    }
    #endregion
    private GameObject MovePieceAcrossBoard(CellPoint from, CellPoint to)
    {
        var pieceToMove = GetPieceAt(from);
        m_pieces.Remove(from);
        m_pieces.Add(to, pieceToMove);
        return pieceToMove.gameObject;
    }

    public Piece RemovePieceFromBoard(CellPoint p, bool destroyGameObject)
    {
        Piece result = null;
        var pieceAt = GetPieceAt(p);
        if (pieceAt != null)
        {
            m_pieces.Remove(p);
            if (destroyGameObject)
            {
                PieceFactory.Instance.FastDestroy(pieceAt);
            }
            else
            {
                result = pieceAt;
            }
        }

        return result;
    }

    private GameObject UpgradePieceOnBoard(CellPoint p, PieceType newPieceType, bool allowRemoveFilledCell, int skin = 0)
    {
        if (allowRemoveFilledCell && !PieceFactory.Instance.GetPieceAsPiece(newPieceType).Grounded)
        {
            RemoveFilledCell(p, true);
        }
        RemovePieceFromBoard(p, true);
        return AddPieceToBoard(newPieceType, p, skin);

    }

    private void OnGameBoardHoverEnter()
    {
        
    }

    private void OnGameBoardHoverMove(CellPoint p, Piece draggingObject)
    {
        try
        {
            ShowSelectCell(p, draggingObject);
        }
        catch (Exception e)
        {
            Logger.Log(e);
        }
    }

    private void OnGameBoardHoverLeave()
    {
        HideCellSelection();
    }

    private void OnPieceDragStartEvent(PieceDragStartEvent e)
    {
        if (e.source != PieceDragSource.Inventory || e.piece.CurrentType != PieceType.Crystal)
        {
            TutorialCellsController.ClearAllCrystalCells();
            return;
        }

        var crystalCells =
            m_logicProcessor.FindAllCellsWithType(PieceType.Free).FindAll(point => m_logicProcessor.IsCanMatchUsingCrystalAtPoint(point));

        crystalCells.ForEach(point =>
        {
            TutorialCellsController.HighlightCrystalCell(point);
        });
    }

    private void OnMoveMadeEvent(MoveMadeEvent e)
    {
        TutorialCellsController.ClearAllCrystalCells();
    }
    #endregion

    #region Cell select
    private void ShowSelectCell(CellPoint p, Piece draggingObject)
    {
        var pieceType = m_gameBoard.GetPieceAtCell(p);
        var pieceDropTarget = draggingObject != null ? draggingObject.DropTarget : PieceDropTarget.NotSet;

        bool empty = false;
        switch (pieceDropTarget)
        {
            case PieceDropTarget.NotSet:
                break;
            case PieceDropTarget.FreeCell:
                if (pieceType == PieceType.Free)
                {
                    empty = true;
                }
                break;
            case PieceDropTarget.OccupiedCell:
                if (pieceType != PieceType.Free && pieceType != PieceType.Wall)
                {
                    empty = true;
                }
                break;
            case PieceDropTarget.FreeOrOccupiedCell:
                if (pieceType != PieceType.Wall)
                {
                    empty = true;
                }
                break;
            case PieceDropTarget.Any:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        if (draggingObject == null )
        {
            if(pieceType != PieceType.Wall)
            {
                empty = true;
            }
        }

        if (m_gameBoard.IsCellLocked(p))
        {
            empty = false;
        }

        if (m_gameBoard.GetCellModifiers(p).Has(CellModifierType.FogOfWar))
        {
            if (draggingObject && draggingObject.CurrentType != PieceType.Saw)
            {
                empty = false;
            }
        }

        if (draggingObject != null && draggingObject.CurrentType == PieceType.Helicopter)
        {
            
            if (PieceFactory.Instance.GetPieceAsPiece(pieceType).HelicopterResist)
            {
                empty = false;
            }
        }

        if (draggingObject != null && draggingObject.CurrentType == PieceType.Saw)
        {
            empty = m_gameBoard.IsCanUseSawAtCell(p);
        }

        if (draggingObject != null && empty && draggingObject.CurrentType == PieceType.Crystal && !m_logicProcessor.IsCanMatchUsingCrystalAtPoint(p))
        {
            empty = false;
        }

        if (empty && DialogsController.Instance.GetCountDialogs() == 0)
        {
            HideCellSelection();
            var selectedCell = m_selectedCells[p];
            selectedCell.gameObject.SetActive(true);

            var selectedCellDef = new SelectedCellAnimationDef()
            {
                AnimationType = AnimationCellTypeEnum.Show,
                Callback = () =>
                    {
                        foreach (var selectedCellPair in m_selectedCells)
                        {
                            var obj = selectedCellPair.Value.gameObject;
                            if (!obj.gameObject.activeSelf) continue;
                            var cachedScript = selectedCellPair.Value;
                            if (cachedScript.AnimationCellType == AnimationCellTypeEnum.None)
                            {
                                continue;
                            }
                            if (obj == selectedCell)
                            {
                                var cachedObj = obj;
                                var hideSelectedCelldef = new SelectedCellAnimationDef()
                                {
                                    AnimationType = AnimationCellTypeEnum.Hide,
                                    Callback = () =>
                                    {
                                        cachedObj.SetActive(false);
                                        cachedScript.AnimationCellType = AnimationCellTypeEnum.None;
                                    }
                                };
                                cachedScript.SetAlphaForActiveCell(hideSelectedCelldef);
                            }
                            
                        }
                    }
            };

            var alphaChild = selectedCell.GetComponent<SelectedCellScript>();
            if (alphaChild != null)
            {
                alphaChild.SetAlphaForActiveCell(selectedCellDef);
            }
           
        }
        else
        {
            HideCellSelection();
        }
        if (empty && draggingObject != null)
        {
            m_moveHighlightAnimator.Animate(p, draggingObject);
        }
        else
        {
            if (m_moveHighlightAnimator.CurrentAnimationCell.Equals(new CellPoint(-1,-1)) || !m_moveHighlightAnimator.LastPoint.Equals(p))
            {
                m_moveHighlightAnimator.StopCurrentAnimation(false);
                m_moveHighlightAnimator.ResetPoints();
            }
            m_moveHighlightAnimator.StopCurrentAnimationHint();
        }
    }
    #endregion


    #region Privates

    //Returns the piece at the given cellPoint if there is any

    public Piece GetPieceAt(CellPoint cellPoint)
    {
        return m_pieces.ContainsKey(cellPoint) ? m_pieces[cellPoint] : null;
    }

    private GameObject GetModifierAt(CellPoint cellPoint)
    {
        return m_modifiers.ContainsKey(cellPoint) ? m_modifiers[cellPoint] : null;
    }

    private void HideCellSelection()
    {
        foreach (var selectedCellPair in m_selectedCells)
        {
            var obj = selectedCellPair.Value.gameObject;
            if (!obj.gameObject.activeSelf) continue;
            var cachedScript = selectedCellPair.Value;
            if (cachedScript.AnimationCellType == AnimationCellTypeEnum.None)
            {
                continue;
            }
            var cachedObj = obj;
            var selectedCelldef = new SelectedCellAnimationDef()
            {
                AnimationType = AnimationCellTypeEnum.Hide,
                Callback = () =>
                {
                    cachedObj.SetActive(false);
                    cachedScript.AnimationCellType = AnimationCellTypeEnum.None;
                }
            };
            cachedScript.SetAlphaForActiveCell(selectedCelldef);
        }
    }
    private void FillBoardFromLogicMatrix(bool isFastForward)
    {
#if UNITY_STANDALONE_WIN
        var stopWatch  = new Stopwatch();
        stopWatch.Start();
#endif

        if (m_ZOrdersForCells == null || m_ZOrdersForCells.Count == 0)
        {
            CalculateZOrders();
        }

        var matrixClone = m_gameBoard.GetLogicMatrixClone();
        var modifiersMatrixClone = m_gameBoard.GetModifiersMatrixClone();

        for (var i = 0; i < m_gameBoardSettings.FieldWidth; i++)
        {
            for (var j = 0; j < m_gameBoardSettings.FieldHeight; j++)
            {
                var p = new CellPoint(i, j);
                var pieceType = matrixClone[i, j];
                if (m_pieces.ContainsKey(p) && m_pieces[p].CurrentType == pieceType && pieceType != PieceType.B1)
                {
                    var piece = GetPieceAt(p);
                    var current = piece.Color;
                    current.a = 1f;
                    piece.Color = current;
                }
                else
                {
                    var piece = GetPieceAt(p);
                    int skin = piece != null ? piece.CurrentSkinIndex : 0;
                    RemovePieceFromBoard(p, true);
                    RemoveFilledCell(p, false);
                    if (pieceType != PieceType.Wall && pieceType != PieceType.Free)
                    {
                        PieceSoul soul;
                        m_gameBoard.Souls.TryGetValue(p, out soul);
                        AddPieceToBoard(pieceType, new CellPoint(i, j), skin, soul);
                    }
                    var modifiersChanges = modifiersMatrixClone[i, j];
                    var modifiersFact = CellModifierType.Standard;
                    if (m_modifiers.ContainsKey(p))
                    {
                        modifiersFact |= m_modifiers[p].GetComponent<CellModifier>().CurrentType;
                    }
                    if (modifiersChanges != modifiersFact)
                    {
                        var modifierTypes = EnumUtils.GetValues<CellModifierType>();
                        foreach (var type in modifierTypes)
                        {
                            var fromMatrix = modifiersChanges.Has(type);
                            var onBoard = modifiersFact.Has(type);
                            if (fromMatrix != onBoard)
                            {
                                if (fromMatrix)
                                {
                                    AddModifierToBoard(type, new CellPoint(i, j));
                                }
                                else
                                {
                                    RemoveModifierFromBoard(type, new CellPoint(i, j), true);
                                }
                            }
                        }
                    }
                }
            }
        }
#if UNITY_STANDALONE_WIN
        Logger.LogFormat("FillBoardFromLogicMatrix: {0}ms", stopWatch.ElapsedMilliseconds);
#endif
    }


    public static void AddSoulRelatedGraphics(Piece piece, PieceSoul soul)
    {
        if (soul != null)
        {
            if (soul.GetType() == typeof (ChestSoul))
            {
                var chestPiece = piece.GetComponent<ChestPiece>();
                if (chestPiece == null)
                {
                    Logger.LogError("Bad level config: Chest soul specified without chest piece");
                    return;
                }
                chestPiece.CurrentLevel = ((ChestSoul) soul).CurrentLevel;
                chestPiece.MaxLevel = ((ChestSoul) soul).MaxLevel;
            }
            else if (soul.GetType() == typeof (PieceWithCargoSoul))
            {
                var soulWithCargo = (PieceWithCargoSoul) soul;
                var pieceGameObject = piece.gameObject;
                var cargoSample = ResourcesManager.Instance.Load<GameObject>("GameBoard/Cargo");
                var cargoObject = (GameObject) GameObject.Instantiate(cargoSample);
                cargoObject.transform.SetParent(pieceGameObject.transform, false);
                var cargoComponent = cargoObject.GetComponent<PieceCargo>();
                cargoComponent.CurrencyType = soulWithCargo.Price.Currency;
                cargoComponent.Init();
                piece.SetCargo(cargoComponent);

            }
        }
    }

    private void CreateFilledCells()
    {
        for (var i = 0; i < m_gameBoardSettings.FieldWidth; i++)
        {
            for (var j = 0; j < m_gameBoardSettings.FieldHeight; j++)
            {
                var go = InstantiatePrefabOnTheField(FilledCell, i, j, 1);
                var debugText = go.GetComponentInChildren<Text>();
                debugText.text = string.Format("[{0},{1}]", i, j);
            }
        }
    }

    public Vector2 GetCellPositionInUnits(CellPoint p)
    {
        var position = new Vector2(p.x*m_gameBoardSettings.SizeOfOneCell.x + m_gameBoardSettings.OffsetWidth,
                                     p.y*m_gameBoardSettings.SizeOfOneCell.y + m_gameBoardSettings.OffsetHeight);
        return position;
    }

    public Vector2 GetCellWorldPositionInUnits(CellPoint p)
    {
        var zero = new Vector2(transform.localPosition.x, transform.localPosition.y);
        var position = zero + GetCellPositionInUnits(p);
        return position;
    }

    public Vector3 GetPositionForPieceTypeInCell(CellPoint p, Piece piece)
    {
        var point2 = (Vector3)GetCellPositionInUnits(p);
        var pos = piece.transform.position + point2;

        pos.z = m_ZOrdersForCells[p] - 6f;

        return pos;
    }

    private Piece InstantiatePieceOnTheField(CellPoint p, PieceType type)
    {
        var piece = PieceFactory.Instance.GetPieceAsPiece(type);

        var pos = GetPositionForPieceTypeInCell(p, piece);

        var go = PieceFactory.Instance.FastInstantiate(piece.gameObject, pos, Quaternion.identity);

        go.transform.SetParent(transform);
        go.transform.localPosition = pos;
        return go.GetComponent<Piece>();
    }

    private GameObject InstantiatePrefabOnTheField(GameObject prefab, int x, int y, float z)
    {
        var pos = (Vector3)GetCellPositionInUnits(new CellPoint(x, y));

        var go = FastPoolManager.GetPool(prefab, true).FastInstantiate(new Vector3(0, 0), Quaternion.identity, null);
        go.name = string.Format("{2}' {0} {1}", x, y, prefab.GetType().Name);
        go.transform.SetParent(transform);
        go.transform.localPosition = new Vector3(pos.x, pos.y, z);
        
        return go;
    }
    #endregion
    #region Cells drawing
    /// <summary>
    /// Creates visuals for the cell at [x,y]. Assume that we already have information on whether the cell is empty and not.
    /// </summary>
    /// <param name="p"> position of the cell on the board.</param>
    /// <param name="matrix"> logic matrix of the board.</param>
    private GameObject GetCellObject(CellPoint p, PieceType[,] matrix)
    {
        if (matrix[p.x, p.y] == PieceType.Wall)
        {
            return null;
        }

        
        string nameString = (p.x + p.y)%2 == 0 ? "Cell1" : "Cell2";

        string prefabName = string.Format("Cells/{0}_{1}", nameString, "default");
        
        var prefab = ResourcesManager.Instance.Load<GameObject>(prefabName);
        var go = FastPoolManager.GetPool(prefab, true).FastInstantiate();
        go.GetComponent<CellBack>().Prefab = prefab;
        return go;
    }

    private void DrawLayout()
    {

        var matrix = m_gameBoard.GetLogicMatrixClone();
        
        // Cleanup
        foreach (var tpair in m_cells)
        {
            GameObject r = tpair.Value;
            r.GetComponent<CellBack>().FastDestroy();
        }

        m_cells.Clear();

        var count = 0;

        var basePos = transform.position;

        for (var j = m_gameBoardSettings.FieldHeight - 1; j >= 0; j--)
        {
            for (var i = 0; i < m_gameBoardSettings.FieldWidth; i++)
            {
                var p = new CellPoint(i, j);
                var go = GetCellObject(p, matrix);
                if (go == null)
                {
                    continue;
                }
                count++;
                m_cells.Add(p, go);
                go.transform.SetParent(transform);
                var zOrder =  -1 + m_ZOrdersForCells[new CellPoint(i, j)];
                go.transform.position = new Vector3(basePos.x + i*(int) m_gameBoardSettings.SizeOfOneCell.x,
                                                    basePos.y + j*(int) m_gameBoardSettings.SizeOfOneCell.y,
                                                    zOrder);
                go.name = string.Format("Cell {0} [{1},{2}]", count, i, j);
                var cb = go.GetComponent<CellBack>();
                cb.CellPoint = new CellPoint(i, j);
                var selCell = AddSelectedCell(new CellPoint(i, j));
                if (selCell != null)
                {
                    selCell.transform.SetParent(go.transform);
                }
            }
        }
        if (!m_previewMode)
        {
            PreloadSpawnPiecesAnimation();
            StartSpawnPiecesAnimation();
        }
    }
    #endregion

    #region Animations

    private void PreloadSpawnPiecesAnimation()
    {
        foreach (var kvPair in m_pieces)
        {
            kvPair.Value.gameObject.AnimateSprite(0, 0, 0);
            kvPair.Value.gameObject.SetForUi(0);
            RemoveFilledCell(kvPair.Key, false);
        }
    }

    public void StartSpawnPiecesAnimation()
    {
        m_isShowAllPieces = true;
        var valuesDictionary = m_pieces.Keys.ToList();
        valuesDictionary = valuesDictionary.Shuffle<CellPoint>();
        var tapDelta = valuesDictionary.Count() <= 15 ? 0.07f : 0.032f;
        float tapTimer = 0;
        foreach (var cellPoint in valuesDictionary)
        {
            var piece = m_pieces[cellPoint];
            piece.gameObject.AnimateSprite(0, 0, 0);
            piece.transform.localScale = Vector3.one * 0.6f;
            PiecePunchAnimation(piece, cellPoint, tapTimer, 1.4f);
            tapTimer += tapDelta;
        }

        DOTween.Sequence().AppendInterval(tapTimer + 0.5f).AppendCallback(() => {
            EventDispatcher.Instance.Raise(new SpawnPiecesAnimationEnd());
        });
    }

    private void PiecePunchAnimation(Piece piece, CellPoint p, float delay, float duration)
    {
        DOTween.Sequence().AppendInterval(delay).AppendCallback(() =>
        {
            piece.gameObject.AnimateSprite(1, 0.1f, 0, Ease.Linear);
            piece.gameObject.AnimateUi(1, 0.1f, 0, Ease.Linear);
            piece.transform.DOScale(Vector3.one, duration).SetEase(Ease.OutElastic);
            if (piece.Grounded)
            {
                AddFilledCell(p, true);
            }
        });
    }

    public void WindEffectAnumation(int delay)
    {
        var values = m_pieces;
        var orderedDict = from p in values orderby p.Key.x select p;
        var tapDelta = 0.2f;
        var delayTimer = 1.0f;
        foreach (var cellPoint in orderedDict)
        {
            if( cellPoint.Value.CurrentType == PieceType.A2 && cellPoint.Value.CurrentType == PieceType.A2)
            {
                var pieceTemp = cellPoint.Value;
                CoroutineExecuter.Execute(() => { pieceTemp.RunAnimationState(AnimationStateType.Idle);}, delayTimer + tapDelta * cellPoint.Key.x );
                CoroutineExecuter.Execute(() => { pieceTemp.StopAnimationState(AnimationStateType.Idle); }, delayTimer + tapDelta * cellPoint.Key.x + 2.0f );
            }


        }
    }

    public void BuildingEffectAnimation()
    {
        var values = m_pieces;
        var pieceList = values.Values.ToList().FindAll(p => p.CurrentType == PieceType.A4 || p.CurrentType == PieceType.A5);
        if (pieceList.Any())
        {
            int pos = UnityEngine.Random.Range(0, pieceList.Count());
            var building = pieceList[pos];
            building.RunAnimationState(AnimationStateType.Idle);
            CoroutineExecuter.Execute(() => { building.StopAnimationState(AnimationStateType.Idle); }, 2f);
        }
    }

    public void MenWalkAnimation(Piece man)
    {
        if(man.CurrentType == PieceType.B1)
        {
            man.RunAnimationState(AnimationStateType.Action);
        }
    }

    public void MenIdleAnimation()
    {
        var values = m_pieces;
        var pieceList = values.Values.ToList().FindAll(p => p.CurrentType == PieceType.B1 || p.CurrentType == PieceType.B2 || p.CurrentType == PieceType.B3);

        if (pieceList.Any())
        {
            int pos = UnityEngine.Random.Range(0, pieceList.Count());
            var man = pieceList[pos];
            man.RunAnimationState(AnimationStateType.Idle);
        }
    }

    public void ShowParticleAtCell(CellPoint p, string name)
    {
        Vector2 vec = gameObject.transform.position;
        vec += GetCellPositionInUnits(p);
        ParticleFactory.Instance.Play(name, vec, true);
    }
    #endregion

    #region Anims Queue
    public void AnimateAll(bool allowFastForward)
    {
        if (allowFastForward)
        {
            AnimationFastForward();
        }

        if (m_currentlyPlaingAnimationsCount > 0)
        {
            m_pendingAnimations = true;
            return;
        }

        m_currentlyPlaingAnimationsCount = m_animationQueue.Count;
        float currentTime = Time.realtimeSinceStartup;
        var logger = new System.Text.StringBuilder();
        while (m_animationQueue.Count > 0)
        {
            
            var animation = m_animationQueue.Dequeue();
            var type = animation.GetType();
            var method = GetType().GetMethod("Animate", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, new [] { type}, null);

            logger.AppendFormat("Animation {1} find: {0}ms\n", (Time.realtimeSinceStartup - currentTime) * 1000, type );
            if (method != null)
            {
                method.Invoke(this, new object[] { animation });
                logger.AppendFormat("Animation {1} Invoke: {0}ms\n", (Time.realtimeSinceStartup - currentTime) * 1000, type);
            }
            else
            {
                Logger.LogError("Not found method for animation with type: " + type);
            }
        }
        logger.Append(string.Format("Animations total: {0}ms\n", (Time.realtimeSinceStartup - currentTime)*1000));
        Logger.Log(logger.ToString());
    }

    private void AnimationFastForward()
    {
        int count = DOTween.Kill(ANIMATION_ID, true);

        if (count > 0)
        {
            SyncLogicAndView(true);
        }

        if (m_dummyPieces.Count > 0)
        {
            foreach (var dummyPiece in m_dummyPieces)
            {
                var piece = dummyPiece.GetComponent<Piece>();
                PieceFactory.Instance.FastDestroy(piece);
            }
            m_dummyPieces.Clear();
        }
        if (count > 0)
        {
            Logger.Log("AnimationFastForward killed: " + count);
        }
    }

    private void AnimationCompleted()
    {
        m_currentlyPlaingAnimationsCount--;
        if (m_currentlyPlaingAnimationsCount == 0)
        {
            Logger.Log("AnimationCompleted: " + Time.time);
            EventDispatcher.Instance.Raise(new GameboardAnimationsCompletedEvent());
        }
        else if (m_currentlyPlaingAnimationsCount < 0)
        {
            Logger.LogError("AnimationCompleted m_currentlyPlaingAnimationsCount < 0");
        }
    }

    public void AddAnimationToQueue(GameBoardAnimation amin)
    {
        m_animationQueue.Enqueue(amin);
    }
    #endregion

    #region Animation Implementation

    private void Animate(GameBoardAnimationMatch anim)
    {
        var seq = DOTween.Sequence().SetId(ANIMATION_ID);

        int skinOfLastPiece = 0;

        var lastStep = anim.ListOfMatchSteps[anim.ListOfMatchSteps.Count - 1];
        var levitation = anim.AllowLevitation;
        m_moveHighlightAnimator.StopCurrentAnimation(false);
        m_moveHighlightAnimator.StopCurrentAnimationHint();
        m_moveHighlightAnimator.ResetPoints();

        int scoreErned = 0;

        float animationTimeOverall = 1.55f;
        const float fullMatchDelayTime = 0.0f;

        float matchStepTime = animationTimeOverall + fullMatchDelayTime;

        float result = matchStepTime;

        for (var i = 0; i < anim.ListOfMatchSteps.Count; i++)
        {
            var stap = anim.ListOfMatchSteps[i];
            MatchAnimatorStepDef singleStepDef = new MatchAnimatorStepDef();
           
            var dummy = AddDummyPieceToBoard(stap.matchPoint, stap.droppedPiece, true);
            singleStepDef.MatchedPieces.Add(dummy.gameObject);
            singleStepDef.AffectedCells.AddRange(stap.matchedPieces.Keys);

            if (i != 0)
            {
                dummy.Color = new Color(1, 1, 1, 0);
            }


            var xpos = GetCellPositionInUnits(stap.matchPoint) +  (Vector2)transform.position;
            singleStepDef.MatchPos = xpos;

            singleStepDef.AnimationId = ANIMATION_ID;

            foreach (var matchedPiece in stap.matchedPieces)
            {
                var matched = RemovePieceFromBoard(matchedPiece.Key, false);
                singleStepDef.MatchedPieces.Add(matched.gameObject);
            }
            MatchStepDef stepLocal = stap;
            int skin = stepLocal.IsSuperMatch || stepLocal.IsKomboMatch ? 1 : 0;


            if (i == anim.ListOfMatchSteps.Count - 1)
            {
                skinOfLastPiece = skin;
            }
            scoreErned += stepLocal.EarnedScore;
            var iteration = i;
            seq.AppendCallback(() =>
            {
                GameSoundManager.PlayMatchEffect();
                var newPiece = UpgradePieceOnBoard(stepLocal.matchPoint, stepLocal.newPiece, !levitation, skin);
                singleStepDef.NewPiece = newPiece;
                var newPieceComponent = newPiece.GetComponent<Piece>();
                var c = newPieceComponent.Color;
                c.a = 0f;
                newPieceComponent.Color = c;

                m_matchAnimator.AnimateStep(singleStepDef, iteration);
                DOTween.Sequence().SetId(ANIMATION_ID).AppendInterval(0.4f).OnComplete(() =>
                {
                    if (stepLocal.spawnedBonuses != null && stepLocal.spawnedBonuses.Count > 0)
                    {
                        m_bonusEmmiter.DropBonus(stepLocal.matchPoint, stepLocal.spawnedBonuses);
                    }
                });
            });
            if (i != anim.ListOfMatchSteps.Count - 1)
            {
                var pieceAppearanceTime = m_matchAnimator.PIECE_PLACE_TIME;
                var interval = i > 0 ? matchStepTime - pieceAppearanceTime : matchStepTime;
                result += interval;
                seq.AppendInterval(interval);
            }
        }

        float overabstime = result + 0.1f;
        
        DOTween.Sequence().SetId(ANIMATION_ID).PrependInterval(overabstime * 0.8f).OnComplete(
            () =>
            {
                EarnPopupDef popup = new EarnPopupDef();

                var komboStep = anim.ListOfMatchSteps.FirstOrDefault(x => x.IsKomboMatch);
                if (komboStep != null)
                {
                    popup.IsKomboMatch = true;
                }
                var superMatchStep = anim.ListOfMatchSteps.FirstOrDefault(x => x.IsSuperMatch);
                if (superMatchStep != null)
                {
                    popup.IsSuperMatch = true;
                }
                popup.Score = scoreErned;
                popup.Steps = anim.ListOfMatchSteps.Count;
                popup.MatchCell = anim.ListOfMatchSteps[popup.Steps - 1].matchPoint;
                popup.MatchPosition = GetCellPositionInUnits(popup.MatchCell) + (Vector2)transform.position;
                NewEarnPopup.CreatePopup(popup);
            });
        if (anim.CellsToHighlightForLevitation != null)
        {
            DOTween.Sequence().SetId(ANIMATION_ID).PrependInterval(overabstime * 0.8f).OnComplete(
                () =>
                {
                    EventDispatcher.Instance.Raise(new HighlightLevitationCellsEvent()
                    {
                        Cells = anim.CellsToHighlightForLevitation
                    });
                });
        }
        DOTween.Sequence().SetId(ANIMATION_ID).PrependInterval(overabstime).OnComplete(
          () =>
          {
              if (levitation)
              {
                  var pos = (Vector3)(GetCellPositionInUnits(lastStep.matchPoint) + (Vector2)transform.position);
                  pos.z = -9f;
                  EventDispatcher.Instance.Raise(new LevitatePieceEvent()
                  {
                      Pos = pos,
                      PieceType = lastStep.newPiece,
                      PieceSkin = skinOfLastPiece,
                      Point = lastStep.matchPoint
                  });
                  RemovePieceFromBoard(lastStep.matchPoint, true);
                  RemoveFilledCell(lastStep.matchPoint, true);
                  
 
              }
              AnimationCompleted();
          });
    }

    private void Animate(GameBoardAnimationSpawn anim)
    {
        AddPieceToBoard(anim.PieceType, anim.Point, anim.Skin, anim.Soul);
        DOTween.Sequence().SetId(ANIMATION_ID).AppendInterval(1f).OnComplete(AnimationCompleted);
    }

    /// <summary>
    /// Upgrades the piece on the board at once and completes
    /// the animation after a delay
    /// </summary> 
    private void Animate(GameBoardAnimationUpgrade anim)
    {
        UpgradePieceOnBoard(anim.Point, anim.PieceType, true);
        GameSoundManager.PlayBlockedManEffect();

        DOTween.Sequence().SetId(ANIMATION_ID).AppendInterval(1f).OnComplete(AnimationCompleted);
    }

    private void Animate(GameBoardAnimationUseHelicopter anim)
    {

        var objToDestory = RemovePieceFromBoard(anim.Point, false);
        RemoveFilledCell(anim.Point, true);
        var piece = objToDestory.GetComponent<Piece>();
        m_gameBoard.Respawn.SetPieceSkin(piece.CurrentSkinIndex);
        piece.transform.DOMove(m_gameBoard.Respawn.transform.position, 0.7f).SetEase(Ease.InQuint);
        DOTween.ToAlpha(() => piece.Color, x => { piece.Color = x; }, 0, 0.7f).SetId(ANIMATION_ID).SetEase(Ease.InQuint).OnComplete(() =>
        {
            m_gameBoard.Respawn.SetPieceSoul(anim.Soul);
            PieceFactory.Instance.FastDestroy(piece);
            AnimationCompleted();
        });
    }

    public void Animate(GameBoardAnimationClearFog anim)
    {
        foreach (var p in anim.Points)
        {
            var go = RemoveModifierFromBoard(CellModifierType.FogOfWar, p, false);
            var sprite = go.GetComponent<SpriteRenderer>();

            go.transform.DOScale(1.3f, 1f).SetEase(Ease.OutCirc);
            DOTween.Sequence().Append(sprite.DOFade(0, 1f).SetEase(Ease.OutCubic)).OnComplete(() =>
            {
                FastPoolManager.GetPool(m_prefabModifiersCloud, true).FastDestroy(go);
            });
        }

        DOTween.Sequence().SetId(ANIMATION_ID).AppendInterval(1f).OnComplete(
            () =>
            {
                if (anim.CustomOnCompleteCallback != null)
                {
                    anim.CustomOnCompleteCallback();
                }
                else
                {
                    AnimationCompleted();
                }
            }
            );
        GameSoundManager.PlayCloudsFadeOutEffect();
    }


    private void Animate(GameBoardAnimationUseCrystal anim)
    {

        GameSoundManager.PlayMatchCrystalEffect();
        ShowParticleAtCell(anim.Point, ParticleNames.GemActive);
        DOTween.Sequence().SetId(ANIMATION_ID).AppendInterval(0.01f).OnComplete(AnimationCompleted);


    }

    private void Animate(GameBoardAnimationSaw anim)
    {
        switch (anim.Mode)
        {
            case GameBoardAnimationSawMode.Upgrade:
                DOTween.Sequence().SetId(ANIMATION_ID).AppendInterval(0.5f).OnComplete(AnimationCompleted);
                break;
            case GameBoardAnimationSawMode.Fog:
                DOTween.Sequence().SetId(ANIMATION_ID).AppendInterval(0.5f).OnComplete(AnimationCompleted);
                break;
            case GameBoardAnimationSawMode.Default:
                var goToDestroy = RemovePieceFromBoard(anim.Point, false);
                RemoveFilledCell(anim.Point, true);
                if (anim.Bonuses != null)
                {
                    DOTween.Sequence().AppendInterval(0.5f).AppendCallback(() => m_bonusEmmiter.DropBonus(anim.Point, anim.Bonuses));
                }
                DOTween.ToAlpha(() => goToDestroy.Color, x => { goToDestroy.Color = x; }, 0, 0.5f).SetId(ANIMATION_ID).OnComplete(() =>
                {
                    PieceFactory.Instance.FastDestroy(goToDestroy);
                    AnimationCompleted();
                });
                break;
        }

        ShowParticleAtCell(anim.Point, ParticleNames.ThunderActive);
        GameSoundManager.PlayLightningEffect();
        m_shake.ShakeCamera();
    }


    private void Animate(GameBoardAnimationWalk anim)
    {
        var timeForAllSteps = 0f;
        if (anim.Mathes != null)
        {
            timeForAllSteps = anim.Mathes.Count * m_matchAnimator.STEP_TIME;//Ожидать пока все match законнчатся т.к для matche применено DOTween.Sequence()
        }
        foreach (var pair in anim.WalkDefs)
        {
            var objForMove = MovePieceAcrossBoard(pair.From, pair.To);
            var pointTo = GetCellPositionInUnits(pair.To);
            var fromRelative = new Vector3(pointTo.x, pointTo.y, 0);
            var pointFrom = GetCellPositionInUnits(pair.From);
            var toRelative = new Vector3(pointFrom.x, pointFrom.y, 0);
            var delta = fromRelative - toRelative;
            var newPos = objForMove.GetComponent<RectTransform>().position + delta;

            var newOrder = -6f + m_ZOrdersForCells[pair.To];

            DOTween.Sequence().SetId(ANIMATION_ID).AppendInterval(timeForAllSteps).AppendCallback(() =>
                    {
                        objForMove.transform.DOMove(newPos, 0.5f).SetId(ANIMATION_ID);
                        MenWalkAnimation(objForMove.GetComponent<Piece>());
                    }).AppendInterval(0.5f).AppendCallback(() =>
                    {
                        objForMove.transform.position = new Vector3(objForMove.transform.position.x, objForMove.transform.position.y, newOrder);
                    });
        }
        DOTween.Sequence().SetId(ANIMATION_ID).OnComplete(() => { AnimationCompleted();});
    }

    private void Animate(GameBoardAnimationTeleport anim)
    {
        var objToDestory = RemovePieceFromBoard(anim.From, false);
        var newB1 = AddPieceToBoard(anim.PieceType, anim.To, 0, anim.Soul);
        var piece = newB1.GetComponent<Piece>();
        piece.Color = new Color(1, 1, 1, 0);
        DOTween.ToAlpha(() => piece.Color, x => { piece.Color = x; }, 0, 0.5f)
            .SetId(ANIMATION_ID).OnComplete(() =>
            {
                PieceFactory.Instance.FastDestroy(objToDestory);
            });
        DOTween.ToAlpha(() => piece.Color, x => { piece.Color = x; }, 1, 0.5f).SetId(ANIMATION_ID);
        DOTween.Sequence().SetId(ANIMATION_ID).OnComplete(() =>
        {
            AnimationCompleted();
        });
    }

    private void Animate(GameBoardAnimationChest anim)
    {
        var go = m_pieces[anim.Point];
        var chest = go.GetComponent<ChestPiece>();
        float waitingTime = 0f;
        if (!anim.Open)
        {
            float caseTapDelta = m_matchAnimator.STEP_TIME - 0.35f;
            var SeqKey = DOTween.Sequence().SetId(ANIMATION_ID).AppendInterval(m_matchAnimator.PIECE_PLACE_TIME + 0.1f);
            for (var i = 0; i < anim.CountByMatchSteps.Count; i++)
            {
                var index = i;

                SeqKey.AppendInterval(caseTapDelta).AppendCallback(() =>
                {
                    if (anim.CountByMatchSteps[index] > 0)
                    {
                        if (!anim.Open)
                        {
                            GameSoundManager.PlayAddKeyEffect();
                        }
                        chest.CurrentLevel += anim.CountByMatchSteps[index];
                        chest.Refresh();
                    }
                });

                if (anim.CountByMatchSteps[index] > 0)
                {
                    SeqKey.Append(go.transform.DOScale(1.3f, 0.1f)).Append(go.transform.DOScale(1f, 0.2f));
                }
                else
                {
                    SeqKey.AppendInterval(0.3f);
                }
            }
            waitingTime = caseTapDelta * anim.CountByMatchSteps.Count;
            DOTween.Sequence().SetId(ANIMATION_ID).AppendInterval(waitingTime).OnComplete(() =>
            {
                go.transform.localScale = Vector3.one;
            });
        }
        else
        {
            GameSoundManager.PlayOpenChestEffect();
            var dummy = AddDummyPieceToBoard(anim.Point, anim.RewardItem, false);
            dummy.SetSortingOrder(2);

                dummy.Color = new Color(1, 1, 1, 0);
            var startPos = dummy.transform.position;
            startPos.z = -7f;//Z-coordination up anomation element to specific layer(Top raised over all);
            var endPos = m_gameBoard.Respawn.gameObject.transform.position;
            endPos.z = startPos.z;
            dummy.transform.position = startPos;
            dummy.transform.localScale = Vector3.one * 0.2f;

            DOTween.Sequence().SetId(ANIMATION_ID).AppendInterval(waitingTime).OnComplete(() =>
            {
                chest.AnimateOpen();

                DOTween.Sequence().AppendInterval(1.5f).OnComplete(() =>
                {
                    m_bonusEmmiter.DropBonus(anim.Point, anim.Bonuses);
                });

                DOTween.Sequence().SetId(ANIMATION_ID).AppendInterval(0.5f)
                    .Insert(0.5f, DOTween.ToAlpha(() => dummy.Color, x => { dummy.Color = x; }, 1, 0.4f))
                    .Insert(0.5f, dummy.transform.DOMove(startPos + new Vector3(0, 70, 0), 0.5f).SetEase(Ease.OutQuint))
                    .Insert(0.5f, dummy.transform.DOScale(Vector3.one, 0.5f))
                    .AppendInterval(0.2f).Append(dummy.transform.DOMove(endPos, 1.0f).SetEase(Ease.InOutQuint))
                    .OnComplete(() =>
                    {
                        EventDispatcher.Instance.Raise(new UpdateRespawnPieceEvent() { PieceType = anim.RewardItem });
                        PieceFactory.Instance.FastDestroy(dummy);
                        EventDispatcher.Instance.Raise(new OpenChestEndEvent());
                    });

                DOTween.Sequence().SetId(ANIMATION_ID).AppendInterval(1f).AppendCallback(() =>
                {
                    chest.AnimateDisappear();
                });

            });
            waitingTime += 2;
        }

        DOTween.Sequence().SetId(ANIMATION_ID).AppendInterval(waitingTime).OnComplete(() =>
        {
            if (anim.Open)
            {
                RemovePieceFromBoard(anim.Point, true);
                RemoveFilledCell(anim.Point, true);
            }
            AnimationCompleted();
        });
    }
    #endregion
    #endregion
    #region Internal Fields

    private UserInput m_userInput;
    private MatchAnimator m_matchAnimator;
    private MoveHighlightAnimator m_moveHighlightAnimator;
    private GameObject m_prefabModifiersCloud;
    private LogicProcessor m_logicProcessor;


    private GameBoardSettings m_gameBoardSettings;

    private GameBoard m_gameBoard;

    // Selected cell
    private GameObject FilledCell;
    private GameObject SelectedCell;
    private BonusEmmiter m_bonusEmmiter;

    private Dictionary<CellPoint, Piece> m_pieces;
    private Dictionary<CellPoint, GameObject> m_cells;
    private Dictionary<CellPoint, GameObject> m_modifiers;
    private Dictionary<CellPoint, CellGreen> m_filledCells;
    private Dictionary<CellPoint, SelectedCellScript> m_selectedCells;
    private List<GameObject> m_dummyPieces;
    private Dictionary<CellPoint, float> m_ZOrdersForCells;
    private Queue<GameBoardAnimation> m_animationQueue;
    private int m_currentlyPlaingAnimationsCount;

    [SerializeField]
    private LevelCompletedShake m_shake;
    #endregion


    #region Localization

    public bool IsNeedWait()
    {
        return m_pendingAnimations;
    }

    #endregion

    #region Levitation

    private LevitationCellsController m_levitationCellsController;

    #endregion
}
