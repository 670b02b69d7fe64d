// The host's part for the Game scene's board (Unity keeps it in the scene file and prefabs): the board object
// with the scripts the board's classes look up on it, the bottom panel with the piece regions (respawn,
// storage, the three booster slots), the sheriff's view, and the prefabs of the bundles whose asset name is
// not their script's name or that hold more than their name tells. Board geometry: 90-unit cells, cell (0,0)
// at BOARD_ORIGIN; a camera of size CAMERA_SIZE over the 640x960 screen, so a world point maps to the screen
// as (x + 320, y + 480).
using System;
using UnityEngine;
using UnityEngine.UI;

public static class GameBoardScene
{
    public const float CELL = 90f;
    public const float CAMERA_SIZE = 480f;
    public static readonly Vector3 BOARD_ORIGIN = new Vector3(-225f, -200f, 0f);
    public static readonly Vector3 BOTTOM_PANEL = new Vector3(0f, -400f, 0f);

    public const int TAG_CRYSTAL = 1;
    public const int TAG_SAW = 2;
    public const int TAG_JOHN = 3;

    /// <summary>
    /// The whole Game scene: camera, input, canvases, the scene starter (GameLoader) and the board.
    /// </summary>
    public static void Build()
    {
        CompletePrefabs();

        GameScenes.CreateCamera(CAMERA_SIZE);
        GameScenes.CreateEventSystem();
        foreach (string name in new[] { "CanvasUI", "CanvasForBack", "Canvas" })
        {
            GameObject canvas = new GameObject(name);
            canvas.AddComponent<Canvas>();
            if (name == "CanvasUI")
            {
                canvas.tag = "CanvasUI";
            }
        }

        new GameObject("Root");
        Host.SynthesizeObject("GameLoader");
        BuildBoard();
        CreateCompleteLevelButton();

        // Below the screen: the win scene's coins fall onto it and count as collected (WinSceneCoin).
        GameObject killCoins = new GameObject("KillCoinCollider");
        killCoins.transform.position = new Vector3(0f, -CAMERA_SIZE - 120f, 0f);
        killCoins.AddComponent<BoxCollider2D>().size = new Vector2(2000f, 200f);
    }

    /// <summary>
    /// The debug button that wins the level (the bot taps it), marked as the game marks its debug objects.
    /// </summary>
    private static void CreateCompleteLevelButton()
    {
        GameObject complete = new GameObject("CompleteLevelButton");
        complete.transform.SetParent(GameObject.Find("CanvasUI").transform, false);
        complete.AddComponent<Image>();
        complete.AddComponent<Button>().onClick.AddListener(() => EventDispatcher.Instance.Raise(new ForceCompleteAllMissionsEvent()));
        complete.AddComponent<DisableOnStartIfRelease>();
    }

