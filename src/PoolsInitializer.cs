/*
 * Creates and tears down the FastPoolManager pools used by the game board and the map, grouped
 * into five static lists by category. Each Init method first destroys its own group's previous
 * pools, then loads prefabs through ResourcesManager or the piece and particle factories, creates
 * one pool per prefab with a preload count, and finally applies the notification type and
 * ParentOnCache to the whole group. ClearAll destroys every group and then empties the manager's
 * own pool collection. The lists are the only record of what each group owns, so CleanPools
 * touches no pool outside them.
 */
using System.Collections.Generic;
using UnityEngine;

public static class PoolsInitializer
{
    /// <summary>
    /// Each list holds the pools created by one Init method, so that method can rebuild only its
    /// own group.
    /// </summary>
    private static readonly List<FastPool> m_piecesAndCellsPools = new List<FastPool>();
    private static readonly List<FastPool> m_bonusesAndPopups = new List<FastPool>();
    private static readonly List<FastPool> m_otherGameBoardObjects = new List<FastPool>();
    private static readonly List<FastPool> m_gameBoardParticles = new List<FastPool>();
    private static readonly List<FastPool> m_objectsOnMap = new List<FastPool>();

    public static void ClearAll()
    {
        CleanPools(m_piecesAndCellsPools);
        CleanPools(m_bonusesAndPopups);
        CleanPools(m_otherGameBoardObjects);
        CleanPools(m_gameBoardParticles);
        CleanPools(m_objectsOnMap);
        
        // Afterwards the manager's own Pools collection is emptied as well, guarded against a
        // missing manager or collection.
        if (FastPoolManager.Instance != null && FastPoolManager.Instance.Pools != null)
        {
            FastPoolManager.Instance.Pools.Clear();
        }
    }

    private static void CleanPools(List<FastPool> list)
    {
        // Null or empty lists are left alone; otherwise every pool is destroyed through the
        // manager and the list is emptied so a later Init starts fresh.
        if (list != null && list.Count > 0)
        {
            foreach (FastPool t in list)
            {
                FastPoolManager.DestroyPool(t);
            }

            list.Clear();
        }
    }

    private static void SetNotificationType(List<FastPool> list, PoolItemNotificationType notificationType)
    {
        foreach (FastPool t in list)
        {
            // Every Init method here sets Interface; the pooled types NewEarnPopup, RaysHost and
            // SpriteShadow implement IFastPoolItem.
            t.NotificationType = notificationType;
        }
    }

    private static void SetParentOnCache(List<FastPool> list)
    {
        foreach (FastPool t in list)
        {
            t.ParentOnCache = true;
        }
    }

    public static void CreatePoolManagerInstanceIfNeeded()
    {
        // Searches the scene and adds a manager on a new "[FastPoolManager]" object only when none
        // is found, so repeated calls create no duplicates.
        if (Object.FindObjectOfType<FastPoolManager>() == null)
        {
            GameObject go = new GameObject("[FastPoolManager]");
            go.AddComponent<FastPoolManager>();
        }
    }

