/*
 * Standart and Epic inventories with None as zero default.
 */
using UnityEngine;

public enum InventoryType
{
    None,
    Standart,
    Epic
}