    /// <summary>
    /// The board object and what hangs on it; returns the board.
    /// </summary>
    public static GameObject BuildBoard()
    {
        GameObject board = CreateBoard(false);
        board.transform.position = BOARD_ORIGIN;
        BoxCollider2D collider = board.AddComponent<BoxCollider2D>();
        collider.size = new Vector2(6 * CELL, 6 * CELL);
        collider.offset = new Vector2(2.5f * CELL, 2.5f * CELL);

        GameObject panel = new GameObject("BottomPanel");
        panel.transform.position = BOTTOM_PANEL;

        Respawn respawn = CreateRegion<Respawn>("Respawn", panel.transform, new Vector3(0f, 0f, 0f));
        // While its piece levitates, the respawn follows a point two levels under an animated object
        // (Respawn.AnimateLevitation moves that object to the respawn and triggers its animation).
        Animator levitation = GameScenes.AddPart<Animator>(panel.transform, "RespawnLevitation");
        Transform levitationPivot = GameScenes.AddPart<Transform>(levitation.transform, "Pivot");
        ((GameObject)GameScenes.GetField(respawn, "m_followOnLevitation")).transform.SetParent(levitationPivot, false);
        Storage storage = CreateRegion<Storage>("Storage", panel.transform, new Vector3(-150f, 0f, 0f));
        // The storage's own children are sprites (its tutorial raises them over its bubble); the label sits
        // on the storage's sprite.
        var storageSprite = (GameObject)GameScenes.GetField(storage, "m_storageSprite");
        storageSprite.AddComponent<SpriteRenderer>();
        ((TextMesh)GameScenes.GetField(storage, "m_label")).transform.SetParent(storageSprite.transform, false);
        InventoryItem crystal = CreateInventoryItem<InventoryItem>("InventoryCrystal", panel.transform, new Vector3(120f, 0f, 0f),
            PieceType.Crystal, CurrencyType.PgotCrystal, TAG_CRYSTAL);
        InventoryItem saw = CreateInventoryItem<InventoryItem>("InventorySaw", panel.transform, new Vector3(220f, 0f, 0f),
            PieceType.Saw, CurrencyType.PgotSaw, TAG_SAW);
        InventoryItem john = CreateInventoryItem<InventoryJhon>("InventoryJohn", panel.transform, new Vector3(-250f, 0f, 0f),
            PieceType.Helicopter, CurrencyType.PgotJohn, TAG_JOHN);

        GameObject sheriff = Host.SynthesizeObject("CellsKillerView");
        sheriff.transform.position = new Vector3(0f, 380f, 0f);
        sheriff.SetActive(false);

        GameBoard gameBoard = board.GetComponent<GameBoard>();
        GameScenes.SetField(gameBoard, "m_storage", storage);
        GameScenes.SetField(gameBoard, "m_respawn", respawn);
        GameScenes.SetField(gameBoard, "m_cellsKillerView", sheriff.GetComponent<CellsKillerView>());
        GameScenes.SetField(gameBoard, "m_inventoryItems", new[] { crystal, saw, john });
        return board;
    }

    /// <summary>
    /// The board object with the scripts the board's classes look up on it and the renderer's parts (the
    /// trail behind a flying piece, the hint score, the effects' parent): in the scene for the Game scene,
    /// or, for a preview (DialogLoadLevel's), as a prefab part whose renderer is in preview mode and which
    /// holds only what a preview draws with (no input, tutorials, bonuses or match animations). The parts the
    /// stand-in made for the board's empty references (storage, respawn, helipad, sheriff's view) are
    /// removed: the Game scene gives its own (its boards have no helipad: the helicopter slot does its job),
    /// and a preview has none.
    /// </summary>
    public static GameObject CreateBoard(bool preview)
    {
        GameObject board = preview ? Host.SynthesizePrefab("GameBoard") : Host.SynthesizeObject("GameBoard");
        Type[] scripts = preview
            ? new[] { typeof(GameBoardSettings), typeof(GameBoardLevel), typeof(RandomPiece), typeof(GameBoardRenderer) }
            : new[]
            {
                typeof(GameBoardSettings), typeof(GameBoardLevel), typeof(LogicProcessor), typeof(RandomPiece),
                typeof(GameBoardRenderer), typeof(MatchAnimator), typeof(BonusEmmiter), typeof(LevelCompletedShake),
                typeof(TutorialController), typeof(UserInput)
            };
        foreach (Type type in scripts)
        {
            if (board.GetComponent(type) == null)
            {
                board.AddComponent(type);
            }
        }

        GameBoardRenderer renderer = board.GetComponent<GameBoardRenderer>();
        GameScenes.SetField(renderer, "m_previewMode", preview);
        GameScenes.SetField(renderer, "m_trailParticle", GameScenes.AddPart<ParticleSystem>(board.transform, "m_trailParticle"));
        GameScenes.SetField(renderer, "m_hintScoreEffect", GameScenes.AddPart<CanvasGroup>(board.transform, "m_hintScoreEffect"));
        GameScenes.SetField(renderer, "m_effectsContainer", GameScenes.AddPart<Transform>(board.transform, "m_effectsContainer"));
        GameScenes.SetField(renderer, "m_shake", board.GetComponent<LevelCompletedShake>());
        if (!preview)
        {
            board.GetComponent<MatchAnimator>().Shake = board.GetComponent<LevelCompletedShake>();
        }

        GameBoard gameBoard = board.GetComponent<GameBoard>();
        foreach (string field in new[] { "m_helipad", "m_storage", "m_respawn", "m_cellsKillerView" })
        {
            var part = (Component)GameScenes.GetField(gameBoard, field);
            if (part != null)
            {
                UnityEngine.Object.DestroyImmediate(part.gameObject);
            }
            GameScenes.SetField(gameBoard, field, null);
        }
        return board;
    }

