/*
 * Gapped explicit int codes; Unknown at zero is the default.
 */
using UnityEngine;

public enum BuildingType : int
{
    Unknown = 0,

    Bridge = 10,
    Windmill = 25,

    John = 10000
}
