/*
 * Lists every level from the first up to the last unlocked one as rows of stage toggles, and lets
 * the input field or those toggles move that last-unlocked point. Moving the point locks levels
 * from the new point when the old one compares After it, and otherwise unlocks the new one. It
 * then marks both building tutorials done, rebuilds the rows, syncs the level state machine and
 * puts the avatar on the nearest main-line level. m_lastLevel holds the current point between
 * calls. Static helpers grant level rewards without coins, and the reset buttons rewrite the stage
 * of levels along the branch.
 */
using System.Collections.Generic;
using Sellevo.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Logger = Sellevo.Core.Logger;

public class CheatSheetLevelsController : MonoBehaviour
{
    [SerializeField] private InputField m_input;
    [SerializeField] private GameObject m_panelLevelPrefab;
    [SerializeField] private GameObject m_panelBuildingPrefab;
    [SerializeField] private int        m_initialPanelH;

    private string  m_lastLevel;

    void Start()
    {
        m_lastLevel = LevelsController.Instance.GetLastUnlockedLevelId();
        m_input.text = m_lastLevel.ToString();
        Refresh();

        // Rows raise CheatSheetLevelToggleClickEvent; OnDestroy removes this listener with the
        // same priority.
        EventDispatcher.Instance.AddListener<CheatSheetLevelToggleClickEvent>(OnCheatSheetLevelToggleClickEvent, ListnerPriority.Normal);
    }

    private void OnDestroy()
    {
        EventDispatcher.Instance.RemoveListener<CheatSheetLevelToggleClickEvent>(OnCheatSheetLevelToggleClickEvent, ListnerPriority.Normal);
    }

    private void OnCheatSheetLevelToggleClickEvent(CheatSheetLevelToggleClickEvent e)
    {
        // Unchecking stage 1 on a level for which CompareLevelsPositions reports m_lastLevel as
        // After makes that level the new point, and Apply then locks levels from it.
        if (LevelUtils.CompareLevelsPositions(m_lastLevel, e.Level, LevelComparsionResult.After) && !e.T1)
        {
            m_input.text = e.Level.ToString();
            OnBtnApplyClick();
        }
        else if (m_lastLevel == e.Level && e.T1)
        {
            var level = LevelsController.Instance.GetLevelById(e.Level);
            var nextLevel = level.Next;
            // Checking stage 1 on the last unlocked level advances the point by one. With no next
            // level the id gains _ERROR, and if GetLevelById then finds no such level, Apply falls
            // back to the last level.
            m_input.text = nextLevel != null ? nextLevel.Id : m_input.text + "_ERROR";
            OnBtnApplyClick();
        }
    }

    /// <summary>
    /// Adds the row of one level under this list: its three stage toggles, indented for a side quest
    /// (isNested), at the panel height the list starts its rows with.
    /// </summary>
    private void CreateLevel(string id, bool isNested = false)
    {
        GameObject row = Instantiate(m_panelLevelPrefab);
        row.transform.SetParent(transform, false);
        row.SetActive(true);

        var rowRect = row.GetComponent<RectTransform>();
        // A non-positive m_initialPanelH leaves the prefab's own height.
        if (rowRect != null && m_initialPanelH > 0)
        {
            rowRect.sizeDelta = new Vector2(rowRect.sizeDelta.x, m_initialPanelH);
        }

        var panel = row.GetComponent<PanelLevelController>();
        // IsSideQuest first: the Level setter lays the row out by it.
        panel.IsSideQuest = isNested;
        panel.Level = id;
    }

    private void Refresh()
    {
        // FindObjectsOfType gathers every active panel in the scene, not only this list's
        // children. Destroy takes effect at the end of the frame, so the old rows still exist
        // while the new ones are created.
        var panels = FindObjectsOfType<PanelLevelController>();
        foreach (var panel in panels)
        {
            Destroy(panel.gameObject);
        }
        var panels1 = FindObjectsOfType<PanelBuildingController>();
        foreach (var panel in panels1)
        {
            Destroy(panel.gameObject);
        }

        m_input.text = m_lastLevel;
        LevelData startLevel = LevelsController.Instance.GetFirstLevel();
        // endLevel is the level after the last unlocked one, so the loop stops right after the row
        // of m_lastLevel. If the last unlocked level has no next, the loop runs to the end of the
        // chain. For example, with levels 1 to 9 and m_lastLevel set to 4, rows 1 to 4 are
        // created.
        LevelData endLevel = LevelsController.Instance.GetLevelById(m_lastLevel).Next;
        for (LevelData currLevel = startLevel; currLevel != null && (endLevel == null || currLevel.Id != endLevel.Id); currLevel = currLevel.Next)
        {
            // A positive NestingIndex marks a side quest, which is drawn indented.
            CreateLevel(currLevel.Id, currLevel.NestingIndex > 0 ? true : false);
        }
    }

    public void OnValueChanged()
    {
        string text = m_input.text;
        int value;
        // This only colours the text, red when it is not an integer; nothing is applied until
        // OnBtnApplyClick.
        bool isOk = int.TryParse(text.Trim(), out value);
        m_input.textComponent.color = isOk ? new Color(0f, 0f, 0f, 1f) : new Color(1f, 0f, 0f, 1);
    }