    /// <summary>
    /// The screen point (for Host.SetMouse / SetTouches) over a world point.
    /// </summary>
    public static Vector3 ToScreen(Vector3 world)
    {
        return Camera.main.WorldToScreenPoint(world);
    }

    /// <summary>
    /// The world centre of a board cell.
    /// </summary>
    public static Vector3 CellCenter(int x, int y)
    {
        return BOARD_ORIGIN + new Vector3(x * CELL, y * CELL, 0f);
    }

    /// <summary>
    /// Prefabs the board loads by a name that is not their script's: they get their script (and the sprite
    /// the scripts fade) here; so do the parts the stand-in cannot make from a name (the sheriff's marks'
    /// sprites, the dropped resource and its popup, the tutorials' prefabs: see TutorialPrefabs).
    /// Idempotent; run once the bundles are loaded.
    /// </summary>
    public static void CompletePrefabs()
    {
        Complete("Cells/Cell1_default", typeof(CellBack), typeof(SpriteRenderer));
        Complete("Cells/Cell2_default", typeof(CellBack), typeof(SpriteRenderer));
        Complete("GameBoard/SelectCell", typeof(SpriteRenderer), typeof(SelectedCellScript));
        Complete("GameBoard/CellGreen", typeof(SpriteRenderer));
        Complete("Modifiers/Cloud", typeof(CellModifier), typeof(SpriteRenderer));
        Complete("GameBoard/Cargo", typeof(PieceCargo), typeof(SpriteRenderer));
        GameObject shadow = ResourcesManager.Instance.Load<GameObject>("GameBoard/SpriteShadowHost");
        if (shadow != null && shadow.GetComponent<SpriteShadow>() == null)
        {
            Host.SynthesizePrefab("Shadow").AddComponent<SpriteRenderer>().transform.SetParent(shadow.transform, false);
            shadow.AddComponent<SpriteShadow>();
        }
        Complete("UI/TextEarnPopup", typeof(NewEarnPopup));
        Complete("GameBoard/WinScene/WinSceneEmmiter", typeof(WinSceneCoinsEmmiter));
        Complete("GameBoard/WinScene/WinSceneCoinGame", typeof(WinSceneCoin), typeof(Animator), typeof(Rigidbody2D), typeof(SpriteRenderer), typeof(BoxCollider2D));
        CompleteWinSceneCoins();
        // The board's particle effects (loaded from "common", as PoolsInitializer does) play for their system's duration.
        foreach (System.Reflection.FieldInfo particle in typeof(ParticleNames).GetFields())
        {
            GameObject prefab = ResourcesManager.Instance.Load<GameObject>((string)particle.GetValue(null), "common", true);
            if (prefab != null && prefab.GetComponent<ParticleSystem>() == null)
            {
                prefab.AddComponent<ParticleSystem>();
            }
        }
        foreach (string building in new[] { "ShipPart1", "ShipPart2", "Well", "Arty", "Crest", "Bakery", "Windmill", "Apiary", "PlagueBoiler" })
        {
            Complete("GameBoard/Buildings/GameBoard" + building, typeof(GameBoardBuilding));
        }
        CompleteWell(ResourcesManager.Instance.Load<GameObject>("GameBoard/Buildings/GameBoardWell"));
        Complete("GameBoard/CellsKillerTarget", typeof(SpriteRenderer));
        Complete("GameBoard/CellsKillerBomb", typeof(SpriteRenderer));
        CompleteBonus(ResourcesManager.Instance.Load<GameObject>("Bonuses/Bonus"));
        CompleteEarnPopup(ResourcesManager.Instance.Load<GameObject>("UI/EarnPopup"));
        CompleteMissionWidgets();
        TutorialPrefabs.Complete();
    }

