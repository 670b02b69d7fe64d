/*
 * Picks and owns the tutorial for the current level. When TutorialInitEvent arrives, Init gathers
 * the board components from its own GameObject, and SwitchMode creates the tutorial that matches
 * the level id unless that level's stage 1 is already completed. RunStorageTutorial can create a
 * storage tutorial on demand. IsLockShop answers shop queries and treats TutorialBuyBooster
 * specially, and OnDestroy stops and destroys whatever tutorial is running.
 */
using Sellevo.Core;
using UnityEngine;

public class TutorialInitEvent : GameEvent
{
}

public class TutorialController : MonoBehaviour
{
    private GameBoard m_gameboard;
    private GameBoardRenderer m_gameboardRenderer;
    private LogicProcessor m_logicProcessor;
    /// <summary>
    /// Stays null on levels without a tutorial, in which case IsLockShop returns false and
    /// OnDestroy skips cleanup.
    /// </summary>
    private TutorialGeneric m_currentTutorial;
    
    public TutorialGeneric GetCurrentTutorial()
    {
        return m_currentTutorial;
    }

    private void Start()
    {
        EventDispatcher.Instance.AddListener<TutorialInitEvent>(OnSpawnPiecesAnimationEnd);
    }

    private void OnDestroy()
    {
        if (m_currentTutorial != null)
        {
            // Stop Tutorial!
            m_currentTutorial.SetStep(100000);
            m_currentTutorial.IsWorks = false;
            m_currentTutorial.Destroy();            
        }
        EventDispatcher.Instance.RemoveListener<TutorialInitEvent>(OnSpawnPiecesAnimationEnd);
    }

    private void Update()
    {
    }
    
    private void OnSpawnPiecesAnimationEnd(TutorialInitEvent e)
    {
        Init();
    }
    
    public void Init()
    {
        // The components come from this same GameObject, so the controller must sit beside
        // GameBoard, GameBoardRenderer and LogicProcessor.
        m_gameboard = GetComponent<GameBoard>();
        m_gameboardRenderer = GetComponent<GameBoardRenderer>();
        m_logicProcessor = GetComponent<LogicProcessor>();
        SwitchMode();
    }

    public void RunStorageTutorial(bool shortVersion)
    {
        // A null board means Init has not run, so the components are fetched here. An existing
        // tutorial is never replaced, so the call does nothing while another tutorial is set.
        if (m_gameboard == null)
        {
            m_gameboard = GetComponent<GameBoard>();
            m_gameboardRenderer = GetComponent<GameBoardRenderer>();
            m_logicProcessor = GetComponent<LogicProcessor>();
        }
        if (m_currentTutorial == null)
        {
            m_currentTutorial = new TutorialStorage(shortVersion, m_gameboard, m_gameboardRenderer, m_logicProcessor);
        }
    }

    private void SwitchMode()
    {
        // Exit if the level is already completed
        if (LevelsController.Instance.IsStageCompleted(GameManager.Instance.CurrentLevel.Id, 1))
        {
            return;
        }

        // Ids that are not listed leave m_currentTutorial unchanged, which is null on a fresh
        // controller. Example: id "6" creates TutorialBuyBooster, which stays idle unless the
        // crystal inventory is empty.
        switch (GameManager.Instance.CurrentLevel.Id)
        {
            // 1 - 1 Intro
            case "1":
                m_currentTutorial = new TutorialFirstMatch(m_gameboard, m_gameboardRenderer, m_logicProcessor);
                break;
            // 1 - 3 Tap 
            case "3":
                m_currentTutorial = new TutorialTap(m_gameboard, m_gameboardRenderer, m_logicProcessor);
                break;
            // 1 - 5 Crystal 
            case "5":
                m_currentTutorial = new TutorialCrystal(m_gameboard, m_gameboardRenderer, m_logicProcessor);
                break;
            // 1 - 6 Buy Booster (inventory empty) 
            case "6":
                m_currentTutorial = new TutorialBuyBooster(m_gameboard, m_gameboardRenderer, m_logicProcessor);
                break;
            // 1 - 7 Lightning
            case "7":
                m_currentTutorial = new TutorialLightning(m_gameboard, m_gameboardRenderer, m_logicProcessor);
                break;
            // 2 - 1 Storage 
            case "9":
                m_currentTutorial = new TutorialStorage2(m_gameboard, m_gameboardRenderer, m_logicProcessor);
                break;
            // 2 - 4 Big Fellows - Cloud
            case "12":
                m_currentTutorial = new TutorialCloud(m_gameboard, m_gameboardRenderer, m_logicProcessor);
                break;
            // 2 - 5 John
            case "13":
                m_currentTutorial = new TutorialJohn(m_gameboard, m_gameboardRenderer, m_logicProcessor);
                break;
            // 2 - 6 Building
            case "14":
                m_currentTutorial = new TutorialBuilding(m_gameboard, m_gameboardRenderer, m_logicProcessor);
                break;
            // 2 - 7 Pioneer
            case "15":
                m_currentTutorial = new TutorialPioneer(m_gameboard, m_gameboardRenderer, m_logicProcessor);
                break;
            // 2 - 12 Sheriff
            case "21":
                m_currentTutorial = new TutorialSheriff(m_gameboard, m_gameboardRenderer, m_logicProcessor);
                break;
            // Chest
            case "27":
                m_currentTutorial = new TutorialChest(m_gameboard, m_gameboardRenderer, m_logicProcessor);             
                break;                            
        }
    }

    /// <summary>
    /// Returns true only when the current tutorial is a TutorialBuyBooster, passing its IsActive
    /// out through value; for any other tutorial, or none, it returns false with value false.
    /// </summary>
    public bool IsCheckSpecialSituation(out bool value)
    {
        var result = false;
        value = false;
        if (m_currentTutorial != null)
        {
            {
                var tutorialBuyBooster = m_currentTutorial as TutorialBuyBooster;
                if (tutorialBuyBooster != null)
                {
                    value = tutorialBuyBooster.IsActive;
                    result = true;
                }
            }
        }
        return result;
    }

    // Blocks shops on stage 1 while the tutorial is running
    public bool IsLockShop()
    {
        if (GameManager.Instance.CurrentStage > 1 || m_currentTutorial == null)
        {
            return false;
        }
        
        // Example: on stage 1, with TutorialBuyBooster current but its prompt not shown, IsActive
        // is false, so the shop stays open whatever IsWorks holds; for every other tutorial,
        // IsWorks decides.
        if (!IsCheckSpecialSituation(out bool result))
        {
            result = m_currentTutorial.IsWorks;
        }

        return result;
    }
}
