/*
 * Spreads map-scene initialization over five consecutive LateUpdate frames, advancing m_step once
 * per frame. Input is disabled in Awake. The steps in order: create pools and preload the shop;
 * initialize the piece factory and map pools; load FSM states and align the map to them; correct
 * UI targets; and finally start the hide scene transition and restore purchases if billing
 * initialized. Once m_step passes 4, no case matches and the component does nothing.
 */
using System.Collections.Generic;
using System.Linq;

using Config;

using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class MapLoader : MonoBehaviour
{
    int m_step = 0;

    MapController m_mapController;

    /// <summary>
    /// MapController is found once here and reused by later steps; FindObjectOfType gives null if
    /// the scene has none.
    /// </summary>
    void Awake()
    {
        m_mapController = FindObjectOfType<MapController>();

        InputController.Instance.InputEnabled = false;
    }

    void LateUpdate()
    {
        switch (m_step)
        {
            case 0:
                Input.multiTouchEnabled = true;

                PoolsInitializer.CreatePoolManagerInstanceIfNeeded();
                PoolsInitializer.InitGameBoardParticles();

                DialogShop.PreloadLevelCompleted();      

        

                ++m_step;
                break;
            case 1:
                                PieceFactory.Instance.Initialize();

                PoolsInitializer.InitPiecesAndCells(false);
                PoolsInitializer.InitObjectsOnMap();

                ++m_step;
                break;
            // m_step is advanced before the work. If a call in this case throws, the next frame
            // moves on to the next step instead of retrying this one.
            case 2:
                ++m_step;

                FsmController.Instance.LoadStates();

                m_mapController.FixFsmIntegrity();

                m_mapController.UpdateLevelsVisibilityToCorrespondBlockers();

                FindObjectOfType<MapButchingController>().MakeScreenshot();

                // The camera scroll is skipped while the intro is running; the other calls in this
                // step still run.
                if (!Intro.IsIntro)
                {
                    m_mapController.ProcessCameraScroll();
                }
                break;
            case 3:
                ++m_step;

                m_mapController.CorrectUiTargetSendEvent(null);

                break;
            case 4:
                ++m_step;

                EventDispatcher.Instance.Raise(new StartSceneTransitionEvent()
                {
                    State = SceneTransitionState.Hided,
                    Animated = true
                });

                // Purchases are restored only when billing reports successful initialization;
                // otherwise nothing happens at this step.
                if (PurchaseController.sharedInstance.IsBillingInitializeSucceeded)
                {
                    PurchaseController.sharedInstance.processRestorePurchase();
                }
                break;
        }
    }

    /// <summary>
    /// Moves every LevelButton whose Level is not in the fixed set one million units along each
    /// axis. The buttons stay active but are moved out of the way.
    /// </summary>
    static void DebugHideLevels()
    {
        var levelButtons = FindObjectsOfType<LevelButton>().ToList();
        var lvls = new HashSet<string>()
        {
            "10", "11", "21", "23", "24"
        };

        foreach (LevelButton button in levelButtons)
        {
            if (!lvls.Contains(button.Level))
            {
                button.gameObject.transform.Translate(Vector3.one * 1000000);
            }
        }
    }
}