    /// <summary>
    /// The win scene's coin and its emitter as the Inspector sets them: the coin's collider, a gravity scale
    /// of 100 (90-unit cells: about a metre a cell), and the emitter's force ranges (a force over one physics
    /// step of a body of mass 1: 300 to 500 units/s up, up to 100 sideways), so that coins jump up and fall.
    /// </summary>
    private static void CompleteWinSceneCoins()
    {
        GameObject coin = ResourcesManager.Instance.Load<GameObject>(WinSceneCoin.PREFAB_PATH_GAME);
        coin.GetComponent<BoxCollider2D>().size = new Vector2(40f, 40f);
        coin.GetComponent<Rigidbody2D>().gravityScale = 100f;
        var emitter = ResourcesManager.Instance.Load<GameObject>("GameBoard/WinScene/WinSceneEmmiter").GetComponent<WinSceneCoinsEmmiter>();
        if ((Vector2)GameScenes.GetField(emitter, "m_yForce") == Vector2.zero)
        {
            GameScenes.SetField(emitter, "m_xForce", new Vector2(-5000f, 5000f));
            GameScenes.SetField(emitter, "m_yForce", new Vector2(15000f, 25000f));
        }
    }

    /// <summary>
    /// The resource a match drops (Bonuses/Bonus): its animator and canvas, the icon's loader, and a button
    /// wired to its OnClick. Its piece and inventory slot are set by code, so the prefab holds none.
    /// </summary>
    private static void CompleteBonus(GameObject prefab)
    {
        if (prefab.GetComponent<Animator>() != null)
        {
            return;
        }

        Bonus bonus = prefab.GetComponent<Bonus>();
        foreach (string field in new[] { "PieceBonus", "Inventory" })
        {
            var part = (Component)GameScenes.GetField(bonus, field);
            if (part != null)
            {
                UnityEngine.Object.DestroyImmediate(part.gameObject);
            }
            GameScenes.SetField(bonus, field, null);
        }
        prefab.AddComponent<Animator>();
        prefab.AddComponent<Canvas>();
        ((Image)GameScenes.GetField(bonus, "m_image")).gameObject.AddComponent<ImageLoader>();
        InspectorListener.Wire(GameScenes.AddPart<Button>(prefab.transform, "Button"), bonus, "OnClick");
    }

    /// <summary>
    /// The well on the board (level 16): it starts broken, and its FsmObject is the map's well, which the
    /// board's win sets rebuilt.
    /// </summary>
    private static void CompleteWell(GameObject prefab)
    {
        if (prefab.GetComponent<FsmObject>() != null)
        {
            return;
        }

        GameBoardBuilding well = prefab.GetComponent<GameBoardBuilding>();
        ((GameObject)GameScenes.GetField(well, "m_fixed")).SetActive(false);
        GameScenes.SetField(well, "m_stateToSetOnWin", new FsmState(FsmStateWell.Rebuilded));
        GameScenes.SetField(prefab.AddComponent<FsmObject>(), "m_name", "Well");
        GameScenes.ApplySerializedDefaults(prefab);
    }

    /// <summary>
    /// The mission widgets that GameLoader puts on CanvasUI, one per mission of the level
    /// (Missions/Target&lt;kind&gt;Prefab): a TargetUIObject with its mission, fill bar, counter text, icon (with
    /// its loader) and done marks. The score's widget is tagged "ScorePrefab": the score flies to it (NewEarnPopup).
    /// </summary>
    private static void CompleteMissionWidgets()
    {
        string[] kinds = { "Moves", "Score", "Piece", "Resource" };
        MissionName[] missions = { MissionName.MovesLimit, MissionName.Score, MissionName.Build, MissionName.Collect };
        for (int i = 0; i < kinds.Length; i++)
        {
            string path = "Missions/Target" + kinds[i] + "Prefab";
            GameObject prefab = ResourcesManager.Instance.Load<GameObject>(path);
            if (prefab.GetComponent<TargetUIObject>() != null)
            {
                continue;
            }

            Complete(path, typeof(TargetUIObject));
            TargetUIObject widget = prefab.GetComponent<TargetUIObject>();
            GameScenes.SetField(widget, "m_missionName", missions[i]);
            ((Image)GameScenes.GetField(widget, "m_ico")).gameObject.AddComponent<ImageLoader>();
            if (missions[i] == MissionName.Score)
            {
                prefab.tag = "ScorePrefab";
            }
        }
    }

