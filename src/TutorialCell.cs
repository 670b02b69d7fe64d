/*
 * Switches a highlight cell's animator to the ToSoft trigger whenever any piece starts being
 * dragged, and back to ToNormal when it is dropped.
 */
using UnityEngine;

public class TutorialCell:MonoBehaviour {
	Animator m_animator;

	/// <summary>
	/// Each instance listens from Start to OnDestroy and reacts to every drag, not only drags over
	/// its own cell.
	/// </summary>
	void Start() {
		m_animator = GetComponent<Animator>();
		EventDispatcher.Instance.AddListener<PieceDragStartEvent>(OnPieceDragStartEvent);
		EventDispatcher.Instance.AddListener<PieceDragDropEvent>(OnPieceDragDropEvent);
	}

	void OnDestroy() {
		EventDispatcher.Instance.RemoveListener<PieceDragStartEvent>(OnPieceDragStartEvent);
		EventDispatcher.Instance.RemoveListener<PieceDragDropEvent>(OnPieceDragDropEvent);
	}

	void OnPieceDragStartEvent(PieceDragStartEvent e) {
		m_animator.SetTrigger(TutorialCellAnimationTrigger.ToSoft.ToString());
	}

	void OnPieceDragDropEvent(PieceDragDropEvent e) {
		m_animator.SetTrigger(TutorialCellAnimationTrigger.ToNormal.ToString());
	}

}
