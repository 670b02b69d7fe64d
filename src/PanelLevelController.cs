/*
 * Shows one level as a label and three stage toggles read from LevelsController, and turns a click
 * on any toggle into stage changes for that level. A click first raises
 * CheatSheetLevelToggleClickEvent with the raw toggle states. It then clears any stage whose
 * earlier stage is unchecked and writes each stage's state back. m_toogleClickEnabled is cleared
 * whenever the code itself sets toggles, so handlers fired by those changes return at once.
 */
using UnityEngine;
using UnityEngine.UI;
using Logger = Sellevo.Core.Logger;

public class PanelLevelController : MonoBehaviour
{
    [SerializeField] private string m_level;
    [SerializeField] private Text   m_lblLevel;
    [SerializeField] private Toggle m_toggle1;
    [SerializeField] private Toggle m_toggle2;
    [SerializeField] private Toggle m_toggle3;

    /// <summary>
    /// Must be set before Level, because the Level setter reads it for layout and toggle locking.
    /// </summary>
    public bool IsSideQuest;

    private bool m_toogleClickEnabled = true;

    public string Level
    {
        get { return m_level; }
        set
        {
            m_level = value;
            Refresh();
            UpdateHorizontalPosition();
        }
    }

    private void Start()
    {
        gameObject.tag = "CheatSheetPanelLevel";
        Refresh();
    }

    private void UpdateHorizontalPosition()
    {
        if (IsSideQuest)
        {
            var horizonlatGroup = gameObject.GetComponent<HorizontalLayoutGroup>();
            Logger.Assert(horizonlatGroup != null, "PanelLevelController::UpdateHorizontalPosition() - horizonlatGroup = null");
            if (horizonlatGroup != null)
            {
                // Only side-quest rows get this left padding; other rows keep the prefab's
                // padding.
                horizonlatGroup.padding.left = 131 ;
            }
        }
    }

    private void Refresh()
    {
        // Setting isOn below fires the toggles' change callbacks, and this flag makes
        // OnToggleClick ignore them.
        m_toogleClickEnabled = false;

        m_lblLevel.text = m_level;

        var levelsController = LevelsController.Instance;
        m_toggle1.isOn = levelsController.IsStageCompleted(m_level, 1);
        m_toggle2.isOn = levelsController.IsStageCompleted(m_level, 2);
        m_toggle3.isOn = levelsController.IsStageCompleted(m_level, 3);

        if (IsSideQuest)
        {
            m_toggle2.interactable = false;
            m_toggle3.interactable = false;
        }
        // Nor does a level offer a stage it doesn't have.
        int stagesCount = levelsController.GetLevelById(m_level).StagesCount;
        // The &= keeps any lock set above, so a side quest stays limited to stage 1 whatever its
        // stage count. Once a toggle is made non-interactable on a panel, it stays that way
        // through later refreshes.
        m_toggle2.interactable &= stagesCount >= 2;
        m_toggle3.interactable &= stagesCount >= 3;

        m_toogleClickEnabled = true;
    }

    public void OnToggleClick()
    {
        if (!m_toogleClickEnabled)
            return;

        // Listeners receive the states exactly as clicked, before the adjustments below.
        EventDispatcher.Instance.Raise(new CheatSheetLevelToggleClickEvent { T1 = m_toggle1.isOn, T2 = m_toggle2.isOn, T3 = m_toggle3.isOn, Level = m_level });


        m_toogleClickEnabled = false;

        // A stage stays checked only when every earlier stage is checked. For example, checking
        // stage 3 on a row with only stage 1 set leaves just stage 1 checked.
        if (!m_toggle1.isOn)
        {
            m_toggle2.isOn = false;
            m_toggle3.isOn = false;
        }
        if (!m_toggle2.isOn)
        {
            m_toggle3.isOn = false;
        }

        if (m_toggle3.isOn)
        {
            m_toggle1.isOn = true;
            m_toggle2.isOn = true;
        }

        if (m_toggle2.isOn)
        {
            m_toggle1.isOn = true;
        }

        LevelData level = LevelsController.Instance.GetLevelById(m_level);

        if (m_toggle1.isOn)
        {
            LevelsController.Instance.UnlockLevel(m_level);
            LevelsController.Instance.SetStageCompleted(m_level, 1, 0);
            // Completing any stage unlocks stage 1 of the next level, where there is one.
            if (level.Next != null)
                LevelsController.Instance.UnlockLevel(level.Next.Id, 1);
        }
        else
        {
            // An unchecked stage 1 relocks levels from this one, starting at stage 1.
            LevelsController.Instance.LockLevelsFrom(m_level, 1);
        }

        if (m_toggle2.isOn)
        {
            LevelsController.Instance.UnlockLevel(m_level, 2);
            LevelsController.Instance.SetStageCompleted(m_level, 2, 0);
            if (level.Next != null)
                LevelsController.Instance.UnlockLevel(level.Next.Id, 1);
        }
        else if (LevelsController.Instance.IsStageCompleted(m_level, 2))
        {
            LevelsController.Instance.DebugSetStageNotCompleted(m_level, 2);
        }

        if (m_toggle3.isOn)
        {
            LevelsController.Instance.UnlockLevel(m_level, 3);
            LevelsController.Instance.SetStageCompleted(m_level, 3, 0);
            if (level.Next != null)
                LevelsController.Instance.UnlockLevel(level.Next.Id, 1);
        }
        else if (LevelsController.Instance.IsStageCompleted(m_level, 3))
        {
            LevelsController.Instance.DebugSetStageNotCompleted(m_level, 3);
        }

        m_toogleClickEnabled = true;
    }
}