    /// <summary>
    /// The "+N" popup over a collected resource (UI/EarnPopup): the pool keeps the prefab's root, and the
    /// EarnPopup, with its text and the resource's icon, sits on a child of it.
    /// </summary>
    private static void CompleteEarnPopup(GameObject prefab)
    {
        EarnPopup onRoot = prefab.GetComponent<EarnPopup>();
        if (onRoot == null)
        {
            return;
        }

        UnityEngine.Object.DestroyImmediate(((Text)GameScenes.GetField(onRoot, "m_text")).gameObject);
        UnityEngine.Object.DestroyImmediate(onRoot);
        GameObject popup = Host.SynthesizePrefab("EarnPopup");
        popup.transform.SetParent(prefab.transform, false);
        GameObject icon = Host.SynthesizePrefab("Icon");
        icon.transform.SetParent(popup.transform, false);
        icon.AddComponent<Image>();
        icon.AddComponent<ImageLoader>();
    }

    private static void Complete(string path, params Type[] components)
    {
        GameObject prefab = ResourcesManager.Instance.Load<GameObject>(path);
        if (prefab == null)
        {
            return;
        }

        foreach (Type type in components)
        {
            if (prefab.GetComponent(type) == null)
            {
                Component added = prefab.AddComponent(type);
                FillParts(added as MonoBehaviour);
            }
        }

        SelectedCellScript selected = prefab.GetComponent<SelectedCellScript>();
        if (selected != null && GameScenes.GetField(selected, "m_spriteRenderer") == null)
        {
            GameScenes.SetField(selected, "m_spriteRenderer", prefab.GetComponent<SpriteRenderer>());
        }
    }

    /// <summary>
    /// Gives a script added to a prefab child objects for its empty serialized references (a GameObject, or one
    /// carrying the referenced component), as the stand-in does for a script named like its prefab.
    /// </summary>
    private static void FillParts(MonoBehaviour script)
    {
        if (script == null)
        {
            return;
        }

        for (Type t = script.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (System.Reflection.FieldInfo field in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
            {
                bool serialized = field.IsPublic || field.IsDefined(typeof(SerializeField), false);
                Type type = field.FieldType;
                if (!serialized || field.GetValue(script) != null ||
                    !(type == typeof(GameObject) || (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)))
                {
                    continue;
                }

                GameObject child = Host.SynthesizePrefab(field.Name);
                child.transform.SetParent(script.transform, false);
                if (type == typeof(GameObject))
                {
                    field.SetValue(script, child);
                }
                else
                {
                    field.SetValue(script, child.GetComponent(type) ?? child.AddComponent(type));
                }
            }
        }
    }

    private static T CreateRegion<T>(string name, Transform parent, Vector3 localPosition) where T : RegionForPiece
    {
        GameObject region = Host.SynthesizeObject(typeof(T).Name);
        region.name = name;
        region.transform.SetParent(parent, false);
        region.transform.localPosition = localPosition;
        region.AddComponent<SpriteRenderer>();
        BoxCollider2D collider = region.AddComponent<BoxCollider2D>();
        collider.size = new Vector2(95f, 95f);
        T script = region.GetComponent<T>();
        var shine = (GameObject)GameScenes.GetField(script, "m_shine");
        if (shine == null)
        {
            shine = new GameObject("m_shine");
            shine.transform.SetParent(region.transform, false);
            GameScenes.SetField(script, "m_shine", shine);
        }
        if (shine.GetComponent<SpriteRenderer>() == null)
        {
            shine.AddComponent<SpriteRenderer>();
        }
        GameScenes.SetField(script, "m_isTapModeEnabled", true);
        GameScenes.SetField(script, "m_offsetOnSelect", 10);
        return script;
    }

    private static T CreateInventoryItem<T>(string name, Transform parent, Vector3 localPosition, PieceType piece,
        CurrencyType currency, int tag) where T : InventoryItem
    {
        T item = CreateRegion<T>(name, parent, localPosition);
        GameScenes.SetField(item, "m_currentType", piece);
        GameScenes.SetField(item, "m_currencyType", currency);
        GameScenes.SetField(item, "m_tag", tag);
        GameScenes.SetField(item, "m_icoPath", "Gameboard/Inventory/slot_" + currency);
        var icon = (SpriteRenderer)GameScenes.GetField(item, "m_icon");
        if (icon != null && icon.GetComponent<SpriteLoader>() == null)
        {
            icon.gameObject.AddComponent<SpriteLoader>();
        }
        return item;
    }
}
