using UnityEngine;
using System;

public static class Helper {

	// The transform's own EnemyScript, or the first one among its parents.
	public static EnemyScript FindEnemyParent(Transform t)
	{
		return FindComponentInParents(typeof(EnemyScript), t) as EnemyScript;
	}

	public static Component FindComponentInParents(Type type, Transform t)
	{
		for (; t != null; t = t.parent)
		{
			Component c = t.GetComponent(type);
			if (c != null)
				return c;
		}
		return null;
	}

	// What the main camera sees, deep enough to hold the play plane.
	public static Bounds CameraBounds()
	{
		Camera cam = Camera.main;
		Vector3 center = cam.transform.position;
		center.z = 0;
		return new Bounds(center, new Vector3(2f * cam.orthographicSize * cam.aspect, 2f * cam.orthographicSize, 1000f));
	}
}
