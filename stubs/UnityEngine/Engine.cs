// Stand-in for Unity's Time, Debug, Input, Screen, PlayerPrefs and Application.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static float timeScale = 1f;
	}

	public static class Debug
	{
		public static void Log(object message) { Host.Print(message == null ? "Null" : message.ToString()); }
		public static void LogWarning(object message) { Host.Print("Warning: " + message); }
		public static void LogError(object message) { Host.Print("Error: " + message); Host.errors.Add(message == null ? "Null" : message.ToString()); }
		/// <summary>
		/// Break does nothing here; Unity's pauses the editor.
		/// </summary>
		public static void Break() { }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position, deltaPosition;
		public TouchPhase phase;
	}

	public enum KeyCode { Escape, I, J, S, Z }

	public static class Input
	{
		internal static Touch[] current = new Touch[0];
		internal static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		public static Touch[] touches { get { return (Touch[])current.Clone(); } }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		// Touches are not also reported as mouse button 0 here: no release is ever seen.
		public static bool GetMouseButtonUp(int button) { return false; }
	}

	public static class Screen
	{
		public static int width = 1024;
		public static int height = 768;
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }
		static Dictionary<string, string> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, string>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						int tab = line.IndexOf('\t');
						if (tab > 0) values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
					}
				return values;
			}
		}
		internal static void Forget() { values = null; }
		/// <summary>
		/// Every set rewrites the whole file at once, while Unity writes PlayerPrefs to disk only
		/// on Save or when the application quits.
		/// </summary>
		static void Set(string key, string value) { Values[key] = value; Save(); }
		public static void SetInt(string key, int value) { Set(key, "i" + value); }
		public static void SetString(string key, string value) { Set(key, "s" + value); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { string v; return Values.TryGetValue(key, out v) && v[0] == 'i' ? int.Parse(v.Substring(1)) : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { string v; return Values.TryGetValue(key, out v) && v[0] == 's' ? v.Substring(1) : defaultValue; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); Save(); }
		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllLines(FilePath, Values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
		}
	}


	public static class Application
	{
		internal static List<string> levels = new List<string>();
		internal static string pendingLevel;
		public static string loadedLevelName { get; internal set; }
		public static int loadedLevel { get { return levels.IndexOf(loadedLevelName); } }
		/// <summary>
		/// Comes from the PROGRAM_DATA variable or from a .program-data folder in the home
		/// directory, not from Unity's per-application folder.
		/// </summary>
		public static string persistentDataPath
		{
			get
			{
				string set = Environment.GetEnvironmentVariable("PROGRAM_DATA");
				return string.IsNullOrEmpty(set) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".program-data") : set;
			}
		}
		public static string lastOpenedURL { get; internal set; }
		public static bool quitRequested { get; internal set; }
		public static void LoadLevel(string name) { pendingLevel = name; }
		public static void LoadLevel(int index) { pendingLevel = levels[index]; }
		/// <summary>
		/// Quit and OpenURL only record and print here; Unity's close the player and open the
		/// address in the system.
		/// </summary>
		public static void Quit() { quitRequested = true; Host.Print("Application.Quit"); }
		public static void OpenURL(string url) { lastOpenedURL = url; Host.Print("Application.OpenURL " + url); }
	}
}
