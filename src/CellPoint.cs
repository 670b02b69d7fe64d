/*
 * Integer grid coordinate value type with componentwise equality, a bracketed text form and a
 * boxed clone.
 */
using UnityEngine;
using System;

public struct CellPoint : ICloneable, IEquatable<CellPoint>
{
    public int x, y;
    public CellPoint (int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    /// <summary>
    /// Same as the default struct, so x and y are both 0.
    /// </summary>
    public static CellPoint Zero
    {
        get { return new CellPoint(); }
    }

    public bool Equals(CellPoint other) 
    {
        return x == other.x && y == other.y;
    }

    public override string ToString() {
        // Example: x 3, y 5 prints as [3,5].
        return string.Format("[{0},{1}]", x, y);
    }

    public object Clone() {
        return new CellPoint(x, y);
    }
}
