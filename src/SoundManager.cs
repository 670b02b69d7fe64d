/*
 * A camera-bound sound component whose working member, LoadAudioClip, loads audio clips by name
 * through ResourcesManager and caches them. RequireComponent makes Unity add a Camera to the
 * GameObject whenever this component is added.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class SoundManager : MonoBehaviour
{
    private const int AudioSourcesCount = 8;

    /// <summary>
    /// Keyed by resource name; entries are never removed.
    /// </summary>
    private readonly Dictionary<string, AudioClip> m_audioClipsCache = new Dictionary<string, AudioClip>();

    private void Awake()
    {

    }

    private void OnDestroy()
    {

    }

    // ------------------------------------------------------------------------

    #region Static API

    public static void EnableSound()
    {

    }

    public static void DisableSound()
    {

    }

    #endregion

    #region Private

    private AudioClip LoadAudioClip(string name)
    {
        AudioClip audioClip = null;
        if (!m_audioClipsCache.TryGetValue(name, out audioClip))
        {
            // The second argument passed to the loader is true.
            audioClip = ResourcesManager.Instance.Load<AudioClip>(name, true);
            // A null result is cached as well, so a failed load is not tried again for that name.
            m_audioClipsCache.Add(name, audioClip); // cache: load once
        }
        return audioClip;
    }

    public static void PreloadSound(string name)
    {

    }

    // ------------------------------------------------------------------------

    public static void PlaySound(string name)
    {

    }

    public static void PlaySound(SoundDef def)
    {

    }

    #endregion

    private void Update()
    {
    }
}
