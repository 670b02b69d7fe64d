/*
 * Builds and plays the win-scene coin shower. CalculateAndShowScene turns off piece regions and
 * the board collider. It then takes every board cell holding an eligible piece outside fog of war.
 * The cells are visited column by column, with the order inside each column shuffled. The piece
 * types found are ranked by Score, and CalculateCoins gives every cell the coin count of its type.
 * Animate then starts one staggered emitter per cell and pulses its piece. The helper counts live
 * coins down through WinSceneCoinCollectedEvent. When the count reaches zero, or
 * ForceRemoveListener is called, it unsubscribes once, raises WinSceneAllCoinsCollectedEvent and
 * dims the pieces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

/////////////////////////////////////////////////////////////
/// Description of a cell used for building a way for coins spawning
/////////////////////////////////////////////////////////////

internal class WinSceneCoinsDropDef
{
    public CellPoint Point;
    public Vector3 WorldPosition;
    public PieceType PieceType;
    /// <summary>
    /// Set by CalculateCoins. Every def of the same PieceType gets the same value.
    /// </summary>
    public int CoinsCount;
    public Piece Piece;
}
/////////////////////////////////////////////////////////////
/// a single coin collected
/////////////////////////////////////////////////////////////
public class WinSceneCoinCollectedEvent : GameEvent
{
}


///////////////////////////////////////////////////////////////
/// match9-685 All coins collected
///////////////////////////////////////////////////////////////
public class WinSceneAllCoinsCollectedEvent : GameEvent
{
}

public class WinSceneHelper
{
    private bool m_forceRemoveCalled = false;

    /// <summary>
    /// Starts at the total number of coins the emitters spawn, and drops by one per collected coin.
    /// </summary>
    private int m_liveCoinsCount = 0;

    private List<Piece> m_listPiece;

    public WinSceneHelper()
    {
        // LeakWatcher records the construction here and the finalization in the destructor.
        LeakWatcher.Instance.Ctor(this);
    }

    ~WinSceneHelper()
    {
        LeakWatcher.Instance.Dtor(this);
    }

    private void AnimateSpritesFadeOut()
    {
        float animationTime = 0.5f;
        foreach (Piece piece in m_listPiece)
        {

            // Pieces are dimmed to 0.4 opacity, not hidden, over 0.5 seconds.
            CascadeOpacity.AnimateSprite(piece.gameObject, 0.4f, animationTime, 0);
        }
    }

    private void OnWinSceneCoinCollectedEvent(WinSceneCoinCollectedEvent e)
    {
        --m_liveCoinsCount;
        if (m_liveCoinsCount <= 0)
        {
            ForceRemoveListener();
        }
    }

    public void ForceRemoveListener()
    {
        // The guard makes the unsubscribe, the all-collected event and the fade happen at most
        // once, whichever of collection or an outside call comes first.
        if (m_forceRemoveCalled)
        {
            return;
        }

        EventDispatcher.Instance.RemoveListener<WinSceneCoinCollectedEvent>(OnWinSceneCoinCollectedEvent);
        EventDispatcher.Instance.Raise(new WinSceneAllCoinsCollectedEvent());
        AnimateSpritesFadeOut();
        m_forceRemoveCalled = true;
    }

    private void SetNewOrderAndLayerForPieces(List<WinSceneCoinsDropDef> defs)
    {
        foreach (var def in defs)
        {
            var piece = def.Piece;
            // Moves each coin-dropping piece to the "Dialogs" sorting layer at order 30.
            piece.SetSortingLayer ("Dialogs");
            piece.SetSortingOrder (30);
        }
    }

    public void CalculateAndShowScene(GameBoard gameBoard, GameBoardRenderer gameBoardRenderer)
    {
        m_liveCoinsCount = 0;
        // Regions and the board collider are turned off before any coins are spawned.
        WinSceneHelper.KillColliders(gameBoard);
        List<WinSceneCoinsDropDef> defs = new List<WinSceneCoinsDropDef>();
        List<PieceType> pieceTypes = new List<PieceType>();
        var pieceList = new List<Piece>();

        var matrix = gameBoard.GetLogicMatrixClone();
        var modifierMatrix = gameBoard.GetModifiersMatrixClone();

        // The matrix is indexed [y, x]: GetLength(1) gives the x range and GetLength(0) the y
        // range.
        for (int x = 0; x < matrix.GetLength(1); x++)
        {
            var colDefs = new List<WinSceneCoinsDropDef>();
            for (int y = 0; y < matrix.GetLength(0); y++)
            {
                var pieceType = matrix[y, x];
                if (pieceType == PieceType.Free ||
                    pieceType == PieceType.Wall ||
                    pieceType == PieceType.E1 ||
                    pieceType == PieceType.Obstacle
                    || pieceType == PieceType.B1)
                    continue;

                // Cells whose modifier includes the FogOfWar flag drop no coins, even when they
                // hold a piece.
                if ((modifierMatrix [y, x] & CellModifierType.FogOfWar) == CellModifierType.FogOfWar)
                    continue;

                if (!pieceTypes.Contains (pieceType))
                    pieceTypes.Add (pieceType);

                CellPoint point = new CellPoint(y, x);
                var def = new WinSceneCoinsDropDef
                {
                    Point = point,
                    PieceType = pieceType,
                    Piece = gameBoardRenderer.GetPieceAt(point),
                    WorldPosition = gameBoardRenderer.GetCellWorldPositionInUnits(point),
                };
                pieceList.Add(def.Piece);
                colDefs.Add(def);
            }

            // Shuffles only within one column, so defs stay grouped by column in x order.
            defs.AddRange(colDefs.Shuffle());
        }

        m_listPiece = pieceList;

        // Sorts types by ascending Score, so the type with the lowest score gets rank 0 and the
        // smallest coin weight in CalculateCoins.
        pieceTypes.Sort(delegate(PieceType first, PieceType second)
        {
            return PieceFactory.Instance.GetPieceAsPiece(first).Score - PieceFactory.Instance.GetPieceAsPiece(second).Score;
        });
        // Runs before Animate, because Animate reads each def's CoinsCount.
        CalculateCoins(pieceTypes, ref defs);
        Animate(defs);
        SetNewOrderAndLayerForPieces(defs);

        //// match9-685
        DOTween.Sequence()
        .AppendInterval(6f)
        .AppendCallback(() => {
        });
    }

    /// <summary>
    /// Each type starts at rank+1 coins. A pass subtracts every def's current count from 200. If
    /// the pass ends above zero and no type exceeds 30, each type gains rank+1 and the pass
    /// restarts. Example: five defs of rank 0 and five of rank 1 use counts k and 2k, so a pass
    /// sums 15k. At k=13 the sum is 195, at k=14 it is 210, so the result is 14 and 28 coins, 210
    /// in total. At least one def is required, because Max on an empty dictionary throws.
    /// </summary>
    private void CalculateCoins(List<PieceType> pieceTypes, ref List<WinSceneCoinsDropDef> defs)
    {
        var totalCount = 200;
        var maxCoinCount = 30;

        var dictCoins = new Dictionary<PieceType, int>();
        foreach (PieceType pieceType in pieceTypes)
        {
            dictCoins.Add(pieceType, pieceTypes.IndexOf(pieceType) + 1);
        }

        var count = totalCount;
        var defIndex = -1;
        var needReverse = false;
        while (count > 0)
        {
            defIndex++;
            if (defIndex >= defs.Count)
            {
                var maxKvp = dictCoins.Max(e => e.Value);
                // The cap is checked before the increment, so a value can end one step above 30. A
                // single def of rank 0 ends at 31.
                if (maxKvp > maxCoinCount)
                {
                    needReverse = true;
                    break;
                }

                foreach (PieceType pieceType in pieceTypes)
                {
                    var value = dictCoins[pieceType];
                    var valueToAdd = pieceTypes.IndexOf(pieceType) + 1;
                    dictCoins[pieceType] = value + valueToAdd;
                }

                defIndex = 0;
                count = totalCount;
            }

            if (needReverse)
                break;

            var def = defs[defIndex];
            var value1 = dictCoins[def.PieceType];
            count -= value1;
        }

        foreach (WinSceneCoinsDropDef def in defs)
        {
            def.CoinsCount = dictCoins [def.PieceType];
        }

        var coinsCount = defs.Sum(t => t.CoinsCount);
        m_liveCoinsCount = coinsCount;

        // Subscribes only after m_liveCoinsCount is set, so collection events count down from the
        // full total.
        EventDispatcher.Instance.AddListener<WinSceneCoinCollectedEvent>(OnWinSceneCoinCollectedEvent);
    }

    private static void Animate(List<WinSceneCoinsDropDef> defs)
    {
        GameObject wins = GameObject.Find("WinScene");
        
        float emitterDelaysTotalSecs = 1.50f;
        float emitterOffs = 0.15f;
        // The step is min(0.15, 1.5/count), for example 0.075 for 20 defs. Fewer than 3 defs use
        // 0.3, and 3 or 4 defs use 0.2.
        float emitterDelaySecs = Math.Min(emitterOffs, emitterDelaysTotalSecs / defs.Count);
        if (defs.Count < 3)
        {
            emitterDelaySecs = 0.3f;
        }
        else if (defs.Count < 5)
        {
            emitterDelaySecs = 0.2f;
        }
        
        float emitterDelaysOffset = emitterDelaySecs;
        GameObject resPrefab = ResourcesManager.Instance.Load<GameObject>(
              "GameBoard/WinScene/WinSceneEmmiter");

        int currY = defs [0].Point.y;
        // Starts one step below zero, so the first emitter fires without delay.
        float emitterDelay = -emitterDelaySecs;
        for (int i = 0; i < defs.Count; i++)
        {
            WinSceneCoinsDropDef def = defs[i];
            CellPoint point = def.Point;
            emitterDelay += emitterDelaySecs;
            // Each change of Point.y from the previous def adds one extra step. With two defs at a
            // step of 0.3, the second fires at 0.3, or at 0.6 if its Point.y differs.
            if (currY != point.y)
            {
                currY = point.y;
                emitterDelay  += emitterDelaysOffset;
            }

            GameObject res = GameObject.Instantiate(resPrefab);
            res.transform.parent = wins.transform;
            res.transform.position = def.WorldPosition;

            var emitter = res.GetComponent<WinSceneCoinsEmmiter>();
            emitter.Delay = emitterDelay;
            emitter.CoinsCount = def.CoinsCount;
            emitter.Run();
            
            Piece p = defs [i].Piece;
            // After the emitter's delay, the piece grows to scale 2 over 0.15 seconds, then
            // returns to 1 over 0.25 seconds.
            SequenceExtensions.Append(
                SequenceExtensions.Append(
                    DOTween.Sequence().AppendInterval(emitter.Delay),
                    p.transform.DOScale(2, 0.15f)),
                p.transform.DOScale(1, 0.25f));
        }
    }

    private static void KillColliders(GameBoard gameBoard)
    {
        // Disables piece regions, with animation, for the respawn, storage, helipad and inventory
        // drag sources.
        EventDispatcher.Instance.Raise(new ToggleRegionsForPieceEvent
        {
            Animated = true,
            Enabled = false,
            Sources = new HashSet<PieceDragSource>
            {
                PieceDragSource.Respawn,
                PieceDragSource.Storage,
                PieceDragSource.Helipad,
                PieceDragSource.Inventory
            }
        });

        UnityEngine.Object.Destroy (gameBoard.GetComponent <BoxCollider2D>());
    }
}
