/*
 * Shows the forced update dialog when an update is pending, either after a scene transition
 * finishes hiding or once an update check reports a soft or forced action. Both listeners are
 * added in Start and removed in OnDestroy. After a soft or forced result, the scene transition
 * listener is dropped, so later transitions no longer open the dialog.
 */
using UnityEngine;

public class ForcedUpdatesWatcher : MonoBehaviour
{
    [SerializeField]
    private bool m_allowOnSceneStart;

    private void Start()
    {
        EventDispatcher.Instance.AddListener<SceneTransitionEndedEvent>(OnSceneTransitionEndedEvent, ListnerPriority.Normal);
        EventDispatcher.Instance.AddListener<ForcedUpdateCheckCompletedEvent>(OnForcedUpdateCheckCompletedEvent, ListnerPriority.Normal);
    }

    private void OnDestroy()
    {
        EventDispatcher.Instance.RemoveListener<SceneTransitionEndedEvent>(OnSceneTransitionEndedEvent, ListnerPriority.Normal);
        EventDispatcher.Instance.RemoveListener<ForcedUpdateCheckCompletedEvent>(OnForcedUpdateCheckCompletedEvent, ListnerPriority.Normal);
    }

    private void OnForcedUpdateCheckCompletedEvent(ForcedUpdateCheckCompletedEvent e)
    {
        if (e.Action == Backend.ForcedUpdateAction.Soft || e.Action == Backend.ForcedUpdateAction.Forced)
        {
            EventDispatcher.Instance.RemoveListener<SceneTransitionEndedEvent>(OnSceneTransitionEndedEvent, ListnerPriority.Normal);
            DialogForcedUpdate.ShowIfPendingUpdateExists();
        }
    }

    private void OnSceneTransitionEndedEvent(SceneTransitionEndedEvent e)
    {
        // Fires only when the transition reaches its hidden state and the inspector flag allows a
        // check on scene start.
        if (e.State == SceneTransitionState.Hided && m_allowOnSceneStart)
        {
            DialogForcedUpdate.ShowIfPendingUpdateExists();
        }
    }
}
