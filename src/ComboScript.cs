/*
 * Shows a cheer word for a combo. ShowComboObject sets the text to a CheerType drawn by
 * RandomUtils.IntRangeInclusive(1, 3), upper-cased with "!", then sets the Show trigger, starts
 * the particles and sets the Hide trigger from a DOTween callback. Init places the panel at the
 * shared static RespawnYPosition.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ComboScript : MonoBehaviour {
	[SerializeField]
	private Text m_text;
	[SerializeField]
	private Animator m_animator;
	
	[SerializeField]
	private ParticleStarter m_particleStarter;
	
	public static float RespawnYPosition;
	
	
	void Start () {
		// Replaces any serialized particle starter with the one found on this object or its
		// parents.
		m_particleStarter = GetComponentInParent<ParticleStarter>();
	}

	public void ShowComboObject() {
		UpdateText();
		StartAnimation();
	}
	
	private void UpdateText(){
		var index = (CheerType)RandomUtils.IntRangeInclusive(1,3);
		m_text.text = index.ToString().ToUpper() + "!";
	}

	public void Init(){
		gameObject.name = "ComboPanel";
		var tempPos = new Vector3(transform.position.x, RespawnYPosition, transform.position.z);
		transform.position = tempPos;
	}

	private void StartAnimation(){
		m_animator.SetTrigger("Show");
		m_particleStarter.Show();

		DOTween.Sequence().AppendInterval(0f).AppendCallback(() => {
			m_animator.SetTrigger("Hide");
		});
	}
}
