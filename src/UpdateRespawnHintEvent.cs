/*
 * Declares a GameEvent subtype that carries no data of its own.
 */
using UnityEngine;

class UpdateRespawnHintEvent: GameEvent {}
