/// <summary>
/// Exposes the torch sound effect as a public method that scene objects can call.
/// </summary>
public class TorchesSoundPlaer : UnityEngine.MonoBehaviour
{
    public void PlaySound()
    {
        GameSoundManager.PlayTorchEffect();
    }
}
