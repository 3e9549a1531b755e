using UnityEngine;
using System.Collections.Generic;

// Hands each touch to a Touchable: one on the "Touchable" layer under the finger (Finn's touch zone)
// when the touch begins, else the slicing (or, in a comic, the comic).
public class InputHandler : MonoBehaviour {

	public class TouchInfo
	{
		public static InputHandler InputRef;

		// In viewport units, 0..1.
		public Vector3 Position;
		public Vector3 LastPosition;
		public int InputIndex;
		public Touchable ObjectToHandle { get; set; }
	}

	Dictionary<int, TouchInfo> touches = new Dictionary<int, TouchInfo>();

	void Awake()
	{
		TouchInfo.InputRef = this;
	}

	void Update()
	{
		foreach (Touch t in Input.touches)
		{
			Vector3 pos = new Vector3(t.position.x / Screen.width, t.position.y / Screen.height, 0);
			TouchInfo info;
			if (t.phase == TouchPhase.Began)
			{
				info = new TouchInfo();
				info.InputIndex = t.fingerId;
				info.Position = info.LastPosition = pos;
				info.ObjectToHandle = TouchableAt(t.position);
				touches[t.fingerId] = info;
				if (info.ObjectToHandle != null)
					info.ObjectToHandle.OnTouchBegin(info);
				continue;
			}
			if (!touches.TryGetValue(t.fingerId, out info))
				continue;
			info.LastPosition = info.Position;
			info.Position = pos;
			if (info.ObjectToHandle == null)
				continue;
			if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
			{
				touches.Remove(t.fingerId);
				info.ObjectToHandle.OnTouchEnd(info);
			}
			else
			{
				info.ObjectToHandle.OnTouchMove(info);
			}
		}
	}

	Touchable TouchableAt(Vector2 screenPos)
	{
		int mask = 1 << LayerMask.NameToLayer("Touchable");
		foreach (Camera cam in FindObjectsOfType(typeof(Camera)))
		{
			if (!cam.enabled)
				continue;
			RaycastHit hit;
			if (Physics.Raycast(cam.ScreenPointToRay(screenPos), out hit, cam.farClipPlane, mask))
			{
				Touchable found = (Touchable)Helper.FindComponentInParents(typeof(Touchable), hit.collider.transform);
				if (found != null)
					return found;
			}
		}
		return SliceTarget();
	}

	static Touchable SliceTarget()
	{
		Touchable slicer = (Touchable)FindObjectOfType(typeof(SliceHandling));
		return slicer != null ? slicer : (Touchable)FindObjectOfType(typeof(ComicHandler));
	}

	// Ends the touch on its current handler and hands it to the slicing.
	public void SwapTouchToSlice(TouchInfo info)
	{
		if (info.ObjectToHandle != null)
			info.ObjectToHandle.OnTouchEnd(info);
		info.ObjectToHandle = SliceTarget();
		if (info.ObjectToHandle != null)
			info.ObjectToHandle.OnTouchBegin(info);
	}
}
