using System;
using System.Collections.Generic;

/// <summary>
/// GameData ResourceDrops entry: what a match making the Key piece may drop.
/// </summary>
[Serializable]
public class ResourceDropProbabilityDef
{
    public PieceType Key;
    public List<ResourceDropProbability> Variants = new List<ResourceDropProbability>();
}
