// Stand-in for the Unity engine: UnityEngine.EventSystems.UIBehaviour, the base of the UI components.
// Its lifecycle methods are protected virtuals, found by the player loop like any MonoBehaviour message.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected UIBehaviour()
        {
        }

        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        /// <summary>
        /// True while the component is enabled and its object is active in the hierarchy.
        /// </summary>
        public virtual bool IsActive()
        {
            return enabled && gameObject.activeInHierarchy;
        }
    }
}
