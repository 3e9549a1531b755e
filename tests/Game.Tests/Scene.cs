using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from an empty engine and the game's static state as at launch, with its saved data in a fresh folder.
public abstract class Scene : IDisposable
{
	readonly string data = Path.Combine(Path.GetTempPath(), "program-test-" + Guid.NewGuid().ToString("N"));

	protected Scene()
	{
		Environment.SetEnvironmentVariable("PROGRAM_DATA", data);
		Host.echo = false;
		Host.Reset();
		Scenes.Missing = null;
		PersistantInfo.SoundFX = PersistantInfo.SoundMusic = true;
		PersistantInfo.FromType = PersistantInfo.ToType = PersistantInfo.FromMenuType.Main;
		PersistantInfo.AnimateBlacksmithButton = PersistantInfo.NewGuest = false;
		PersistantInfo.ToLevelString = "";
		PauseContainer.IsPaused = false;
		DialogContainer.skipDialog = false;
		SettingsContainer.FlushGuestRescued();
		SettingsContainer.OptionsControl = 0;
	}

	// A script that threw fails the test, as it would show in Unity's console.
	public void Dispose()
	{
		string[] errors = Host.errors.ToArray();
		Host.Reset();
		if (Directory.Exists(data)) Directory.Delete(data, true);
		Assert.Empty(errors);
	}

	/// Starts the game at a scene, as the example does.
	protected static void Start(string name)
	{
		Host.SceneBuilder = Scenes.Load;
		Host.LoadLevel(name);
	}

	/// Starts the game at a scene with more objects laid out in it, as a scene file would hold them.
	protected static void Start(string name, Action more)
	{
		Host.SceneBuilder = n => { Scenes.Load(n); if (n == name) more(); };
		Host.LoadLevel(name);
	}

	protected static void Run(float seconds) { Host.Run(seconds); }

	protected static void Press(string name, string method) { Host.Press(GameObject.Find(name), method); Host.Step(1f / 30f); }

	protected static void Swipe(float x1, float y1, float x2, float y2, int steps = 6)
	{
		Host.TouchBegin(0, Host.Screen(x1, y1));
		for (int i = 1; i <= steps; i++)
			Host.TouchMove(0, Host.Screen(x1 + (x2 - x1) * i / steps, y1 + (y2 - y1) * i / steps));
		Host.TouchEnd(0, Host.Screen(x2, y2));
		Run((steps + 3) / 30f);
	}

	protected static void Tap(float x, float y)
	{
		Host.TouchBegin(0, Host.Screen(x, y));
		Host.TouchEnd(0, Host.Screen(x, y));
		Run(0.1f);
	}

	protected static int Saved(PersistantData.Save key) { int v; PersistantData.Instance.GetData(key, out v); return v; }

	protected static T Find<T>() where T : UnityEngine.Object { return (T)UnityEngine.Object.FindObjectOfType(typeof(T)); }
}
