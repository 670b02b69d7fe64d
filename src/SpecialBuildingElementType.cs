/*
 * Holds serialized data for one GameObject: the built building elements at which it starts and
 * stops being shown, and an OnlyLevelUp flag. The properties expose both element values
 * read-write; nothing here acts on them.
 */
using UnityEngine;


public class SpecialBuildingElementType : MonoBehaviour
{
   [Tooltip("На каком элементе здания этот GameObject начнет отображаться(имеется в виду построенный элемент здания)")]
   [SerializeField] private BuildingElementEnum m_appliesToElement;
   
   [Tooltip("На каком элементе здания этот GameObject перестанет отображаться(имеется в виду построенный элемент здания)")]
   [SerializeField] private BuildingElementEnum m_disableToElement;

   public bool OnlyLevelUp;

   public BuildingElementEnum AppliesToElement { get { return m_appliesToElement; } set { m_appliesToElement = value; } }
   public BuildingElementEnum DisableToElement { get { return m_disableToElement; } set { m_disableToElement = value; } }
}
