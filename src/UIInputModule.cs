using UnityEngine.EventSystems;

/// <summary>
/// The map's input module: the standard one, with the last pointer data of a touch made public so
/// that TouchCameraControl can cancel a button press when the touch turns into a drag.
/// </summary>
public class UIInputModule : StandaloneInputModule
{
    public PointerEventData GetLastPointerEventDataPublic(int id)
    {
        return GetLastPointerEventData(id);
    }
}
