/*
 * Helpers that create GameObjects and configure components in a single call. Obj makes the named,
 * positioned object that the other helpers build on. Add runs a setup callback straight after
 * AddComponent, so a component's fields are filled before the caller gets it back. Anim and Curve
 * read their params arrays in pairs.
 */
using System;
using UnityEngine;

// Small helpers the scene builders use to lay objects out the way the scene files did.
public static class Build
{
	public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.parent = parent;
		// The parent is set first, so x, y and z are taken relative to the parent. Without a
		// parent they are world coordinates.
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	public static T Add<T>(GameObject go, Action<T> setup = null) where T : Component
	{
		T c = go.AddComponent<T>();
		if (setup != null)
			setup(c);
		return c;
	}

	/// <summary>
	/// The box stays centred on the object, with a depth of 20 unless one is given.
	/// </summary>
	public static BoxCollider Box(GameObject go, float w, float h, bool trigger = false, float d = 20)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = new Vector3(w, h, d);
		box.isTrigger = trigger;
		return box;
	}

	public static AudioClip Clip(string name, float length = 0.5f)
	{
		return new AudioClip(name, length);
	}

	// An Animation holding placeholder clips of the given names and lengths; the first is the default.
	public static Animation Anim(GameObject go, bool playAutomatically, params object[] namesAndLengths)
	{
		// An Animation that is already on the object is reused, and the new clips are added to it.
		Animation anim = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
		anim.playAutomatically = playAutomatically;
		for (int i = 0; i < namesAndLengths.Length; i += 2)
		{
			// Values are read in name and length pairs, and Convert.ToSingle accepts either 1 or
			// 1f. An odd count makes the lookup at i + 1 go past the end.
			AnimationClip clip = new AnimationClip((string)namesAndLengths[i], Convert.ToSingle(namesAndLengths[i + 1]));
			anim.AddClip(clip, clip.name);
		}
		return anim;
	}

	// A blank quad: a renderer with its own material.
	public static GameObject Plane(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
	{
		GameObject go = Obj(name, parent, x, y, z);
		go.AddComponent<MeshRenderer>();
		return go;
	}

	public static SpriteText Text(string name, Transform parent, string text = "")
	{
		SpriteText t = Obj(name, parent).AddComponent<SpriteText>();
		t.text = text;
		return t;
	}

	public static Camera Camera(string name, float size, float x = 0, float y = 0, float z = -100, string tag = "MainCamera")
	{
		GameObject go = Obj(name, null, x, y, z);
		go.tag = tag;
		Camera cam = go.AddComponent<Camera>();
		cam.orthographicSize = size;
		return cam;
	}

	// A UIPanelManager with a child panel for each name; HidePanels hides them once they are filled.
	public static UIPanelManager Panels(params string[] names)
	{
		UIPanelManager manager = Obj("Panels").AddComponent<UIPanelManager>();
		foreach (string n in names)
			Obj(n, manager.transform);
		return manager;
	}

	public static void HidePanels(UIPanelManager manager)
	{
		// This goes through the direct children only, deactivating each panel together with
		// everything under it.
		foreach (Transform panel in manager.transform)
			panel.gameObject.SetActiveRecursively(false);
	}

	public static Transform Panel(UIPanelManager manager, string name)
	{
		return manager.transform.Find(name);
	}

	public static GameObject Prefab(GameObject go)
	{
		return Host.MakePrefab(go);
	}

	/// <summary>
	/// Values are read in time and value pairs. For example, Curve(0, 0, 1, 1) rises from 0 at time
	/// 0 to 1 at time 1.
	/// </summary>
	public static AnimationCurve Curve(params float[] timesAndValues)
	{
		AnimationCurve curve = new AnimationCurve();
		for (int i = 0; i < timesAndValues.Length; i += 2)
			curve.AddKey(timesAndValues[i], timesAndValues[i + 1]);
		return curve;
	}

	public static int Layer(string name)
	{
		return LayerMask.NameToLayer(name);
	}
}
