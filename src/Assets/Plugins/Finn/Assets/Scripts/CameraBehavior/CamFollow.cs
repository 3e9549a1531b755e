using UnityEngine;
using System.Collections;
/// <summary>
/// This script is attached to the main camera in each level.
/// The main camera follows the player with a curtain tolerance, so the player can move a bit before the camera follows.
/// Dash and Glide offset is rendered to convey a sense of motion direction to the player.
/// Then Camera's position is bound to the camBox on the level.
/// This script also has various functions to accommodate different camera movements during cutscenes.
/// </summary>
public class CamFollow : MonoBehaviour
{
    public Transform target; //Target of the camera to follow.
    private BoxCollider camBox; //Camera boundaries on the level.
    private Vector2 camHalfSize; //Dimensions of the camera in game units.
    public Vector3 targetOffset; //Offset to move the camera's logical center from target's position.
    public Vector3 horizontalOffset; //Offset to move the camera horizontally according to target's orientation
    public float followYFalling; //Y followVelocity during fall.
    public float followYSoaring; //Y followVelocity during soar.
    public float followX; //X followVelocity
    public float followXIdle;
    public float followY; //Y followVelocity during modes that are not fall/soar or skewers.
    public float maxSoft = 100.0f; //Maximum soft that camera is allowed to pan while facing certain orientation.
    public float dashScaleSpeed; //Dash offset transitioning speed.
    public float glideScaleSpeed; //Scale glide offset transitioning speed.
    public Vector2 dashOffset = new Vector2(30.0f, -80.0f); //Scale of dash offset.
    public float floatOffset; //Scale of glide offset.
    public float cameraShiftScale = 0.1f; //Scale of camera shifts when target is changing his facing.
    private Transform camTransform;
    private Vector3 currentHorizontalOffset;
    private float offsetBlend;
    private FinnMovement movementRef;
    [HideInInspector]
    public bool forceRight;
    public bool fixedY, fixedX;
    public bool forceLeft;
    private static CamFollow instance;
    private Vector3 originalOffset;
    private Vector3 lastGroundedPosition;
    public Vector3 OriginalOffset
    {
        get { return originalOffset; }
    }
    private Vector3 moved;
    public Vector3 Moved
    {
        get { return moved; }
    }
    private Vector3 wantedOffset;
    private bool fixedToFinn;
    public bool removeFixYOnFall;
    public bool allowFloatOffsetInTriggers;
    private Outside[] deathBoxes;

    void Awake()
    {
        deathBoxes = (Outside[])FindObjectsOfType(typeof(Outside));
        camBox = null;
        if (GameObject.Find("CamBox") && GameObject.Find("CamBox").GetComponent<BoxCollider>())
            camBox = GameObject.Find("CamBox").GetComponent<BoxCollider>();
        // Half the visible width and height in world units, e.g. orthographicSize 5 at aspect 1.6
        // gives (8, 5). HandleCamConstraints keeps these half-extents inside camBox.
        camHalfSize = new Vector2(camera.orthographicSize * camera.aspect, camera.orthographicSize);
        camTransform = transform;
        currentHorizontalOffset = horizontalOffset;
        originalHorizontalOffset = horizontalOffset;
        originalDashOffset = dashOffset;
        offsetBlend = 0;
        originalOffset = lastSpecifiedOffset = targetOffset;
        movementRef = target.GetComponentInChildren<FinnMovement>();
        if (movementRef == null)
        {
            Debug.Log("CamFollow.Awake() FinnMovement not found.");
        }
        // Make Camera trigger
        BoxCollider camTrigger = gameObject.AddComponent<BoxCollider>();

        // Create Camera Trigger
        Vector3 campos = transform.position;
        campos.z = -campos.z;
        float orthosize = GetComponent<Camera>().orthographicSize;
        float horsize = orthosize * GetComponent<Camera>().aspect;
        // Extents are half-sizes, so the trigger is one view wide and three view heights tall;
        // size 5 at aspect 1.6 gives extents (8, 15, 10).
        orthosize = orthosize * 3;
        Vector3 exts = new Vector3(horsize, orthosize, 10);
        camTrigger.center = campos;
        camTrigger.extents = exts;
        camTrigger.isTrigger = true;
        // Whichever CamFollow wakes last becomes Instance.
        instance = this;
    }

