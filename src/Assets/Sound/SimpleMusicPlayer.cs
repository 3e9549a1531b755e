using UnityEngine;

public class SimpleMusicPlayer : MonoBehaviour {

	public bool restartOnSceneStart;
	AudioClip originalSong;
	private bool nativeScene = true;
	AudioSource audioSource;

	void Awake () {
#pragma warning disable 618
		transform.parent = null;
#pragma warning restore 618
		DontDestroyOnLoad(gameObject);	
	}
	
	void Start () {
		audioSource = audio;
#pragma warning disable 618
			if(audioSource)
			{
				audioSource.ignoreListenerVolume = true;
				audioSource.loop = true;
#pragma warning disable 0618
				audioSource.volume = PersistantInfo.SoundMusic ? 1f : 0f;
				audioSource.Play();
			}
#pragma warning restore 618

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
#pragma warning disable 618
		if(audioSource)
		{
#pragma warning disable 0618
			audioSource.volume = PersistantInfo.SoundMusic ? 1f : 0f;
#pragma warning restore 618
		}
	}
}
