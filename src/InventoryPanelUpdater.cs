using UnityEngine;

/// <summary>
/// Switches an inventory slot between its "free" panel (a free booster) and its stock indicator.
/// </summary>
public class InventoryPanelUpdater : MonoBehaviour
{
    [SerializeField] private GameObject m_freePanel;
    [SerializeField] private GameObject m_indicator;

    public bool IsFreePanelShown
    {
        get { return m_freePanel != null && m_freePanel.activeSelf; }
    }

    public void ShowFreePanelAndHideIndicator()
    {
        Toggle(true);
    }

    public void HideFreePanelAndShowIndicator()
    {
        Toggle(false);
    }

    private void Toggle(bool isFree)
    {
        if (m_freePanel != null)
        {
            m_freePanel.SetActive(isFree);
        }

        if (m_indicator != null)
        {
            m_indicator.SetActive(!isFree);
        }
    }
}
