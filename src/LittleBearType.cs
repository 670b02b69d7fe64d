/*
 * Three bear types with None as the zero default.
 */
using UnityEngine;

public enum LittleBearType
{
    None,
    Type1,
    Type2,
    Type3
}
