using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using Sellevo.Core;

/// <summary>
/// Holds intersection callbacks and a moving flag; StartMovement only sets the flag.
/// </summary>
public class MovingObjectToDinamicTarget : MonoBehaviour {
    private bool m_isMoving;

    /// <summary>
    /// Callback на первое пересечение
    /// </summary>
    public UnityAction CallbackFirstIntersection;

    /// <summary>
    /// Callback на последние запоследнее пересечение
    /// </summary>
    public UnityAction CallbackLastIntersection;

    public UnityAction CallbackIntersection;

    /// <summary>
    /// Обновление объекктов
    /// </summary>
    public void Update() {
        if (m_isMoving) {
             
        }
    }

    public void StartMovement() {
        m_isMoving = true;
    }
}
