using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from an empty engine and the game's static state as at launch, with its saved data in a fresh folder.
public abstract class Scene : IDisposable
{
	/// <summary>
	/// A new folder for each test, so no saved data carries over. Tests share the game's statics,
	/// which is why they never run in parallel.
	/// </summary>
	readonly string data = Path.Combine(Path.GetTempPath(), "program-test-" + Guid.NewGuid().ToString("N"));

	protected Scene()
	{
		// Set first so every save the game makes from here on goes to this test's folder.
		Environment.SetEnvironmentVariable("PROGRAM_DATA", data);
		Host.echo = false;
		Host.Reset();
		Scenes.Missing = null;
		// These statics outlive a scene load, so each is put back to its value at launch.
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
		// Copied before Reset clears them. The assertion comes last so the folder is deleted even
		// when it fails.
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
		// The extra step runs only for the named scene, not for scenes it loads later.
		Host.SceneBuilder = n => { Scenes.Load(n); if (n == name) more(); };
		Host.LoadLevel(name);
	}

	/// Starts the game at a scene laid out by the test from the example's builders.
	protected static void Layout(string name, Action build)
	{
		// Only the named scene is the test's own. Any other scene it loads comes from Scenes.
		Host.SceneBuilder = n => { if (n == name) build(); else Scenes.Load(n); };
		Host.LoadLevel(name);
	}

	/// A practice room: Finn, the camera, the HUD and a floor (long unless the test says where), with whatever else the test puts in it.
	protected static void Room(Action more = null, float floorX = 0, float floorWidth = 3000)
	{
		Layout("Level_900", () =>
		{
			FinnMovement finn = Level.Finn(0, 20);
			Level.Common(finn, 0, 20, new Bounds(new Vector3(0, 150, 0), new Vector3(3000, 800, 1000)));
			Level.Block("Floor", floorX, -10, floorWidth, 20);
			if (more != null) more();
		});
		// Lets the room settle before the test acts.
		Run(0.5f);
	}

	/// A pit below the floor's edge: whatever falls into it is out of the level.
	protected static void Pit(float x)
	{
		Build.Box(Build.Obj("Outside", null, x, -150), 200, 100, true).gameObject.AddComponent<Outside>();
	}

	/// A patch on the floor that hurts Finn the way its Hurter says.
	protected static void Hazard<T>(float x) where T : Hurter
	{
		GameObject patch = Build.Obj(typeof(T).Name, null, x, 5);
		Build.Box(patch, 20, 10, true);
		patch.AddComponent<T>();
	}

	/// Finn made invulnerable by the game's debug key.
	protected static void Invulnerable()
	{
		Host.KeyDown(KeyCode.I);
		// Pressed and released, then a frame run so the toggle takes effect.
		Host.KeyUp(KeyCode.I);
		Run(0.1f);
	}

	protected static FinnMovement Finn { get { return FinnMovement.Instance; } }
	protected static Vector3 FinnPosition { get { return FinnMovement.Instance.charControllerRef.transform.position; } }

	/// Where a point shows on the screen, through the camera that sees it (the level's or the HUD's).
	protected static Vector3 Viewport(Vector3 world)
	{
		// The first camera whose view holds the point wins. If none holds it, the main camera's
		// point is used even though it lies off the screen.
		foreach (Camera cam in UnityEngine.Object.FindObjectsOfType(typeof(Camera)))
		{
			Vector3 v = cam.WorldToViewportPoint(world);
			if (v.x >= 0 && v.x <= 1 && v.y >= 0 && v.y <= 1)
				return v;
		}
		return Camera.main.WorldToViewportPoint(world);
	}

	/// A finger drawn on Finn's touch zone.
	protected static void OnFinn(float dx, float dy)
	{
		Vector3 at = Viewport(FinnMovement.Instance.transform.position);
		Swipe(at.x, at.y, at.x + dx, at.y + dy, 3);
	}

	/// A finger held still on Finn's touch zone for a moment.
	protected static void TapFinn()
	{
		Vector3 at = Viewport(FinnMovement.Instance.transform.position);
		Host.TouchBegin(0, Host.Screen(at.x, at.y));
		Run(0.1f);
		Host.TouchEnd(0, Host.Screen(at.x, at.y));
		Run(0.1f);
	}

	protected static void Run(float seconds) { Host.Run(seconds); }

	/// <summary>
	/// One step at 30 frames per second lets the press take effect before the test looks.
	/// </summary>
	protected static void Press(string name, string method) { Host.Press(GameObject.Find(name), method); Host.Step(1f / 30f); }

	protected static void Swipe(float x1, float y1, float x2, float y2, int steps = 6) { Program.Swipe(x1, y1, x2, y2, steps); }

	/// A short slice across a point of the level.
	protected static void SliceAt(Vector3 world, float reach = 0.06f)
	{
		Vector3 v = Camera.main.WorldToViewportPoint(world);
		// The slice runs from upper left to lower right, reach either side of the point and 0.02
		// above and below it.
		Swipe(v.x - reach, v.y + 0.02f, v.x + reach, v.y - 0.02f, 3);
		Run(0.1f);
	}

	protected static int Saved(PersistantData.Save key) { int v; PersistantData.Instance.GetData(key, out v); return v; }

	protected static T Find<T>() where T : UnityEngine.Object { return (T)UnityEngine.Object.FindObjectOfType(typeof(T)); }
}
