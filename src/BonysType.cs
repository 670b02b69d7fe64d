/*
 * Three-value enum with None as the zero default.
 */
using UnityEngine;

public enum BonysType
{
    None,
    Usual,
    Special,
}
