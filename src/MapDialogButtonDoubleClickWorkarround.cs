/*
 * Makes a map button non-interactable while the dialog owned by m_dialogOwner is reported visible,
 * and interactable again when it is reported hidden, driven by ToggleMapDialogEvent.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapDialogButtonDoubleClickWorkarround : MonoBehaviour
{
    private Button m_button;

    [SerializeField]
    private GameObject m_dialogOwner;

    // Use this for initialization
    void Start()
    {
        EventDispatcher.Instance.AddListener<ToggleMapDialogEvent>(OnToggleMapDialogEvent);

        // Requires a Button on the same GameObject; without one, m_button stays null and the
        // handler below would throw.
        m_button = GetComponent<Button>();
    }

    void OnDestroy()
    {
        EventDispatcher.Instance.RemoveListener<ToggleMapDialogEvent>(OnToggleMapDialogEvent);
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnToggleMapDialogEvent(ToggleMapDialogEvent e)
    {
        // Events for other owners are ignored.
        if (e.Owner == m_dialogOwner)
        {
            m_button.interactable = !e.IsDialogVisible;
        }
    }
}
