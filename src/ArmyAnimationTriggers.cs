/*
 * Forwards a parameterless public call to the serialized ArmyLogic's ShowCannonerBubble.
 */
using UnityEngine;

public class ArmyAnimationTriggers : MonoBehaviour
{
    [SerializeField]
    private ArmyLogic m_logic;

    public void ShowCannonerBubble()
    {
        m_logic.ShowCannonerBubble();
    }
}
