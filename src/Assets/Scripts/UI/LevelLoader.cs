using UnityEngine;
using System.Collections;

// The script of the "LoadLevel" scene: shows the loading screen for a frame, then loads the level the menus asked for.
public class LevelLoader : MonoBehaviour {

	IEnumerator Start()
	{
		yield return null;
		Debug.Log("LevelLoader loads " + PersistantInfo.ToLevelString);
		Application.LoadLevel(PersistantInfo.ToLevelString);
	}
}
