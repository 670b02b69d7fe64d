/*
 * Cancel, Cloud and Local results with None as default.
 */
using UnityEngine;

public enum DialogSyncResult
{
    None,
    Cancel,
    Cloud,
    Local
}
