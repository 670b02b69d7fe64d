using UnityEngine;

public enum PieceType : int
{
    None        = 0,
    Free        = 1,

    /// <summary>
    /// Only None and Free are fixed. A1 is 2, Marker 7, Crystal 9 and A6 12, so inserting a member
    /// renumbers all after it.
    /// </summary>
    A1,
    A2,
    A3,
    A4,
    A5,
    Marker,     // маркер 
    Wall,       // стена

    Crystal,
    Saw,
    Helicopter,
    A6,
    Obstacle,
    B1,         // В 1
    B2,         // В 2
    B3,         // В 3
    B4,         // В 4
    B5,         // В 5
    C1,
    B9,
    E1,
    Well,       // колодец
    Windmill,   // ветряк
    ShipPart1,  // кораблик chip 1
    ShipPart2,
    Arty,
    Crest,
    Bakery,
    Apiary,     // пасека
    PlagueBoiler,
    Coin,
    Life
}
