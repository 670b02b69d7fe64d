/*
 * Single-method interface receiving one BroadcastEvent per call.
 */
using UnityEngine;

public interface IBroadcastEventListner
{
    void OnBroadcastEvent(BroadcastEvent e);
}
