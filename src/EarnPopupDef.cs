/*
 * Holds one score popup's data: score, steps, match flags, cell, position and side.
 */
using UnityEngine;

public class EarnPopupDef
{
    public int Score;
    public int Steps;
    public bool IsSuperMatch;
    public bool IsKomboMatch;
    public CellPoint MatchCell;
    public Vector3 MatchPosition;
    public bool Side;

    public EarnPopupDef()
    {
    }
}
