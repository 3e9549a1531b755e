// Stand-in for Unity's audio: clips with lengths, sources that play for that long unless looping; nothing is heard.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length = 1f;
		/// <summary>
		/// A clip made with no arguments lasts a fixed second in this stub, while Unity's clips
		/// take their length from their audio data.
		/// </summary>
		public AudioClip() { name = "clip"; }
		public AudioClip(string name, float length) { this.name = name; this.length = length; }
	}

	public static class AudioListener
	{
		public static float volume = 1f;
	}

	public class AudioSource : Behaviour
	{
		float playedFor;
		bool playing;
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		public float pitch = 1f;
		public bool playOnAwake = true;
		public bool ignoreListenerVolume;
		public bool isPlaying { get { return playing; } }
		public void Play() { if (clip == null) return; playing = true; playedFor = 0; }
		public void Stop() { playing = false; playedFor = 0; }
		void Awake() { if (playOnAwake && enabled) Play(); }
		internal override void Wake() { base.Wake(); Awake(); }

		internal override void Tick()
		{
			if (!playing || clip == null) return;
			playedFor += Time.deltaTime * pitch;
			if (playedFor < clip.length) return;
			if (loop) playedFor %= clip.length > 0 ? clip.length : 1f;
			else { playing = false; playedFor = 0; }
		}

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { PlayClipAtPoint(clip, position, 1f); }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
		{
			if (clip == null) return;
			GameObject go = new GameObject("One shot audio");
			go.transform.position = position;
			AudioSource s = go.AddComponent<AudioSource>();
			s.clip = clip;
			s.volume = volume;
			s.Play();
			Object.Destroy(go, clip.length);
		}
	}
}
