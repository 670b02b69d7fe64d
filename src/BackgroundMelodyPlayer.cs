using System;
using Config;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class BackgroundMelodyPlayer : MonoBehaviour
{
    [SerializeField] private AudioClip _clip;

    private AudioSource _audio;

    private void Awake()
    {
        // Any other instance is found, including one kept alive from a previous scene.
        var adjacent = Array.Find(FindObjectsOfType<BackgroundMelodyPlayer>(),
            player => player != this);
        _audio = GetComponent<AudioSource>();

        if (adjacent != null)
        {
            // Если на сцене уже есть другой BackgroundMelodyPlayer проигрывающий аналогичную музыку
            // то нам нужно оставить только его, дабы избежать прерывания мелодии
            if (adjacent._audio.clip.name == _clip.name)
            {
                Destroy(gameObject);
                return;
            }

            // Если же играет другая музыка, нам надо сломать того кто играет и оставить себя
            Destroy(adjacent.gameObject);
        }

        _audio.clip = _clip;
        // Applies the current music setting before playback starts.
        OnSettingChanged("Music");
        // Passes the component; Unity then keeps its whole root object across scene loads.
        DontDestroyOnLoad(this);
    }

    private void Start()
    {
        UserManager.Instance.OnContainerContentChanged += OnSettingChanged;
        _audio.Play();
    }

    private void OnDestroy()
    {
        UserManager.Instance.OnContainerContentChanged -= OnSettingChanged;
    }

    /// <summary>
    /// Called for every stored key change; only the "Music" key affects mute. Music defaults to on.
    /// </summary>
    private void OnSettingChanged(string key = "Music")
    {
        if (key != "Music")
        {
            return;
        }

        _audio.mute = !UserManager.Instance.GetValue("Music", true);
    }
}
