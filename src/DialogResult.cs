/*
 * Ok and Cancel outcomes, None being the zero default.
 */
using UnityEngine;

public enum DialogResult
{
    None,
    Ok,
    Cancel,
}
