/*
 * Six dialog modes; Unknown is zero and the default.
 */
using UnityEngine;

public enum DialogRebuildMode
{
    Unknown,
    Rebuild,
    Shop,
    Create,
    Hello,
    Claim
}
