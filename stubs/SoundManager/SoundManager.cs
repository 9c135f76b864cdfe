// Stand-in for Sound Manager Pro's SoundManager: plays its stored sound effects by clip name, on
// one audio source per clip beside it, now or after a delay.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
	public List<AudioClip> storedSFXs = new List<AudioClip>();

	static SoundManager instance;
	readonly Dictionary<string, AudioSource> sources = new Dictionary<string, AudioSource>();

	public static SoundManager Instance
	{
		get
		{
			if (instance == null) instance = FindObjectOfType<SoundManager>();
			return instance;
		}
	}

	void Awake() { instance = this; }

	/// <summary>Plays the stored clip of that name; null when there is no manager or no such clip.</summary>
	public static AudioSource PlaySFX(string clipName, bool looping = false, float delay = 0f)
	{
		SoundManager sm = Instance;
		if (sm == null) { Debug.LogWarning("No SoundManager to play " + clipName); return null; }
		AudioClip clip = sm.storedSFXs.Find(c => c != null && c.name == clipName);
		if (clip == null) { Debug.LogWarning("No stored SFX named " + clipName); return null; }
		AudioSource source;
		if (!sm.sources.TryGetValue(clipName, out source) || source == null)
		{
			source = sm.gameObject.AddComponent<AudioSource>();
			source.playOnAwake = false;
			source.clip = clip;
			sm.sources[clipName] = source;
		}
		source.loop = looping;
		if (delay > 0f) sm.StartCoroutine(sm.PlayLater(source, delay));
		else source.Play();
		return source;
	}

	IEnumerator PlayLater(AudioSource source, float delay)
	{
		yield return new WaitForSeconds(delay);
		if (source != null) source.Play();
	}
}
