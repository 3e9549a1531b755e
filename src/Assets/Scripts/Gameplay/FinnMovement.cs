/*
 * Runs a touch-driven state machine for the player character: swipes and taps set horizontal and
 * vertical speeds and a set of state flags, and Update turns those into CharacterController
 * movement each frame. OnTouchBegin, OnTouchMove, OnTouchEnd and SliceInto receive touches;
 * FinnTouchMove sorts each swipe into an InputDirection through FindInputDirection and starts
 * runs, dashes, jumps, double jumps, glides, dash-downs and wall jumps. Update applies gravity and
 * speed caps, times the dash, moves through SetFlags and reacts to the floor, wall and ceiling
 * contacts that HitCollider records during the move. Public entry points such as Bounce, FanBlow,
 * TakeDamage, GrabbedBySpider, Skydive and MakeLumpy change the same fields from outside. Health
 * goes to GUIHandler, and collected items are added to PersistantData.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Stores the whole movement state in fields instead of separate state objects, so every entry
/// point must leave the flag combinations consistent, for example clearing isDashing together with
/// dashScale and dashCounter.
/// </summary>
public class FinnMovement : Touchable 
{
	// StateOOOOO
	bool hasInput = true;
	float timeScale = 1;
	
	// Constant Variables
	public float runSpeed = 20;       // What is it
	public float jumpSpeed = 20;      // going to be
	public float gravity = -30;       // when i grow up?
	public float holdTime = 0.25f;    // Time to wait before gliding
	public float fallAnimTreshold = 10;  // Velocity to trigger the fall animation
	public float slideVelocity = -10f; // Velocity down while wall sliding
	public float glideVelocity = -15f; // Velocity down while floating
	public float dashTime = 1;        // How long does the dash last?
	public float dashSpeedScale = 1.5f; // Multiplier of run-speed
	public float dashDownSpeed = -70; // Speed down during dash down
	public float dashDownGravity = 2; // Gravity during dash down
	public float maxDashDownSpeed = 140; // Speed down during dash down
	public Vector2 damageJump = new Vector2(50, 50); // hor and vert jump values when taking damage
	public bool inputWhenHurt = true;
	/// <summary>
	/// Swipe distance in touch-position units: FinnTouchMove needs 1.5 times this before it reads a
	/// direction, and OnTouchMove hands the touch to slicing after 1 times this.
	/// </summary>
	public float touchDiff = 0.09f;
	/// <summary>
	/// Grace period in seconds after leaving the ground during which a ground jump is still
	/// allowed, checked against timeSinceGround.
	/// </summary>
	public float jumpAfterLedgeTimer = 1;
	/// <summary>
	/// Lowest vertical speed gravity may reach, except while dashing down; EndSkydive also starts
	/// the fall at this speed.
	/// </summary>
	public float fallVelocityCap = -130;
	/// <summary>
	/// Scale on fan force unless the character is gliding and the fan does not detach.
	/// </summary>
	public float fanNoGlideMultiplier = 0.2f;
	public float invincibilityTime;
	/// <summary>
	/// An airborne side contact grabs the wall only when vertical is below this value, or when
	/// dashing, fan-blown or hurt.
	/// </summary>
	public float wallHugThreshold;
	
	[HideInInspector]
	public float currentlyFacing = 1;
	/// <summary>
	/// Multiplies horizontal in the final movement; 1 outside a dash, and recomputed from
	/// dashSpeedCurve every frame of a dash.
	/// </summary>
	float dashScale = 1;
	public CharacterController		charControllerRef;
	public PackedSprite sprite;
	public WallSlider wallSlider;
	
	// Runtime variables
	Vector3 startPos;
	float horizontal;
	/// <summary>
	/// Remembered running speed, restored as horizontal on landing; when on a wall it points into
	/// the wall, so its sign shows which side the wall is on.
	/// </summary>
	float wasHorizontal;
	float vertical;
	/// <summary>
	/// Grows only while OnTouchMove events stay under the swipe threshold; OnTouchEnd treats a
	/// positive value with no direction as a tap.
	/// </summary>
	float holdTimer;
	/// <summary>
	/// Seconds left in the current dash; the dash ends in Update when it reaches zero.
	/// </summary>
	float dashCounter;
	bool isJumping = false;
	bool onGround = false;
	bool onWall = false;
	bool byWall = false;
	bool byBreakable = false;
	bool isFloating = false;
	bool isDashing = false;
	/// <summary>
	/// Limits the air dash to one per airtime; cleared on landing and on wall grab.
	/// </summary>
	bool hasDashed = false;
	bool isDashingDown = false;
	/// <summary>
	/// Marks the double jump as used; landing, wall grab, Bounce and spider escape restore it.
	/// </summary>
	bool hasJumped = false;
	bool againstWall = false;
	bool isStuck = false;
	/// <summary>
	/// True once the fall state has begun; any collision clears it, and several swipe branches
	/// allow a double jump only while it is set.
	/// </summary>
	bool startedFall = true;
	bool camFollowsUpwards = false;
	bool takingDamage = false;
	bool onIce = false;
	bool lumpy = false;
	bool climbingCorner = false;
	/// <summary>
	/// Counts down while lumpy; at zero Update resets the level.
	/// </summary>
	float lumpyTimer = 0.0f;
	public float lumpyTime = 10.0f;
	/// <summary>
	/// Seconds since the last floor contact, added to every frame and zeroed on floor contact;
	/// compared with jumpAfterLedgeTimer.
	/// </summary>
	float timeSinceGround = 0;
	bool grabbedBySpider = false;
	Transform spiderGrabbingMe = null;
	bool skydiving = false;
	public float skydiveGlideSpeed = 1;
	public float skydiveDashSpeed = -1;
	/// <summary>
	/// Factor on gravity taken from gravityCurve by current vertical speed; 1 while dashing.
	/// </summary>
	protected float gravityScale = 1;
	
	public bool StandsByWall { get { return byWall; } }
	public bool IsSkydiving { get { return skydiving; } }
	
	int health;
	public int Health
	{
		get { return health; }
		set { health = value; }
	}

	bool wasOnGround;
	/// <summary>
	/// wall, floor and ceiling hold only the contacts of the latest SetFlags move and are cleared
	/// before it; the last* fields keep the most recent contact of each kind.
	/// </summary>
	Collider wall,floor,ceiling,lastWall,lastFloor,lastCeiling;
	/// <summary>
	/// +1 when the touched wall is on the right (its normal points left), -1 otherwise.
	/// </summary>
	int wallDirection = 1;
	
	/// <summary>
	/// Number of too-steep floor hits during the current move; SetFlags handles the first one and
	/// resets the count.
	/// </summary>
	int slips = 0; 
	ControllerColliderHit slipHit;
	/// <summary>
	/// Maximum angle in degrees between a hit normal and up for the hit to count as floor while
	/// standing still or falling.
	/// </summary>
	public float slipLimit = 40;
	
	// slice jump
	bool blown = false;
	public SphereCollider fistCollider;
	
	// Control variables
	float glideHorizontal = 0;
	public int CollectedCandy { get; set; }
	public int CollectedDiamond { get; set; }
	public int CollectedFruit { get; set; }
	public int CollectedMetal { get; set; }
	public int CollectedSoulless { get; set; }
	InputDirection	iDir;
	public AnimationCurve invincibilityBlinkCurve;
	public Color damageColor;
	public Color standardColor;
	
	public bool eightWayControl = false;
	
	public float floatAcc;   				// Glide forward/back accelleration
	
	/// <summary>
	/// Clip set passed to SoundPlayer; begin is an array and is played whole at Start.
	/// </summary>
	[System.Serializable]
	public class Sounds
	{
		public AudioClip[] begin;
		public AudioClip land;
		public AudioClip jump;
		public AudioClip walk;
		public AudioClip wallHug;
		public AudioClip doubleJump;
		public AudioClip helicopter;
		public AudioClip dash;
		public AudioClip dashDown;
		public AudioClip dashYeah;
		public AudioClip dashDownYeah;
		public AudioClip bounce;
		public AudioClip damage;
		public AudioClip death;
		public AudioClip fall;
		public AudioClip stickyLand;
	}
	public Sounds sounds;
	//sticky ground
	public ParticleSystem stickyParticles;
	//stomp
	public ParticleSystem stompParticles;
	
	// animations
	public AnimationHolder animHolder;
	
	/// <summary>
	/// Many air swipes only act while vertical is below this, so they cannot double jump at the
	/// start of a rising jump.
	/// </summary>
	public float doubleJumpThreshold = 0.0f;
	/// <summary>
	/// Sampled across its full key range by the ratio of current vertical speed to jumpSpeed to get
	/// gravityScale.
	/// </summary>
	public AnimationCurve gravityCurve;
	
	public ParticleSystem jumpParticles;
	
	Vector3 visualPos;
	Vector3 visualScale;
	
	// Static control
	GameObject controlNode;
	
	// Moving control
	GameObject idleNode;
	
	// Visual control
	public GameObject controlVisual;
	public AnimationCurve dashSpeedCurve;
	
	bool oldFloorExists = false;
	bool forbiddenInputFromAbove = false;
	
	/// <summary>
	/// Last accepted swipe vector; a new swipe within 45 degrees of it is ignored, and touch end or
	/// mouse release clears it.
	/// </summary>
	Vector3 lastDiff = new Vector3(0,0,0);
	bool isSkydiveDashingDown = false;
	
	bool strongInput = false;
	
	/// <summary>
	/// Facing used by the next Up double jump, +1 or -1, set by FindInputDirection so a slightly
	/// backward up-swipe can turn the character around.
	/// </summary>
	int upInputDirection;
	/// <summary>
	/// Horizontal part of an up-swipe, measured against the facing, that must be passed backwards
	/// before the up double jump reverses direction.
	/// </summary>
	public float backJumpThreshold = 0.025f;
	public bool invulnerable = false;

	float iPadScale = 1.5f;
	
	public Material visualStandard;
	public Material visualArrow;
	
	Vector3 floorPos;
	Vector3 oldFloorPos;
	
	public bool		staticControlEnabled;
    public float hardInputThreshold = 3.0f; 	// Determines if input should be hard from above when stuck
	
	/// <summary>
	/// Length in seconds of the Bump arrow animation.
	/// </summary>
	float duration = 0.3f;
	float length = 5f;
	
	//utility
	public Vector2 lastSliceDirection = new Vector2(0, 0);
	
	
	// shadow
	public GameObject shadowObject;
	
#region Properties
	/// <summary>
	/// Gets the direction Finn is facing
	/// </summary>
	/// <value>
	/// The direction.
	/// Returns 1 when facing to the right, -1 when facing to the left, and 0 when staying still
	/// </value>
	public float Direction {
	// Gives currentlyFacing only while horizontal speed is above 0.1 in size, and 0 when standing.
	get {
		return Mathf.Abs(horizontal) > 0.1f ? currentlyFacing : 0;
	}
	}
	
	// Is dashing?
	public bool Dashing {
	get {
		return isDashing || isDashingDown;
	}
	}
	
	public bool IsOnGround {
	get {
		return onGround;
	}
	}
	
	public bool IsFloating {
	get {
		return isFloating;
	}
	}
	
	public bool IsIdle {
	get {
		// Takes dashScale into account, so a dash counts as moving even when it is computed from a
		// small horizontal value.
		return (Mathf.Abs(horizontal*dashScale) < 0.1f);
	}
	}
	
	public bool IsDashing {
	get {
		return isDashing;
	}
	}
	
	public bool IsDashingDown {
	get {
		return isDashingDown;
	}
	}
	
	public bool IsFalling {
	get {
		return startedFall;
	}
	}
	
	public bool CameraShouldFollowUpwards {
	get {
		return camFollowsUpwards;
	}
	}
	
	public bool CanBeHurt {
	get {
		return !takingDamage && !invulnerable;
	}
	}
	
	public bool IsLumpy {
	get {
		return lumpy;
	}
	}
	
	
	public bool HasInput {
	get {
		return hasInput;
	}
	set {
		hasInput = value;
	}
	}
	
	public bool HasBeenHurtOnLevel { get; set; }
	public bool AngeredGhostOnLevel { get; set; }
	
	public bool hasJumpedEver { get; set; }
	public bool hasDoubleJumpedEver { get; set; }
	public bool hasDashedEver { get; set; }
	public bool hasDashedDownEver { get; set; }
	public bool hasStoppedEver { get; set; }
	public bool hasFloatedEver { get; set; }
#endregion
	private static FinnMovement instance = null;
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it points to the most recently awakened instance
	/// until that one is destroyed.
	/// </summary>
	public static FinnMovement Instance 
	{
		get 
		{
			return instance;
		}
	}
	
#region Engine Functions
	
	/// <summary>
	/// Finds the static control node and the idle node by scene path, then places this object and
	/// caches the control visual's rest pose for Bump.
	/// </summary>
	void Awake()
	{
		controlNode = GameObject.Find("ControlNode");
		idleNode = GameObject.Find("Finn2/Idle");
		if(!controlNode || !idleNode)
		{
			Debug.LogWarning(controlNode + " | " + idleNode + " null");	
		}
		
		// Any nonzero OptionsControl enables the fixed on-screen control; 1 anchors it to the left
		// edge, and any other nonzero value anchors it right and mirrors its x offset.
		staticControlEnabled = SettingsContainer.OptionsControl!=0;
		
		if(staticControlEnabled)
		{
			if(controlNode != null)
			{
				Vector3 scale = Vector3.one;
				EZScreenPlacement p = controlNode.transform.parent.GetComponent<EZScreenPlacement>();
				if(p)
				{
					if(SettingsContainer.OptionsControl == 1)
					{
						p.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_LEFT;
						Debug.Log("OptionsControl "+SettingsContainer.OptionsControl+" should be left "+p.relativeTo.horizontal);
					}
					else
					{
						p.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_RIGHT;
						scale.x = -scale.x;
						Debug.Log("OptionsControl "+SettingsContainer.OptionsControl+" should be right "+p.relativeTo.horizontal);
					}
				}
				transform.parent = controlNode.transform.parent;
				// Scaling by the mirrored vector flips the control node's local x offset for the
				// right-side layout, so it sits the same distance in from the other edge.
				transform.localPosition = Vector3.Scale(controlNode.transform.localPosition, scale);
			}
			controlVisual.active = true;
		}
		else
		{
			controlVisual.active = false;
		}
		
		// Bump returns the visual to these values after each animation, so they must be cached
		// after placement.
		visualPos = controlVisual.transform.localPosition;
		visualScale = controlVisual.transform.localScale;
		
		instance = this;
	}
	
	/// <summary>
	/// Applies a changed control option at runtime; unlike Awake it does not re-anchor or mirror,
	/// and turning static control off moves this object onto the idle node's parent at zero offset.
	/// </summary>
	public void ChangeControlsMethod()
	{
		staticControlEnabled = SettingsContainer.OptionsControl!=0;
		
		if(staticControlEnabled)
		{
			if(controlNode != null)
			{				
				transform.parent = controlNode.transform.parent;
				transform.localPosition = controlNode.transform.localPosition;
			}
			controlVisual.active = true;
		}
		else
		{
			if(idleNode != null)
			{				
				transform.parent = idleNode.transform.parent;
				transform.localPosition = Vector3.zero;
			}
			controlVisual.active = false;
		}
		// Static control shows the visual at 30 percent alpha; free control hides it fully.
		controlVisual.renderer.material.color = staticControlEnabled ? new Color(1,1,1,0.3f) : new Color(1,1,1,0.0f);
		
		visualPos = controlVisual.transform.localPosition;
		visualScale = controlVisual.transform.localScale;
	}
	
	// Use this for initialization
	void Start () {
		// Health starts at GUIHandler's life count, then the character is placed at the initial
		// spawn and the camera jumps to it.
		Health = GUIHandler.Instance.NumberOfLives;
		GUIHandler.Instance.SetLives(Health);
		SoundPlayer.CreateSourceAtPoint(sounds.begin, transform, false);
		charControllerRef.transform.position = RespawnHandling.Instance.GetInitialSpawn();
		CamFollow c = (CamFollow)FindObjectOfType(typeof(CamFollow));
		c.BringCameraToFinn();
		// Unparenting the jump particles keeps each burst where it was emitted instead of
		// following the character.
		jumpParticles.transform.parent = null;
		foreach(PackedSprite s in transform.parent.GetComponentsInChildren<PackedSprite>())
		{
			s.SetColor(standardColor);
		}
		animHolder.Init();
		animHolder.SetAnim(AnimationHolder.AnimationHandle.Fall);
		ClearCollected();
		GUIHandler.Instance.GameIsRunning = true;
		HasBeenHurtOnLevel = false;
		AngeredGhostOnLevel = false;
	}
	
	// Update is called once per frame
	void Update () 
	{
		
		// Forces z to zero every frame so movement stays in the 2D plane.
		charControllerRef.transform.position = Vector3.Scale(charControllerRef.transform.position, new Vector3(1, 1, 0));
		
		if(Input.GetKeyDown(KeyCode.Z))
		{
			Time.timeScale = 3f;
		}
		else if(Input.GetKeyUp(KeyCode.Z))
		{
			Time.timeScale = 1f;
		}
		
		if(Input.GetKeyDown(KeyCode.I))
		{
			invulnerable = !invulnerable;
		}
		
		// J resets and saves currency and gives the level fixed collected counts.
		if(Input.GetKeyDown(KeyCode.J))
		{
			PersistantData.Instance.ResetCurrency();
			PersistantData.Instance.Write();
			CollectedDiamond = 32;
			CollectedFruit = 16;
			CollectedMetal = 8;
			CollectedCandy = 4;
			CollectedSoulless = 2;
		}
		
		if(Input.GetKeyDown(KeyCode.S))
		{
			
			IngameButtonCallbacks b = FindObjectOfType(typeof(IngameButtonCallbacks)) as IngameButtonCallbacks;
			if(b)
			{
				Debug.Log("FinnMovement.Update() will call PauseButton()");
				b.PauseButton();
			}
		}
		
		// Any finished touch or mouse release clears lastDiff, so the next swipe is accepted even
		// in the same direction.
		foreach(Touch t in Input.touches)
		{
			if(t.phase == TouchPhase.Ended)
			{
				lastDiff = Vector3.zero;
			}
		}
		
		if(Input.GetMouseButtonUp(0))
		{
			lastDiff = Vector3.zero;
		}
		
		
		
		float dt = Time.deltaTime;
		
		// A disabled controller (as in GameOver) stops movement here, after the keyboard keys
		// above have been handled.
		if(!charControllerRef.enabled)
		{
			return;
		}
		
		// Pausing sets dt to zero, so gravity, timers and the final move all scale to nothing
		// while the flags stay as they are.
		if(PauseContainer.IsPaused)
		{
			dt = 0;
		}
		
		// OVERRIDE CONTROLS
		if(grabbedBySpider)
		{
			// While grabbed, the character hangs spiderOffset below the spider along its up axis,
			// and nothing else in Update runs.
			charControllerRef.transform.position = spiderGrabbingMe.position-spiderGrabbingMe.up*spiderOffset;
			return;
		}
		else if(skydiving)
		{
			// During a skydive glideHorizontal is reused as an eased vertical speed toward
			// vertical, and only y movement is applied.
			glideHorizontal = Mathf.Lerp(glideHorizontal, vertical, Time.deltaTime*floatAcc);
			charControllerRef.Move(new Vector3(0, glideHorizontal, 0)*Time.deltaTime);
			if(animHolder.IsSlicing)
			{
				animHolder.ControlledUpdate(dt);
			}
			return;
		}

		// VELOCITY CHECKS

		// Sets constant downward velocity when mid-air
		if(!isDashing)
		{
			// t is the time of the curve's last key, so the curve is read at zero speed at its
			// start and at jumpSpeed at its end; for example jumpSpeed 20, vertical -10 and last
			// key at 1 samples the curve at 0.5.
			float t = gravityCurve.keys[gravityCurve.keys.Length-1].time;
			gravityScale = gravityCurve.Evaluate(t*(Mathf.Abs(vertical)/Mathf.Abs(jumpSpeed)));
		}
		else
		{
			gravityScale = 1;
		}

		if(!isDashing)
		{
			// Gravity integrates into vertical: gravity -30, gravityScale 1 and dt 0.02 subtract
			// 0.6 per frame.
			vertical += gravity*gravityScale*dt;
			// The fall cap is skipped during dash-down so the stomp can fall faster than
			// fallVelocityCap.
			if(!isDashingDown && vertical < fallVelocityCap)
			{
				vertical = fallVelocityCap;
			}
		}
		else
		{
			// Dash progress runs from 0 at the start to 1 at the end; with dashSpeedScale 1.5 and
			// a curve value of 1 horizontal speed is multiplied by 2.5, and a curve value of 0
			// leaves it at 1.
			dashScale = dashSpeedScale*dashSpeedCurve.Evaluate((dashTime-dashCounter)/dashTime)+1;
		}
		
		// Until the fall speed reaches maxDashDownSpeed, dashDownGravity is added on top of
		// regular gravity every second of a dash-down.
		if(isDashingDown && vertical > -maxDashDownSpeed)
		{
			vertical += dashDownGravity*dt;
			hasDashedDownEver = true;
		}
		if(isJumping)
		{
			hasJumpedEver = true;
		}
		if(hasJumped)
		{
			hasDoubleJumpedEver = true;
		}

	
		// Are we on a wall ?
		if(onWall)
		{
			// A wall limits the fall to slideVelocity; slower falls and upward motion are left
			// alone.
			if(vertical < slideVelocity)
			{
				vertical = slideVelocity;
			}
			// A Sticky wall holds the character still on it, except while popping over a corner.
			if(lastWall != null && slideVelocity < 0 && lastWall.tag == "Sticky" && !climbingCorner)
			{
				vertical = 0;
			}
			startedFall = false;
		}
		// Are we gliding?
		else if(isFloating && vertical < glideVelocity && !isDashingDown)
		{
			hasFloatedEver = true;
			vertical  = glideVelocity;
			// While gliding, the glide speed eases toward horizontal at a rate of floatAcc per
			// second instead of jumping to it.
			glideHorizontal = Mathf.Lerp(glideHorizontal, horizontal, Time.deltaTime*floatAcc);
			startedFall = false;
		}
		// Should we play the fall animation?
		else if(!isDashingDown && !isFloating && !startedFall && vertical < fallAnimTreshold && !onGround)
		{
			// The fall animation starts once vertical drops below fallAnimTreshold in the air, and
			// the camera stops following upward.
			startedFall = true;
			animHolder.SetAnim(AnimationHolder.AnimationHandle.Fall);
			camFollowsUpwards = false;
		}
		
		
		// Are we dashing?
		if(isDashing)
		{
			hasDashedEver = true;
			// The dash counts down in game time; on reaching zero every dash field is reset to
			// normal running.
			dashCounter -= dt;
			startedFall = false;
			if(dashCounter <= 0)
			{
				Debug.Log("Dash reset.");
				animHolder.SetAnim(AnimationHolder.AnimationHandle.Fall);
				isDashing = false;
				startedFall = true;
				camFollowsUpwards = false;
				dashScale = 1;
			}
		}
			
		// Calculate final?
		Vector3 finalMovement = new Vector3(horizontal*dashScale, vertical, 0);
		
		// While gliding the eased glide speed replaces horizontal, except in a frame when a fan
		// has pushed the character.
		if(isFloating && !blown)
		{
			finalMovement.x = glideHorizontal;
		}
		
		// SetFlags performs the move and returns contact flags built from the fields HitCollider
		// filled during it.
		CollisionFlags cFlags = SetFlags(finalMovement*dt);
		
		// Snaps the character down to keep contact on slopes and steps: it must have been walking
		// normally with no floor contact this move, and a Collision-layer surface must lie within
		// 10 units below its feet.
		if(		(cFlags & CollisionFlags.Below)==0
			&&	(finalMovement != Vector3.zero)
			&&	!onWall
			&&	!IsOnGround
			&&	!startedFall
			&&	!isJumping
			&&	!IsDashingDown
			&&	!isDashing
			&&	!isFloating
			&&	!takingDamage
			&&	animHolder.CurrentNode != animHolder.fall
			&& Physics.Raycast((Vector3)(Vector2)charControllerRef.transform.position+new Vector3(0, -charControllerRef.height/2, 0), Vector3.down, 10, 1<<LayerMask.NameToLayer("Collision")))
		{	
			// Pushes down by 700 times the frame time (14 units at 0.02 s); setting onGround first
			// keeps the landing branch below from replaying landing effects.
			cFlags = SetFlags(new Vector3(0, -Time.deltaTime*700, 0));
			startedFall = true;
			onGround = true;
		}
		
		// Any contact, including walls and ceilings, ends the fall state.
		if(cFlags != CollisionFlags.None)
		{
			startedFall = false;
		}
		
		// Every frame adds to timeSinceGround before the floor check below resets it, so it stays
		// at zero while grounded.
		timeSinceGround += dt;
		// Did we hit the ground
		if((cFlags & CollisionFlags.Below) != 0)
		{
			// A dash-down onto a Breakable floor skips the landing so the stomp keeps going;
			// timeSinceGround is still reset.
			if(floor.tag != "Breakable" || !isDashingDown)
			{
				if(!onGround)
				{
					// First contact restores the remembered run speed, so running continues after
					// a jump; idle or run animation is chosen from it.
					horizontal = wasHorizontal;
					if(!isDashing)
					{
						SoundPlayer.CreateSourceAtPoint(sounds.land, transform, false);
						if(Mathf.Abs(horizontal) < 0.1f)
						{
							animHolder.SetAnim(AnimationHolder.AnimationHandle.Idle);
						}
						else
						{
							animHolder.SetAnim(AnimationHolder.AnimationHandle.Run);
							SoundPlayer.CreateSourceAtPoint(sounds.walk, transform, true);
						}
					}
					if(isDashingDown)
					{
						stompParticles.Play();
						SoundPlayer.CreateSourceAtPoint(sounds.dashDown, transform, false);
					}
				}
				vertical = 0;
				isJumping = false;
				hasJumped = false;
				onGround = true;
				climbingCorner = false;
				onWall = false;
				SoundPlayer.StopLoop(transform, sounds.wallHug);
				hasDashed = false;
				isDashingDown = false;
				isFloating = false;
				
				// Knockback ends on landing: the character stops and can be hurt again.
				if(takingDamage)
				{
					animHolder.SetAnim(AnimationHolder.AnimationHandle.Idle);
					horizontal = wasHorizontal = 0;
					takingDamage = false;
				}
			}
			// Resetting here, outside the Breakable check, lets a ground jump fire right after
			// stomping onto a breakable floor.
			timeSinceGround = 0;
		}
		else if(!isDashing)
		{
			// Losing floor contact only leaves the ground when not dashing; during a dash SetFlags
			// keeps the floor through its downward raycast.
			onGround = false;
			byWall = false;
			byBreakable = false;
		}

		
		// Have we hit a wall
		if((cFlags & CollisionFlags.Sides) != 0)
		{
			// An airborne side hit becomes a wall grab only if falling slowly enough (or dashing,
			// blown or hurt), the wall is not NoWallSlide, and the character faces it unless hurt.
			if(!onWall && !onGround)
			{
				// Keeps the character from grabbing walls while rising quickly past them.
				if(vertical < wallHugThreshold || isDashing || blown || takingDamage)
				{
					// A Breakable wall is not grabbed during a dash, so the dash can go through
					// it.
					if(wall.tag != "NoWallSlide" && (wallDirection == currentlyFacing || takingDamage))
					{
						if(wall.tag != "Breakable" || !isDashing)
						{
							animHolder.SetAnim(AnimationHolder.AnimationHandle.WallSlide);
							horizontal = 0;
							isJumping = false;
							hasJumped = false;
							hasDashed = false;
							onWall = true;
							
							// If nothing blocks the upper part of the body toward the wall, the
							// character is at a ledge top and jumps over it at half jump speed
							// instead of sliding.
							if(JustBelowCorner())
							{
								// Running speed toward the wall carries the character onto the
								// ledge; climbingCorner keeps a Sticky wall from holding it.
								horizontal = wasHorizontal = runSpeed*wallDirection;
								climbingCorner = true;
								vertical = jumpSpeed/2;
								hasJumped = true;
								isJumping = true;
								startedFall = false;
								
								animHolder.SetAnim(AnimationHolder.AnimationHandle.DoubleJump);
							}
							else
							{
								climbingCorner = false;
								if(wall.tag == "Sticky")
								{
									stickyParticles.transform.forward = new Vector3(wallDirection, 0, 0) + Vector3.up;
									stickyParticles.Play();
									SoundPlayer.CreateSourceAtPoint(sounds.stickyLand, transform, false);
								}
								
								isFloating = false;
								isDashingDown = false;
								currentlyFacing = wallDirection;
								SoundPlayer.CreateSourceAtPoint(sounds.wallHug, transform, true);
								// wasHorizontal points into the wall so the later wall-jump
								// branches can tell which way is away from it.
								wasHorizontal = wallDirection * runSpeed;
								animHolder.SetDirection(currentlyFacing);
							}
							
							if(takingDamage)
							{
								takingDamage = false;
							}
							
							if(isDashing)
							{
								// Halt dash
								dashCounter = 0;
								isDashing = false;
								dashScale = 1;
							}
						}
					}
				}
			}
			else if(!onWall && onGround && Mathf.Sign(horizontal) == wallDirection)
			{
				// Running into a wall on the ground stops the run and marks byWall so the next
				// swipe toward the wall does not restart it; Breakable walls are passed through
				// while dashing.
				if(wall.tag != "Breakable" || !isDashing)
				{
					if(horizontal != 0)
					{
						animHolder.SetAnim(AnimationHolder.AnimationHandle.Idle);
						horizontal = 0;
					}
					// byBreakable lets a swipe toward a Breakable wall still start a run or dash
					// into it.
					byWall = true;
					if(wall.tag == "Breakable")
					{
						byBreakable = true;
					}
					if(isDashing)
					{
						// Halt dash
						dashCounter = 0;
						isDashing = false;
						dashScale = 1;
					}
					isFloating = false;
				}
			}
		}
		
		// Have we hit our head?
		if((cFlags & CollisionFlags.Above) != 0)
		{
			// Only upward speed is cancelled by a ceiling, so falling is unaffected.
			if(vertical > 0)
			{
				vertical = 0;
			}
		}
		
		
		
		if(onWall)
		{
			// The wall state is checked again each frame against wallSlider; sliding off clears
			// the remembered direction so landing does not resume running into the wall.
			onWall = IsOnWall();
			if(!onWall)
			{
				wasHorizontal = 0;
			}
		}
		
		if(lumpy)
		{
			// Lumpy state stops downward speed, re-arms the double jump each frame and makes the
			// camera follow upward, except during dashes; when the timer runs out the level
			// resets.
			lumpyTimer -= dt;
			if(!Dashing)
			{
				// Only downward speed is removed, so upward speed from jumps still applies.
				vertical = Mathf.Max(vertical, 0);
				hasJumped = false;
				camFollowsUpwards = true;
			}
			if(lumpyTimer <= 0)
			{
				RespawnHandling.Instance.ResetLevel(this.transform.position, false);
			}
		}

		if(animHolder.IsSlicing)
		{
			animHolder.ControlledUpdate(dt);
		}

		wasOnGround = IsOnGround;
		
		// The fan flag lasts one frame; FanBlow must be called every frame to keep its effect on
		// gliding and wall grabs.
		blown = false;
	}
	
	/// <summary>
	/// Places the shadow object on the nearest Collision-layer surface under the character by
	/// sphere-casting down.
	/// </summary>
	void LateUpdate()
	{
		float radius = 5;
		Vector3 finnPosition = charControllerRef.transform.position;
		Ray finnRay = new Ray(finnPosition, Vector3.down);

		int layerMask = 1 << LayerMask.NameToLayer("Collision");

		RaycastHit hit;
		// A sphere of radius 5 is cast up to 200 units down, so the shadow also finds ground under
		// narrow gaps.
		if(Physics.SphereCast(finnRay, radius, out hit, 200, layerMask))
		{
			if(shadowObject)
			{
				// hit.distance is how far the sphere centre travelled, so adding the radius gives
				// the contact depth: a distance of 12 puts the shadow 17 units below.
				shadowObject.transform.position = finnPosition+(hit.distance+radius)*Vector3.down;
			}
		}
		else if(shadowObject)
		{
			// With no ground within range the shadow is parked 200 units below, out of view.
			shadowObject.transform.position = finnPosition+Vector3.down*200;
		}
	}
	
#endregion
	
	/// <summary>
	/// Clears the static instance so Instance does not keep pointing to a destroyed object.
	/// </summary>
	void OnDestroy()
	{
		instance = null;
	}

	/// <summary>
	/// Touched alpha is 0.6 with static control and 0.3 without; untouched is 0.3 and fully
	/// transparent.
	/// </summary>
	void HighlightVisual(bool highlight)
	{
		if(highlight)
		{
			controlVisual.renderer.material.color = staticControlEnabled ? new Color(1,1,1,0.6f) : new Color(1,1,1,0.3f);
		}
		else
		{
			controlVisual.renderer.material.color = staticControlEnabled ? new Color(1,1,1,0.3f) : new Color(1,1,1,0.0f);
		}
	}
	
	/// <summary>
	/// A new touch starts a fresh gesture: origin, direction and hold time all reset.
	/// </summary>
	public override void OnTouchBegin(InputHandler.TouchInfo touchRef)
	{
		if(!hasInput)
			return;
		
		HighlightVisual(true);
		
		base.OnTouchBegin(touchRef);
		// All later distances for this gesture are measured from startPos.
		startPos = touchRef.Position;
		iDir = InputDirection.None;
		holdTimer = 0;
	}
	
	
	/// <summary>
	/// On release, a short movement is first given one more chance as a swipe, otherwise a tap can
	/// stop, glide or cancel states.
	/// </summary>
	public override void OnTouchEnd(InputHandler.TouchInfo touchRef)
	{
		if(!hasInput)
			return;
		
		base.OnTouchEnd(touchRef);
		
		HighlightVisual(false);
		
		// iPad check for distance.
		float timesBigger = 3;
		// Travel above a third of touchDiff is tried as a smaller swipe; the method returns here
		// in either case, so the tap handling and the resets at the end are skipped.
		if(Vector3.Distance(touchRef.Position, startPos) > touchDiff/timesBigger)
		{
			// Dividing touchDiff by 3 for one call lowers FinnTouchMove's threshold to half the
			// normal touchDiff: with 0.09 it needs travel above 0.045 instead of 0.135; the value
			// is restored right after.
			touchDiff /= timesBigger;
			FinnTouchMove(touchRef);
			touchDiff *= timesBigger;	
			return;
		}
		if(grabbedBySpider || (takingDamage && !inputWhenHurt))
		{
			return;
		}
		
		if(skydiving)
		{
			// During a skydive a tap toggles between gliding (slow rise at skydiveGlideSpeed) and
			// falling.
			if(iDir == InputDirection.None)
			{
				StopCoroutine("Bump");
				StartCoroutine("Bump", iDir);
				if(isFloating || isSkydiveDashingDown)
				{
					animHolder.SetAnim(AnimationHolder.AnimationHandle.Fall);
					vertical = 0;
					isFloating = false;
					isSkydiveDashingDown = false;
					startedFall = true;
				}
				else
				{
					animHolder.SetAnim(AnimationHolder.AnimationHandle.Glide);
					SoundPlayer.CreateSourceAtPoint(sounds.helicopter, transform, true);
					vertical = skydiveGlideSpeed;
					isFloating = true;
					glideHorizontal = horizontal;
				}
			}
			return;	
		}
		
		// holdTimer only grows in FinnTouchMove calls below the swipe threshold, so a tap needs at
		// least one such move event and no recognised direction.
		if(holdTimer > 0 && iDir == InputDirection.None)
		{	
			StopCoroutine("Bump");
			StartCoroutine("Bump", iDir);	
			
			if(onGround)
			{
				// A tap on the ground stops running unless on ice, and also ends a ground dash.
				if(!onIce)
				{
					if(Mathf.Abs(horizontal) > 0.1f)
					{
						animHolder.SetAnim(AnimationHolder.AnimationHandle.Idle);
					}
					horizontal = 0;
					wasHorizontal = horizontal;
					hasStoppedEver = true;
					if(isDashing)
					{
						isDashing = false;
						dashScale = 1;
						dashCounter = 0;
					}
				}
			}
			// Detect in air control
			else if(!onWall)
			{
				// In the air a tap starts a glide, ends a glide, or turns a dash-down into a
				// glide.
				if(!isFloating && !isDashingDown)
				{
					animHolder.SetAnim(AnimationHolder.AnimationHandle.Glide);
					SoundPlayer.CreateSourceAtPoint(sounds.helicopter, transform, true);
					isFloating = true;
					glideHorizontal = horizontal;
					if(isDashing)
					{
						isDashing = false;
						dashScale = 1;
						dashCounter = 0;
					}
				}
				else if(isFloating)
				{
					isFloating = false;
					startedFall = true;
					animHolder.SetAnim(AnimationHolder.AnimationHandle.Fall);
					SoundPlayer.StopLoop(transform, sounds.helicopter);
				}
				else
				{
					// Turning a dash-down into a glide spends the double jump and stops vertical
					// motion.
					animHolder.SetAnim(AnimationHolder.AnimationHandle.Glide);
					SoundPlayer.CreateSourceAtPoint(sounds.helicopter, transform, true);
					isFloating = true;
					isDashingDown = false;
					hasJumped = true;
					vertical = 0;
				}
			}
		}
		
		// Reset so the next touch starts with no direction, no hold time and no capture flag.
		iDir = InputDirection.None;
		holdTimer = 0;
		forbiddenInputFromAbove = false;
	}
	
	/// <summary>
	/// Lets a slice that passes over the character take the touch over as a movement swipe.
	/// </summary>
	public override void SliceInto(InputHandler.TouchInfo touchRef, bool skipAllTheChecking = false)
	{
		// A slice moving downward while on the ground only sets forbiddenInputFromAbove, which
		// lets a later call capture the touch without the entry test.
		if(Vector3.Angle(Vector3.up, touchRef.LastPosition-touchRef.Position) < 45 && onGround)
		{
			forbiddenInputFromAbove = true;
		}
		else if(Vector2.Distance(transform.position, Camera.main.ViewportToWorldPoint(touchRef.LastPosition)) > GetComponent<SphereCollider>().radius/2.0f && Vector2.Distance(transform.position, Camera.main.ViewportToWorldPoint(touchRef.Position)) <= GetComponent<SphereCollider>().radius/2.0f || forbiddenInputFromAbove || skipAllTheChecking)
		{
			// The touch is captured only when it moves from outside half the sphere collider
			// radius to inside it, with viewport positions mapped to the world through the main
			// camera.
			if(!PauseContainer.IsPaused && hasInput)
			{
				HighlightVisual(true);
				// The previous handler is told the touch ended before this object becomes its
				// handler.
				touchRef.ObjectToHandle.OnTouchEnd(touchRef);
				// Restarting the gesture origin here makes the swipe distance count from the point
				// of capture.
				startPos = touchRef.Position;
				touchRef.ObjectToHandle = this;
				forbiddenInputFromAbove = false;
				OnTouchMove(touchRef);
			}
		}
	}
	
	/// <summary>
	/// Each move event can make one swipe; once travel passes touchDiff with a direction
	/// recognised, the rest of the touch goes to slicing.
	/// </summary>
	public override void OnTouchMove(InputHandler.TouchInfo touchRef)
	{
		if(!hasInput)
		{
			// Without input every touch goes straight to slicing.
			InputHandler.TouchInfo.InputRef.SwapTouchToSlice(touchRef);
			return;
		}
		base.OnTouchMove(touchRef);
		
		if(grabbedBySpider || (takingDamage && !inputWhenHurt))
		{
			return;
		}
		
		FinnTouchMove(touchRef);
		
		// The handoff happens only after a direction was recognised, so a slow drag keeps
		// accumulating hold time.
		if((touchRef.Position - startPos).magnitude > touchDiff && iDir != InputDirection.None)
		{
			InputHandler.TouchInfo.InputRef.SwapTouchToSlice(touchRef);
		}
	}
	
	/// <summary>
	/// Reads the swipe and changes the movement state; which branch runs depends on direction and
	/// on the ground, wall, dash, jump and glide flags.
	/// </summary>
	void FinnTouchMove(InputHandler.TouchInfo touchRef)
	{
		Vector3 diff = (touchRef.Position-startPos);
		// Below 1.5 times touchDiff the move counts as holding, adding to holdTimer in the else
		// branch.
		if(diff.magnitude > touchDiff*1.5f)
		{
			// Detect Direction
			// FREE AIR FINN MOVEMENT
			if(Vector3.Angle(diff, lastDiff) < 45)
			{
				return;
			}
			// Storing the accepted vector means the same swipe held further is ignored until its
			// direction changes by 45 degrees or the touch ends.
			lastDiff = diff;
			
			iDir = FindInputDirection(diff);
			
			// While skydiving, Down dives, Up starts a glide, and sideways swipes only turn the
			// character.
			if(skydiving)
			{
				if(iDir == InputDirection.Down)
				{
					isSkydiveDashingDown = true;
					isFloating = false;
					animHolder.SetAnim(AnimationHolder.AnimationHandle.DashDown);
					vertical = skydiveDashSpeed;
				}
				else if(iDir == InputDirection.Up)
				{
					// STOP
					if(!isFloating)
					{
						isSkydiveDashingDown = true;
						isFloating = true;
						glideHorizontal = horizontal;
						animHolder.SetAnim(AnimationHolder.AnimationHandle.Glide);
						SoundPlayer.CreateSourceAtPoint(sounds.helicopter, transform, true);
						vertical = skydiveGlideSpeed;
					}
				}
				else if(iDir == InputDirection.Left)
				{
					currentlyFacing = -1;
					animHolder.SetDirection(currentlyFacing);
				}
				else
				{
					currentlyFacing = 1;
					animHolder.SetDirection(currentlyFacing);	
				}
				return;	
			}
			
			// Each direction tries its branches in priority order, and only the first matching
			// branch acts.
			switch(iDir)
			{
			case(InputDirection.Right):
				// Stuck on sticky ground, a swipe only turns the character and sets the remembered
				// direction; an up swipe is needed to clear isStuck.
				if(isStuck)
				{
					// Destickify!
					currentlyFacing = 1;
					animHolder.SetDirection(currentlyFacing);
					wasHorizontal = runSpeed;
				}
				// Break dash
				else if(isDashing)
				{
					// A swipe against the dash direction cancels the dash into a run or fall the
					// other way; a swipe with it does nothing.
					if(currentlyFacing == -1)
					{
						isDashing = false;
						dashScale = 1;
						dashCounter = 0;
						horizontal = wasHorizontal = runSpeed;
						currentlyFacing = 1;
						animHolder.SetDirection(currentlyFacing);
						if(onGround)
						{
							animHolder.SetAnim(AnimationHolder.AnimationHandle.Run);
							SoundPlayer.CreateSourceAtPoint(sounds.walk, transform, true);
						}
						else
						{
							animHolder.SetAnim(AnimationHolder.AnimationHandle.Fall);
						}
					}
				}
				else if(onWall)
				{
					// Has to be on this side
					if(wasHorizontal < 0)
					{
						// Wall jump opposite direction
						currentlyFacing = 1;
						// wasHorizontal points into the wall, so a negative value means the wall
						// is on the left and this swipe jumps away from it.
						animHolder.SetDirection(currentlyFacing);
						horizontal = wasHorizontal = runSpeed;
						animHolder.SetAnim(AnimationHolder.AnimationHandle.Jump);
						
						SoundPlayer.StopLoop(transform, sounds.wallHug);
						SoundPlayer.CreateSourceAtPoint(sounds.jump, transform, false);
						JumpParticles();
						vertical = jumpSpeed;
						onWall = false;
						isJumping = true;
						
						SoundPlayer.StopLoop(transform, sounds.wallHug);
					}
					else if(lastWall.tag == "Breakable")
					{
						// Swiping toward a Breakable wall while hugging it dashes into it.
						animHolder.SetAnim(AnimationHolder.AnimationHandle.Dash);
						SoundPlayer.CreateSourceAtPoint(sounds.dash, transform, false);
						isDashing = true;
						vertical = 0;
						horizontal = runSpeed;
						wasHorizontal = horizontal;
						onWall = false;
						SoundPlayer.StopLoop(transform, sounds.wallHug);
						
						dashCounter = dashTime;
						currentlyFacing = horizontal > 0 ? 1 : -1;
						
						animHolder.SetDirection(currentlyFacing);
					}
				}
				else if(onGround)
				{
					// On the ground, a swipe toward an adjacent wall is ignored unless that wall
					// is Breakable.
					if(!byWall || wallDirection != 1 || byBreakable)
					{
						// A second swipe in the running direction turns the run into a dash.
						if(wasHorizontal > 0 && !isDashing)
						{
							animHolder.SetAnim(AnimationHolder.AnimationHandle.Dash);
							SoundPlayer.CreateSourceAtPoint(sounds.dash, transform, false);
							isDashing = true;
							horizontal = wasHorizontal;
							dashCounter = dashTime;
						}
						else if(!onIce || (horizontal == 0))
						{
							// Standing while facing the other way, the first swipe only turns
							// around; running the other way, it reverses the run at once. On ice
							// this only works from a standstill.
							if(currentlyFacing == 1 || horizontal < 0)
							{
								animHolder.SetAnim(AnimationHolder.AnimationHandle.Run);
								SoundPlayer.CreateSourceAtPoint(sounds.walk, transform, true);
								horizontal = runSpeed;
								wasHorizontal = horizontal;
								byWall = false;
								byBreakable = false;
							}
							else
							{
								horizontal = wasHorizontal = 0;
							}
							currentlyFacing = 1;
							animHolder.SetDirection(currentlyFacing);
						}
					}
				}
				else if(!isDashing && !hasDashed && !isDashingDown && !hasJumped && horizontal > 0)
				{
					// The air dash needs the character already moving right and neither the dash
					// nor the double jump used.
					animHolder.SetAnim(AnimationHolder.AnimationHandle.Dash);
					SoundPlayer.CreateSourceAtPoint(sounds.dash, transform, false);
					isFloating = false;
					vertical = 0; // Should this happen?
					horizontal = runSpeed;
					wasHorizontal = horizontal;
					isDashing = true;
					hasDashed = true;
					dashCounter = dashTime;
					currentlyFacing = 1;
					animHolder.SetDirection(currentlyFacing);
				}
				else if(vertical < doubleJumpThreshold)
				{
					// Later in the air a side swipe sets running speed; facing the other way it
					// turns and, if nothing is spent, double jumps.
					horizontal = wasHorizontal = runSpeed;
					if(currentlyFacing == -1)
					{
						currentlyFacing = 1;
						animHolder.SetDirection(currentlyFacing);
						// Turning in the air uses the double jump only when no jump, dash or glide
						// has been used yet.
						if(!hasJumped && !hasDashed && !isFloating)
						{
							animHolder.SetAnim(AnimationHolder.AnimationHandle.DoubleJump);
							SoundPlayer.CreateSourceAtPoint(sounds.doubleJump, transform, false);
							JumpParticles();
							vertical = jumpSpeed;
							hasJumped = true;
						}
					}
					else if(!isDashingDown)
					{
						
						// Swiping in the facing direction starts a glide, or ends one if the eased
						// glide speed has already passed half running speed.
						if(!isFloating)
						{
							isFloating = true;
							animHolder.SetAnim(AnimationHolder.AnimationHandle.Glide);
							SoundPlayer.CreateSourceAtPoint(sounds.helicopter, transform, true);
							glideHorizontal = horizontal;
							vertical = glideVelocity;
						}
						else if(glideHorizontal > runSpeed/2.0f)
						{
							animHolder.SetAnim(AnimationHolder.AnimationHandle.Fall);
							SoundPlayer.StopLoop(transform, sounds.helicopter);
							isFloating = false;
						}
					}
					// A side swipe during a dash-down ends the stomp and stops vertical motion.
					if(isDashingDown)
					{
						isDashingDown = false;
						vertical = 0;
						animHolder.SetAnim(AnimationHolder.AnimationHandle.Fall);
					}	
					
				}
				
			break;
			case (InputDirection.RightUp):
				// Up-right frees the character from sticky ground and from the wall-stop mark, and
				// turns a spent double jump into a glide.
				isStuck= false;
				byWall = false;
				byBreakable = false;
				// A diagonal up swipe with the double jump spent starts gliding, since no further
				// jump is available.
				if(!isFloating && hasJumped)
				{
					isFloating = true;
					glideHorizontal = horizontal;
					animHolder.SetAnim(AnimationHolder.AnimationHandle.Glide);
					SoundPlayer.CreateSourceAtPoint(sounds.helicopter, transform, true);	
				}
				if(isDashing)
				{
					isDashing = false;
					dashScale = 1;
					dashCounter = 0;
				}
				// Dash down
				else if(isDashingDown)
				{
					isDashingDown = false;
					vertical = 0;
				}
				// Not already in a jump: wall jump, ground or ledge-grace jump, or double jump out
				// of a fall.
				if(!isJumping)
				{
					// On wall jump
					if(onWall)
					{
						// Only a wall on the left allows the up-right wall jump.
						if(wasHorizontal < 0)
						{
							// Jump from wall
							horizontal = runSpeed;
							wasHorizontal = horizontal;
							onWall = false;
							SoundPlayer.StopLoop(transform, sounds.wallHug);
							vertical = jumpSpeed;
							isJumping = true;
							
							currentlyFacing = horizontal > 0 ? 1 : -1;
							animHolder.SetDirection(currentlyFacing);
							
							animHolder.SetAnim(AnimationHolder.AnimationHandle.Jump);
							SoundPlayer.CreateSourceAtPoint(sounds.jump, transform, false);
							JumpParticles();
						}
					}
					else if(onGround || timeSinceGround < jumpAfterLedgeTimer)
					{
						// On ice the ground jump only fires in the current facing, so the
						// character cannot reverse on ice.
						if(!onIce || currentlyFacing == 1)
						{
							horizontal = runSpeed;
							wasHorizontal = horizontal;
							vertical = jumpSpeed;
							isJumping = true;
							currentlyFacing = horizontal > 0 ? 1 : -1;
							animHolder.SetDirection(currentlyFacing);
							animHolder.SetAnim(AnimationHolder.AnimationHandle.Jump);
							SoundPlayer.CreateSourceAtPoint(sounds.jump, transform, false);
							JumpParticles();
						}
					}
					else if(startedFall && vertical < doubleJumpThreshold)
					{
						// A fall without a prior jump can still use the double jump once.
						Debug.Log("Jump right from fall.");
						horizontal = runSpeed;
						isFloating = false;
						wasHorizontal = horizontal;
						vertical = jumpSpeed;
						isJumping = true;
						hasJumped = true;
						currentlyFacing = horizontal > 0 ? 1 : -1;
						animHolder.SetDirection(currentlyFacing);
						animHolder.SetAnim(AnimationHolder.AnimationHandle.DoubleJump);
						SoundPlayer.CreateSourceAtPoint(sounds.doubleJump, transform, false);
						JumpParticles();
					}
				}
				else if(!onWall && horizontal == 0 && wasHorizontal < -1)
				{
					// In a jump, stopped against a wall on the left without the wall state, this
					// jumps away from it again.
					Debug.Log("Right OddWallJump(tm)");
					// Jump from wall
					horizontal = runSpeed;
					isFloating = false;
					wasHorizontal = horizontal;
					vertical = jumpSpeed;
					isJumping = true;
					
					currentlyFacing = horizontal > 0 ? 1 : -1;
					animHolder.SetDirection(currentlyFacing);
					
					animHolder.SetAnim(AnimationHolder.AnimationHandle.Jump);
					SoundPlayer.CreateSourceAtPoint(sounds.jump, transform, false);
					JumpParticles();
				}
				else if(!hasJumped && !hasDashed && vertical < doubleJumpThreshold)
				{
					// Jump up!
					hasJumped = true;
					// The plain double jump needs no prior double jump or air dash and vertical
					// below doubleJumpThreshold.
					isFloating = false;
					horizontal = runSpeed;
					wasHorizontal = horizontal;
					vertical = jumpSpeed;
					isJumping = true;
					currentlyFacing = horizontal > 0 ? 1 : -1;
					animHolder.SetDirection(currentlyFacing);
					animHolder.SetAnim(AnimationHolder.AnimationHandle.DoubleJump);
					SoundPlayer.CreateSourceAtPoint(sounds.doubleJump, transform, false);
					JumpParticles();
				}
			break;
			case InputDirection.Up:
				// Straight up cancels any dash or dash-down and then tries the jumps in the same
				// order as the diagonals.
				isStuck = false;
				if(isDashing)
				{
					isDashing = false;
					dashScale = 1;
					dashCounter = 0;
				}
				// Dash down
				else if(isDashingDown)
				{
					isDashingDown = false;
					vertical = 0;
				}
				if(!isJumping)
				{
					// On wall jump
					if(onWall)
					{
						// Jump from wall
							horizontal = -wasHorizontal;
							// A vertical wall jump reverses the remembered direction, jumping away
							// from the wall at running speed.
							wasHorizontal = horizontal;
							onWall = false;
							SoundPlayer.StopLoop(transform, sounds.wallHug);
							vertical = jumpSpeed;
							isJumping = true;
							
							currentlyFacing = horizontal > 0 ? 1 : -1;
							animHolder.SetDirection(currentlyFacing);
							
							animHolder.SetAnim(AnimationHolder.AnimationHandle.Jump);
							SoundPlayer.CreateSourceAtPoint(sounds.jump, transform, false);
							JumpParticles();
					}
					else if(onGround || (timeSinceGround < jumpAfterLedgeTimer && !onIce))
					{
						// Standing by a wall clears the wall mark so the jump is not blocked by
						// it.
						if(byWall)
						{
							horizontal = currentlyFacing*runSpeed;
							byWall = byBreakable = false;
						}
						// Jump up!
						vertical = jumpSpeed;
						// The ground jump always gets running speed in the facing direction, so an
						// up swipe from standing jumps forward.
						horizontal = wasHorizontal = runSpeed*currentlyFacing;
						isJumping = true;
						animHolder.SetAnim(AnimationHolder.AnimationHandle.Jump);
						SoundPlayer.CreateSourceAtPoint(sounds.jump, transform, false);
						JumpParticles();
					}
					// Ugly chunk of code
					else if(startedFall)
					{
						// Falling without having jumped, the double jump fires when slow enough
						// vertically or standing still horizontally.
						if(vertical < doubleJumpThreshold || horizontal == 0)
						{
							Debug.Log("Jump up from fall.");
							vertical = jumpSpeed;
							horizontal = runSpeed*currentlyFacing;
							isFloating = false;
							isJumping = true;
							hasJumped = true;
							if(horizontal != 0)
							{
								currentlyFacing = horizontal > 0 ? 1 : -1;
							}
							else
							{
								currentlyFacing = wasHorizontal > 0 ? 1 : -1;
							}
							animHolder.SetDirection(currentlyFacing);
							animHolder.SetAnim(AnimationHolder.AnimationHandle.DoubleJump);
							SoundPlayer.CreateSourceAtPoint(sounds.doubleJump, transform, false);
							JumpParticles();
						}
					}
				}
				else if(!hasJumped && IsOnWall() && onWall)
				{
					// Could happen?
					horizontal = -wasHorizontal;
					// This branch repeats the wall jump for an active jump still touching a wall
					// confirmed by wallSlider.
					wasHorizontal = horizontal;

					vertical = jumpSpeed;
					isFloating = false;
					isJumping = true;
					currentlyFacing = horizontal > 0 ? 1 : -1;
					animHolder.SetDirection(currentlyFacing);
				}
				else if(!hasJumped && !hasDashed)
				{
					// Also reached while hurt; the double jump then ends the knockback.
					if(vertical < doubleJumpThreshold || horizontal == 0)
					{
						hasJumped = true;
						if(takingDamage)
						{
							horizontal = currentlyFacing*runSpeed;
						}
						takingDamage = false;
						wasHorizontal = horizontal;
						isFloating = false;
						vertical = jumpSpeed;
						horizontal = runSpeed*currentlyFacing;
						isJumping = true;
						// upInputDirection may point backwards; for example facing right with a
						// swipe whose x is -0.05 (past -0.025) turns left.
						currentlyFacing = upInputDirection;
						animHolder.SetDirection(currentlyFacing);
						// Keeps running-speed size but takes its sign from the new facing, so the
						// back jump moves away at full speed.
						horizontal = wasHorizontal = Mathf.Abs(horizontal)*Mathf.Sign(currentlyFacing);	
						animHolder.SetAnim(AnimationHolder.AnimationHandle.DoubleJump);
						SoundPlayer.CreateSourceAtPoint(sounds.doubleJump, transform, false);
						JumpParticles();
					}
				}
				else if(!isFloating)
				{
					// With the double jump spent, an up swipe only starts a glide.
					isFloating = true;
					glideHorizontal = horizontal;
					animHolder.SetAnim(AnimationHolder.AnimationHandle.Glide);
					SoundPlayer.CreateSourceAtPoint(sounds.helicopter, transform, true);	
				}
			
			break;
			case (InputDirection.LeftUp):
				// Up-left mirrors up-right: wall jumps need the wall on the right (wasHorizontal
				// above 0), and all speeds are negative.
				isStuck = false;
				byWall = byBreakable = false;
				if(!isFloating && hasJumped)
				{
					isFloating = true;
					glideHorizontal = horizontal;
					animHolder.SetAnim(AnimationHolder.AnimationHandle.Glide);
					SoundPlayer.CreateSourceAtPoint(sounds.helicopter, transform, true);	
				}
				if(isDashing)
				{
					isDashing = false;
					dashScale = 1;
					dashCounter = 0;
				}
				// Dash down
				else if(isDashingDown)
				{
					isDashingDown = false;
					vertical = 0;
				}
				if(!isJumping)
				{
					// On wall jump
					if(onWall)
					{
						if(wasHorizontal > 0)
						{
							// Jump from wall
							horizontal = -runSpeed;
							wasHorizontal = horizontal;
							onWall = false;
							SoundPlayer.StopLoop(transform, sounds.wallHug);
							vertical = jumpSpeed;
							isJumping = true;
							currentlyFacing = horizontal > 0 ? 1 : -1;
							animHolder.SetDirection(currentlyFacing);
							animHolder.SetAnim(AnimationHolder.AnimationHandle.Jump);
							SoundPlayer.CreateSourceAtPoint(sounds.jump, transform, false);
							JumpParticles();
						}
					}
					else if(onGround || timeSinceGround < jumpAfterLedgeTimer)
					{
						if(!onIce || currentlyFacing == -1)
						{
							// Jump up!
							horizontal = -runSpeed;
							wasHorizontal = horizontal;
							vertical = jumpSpeed;
							isJumping = true;
							currentlyFacing = horizontal > 0 ? 1 : -1;
							animHolder.SetDirection(currentlyFacing);
							animHolder.SetAnim(AnimationHolder.AnimationHandle.Jump);
							SoundPlayer.CreateSourceAtPoint(sounds.jump, transform, false);
							JumpParticles();
						}
					}
					else if(startedFall && vertical < doubleJumpThreshold)
					{
						Debug.Log("Jump left from fall.");
						horizontal = -runSpeed;
						wasHorizontal = horizontal;
						isFloating = false;
						vertical = jumpSpeed;
						isJumping = true;
						hasJumped = true;
						currentlyFacing = horizontal > 0 ? 1 : -1;
						animHolder.SetDirection(currentlyFacing);
						animHolder.SetAnim(AnimationHolder.AnimationHandle.DoubleJump);
						SoundPlayer.CreateSourceAtPoint(sounds.doubleJump, transform, false);
						JumpParticles();
					}
				}
				else if(!onWall && horizontal == 0 && wasHorizontal > 1)
				{
					// Jump from wall
					horizontal = -runSpeed;
					wasHorizontal = horizontal;
					vertical = jumpSpeed;
					isJumping = true;
					
					currentlyFacing = horizontal > 0 ? 1 : -1;
					animHolder.SetDirection(currentlyFacing);
					
					animHolder.SetAnim(AnimationHolder.AnimationHandle.Jump);
					SoundPlayer.CreateSourceAtPoint(sounds.jump, transform, false);
					JumpParticles();
				}
				else if(!hasJumped && !hasDashed && vertical < doubleJumpThreshold)
				{
					// Jump up!
					hasJumped = true;
					horizontal = -runSpeed;
					wasHorizontal = horizontal;
					isFloating = false;
					vertical = jumpSpeed;
					isJumping = true;
					currentlyFacing = horizontal > 0 ? 1 : -1;
					animHolder.SetDirection(currentlyFacing);
					animHolder.SetAnim(AnimationHolder.AnimationHandle.DoubleJump);
					SoundPlayer.CreateSourceAtPoint(sounds.doubleJump, transform, false);
					JumpParticles();
				}
			break;
			case InputDirection.Left:
				// Left mirrors Right with the signs reversed, including the wall-side and ice
				// rules.
				if(isStuck)
				{
					// Destickify!
					currentlyFacing = -1;
					animHolder.SetDirection(currentlyFacing);
					wasHorizontal = -runSpeed;
				}
				else if(isDashing)
				{
					if(currentlyFacing == 1)
					{
						isDashing = false;
						dashScale = 1;
						dashCounter = 0;
						horizontal = wasHorizontal = -runSpeed;
						currentlyFacing = -1;
						animHolder.SetDirection(currentlyFacing);
						if(onGround)
						{
							animHolder.SetAnim(AnimationHolder.AnimationHandle.Run);
							SoundPlayer.CreateSourceAtPoint(sounds.walk, transform, true);
						}
						else
						{
							animHolder.SetAnim(AnimationHolder.AnimationHandle.Fall);
						}
					}
				}
				else if(onWall)
				{
					// Has to be on this side
					if(wasHorizontal > 0)
					{
						// Wall jump opposite direction
						currentlyFacing = -1;
						animHolder.SetDirection(currentlyFacing);
						horizontal = wasHorizontal = -runSpeed;
						animHolder.SetAnim(AnimationHolder.AnimationHandle.Jump);
						
						SoundPlayer.CreateSourceAtPoint(sounds.jump, transform, false);
						JumpParticles();
						vertical = jumpSpeed;
						onWall = false;
						isJumping = true;
						
						SoundPlayer.StopLoop(transform, sounds.wallHug);
					}
					else if(lastWall.tag == "Breakable")
					{
						animHolder.SetAnim(AnimationHolder.AnimationHandle.Dash);
						SoundPlayer.CreateSourceAtPoint(sounds.dash, transform, false);
						isDashing = true;
						
						dashCounter = dashTime;
						vertical = 0;
						horizontal = -runSpeed;
						wasHorizontal = horizontal;
						onWall = false;
						SoundPlayer.StopLoop(transform, sounds.wallHug);
						
						currentlyFacing = horizontal > 0 ? 1 : -1;
						
						animHolder.SetDirection(currentlyFacing);
						
					}
				}
				else if(onGround)
				{
					// The ground run ignores a left swipe into an adjacent left wall unless it is
					// Breakable.
					if(!byWall || wallDirection != -1 || byBreakable)
					{
						if(wasHorizontal < 0 && !isDashing)
						{
							animHolder.SetAnim(AnimationHolder.AnimationHandle.Dash);
							SoundPlayer.CreateSourceAtPoint(sounds.dash, transform, false);
							isDashing = true;
							horizontal = wasHorizontal;
							dashCounter = dashTime;
						}
						else if(!onIce || (horizontal == 0))
						{
							if(currentlyFacing == -1 || horizontal > 0)
							{
								animHolder.SetAnim(AnimationHolder.AnimationHandle.Run);
								SoundPlayer.CreateSourceAtPoint(sounds.walk, transform, true);
								horizontal = -runSpeed;
								wasHorizontal = horizontal;
								byWall = false;
								byBreakable = false;
							}
							else
							{
								horizontal = wasHorizontal = 0;
							}
							currentlyFacing = -1;
							animHolder.SetDirection(currentlyFacing);
						}
					}
				}
				else if(!isDashing && !hasDashed && !isDashingDown && !hasJumped && horizontal < 0)
				{
					animHolder.SetAnim(AnimationHolder.AnimationHandle.Dash);
					SoundPlayer.CreateSourceAtPoint(sounds.dash, transform, false);
					isFloating = false;
					vertical = 0; // Should this happen?
					horizontal = -runSpeed;
					wasHorizontal = horizontal;
					isDashing = true;
					hasDashed = true;
					dashCounter = dashTime;
					currentlyFacing = -1;
					animHolder.SetDirection(currentlyFacing);
				}
				else if(vertical < doubleJumpThreshold)
				{
					horizontal = wasHorizontal = -runSpeed;
					if(currentlyFacing == 1)
					{
						currentlyFacing = -1;
						animHolder.SetDirection(currentlyFacing);
						if(!hasJumped && !hasDashed && !isFloating)
						{
							animHolder.SetAnim(AnimationHolder.AnimationHandle.DoubleJump);
							SoundPlayer.CreateSourceAtPoint(sounds.doubleJump, transform, false);
							JumpParticles();
							vertical = jumpSpeed;
							hasJumped = true;
						}
					}
					else if(!isDashingDown)
					{
						
						if(!isFloating)
						{
							isFloating = true;
							animHolder.SetAnim(AnimationHolder.AnimationHandle.Glide);
							SoundPlayer.CreateSourceAtPoint(sounds.helicopter, transform, true);
							glideHorizontal = horizontal;
							vertical = glideVelocity;
						}
						else if(glideHorizontal < -runSpeed/2.0f)
						{
							animHolder.SetAnim(AnimationHolder.AnimationHandle.Fall);
							SoundPlayer.StopLoop(transform, sounds.helicopter);
							isFloating = false;
						}
					}
					if(isDashingDown)
					{
						isDashingDown = false;
						vertical = 0;
						animHolder.SetAnim(AnimationHolder.AnimationHandle.Fall);
					}	
				}
			break;
			
			case InputDirection.LeftDown:
			break;
			
			case InputDirection.Down:
				// Down first lets go of a wall, then tries the dash-down.
				if(onWall)
				{
					onWall = false;
					SoundPlayer.StopLoop(transform, sounds.wallHug);
				}
				if(!isDashingDown)
				{
					// The dash-down starts in the air, or on the ground when standing on a
					// Breakable floor so it can be stomped through.
					if(!onGround || floor.tag == "Breakable")
					{
						// A glide blocks the dash-down unless strongInput is set; the glide is
						// then ended further down instead.
						if(!isFloating || strongInput)
						{
							horizontal = 0;
							wasHorizontal = horizontal;
							vertical = dashDownSpeed;
							isDashingDown = true;
							startedFall = true;
							hasJumped = true;
							camFollowsUpwards = false;
							
							if(isDashing)
							{
								dashCounter = 0;
								dashScale = 1;
								isDashing = false;
							}
							
							animHolder.SetAnim(AnimationHolder.AnimationHandle.DashDown);
							
							// break leaves the switch, so the dash, glide and skid handling below
							// does not run after a dash-down starts.
							break;
						}
					}
				}
				// Without a dash-down, Down stops a dash on the spot.
				if(isDashing)
				{
					isDashing = false;
					horizontal = wasHorizontal = 0;
					dashScale = 1;
					dashCounter = 0;
					startedFall = true;
					if(onGround)
					{
						animHolder.SetAnim(AnimationHolder.AnimationHandle.Idle);
					}
					else
					{
						animHolder.SetAnim(AnimationHolder.AnimationHandle.Fall);
					}
				}
				// Down ends a glide, or on the ground stops the run as a skid.
				if(isFloating)
				{
					isFloating = false;
				}
				// GROUND SKID CONTROL
				else if(onGround && !isDashingDown)
				{
					animHolder.SetAnim(AnimationHolder.AnimationHandle.Idle);
					horizontal = wasHorizontal = 0;
				}
			break;
			// NOT IMPLEMENTED
			case InputDirection.RightDown:
			break;
			}
		}
		else
		{
			// Uses the real frame time, so hold time keeps growing while paused.
			holdTimer += Time.deltaTime;
		}
	}
	
	/// <summary>
	/// Turns a swipe vector into a direction, sets upInputDirection for up swipes, and starts the
	/// Bump arrow for it.
	/// </summary>
	InputDirection FindInputDirection(Vector3 diff)
	{
		InputDirection dir = InputDirection.None;
		
		if(eightWayControl)
		{
			// Eight 45-degree sectors are centred on the axes and diagonals, each pi/8 either
			// side; for example diff (1,1) gives 45 degrees, which is RightUp.
			float angf = Mathf.PI/8;
			float ang = Mathf.Atan2(diff.y, diff.x);
			
			// Sectors include their upper bound, so exactly 22.5 degrees is still Right;
			// everything past 157.5 degrees either way falls to Left.
			if((1*angf) >= ang && ang > (-1*angf))
			{
				dir = InputDirection.Right;
			}
			else if((3*angf) >= ang && ang > (1*angf))
			{
				dir = InputDirection.RightUp;
			}
			else if((5*angf) >= ang && ang > (3*angf))
			{
				dir = InputDirection.Up;
				upInputDirection = (int)currentlyFacing;
			}
			else if((7*angf) >= ang && ang > (5*angf))
			{
				dir = InputDirection.LeftUp;
			}
			else if((-1*angf) >= ang && ang > (-3*angf))
			{
				dir = InputDirection.RightDown;
			}
			else if((-3*angf) >= ang && ang > (-5*angf))
			{
				dir = InputDirection.Down;
			}
			else if((-5*angf) >= ang && ang > (-7*angf))
			{
				dir = InputDirection.LeftDown;
			}
			else
			{
				dir = InputDirection.Left;
			}
		}
		else
		{
			// Four-way mode uses the angle from up: under 45 is Up, over 135 is Down, the rest
			// goes by the sign of x, so diff (1,1) at exactly 45 degrees is Right.
			float deg = Vector3.Angle(Vector3.up, diff);
			// UP
			if(deg < 45)
			{
				dir = InputDirection.Up;
				// The up swipe turns back only when its x part, against the facing, passes
				// backJumpThreshold.
				upInputDirection = (diff.x*currentlyFacing) < -backJumpThreshold ? (int)-currentlyFacing : (int)currentlyFacing;
			}
			// DOWN
			else if(deg > 135)
			{
				dir = InputDirection.Down;
			}
			// RIGHT
			else if(diff.x > 0)
			{
				dir = InputDirection.Right;
			}
			// LEFT
			else
			{
				dir = InputDirection.Left;
			}
		}
		// Started by name so StopCoroutine can cancel a Bump still running from an earlier swipe.
		StopCoroutine("Bump");
		StartCoroutine("Bump", dir);
		
		return dir;
	}
	
	/// <summary>
	/// Shows the swipe on the control visual for duration seconds, then restores its rest pose,
	/// material and alpha.
	/// </summary>
	IEnumerator Bump(InputDirection dir)
	{
		if(dir != InputDirection.None)
		{
			controlVisual.renderer.material = visualArrow;
		}
		float startTime = Time.time;
		controlVisual.transform.localPosition = visualPos;
		controlVisual.transform.localScale = visualScale;
		while(Time.time < startTime+duration)
		{
			HighlightVisual(true);
			Vector3 position = controlVisual.transform.localPosition;
			Vector3 rotation = controlVisual.transform.eulerAngles;
			
			// Each cardinal direction sets a fixed rotation; diagonal directions keep the current
			// rotation.
			switch(dir)
			{
			case InputDirection.Down:
				rotation = new Vector3(0, -90, 90);
				break;
			case InputDirection.Up:
				rotation = new Vector3(180, -90, 90);
				break;
			case InputDirection.Right:
				rotation = new Vector3(90, -90, 90);
				break;
			case InputDirection.Left:
				rotation = new Vector3(270, -90, 90);
				break;
			case InputDirection.None:
				// A tap shrinks the visual on a sine pulse: with visualScale.x 2 it dips to 1
				// halfway through and returns to 2.
				float scale = visualScale.x - Mathf.Sin((Time.time-startTime)/duration*Mathf.PI);
				controlVisual.transform.localScale = new Vector3(scale, scale, scale);
				break;
			}
			
			controlVisual.transform.localPosition = position;
			controlVisual.transform.eulerAngles = rotation;
			yield return 0;
		}
		// Restored after the loop, so a Bump stopped by StopCoroutine does not restore the pose.
		controlVisual.transform.localPosition = visualPos;
		controlVisual.transform.localScale = visualScale;
		controlVisual.renderer.material = visualStandard;
		HighlightVisual(false);
	}
	
	/// <summary>
	/// Sorts one controller hit into floor, slip slope, ceiling or wall by where it touches the
	/// capsule and how its normal leans.
	/// </summary>
	public void HitCollider(ControllerColliderHit hit)
	{
		// During a skydive any contact ends gliding and dash-down, and no surfaces are recorded.
		if(skydiving)
		{
			isFloating = false;
			isDashingDown = false;
			animHolder.SetAnim(AnimationHolder.AnimationHandle.Fall);
			return;
		}
		Vector3 underPoint = hit.point;
		float minY = underPoint.y;
		
		// A hit below the centre of the capsule's lower hemisphere is ground-level; for height 10
		// and radius 2 that is 3 units below the centre.
		Vector3 fPos = charControllerRef.transform.position;
		// <TOUCHED WALL>
		if(minY < fPos.y-Mathf.Max((charControllerRef.height/2), charControllerRef.radius)+charControllerRef.radius)
		{
			// This is floor
			if((Vector3.Angle(Vector3.up, hit.normal) < slipLimit 
				||
				horizontal != 0 && Vector3.Angle(Vector3.up, hit.normal) < charControllerRef.slopeLimit))
            {
				// Counts as floor when no steeper than slipLimit, or when moving sideways and
				// within the controller's slopeLimit.
				floor = lastFloor = hit.collider;
				// Landing on Ice sets onIce for the ice rules in the swipe handling; any other
				// floor clears it, and Sticky also sticks the character.
				if(floor.gameObject.tag == "Ice")
				{
					onIce = true;
				}
				else
				{
					onIce = false;
					if(floor.gameObject.tag == "Sticky")
					{
						GetStuck();
					}
				}
			}
			// SLIPPERY SLOPELESS slope?
			else if(hit.moveDirection.y < 0 || horizontal == 0)
			{
				// Only the first steep hit of a move is kept for SetFlags.
				slips++;
				if(slips == 1)
				{
					slipHit = hit;
				}
			}
			// "wall"
			else
			{
				// A steep low hit while moving up or sideways is a wall.
				WallHit(hit);
			}
		}
		else if(Vector3.Angle(Vector3.down, hit.normal) < charControllerRef.slopeLimit && !onGround)
		{
			// A surface facing down counts as ceiling only while airborne, so stepping under a low
			// ledge on the ground treats it as a wall.
			ceiling = lastCeiling = hit.collider;
		}
		else
		{
			WallHit(hit);
		}
	}
	
	/// <summary>
	/// Records the wall and its side from the hit normal.
	/// </summary>
	void WallHit(ControllerColliderHit hit)
	{
		wall = lastWall = hit.collider;

		// A normal pointing left means the surface faces left, so the wall is on the right.
		if(hit.normal.x < 0)
		{
			wallDirection = 1;
		}
		else
		{
			wallDirection = -1;
		}
	}
	
	/// <summary>
	/// Clears this move's contacts, moves the controller, and builds CollisionFlags from which
	/// contacts HitCollider and the checks below filled.
	/// </summary>
	public CollisionFlags SetFlags(Vector3 movement)
	{
		// Clearing before the move means only this move's hits count.
		floor = null;
		wall = null;
		ceiling = null;
		
		charControllerRef.Move(movement);
		// Is here only because of Slip System
		if(slips > 0)
		{
			// A slip slope counts as a wall on the ground and as floor when Sticky; otherwise the
			// character is pushed sideways down it at 200 units per second (4 units at 0.02 s),
			// and the slope counts as floor if the push touches anything.
			if(onGround)
			{
				wall = slipHit.collider;
			}
			else if(slipHit.collider.tag == "Sticky")
			{
				// null slide on stickyground
				floor = slipHit.collider;
			}
			else
			{
				// Sliiiiide son
				CollisionFlags slide = charControllerRef.Move(new Vector3(Mathf.Sign(slipHit.normal.x)*200*Time.deltaTime, 0, 0));
				horizontal = -Mathf.Sign(slipHit.normal.x)*Time.deltaTime;
				if(slide != CollisionFlags.None)
				{
					floor = slipHit.collider;
				}
			}
			
			// The slip state is cleared after use, so each move handles at most one slope hit.
			slips = 0;
			
			slipHit = null;
		}
		
		// Oh no.
		if(isDashing)
		{
			RaycastHit hitinfo;
			// During a dash the floor counts as present while a Collision surface is within 5
			// units below the feet; otherwise the dash leaves the ground.
			if(Physics.Raycast(charControllerRef.transform.position-new Vector3(0, charControllerRef.height/2,0), Vector3.down, out hitinfo, 5, 1<<LayerMask.NameToLayer("Collision")))
			{
				floor = hitinfo.collider;
			}
			else
			{
				onGround = false;
			}
		}
		
		// Below, Sides and Above are set only for the fields that are not null.
		CollisionFlags c = CollisionFlags.None;
		c |= floor != null ? CollisionFlags.Below : CollisionFlags.None;
		c |= wall != null ? CollisionFlags.Sides : CollisionFlags.None;
		c |= ceiling != null ? CollisionFlags.Above : CollisionFlags.None;
			
		return c;
	}
	
	/// <summary>
	/// Returns false when no WallSlider is assigned.
	/// </summary>
	public bool IsOnWall()
	{
		return wallSlider != null ? wallSlider.IsOnWall : false;
	}
	
	void OnTriggerEnter(Collider other)
	{
	}
	
	void OnTriggerExit(Collider other)
	{
	}
	
	/// <summary>
	/// Only sticks while grounded; particles and sound play once until an up swipe clears isStuck.
	/// </summary>
	public void GetStuck()
	{
		if(IsOnGround)
		{
			animHolder.SetAnim(AnimationHolder.AnimationHandle.Idle);
			horizontal = 0;
			if(!isStuck)
			{
				stickyParticles.transform.forward = Vector3.up;
				stickyParticles.Play();
				SoundPlayer.CreateSourceAtPoint(sounds.stickyLand, transform, false);
				isStuck = true;
			}
		}
	}
	
	/// <summary>
	/// Launches the character upward at power, re-arms the double jump and clears dash, glide, wall
	/// and damage states.
	/// </summary>
	public void Bounce(float power)
	{
		vertical = power;
		animHolder.SetAnim(AnimationHolder.AnimationHandle.Jump);
		SoundPlayer.CreateSourceAtPoint(sounds.bounce, transform, false);
		
		SoundPlayer.StopLoop(transform, sounds.helicopter);
		hasJumped = false;
		isJumping = true;
		isFloating = false;
		startedFall = false;
		onWall = false;
		SoundPlayer.StopLoop(transform, sounds.wallHug);
		isDashing = false;
		dashScale = 1;
		dashCounter = 0;
		takingDamage = false;
		isDashingDown = false;
		camFollowsUpwards = true;
		// The camera is told about the bounce so it follows from this position.
		CamFollow.Instance.FinnLanded(charControllerRef.transform.position);
	}
	
	/// <summary>
	/// Adds fan force to the speeds; on ground or wall a fan only acts when it detaches the
	/// character.
	/// </summary>
	public void FanBlow(Vector3 direction, float maxFloatSpeed, bool detach)
	{
		// A non-detaching fan does nothing to a standing or wall-sliding character.
		if(IsOnGround)
		{
			if(detach)
			{
				onGround = false;
				startedFall = true;
				hasJumped = false;
				animHolder.SetAnim(AnimationHolder.AnimationHandle.Fall);
			}
			else
			{
				return;
			}
		}
		if(onWall)
		{
			if(detach)
			{
				onWall = false;
				SoundPlayer.StopLoop(transform, sounds.wallHug);
				startedFall = true;
				hasJumped = true;
				animHolder.SetAnim(AnimationHolder.AnimationHandle.Fall);
			}
			else
			{
				return;
			}
		}
		// Detaching also ends a dash-down.
		if(detach && isDashingDown)
		{
			isDashingDown = false;
			animHolder.SetAnim(AnimationHolder.AnimationHandle.Fall);
			
		}
		// Full force only applies when gliding and not detaching, and vertical force is then
		// raised by half; for example (0,10) while not gliding with multiplier 0.2 becomes (0,3).
		direction *= isFloating && !detach ? 1 : fanNoGlideMultiplier;
		direction.y *= 1.5f;
		camFollowsUpwards = true;
		blown = true;
		// Each axis is pushed only while the controller is slower than maxFloatSpeed on it, or the
		// push is larger than the current velocity there.
		if(Mathf.Abs(charControllerRef.velocity.x) < maxFloatSpeed || (charControllerRef.velocity.x-direction.x) < 0)
		{
			horizontal += direction.x;	
		}
		if(Mathf.Abs(charControllerRef.velocity.y) < maxFloatSpeed || (charControllerRef.velocity.y-direction.y) < 0)
		{
			vertical += direction.y;
		}
		
		// A glide takes the new speed as its glide speed and faces the push; running speed in that
		// direction is kept for landing.
		if(isFloating)
		{
			glideHorizontal = horizontal;
			int newDirection = (int)Mathf.Sign(horizontal);
			if(horizontal == 0)
			{
				wasHorizontal = 0;
			}
			else
			{
				currentlyFacing = newDirection;
				animHolder.SetDirection(currentlyFacing);
				wasHorizontal = runSpeed*newDirection;
			}
		}
	}
	
	/// <summary>
	/// Called when a collider goes away; clears the wall stop and the ground state if they came
	/// from it.
	/// </summary>
	public void RemovedGround(Collider c)
	{
		if(c == lastWall && byWall)
		{
			byWall = false;
			wall = null;
			wasHorizontal = 0;
		}
		if(c == floor)
		{
			onGround = false;
			floor = null;
			byWall = false;
		}
	}
	
	/// <summary>
	/// Aligns the character under the spider and places the spider spiderOffset above it along its
	/// own up axis; Update then keeps the character pinned.
	/// </summary>
	public void GrabbedBySpider(Transform spider)
	{
		charControllerRef.transform.position = new Vector3(spider.position.x, charControllerRef.transform.position.y, charControllerRef.transform.position.z);
		
		spider.position = charControllerRef.transform.position+spider.up*spiderOffset;
		grabbedBySpider = true;
		hasInput = false;
		spiderGrabbingMe = spider;
		camFollowsUpwards = true;
		animHolder.SetAnim(AnimationHolder.AnimationHandle.WallSlide);
	}
	
	/// <summary>
	/// Lets go of the spider and jumps straight up with input restored.
	/// </summary>
	public void EscapeSpider()
	{
		if(grabbedBySpider)
		{
			spiderGrabbingMe.GetComponent<Spider>().LetGoOfFinn();
			grabbedBySpider = false;
			hasJumped = false;
			spiderGrabbingMe = null;
			horizontal = 0;
			vertical = jumpSpeed;
			wasHorizontal = 0;
			isFloating = false;
			hasInput = true;
			startedFall = true;
			animHolder.SetAnim(AnimationHolder.AnimationHandle.Jump);
		}
	}
	/// <summary>
	/// Distance between spider and character along the spider's up axis during a grab.
	/// </summary>
	float spiderOffset = 10;
	
	
	/// <summary>
	/// Starts a skydive once; Update then handles only vertical easing until EndSkydive.
	/// </summary>
	public void Skydive()
	{
		if(skydiving)
		{
			return;
		}
		UnlockMovement();
		animHolder.SetAnim(AnimationHolder.AnimationHandle.Fall);
		vertical = 0;
		skydiving = true;
		isDashingDown = false;
		horizontal = 0;
		takingDamage = false;
	}
	
	/// <summary>
	/// Leaving a skydive starts the normal fall at the capped fall speed.
	/// </summary>
	public void EndSkydive()
	{
		skydiving = false;
		vertical = fallVelocityCap;
	}
	
	/// <summary>
	/// Starts the lumpy timer; Update keeps the character from falling until it runs out or
	/// CureLumpy is called.
	/// </summary>
	public void MakeLumpy()
	{
		lumpy = true;
		lumpyTimer = lumpyTime;
		takingDamage = false;
		hasJumped = false;
	}
	
	public void CureLumpy()
	{
		lumpy = false;
		lumpyTimer = 0;
	}
	
	/// <summary>
	/// Blocks input and ends glide and dash; wasHorizontal is zeroed so an airborne character stops
	/// on landing.
	/// </summary>
	public void LockMovement()
	{
		hasInput = false;
		// Zeroing this means the next landing sets horizontal to 0.
		wasHorizontal = 0;
		if(isFloating)
		{
			isFloating = false;
			animHolder.SetAnim(AnimationHolder.AnimationHandle.Fall);
			vertical = 0;
			isDashingDown = false;
			startedFall = true;
		}
		if(isDashing)
		{
			isDashing = false;
			dashCounter = dashTime;
			dashScale = 1;
		}
		if(onGround)
		{
			horizontal = 0;
			animHolder.SetAnim(AnimationHolder.AnimationHandle.Idle);
		}		
	}
	
	/// <summary>
	/// Only re-enables input; states cleared by LockMovement are not restored.
	/// </summary>
	public void UnlockMovement()
	{
		hasInput = true;
	}
	
	/// <summary>
	/// Plays a new slice animation and sound when a new slice starts or its direction turns by more
	/// than 45 degrees.
	/// </summary>
	public void SliceAnimMaybe()
	{
		Vector2 sliceDirection = SliceHandling.Instance.GetSliceVector.normalized;
		if(Vector2.Angle(sliceDirection, lastSliceDirection) > 45 || SliceHandling.Instance.newSlice)
		{
			animHolder.CycleSliceAnim();
			SoundPlayer.CreateSourceAtPoint(SliceHandling.Instance.sounds.slice, transform, false);
			lastSliceDirection = sliceDirection;
			SliceHandling.Instance.newSlice = false;
		}
	}
	
	/// <summary>
	/// Both overloads take the damage source's position for knockback direction.
	/// </summary>
	public void TakeDamage(EnemyScript enemy, int damage)
	{
		Debug.Log("Just got touched by "+enemy.name+"!!! EWWWW!");
		TakeDamage(enemy.transform.position, damage);
	}
	
	public void TakeDamage(Projectile projectile, int damage)
	{
		Debug.Log("Just got touched by "+projectile.name+"!!! EWWWW!");
		TakeDamage(projectile.transform.position, damage);
	}
	
	/// <summary>
	/// Ignored while invulnerable or already taking damage; otherwise cancels all movement states,
	/// subtracts health and knocks the character back or ends the game.
	/// </summary>
	public void TakeDamage(Vector3 position, int damage)
	{
		if(invulnerable || takingDamage)
		{
			return;	
		}
		
		SoundPlayer.CreateSourceAtPoint(sounds.damage, transform, false);
		
		HasBeenHurtOnLevel = true;
		// Knockback points away from the source; the Unity sign of 0 is 1, so a source at the same
		// x pushes right.
		float dir = Mathf.Sign(charControllerRef.transform.position.x-position.x);
		
		takingDamage = true;
		isDashing = false;
		dashCounter = 0;
		dashScale = 1;
		onWall = false;
		SoundPlayer.StopLoop(transform, sounds.wallHug);
		SoundPlayer.StopLoop(transform, sounds.helicopter);
		isDashingDown = false;
		isFloating = false;
		hasJumped = false;
		animHolder.SetAnim(AnimationHolder.AnimationHandle.Fall);
		
		// Being hurt frees the character from a spider and knocks it straight up.
		if(grabbedBySpider)
		{
			hasInput = true;
			grabbedBySpider = false;
			spiderGrabbingMe.GetComponent<Spider>().LetGoOfFinn();
			dir = 0;	
		}
		
		Health-=damage;
		GUIHandler.Instance.SetLives(Health);
		
		// At zero health or less the game-over sequence starts and no knockback or invincibility
		// follows.
		if(Health <= 0)
		{
			StartCoroutine(GameOver());
			return;
		}
		
		StartCoroutine(InvincibilityTime(invincibilityTime));
		
		if(skydiving)
		{
			StartCoroutine(TakeDamageSkydiving());
		}
		else
		{
			// With damageJump (50,50) and the source on the left, horizontal becomes 50 and
			// vertical 50; takingDamage ends on landing, wall grab, bounce or double jump.
			horizontal = dir*damageJump.x;
			vertical = damageJump.y;
		}
	}
	
	/// <summary>
	/// Stops coroutines on the dialog and guest objects, disables the controller so Update stops
	/// moving the character, then reloads the current level after the longer of the fade and the
	/// game-over animation.
	/// </summary>
	public IEnumerator GameOver()
	{
		//GameOver
		foreach(FrozenGuest f in FindObjectsOfType(typeof(FrozenGuest)))
		{
			f.StopAllCoroutines();	
		}
		foreach(DialogContainer d in FindObjectsOfType(typeof(DialogContainer)))
		{
			d.StopAllCoroutines();	
		}
		
		HasInput = false;
		// Disabling the controller is what makes Update return early during the wait.
		charControllerRef.enabled = false;
		SoundPlayer.CreateSourceAtPoint(sounds.death, transform, false);
		float wait = GUIHandler.Instance.TriggerGameOverAnim();
		GUIHandler.Instance.TriggerFadeOut(deathFadeTime);
		// Waits for whichever is longer, so neither the fade nor the animation is cut short.
		yield return new WaitForSeconds(Mathf.Max(deathFadeTime, wait));
		HasBeenHurtOnLevel = false;
		AngeredGhostOnLevel = false;
		Application.LoadLevel(Application.loadedLevel);
		yield return 0;
	}
	public float deathFadeTime = 1;
	
	/// <summary>
	/// Gives a half-second hop under normal gravity during a skydive, then resumes the skydive dive
	/// state.
	/// </summary>
	IEnumerator TakeDamageSkydiving()
	{
		vertical = damageJump.y;
		float damageTime = 0.5f;
		float t = 0;
		while(t < damageTime)
		{
			vertical+=gravity*Time.deltaTime;
			
			yield return 0;
			t += Time.deltaTime;
		}
		vertical = 0;
		isSkydiveDashingDown = true;
		isFloating = false;
		takingDamage = false;
	}
	
	/// <summary>
	/// Makes the character invulnerable for time seconds while blending its current sprites between
	/// damageColor and standardColor along invincibilityBlinkCurve.
	/// </summary>
	public IEnumerator InvincibilityTime(float time)
	{
		bool oldInvulnerable = invulnerable;
		invulnerable = true;
		float t = 0;
		Color startColor = standardColor;
		while(t < time)
		{
			float blend = invincibilityBlinkCurve.Evaluate(t/time);
			// Sprites are looked up each frame from the current animation node, so the blink
			// follows animation changes.
			foreach(PackedSprite s in animHolder.CurrentNode.GetComponentsInChildren<PackedSprite>())
			{
				s.SetColor(Color.Lerp(damageColor, startColor,blend));
			}
			t+=Time.deltaTime;
			yield return 0;	
		}
		
		// Restores whatever invulnerable held when this began, so a value set in between is
		// overwritten.
		invulnerable = oldInvulnerable;
		animHolder.RestoreAnim(animHolder.CurrentNode);
	}
	
	/// <summary>
	/// Sets running speed in dir for scripted movement; dir is expected to be -1, 0 or 1.
	/// </summary>
	public void Move(int dir)
	{
		horizontal = wasHorizontal = dir*runSpeed;
		if(onGround)
		{
			animHolder.SetAnim(AnimationHolder.AnimationHandle.Run);
			SoundPlayer.CreateSourceAtPoint(sounds.walk, transform, true);
		}
		animHolder.SetDirection(dir);
	}
	
	/// <summary>
	/// Set by FallOut and read through FallenOut; Restart clears it.
	/// </summary>
	bool fallenOut = false;
	
	public bool FallenOut 
	{
		get 
		{
			return fallenOut;
		}
	}
	
	public void FallOut()
	{
		fallenOut = true;
	}
	
	/// <summary>
	/// Sphere-casts 5 units toward the wall from a third of the height above the centre; no hit
	/// means the upper body has cleared the wall top.
	/// </summary>
	bool JustBelowCorner()
	{
		RaycastHit hitinfo;
		return !Physics.SphereCast(charControllerRef.transform.position+new Vector3(0, charControllerRef.height/3, 0), charControllerRef.radius, transform.right*wallDirection, out hitinfo, 5, 1<<LayerMask.NameToLayer("Collision"));
	}
	
	/// <summary>
	/// Resets the character to a neutral falling state and unlocks touch, as after respawning.
	/// </summary>
	public void Restart()
	{
		// Awake is run again so the control placement matches the current options.
		Awake();
		fallenOut = false;
		SoundPlayer.CreateSourceAtPoint(sounds.fall, Camera.main.transform, false);
		
		startPos = -Vector3.one;
		horizontal = 0;
		wasHorizontal = 0;
		vertical = 0;
		holdTimer = 0;
		dashCounter = 0;
		dashScale = 1;
		isJumping = false;
		onGround = false;
		onWall = false;
		SoundPlayer.StopLoop(transform, sounds.wallHug);
		isFloating = false;
		startedFall = false;
		isDashing = false;
		hasDashed = false;
		isDashingDown = false;
		hasJumped = false;
		
		UnlockMovement();
		SliceHandling.Instance.UnlockTouch();
		lumpy = false;
		lumpyTimer = 0;
		skydiving = false;
		currentlyFacing = 1;
		animHolder.SetDirection(currentlyFacing);
		animHolder.SetAnim(AnimationHolder.AnimationHandle.Fall);
		iDir = InputDirection.None;
		if(grabbedBySpider)
		{
			EscapeSpider();
		}
		wallSlider.Restart();
	}
	
	/// <summary>
	/// Refills health to GUIHandler's life count.
	/// </summary>
	public void MaxHealth()
	{
		Health = GUIHandler.Instance.NumberOfLives;
	}
	
	/// <summary>
	/// Places the burst at the feet, one radius behind the facing direction, then plays it.
	/// </summary>
	void JumpParticles()
	{
		jumpParticles.transform.position = charControllerRef.transform.position+ 
			new Vector3(-charControllerRef.radius*currentlyFacing, -charControllerRef.height/2, 0);
		jumpParticles.Play();
	}
	
	public void StopWalkLoop()
	{
		SoundPlayer.StopLoop(transform, sounds.walk);
	}
	
	public void StopGlideLoop()
	{
		SoundPlayer.StopLoop(transform, sounds.helicopter);
	}
	
	/// <summary>
	/// Zeroes this level's collected counts; Start calls it so each level begins empty.
	/// </summary>
	public void ClearCollected()
	{
		CollectedCandy = 0;
		CollectedDiamond = 0;
		CollectedFruit = 0;
		CollectedMetal = 0;
		CollectedSoulless = 0;
	}
	
	/// <summary>
	/// Adds this level's collected items to the saved totals and writes them.
	/// </summary>
	public void AddCollectedToTreasure()
	{
		int oldc, oldd, oldf, oldm, olds, totjunk;
		
		PersistantData.Instance.GetData(PersistantData.Save.Candy, out oldc);
		PersistantData.Instance.GetData(PersistantData.Save.Diamonds, out oldd);
		PersistantData.Instance.GetData(PersistantData.Save.Fruits, out oldf);
		PersistantData.Instance.GetData(PersistantData.Save.Metal, out oldm);
		PersistantData.Instance.GetData(PersistantData.Save.Soulless, out olds);
		PersistantData.Instance.GetData(PersistantData.Save.JunkPicked, out totjunk);
		
		oldc += CollectedCandy;
		oldd += CollectedDiamond;
		oldf += CollectedFruit;
		oldm += CollectedMetal;
		olds += CollectedSoulless;
		
		// JunkPicked is a running total of all items over all levels.
		var currentLevelJunk = CollectedCandy + CollectedDiamond + CollectedFruit + CollectedMetal + CollectedSoulless;
		var added = currentLevelJunk + totjunk;
		// Passing 1000 total items reports achievement progress through GameCenterHandler when it
		// exists.
		if (added>1000)
		{
			if (GameCenterHandler.Instance)
			{
				string id = GameCenterHandler.Instance.GetAchievementId (10);
				GameCenterHandler.Instance.ReportProgress (id, 100);
				Debug.LogWarning ("ACHIEVEMENT: " + id);
			}
			else
			{
				Debug.LogWarning ("No GameCenter object found.");
			}
		}
		else
		{
			Debug.Log("Junk :" + added);
		}
		
		// Each saved type is clamped to 0–999: 990 saved plus 20 collected stores 999.
		oldc = Mathf.Clamp(oldc, 0, 999);
		oldd = Mathf.Clamp(oldd, 0, 999);
		oldf = Mathf.Clamp(oldf, 0, 999);
		oldm = Mathf.Clamp(oldm, 0, 999);
		olds = Mathf.Clamp(olds, 0, 999);
		
		PersistantData.Instance.SetData(PersistantData.Save.Candy, oldc);
		PersistantData.Instance.SetData(PersistantData.Save.Diamonds, oldd);
		PersistantData.Instance.SetData(PersistantData.Save.Fruits, oldf);
		PersistantData.Instance.SetData(PersistantData.Save.Metal, oldm);
		PersistantData.Instance.SetData(PersistantData.Save.Soulless, olds);
		// The all-time total is stored without clamping.
		PersistantData.Instance.SetData(PersistantData.Save.JunkPicked, added);
		
		PersistantData.Instance.Write();
	}
}
