/*
 * Shows one of a character's animation child objects at a time, with a separate timed slice node
 * that can temporarily replace it. SetAnim picks a node by handle, stops walk or glide loops on
 * the shared FinnMovement instance, and leaves the fist collider on only for Dash. Slice handles
 * show a slice node in place of the current one and start a timer. ControlledUpdate counts that
 * timer down each call and, once it runs out, shows the last regular node again.
 */
using UnityEngine;

[System.Serializable]
public class AnimationHolder {

	
	
	public GameObject idle;
	public GameObject run;
	public GameObject jump;
	public GameObject fall;
	public GameObject doubleJump;
	public GameObject dash;
	public GameObject dashDown;
	public GameObject glide;
	public GameObject wallSlide;
	public GameObject slice1;
	public GameObject slice2;
	public GameObject slice3;
	public GameObject top;
	
	
	/// <summary>
	/// Slice duration, in the same units as the deltaTime passed to ControlledUpdate.
	/// </summary>
	public float sliceTime = 1;
	
	protected GameObject oldAnim;
	protected GameObject oldSliceAnim;
	protected AnimationHandle handle;
	
	/// <summary>
	/// A non-positive value means no slice is running; ControlledUpdate then re-shows oldAnim on
	/// every call.
	/// </summary>
	protected float sliceTimer = -1;
	/// <summary>
	/// Starting at Slice3 makes the first CycleSliceAnim pick Slice1, then it alternates Slice2,
	/// Slice1, Slice2; cycling never picks Slice3.
	/// </summary>
	protected AnimationHandle nextSlice = AnimationHandle.Slice3;
	protected bool isSlicing;
	
	protected GameObject currentNode;
	
	public enum AnimationHandle{
		Idle,
		Run,
		Jump,
		Fall,
		DoubleJump,
		Dash,
		DashDown,
		Glide,
		WallSlide,
		Slice1,
		Slice2,
		Slice3,
		None
	}
	
	protected AnimationHolder(){
	}
	
	public GameObject CurrentNode {
		get {
			return currentNode;
		}
	}
	
	public bool IsSlicing {
		get {
			return isSlicing;
		}
		set {
			isSlicing = value;
		}
	}
	
	
	public void Init(){
		idle.SetActiveRecursively(false);
		run.SetActiveRecursively(false);
		jump.SetActiveRecursively(false);
		fall.SetActiveRecursively(false);
		doubleJump.SetActiveRecursively(false);
		dash.SetActiveRecursively(false);
		dashDown.SetActiveRecursively(false);
		glide.SetActiveRecursively(false);
		wallSlide.SetActiveRecursively(false);
		slice1.SetActiveRecursively(false);
		slice2.SetActiveRecursively(false);
		slice3.SetActiveRecursively(false);
	}
	
	public void SetDirection(float currentlyFacing){
		// The facing value becomes the x scale of the whole rig, so -1 mirrors it horizontally and
		// 1 leaves it unmirrored.
		top.transform.localScale = new Vector3(currentlyFacing, 1, 1);
	}
	
	public AnimationHandle SetAnim(AnimationHandle newHandle){
		// Disabled up front so that only the Dash case turns it back on; every other handle,
		// slices included, leaves it off.
		FinnMovement.Instance.fistCollider.enabled = false;
		switch (newHandle){
		case AnimationHandle.Idle:{
			FinnMovement.Instance.StopWalkLoop();
			FinnMovement.Instance.StopGlideLoop();
			NodeActivation(idle);
			handle = newHandle;
		}break;
		case AnimationHandle.Run:{
			FinnMovement.Instance.StopWalkLoop();
			FinnMovement.Instance.StopGlideLoop();
			NodeActivation(run);
			handle = newHandle;
		}break;		
		case AnimationHandle.Jump:{
			FinnMovement.Instance.StopWalkLoop();
			NodeActivation(jump);
			handle = newHandle;
		}break;		
		case AnimationHandle.Fall:{
			FinnMovement.Instance.StopWalkLoop();
			FinnMovement.Instance.StopGlideLoop();
			NodeActivation(fall);
			handle = newHandle;
		}break;		
		case AnimationHandle.DoubleJump:{
			FinnMovement.Instance.StopGlideLoop();
			NodeActivation(doubleJump);
			handle = newHandle;
		}break;		
		case AnimationHandle.Dash:{
			FinnMovement.Instance.StopWalkLoop();
			FinnMovement.Instance.StopGlideLoop();
			NodeActivation(dash);
			handle = newHandle;
			FinnMovement.Instance.fistCollider.enabled = true;
		}break;		
		case AnimationHandle.DashDown:{
			FinnMovement.Instance.StopWalkLoop();
			FinnMovement.Instance.StopGlideLoop();
			NodeActivation(dashDown);
			handle = newHandle;
		}break;		
		case AnimationHandle.Glide:{
			FinnMovement.Instance.StopWalkLoop();
			NodeActivation(glide);
			handle = newHandle;
		}break;		
		case AnimationHandle.WallSlide:{
			FinnMovement.Instance.StopWalkLoop();
			FinnMovement.Instance.StopGlideLoop();
			NodeActivation(wallSlide);
			handle = newHandle;
		}break;		
		case AnimationHandle.Slice1:{
			// Slice cases leave handle unchanged, so the return value is the previous regular
			// handle and the Dash check in SliceActivation still sees it.
			SliceActivation(slice1);
		}break;		
		case AnimationHandle.Slice2:{
			SliceActivation(slice2);
		}break;		
		case AnimationHandle.Slice3:{
			SliceActivation(slice3);
		}break;

		// Hides the regular node but keeps oldAnim set, so a slice ending later shows it again.
		case AnimationHandle.None:{
			if (oldAnim != null){
				oldAnim.SetActiveRecursively(false);
			}
			handle = newHandle;
		} break;
		}
		return handle;
	}
	
