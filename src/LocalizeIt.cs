/*
 * Localizes its GameObject's Text once on Start, and the children's Text as well when recursive is
 * set.
 */
using UnityEngine;

public class LocalizeIt : MonoBehaviour
{
    [SerializeField]
    private bool m_recursive=true;
    void Start()
    {
        gameObject.Localize(m_recursive);
    }
}
