using UnityEngine;

// Where Finn starts (this object) and comes back after a fall (the last of its child spawn points he passed),
// and the restart of the level's objects that goes with it.
public class RespawnHandling : MonoBehaviour {

	static RespawnHandling instance;

	public static RespawnHandling Instance
	{
		get { return instance; }
	}

	void Awake()
	{
		instance = this;
	}

	public Vector3 GetInitialSpawn()
	{
		return transform.position;
	}

	public void ResetLevel(Vector3 position, bool toInitialSpawn)
	{
		Vector3 spawn = GetInitialSpawn();
		if (!toInitialSpawn)
		{
			foreach (Transform point in transform)
			{
				if (point.position.x <= position.x && point.position.x > spawn.x)
					spawn = point.position;
			}
		}
		FinnMovement.Instance.charControllerRef.transform.position = spawn;
		foreach (GameObject go in FindObjectsOfType(typeof(GameObject)))
		{
			if (go.transform.parent == null)
				go.BroadcastMessage("Restart", SendMessageOptions.DontRequireReceiver);
		}
	}
}
