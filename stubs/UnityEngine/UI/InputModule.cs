// Stand-in for the Unity engine: UnityEngine.EventSystems input modules. The stand-in does no
// raycasting, so the modules only keep one PointerEventData per pointer id for code that reads it
// (the game's UIInputModule derives from StandaloneInputModule); pointer events are sent with
// ExecuteEvents.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class BaseInputModule : UIBehaviour
    {
        protected EventSystem eventSystem
        {
            get { return GetComponent<EventSystem>(); }
        }
    }

    public abstract class PointerInputModule : BaseInputModule
    {
        public const int kMouseLeftId = -1;

        protected Dictionary<int, PointerEventData> m_PointerData = new Dictionary<int, PointerEventData>();

        /// <summary>
        /// Finds the data for a pointer id, making it when asked to; true if it was made now.
        /// </summary>
        protected bool GetPointerData(int id, out PointerEventData data, bool create)
        {
            if (!m_PointerData.TryGetValue(id, out data) && create)
            {
                data = new PointerEventData(eventSystem);
                data.pointerId = id;
                m_PointerData.Add(id, data);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The data of a pointer id. Unlike Unity, which only has data for pointers it has seen,
        /// this makes it on first request, since no input is processed here.
        /// </summary>
        protected PointerEventData GetLastPointerEventData(int id)
        {
            PointerEventData data;
            GetPointerData(id, out data, true);
            return data;
        }
    }

    public class StandaloneInputModule : PointerInputModule
    {
    }
}
