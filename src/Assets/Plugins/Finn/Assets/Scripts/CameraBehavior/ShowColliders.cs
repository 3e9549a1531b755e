/*
 * Draws editor gizmo outlines of every BoxCollider and SphereCollider in the scene, coloured by
 * whether each is a trigger and by its tag. A box becomes the four edges of its XY rectangle,
 * mapped through the collider's transform. A sphere becomes a circleDivisions-sided polygon in the
 * XY plane at the collider's world position. showStaticColliders switches all of this drawing on
 * or off.
 */
using UnityEngine;

public class ShowColliders : MonoBehaviour {
    public bool showDynamicColliders = false, showStaticColliders = true;
    private BoxCollider[] boxColliders;
    private SphereCollider[] sphereColliders;
    public int circleDivisions = 8;
	// Use this for initialization
	void Start () {
	}
    void OnDrawGizmos()
    {
        if (!showStaticColliders)
            return;
	    // Colliders are searched again on every gizmo redraw, so added or removed colliders show
	    // up at once.
	    boxColliders = FindObjectsOfType(typeof(BoxCollider)) as BoxCollider[];
        sphereColliders = FindObjectsOfType(typeof(SphereCollider)) as SphereCollider[];
        // Colours: non-trigger magenta, TriggerEvent green (red when its CameraTrigger uses
        // finnRelativeFixing), GroupTrigger cyan, LumpGroup yellow, other triggers blue.
        foreach (BoxCollider col in boxColliders)
        {
            if (!col.isTrigger)
                Gizmos.color = Color.magenta;
            else if (col.tag == "TriggerEvent")
            {
                Gizmos.color = Color.green;
                CameraTrigger tag = (CameraTrigger)Helper.FindComponentInParents(typeof(CameraTrigger), col.transform);
                if(tag && tag.finnRelativeFixing)
                {
                Gizmos.color = Color.red;
                }
            }
            else if (col.tag == "GroupTrigger")
                Gizmos.color = Color.cyan;
            else if (col.tag == "LumpGroup")
                Gizmos.color = Color.yellow;
            else
                Gizmos.color = Color.blue;
            Transform T = col.transform;
            // Corners are built in local space from center and size in X and Y only, so z size is
            // ignored. TransformPoint then applies position, rotation and scale.
            Gizmos.DrawLine(T.TransformPoint(new Vector2(col.center.x - col.size.x / 2, col.center.y - col.size.y / 2)),
                            T.TransformPoint(new Vector2(col.center.x + col.size.x / 2, col.center.y - col.size.y / 2)));
            Gizmos.DrawLine(T.TransformPoint(new Vector2(col.center.x - col.size.x / 2, col.center.y + col.size.y / 2)),
                            T.TransformPoint(new Vector2(col.center.x + col.size.x / 2, col.center.y + col.size.y / 2)));
            Gizmos.DrawLine(T.TransformPoint(new Vector2(col.center.x - col.size.x / 2, col.center.y - col.size.y / 2)),
                            T.TransformPoint(new Vector2(col.center.x - col.size.x / 2, col.center.y + col.size.y / 2)));
            Gizmos.DrawLine(T.TransformPoint(new Vector2(col.center.x + col.size.x / 2, col.center.y - col.size.y / 2)),
                            T.TransformPoint(new Vector2(col.center.x + col.size.x / 2, col.center.y + col.size.y / 2)));
        }
        foreach (SphereCollider col in sphereColliders)
        {
            if (!col.isTrigger)
                Gizmos.color = Color.magenta;
            else if (col.tag == "TriggerEvent")
                Gizmos.color = Color.green;
            else if (col.tag == "GroupTrigger")
                Gizmos.color = Color.cyan;
            else
                Gizmos.color = Color.blue;
            // Only the world position is used, so the collider's rotation and scale do not affect
            // the drawn center or radius.
            Vector3 T = col.transform.position;
            // Segment i joins the points at angles 2πi/n and 2π(i-1)/n. For example, n=8 gives
            // 45-degree segments, and n of 0 or less draws nothing.
            for (int i = 1; i <= circleDivisions; i++)
                Gizmos.DrawLine(new Vector2(T.x + col.center.x + col.radius * Mathf.Cos(2 * Mathf.PI * i / circleDivisions), T.y + col.center.y - col.radius * Mathf.Sin(2 * Mathf.PI * i / circleDivisions)),
                                new Vector2(T.x + col.center.x + col.radius * Mathf.Cos(2 * Mathf.PI * (i - 1) / circleDivisions), T.y + col.center.y - col.radius * Mathf.Sin(2 * Mathf.PI * (i - 1) / circleDivisions)));
        }
    }
}
