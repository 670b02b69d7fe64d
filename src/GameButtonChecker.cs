/*
 * Shows or hides a serialized list of game objects in response to three events: levitation moves,
 * the level-completed dialog and the sheriff button lock. The listeners are added in Start and
 * removed in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameButtonChecker : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> m_hideGo;

    private void Start()
    {
        EventDispatcher.Instance.AddListener<MoveMadeEvent>(this.CheckLevitation);
        EventDispatcher.Instance.AddListener<LevelCompletedShowDialogEvent>(CheckLevelCompleted);
        EventDispatcher.Instance.AddListener<SheriffButtonLock>(CheckSheriff);
    }

    private void OnDestroy()
    {
        EventDispatcher.Instance.RemoveListener<MoveMadeEvent>(this.CheckLevitation);
        EventDispatcher.Instance.RemoveListener<LevelCompletedShowDialogEvent>(CheckLevelCompleted);
        EventDispatcher.Instance.RemoveListener<SheriffButtonLock>(CheckSheriff);
    }

    private void CheckLevitation(MoveMadeEvent ev)
    {
        // Starting levitation hides the objects. Only a piece placed from levitation shows them
        // again; other moves leave them as they are.
        if (ev.LevitationStarted)
        {
          m_hideGo.ForEach(go => go.SetActive(false));
          return;
        }

        if (!ev.PiecePlacedFromLevitation)
        {
          return;
        }

        m_hideGo.ForEach(go => go.SetActive(true));
    }

    private void CheckLevelCompleted(LevelCompletedShowDialogEvent ev)
    {
        m_hideGo.ForEach(go => go.SetActive(false));
    }

    private void CheckSheriff(SheriffButtonLock ev)
    {
        // A lock hides the objects and an unlock shows them.
        m_hideGo.ForEach(go => go.SetActive(!ev.IsLock));
    }
}