    public static CamFollow Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// Snaps the camera to Finn at once, resetting facing, offset blend, dash offset and the
    /// grounded y so no leftover easing runs on the next frames.
    /// </summary>
    public void BringCameraToFinn()
    {
        FinnMovement f = FinnMovement.Instance;

        Vector3 pos = f.charControllerRef.transform.position;

        // The y offset is subtracted, which matches the rest height LateUpdate eases toward.
        pos += new Vector3(targetOffset.x, -targetOffset.y, 0);
        
        wantedOffset = targetOffset;
        direction = charDirection = f.currentlyFacing;
        lastGroundedPosition = f.charControllerRef.transform.position;
        // Starting the blend at the facing value puts the horizontal offset fully on that side
        // straight away.
        offsetBlend = f.currentlyFacing;
        pos -= horizontalOffset;
        pos.z = transform.position.z;
        transform.position = pos;
        currentDashOffset = Vector3.zero;
    }

    public void BringCameraTo(Vector3 pos)
    {
        pos.z = transform.position.z;
        transform.position = pos;
    }

    void Update()
    {
        if (movementRef != null)
        {
            // Facing is only taken while grounded, dashing or floating, so turning in mid-jump
            // does not swing the camera.
            if (movementRef.IsOnGround || movementRef.IsDashing || movementRef.IsFloating)
            {
                charDirection = movementRef.currentlyFacing;
            }
            if (forceRight)
            {
                direction = 1;
            }
            else
                if (forceLeft)
                {
                    direction = -1;
                }
                else
                {
                    direction = charDirection;
                }

            // direction becomes the gap between the wanted side and the current blend, so the
            // blend eases in and slows near the goal. With blend 0, goal 1, cameraShiftScale 0.1
            // and deltaTime 0.02, it rises by 0.002.
            direction -= offsetBlend;
            offsetBlend += Time.deltaTime * cameraShiftScale * direction;
            offsetBlend = Mathf.Clamp(offsetBlend, -1.0f, 1.0f);
            // Maps a blend of -1..1 onto -horizontalOffset..horizontalOffset; a blend of 0 gives
            // no offset.
            currentHorizontalOffset = Vector3.Lerp(-horizontalOffset, horizontalOffset, (offsetBlend + 1.0f) / 2.0f);
        }
        else
        {
            currentHorizontalOffset = Vector3.zero;
        }
    }

    public void FinnLanded(Vector3 position)
    {
        lastGroundedPosition = position;
        charDirection = movementRef.currentlyFacing;
    }

    private Vector2 fixedPos;
    public Vector2 FixedPos
    {
        get { return fixedPos; }
        set { fixedPos = value; }
    }

