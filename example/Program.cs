using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

// The start: loads a scene of the game, then runs frames as the commands on standard input ask.
public static class Program
{
	public static int Main(string[] args)
	{
		// The builder is set before the first load so that the first scene is built too.
		Host.SceneBuilder = Scenes.Load;
		Host.LoadLevel(args.Length > 0 ? args[0] : "Splash");
		string line;
		// The loop stops when a scene is missing, when a quit is requested, or when input ends.
		while (Scenes.Missing == null && !Application.quitRequested && (line = Console.ReadLine()) != null)
		{
			string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				continue;
			if (words[0] == "quit")
				break;
			try
			{
				Run(words);
			}
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
			{
				Console.WriteLine("Commands: wait <seconds> | tap <x> <y> | swipe <x1> <y1> <x2> <y2> | press <object> <method> | key <KeyCode> | show | quit");
			}
		}
		return Scenes.Missing == null ? 0 : 1;
	}

	/// <summary>
	/// The invariant culture makes "0.5" parse the same under any locale.
	/// </summary>
	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	// Runs frames until the time passes or the game asks for a scene the example doesn't have.
	static void Wait(float seconds)
	{
		// Frames are fixed at 1/30 s. The small tolerance keeps float error from adding a frame,
		// so "wait 1" runs 30 frames and "wait 0.1" runs 3.
		for (float t = 0; t < seconds - 1e-4f && Scenes.Missing == null && !Application.quitRequested; t += 1f / 30f)
			Host.Step(1f / 30f);
	}

	static void Run(string[] w)
	{
		switch (w[0])
		{
			case "wait":
				Wait(F(w[1]));
				break;
			case "tap":
				// A finger rests a moment before it lifts.
				Host.TouchBegin(0, Host.Screen(F(w[1]), F(w[2])));
				Wait(0.1f);
				Host.TouchEnd(0, Host.Screen(F(w[1]), F(w[2])));
				Wait(0.1f);
				break;
			case "swipe":
				Swipe(F(w[1]), F(w[2]), F(w[3]), F(w[4]));
				break;
			case "press":
				GameObject target = GameObject.Find(w[1]);
				if (target == null)
					Console.WriteLine("No object named " + w[1]);
				else
					Host.Press(target, w[2]);
				Wait(1f / 30f);
				break;
			case "key":
				KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), w[1]);
				Host.KeyDown(key);
				Host.KeyUp(key);
				Wait(0.1f);
				break;
			case "show":
				Show();
				break;
			default:
				throw new FormatException();
		}
	}

	/// A finger drawn from one viewport point to another over a few frames.
	public static void Swipe(float x1, float y1, float x2, float y2, int steps = 6)
	{
		Host.TouchBegin(0, Host.Screen(x1, y1));
		for (int i = 1; i <= steps; i++)
			Host.TouchMove(0, Host.Screen(x1 + (x2 - x1) * i / steps, y1 + (y2 - y1) * i / steps));
		Host.TouchEnd(0, Host.Screen(x2, y2));
		// With 6 steps this waits 9 frames, 0.3 s.
		Wait((steps + 3) / 30f);
	}

	// Where a point of the level shows, in the viewport coordinates that tap and swipe take.
	static string OnScreen(Vector3 world)
	{
		Vector3 v = Camera.main.WorldToViewportPoint(world);
		return ", on screen at " + v.x.ToString("F2", CultureInfo.InvariantCulture) + " " + v.y.ToString("F2", CultureInfo.InvariantCulture);
	}

	static void Show()
	{
		Console.WriteLine("Scene: " + Application.loadedLevelName);
		FinnMovement finn = FinnMovement.Instance;
		if (finn)
			Console.WriteLine("Finn: at " + finn.charControllerRef.transform.position + OnScreen(finn.transform.position) + ", health " + finn.Health
				+ ", junk d" + finn.CollectedDiamond + " f" + finn.CollectedFruit + " m" + finn.CollectedMetal + " c" + finn.CollectedCandy + " s" + finn.CollectedSoulless);
		foreach (EnemyScript e in UnityEngine.Object.FindObjectsOfType(typeof(EnemyScript)))
			Console.WriteLine("Enemy " + e.name + ": " + e.State + OnScreen(e.transform.position));
		// The first value of Save is skipped.
		foreach (PersistantData.Save s in Enum.GetValues(typeof(PersistantData.Save)).Cast<PersistantData.Save>().Skip(1))
		{
			string text;
			int number;
			PersistantData.Instance.GetData(s, out text);
			PersistantData.Instance.GetData(s, out number);
			// A key with no text is shown by its number.
			Console.WriteLine("Saved " + s + ": " + (text != "" ? text : number.ToString()));
		}
	}
}
