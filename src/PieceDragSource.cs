/*
 * Enum of drag origins, and a struct pairing one with an integer Tag.
 */
using UnityEngine;

public enum PieceDragSource
{
    Unknown,
    Storage,
    Respawn,
    Shop,
    Helipad,
    RespawnLevitation,
    OpenChest,
    Inventory
}

public struct PieceDragSourceDef
{
    public PieceDragSource Id;
    public int Tag;
}
