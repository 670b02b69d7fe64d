/*
 * Builds the stage progress strip for a level. Init decides whether the level counts as a side
 * quest: the level is flagged side, or the current stage's type is Collect. UpdateFocus then fills
 * each stage slot with a highlight, ticks for completed stages, reward panels and icons. Stages
 * are 1-based and every array is indexed by stage - 1. Side quests always use slots 1 to 3 with
 * slot 2 as the focus, while normal levels loop over StagesCount slots.
 */
using Sellevo.Core;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;
using Logger = Sellevo.Core.Logger;

public class StagePanelScript : MonoBehaviour
{
    private int m_currentStage = 0;
    private string m_currentLevel;
    
    [SerializeField]
    private GameObject m_tickIco;
    [SerializeField]
    private Transform m_allocation;

    [SerializeField] private StagePanelIcon[] m_icons;
    [SerializeField]
    private Outline[] m_Indexes;
    [SerializeField]
    private Transform[] m_parents;
    [SerializeField]
    private GameObject[] m_Panels;
    [SerializeField]
    private GameObject[] m_IconsGo;
    [SerializeField]
    private GameObject[] m_Items;
    [SerializeField]
    private Color m_textColor;
    [SerializeField]
    private Color m_icoColor;

    bool m_isSideQuest = false;

    public void Init(string level, int stage)
    {
        m_currentStage = stage;
        m_currentLevel = level;

        m_isSideQuest = LevelsController.Instance.GetLevelById(m_currentLevel).IsSide || LevelsController.Instance.GetTypeForLevel(m_currentLevel, m_currentStage) == LevelType.Collect;
        UpdateFocus();
    }

    private void UpdateFocus()
    {
        UpdateAllocation(m_currentStage);

        int gameStageCount = LevelsController.Instance.GetLevelById(m_currentLevel).StagesCount;
        // The level counts as complete only when the current stage is the last one and is
        // completed.
        bool completeLevel = m_currentStage == gameStageCount && LevelsController.Instance.IsStageCompleted(m_currentLevel, m_currentStage);

        // The highlight is hidden once the whole level is complete.
        m_allocation.gameObject.SetActive(!completeLevel);

        if (m_isSideQuest)
        {
            // Side quests fill three slots regardless of StagesCount, so each array needs at least
            // three entries.
            UpdateIcon(1);
            UpdateIcon(2);
            UpdateIcon(3);

            if (completeLevel)
            {
                // If the current stage is Collect, the level stops counting as a side quest. The
                // tick then keeps its prefab x and size, and no reward panel is created.
                m_isSideQuest = LevelsController.Instance.GetTypeForLevel(m_currentLevel, m_currentStage) != LevelType.Collect;

                UpdateTickIco(2);

                if (m_isSideQuest)
                {
                    CreateReward(2, true);
                }
            }
            else
            {
                CreateReward(2);
                // Moves the highlight from the current stage's slot, set at the top, to slot 2.
                UpdateAllocation(2);
                // The second argument deactivates the panel when true.
                UpdateVisiblePanel(2, true);
            }
        }
        else
        {

            for (int i = 1; i <= gameStageCount; i++)
            {
                // Every stage before the current one, or all of them once the level is complete,
                // gets a hidden panel and a tick.
                if (i < m_currentStage || completeLevel)
                {
                    UpdateVisiblePanel(i, false);
                    UpdateTickIco(i);

                    if (i == 1)
                    {
                        // Runs only for stage 1, with this transform and that stage's parent.
                        new TutorialStage(transform, m_parents[i - 1]);
                    }
                }
                else if (i == m_currentStage)
                {
                    // The current stage's panel is hidden and its reward is created at full alpha.
                    UpdateVisiblePanel(i, true);
                    CreateReward(i);
                }
                else
                {
                    UpdateVisiblePanel(i, false);
                    CreateReward(i);
                }

                UpdateIcon(i);
            }
        }
    }

    private void UpdateIcon(int stage)
    {
        LevelType levelType = LevelsController.Instance.GetTypeForLevel(m_currentLevel, stage);
        switch (levelType)
        {
            case LevelType.Sheriff:
                m_icons[stage - 1].SetType(StagePanelIcon.IconType.Sheriff);
                break;
            case LevelType.Collect:
                m_icons[stage - 1].SetType(StagePanelIcon.IconType.Normal);
                break;
            default:
                m_icons[stage - 1].SetType(m_isSideQuest ? StagePanelIcon.IconType.Quest: StagePanelIcon.IconType.Normal);
                break;
        }

        // Reward items appear only on normal levels and never for Sheriff stages.
        m_Items[stage - 1].SetActive(!m_isSideQuest && levelType!=LevelType.Sheriff);

        if (m_isSideQuest)
        {
            // For side quests only the middle slot's icon object stays active.
            m_IconsGo[stage-1].SetActive(stage == 2);
        }
    }

    private void CreateReward(int stage, bool isComplete = false)
    {
        // Side quests always read the rewards of stage 1, whatever slot is being filled.
        var rewList = LevelsController.Instance.GetRewardForLevel(m_currentLevel , m_isSideQuest ? 1: stage);
        
        // Logs a warning for more than two rewards, but all of them are still added below.
        if (rewList.Count > 2)
            Logger.LogWarning("Влазит только 2 реворда!!!");

        if (rewList.Count < 1)
            return;


        GameObject go = Instantiate(ResourcesManager.Instance.Load<GameObject>("Dialogs/DialogLoadLevel/TargetPanel", true));
        TargetPanelScript targetPanel = go.GetComponent<TargetPanelScript>();

        // This changes the fields, so every later call on this instance also uses 0.5 alpha. The
        // loop reaches the current stage before later ones, so the current stage keeps full alpha.
        // Alpha below 1 makes TargetPanelScript hide the header.
        if (stage != m_currentStage && !m_isSideQuest)
        {       
            m_textColor.a = 0.5f;
            m_icoColor.a = 0.5f;
        }

        go.transform.SetParent(m_parents[stage - 1], false);

        for (int i = 0; i < rewList.Count; i++)
        {
            targetPanel.AddRewardData(rewList[i].Currency, (int)rewList[i].Amount, m_textColor, m_icoColor , isComplete);
        }
    }

    private void UpdateTickIco(int stage)
    {
        GameObject newTick = Instantiate(m_tickIco);
        // Side quests put the tick at x -70 and size it 40×40; other levels keep the prefab's x.
        float x = m_isSideQuest ? - 70.0f : newTick.transform.localPosition.x;
        newTick.transform.SetParent(m_parents[stage - 1], false);
        newTick.transform.localPosition = new Vector3(x, 0, newTick.transform.localPosition.z);

        if (m_isSideQuest)
        {
            newTick.GetComponent<RectTransform>().sizeDelta = Vector2.one * 40;
        }
    }

    private void UpdateAllocation(int stage)
    {
        // Sibling index 0 makes the highlight the first child of the slot, so it is drawn behind
        // the slot's other children.
        m_allocation.SetParent(m_parents[stage - 1], false);
        m_allocation.SetSiblingIndex(0);
    }

    private void UpdateVisiblePanel(int index, bool hide)
    {
        m_Panels[index - 1].SetActive(!hide);
    }
}
