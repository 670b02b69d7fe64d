/*
 * Three states with None as the zero default value.
 */
using UnityEngine;

public enum BuildingElementAnimationState
{
    None,
    Idle,
    During,
}
