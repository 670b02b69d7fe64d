/*
 * Exposes one public method that plays the target-complete sound effect.
 */
using UnityEngine;

public class FlagSoundPlaer : MonoBehaviour
{
    public void PlaySound()
    {
        GameSoundManager.PlayTargetCompleteEffect();
    }
}
