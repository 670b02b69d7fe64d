// Stands in for FX Maker's NcAutoDestruct: an effect component that destroys its GameObject m_fLifeTime
// seconds after it starts (a lifetime of 0 or less keeps the object).
using UnityEngine;

public class NcAutoDestruct : MonoBehaviour
{
    public float m_fLifeTime = 2f;

    private void Start()
    {
        if (m_fLifeTime > 0f)
        {
            Destroy(gameObject, m_fLifeTime);
        }
    }
}
