/*
 * Turns each piece type into one cached prefab and creates and recycles its instances through
 * FastPoolManager pools. GetPiece is the hub: it loads the prefab or builds an empty one, makes
 * sure it has a SpriteRenderer, a Piece and, for C1 and Helicopter, an extra component, then
 * applies the type's row of s_defs. GetPieceAsPiece, FastInstantiate and FastDestroy all reach
 * their prefab, and through it their pool, by calling GetPiece. FastDestroy finds the pool again
 * from the piece's CurrentType. Clear drops the cache, so the next request prepares each prefab
 * again.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes and pools the piece prefabs. A prefab is the "Pieces/Piece_&lt;Type&gt;" game object of the
/// bundles with a Piece (and a SpriteRenderer) set up from the table below, which holds what the
/// prefabs' inspector settings held. Every type has a prefab, so Free, Wall and Marker give a
/// neutral piece (no behaviour, no next type) instead of failing.
/// </summary>
public class PieceFactory
{
    /// <summary>
    /// The type's enum name is appended, so PieceType.A3 gives Piece_A3. The same string names the
    /// empty object built when nothing loads.
    /// </summary>
    private const string PREFAB_PATH = "Pieces/Piece_";

    private static PieceFactory s_instance;

    /// <summary>
    /// Prepared prefabs by type. An entry whose object Unity has destroyed compares equal to null,
    /// and GetPiece rebuilds it.
    /// </summary>
    private readonly Dictionary<PieceType, GameObject> m_prefabs = new Dictionary<PieceType, GameObject>();

    /// <summary>
    /// One row of settings, passed field by field to Piece.Setup. Bools left unset stay false.
    /// </summary>
    private struct PieceDef
    {
        public PieceBehaviour Behaviour;
        public PieceType NextType;
        public PieceDropTarget DropTarget;
        public bool Levitation;
        public bool SawResist;
        public bool HelicopterResist;
        public bool Grounded;
    }

    /// <summary>
    /// Types missing here fall back in GetPiece to Unknown behaviour, no next type and a NotSet
    /// drop target. A5 is written out because, unlike Common, it also levitates.
    /// </summary>
    private static readonly Dictionary<PieceType, PieceDef> s_defs = new Dictionary<PieceType, PieceDef>
    {
        // The main chain: three alike merge into the next one.
        {PieceType.A1, Common(PieceType.A2, true)},
        {PieceType.A2, Common(PieceType.A3, true)},
        {PieceType.A3, Common(PieceType.A4, true)},
        {PieceType.A4, Common(PieceType.A5, true)},
        {PieceType.A5, new PieceDef {Behaviour = PieceBehaviour.Static, NextType = PieceType.A6, DropTarget = PieceDropTarget.FreeCell, Levitation = true, Grounded = true}},
        {PieceType.A6, Common(PieceType.None, true)},
        // Walkers: B1 walks, and a blocked group turns into B2; B9 teleports.
        {PieceType.B1, new PieceDef {Behaviour = PieceBehaviour.Walking, NextType = PieceType.B2, DropTarget = PieceDropTarget.FreeCell}},
        {PieceType.B9, new PieceDef {Behaviour = PieceBehaviour.Teleporting, NextType = PieceType.B2, DropTarget = PieceDropTarget.FreeCell}},
        {PieceType.B2, Common(PieceType.B3, false)},
        {PieceType.B3, Common(PieceType.B4, false)},
        {PieceType.B4, Common(PieceType.B5, false)},
        {PieceType.B5, Common(PieceType.None, false)},
        // The chest grows with matches next to it and opens at its max level.
        {PieceType.C1, new PieceDef {Behaviour = PieceBehaviour.Growing, NextType = PieceType.None, DropTarget = PieceDropTarget.NotSet, SawResist = true, HelicopterResist = true}},
        {PieceType.Obstacle, new PieceDef {Behaviour = PieceBehaviour.Static, NextType = PieceType.None, DropTarget = PieceDropTarget.FreeCell, HelicopterResist = true}},
        {PieceType.E1, new PieceDef {Behaviour = PieceBehaviour.Static, NextType = PieceType.None, DropTarget = PieceDropTarget.FreeCell, HelicopterResist = true}},
        // Boosters.
        {PieceType.Crystal, new PieceDef {Behaviour = PieceBehaviour.Special, NextType = PieceType.None, DropTarget = PieceDropTarget.FreeCell}},
        {PieceType.Saw, new PieceDef {Behaviour = PieceBehaviour.Special, NextType = PieceType.None, DropTarget = PieceDropTarget.OccupiedCell}},
        {PieceType.Helicopter, new PieceDef {Behaviour = PieceBehaviour.Special, NextType = PieceType.None, DropTarget = PieceDropTarget.OccupiedCell}},
        // Board buildings' own cells.
        {PieceType.Well, Building()},
        {PieceType.Windmill, Building()},
        {PieceType.ShipPart1, Building()},
        {PieceType.ShipPart2, Building()},
        {PieceType.Arty, Building()},
        {PieceType.Crest, Building()},
        {PieceType.Bakery, Building()},
        {PieceType.Apiary, Building()},
        {PieceType.PlagueBoiler, Building()},
    };

    private PieceFactory()
    {
    }

    public static PieceFactory Instance
    {
        // Created lazily on first access.
        get { return s_instance ?? (s_instance = new PieceFactory()); }
    }

    /// <summary>
    /// Makes the prefabs of the pooled piece types; the others are made on first use.
    /// </summary>
    public void Initialize()
    {
        foreach (var type in s_defs.Keys)
        {
            // Each call ends in Setup and a cache entry, so later requests for these types are
            // served from the cache.
            GetPiece(type);
        }
    }

    public void Clear()
    {
        // Only the cache is emptied; prefabs already made are not destroyed here. The next
        // GetPiece reloads each one and sets it up again.
        m_prefabs.Clear();
    }

    /// <summary>
    /// The prefab of a type (also the key of its pool).
    /// </summary>
    public GameObject GetPiece(PieceType type)
    {
        GameObject prefab;
        // The null check catches a cached prefab that Unity has destroyed, which is then prepared
        // again below.
        if (m_prefabs.TryGetValue(type, out prefab) && prefab != null)
        {
            return prefab;
        }

        prefab = ResourcesManager.Instance.Load<GameObject>(PREFAB_PATH + type, true);
        if (prefab == null)
        {
            // With no asset, an empty object kept across scene loads serves as the prefab. It is
            // inactive, so it never shows itself, while FastInstantiate activates each copy.
            prefab = new GameObject(PREFAB_PATH + type);
            Object.DontDestroyOnLoad(prefab);
            prefab.SetActive(false);
        }

        if (prefab.GetComponent<SpriteRenderer>() == null)
        {
            prefab.AddComponent<SpriteRenderer>();
        }

        // The chest and the helicopter prefabs carry their own components too.
        if (type == PieceType.C1 && prefab.GetComponent<ChestPiece>() == null)
        {
            prefab.AddComponent<ChestPiece>();
        }

        if (type == PieceType.Helicopter && prefab.GetComponent<Helicopter>() == null)
        {
            prefab.AddComponent<Helicopter>();
        }

        var piece = prefab.GetComponent<Piece>() ?? prefab.AddComponent<Piece>();
        PieceDef def;
        // Setup runs every time a prefab is prepared, so this table decides the settings, not
        // whatever the loaded asset held.
        if (!s_defs.TryGetValue(type, out def))
        {
            def = new PieceDef {Behaviour = PieceBehaviour.Unknown, NextType = PieceType.None, DropTarget = PieceDropTarget.NotSet};
        }

        piece.Setup(type, def.Behaviour, def.NextType, def.DropTarget, def.Levitation, def.SawResist,
            def.HelicopterResist, def.Grounded);
        m_prefabs[type] = prefab;
        return prefab;
    }

    public Piece GetPieceAsPiece(PieceType type)
    {
        return GetPiece(type).GetComponent<Piece>();
    }

    public GameObject FastInstantiate(PieceType type, Vector3 position, Quaternion rotation)
    {
        return FastInstantiate(type, position, rotation, null);
    }

    public GameObject FastInstantiate(PieceType type, Vector3 position, Quaternion rotation, Transform parent)
    {
        return FastInstantiate(GetPiece(type), position, rotation, parent);
    }

    public GameObject FastInstantiate(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        return FastInstantiate(prefab, position, rotation, null);
    }

    private GameObject FastInstantiate(GameObject prefab, Vector3 position, Quaternion rotation, Transform parent)
    {
        var go = FastPoolManager.GetPool(prefab, true).FastInstantiate(position, rotation, parent);
        go.SetActive(true);
        // A pooled object keeps what its last use set, so it is reset here: skin 0, opaque white
        // on every child sprite, and unit local scale.
        var piece = go.GetComponent<Piece>();
        if (piece != null)
        {
            piece.SetSkin(0);
            piece.Color = Color.white;
            go.transform.localScale = Vector3.one;
        }

        return go;
    }

    public void FastDestroy(Piece piece)
    {
        if (piece == null)
        {
            return;
        }

        // The cargo badge is destroyed and unlinked before pooling, so the next piece taken from
        // this pool starts without cargo.
        var cargo = piece.Cargo;
        if (cargo != null)
        {
            Object.Destroy(cargo.gameObject);
            piece.SetCargo(null);
        }

        // The pool is found from the piece's current type, the same prefab key that
        // FastInstantiate by type uses.
        FastPoolManager.GetPool(GetPiece(piece.CurrentType), true).FastDestroy(piece.gameObject);
    }

    public void FastDestroy(GameObject go)
    {
        if (go == null)
        {
            return;
        }

        var piece = go.GetComponent<Piece>();
        if (piece != null)
        {
            FastDestroy(piece);
        }
        else
        {
            // Objects without a Piece belong to no pool and are destroyed outright.
            Object.Destroy(go);
        }
    }

    private static PieceDef Common(PieceType next, bool grounded)
    {
        // For example, Common(PieceType.A2, true) gives a static, grounded piece dropped on a free
        // cell that merges into A2.
        return new PieceDef {Behaviour = PieceBehaviour.Static, NextType = next, DropTarget = PieceDropTarget.FreeCell, Grounded = grounded};
    }

    private static PieceDef Building()
    {
        // Building cells never merge, have no drop target, and resist both the saw and the
        // helicopter.
        return new PieceDef {Behaviour = PieceBehaviour.Static, NextType = PieceType.None, DropTarget = PieceDropTarget.NotSet, SawResist = true, HelicopterResist = true};
    }
}
