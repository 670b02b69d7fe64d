using System.Collections.Generic;
using UnityEngine;
using Logger = Sellevo.Core.Logger;

/// <summary>
/// Starts the Game scene, the counterpart of MapLoader: one step per LateUpdate with input off
/// from Awake.
/// - step 0: the pools (particles, pieces and cells, bonuses and popups, other board objects);
/// - step 1: reads the level and stage DialogLoadLevel put in the scene parameters, starts the
///   attempt in GameManager, loads the level file into the board (GameBoardLevel), inits the
///   board (GameBoard.Init(false), which serves the first piece), its renderer and BonusEmmiter;
///   and puts a mission widget (a TargetUIObject from the bundles' "Missions/Target&lt;kind&gt;Prefab",
///   as GameBoardBuilding makes its bar) under CanvasUI for each mission of the level;
/// - step 2: shows the level's targets (DialogLevelTarget) and hides the curtain. The tutorial
///   starts when the pieces' spawn animation ends (GameManager raises TutorialInitEvent).
/// </summary>
public class GameLoader : MonoBehaviour
{
    private int m_step;

    private void Awake()
    {
        InputController.Instance.InputEnabled = false;
    }

    private void LateUpdate()
    {
        switch (m_step)
        {
            case 0:
                ++m_step;
                // Off again: ScenesManager.OnLoadComplete turns input on once the scene is loaded.
                InputController.Instance.InputEnabled = false;
                Input.multiTouchEnabled = true;
                PoolsInitializer.CreatePoolManagerInstanceIfNeeded();
                PoolsInitializer.InitGameBoardParticles();
                PieceFactory.Instance.Initialize();
                PoolsInitializer.InitPiecesAndCells(false);
                PoolsInitializer.InitBonusesAndPopups();
                PoolsInitializer.InitOtherGameBoardObjects();
                break;
            case 1:
                ++m_step;
                LoadLevel();
                ShowMissions();
                break;
            case 2:
                ++m_step;
                DialogLevelTarget.CreateAndShow();
                EventDispatcher.Instance.Raise(new StartSceneTransitionEvent
                {
                    State = SceneTransitionState.Hided,
                    Animated = true
                });
                InputController.Instance.InputEnabled = true;
                break;
        }
    }

    private static void LoadLevel()
    {
        string levelId;
        int stage;
        ReadSceneParams(out levelId, out stage);
        Logger.LogFormat("GameLoader: loading level {0} stage {1}", levelId, stage);

        GameManager.Instance.StartLevel(levelId, stage);

        var gameBoard = FindObjectOfType<GameBoard>();
        gameBoard.GetComponent<GameBoardLevel>().LoadFromResources(LevelUtils.GetLevelFileName(levelId, stage));
        gameBoard.Init(false);
        gameBoard.GetComponent<GameBoardRenderer>().Init();
        gameBoard.GetComponent<BonusEmmiter>().Init();
        EventDispatcher.Instance.Raise(new LevelLoadedEvent());
    }

    private static void ShowMissions()
    {
        var prefabs = new Dictionary<MissionName, string>
        {
            { MissionName.MovesLimit, "Missions/TargetMovesPrefab" },
            { MissionName.Score, "Missions/TargetScorePrefab" },
            { MissionName.Build, "Missions/TargetPiecePrefab" },
            { MissionName.Collect, "Missions/TargetResourcePrefab" }
        };
        var parent = GameObject.Find("CanvasUI").transform;
        foreach (var pair in prefabs)
        {
            if (GameManager.Instance.MissionController.GetMissionWithType(pair.Key) != null)
            {
                Instantiate(ResourcesManager.Instance.Load<GameObject>(pair.Value)).transform.SetParent(parent, false);
            }
        }
    }

    /// <summary>
    /// Level id and stage (both strings) from ScenesManager's scene parameters; level "1", stage
    /// 1 when they are missing.
    /// </summary>
    private static void ReadSceneParams(out string levelId, out int stage)
    {
        levelId = "1";
        stage = 1;
        var sceneParams = ScenesManager.Instance.SceneParams ?? new Dictionary<object, object>();
        object value;
        if (sceneParams.TryGetValue(GlobalParams.Level, out value) && value != null)
        {
            levelId = value.ToString();
        }

        if (sceneParams.TryGetValue(GlobalParams.Stage, out value) && value != null)
        {
            int parsed;
            if (int.TryParse(value.ToString(), out parsed))
            {
                stage = parsed;
            }
        }
    }
}
