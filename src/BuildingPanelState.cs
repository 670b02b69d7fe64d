/*
 * Three panel states; None is zero and the default.
 */
using UnityEngine;

public enum BuildingPanelState
{
    None,
    LacksResource,
    EnoughResource
}
