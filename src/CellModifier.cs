using UnityEngine;

/// <summary>
/// A modifier drawn over a cell; the "Modifiers/Cloud" prefab is the fog.
/// </summary>
public class CellModifier : MonoBehaviour
{
    [SerializeField] private CellModifierType m_currentType = CellModifierType.FogOfWar;

    public CellModifierType CurrentType
    {
        get { return m_currentType; }
    }
}
