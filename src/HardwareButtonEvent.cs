using UnityEngine;

/// <summary>
/// A hardware key (the Android back key is KeyCode.Escape) was pressed.
/// </summary>
public class HardwareButtonEvent : GameEvent
{
    public KeyCode KeyCode;
}
