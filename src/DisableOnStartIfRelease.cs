using UnityEngine;

/// <summary>
/// Marks a debug object of the map: it is switched off at start in release builds, and
/// MapController's debug toggle shows and hides it unless IsIgnoreMapToogleDbg is set.
/// </summary>
public class DisableOnStartIfRelease : MonoBehaviour
{
    [SerializeField] private bool m_isIgnoreMapToogleDbg = false;

    public bool IsIgnoreMapToogleDbg
    {
        get { return m_isIgnoreMapToogleDbg; }
    }

    private void Start()
    {
        if (!Debug.isDebugBuild)
        {
            gameObject.SetActive(false);
        }
    }
}
