/*
 * Lazily created singleton that switches player input on and off by activating or deactivating the
 * scene's EventSystem GameObject. It broadcasts each change as an InputToggledEvent and reapplies
 * the stored state after each SceneChangedEvent, so a freshly loaded scene matches the current
 * flag.
 */
using UnityEngine;
using Logger = Sellevo.Core.Logger;




public class InputToggledEvent : GameEvent{
    public  bool IsEnabled;
}
   
public class InputController {
    public static InputController Instance{
        get{
            return s_instance ?? (s_instance = new InputController());
        } 
    }   

    private static InputController s_instance;
    
    private GameObject m_currentEventSystem; //Possibly created every scene load
    
    private bool m_inputEnabled = true;
    
    private InputController(){
        LeakWatcher.Instance.Ctor(this);
        EventDispatcher.Instance.AddListener<SceneChangedEvent>(OnSceneChangedEvent);
    }
    
    public bool Levitation { get; set; }
    public bool InputEnabled{
        get{ 
            return m_inputEnabled; 
        } set{
            m_inputEnabled = value;
            
            // Unity's overloaded null check also treats a destroyed GameObject as null, so a
            // reference left over from an unloaded scene triggers a fresh search here.
            if (m_currentEventSystem == null) {
                var eventSystem = Object.FindObjectOfType<UnityEngine.EventSystems.EventSystem>();
                m_currentEventSystem = eventSystem != null ? eventSystem.gameObject : null;
            }
        
            if (m_currentEventSystem != null)
                m_currentEventSystem.SetActive(m_inputEnabled);
            // The event is raised on every assignment, even when the value did not change or no
            // EventSystem was found.
            EventDispatcher.Instance.Raise(new InputToggledEvent{ IsEnabled = m_inputEnabled });
        }
    } 
    
    void OnSceneChangedEvent (SceneChangedEvent e) {
        try{
            // If the new scene has no EventSystem, FindObjectOfType returns null and .gameObject
            // throws; the catch below logs it instead of letting the listener fail.
            m_currentEventSystem = Object.FindObjectOfType<UnityEngine.EventSystems.EventSystem>().gameObject;
            m_currentEventSystem.SetActive(m_inputEnabled);
        }catch{
            Logger.LogError("Can't find event system on scene change!");
        }
    }
    
    /// <summary>
    /// The finalizer unregisters the scene listener and reports to LeakWatcher, mirroring the
    /// registration done in the constructor.
    /// </summary>
    ~ InputController() {
        LeakWatcher.Instance.Dtor(this);
        EventDispatcher.Instance.RemoveListener<SceneChangedEvent>(OnSceneChangedEvent);
    }
}


public class InputControllerMonitor : MonoBehaviour{
}
