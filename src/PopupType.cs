/*
 * Text and Score popups with None as zero default.
 */
using UnityEngine;

public enum PopupType
{
    None,
    Text,
    Score
}
