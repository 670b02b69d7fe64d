/*
 * Raising this event is the whole message; it carries no data.
 */
using UnityEngine;

public class ForceCompleteAllMissionsEvent : GameEvent {}
