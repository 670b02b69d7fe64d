using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Logger = Sellevo.Core.Logger;

namespace Automator
{
    /// <summary>
    /// Taps a scene object found by name or hierarchy path (GameObject.Find, e.g. "Level (3)/LevelButton"
    /// or "ButtonPLay"): pointer down, up and click go to the first click handler on it or under it
    /// (usually its Button), as the event system sends them for a finger. It waits for the object to
    /// appear and its button to become interactable; it completes after the tap.
    /// </summary>
    public class BotActionTapButton : BotActionBase
    {
        private readonly string m_nameOrPath;

        public BotActionTapButton(string nameOrPath)
        {
            m_nameOrPath = nameOrPath;
        }

        protected override IEnumerator Run()
        {
            GameObject target = null;
            yield return WaitFor(() => (target = FindClickTarget()) != null, "button " + m_nameOrPath);
            if (IsTimedOut)
            {
                yield break;
            }

            BotInput.Instance.MousePosition = target.transform.position;
            var data = new PointerEventData(EventSystem.current)
            {
                button = PointerEventData.InputButton.Left,
                position = Camera.main != null ? (Vector2)Camera.main.WorldToScreenPoint(target.transform.position) : Vector2.zero
            };
            ExecuteEvents.Execute(target, data, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.Execute(target, data, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.Execute(target, data, ExecuteEvents.pointerClickHandler);

            Complete("Tap " + m_nameOrPath);
        }

        /// <summary>
        /// The object (or its first child) that takes clicks, once it can: null while the object is
        /// missing or its button is not interactable, or while input is off (InputController turns
        /// the event system off, so no finger reaches the UI).
        /// </summary>
        private GameObject FindClickTarget()
        {
            GameObject go = GameObject.Find(m_nameOrPath);
            if (go == null || EventSystem.current == null)
            {
                return null;
            }

            foreach (MonoBehaviour behaviour in go.GetComponentsInChildren<MonoBehaviour>())
            {
                if (!(behaviour is IPointerClickHandler) || !behaviour.isActiveAndEnabled)
                {
                    continue;
                }
                var selectable = behaviour as Selectable;
                if (selectable != null && !selectable.IsInteractable())
                {
                    return null;
                }
                return behaviour.gameObject;
            }

            Logger.LogWarningFormat("Bot: {0} takes no clicks", m_nameOrPath);
            return null;
        }
    }
}