    private Vector3 lastSpecifiedOffset;
    public Vector3 LastSpecifiedOffset
    {
        get { return lastSpecifiedOffset; }
    }
    void LateUpdate()
    {
        if (movementRef == null)
            return;
        // Important: Make sure to always use the local variable (targetOffset) and not the saved ones!
        if (removeFixYOnFall)
		{
			// The player has dropped further below the camera than the original y offset. Fixed y
			// is released, the original offset restored, and any trigger still overlapping the
			// player reapplies its enter settings. If several overlap, the last one found wins.
			if(movementRef.charControllerRef.transform.position.y - transform.position.y < originalOffset.y)
			{
				fixedY = false;
				removeFixYOnFall = false;
				targetOffset = originalOffset;
				// Get triggers
				foreach (CameraTrigger trig in (CameraTrigger[])FindObjectsOfType(typeof(CameraTrigger)))
				{
					Bounds bounds = trig.collider.bounds;
					if (bounds.Intersects(movementRef.charControllerRef.collider.bounds))
						{
						fixedY = trig.fixYEnter;
						targetOffset = trig.enterOffset;
					}
				}
			}
        }

        // The camera drags toward lastGroundedPosition.y. It is only refreshed when grounded, on a
        // wall, below the offset threshold or soaring, so ordinary jumps do not pull the camera
        // up.
        if ((movementRef.IsOnGround || movementRef.IsOnWall()) || (movementRef.charControllerRef.transform.position.y - transform.position.y < targetOffset.y || movementRef.CameraShouldFollowUpwards))
        {
            lastGroundedPosition = movementRef.charControllerRef.transform.position;
        }
        // While SmoothTargetOffset runs it computes these offsets itself.
        if (!looping)
        {
            if (fixedX)
            {
                // Cancels the player's x movement so the camera stays anchored to fixedPos.x. With
                // lastSpecifiedOffset.x 0, player at 12 and fixedPos.x 10, the offset is -2.
                targetOffset.x = lastSpecifiedOffset.x - (movementRef.charControllerRef.transform.position.x - fixedPos.x);
            }

            if (fixedY)
            {
                targetOffset.y = lastSpecifiedOffset.y - (fixedPos.y - lastGroundedPosition.y);
            }
        }

        Vector3 offset = targetOffset;
        targetBlend = targetBlend + (charDirection * Time.deltaTime);
        targetBlend = Mathf.Clamp(targetBlend, -1.0f, 1.0f);
        offset.x = Mathf.Lerp(-targetOffset.x, targetOffset.x, ((targetBlend + 1.0f) / 2.0f) * Time.deltaTime);
        // The x offset follows the facing blend unless orientation is forced, x is fixed, or a
        // transition is running.
        if (!forceLeft && !forceRight && !fixedX && !looping)
        {
            offset.x = (offset.x * offsetBlend);
        }

        Vector3 camPosition = camTransform.position;
        Vector3 dragTarget = movementRef.charControllerRef.transform.position;
        dragTarget.y = lastGroundedPosition.y;
        // The gap to the target times deltaTime, scaled by the follow speeds, gives an exponential
        // approach. A gap of 10, deltaTime 0.02 and followX 5 move the camera 1 unit.
        Vector3 followStep = ((dragTarget - (camPosition + offset + currentHorizontalOffset)) * Time.deltaTime);

        // Camera will smoothly follow target but you can set the followX varible to adjust this.
        float followStepX = followStep.x * followX;

        float followYScale;
        // Falling below the offset threshold or dashing down uses its own y follow speed.
        if ((movementRef.IsFalling && movementRef.charControllerRef.transform.position.y - transform.position.y < targetOffset.y) || movementRef.IsDashingDown)
        {
            followYScale = followYFalling;
        }
        else
        {
            // Camera will smoothly follow target but you can set the followY varible to adjust this.
            followYScale = followY;
        }
        Vector3 move = new Vector3(followStepX, followStep.y * followYScale, 0);

        // If Finn is soaring:
        if (movementRef.CameraShouldFollowUpwards)
            move.y = followStep.y * followYSoaring;

        // If dashing or floating: Move the camera around target point using offset variables.
        move = move + (DashOffset() * Time.deltaTime);

        // If there is a level boundary camera:
        if (camBox != null)
            move = HandleCamConstraints(move);
        // Exposes this frame's displacement after clamping.
        moved = move;
        camTransform.position += move;
    }
    public Vector3 DashOffset()
    {
        Vector3 dashTarget = Vector3.zero;

        float curScale = dashScaleSpeed;

        if (movementRef.IsDashing && !fixedX)
        {
            dashTarget.x = dashOffset.x * charDirection;
        }

        // If Finn is floating, add float offset to camera:
        if (movementRef.IsFloating && !fixedY)
        {
            // The float offset is skipped while a trigger has changed the y offset, unless
            // allowFloatOffsetInTriggers is set.
            if (allowFloatOffsetInTriggers || wantedOffset.y == originalOffset.y)
            {
                dashTarget.y = floatOffset;
                curScale = glideScaleSpeed;
            }

        }
        // Eases toward the target each frame. glideScaleSpeed is used only when the float offset
        // is actually applied.
        currentDashOffset = Vector3.Lerp(currentDashOffset, dashTarget, curScale * Time.deltaTime);
        
        // if game is paused, then stop dash/glide offset:
        if (Time.timeScale == 0)
        {
            currentDashOffset = Vector3.zero;
        }

        return currentDashOffset;
    }


