using UnityEngine;

// A trigger at Finn's side that tells whether it touches a wall (a collider on the "Collision" layer).
public class WallSlider : MonoBehaviour {

	int walls;

	public bool IsOnWall
	{
		get { return walls > 0; }
	}

	void OnTriggerEnter(Collider other)
	{
		if (!other.isTrigger && other.gameObject.layer == LayerMask.NameToLayer("Collision"))
			walls++;
	}

	void OnTriggerExit(Collider other)
	{
		if (!other.isTrigger && other.gameObject.layer == LayerMask.NameToLayer("Collision"))
			walls = Mathf.Max(walls - 1, 0);
	}

	public void Restart()
	{
		walls = 0;
	}
}
