/*
 * A level score panel that shows one of four sub-panels according to a PanelState and sets up a
 * scroll of items. Init stores the level and stage and switches to the Logined sub-panel; with
 * force, every other sub-panel is hidden first. It then initializes each SelectedScrollItemView
 * under the scroll container, and any LevelSocialItem on it with its index, and snaps the scroll
 * to the first item. A RaveLogInEvent, handled from Awake until OnDestroy, reruns Init with the
 * saved level and stage without forcing.
 */
using System;
using System.Collections.Generic;
using Sellevo.Core;
using Sellevo.Utils;
using UnityEngine;
using UnityEngine.UI;
using static SimpleEventDispatcher;

public class SocialScoreLevelPanel : MonoBehaviour
{
    /// <summary>
    /// None has no sub-panel; GetTransformForState returns null for it.
    /// </summary>
    public enum PanelState
    {
        None,
        Logined,
        NotLogined,
        Connection,
        Error
    }

    [SerializeField]
    private LevelSocialItem m_socialItem;
    public Transform m_loginedTransform;
    public Transform m_notLoginedTransform;
    public Transform m_connectionTransform;
    public Transform m_errorTransform;

    public SelectedScrollView m_scroll;

    private string m_level;
    private int m_stage;

    /// <summary>
    /// Starts as None, the enum default, so the first ChangePanelState always treats the state as
    /// changed.
    /// </summary>
    private PanelState m_state;

    public string Level
    {
        get;
        private set;
    }

    public List<RaveScore> Leaderboard
    {
        get;
        private set;
    }

    private void Awake()
    {
        EventDispatcher.Instance.AddListener<RaveLogInEvent>(OnLogInEvent);
    }

    private void OnDestroy()
    {
        EventDispatcher.Instance.RemoveListener<RaveLogInEvent>(OnLogInEvent);
    }

    public void Init(string level, int stage, bool force = true)
    {
        m_level = level;
        m_stage = stage;

        ChangePanelState(PanelState.Logined, force);

        // Passing true includes inactive children.
        SelectedScrollItemView[] scrollItems = m_scroll.Container.GetComponentsInChildren<SelectedScrollItemView>(true);

        for (int i = 0; i < scrollItems.Length; i++)
        {
            var item = scrollItems[i];

            item.Init(m_scroll);

            LevelSocialItem socItem = item.GetComponent<LevelSocialItem>();
            if (socItem != null)
            {
                // The index is the item's position in the found array.
                socItem.Init(this, i);
            }
        }

        // At least one item must exist, because index 0 is read without a check.
        m_scroll.Init(scrollItems[0]);
    }

    private void OnLogInEvent(RaveLogInEvent e)
    {
        // Without force, only the old and new sub-panels are toggled.
        Init(m_level, m_stage, false);
    }

    private void ChangePanelState(PanelState state, bool force = false)
    {
        // hide all panels
        if (force)
        {
            // With force, every sub-panel other than the target and None is hidden, whatever
            // m_state is.
            var array = Enum.GetValues(typeof(PanelState));

            foreach (PanelState itemState in array)
            {
                if (state != itemState && itemState != PanelState.None)
                {
                    HideSubPanel(GetTransformForState(itemState));
                }
            }
        }

        // change and show/hide states
        if (state != m_state)
        {
            // oldPanel is null while m_state is None, which the null check below handles. newPanel
            // is used unchecked, so the target state must not be None here.
            Transform oldPanel = GetTransformForState(m_state);
            Transform newPanel = GetTransformForState(state);

            if (!newPanel.gameObject.activeSelf)
            {
                ShowSubPanel(newPanel);
            }

            if (oldPanel != null && oldPanel.gameObject.activeSelf)
            {
                HideSubPanel(oldPanel);
            }
        }

        // Stored even when unchanged, so later calls compare against it.
        m_state = state;
    }

    private void ShowSubPanel(Transform panel)
    {
       panel.gameObject.SetActive(true);
    }

    private void HideSubPanel(Transform panel)
    {
        panel.gameObject.SetActive(false);
    }


    private Transform GetTransformForState(PanelState state)
    {
        if (state == PanelState.Logined)
        {
            return m_loginedTransform;
        }
        else if (state == PanelState.NotLogined)
        {
            return m_notLoginedTransform;
        }
        else if (state == PanelState.Connection)
        {
            return m_connectionTransform;
        }
        else if (state == PanelState.Error)
        {
            return m_errorTransform;
        }
        else
        {
            return null;
        }
    }

    #region ui events

    public void OnClickMailSupport()
    {
        GameSoundManager.PlayButtonClickEffect();
        // Shows a message box with a fixed English title and text and a single localized OK
        // button.
        DialogMessageBox msgBox = DialogMessageBox.CreateAndShow().AddTitle("Warning!");
        msgBox.SetMessage("This feature is not implemented yet!");
        msgBox.AddButton(new DialogButtonDef() { Text = Localizator.Instance.Get("common.btn.ok"), ButtonType = DialogButtonType.Orange });
    }

    #endregion
}
