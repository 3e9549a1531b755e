// Stand-in for EZ GUI's EZScreenPlacement: keeps an object at a place on the screen, measured in pixels from the edges it is relative to.
using UnityEngine;

public class EZScreenPlacement : MonoBehaviour
{
	public enum HORIZONTAL_ALIGN { SCREEN_LEFT, SCREEN_RIGHT, SCREEN_CENTER }
	public enum VERTICAL_ALIGN { SCREEN_TOP, SCREEN_BOTTOM, SCREEN_CENTER }

	[System.Serializable]
	public class RelativeTo
	{
		public HORIZONTAL_ALIGN horizontal = HORIZONTAL_ALIGN.SCREEN_LEFT;
		public VERTICAL_ALIGN vertical = VERTICAL_ALIGN.SCREEN_TOP;
	}

	public RelativeTo relativeTo = new RelativeTo();
	public Camera renderCamera;
	// x and y in pixels from the edges, z the distance from the camera.
	public Vector3 screenPos;

	void LateUpdate()
	{
		if (renderCamera == null) return;
		float x = relativeTo.horizontal == HORIZONTAL_ALIGN.SCREEN_RIGHT ? Screen.width - screenPos.x : relativeTo.horizontal == HORIZONTAL_ALIGN.SCREEN_CENTER ? Screen.width / 2f + screenPos.x : screenPos.x;
		float y = relativeTo.vertical == VERTICAL_ALIGN.SCREEN_TOP ? Screen.height - screenPos.y : relativeTo.vertical == VERTICAL_ALIGN.SCREEN_CENTER ? Screen.height / 2f + screenPos.y : screenPos.y;
		transform.position = renderCamera.ScreenToWorldPoint(new Vector3(x, y, screenPos.z));
	}
}
