/*
 * Moves the camera by every touch that moved this frame, clamped to the minPosition to maxPosition
 * rectangle, while scrolling is on. EnteringMap and LeavingMap switch scrolling on and off, and
 * Start saves the pose that ResetCamPosAndSize restores.
 */
using UnityEngine;

// The map's camera: while the map is shown, dragging a finger scrolls it within its limits.
public class ScrollableCamera : MonoBehaviour {

	public Vector2 minPosition = new Vector2(-1000, -1000);
	public Vector2 maxPosition = new Vector2(1000, 1000);

	Vector3 startPosition;
	float startSize;
	bool scrolling = true;

	void Start()
	{
		startPosition = transform.position;
		startSize = camera.orthographicSize;
	}

	void Update()
	{
		if (!scrolling)
			return;
		foreach (Touch t in Input.touches)
		{
			if (t.phase != TouchPhase.Moved)
				continue;
			// World point under the previous touch position minus the one under the current
			// position: a rightward drag gives a negative x, so the map follows the finger.
			Vector3 drag = camera.ScreenToWorldPoint(t.position - t.deltaPosition) - camera.ScreenToWorldPoint(t.position);
			Vector3 p = transform.position + new Vector3(drag.x, drag.y, 0);
			p.x = Mathf.Clamp(p.x, minPosition.x, maxPosition.x);
			p.y = Mathf.Clamp(p.y, minPosition.y, maxPosition.y);
			transform.position = p;
		}
	}

	public void EnteringMap()
	{
		scrolling = true;
	}

	public void LeavingMap()
	{
		scrolling = false;
	}

	public void ResetCamPosAndSize()
	{
		transform.position = startPosition;
		camera.orthographicSize = startSize;
	}
}
