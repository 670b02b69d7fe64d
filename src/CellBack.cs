using UnityEngine;

/// <summary>
/// The back of one board cell ("Cells/Cell1_default", "Cells/Cell2_default"); returns itself to the
/// pool of the prefab it was made from.
/// </summary>
public class CellBack : MonoBehaviour
{
    private GameObject m_prefab;
    private CellPoint m_cellPoint;

    public GameObject Prefab
    {
        get { return m_prefab; }
        set { m_prefab = value; }
    }

    public CellPoint CellPoint
    {
        get { return m_cellPoint; }
        set { m_cellPoint = value; }
    }

    public void FastDestroy()
    {
        if (m_prefab != null)
        {
            FastPoolManager.GetPool(m_prefab, true).FastDestroy(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