    /// <summary>
    /// Returns diff trimmed so the view's edges stay inside camBox. With min.x 0, half width 8 and
    /// cp.x 5, diff.x grows by 3 so the centre lands at 8.
    /// </summary>
    public Vector3 HandleCamConstraints(Vector3 diff)
    {
        Vector3 max = camBox.bounds.max;
        Vector3 min = camBox.bounds.min;
        Vector3 cp = transform.position + diff;

        if (cp.x - camHalfSize.x < min.x)
        {
            diff.x -= (cp.x - camHalfSize.x) - min.x;
        }
        if (cp.x + camHalfSize.x > max.x)
        {
            diff.x -= (cp.x + camHalfSize.x) - max.x;
        }

        if (cp.y - camHalfSize.y < min.y)
        {
            diff.y -= (cp.y - camHalfSize.y) - min.y;
        }
        if (cp.y + camHalfSize.y > max.y)
        {
            diff.y -= (cp.y + camHalfSize.y) - max.y;
        }
        // A box no wider or taller than the view centres the camera on that axis, overriding the
        // edge clamps above.
        if (camBox.bounds.size.x <= camHalfSize.x * 2)
        {
            diff.x = -(cp.x - camBox.bounds.center.x);
        }
        if (camBox.bounds.size.y <= camHalfSize.y * 2)
        {
            diff.y = -(cp.y - camBox.bounds.center.y);
        }
        diff.z = 0; // Make sure Z is not moved!
        return diff;
    }

    float direction, charDirection, targetBlend;
    Vector3 currentDashOffset;
    private bool looping = false;

    //Triggered by CameraTriggers. Can move camera offsets with animation curves or fixate them.
    //Has to be called before camera triggers' durations expire, to have an effect.
    public IEnumerator SmoothTargetOffset
    (Vector3 offset, float duration, AnimationCurve curve, bool fixX, bool fixY, Vector2 fixPos, bool fixToFinn)
    {
        fixedX = fixX;
        fixedY = fixY;
        fixedPos = fixPos;
        fixedToFinn = fixToFinn;
        Vector3 startOffset = targetOffset;
        Vector3 startHorizontalOffset = horizontalOffset;
        wantedOffset = offset;
        lastSpecifiedOffset = offset;
        float blend = 0;
        float time = 0;
        // Stops LateUpdate from recomputing the fixed offsets while this loop owns targetOffset.
        looping = true;
        while (time < duration)
        {
            if (fixedX)
            {
                // Same formula LateUpdate uses after the transition, so the handover causes no
                // jump.
                wantedOffset.x = lastSpecifiedOffset.x + (fixedPos.x - movementRef.charControllerRef.transform.position.x);
            }

            if (fixedY)
            {
                wantedOffset.y = lastSpecifiedOffset.y + (lastGroundedPosition.y - fixedPos.y);
            }

            horizontalOffset = Vector3.Lerp(startHorizontalOffset, fixedX ? Vector3.zero : originalHorizontalOffset, blend);
            targetOffset = Vector3.Lerp(startOffset, wantedOffset, blend);
            time += Time.deltaTime;
            // The blend is evaluated after the lerp, so the first frame still uses blend 0.
            blend = curve.Evaluate(time / duration);
            yield return 0;
        }
        looping = false;
        // Lands exactly on the target whatever the curve's final value.
        targetOffset = wantedOffset;
        if (fixedX)
        {
            horizontalOffset.x = 0;
        }
        else
        {
            horizontalOffset = originalHorizontalOffset;
        }
    }

    public void StopSmoothing()
    {
        looping = false;
        // Also stops any transition and clears looping, which a bare StopAllCoroutines would leave
        // set.
        StopAllCoroutines();
    }
    void OnDestroy()
    {
        // Clears the global pause flag when the camera is destroyed.
        PauseContainer.IsPaused = false;
    }

    /// <summary>
    /// Restores the offsets saved in Awake and drops any forced orientation or fixing before
    /// snapping to Finn.
    /// </summary>
    public void Restart()
    {
        forceRight = false;
        forceLeft = false;
        targetOffset = originalOffset;
        dashOffset = originalDashOffset;
        fixedX = fixedY = false;
        BringCameraToFinn();
    }

    private Vector3 originalHorizontalOffset;
    private Vector2 originalDashOffset;
}
