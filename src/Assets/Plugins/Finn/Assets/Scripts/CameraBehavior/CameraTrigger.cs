/*
 * Box triggers that change the CamFollow camera's offset while the player is inside them. On entry
 * the trigger restarts CamFollow.SmoothTargetOffset with its enter settings. On exit it either
 * hands over to an overlapping trigger the player still touches or, depending on onExit, blends to
 * a saved, original or exit offset. Overlapping triggers are found once in Start and kept in
 * intersectingBoxes. Each entry and exit also sets or clears CamFollow's forceLeft/forceRight, but
 * leaves forceRight set while EnemyGroup.AnyGroupForces() returns true.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(BoxCollider))]
public class CameraTrigger : MonoBehaviour
{
    /// <summary>
    /// What OnTriggerExit does when the player leaves into no overlapping trigger. RevertToLatest
    /// blends to the offset saved on entry, RevertToOriginal to the offset read in Start,
    /// UseExitOffset to exitOffset, and DoNothing starts no blend but still stops the camera's
    /// running coroutines.
    /// </summary>
    public enum CameraTriggerVariants
    {
        RevertToOriginal,
        RevertToLatest,
        UseExitOffset,
        DoNothing,

    }

    private CamFollow cam;
    public Vector3 enterOffset;
    public Vector3 exitOffset;
    public CameraTriggerVariants onExit;
    private Vector3 savedOffset;
    /// <summary>
    /// Camera targetOffset captured in Start, after CamFollow's Awake has set it from the inspector
    /// value.
    /// </summary>
    private Vector3 startOffset;
    public float smoothTimeEnter, smoothTimeExit;
    public AnimationCurve smoothCurveEnter, smoothCurveExit;
    public bool fixYEnter, fixXEnter;
    public bool fixYExit, fixXExit;
    public bool forceOrientationEnter, forceOrientationExit;
    public bool onlyWorksFromTheLeft;
    public bool finnRelativeFixing;
    /// <summary>
    /// Added to this trigger's position to give the fixed point passed to SmoothTargetOffset,
    /// unless finnRelativeFixing replaces that point.
    /// </summary>
    public Vector2 fixedOffset;
    /// <summary>
    /// Holds every other trigger whose world bounds overlapped this one at Start; IsInsideOther
    /// searches only this list.
    /// </summary>
    [HideInInspector]
    public List<CameraTrigger> intersectingBoxes;

    void Start()
    {
        cam = Camera.main.GetComponent<CamFollow>();
        startOffset = cam.targetOffset;
        // The overlap test runs once, so triggers moved or spawned later are not added.
        foreach (CameraTrigger trig in (CameraTrigger[])FindObjectsOfType(typeof(CameraTrigger)))
        {
            Bounds otherBounds = trig.collider.bounds;
            if (otherBounds.Intersects(this.collider.bounds) && trig != this)
            {
                intersectingBoxes.Add(trig);
            }
        }
    }

    public void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            // The default fixed point is the trigger position plus fixedOffset. For example, a
            // trigger at (10,5) with fixedOffset (2,-1) gives (12,4).
            Vector2 fixedPos = (Vector2)transform.position + fixedOffset;
            if (onlyWorksFromTheLeft)
            {
                // With onlyWorksFromTheLeft, entries with the player right of the trigger's origin
                // return early, so neither the offset nor the orientation changes.
                if (transform.position.x < other.transform.position.x)
                {
                    return;
                }
            }

            if (onExit == CameraTriggerVariants.RevertToLatest)
            {
                // Saved before the new blend starts, so a later exit can return to the offset that
                // was in effect on entry.
                savedOffset = cam.targetOffset;
            }
            if(finnRelativeFixing)
            {
                // Camera position minus (x, -y) of targetOffset undoes the offset that
                // BringCameraToFinn adds, giving a point tied to the current camera rather than
                // the trigger.
                fixedPos = (Vector2)cam.transform.position - new Vector2(cam.targetOffset.x, -cam.targetOffset.y);
            }
            // Stops any blend in progress so that only one SmoothTargetOffset coroutine writes
            // targetOffset.
            cam.StopAllCoroutines();
            cam.StartCoroutine(cam.SmoothTargetOffset(enterOffset, smoothTimeEnter, smoothCurveEnter, fixXEnter, fixYEnter, fixedPos, finnRelativeFixing));
            if (forceOrientationEnter)
            {
                // A player coming from the left forces the camera to face right, and the reverse.
                if (other.transform.position.x < transform.position.x)
                {
                    cam.forceRight = true;
                }
                else
                {
                    cam.forceLeft = true;
                }
            }
            else
            {
                cam.forceLeft = false;
                // forceRight stays set while an enemy group forces it.
                if(!EnemyGroup.AnyGroupForces())
                    cam.forceRight = false;
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            Vector2 fixedPos = (Vector2)transform.position + fixedOffset;
            if(finnRelativeFixing)
            {
                fixedPos = (Vector2)cam.transform.position - new Vector2(cam.targetOffset.x, -cam.targetOffset.y);
            }
            // Hand-over: if the player still overlaps a neighbour from intersectingBoxes, that
            // neighbour's enter settings apply instead of this trigger's exit behaviour.
            CameraTrigger inside = IsInsideOther(other.collider.bounds);
            if (inside != null)
            {
                if (onExit == CameraTriggerVariants.RevertToLatest)
                {
                    // Stored on the neighbour, so that its own later RevertToLatest exit returns
                    // to this offset.
                    inside.savedOffset = cam.targetOffset;
                }
                cam.StopAllCoroutines();
               // With finnRelativeFixing the camera-derived point is kept; otherwise the
               // neighbour's own fixed point is used. The flag passed on is this trigger's.
               if(!finnRelativeFixing)
               {
                    fixedPos = (Vector2)inside.transform.position + inside.fixedOffset;
               }
                cam.StartCoroutine(cam.SmoothTargetOffset(inside.enterOffset, inside.smoothTimeEnter, inside.smoothCurveEnter, inside.fixXEnter, inside.fixYEnter, fixedPos, finnRelativeFixing));
            }
            else
            {
            	// After the player has fallen out, no exit blend starts and running blends are
            	// left alone.
            	if(!FinnMovement.Instance.FallenOut)
            	{
	                cam.StopAllCoroutines();
	                switch (onExit)
	                {
	                    case CameraTriggerVariants.RevertToLatest:
	                        cam.StartCoroutine(cam.SmoothTargetOffset(savedOffset, smoothTimeExit, smoothCurveExit, fixXExit, fixYExit, fixedPos, finnRelativeFixing));
	                        break;
	                    case CameraTriggerVariants.RevertToOriginal:
	                        cam.StartCoroutine(cam.SmoothTargetOffset(startOffset, smoothTimeExit, smoothCurveExit, fixXExit, fixYExit, fixedPos, finnRelativeFixing));
	                        break;
	                    case CameraTriggerVariants.UseExitOffset:
	                        cam.StartCoroutine(cam.SmoothTargetOffset(exitOffset, smoothTimeExit, smoothCurveExit, fixXExit, fixYExit, fixedPos, finnRelativeFixing));
	                        break;
	                }
            	}
            }
            // Exit orientation mirrors entry: a player ending up left of the trigger's origin
            // forces the camera left.
            if (forceOrientationExit)
            {
                if(other.transform.position.x < transform.position.x)
                {
                    cam.forceLeft = true;
                }
                else{
                    cam.forceRight = true;
                }

            }
            else
            {
                cam.forceLeft = false;
                if(!EnemyGroup.AnyGroupForces())
                    cam.forceRight = false;
            }
        }
    }
    /// <summary>
    /// Returns the first neighbour, in list order, whose bounds intersect the player's bounds, or
    /// null if there is none.
    /// </summary>
    private CameraTrigger IsInsideOther(Bounds playerBounds)
    {
        foreach (CameraTrigger trig in intersectingBoxes)
        {
            Bounds otherBounds = trig.collider.bounds;
            if (otherBounds.Intersects(playerBounds))
            {
                return trig;
            }
        }
        return null;
    }
}
