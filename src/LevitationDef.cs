/*
 * Two positions, a cell point and an Enabled flag that defaults to false.
 */
using UnityEngine;

public struct LevitationDef
{
    public Vector3 StartPosition;
    public Vector3 NewPosition;
    public CellPoint Point;

    public bool Enabled;
}
