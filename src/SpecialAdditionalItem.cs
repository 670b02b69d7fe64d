/*
 * Holds the highlight animator, particle prefab, emitter and display image of an extra decoration;
 * the animator stays off until ShowHighlight, and StartParticle spawns the particle at the
 * emitter.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpecialAdditionalItem : MonoBehaviour {
    [SerializeField]
    private Animator m_animator;

    public GameObject Particle;

    public GameObject ParticleEmmiter;

    public Image NormalImage;

    private void Awake() {
        m_animator.enabled = false;
    }

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void ShowHighlight() {
        m_animator.enabled = true;
    }

    public void StartParticle() {
        if (Particle != null & ParticleEmmiter != null) {
            GameObject obj = ParticleEmmiter;
            // Each call adds a new instance under the emitter, placed at its local origin; nothing
            // happens unless both fields are set.
            GameObject instantiateObject = Instantiate(Particle) as GameObject;
            instantiateObject.transform.SetParent(obj.transform);
            instantiateObject.transform.localPosition = Vector3.zero;
        }
    }
}
