/*
 * Scales a particle system's start size, gravity modifier and start speed by a factor. This runs
 * when the factor is set in code or from the Bake Scale context menu, and the factor then resets
 * to 1 so it is not applied twice.
 */
using UnityEngine;

public class FXParticleScaler : MonoBehaviour
{
    [SerializeField]
    private float currentScale;

    private ParticleSystem currentParticleSystem;

    public ParticleSystem CurrentParticleSystem
    {
        get
        {
            // The sibling ParticleSystem is fetched on first use and cached.
            if (this.currentParticleSystem == null)
            {
                this.currentParticleSystem = GetComponent<ParticleSystem>();
            }

            return this.currentParticleSystem;
        }
        set
        {
            this.currentParticleSystem = value;
        }
    }

    public float CurrentScale
    {
        get
        {
            return this.currentScale;
        }
        set
        {
            this.currentScale = value;
            this.UpdateView();
        }
    }

    [ContextMenu("Bake Scale")]
    private void UpdateView()
    {
        // Example: a start size of 2 baked with a factor of 0.5 becomes 1.
        this.CurrentParticleSystem.startSize *= this.CurrentScale;
        this.CurrentParticleSystem.gravityModifier *= this.CurrentScale;
        this.CurrentParticleSystem.startSpeed *= this.CurrentScale;

        this.currentScale = 1;
    }
}
