/*
 * Three shadow actions plus None as the zero default.
 */
using UnityEngine;

public enum DialogShadowState
{
    None,
    Create,
    Remove,
    ChangeParent
}
