using UnityEngine;

// Plays sounds from sources made as children of a transform, so that they move with it.
public static class SoundPlayer {

	// One of the clips, at random.
	public static AudioSource CreateSourceAtPoint(AudioClip[] clips, Transform at, bool loop = false, float volume = 1f, float pitch = 1f)
	{
		if (clips == null || clips.Length == 0)
			return null;
		return CreateSourceAtPoint(clips[Random.Range(0, clips.Length)], at, loop, volume, pitch);
	}

	public static AudioSource CreateSourceAtPoint(AudioClip clip, Transform at, bool loop = false, float volume = 1f, float pitch = 1f)
	{
		if (clip == null || at == null)
			return null;
		GameObject go = new GameObject("Sound " + clip.name);
		go.transform.parent = at;
		go.transform.localPosition = Vector3.zero;
		AudioSource source = go.AddComponent<AudioSource>();
		source.clip = clip;
		source.loop = loop;
		source.volume = volume;
		source.pitch = pitch;
		source.Play();
		if (!loop)
			Object.Destroy(go, clip.length / Mathf.Max(pitch, 0.01f));
		return source;
	}

	// Stops the loops of that clip playing at the transform.
	public static void StopLoop(Transform at, AudioClip clip)
	{
		if (at == null || clip == null)
			return;
		foreach (Transform child in at)
		{
			AudioSource source = child.GetComponent<AudioSource>();
			if (source != null && source.loop && source.clip == clip)
			{
				source.Stop();
				Object.Destroy(child.gameObject);
			}
		}
	}

	public static void PlayAtPoint(AudioClip clip, Vector3 position)
	{
		if (clip != null)
			AudioSource.PlayClipAtPoint(clip, position);
	}
}
