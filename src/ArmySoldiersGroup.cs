/*
 * Serializable struct wrapping one list of soldier GameObjects.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public struct ArmySoldiersGroup
{
  [SerializeField]
  public List<GameObject> Soldiers;
}
