/*
 * Plays named audio clips from a serialized list through a pool of AudioSource components on child
 * objects of one surviving instance. Every public play call ends in the private PlayClip, or in
 * PlayClipLimit, which checks that the clip name is known, applies a play rule against sources
 * already playing that clip, and then takes an idle pooled source or creates a new one. Stop and
 * query calls scan the same pool by clip name.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
	/// <summary>
	/// Set by the first instance to finish Awake and read through Instance; cleared again only by
	/// that same instance.
	/// </summary>
	private static AudioManager _instance;

	[SerializeField]
	private AudioClip[] _clips;

	private readonly Dictionary<string, AudioClip> _clipsByName = new Dictionary<string, AudioClip>();

	private readonly List<AudioSource> _audioSources = new List<AudioSource>();

	public static AudioManager Instance
	{
		get { return _instance; }
	}

	private void Awake()
	{
		if (_instance != null)
		{
			// A second instance destroys its whole GameObject, so the first one and its pool are
			// kept.
			Destroy(gameObject);
			return;
		}

		// Dictionary.Add throws on two clips with the same name, so the names in _clips must be
		// unique.
		InitClipsDictionary();

		// A listener is added only when the scene has none, so clips stay audible without creating
		// a second one.
		if (FindObjectOfType<AudioListener>() == null)
		{
			gameObject.AddComponent<AudioListener>();
		}

		_instance = this;
	}

	private void OnDestroy()
	{
		// Only the registered instance clears the reference, so a destroyed duplicate leaves the
		// live one reachable.
		if (_instance == this)
		{
			_instance = null;
		}
	}

	/// <summary>
	/// Plays once, with no delay and in ForcePlay mode, at the given volume.
	/// </summary>
	public void PlayClip(string clipName, float volume)
	{
		PlayClip(clipName, false, AudioPlayMode.ForcePlay, 0f, volume);
	}

	public void PlayClip(string clipName, AudioPlayMode playMode = AudioPlayMode.ForcePlay, float delay = 0)
	{
		PlayClip(clipName, false, playMode, delay);
	}

    public void PlayClipLooped(string clipName, AudioPlayMode playMode = AudioPlayMode.ForcePlay, float delay = 0) {
        PlayClip(clipName, true, playMode, delay);
    }

	public void PlayAfterClip(string clipName, string afterClipName, AudioPlayMode playMode = AudioPlayMode.ForcePlay)
	{
		// The delay is the time left on the first source playing clipName. For example, a 3 s clip
		// at 1.2 s gives 1.8 s; if nothing plays it, the next clip starts at once.
		var audioSource = GetAudioSource(clipName);
		float delay = 0f;
		if (audioSource != null && audioSource.isPlaying)
		{
			delay = audioSource.clip.length - audioSource.time;
		}
		PlayClip(afterClipName, playMode, delay);
	}

	public void StopClip(string clipName)
	{
		_audioSources.ForEach(source =>
		{
			// Stops every playing source with this clip, not only the first.
			if (source.isPlaying && source.clip.name == clipName)
			{
				source.Stop();
			}
		});
	}

	private void PlayClip(string clipName, bool loop, AudioPlayMode playMode, float delay, float volume = 1)
	{
		// An unknown name is only logged, so a typo in a clip name plays nothing and does not
		// throw.
		if (!_clipsByName.ContainsKey(clipName))
		{
			Debug.LogError("Can't play not inited clip: " + clipName);
			return;
		}

		// SingleClip skips the request while any source is playing this clip.
		if (playMode == AudioPlayMode.SingleClip && ClipIsPaying(clipName)) return;

		// HalfLapping skips the request while any playing copy is still in its first half. A 2 s
		// clip at 0.8 s gives 0.4, which blocks; at 1.2 s it gives 0.6, which allows a new copy.
		if (playMode == AudioPlayMode.HalfLapping && _audioSources.Find(source => source.isPlaying && source.clip.name == clipName && source.time / source.clip.length < 0.5f) != null)
			return;

		AudioSource audioSource = GetAudioSource();
		// Pooled sources keep their previous clip, loop and volume, so all three are set on every
		// play.
		audioSource.clip = _clipsByName[clipName];
		audioSource.loop = loop;
		audioSource.volume = volume;

		if (delay <= 0)
		{
			audioSource.Play();
		}
		else
		{
			audioSource.PlayDelayed(delay);
		}
	}

    public void PlayClipLimit(string clipName, float volume) {
        if (!_clipsByName.ContainsKey(clipName))
        {
            Debug.LogError("Can't play not inited clip: " + clipName);
            return;
        }

        // Returns null once 10 sources already play this clip, and the request is then dropped
        // without a log.
        AudioSource audioSource = FindFreeOrLimitAudioSource(clipName);
        if (audioSource == null) {
            return;
        }

        audioSource.clip = _clipsByName[clipName];
        audioSource.volume = volume;
        audioSource.loop = false;

        audioSource.Play();
    }

    public AudioSource GetAudioSource(string clipName)
	{
		// Returns the first playing source with this clip, or null.
		return _audioSources.Find(source => source.isPlaying && source.clip.name == clipName);
	}

	private AudioSource GetAudioSource()
	{
		// Reuses any source that is not playing, and only grows the pool when none is free.
		return FindFreeAudioSource() ?? CreateNewAudioSource();
	}

	public bool ClipIsPaying(string clipName)
	{
		return GetAudioSource(clipName) != null;
	}

	private AudioSource FindFreeAudioSource()
	{
		return _audioSources.Find(source => !source.isPlaying);
	}

    private AudioSource FindFreeOrLimitAudioSource(string clipName) {

        var softLimit = _audioSources.FindAll(source => source.isPlaying && source.clip.name == clipName);
        if (softLimit.Count >= 10) {
            return null;
        }

        return GetAudioSource();
    }

    private AudioSource CreateNewAudioSource()
	{
		var audioObject = new GameObject("AudioSource");
		audioObject.transform.parent = transform;
		var audioSource = audioObject.AddComponent<AudioSource>();
		// Sources are only ever added to the pool, so its size is the largest number that played
		// at the same time.
		_audioSources.Add(audioSource);
		return audioSource;
	}

	private void InitClipsDictionary()
	{
		foreach (var audioClip in _clips)
		{
			_clipsByName.Add(audioClip.name, audioClip);
		}
	}

}
