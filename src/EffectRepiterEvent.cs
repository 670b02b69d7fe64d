/*
 * Serializable parameterless UnityEvent subclass, so fields of this type can be edited in the
 * Inspector.
 */
using UnityEngine.Events;

[System.Serializable]
public class EffectRepiterEvent : UnityEvent
{
}
