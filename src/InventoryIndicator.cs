using UnityEngine;

/// <summary>
/// The stock badge of an inventory slot (shown while the slot can be bought into).
/// </summary>
public class InventoryIndicator : MonoBehaviour
{
}
