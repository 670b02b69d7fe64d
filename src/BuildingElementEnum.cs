/*
 * Elements 0 to 7 with None at -1, so the default value is Element0.
 */
using UnityEngine;

public enum BuildingElementEnum
{
    None = -1,
    Element0 = 0,
    Element1 = 1,
    Element2 = 2,
    Element3 = 3,
    Element4 = 4,
    Element5 = 5,
    Element6 = 6,
    Element7 = 7
}
