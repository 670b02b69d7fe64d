/*
 * Component exposing Play, which plays the button-click effect through GameSoundManager.
 */
using UnityEngine;

public class PlaySoundOnBtnClick : MonoBehaviour
{
    public void Play()
    {
        GameSoundManager.PlayButtonClickEffect();
    }
}
