using UnityEngine;

// Running time that goes on while Time.timeScale is 0.
public static class NewTime {

	static float start;

	public static void Init()
	{
		start = Time.realtimeSinceStartup;
	}

	public static void Reset()
	{
		Init();
	}

	public static float TotalTime
	{
		get { return Time.realtimeSinceStartup - start; }
	}
}
