// The stand-in engine's own controls, which Unity doesn't have: the frame loop, scene loading, input and buttons.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Host
	{
		internal class Invocation { public MonoBehaviour owner; public string method; public float due; }
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Invocation> invokes = new List<Invocation>();
		internal static List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static Dictionary<int, Queue<Touch>> fingerEvents = new Dictionary<int, Queue<Touch>>();
		static Dictionary<int, Touch> fingers = new Dictionary<int, Touch>();
		static List<KeyValuePair<KeyCode, bool>> keyEvents = new List<KeyValuePair<KeyCode, bool>>();

		/// Builds the named scene's objects; set by the program that loads the game.
		public static Action<string> SceneBuilder;
		/// The errors and exceptions the game printed.
		public static List<string> errors = new List<string>();
		public static bool echo = true;
		/// Whether Game Center sign-in succeeds.
		public static bool signInSucceeds = true;

		internal static void Print(string line)
		{
			if (echo) Console.WriteLine(line);
		}
		internal static void Report(Exception e)
		{
			string where = (e.StackTrace ?? "").Split('\n')[0].Trim();
			Print("Exception: " + e.GetType().Name + ": " + e.Message + " " + where);
			errors.Add(e.ToString());
		}

		public static void Run(float seconds)
		{
			// Frames here are a fixed 1/30 s, where Unity's frame time varies; Run(1) gives 30
			// frames, and the 1e-4 keeps float drift from adding a 31st.
			for (float t = 0; t < seconds - 1e-4f; t += 1f / 30f) Step(1f / 30f);
		}

		public static void Step(float dt)
		{
			Time.frameCount++;
			Time.realtimeSinceStartup += dt;
			Time.deltaTime = dt * Time.timeScale;
			Time.time += Time.deltaTime;
			ApplyInput();
			foreach (MonoBehaviour m in Behaviours())
				if (!m.started && m.enabled) { m.started = true; m.Send("Start"); }
			// Physics is simulated once each frame here, while Unity runs its fixed physics steps
			// zero or more times a frame.
			Physics.Simulate();
			foreach (MonoBehaviour m in Behaviours())
				if (m.started && m.enabled) m.Send("Update");
			foreach (GameObject go in objects.ToArray())
				if (go.active) foreach (Component c in go.components.ToArray()) c.Tick();
			// A coroutine whose object is inactive is paused here and resumes when the object is
			// active again, whereas Unity stops a GameObject's coroutines when it is deactivated.
			foreach (Coroutine c in coroutines.ToArray())
				if (c.Due && Object.Alive(c.owner) && c.owner.gameObject.active) c.Advance();
			coroutines.RemoveAll(c => c.done || !Object.Alive(c.owner));
			foreach (Invocation i in invokes.ToArray())
			{
				if (i.due > Time.time || !invokes.Contains(i)) continue;
				invokes.Remove(i);
				if (Object.Alive(i.owner) && i.owner.gameObject.active) i.owner.Send(i.method);
			}
			foreach (MonoBehaviour m in Behaviours())
				if (m.started && m.enabled) m.Send("LateUpdate");
			foreach (KeyValuePair<Object, float> d in destroyQueue.ToArray())
				if (d.Value <= Time.time) { destroyQueue.Remove(d); DestroyNow(d.Key); }
			if (Application.pendingLevel != null) LoadLevel(Application.pendingLevel);
		}

		static IEnumerable<MonoBehaviour> Behaviours()
		{
			foreach (GameObject go in objects.ToArray())
				if (go.active && go.woken)
					foreach (Component c in go.components.ToArray())
					{
						MonoBehaviour m = c as MonoBehaviour;
						if (m != null && m.awoken && !m.destroyed && go.active) yield return m;
					}
		}

		/// Loads a scene at once: what Application.LoadLevel does at the end of the frame.
		public static void LoadLevel(string name)
		{
			Application.pendingLevel = null;
			List<GameObject> kept = new List<GameObject>();
			foreach (GameObject go in objects.ToArray())
			{
				if (go.transform.parent != null || go.destroyed) continue;
				if (go.keep) kept.Add(go); else DestroyNow(go);
			}
			destroyQueue.RemoveAll(d => !Object.Alive(d.Key));
			if (!Application.levels.Contains(name)) Application.levels.Add(name);
			Application.loadedLevelName = name;
			int before = objects.Count;
			building = true;
			try { if (SceneBuilder != null) SceneBuilder(name); }
			finally { building = false; }
			// What was added to a prefab after it was made one is part of the prefab too.
			foreach (GameObject prefab in prefabs)
				foreach (Transform t in prefab.GetComponentsInChildren<Transform>(true)) objects.Remove(t.gameObject);
			prefabs.Clear();
			foreach (GameObject go in objects.ToArray())
				if (!go.woken && go.active && !go.destroyed) go.Activate();
			foreach (GameObject root in kept)
				foreach (MonoBehaviour m in root.GetComponentsInChildren<MonoBehaviour>())
					m.Send("OnLevelWasLoaded", Application.loadedLevel);
		}
		internal static bool building;

		internal static void DestroyNow(Object obj)
		{
			if (!Object.Alive(obj)) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToArray()) DestroyNow(c);
				if (go.transform.parentRef != null) go.transform.parentRef.children.Remove(go.transform);
				go.destroyed = true;
				objects.Remove(go);
				return;
			}
			Component comp = obj as Component;
			if (comp != null)
			{
				MonoBehaviour m = comp as MonoBehaviour;
				if (m != null && m.awoken)
				{
					if (m.enabled && m.gameObject.active) m.Send("OnDisable");
					m.Send("OnDestroy");
					m.StopAllCoroutines();
					invokes.RemoveAll(i => i.owner == m);
				}
				comp.destroyed = true;
				if (!(comp is Transform)) comp.gameObject.components.Remove(comp);
				return;
			}
			obj.destroyed = true;
		}

		/// Takes an object out of the scene to serve as a prefab: it doesn't run, and Instantiate copies it.
		public static GameObject MakePrefab(GameObject go)
		{
			prefabs.Add(go);
			foreach (Transform t in go.GetComponentsInChildren<Transform>(true)) objects.Remove(t.gameObject);
			return go;
		}
		static List<GameObject> prefabs = new List<GameObject>();

		/// Destroys every object and clears time, input, loaded levels and saved settings' cache; for tests.
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
			objects.Clear();
			coroutines.Clear();
			invokes.Clear();
			destroyQueue.Clear();
			fingerEvents.Clear();
			fingers.Clear();
			keyEvents.Clear();
			Input.current = new Touch[0];
			Input.held.Clear(); Input.down.Clear(); Input.up.Clear();
			Time.frameCount = 0; Time.time = 0; Time.deltaTime = 0; Time.realtimeSinceStartup = 0; Time.timeScale = 1f;
			Application.levels.Clear();
			Application.pendingLevel = null;
			Application.loadedLevelName = null;
			Application.quitRequested = false;
			Application.lastOpenedURL = null;
			PlayerPrefs.Forget();
			Physics.Forget();
			Social.Forget();
			AudioListener.volume = 1f;
			Random.seed = 0;
			errors.Clear();
		}

		/// A finger event, in screen pixels; each frame takes one event a finger.
		public static void Touch(int fingerId, TouchPhase phase, Vector2 position)
		{
			Queue<Touch> q;
			if (!fingerEvents.TryGetValue(fingerId, out q)) fingerEvents[fingerId] = q = new Queue<Touch>();
			q.Enqueue(new Touch { fingerId = fingerId, phase = phase, position = position });
		}
		public static void TouchBegin(int fingerId, Vector2 position) { Touch(fingerId, TouchPhase.Began, position); }
		public static void TouchMove(int fingerId, Vector2 position) { Touch(fingerId, TouchPhase.Moved, position); }
		public static void TouchEnd(int fingerId, Vector2 position) { Touch(fingerId, TouchPhase.Ended, position); }
		/// Viewport (0..1) to screen pixels.
		public static Vector2 Screen(float x, float y) { return new Vector2(x * UnityEngine.Screen.width, y * UnityEngine.Screen.height); }

		public static void KeyDown(KeyCode key) { keyEvents.Add(new KeyValuePair<KeyCode, bool>(key, true)); }
		public static void KeyUp(KeyCode key) { keyEvents.Add(new KeyValuePair<KeyCode, bool>(key, false)); }

		/// What Game Center holds for an achievement, or -1.
		public static double AchievementProgress(string id) { double p; return Social.progress.TryGetValue(id, out p) ? p : -1; }

		/// What an EZ GUI button does when tapped: sends the method to the object's scripts.
		public static void Press(GameObject target, string method)
		{
			foreach (UIButton3D b in target.GetComponents<UIButton3D>()) b.Tap();
			target.SendMessage(method);
		}
		/// The open web views' pages send a message, such as "close".
		public static void WebViewMessage(string message)
		{
			foreach (UniWebView v in Object.FindObjectsOfType(typeof(UniWebView))) v.Receive(message);
		}

		static void ApplyInput()
		{
			List<Touch> now = new List<Touch>();
			foreach (int id in fingers.Keys.Union(fingerEvents.Keys).ToArray())
			{
				Touch last;
				bool had = fingers.TryGetValue(id, out last);
				if (had && (last.phase == TouchPhase.Ended || last.phase == TouchPhase.Canceled)) { fingers.Remove(id); had = false; }
				Queue<Touch> q;
				Touch t;
				if (fingerEvents.TryGetValue(id, out q) && q.Count > 0)
				{
					t = q.Dequeue();
					t.deltaPosition = had ? t.position - last.position : Vector2.zero;
				}
				else if (had) { t = last; t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; }
				else continue;
				fingers[id] = t;
				now.Add(t);
			}
			Input.current = now.ToArray();
			Input.down.Clear();
			Input.up.Clear();
			foreach (KeyValuePair<KeyCode, bool> k in keyEvents.ToArray())
			{
				if (Input.down.Contains(k.Key) || Input.up.Contains(k.Key)) break;
				keyEvents.Remove(k);
				if (k.Value) { Input.held.Add(k.Key); Input.down.Add(k.Key); }
				else { Input.held.Remove(k.Key); Input.up.Add(k.Key); }
			}
		}
	}
}
