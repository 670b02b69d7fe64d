/*
 * Two button styles with None as the zero default.
 */
using UnityEngine;

public enum DialogButtonType
{
    None,
    Orange,
    Blue,
}
