/*
 * When re-enabled in a listed scene, the object deactivates itself recursively; the first enable
 * runs before Start, so it is skipped.
 */
using UnityEngine;

public class HideInScene : MonoBehaviour {
	public string[] scenes;	
	bool started = false;
	
	void Start()
	{
		started = true;
	}
	
	void OnEnable()
	{
		string loadedLevel = Application.loadedLevelName;
		if(started)
		if(scenes.Length > 0)
		{
			foreach(string scene in scenes)
			{
				if(scene == loadedLevel)
				{
					gameObject.SetActiveRecursively(false);
				}
			}
		}
	}
}
