/*
 * Plays one looping music track that survives scene loads. After each load it decides which of two
 * players keeps running, using whether each has already run Start, the clip each plays, and
 * restartOnSceneStart.
 */
using UnityEngine;

public class SimpleMusicPlayer : MonoBehaviour {

	public bool restartOnSceneStart;
	AudioClip originalSong;
	private bool nativeScene = true;
	AudioSource audioSource;

	void Awake () {
		// The object is detached first because DontDestroyOnLoad only applies to root objects.
		transform.parent = null;
		DontDestroyOnLoad(gameObject);	
	}
	
	void Start () {
		audioSource = audio;
			if(audioSource)
			{
				// Volume is 1 or 0 from the saved music setting and ignores the listener volume;
				// MusicOnOffUpdate reapplies it.
				audioSource.ignoreListenerVolume = true;
				audioSource.loop = true;
				audioSource.volume = PersistantInfo.SoundMusic ? 1f : 0f;
				audioSource.Play();
			}

			nativeScene = false;
	}
	
	void OnLevelWasLoaded()
	{
		SimpleMusicPlayer[] found = (SimpleMusicPlayer[]) FindObjectsOfType(typeof(SimpleMusicPlayer));
		SimpleMusicPlayer other = null;
		foreach(SimpleMusicPlayer player in found)
		{
			if(player != this)
			{
				other = player;
				break;
			}
		}
		
		if(other && !nativeScene && other.audio.clip == audio.clip && !other.restartOnSceneStart)
		{
			Destroy(other.gameObject);
			return;
		}
		
		if(!nativeScene)
			Destroy(gameObject);
		else if(restartOnSceneStart && other)
			Destroy(other.gameObject);
		
	}
	
	public void MusicOnOffUpdate()
	{
		if(audioSource)
		{
			audioSource.volume = PersistantInfo.SoundMusic ? 1f : 0f;
		}
	}
}