    public static void InitPiecesAndCells(bool preWarm)
    {
        // Cleaning first means that calling this twice replaces the group instead of adding a
        // second set of pools.
        CleanPools(m_piecesAndCellsPools);

        GameObject cell = ResourcesManager.Instance.Load<GameObject>("GameBoard/CellGreen", true);
        GameObject selectedCell = ResourcesManager.Instance.Load<GameObject>("GameBoard/SelectCell", true);

        PieceFactory pieceFactory = PieceFactory.Instance;

        // The third argument is the preload count: with preWarm it is 5, 3, 2 or 1 depending on
        // the piece; without it every pool starts empty.
        m_piecesAndCellsPools.Add(FastPoolManager.CreatePool(pieceFactory.GetPiece(PieceType.A1), true, preWarm ? 5 : 0, 0));
        m_piecesAndCellsPools.Add(FastPoolManager.CreatePool(pieceFactory.GetPiece(PieceType.A2), true, preWarm ? 5 : 0, 0));
        m_piecesAndCellsPools.Add(FastPoolManager.CreatePool(pieceFactory.GetPiece(PieceType.A3), true, preWarm ? 5 : 0, 0));
        m_piecesAndCellsPools.Add(FastPoolManager.CreatePool(pieceFactory.GetPiece(PieceType.A4), true, preWarm ? 5 : 0, 0));
        m_piecesAndCellsPools.Add(FastPoolManager.CreatePool(pieceFactory.GetPiece(PieceType.A5), true, preWarm ? 3 : 0, 0));
        m_piecesAndCellsPools.Add(FastPoolManager.CreatePool(pieceFactory.GetPiece(PieceType.A6), true, preWarm ? 3 : 0, 0));
        m_piecesAndCellsPools.Add(FastPoolManager.CreatePool(pieceFactory.GetPiece(PieceType.B1), true, preWarm ? 5 : 0, 0));
        m_piecesAndCellsPools.Add(FastPoolManager.CreatePool(pieceFactory.GetPiece(PieceType.B2), true, preWarm ? 3 : 0, 0));
        m_piecesAndCellsPools.Add(FastPoolManager.CreatePool(pieceFactory.GetPiece(PieceType.B3), true, preWarm ? 3 : 0, 0));
        m_piecesAndCellsPools.Add(FastPoolManager.CreatePool(pieceFactory.GetPiece(PieceType.Saw), true, preWarm ? 5 : 0, 0));
        m_piecesAndCellsPools.Add(FastPoolManager.CreatePool(pieceFactory.GetPiece(PieceType.Crystal), true, preWarm ? 2 : 0, 0));
        m_piecesAndCellsPools.Add(FastPoolManager.CreatePool(pieceFactory.GetPiece(PieceType.Helicopter), true, preWarm ? 1 : 0, 0));
        m_piecesAndCellsPools.Add(FastPoolManager.CreatePool(pieceFactory.GetPiece(PieceType.E1), true, preWarm ? 3 : 0, 0));

        // The cell and selection prefabs each preload one instance when prewarming.
        m_piecesAndCellsPools.Add(FastPoolManager.CreatePool(cell, true, preWarm ? 1 : 0, 0));
        m_piecesAndCellsPools.Add(FastPoolManager.CreatePool(selectedCell, true, preWarm ? 1 : 0, 0));

        SetNotificationType(m_piecesAndCellsPools, PoolItemNotificationType.Interface);
        SetParentOnCache(m_piecesAndCellsPools);
    }

    public static void InitBonusesAndPopups()
    {
        CleanPools(m_bonusesAndPopups);

        GameObject bonus = ResourcesManager.Instance.Load<GameObject>("Bonuses/Bonus", true);
        // This group always preloads, with no flag: 5 bonuses, 5 earn popups and 2 text popups.
        m_bonusesAndPopups.Add(FastPoolManager.CreatePool(bonus, true, 5, 0));

        GameObject earnPopup = ResourcesManager.Instance.Load<GameObject>("UI/EarnPopup", true);
        m_bonusesAndPopups.Add(FastPoolManager.CreatePool(earnPopup, true, 5, 0));

        // This is the same resource path that NewEarnPopup loads for its own pool lookups.
        GameObject textEarnPopup = ResourcesManager.Instance.Load<GameObject>("UI/TextEarnPopup", true);
        m_bonusesAndPopups.Add(FastPoolManager.CreatePool(textEarnPopup, true, 2, 0));

        SetNotificationType(m_bonusesAndPopups, PoolItemNotificationType.Interface);
        SetParentOnCache(m_bonusesAndPopups);
    }