	public void ControlledUpdate(float deltaTime){
		// After expiry this branch runs on every call, reactivating oldAnim and calling
		// StartAnimations again each time.
		if (sliceTimer <= 0){
			isSlicing = false;
			NodeFromSliceActivation(oldAnim);
		} else {
			sliceTimer -= deltaTime;
		}
	}
	
	public void CycleSliceAnim(){
		switch (nextSlice){
			case AnimationHandle.Slice1:{
				nextSlice = AnimationHandle.Slice2;
			}break;
			case AnimationHandle.Slice2:{
				nextSlice = AnimationHandle.Slice1;
			}break;
			case AnimationHandle.Slice3:
			default:{
				nextSlice = AnimationHandle.Slice1;
			}break;
			
		}
		SetAnim(nextSlice);
	}
	
	/// <summary>
	/// Resets the tint of the node and all its child sprites to white, but only while the character
	/// is invulnerable.
	/// </summary>
	public void RestoreAnim(GameObject anim){
		if (FinnMovement.Instance.invulnerable) {
			foreach (PackedSprite sprite in anim.GetComponents<PackedSprite>()) {
				sprite.SetColor (Color.white);
			}

			foreach (PackedSprite sprite in anim.GetComponentsInChildren<PackedSprite>()) {
				sprite.SetColor (Color.white);
			}
		}
	}
	
	protected void NodeActivation(GameObject node){
		Debug.Log("NodeActivation " + node.name);
		if (oldAnim != null){
			RestoreAnim(oldAnim);
			oldAnim.SetActiveRecursively(false);
		}
		// During a slice the new node is only recorded as oldAnim; NodeFromSliceActivation shows
		// it when the timer expires.
		if (!isSlicing){
			node.SetActiveRecursively(true);
			node.GetComponentInChildren<SpriteAnimationStarter>().StartAnimations();
		}
		oldAnim = node;
		currentNode = node;
	}
	
	protected void NodeFromSliceActivation(GameObject node){
		Debug.Log("NodeFromSliceActivation " + node.name);
		if (oldSliceAnim != null){
			RestoreAnim(oldSliceAnim);
			oldSliceAnim.SetActiveRecursively(false);
			oldSliceAnim = null;
		}
		
		// Brings back whichever regular node was last requested, even one chosen while the slice
		// was showing.
		oldAnim.SetActiveRecursively(true);
		oldAnim.GetComponentInChildren<SpriteAnimationStarter>().StartAnimations();
		currentNode = oldAnim;
	}
	
	protected void SliceActivation(GameObject node){
		Debug.Log("SliceActivation " + node.name);
		// Slices are ignored while dashing, leaving the timer and isSlicing as they were.
		if (handle == AnimationHandle.Dash || handle == AnimationHandle.DashDown){
			return;
		}
		if (oldAnim != null){
			RestoreAnim(oldAnim);
			oldAnim.SetActiveRecursively(false);
		}
		if (oldSliceAnim != null){
			RestoreAnim(oldSliceAnim);
			oldSliceAnim.SetActiveRecursively(false);
		}
		oldSliceAnim = node;
		oldSliceAnim.SetActiveRecursively(true);
		currentNode = node;
		node.GetComponentInChildren<SpriteAnimationStarter>().StartAnimations();
		isSlicing = true;
		// Restarting the timer means each new slice extends the slice state by a full sliceTime.
		sliceTimer = sliceTime;
	}
}