    public void OnBtnApplyClick()
    {
        string text = m_input.text.Trim();
        // if level is not founded
        if (LevelsController.Instance.GetLevelById(text) == null)
        {
            // An unknown id is replaced by the last level's id, both in the local text and in the
            // field.
            text = LevelsController.Instance.GetLastLevel().Id;
            m_input.text = text;
        }

        // When the old point compares After the new one, levels are locked from the new one;
        // otherwise the new one's stage 1 is unlocked.
        if (LevelUtils.CompareLevelsPositions(m_lastLevel, text, LevelComparsionResult.After))
        {
            LevelsController.Instance.LockLevelsFrom(text, 1);
        }
        else
        {
            LevelsController.Instance.UnlockLevel(text, 1);
        }
        m_lastLevel = text;

        // Both building tutorial flags are set on every Apply.
        Config.UserManager.Instance.SetValue("Map/IsBuildingTutorialCompleted1", true);
        Config.UserManager.Instance.SetValue("Map/IsBuildingTutorialCompleted2", true);
        Refresh();

        LevelsController.Instance.UpdateFsmToCorrespondCurrentLevel();

        LevelData rightmostLevelOfTree = LevelsController.Instance.GetLevelById(m_lastLevel);
        // Walks back through Prev to the nearest level with NestingIndex 0, so the avatar lands on
        // a main-line level rather than a side quest.
        while (rightmostLevelOfTree != null && rightmostLevelOfTree.NestingIndex != 0)
        {
            rightmostLevelOfTree = rightmostLevelOfTree.Prev;
        }
        Config.UserManager.Instance.SetValue("Map/AvatarPosition", rightmostLevelOfTree.Id);
    }

    public void OnPrintPrefs()
    {
        string s = Config.UserManager.Instance.Serialize("PlayerPrefs");
        Logger.Log(s);

        // The serialized prefs are also written into the scene object named InputFieldYo, which
        // must exist and carry an InputField.
        GameObject.Find("InputFieldYo").GetComponent<InputField>().text = s;
    }

    public static void ProvideRewardFromLevelExcludingCoins(string id)
    {
        List<Price> reward = LevelsController.Instance.GetRewardForLevel(id, 1);
        foreach (Price p in reward)
        {
            // Coins are skipped; every other currency in the level's stage-1 reward list is added.
            if (p.Currency != CurrencyType.Coin)
                CurrencyHelper.AddResource(p.Currency, p.Amount, "cheat_sheet");
        }
    }

    public static void UnlockLevelsAndProvideReward(string from, string to)
    {
        Logger.LogFormat("UnlockLevelsAndProvideReward: from {0} to {1}", from, to);
        LevelData currLevel = LevelsController.Instance.GetLevelById(from);
        var targetLevel = LevelsController.Instance.GetLevelById(to);
        // The target is unlocked first. The loop then grants rewards for each level from from up
        // to, but not including, to, following Next and comparing by reference. If to is never
        // reached, the loop goes on until the chain ends.
        LevelsController.Instance.UnlockLevel(targetLevel.Id, 1);

        while (currLevel != null && currLevel != targetLevel)
        {
            ProvideRewardFromLevelExcludingCoins(currLevel.Id);
            // Each side quest keyed by the current level is marked as stage 1 completed and
            // rewarded; the first matching key ends the search.
            foreach (var kvp in LevelsController.Instance.SideQuests)
            {
                if (kvp.Key == currLevel.Id)
                {
                    var sideQuests = kvp.Value;
                    foreach (var testData in sideQuests)
                    {
                        LevelsController.Instance.SetStageCompleted(testData.Id, 1, 1024);
                        ProvideRewardFromLevelExcludingCoins(testData.Id);
                    }
                    break;
                }
            }
            currLevel = currLevel.Next;
        }
        Config.UserManager.Instance.SetValue("Map/AvatarPosition", targetLevel.Id);
        LevelsController.Instance.UpdateFsmToCorrespondCurrentLevel();
    }


    private void ResetStageTo(int resetStage)
    {
        LevelData lastLevel = LevelsController.Instance.GetLastUnlockedLevel();
        LevelData firstLevel = LevelsController.Instance.GetFirstLevel();
        // Follows NextInBranch from the first level and stops on reaching the last unlocked level,
        // which is not reset itself; that is why the dialog names lastLevel.Prev as the end of the
        // range.
        for (LevelData currLevel = firstLevel; currLevel != lastLevel; currLevel = currLevel.NextInBranch)
        {
            LevelsController.Instance.ResetStageTo(currLevel.Id, resetStage);
        }
        StandardDialogsFactory.ShowWithTitleMessageAndOk("Reset Completed", string.Format("All unlocked levels ({0} - {1}) are set on {2}st stage.", firstLevel.Id, lastLevel.Prev != null ? lastLevel.Prev.Id : firstLevel.Id, resetStage));
    }

    public void OnResetStageOne()
    {
        ResetStageTo(1);
    }
    public void OnResetStageTwo()
    {
        ResetStageTo(2);
    }
    public void OnResetStageThree()
    {
        ResetStageTo(3);
    }
}
