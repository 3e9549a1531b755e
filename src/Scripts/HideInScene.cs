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
		string temp = Application.loadedLevelName;
		if(started)
		if(scenes.Length > 0)
		{
			foreach(string str in scenes)
			{
				if(str == temp)
				{
					gameObject.SetActiveRecursively(false);
				}
			}
		}
	}
}