    public static void InitOtherGameBoardObjects()
    {
        CleanPools(m_otherGameBoardObjects);

        GameObject pgotOverlay = ResourcesManager.Instance.Load<GameObject>(PgotOverlay.PREFAB_PATH, true);
        m_otherGameBoardObjects.Add(FastPoolManager.CreatePool(pgotOverlay, true, 5, 0));

        GameObject raysHost = ResourcesManager.Instance.Load<GameObject>(RaysHost.PREFAB_PATH, true);
        m_otherGameBoardObjects.Add(FastPoolManager.CreatePool(raysHost, true, 1, 0));

        GameObject spriteShadowHost = ResourcesManager.Instance.Load<GameObject>(SpriteShadow.PREFAB_PATH, true);
        m_otherGameBoardObjects.Add(FastPoolManager.CreatePool(spriteShadowHost, true, 1, 0));

        GameObject winSceneCoinGame = ResourcesManager.Instance.Load<GameObject>(WinSceneCoin.PREFAB_PATH_GAME, true);
        // Win-scene coins get the largest preload here, 50 instances.
        m_otherGameBoardObjects.Add(FastPoolManager.CreatePool(winSceneCoinGame, true, 50, 0));

        SetNotificationType(m_otherGameBoardObjects, PoolItemNotificationType.Interface);
        SetParentOnCache(m_otherGameBoardObjects);
    }

    public static void InitGameBoardParticles()
    {
        CleanPools(m_gameBoardParticles);

        // Maps each particle name to its preload count; Rune preloads 5 and all others 1.
        foreach (KeyValuePair<string, int> kvp in new Dictionary<string, int>
        {
            { ParticleNames.Absorb, 1 },
            { ParticleNames.ExplosionLight, 1 },
            { ParticleNames.Light, 1 },
            { ParticleNames.LightSuper, 1 },
            { ParticleNames.PieceEstab, 1 },
            { ParticleNames.AbsorbScore, 1 },
            { ParticleNames.FlareBall, 1 },
            { ParticleNames.FlareBallExplosion, 1 },
            { ParticleNames.StarsAmazing, 1 },
            { ParticleNames.PieceEstablish, 1 },
            { ParticleNames.GemActive, 1 },
            { ParticleNames.ThunderActive, 1 },
            { ParticleNames.Rune, 5 },
            { ParticleNames.Flash, 1 },
            { ParticleNames.BigFlash, 1 }
        })
        {
            string particleName = kvp.Key;
            int preloadAmount = kvp.Value;

            // A prefab already registered with ParticleFactory is reused; otherwise it is loaded
            // from the "common" resources and registered, so later lookups by name find it.
            GameObject particlePrefab = ParticleFactory.Instance.GetParticleByName(particleName);
            if (particlePrefab == null)
            {
                particlePrefab = ResourcesManager.Instance.Load<GameObject>(particleName, "common", true);
                // Reports by name any particle whose prefab could not be loaded.
                Sellevo.Core.Logger.Assert(particlePrefab != null, "PoolsInitializer::InitGameBoardParticles() - particle name = " + particleName + " not found");
                ParticleFactory.Instance.AddParticlePrefab(particleName, particlePrefab);
            }

            m_gameBoardParticles.Add(FastPoolManager.CreatePool(particlePrefab, true, preloadAmount, 0));
        }

        SetNotificationType(m_gameBoardParticles, PoolItemNotificationType.Interface);
        SetParentOnCache(m_gameBoardParticles);
    }

    public static void InitObjectsOnMap()
    {
        CleanPools(m_objectsOnMap);

        // Map objects preload 15 empty images and 15 map coins.
        GameObject emptyImage = ResourcesManager.Instance.Load<GameObject>(EmptyImage.PREFAB_PATH, true);
        m_objectsOnMap.Add(FastPoolManager.CreatePool(emptyImage, true, 15, 0));

        GameObject winSceneCoinMap = ResourcesManager.Instance.Load<GameObject>(WinSceneCoin.PREFAB_PATH_MAP, true);
        m_objectsOnMap.Add(FastPoolManager.CreatePool(winSceneCoinMap, true, 15, 0));

        SetNotificationType(m_objectsOnMap, PoolItemNotificationType.Interface);
        SetParentOnCache(m_objectsOnMap);
    }
}
