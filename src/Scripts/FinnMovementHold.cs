/*
 * Moves the player character, using a CharacterController and touch gestures, and also tracks
 * health and the items collected on the level. Touch callbacks sort each gesture into a hold, a
 * tap or a swipe direction. They write the shared velocity fields horizontal and vertical, the
 * remembered run velocity wasHorizontal, and state flags such as onGround, onWall, isFloating,
 * isDashing and isDashingDown. Update reads those fields each frame, applies gravity, glide,
 * wall-slide and dash timing, and moves the controller through SetFlags. SetFlags clears floor,
 * wall and ceiling, calls Move, and relies on HitCollider being invoked for the resulting hits to
 * refill them. Other scripts change the same state through Bounce, FanBlow, TakeDamage, the
 * spider, skydive and lumpy hooks, and Restart.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using System;

/// <summary>
/// Touchable supplies the touch callbacks overridden below, and Instance lets other scripts reach
/// the live component.
/// </summary>
public class FinnMovementHold : Touchable
{
	#region Variables
	
	// ----------------------------------------------
	// Public variables
	// ----------------------------------------------
	
	// Movement
	public float runSpeed = 20f;
	/// <summary>
	/// Vertical velocity set by every jump; Update also divides |vertical| by it to choose the
	/// point on gravityCurve.
	/// </summary>
	public float jumpSpeed = 20f;
	/// <summary>
	/// Added to vertical each unscaled second, times gravityScale, whenever no horizontal dash is
	/// running.
	/// </summary>
	public float gravity = -30f;
	public float holdTime = 0.25f;
	/// <summary>
	/// Once airborne and not gliding or dashing down, dropping below this vertical speed switches
	/// to the fall animation and stops the camera following upwards.
	/// </summary>
	public float fallAnimTreshold = 10f;
	/// <summary>
	/// Lowest vertical speed allowed while sliding on a wall; when it is negative, a Sticky wall
	/// stops the slide completely.
	/// </summary>
	public float slideVelocity = -10f;
	/// <summary>
	/// Lowest vertical speed allowed while gliding, which turns gliding into a slow capped descent.
	/// </summary>
	public float glideVelocity = -15f;
	/// <summary>
	/// Length of a horizontal dash in seconds; dashCounter counts down from it and the dash curve
	/// is sampled at the elapsed fraction.
	/// </summary>
	public float dashTime = 1f;
	/// <summary>
	/// dashScale is set to dashSpeedScale * dashSpeedCurve + 1, so with 1.5 and a curve value of 1
	/// the run speed is multiplied by 2.5.
	/// </summary>
	public float dashSpeedScale = 1.5f;
	/// <summary>
	/// Vertical velocity assigned when a downward swipe starts a dash down.
	/// </summary>
	public float dashDownSpeed = -70f;
	/// <summary>
	/// Added to vertical each second of a dash down, but only while vertical is still above
	/// -maxDashDownSpeed.
	/// </summary>
	public float dashDownGravity = 2f;
	public float maxDashDownSpeed = 140f;
	/// <summary>
	/// Knockback on damage: x is multiplied by the side away from the hit source, y becomes the
	/// vertical speed.
	/// </summary>
	public Vector2 damageJump = new Vector2(50f, 50f);
	/// <summary>
	/// When false, touch moves and releases are ignored until the damage knockback ends on landing
	/// or on a wall.
	/// </summary>
	public bool inputWhenHurt = true;
	/// <summary>
	/// A wall slide starts only while vertical is below this value, unless the character is
	/// dashing, blown by a fan or hurt.
	/// </summary>
	public float wallHugThreshold;
	
	// public but hide
	[HideInInspector] public float currentlyFacing = 1f;
	
	/// <summary>
	/// Gesture radius in touch coordinates: a finger within 1.5 times this of the start point
	/// counts as holding, beyond it as a swipe.
	/// </summary>
	public float touchDiff =0.09f;
	
	/// <summary>
	/// Grace period in seconds after leaving the ground during which an up or diagonal-up swipe
	/// still gives a ground jump.
	/// </summary>
	public float jumpAfterLedgeTimer = 1.0f;
	public CharacterController charControllerRef;
	public PackedSprite sprite;

	public AnimationCurve invincibilityBlinkCurve;
	public Color damageColor;
	public Color standardColor;
	public float invincibilityTime;
	
	/// <summary>
	/// Multiplier on horizontal in the movement vector; every path that ends a dash sets it back to
	/// 1.
	/// </summary>
	private float dashScale = 1f;
	/// <summary>
	/// True after falling has begun and the fall animation was chosen; any collision or glide
	/// resets it, and IsFalling exposes it.
	/// </summary>
	private bool startedFall = true;
	
	/// <summary>
	/// Seconds that the lumpy state lasts before Update resets the level.
	/// </summary>
	public float lumpyTime = 10f;
	
	public WallSlider wallSlider;
	
	public bool eightWayControl;
	
	public bool invulnerable;
	
	/// <summary>
	/// Rate used by the Lerp calls that ease glideHorizontal toward its target while gliding or
	/// skydiving.
	/// </summary>
	public float floatAcc;
	
	public AnimationHolder animHolder;
	/// <summary>
	/// When set, Awake moves this object to the ControlNode's place and shows controlVisual; the
	/// control alpha is then 0.6 while touching and 0.3 idle, instead of 0.3 and 0.
	/// </summary>
	public bool staticControlEnabled;
	public GameObject controlVisual;
	public GameObject shadowObject;
	
	/// <summary>
	/// Lowest vertical speed while not dashing down; EndSkydive also starts the normal fall at this
	/// speed.
	/// </summary>
	public float fallVelocityCap = -130f;
	
	// sounds
	public Sounds sounds;
	
	// particles
	public ParticleSystem stickyParticles;
	public ParticleSystem stompParticles;
	public ParticleSystem jumpParticles;
	
	/// <summary>
	/// Vertical value given to the skydive glide, which Update eases into glideHorizontal.
	/// </summary>
	public float skydiveGlideSpeed = 1f;
	/// <summary>
	/// Vertical value given when a downward swipe starts a skydive dash down.
	/// </summary>
	public float skydiveDashSpeed = -1f;
	
	/// <summary>
	/// Air jumps, and the air Right/Left actions, only run while vertical is below this, so near
	/// the top of an arc or on the way down.
	/// </summary>
	public float doubleJumpThreshold = 0.5f;	
	
	// ----------------------------------------------
	// Private variables
	// ----------------------------------------------
	
	// Restart
	private Vector3 startPos;
	
	// Movement
	private float horizontal;
	/// <summary>
	/// Last intended run velocity, kept when horizontal is zeroed by a wall or landing; wall jumps
	/// flip it, and a repeated swipe in its direction dashes.
	/// </summary>
	private float wasHorizontal;
	private float vertical;

	/// <summary>
	/// Seconds the finger has stayed inside the hold radius; a value above zero on release with no
	/// direction recognised makes the release a tap.
	/// </summary>
	private float holdTimer;
	/// <summary>
	/// Seconds left in the current horizontal dash.
	/// </summary>
	private float dashCounter;
	/// <summary>
	/// +1 when the last wall hit lies to the right, -1 when it lies to the left, as set by WallHit
	/// from the contact normal.
	/// </summary>
	private int wallDirection = 1;
	
	private bool isJumping;
	private bool onGround;
	private bool onWall;
	private bool byWall;
	private bool byBreakable;
	private bool isFloating;
	private bool isDashing;
	private bool hasDashed;
	private bool isDashingDown;
	private bool hasJumped;

	/// <summary>
	/// Surfaces whose normal is within this many degrees of up count as floor even when standing
	/// still.
	/// </summary>
	public float slipLimit = 40f;
	
	private bool hasInput = true;
	private bool againstWall;
	private bool isStuck;
	private bool camFollowsUpwards;
	private bool takingDamage;
	public float fanNoGlideMultiplier = 0.2f;
	
	private bool onIce;
	private bool lumpy;
	private bool climbingCorner;
	
	private float timeScale = 1f;
	
	/// <summary>
	/// Set every frame from gravityCurve, or to 1 while dashing.
	/// </summary>
	protected float gravityScale = 1f;
	private float lumpyTimer;
	/// <summary>
	/// Seconds since the last frame with a floor contact; the jump grace period compares it to
	/// jumpAfterLedgeTimer.
	/// </summary>
	private float timeSinceGround;
	
	// Spider
	private bool grabbedBySpider;
	private Transform spiderGrabbingMe;
	/// <summary>
	/// How far a mostly upward swipe must lean against the facing direction, in touch x units, to
	/// turn the double jump backwards.
	/// </summary>
	public float backJumpThreshold = 0.025f;
	
	// Skydiving
	private bool skydiving;
	
	// Singleton
	private static FinnMovementHold instance = null;
	
	// Health
	private int health;
	
	// ------------------------------------------------------
	// Collisions
	private bool wasOnGround;
	/// <summary>
	/// Contacts found during the current SetFlags call only; SetFlags nulls them before each Move
	/// and turns them into CollisionFlags.
	/// </summary>
	private Collider wall, floor, ceiling;
	/// <summary>
	/// The most recent contact of each kind, kept across frames for sticky and breakable wall
	/// checks.
	/// </summary>
	private Collider lastWall, lastFloor, lastCeiling;
	
	/// <summary>
	/// Count of too-steep slope hits during one Move; only the first hit is stored in slipHit, and
	/// SetFlags resets both afterwards.
	/// </summary>
	private int slips = 0;
	private ControllerColliderHit slipHit = null;
	// ------------------------------------------------------
	
	// iPad scaling
	private float iPadScale = 1.5f;
	
	private Renderer visuals;
	public SphereCollider fistCollider;
	
	// General private variables
	private bool blown;
	
	/// <summary>
	/// Distance along the spider's up axis between the spider and the grabbed character.
	/// </summary>
	private float spiderOffset = 10f;
	
	/// <summary>
	/// Eased horizontal speed while gliding, which replaces horizontal in the movement vector;
	/// during a skydive it holds an eased vertical speed instead.
	/// </summary>
	private float glideHorizontal;
	
	// Input Direction
	private InputDirection iDir;
	/// <summary>
	/// Facing (+1 or -1) chosen by FindInputDirection for the last Up swipe; the double jump turns
	/// to it.
	/// </summary>
	private int upInputDirection;
	
	private bool oldFloorExists;
	private bool touching;
	
	private Vector3 floorPos;
	private Vector3 oldFloorPos;
	
	public float hardInputThreshold = 3f;
	private bool forbiddenInputFromAbove = false;
	/// <summary>
	/// Swipe vector of the last acted direction; a new swipe within 45 degrees of it is ignored,
	/// and Update clears it when a touch is cancelled or the mouse is released.
	/// </summary>
	private Vector3 lastDiff;

	private bool isSkydiveDashingDown;
	
	public float deathFadeTime = 1f;

	private bool strongInput;
	
	private bool fallenOut;
	
	// Public Properties
	public bool StandsByWall {
		get { return byWall; }
	}
	public bool IsSkydiving {
		get { return skydiving; }
	}
	
	// Health and item collection
	public int Health
	{
		get { return health; }
		set { health = value; }
	}
	
	public int CollectedCandy {get; set;}
	public int CollectedDiamond {get; set;}
	public int CollectedFruit {get; set;}
	public int CollectedMetal {get; set;}
	public int CollectedSoulless {get; set;}
	
	// Public properties
	public static FinnMovementHold Instance
	{
		get { return instance; }
	}
	
	public float Direction
	{
		// Facing direction only while the character is actually running (|horizontal| above 0.1),
		// otherwise 0.
		get { return Mathf.Abs(horizontal) > 0.1f ? currentlyFacing : 0f; }
	}
	
	public bool Dashing
	{
		get { return isDashing || isDashingDown; }
	}
	
	public bool IsOnGround
	{
		get { return onGround; }
	}
	
	public bool IsFloating
	{
		get { return isFloating; }
	}
	
	public bool IsIdle
	{
		// Uses the dash-scaled speed, so a dash at nonzero horizontal is never idle.
		get { return Mathf.Abs(horizontal * dashScale) < 0.1f; }
	}
	
	public bool IsDashing
	{
		get { return isDashing; }
	}
	
	public bool IsDashingDown
	{
		get { return isDashingDown; }
	}
	
	public bool IsFalling
	{
		get { return startedFall; }
	}
	
	public bool CameraShouldFollowUpwards
	{
		get { return camFollowsUpwards; }
	}
	
	public bool CanBeHurt
	{
		get { return (!takingDamage && !invulnerable); }
	}
	
	public bool IsLumpy
	{
		get { return lumpy; }
	}
	
	public bool HasInput
	{
		get { return hasInput;	}
		set { hasInput = value; }
	}

	public bool HasBeenHurtOnLevel {get; set;}

	public bool AngeredGhostOnLevel {get; set;}

	#region BioStats

	public bool hasJumpedEver {get; set;}
	public bool hasDoubleJumpedEver {get; set;}
	public bool hasDashedEver {get; set;}
	public bool hasDashedDownEver { get; set; }
	public bool hasStoppedEver { get; set; }
	public bool hasFloatedEver { get; set; }
	#endregion 
	#endregion
	
	#region Functions
	
	void Awake ()
	{
		// Restart calls Awake again, so this reparenting and the instance registration run once
		// per respawn as well.
		if (staticControlEnabled)
		{
			GameObject controlNode = GameObject.Find("ControlNode");
			if (controlNode != null)
			{
				transform.parent = controlNode.transform.parent;
				transform.localPosition = controlNode.transform.localPosition;
			}
			controlVisual.active = true;
		}
		
		// Each Awake overwrites the static reference; OnDestroy clears it.
		instance = this;
	}

	void Start ()
	{
		// Health starts from the GUI's configured life count, and the GUI display is synced right
		// away.
		health = GUIHandler.Instance.NumberOfLives;
		GUIHandler.Instance.SetLives(health);
		
		SoundPlayer.CreateSourceAtPoint(sounds.begin, transform, false, 1f, 1f);
		
		// Bring Finn to proper starting position set by checkpoint/respawn
		charControllerRef.transform.position = RespawnHandling.Instance.GetInitialSpawn();
		
		// Set camera to look at Finn
		CamFollow cam = (CamFollow)FindObjectOfType(typeof(CamFollow));
		// The camera is snapped after the spawn position is applied, so it starts on the respawn
		// point.
		cam.BringCameraToFinn();
		
		// Detached so particles already emitted stay where the jump happened instead of moving
		// with the character.
		jumpParticles.transform.parent = null;

		// Resets every sprite under the parent to the normal tint, undoing any damage blink color.
		foreach(PackedSprite p in transform.parent.GetComponentsInChildren<PackedSprite>()) 
		{
			p.SetColor(standardColor);
		}
		
		// The animation holder must be initialised before the first SetAnim call.
		animHolder.Init();
		animHolder.SetAnim(AnimationHolder.AnimationHandle.Fall);

		// Level counters start at zero; AddCollectedToTreasure later adds them to the saved
		// totals.
		ClearCollected();

		HasBeenHurtOnLevel = false;
		AngeredGhostOnLevel = false;

	}
	
	void Update ()
	{
		
		// Zeroing z every frame keeps the controller on the 2D plane whatever Move or a collision
		// did.
		charControllerRef.transform.position = Vector3.Scale(charControllerRef.transform.position, new Vector3(1f, 1f, 0f));
		
		if(Input.GetKeyDown(KeyCode.Z)) Time.timeScale = 3f;
		else if(Input.GetKeyUp(KeyCode.Z)) Time.timeScale = 1f;
	
		if(Input.GetKeyDown(KeyCode.I)) invulnerable = !invulnerable;
	
		if(Input.GetKeyDown(KeyCode.J))
		{
			PersistantData.Instance.ResetCurrency();
			PersistantData.Instance.Write();
			CollectedCandy = 4;
			CollectedDiamond = 32;
			CollectedFruit = 16;
			CollectedMetal = 8;
			CollectedSoulless = 2;
		}
	
		if(Input.GetKeyDown(KeyCode.S))
		{
			IngameButtonCallbacks callbacks = FindObjectOfType(typeof(IngameButtonCallbacks)) as IngameButtonCallbacks;
		
			if(callbacks)
			{
				Debug.Log("FinnMovement.Update() will call PauseButton()");
				callbacks.PauseButton ();
			}
		}

		// Clearing lastDiff after a cancelled touch or mouse release lets the next swipe in the
		// same direction act again.
		foreach(var t in Input.touches) {
			if (t.phase == TouchPhase.Canceled) {
				lastDiff = Vector3.zero;
			}
		}
		if (Input.GetMouseButtonUp(0)) {
			lastDiff = Vector3.zero;
		}
			
		float deltaTime = Time.deltaTime;
		
		// A disabled controller (GameOver disables it) stops all movement processing, though the
		// input handling above still runs.
		if(!charControllerRef.enabled) return;
		
		// While paused the frame runs with zero time, so gravity, timers and movement do nothing.
		if (PauseContainer.IsPaused)
		{
			deltaTime = 0f;
		}
		
		// While grabbed, the position is pinned below the spider along its up axis and no other
		// movement is processed.
		if(grabbedBySpider)
		{
			charControllerRef.transform.position = spiderGrabbingMe.position - spiderGrabbingMe.up * spiderOffset;
			return;
		}
				
		#region Skydiving

		// Skydiving replaces normal physics: only vertical motion is applied, with glideHorizontal
		// eased toward vertical and used as the fall speed, so horizontal input has no effect.
		if(skydiving)
		{
			glideHorizontal = Mathf.Lerp(glideHorizontal, vertical, Time.deltaTime*floatAcc);
			
			// Small effects
			charControllerRef.Move(new Vector3(0f, glideHorizontal, 0f) * Time.deltaTime);
				
			if(animHolder.IsSlicing) animHolder.ControlledUpdate(deltaTime);
			
			return;
		}
		
		#endregion
		
		// The curve is sampled at the fraction |vertical|/|jumpSpeed| of its last key's time; with
		// jumpSpeed 20, vertical 10 and a last key at 1, it is evaluated at 0.5. The curve needs
		// at least one key.
		gravityScale = isDashing ? 1f : gravityCurve.Evaluate(gravityCurve.keys[gravityCurve.keys.Length - 1].time * (Mathf.Abs(vertical) / Mathf.Abs(jumpSpeed)));
		
		#region Gravity
		
		// Outside a dash, gravity lowers vertical; at gravity -30, scale 1 and 0.02 s per frame
		// that is -0.6 per frame, floored at fallVelocityCap unless dashing down. During a dash,
		// dashScale follows the dash curve instead.
		if(!isDashing) {
			vertical += gravity * gravityScale * deltaTime;
			if(!isDashingDown && vertical < fallVelocityCap) vertical = fallVelocityCap;
		}
		else dashScale = dashSpeedScale * dashSpeedCurve.Evaluate((dashTime - dashCounter)/dashTime) + 1;
		
		// Dash down changes vertical by dashDownGravity per second only until its size reaches
		// maxDashDownSpeed.
		if(isDashingDown && vertical  > -maxDashDownSpeed)
		{
			vertical += dashDownGravity * deltaTime;
			hasDashedDownEver = true;
		}

		if(isJumping) hasJumpedEver = true;
		if(hasJumped) hasDoubleJumpedEver = true;
		
		#endregion
		
		// Slow down your fall while holding onto wall
		if(onWall)
		{
			// Clamping to slideVelocity turns the fall into a slow slide while attached to a wall.
			if(vertical < slideVelocity){

				vertical = slideVelocity;

			} 
			
			// A Sticky wall holds the character still, except during the ledge hop started by
			// JustBelowCorner.
			if(lastWall != null && slideVelocity < 0f && lastWall.tag == "Sticky" && !climbingCorner) vertical = 0f;
			startedFall = false;
			
		}
		// Floating
		else if(isFloating && vertical < glideVelocity && !isDashingDown)
		{
			// Gliding caps the descent at glideVelocity and eases the drift speed toward the
			// current horizontal.
			hasFloatedEver = true;
			vertical = glideVelocity;
			glideHorizontal = Mathf.Lerp(glideHorizontal, horizontal, Time.deltaTime*floatAcc); 
			startedFall = false;
		}
		// Trigger falling animation
		else if(!isDashingDown && !isFloating && !startedFall && vertical < fallAnimTreshold && !onGround)
		{
			// Runs only once per fall because startedFall becomes true here; landing, a wall or
			// gliding clears it again.
			startedFall = true;
			animHolder.SetAnim(AnimationHolder.AnimationHandle.Fall);
			camFollowsUpwards = false;
		}
		
		// Reset speed from dashing
		if(isDashing)
		{
			// The dash ends when the counter runs out, and the character falls with normal speed.
			hasDashedEver = true;
			dashCounter -= deltaTime;
			startedFall = false;
			if(dashCounter <= 0)
			{
				Debug.Log("Dash reset.");
				animHolder.SetAnim(AnimationHolder.AnimationHandle.Fall);
				isDashing = false;
				startedFall = true;
				camFollowsUpwards = false;
				dashScale = 1f;
			}
		}
		
		// Horizontal speed is scaled by dashScale, which is 1 outside a dash.
		Vector3 movement = new Vector3(horizontal * dashScale, vertical, 0f);
		// A fan push in this frame sets blown, so the pushed horizontal is used instead of the
		// eased glide speed.
		if(isFloating && !blown) movement.x = glideHorizontal;
		
		// Moves the controller and returns Below, Sides and Above flags built from the colliders
		// that HitCollider recorded.
		CollisionFlags collisions = SetFlags(movement * deltaTime);
		
		// When moving without ground contact, outside every air state, and Collision-layer ground
		// lies within 10 units below the feet, the character is pushed down 700 units per second
		// so it sticks to steps and downward slopes.
		if((collisions & CollisionFlags.Below) == 0 && movement != Vector3.zero && !onWall && !IsOnGround && !startedFall && !isJumping && !IsDashingDown && !isDashing && !isFloating && !takingDamage && animHolder.CurrentNode != animHolder.fall && Physics.Raycast((Vector3)(Vector2)charControllerRef.transform.position + new Vector3(0f, -charControllerRef.height/2, 0f), Vector3.down, 10f, 1 << LayerMask.NameToLayer("Collision")))
		{
			collisions = SetFlags(new Vector3(0f, -Time.deltaTime * 700f, 0f));
			startedFall = true;
			onGround = true;
		}

		// Any contact ends the falling state.
		if(collisions != 0)
		{
			startedFall = false;
		}
		
		// Grows every frame and is reset below on any floor contact, which drives the jump grace
		// period.
		timeSinceGround += deltaTime;
		
		// Floor contact: all air state is cleared so jumps, the air dash and the glide are
		// available again.
		if((collisions & CollisionFlags.Below) != 0)
		{
			// A Breakable floor touched during a dash down does not count as landing, so the dash
			// down keeps going.
			if(!(floor.tag == "Breakable" && isDashingDown))
			{
				// Only the first frame of landing plays the landing sound and picks the ground
				// animation.
				if (!onGround) {
					horizontal = 0.0f;

					if(!isDashing)
					{
						SoundPlayer.CreateSourceAtPoint(sounds.land, transform, false, 1f, 1f);
						
						if(Mathf.Abs(horizontal) < 0.1f)
						{
							animHolder.SetAnim(AnimationHolder.AnimationHandle.Idle);
						}
						else{
							animHolder.SetAnim(AnimationHolder.AnimationHandle.Run);
							SoundPlayer.CreateSourceAtPoint(sounds.walk, transform, true, 1f, 1f);
						}
					}
					
					// Landing from a dash down adds the stomp particles and the dash-down sound.
					if(isDashingDown)
					{
						stompParticles.Play();
						SoundPlayer.CreateSourceAtPoint(sounds.dashDown, transform, false, 1f, 1f);
					}
				}
				
				// Stops the fall and resets the per-air-time allowances for double jump and air
				// dash.
				vertical = 0f;
				isJumping = false;
				hasJumped = false;
				onGround = true;
				climbingCorner = false;
				onWall = false;
				SoundPlayer.StopLoop(transform, sounds.wallHug);
				
				hasDashed = false;
				isDashingDown = false;
				isFloating = false;
				
				// Damage knockback ends on landing and all horizontal motion stops.
				if(takingDamage)
				{
					animHolder.SetAnim(AnimationHolder.AnimationHandle.Idle);
					
					horizontal = wasHorizontal = 0f;
					
					takingDamage = false;
				}
			}
			// Reset even for a Breakable floor passed during a dash down, so the jump grace period
			// restarts.
			timeSinceGround = 0f;
		}
		else if(!isDashing)
		{
			// Leaving the ground is not recorded during a dash, because SetFlags decides that with
			// its own raycast.
			onGround = false;
			byWall = false;
			byBreakable = false;
		}
		
		// Side contact is handled two ways: in the air it can start a wall slide; on the ground it
		// only stops the run against the wall.
		if((collisions & CollisionFlags.Sides) != 0)
		{
			// Only a fresh wall contact in the air is handled here.
			if(!onWall && !onGround)
			{
				// A rising jump does not grab a wall unless it is a dash, a fan push or a
				// knockback.
				if(vertical < wallHugThreshold || isDashing || blown || takingDamage)
				{
					if(wall.tag != "NoWallSlide")
					{
						// The character must face the wall, so moving away from a wall does not
						// grab it; knockback grabs in either direction.
						if(wallDirection == currentlyFacing || takingDamage)
						{
							// A Breakable wall hit during a dash is left to the dash and not
							// grabbed.
							if(!(wall.tag == "Breakable" && isDashing))
							{
								// Wallsliding animation
								animHolder.SetAnim(AnimationHolder.AnimationHandle.WallSlide);
								horizontal = 0f;
								isJumping = false;
								hasJumped = false;
								hasDashed = false;						
								onWall = true;
								
								// Support Mario effect
								if(JustBelowCorner())
								{
									// No geometry just above the wall edge, so instead of sliding
									// the character hops over: half a jump (10 at jumpSpeed 20)
									// while running toward the wall, and the double jump is used
									// up.
									horizontal = wasHorizontal = runSpeed * wallDirection;
									climbingCorner = true;
									vertical = jumpSpeed * 0.5f;
									
									hasJumped = true;
									isJumping = true;
									startedFall = false;
									animHolder.SetAnim(AnimationHolder.AnimationHandle.DoubleJump);
								}
								else
								{
									climbingCorner = false;
									// A Sticky wall plays particles aimed away from the wall and
									// upward.
									if(wall.tag == "Sticky")
									{
										stickyParticles.transform.forward = new Vector3(wallDirection, 0f, 0f) + Vector3.up;
										stickyParticles.Play();
										SoundPlayer.CreateSourceAtPoint(sounds.stickyLand, transform, false, 1f, 1f);
									}
									
									// Set facing to same as wall to support wallhug	
									isFloating = false;
									isDashingDown = false;
									// Facing the wall, and wasHorizontal set just below to point
									// into it, are what the Up swipe later flips to jump away from
									// the wall.
									currentlyFacing = wallDirection;
									SoundPlayer.CreateSourceAtPoint(sounds.wallHug, transform, true, 1f, 1f);
									
									// Track horizontal for jumps
									wasHorizontal = wallDirection * runSpeed;
									
									animHolder.SetDirection(currentlyFacing);
								}
								
								if(takingDamage)
								{
									takingDamage = false;
								}
								
								// Grabbing a wall ends any dash at once.
								if(isDashing)
								{
									dashCounter = 0f;
									isDashing = false;
									dashScale = 1f;
								}
							}
						}
					}
				}
			}
			// Same as normal, except normal doesn't flip
			else if(!onWall && onGround && Mathf.Sign(horizontal) == wallDirection)
			{
				// On the ground the character turns idle against the wall without grabbing it;
				// since Mathf.Sign(0) is 1, standing still next to a wall on the right also
				// qualifies.
				if(!(wall.tag == "Breakable" && isDashing))
				{
					// Set idle, but not 0
					if(horizontal != 0f)
					{
						animHolder.SetAnim(AnimationHolder.AnimationHandle.Idle);
						horizontal = 0f;
					}
					
					// byWall makes the Left/Right swipe handlers refuse to run into this wall
					// unless it is Breakable.
					byWall = true;
					if(wall.tag == "Breakable") byBreakable = true;
					
					if(isDashing)
					{
						dashCounter = 0f;
						isDashing = false;
						dashScale = 1f;
					}
					
					isFloating = false;
				}
			}
		}	
		
		// A ceiling hit only cancels upward speed; falling speed is kept.
		if((collisions & CollisionFlags.Above) != 0)
		{
			if(vertical > 0f) vertical = 0f;
		}
		
		// The wall slide lasts only while wallSlider still reports a wall; leaving clears
		// wasHorizontal so a later wall jump does not use a stale direction.
		if(onWall)
		{
			onWall = IsOnWall();
			if(!onWall)
			{
				wasHorizontal = 0f;
			}
		}
		
		// While lumpy, the timer counts down toward a level reset.
		if(lumpy)
		{
			lumpyTimer -= deltaTime;

			// Outside dashes, vertical cannot go below zero, so the character floats instead of
			// falling, can always jump again, and the camera follows upwards.
			if(!Dashing){
				vertical = Mathf.Max(vertical, 0f);
				hasJumped = false;
				camFollowsUpwards = true;
			}
			
			// Once the time is up, the level is reset from the current position.
			if(lumpyTimer <= 0)
			{
				RespawnHandling.Instance.ResetLevel(transform.position, false);
			}
		}

		#region touchcodes
		// Without a finger down the character stops on the ground and stops gliding in the air, so
		// running and gliding last only while a touch is held.
		if(!touching)
		{
			if(onGround)
			{
				if(!isDashing && horizontal != 0){ 
					animHolder.SetAnim(AnimationHolder.AnimationHandle.Idle);
					horizontal = 0;
				}
			}
			else if (isFloating) {
				isFloating = false;
			}
		}
		#endregion

		// The slice animation is advanced with the paused-aware frame time.
		if(animHolder.IsSlicing) animHolder.ControlledUpdate(deltaTime);
		
		// Reset ground setup
		wasOnGround = IsOnGround;
		// blown lasts a single frame; FanBlow sets it again on each frame it pushes.
		blown = false;
	}
	
	void LateUpdate()
	{
		// Sphere radius for the ground probe below the character.
		const float offset = 5f;
		Vector3 pos = charControllerRef.transform.position;
		
		Ray shadowRay = new Ray(pos, Vector3.down);
		int collisionLayerMask = 1 << LayerMask.NameToLayer("Collision");
		
		RaycastHit hit;
		
		// Sphere-casts down up to 200 units on the Collision layer to place the shadow under the
		// character.
		if(Physics.SphereCast(shadowRay, offset, out hit, 200f, collisionLayerMask))
		{
			if(shadowObject)
			{
				// Finn will float approx. 5 units above the ground so just scale
				float scale = hit.distance;
				
				// A sphere of radius 5 stopping at distance d touches flat ground about d + 5
				// below the start, so the shadow is placed there.
				shadowObject.transform.position = pos + (scale + offset) * Vector3.down;
			}
		}
		else if(shadowObject)
		{
			// With no ground within range the shadow is parked 200 units below.
			shadowObject.transform.position = pos + Vector3.down * 200f;
		}
	}
	
	void OnDestroy ()
	{
		instance = null;
	}
	
	#region Touch Functions
	
	public override void OnTouchBegin (InputHandler.TouchInfo touchRef)
	{
		if (!hasInput) {
			return;
		}

		// Brightens the control visual while a finger is down.
		controlVisual.renderer.material.color = staticControlEnabled ? new Color(1f,1f,1f,0.6f) : new Color(1f,1f,1f,0.3f);
		
		base.OnTouchBegin (touchRef);
		
		// Each touch starts a new gesture: origin, direction and hold time are reset, and Update
		// sees touching as true.
		touching = true;
		startPos = touchRef.Position;
		iDir = InputDirection.None;
		holdTimer = 0f;
	}
	
	public override void OnTouchEnd (InputHandler.TouchInfo touchRef)
	{
		if (!hasInput) {
			return;
		}

		touching = false;
		base.OnTouchEnd(touchRef);
		
		// Dims or hides the control visual again when the finger lifts.
		controlVisual.renderer.material.color = staticControlEnabled ? new Color(1f,1f,1f,0.3f) : new Color(1f,1f,1f,0f);
		
		const float diminish = 4f;
		// A flick longer than touchDiff/4 is re-read as a swipe with the radius cut to a quarter;
		// with touchDiff 0.09 the hold radius becomes 0.03375, so a 0.05 flick becomes a swipe.
		// touchDiff is restored afterwards and the tap logic is skipped.
		if(Vector3.Distance(touchRef.Position, startPos) > touchDiff / diminish)
		{
			touchDiff /= diminish;
			FinnTouchMove(touchRef);
			touchDiff *= diminish;
			return;
		}
		// While grabbed, or while hurt with inputWhenHurt off, a release has no effect.
		if(grabbedBySpider || (takingDamage && !inputWhenHurt)) return;
		
		// Special Skydiving control
		if(skydiving)
		{
			// A tap while skydiving toggles between gliding and plain falling.
			if(iDir == InputDirection.None)
			{
				if(isFloating || isSkydiveDashingDown)
				{
					animHolder.SetAnim(AnimationHolder.AnimationHandle.Fall);
					vertical = 0f;
					isFloating = false;
					isSkydiveDashingDown = false;
					startedFall = true;
					
				}
				else
				{
					animHolder.SetAnim(AnimationHolder.AnimationHandle.Glide);
					SoundPlayer.CreateSourceAtPoint(sounds.helicopter, transform, true, 1f, 1f);
					vertical = skydiveGlideSpeed;
					isFloating = true;
					
					glideHorizontal = horizontal;
				}
			}
			
			return;
		}
		
		
		// Tap handling: the finger rested inside the hold radius for at least one move event and
		// no direction was recognised.
		if(holdTimer > 0f && iDir == InputDirection.None)
		{
			// A tap on the ground stops the run and any dash, except on ice where momentum is
			// kept.
			if(onGround)
			{
				// On ice a tap does not stop the character.
				if(!onIce)
				{
					if(Mathf.Abs(horizontal) > 0.1f) animHolder.SetAnim(AnimationHolder.AnimationHandle.Idle);
					horizontal = 0f;
					
					wasHorizontal = horizontal;
					
					hasStoppedEver = true;

					if(isDashing)
					{
						isDashing = false;
						dashScale = 1f;
						dashCounter = 0f;
					}
				}
			}
			else if(!onWall)
			{
				// In the air, a tap starts a glide unless already gliding or dashing down, and
				// cancels a dash.
				if(!isFloating && !isDashingDown)
				{
					animHolder.SetAnim(AnimationHolder.AnimationHandle.Glide);
					SoundPlayer.CreateSourceAtPoint(sounds.helicopter, transform, true, 1f, 1f);
					isFloating = true;
					
					glideHorizontal = horizontal;
					
					if(isDashing)
					{
						isDashing = false;
						dashScale = 1f;
						dashCounter = 0f;
					}
				}
				else if(isFloating)
				{
					// A tap while gliding drops out of the glide into a fall and stops the
					// propeller loop.
					isFloating = false;
					startedFall = true;
					animHolder.SetAnim(AnimationHolder.AnimationHandle.Fall);
					SoundPlayer.StopLoop(transform, sounds.helicopter);
				}
				else
				{
					// A tap during a dash down switches to a glide and uses up the double jump.
					animHolder.SetAnim(AnimationHolder.AnimationHandle.Glide);
					SoundPlayer.CreateSourceAtPoint(sounds.helicopter, transform, true, 1f, 1f);
					isFloating = true;
					isDashingDown = false;
					hasJumped = true;
					vertical = 0f;
				}
			}
		}
		
		// Clears gesture state so the next touch begins fresh.
		iDir = InputDirection.None;
		holdTimer = 0f;
		forbiddenInputFromAbove = false;
	}
	
	public override void SliceInto (InputHandler.TouchInfo touchRef, bool skipAllTheChecking = false)
	{
		// The slice moves downward (previous minus current points within 45 degrees of up) while
		// the character is on the ground, so the takeover is delayed and flagged.
		if(Vector3.Angle(Vector3.up, touchRef.LastPosition - touchRef.Position) < 45f && onGround)
		{
			forbiddenInputFromAbove = true;
		}
		else if(Vector2.Distance(transform.position, Camera.main.ViewportToWorldPoint(touchRef.LastPosition)) > GetComponent<SphereCollider>().radius/2f && Vector2.Distance(transform.position, Camera.main.ViewportToWorldPoint(touchRef.Position)) <= GetComponent<SphereCollider>().radius/2f || forbiddenInputFromAbove || skipAllTheChecking)
		{
			// The touch is taken from its current handler once the slice crosses into half the
			// sphere collider radius, or when flagged or forced; paused or input-locked states
			// refuse it.
			if(!PauseContainer.IsPaused && hasInput)
			{
				controlVisual.renderer.material.color = staticControlEnabled ? new Color(1f,1f,1f,0.6f) : new Color(1f,1f,1f,0.3f);
				
				// The previous handler is told the touch ended, then this object owns it and the
				// gesture origin restarts at the current point.
				touchRef.ObjectToHandle.OnTouchEnd(touchRef);
				startPos = touchRef.Position;
				touchRef.ObjectToHandle = this;
				forbiddenInputFromAbove = false;
				OnTouchMove(touchRef);
			}
		}
	}
	
	public override void OnTouchMove (InputHandler.TouchInfo touchRef)
	{

		// Without input, the touch is handed to the slicing system.
		if (!hasInput) {
			InputHandler.TouchInfo.InputRef.SwapTouchToSlice(touchRef);
			return;
		}

		base.OnTouchMove (touchRef);
		
		// While grabbed, or hurt with inputWhenHurt off, moves are ignored.
		if(grabbedBySpider || (takingDamage && !inputWhenHurt)) return;
		
		
		FinnTouchMove(touchRef);

		// Once a direction has been recognised and the finger is past touchDiff, the rest of the
		// drag becomes a slice.
		if ((touchRef.Position - startPos).magnitude > touchDiff && iDir != InputDirection.None) {
			InputHandler.TouchInfo.InputRef.SwapTouchToSlice(touchRef);
		}
	}
	
	void FinnTouchMove(InputHandler.TouchInfo touchRef)
	{
		// Everything below is measured from the touch origin saved in OnTouchBegin or SliceInto.
		Vector3 diff = touchRef.Position - startPos;
		
		// Inside 1.5 × touchDiff the gesture is a hold: on the ground run in the facing direction,
		// in the air start a glide.
		if(diff.magnitude <= touchDiff * 1.5f)
		{
			float frameTime = Time.deltaTime;
			// Adds frame time so OnTouchEnd can tell a tap from a touch that never registered a
			// hold.
			holdTimer += frameTime;
			
			if(onGround)
			{
				if(horizontal != runSpeed * currentlyFacing)
				{
					horizontal = runSpeed * currentlyFacing;
					animHolder.SetAnim(AnimationHolder.AnimationHandle.Run);
				}
			}
			else if(!isFloating && !IsOnWall())
			{
				// Holding in the air starts a glide unless wallSlider reports a wall.
				isFloating = true;
				animHolder.SetAnim(AnimationHolder.AnimationHandle.Glide);
			}
		}
		else
		{
			
			// Recorded before the repeat filter, so OnTouchMove and OnTouchEnd see the direction
			// even when it is not acted on.
			iDir = FindInputDirection(diff);
			
			// Continuing to drag in roughly the same direction fires the action only once.
			if (Vector3.Angle(diff, lastDiff) < 45f) {
				return;
			}
			lastDiff = diff;

			// Special Skydiving control
			if(skydiving)
			{
				// While skydiving, swipes only steer: Down dives, Up starts a glide, left and
				// right just turn.
				if(iDir == InputDirection.Down)
				{
					isSkydiveDashingDown = true;
					isFloating = false;
					animHolder.SetAnim(AnimationHolder.AnimationHandle.DashDown);
					vertical = skydiveDashSpeed;
				}
				else if(iDir == InputDirection.Up)
				{
					if(!isFloating)
					{
						isSkydiveDashingDown = true;
						isFloating = true;
						glideHorizontal = horizontal;
						animHolder.SetAnim(AnimationHolder.AnimationHandle.Glide);
						SoundPlayer.CreateSourceAtPoint(sounds.helicopter, transform, true, 1f, 1f);
						
						vertical = skydiveGlideSpeed;
					}
				}
				else if(iDir == InputDirection.Left)
				{
					currentlyFacing = -1f;
					animHolder.SetDirection(currentlyFacing);
				}
				else
				{
					currentlyFacing = 1f;
					animHolder.SetDirection(currentlyFacing);
				}
				
				return;
			}
			
			// Each case branches on the current state (stuck, dashing, on wall, on ground,
			// airborne) to pick one action.
			switch(iDir)
			{
				case InputDirection.Right:
					
					// On a Sticky floor a swipe only turns; wasHorizontal is set so the next jump
					// goes right.
					if(isStuck)
					{
						currentlyFacing = 1f;
						animHolder.SetDirection(currentlyFacing);
						// Set fake last direction for jumping
						wasHorizontal = runSpeed;
						break;
					}
					
					// A swipe against a running dash cancels it and runs right; a swipe the same
					// way does nothing.
					if(isDashing)
					{
						if(currentlyFacing == -1)
						{
							isDashing = false;
							dashScale = 1f;
							dashCounter = 0f;
							
							horizontal = wasHorizontal = runSpeed;
							currentlyFacing = 1f;
							animHolder.SetDirection(currentlyFacing);
							if(onGround)
							{
								animHolder.SetAnim(AnimationHolder.AnimationHandle.Run);
								SoundPlayer.CreateSourceAtPoint(sounds.walk, transform, true, 1f, 1f);
							}
							else animHolder.SetAnim(AnimationHolder.AnimationHandle.Fall);
						}
						else break;
					}
					else if(onWall)
					{
						// wasHorizontal below zero means the wall is on the left, so this jumps
						// off it to the right.
						if(wasHorizontal < 0)
						{
							// speed
							currentlyFacing = 1f;
							animHolder.SetDirection(currentlyFacing);
							horizontal = wasHorizontal = runSpeed;
							
							// movement
							animHolder.SetAnim(AnimationHolder.AnimationHandle.Jump);
							SoundPlayer.StopLoop(transform, sounds.wallHug);
							SoundPlayer.CreateSourceAtPoint(sounds.jump, transform, false, 1f, 1f);
							JumpParticles();
							vertical = jumpSpeed;
							onWall = false;
							isJumping = true;
							
							SoundPlayer.StopLoop(transform, sounds.wallHug);
						}
						else if(lastWall.tag == "Breakable")
						{
							// Swiping into a Breakable wall on the right launches a dash at it.
							animHolder.SetAnim(AnimationHolder.AnimationHandle.Dash);
							SoundPlayer.CreateSourceAtPoint(sounds.dash, transform, false, 1f, 1f);
							isDashing = true;
							vertical = 0f;
							horizontal =  runSpeed;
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
						// The right swipe is refused while pressed against a non-breakable wall on
						// the right.
						if(!byWall || wallDirection != 1 || byBreakable)
						{
							// A second right swipe while already heading right starts a ground
							// dash.
							if(wasHorizontal > 0f && !isDashing)
							{
								animHolder.SetAnim(AnimationHolder.AnimationHandle.Dash);
								SoundPlayer.CreateSourceAtPoint(sounds.dash, transform, false, 1f, 1f);
								isDashing = true;
								horizontal = wasHorizontal;
								dashCounter = dashTime;
							}
							else if(!onIce || horizontal == 0)
							{
								// Facing right, or running left, starts a right run; facing left
								// while stopped only turns to the right.
								if(currentlyFacing == 1 || horizontal < 0)
								{
									animHolder.SetAnim(AnimationHolder.AnimationHandle.Run);
									SoundPlayer.CreateSourceAtPoint(sounds.walk, transform, true, 1f, 1f);
									horizontal = runSpeed;
									wasHorizontal = horizontal;
									byWall = false;
									byBreakable = false;
								}
								else horizontal = wasHorizontal = 0;
								
								currentlyFacing = 1;
								animHolder.SetDirection(currentlyFacing);
							}
						}
					}
					else if(!isDashing && !hasDashed && !isDashingDown && !hasJumped && horizontal > 0)
					{
						// Air dash: once per air time, only while already moving right and before
						// any double jump; it stops vertical motion.
						animHolder.SetAnim(AnimationHolder.AnimationHandle.Dash);
						SoundPlayer.CreateSourceAtPoint(sounds.dash, transform, false, 1f, 1f);
						isFloating = false;
						vertical = 0f;
						horizontal = runSpeed;
						wasHorizontal = horizontal;
						isDashing = true;
						hasDashed = true;
						dashCounter = dashTime;
						currentlyFacing = 1f;
						animHolder.SetDirection(currentlyFacing);
					}
					else if(vertical < doubleJumpThreshold)
					{
						// Otherwise, near the top of an arc or falling, the character moves right
						// and then turns, jumps or toggles the glide.
						horizontal = wasHorizontal = runSpeed;
						
						// Turning from left to right in the air also spends the double jump, if it
						// is still unused.
						if(currentlyFacing == -1)
						{
							currentlyFacing = 1f;
							animHolder.SetDirection(currentlyFacing);
							
							if(!hasJumped && !hasDashed)
							{
								animHolder.SetAnim(AnimationHolder.AnimationHandle.DoubleJump);
								SoundPlayer.CreateSourceAtPoint(sounds.doubleJump, transform, false, 1f, 1f);
								JumpParticles();
								vertical = jumpSpeed;
								hasJumped = true;
							}
						}
						else if(!isDashingDown)
						{
							// Already facing right, the swipe starts a glide; if gliding faster
							// than half runSpeed (10 at 20), it ends the glide.
							if(!isFloating)
							{
								isFloating = true;
								animHolder.SetAnim(AnimationHolder.AnimationHandle.Glide);
								SoundPlayer.CreateSourceAtPoint(sounds.helicopter, transform, true, 1f, 1f);
								
								glideHorizontal = horizontal;
								vertical = glideVelocity;
							}
							else if(glideHorizontal > runSpeed * 0.5f)
							{
								animHolder.SetAnim(AnimationHolder.AnimationHandle.Fall);
								SoundPlayer.StopLoop(transform, sounds.helicopter);
								isFloating = false;
							}
						}
						// A right swipe also cancels a dash down into a plain fall.
						if(isDashingDown)
						{
							isDashingDown = false;
							vertical = 0f;
							animHolder.SetAnim(AnimationHolder.AnimationHandle.Fall);
						}
					}
					
					break;
				case InputDirection.RightUp:
					isStuck = false;
					byWall = byBreakable = false;
					
					// With the double jump spent, the diagonal swipe falls back to a glide.
					if(!isFloating && hasJumped)
					{
						isFloating = true;
						glideHorizontal = horizontal;
						animHolder.SetAnim(AnimationHolder.AnimationHandle.Glide);
						SoundPlayer.CreateSourceAtPoint(sounds.helicopter, transform, true, 1f, 1f);
					}
					
					if(isDashing)
					{
						isDashing = false;
						dashScale = 1f;
						dashCounter = 0f;
					}
					else if(isDashingDown)
					{
						isDashingDown = false;
						vertical = 0f;
					}
					
					
					// While not already in a jump, the swipe chooses a wall jump, ground jump or
					// fall jump.
					if(!isJumping)
					{					
						if(onWall)
						{
							// Jumps off only a wall on the left, where wasHorizontal points left
							// into it.
							if(wasHorizontal < 0)
							{
								horizontal = runSpeed;
								wasHorizontal = horizontal;
								
								onWall = false;
								SoundPlayer.StopLoop(transform, sounds.wallHug);
								vertical = jumpSpeed;
								isJumping = true;
								
								currentlyFacing = horizontal > 0 ? 1 : -1;
								animHolder.SetDirection(currentlyFacing);
								
								animHolder.SetAnim(AnimationHolder.AnimationHandle.Jump);
								SoundPlayer.CreateSourceAtPoint(sounds.jump, transform, false, 1f, 1f);
								JumpParticles();
							}
						}
						else if(onGround || timeSinceGround < jumpAfterLedgeTimer)
						{
							// A ground or grace-period jump to the right; on ice only when already
							// facing right.
							if(!onIce || currentlyFacing == 1)
							{				
								horizontal = runSpeed;
								wasHorizontal = horizontal;
								vertical = jumpSpeed;
								isJumping = true;
								
								currentlyFacing = horizontal > 0 ? 1 : -1;
								animHolder.SetDirection(currentlyFacing);
								
								animHolder.SetAnim(AnimationHolder.AnimationHandle.Jump);
								SoundPlayer.CreateSourceAtPoint(sounds.jump, transform, false, 1f, 1f);
								
								JumpParticles();
							}
						}
						else if(startedFall && vertical < doubleJumpThreshold)
						{
							// Falling without a jump in progress spends the double jump to jump
							// right.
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
							SoundPlayer.CreateSourceAtPoint(sounds.doubleJump, transform, false, 1f, 1f);
							
							JumpParticles();
						}
					}
					else if(!onWall && horizontal == 0f && wasHorizontal < -1f)
					{
						// Mid-jump, stopped against a wall on the left (wasHorizontal below -1), a
						// right-up swipe still jumps away from it.
						Debug.Log("Right OddWallJump(tm)");
						horizontal = runSpeed;
						isFloating = false;
						
						wasHorizontal = horizontal;
						vertical = jumpSpeed;
						isJumping = true;
						currentlyFacing = horizontal > 0 ? 1 : -1;
						animHolder.SetDirection(currentlyFacing);
						
						animHolder.SetAnim(AnimationHolder.AnimationHandle.Jump);
						SoundPlayer.CreateSourceAtPoint(sounds.jump, transform, false, 1f, 1f);
						
						JumpParticles();
					}
					else if(!hasJumped && !hasDashed && vertical < doubleJumpThreshold)
					{
						// Otherwise a normal double jump to the right, once per air time.
						hasJumped = true;
						isFloating = false;
						
						horizontal = runSpeed;
						wasHorizontal = horizontal;
						vertical = jumpSpeed;
						isJumping = true;
						
						currentlyFacing = horizontal > 0 ? 1 : -1;
						animHolder.SetDirection(currentlyFacing);
						
						animHolder.SetAnim(AnimationHolder.AnimationHandle.DoubleJump);
						SoundPlayer.CreateSourceAtPoint(sounds.doubleJump, transform, false, 1f, 1f);
						
						JumpParticles();
					}
					
					break;
				case InputDirection.Up:
					isStuck = false;
					if(isDashing)
					{
						isDashing = false;
						dashScale = 1f;
						dashCounter = 0f;
					}
					else if(isDashingDown)
					{
						isDashingDown = false;
						vertical = 0f;
					}
					
					// Up jumps keep the run speed in the facing direction.
					if(!isJumping)
					{					
						if(onWall)
						{
							// wasHorizontal points into the wall, so negating it jumps away; with
							// a wall on the right, +20 becomes -20.
							horizontal = -wasHorizontal;
							wasHorizontal = horizontal;
							
							onWall = false;
							SoundPlayer.StopLoop(transform, sounds.wallHug);
							vertical = jumpSpeed;
							isJumping = true;
							
							currentlyFacing = horizontal > 0 ? 1 : -1;
							animHolder.SetDirection(currentlyFacing);
							
							animHolder.SetAnim(AnimationHolder.AnimationHandle.Jump);
							SoundPlayer.CreateSourceAtPoint(sounds.jump, transform, false, 1f, 1f);
							
							JumpParticles();
						}
						else if(onGround || (timeSinceGround < jumpAfterLedgeTimer && !onIce))
						{
							// Ground or grace jump; unlike the diagonals, the grace period does
							// not apply on ice.
							if(byWall)
							{	
								horizontal = currentlyFacing * runSpeed;
								byWall = byBreakable = false;
							}
							vertical = jumpSpeed;
							horizontal = wasHorizontal = runSpeed * currentlyFacing;
							isJumping = true;
							animHolder.SetAnim(AnimationHolder.AnimationHandle.Jump);
							SoundPlayer.CreateSourceAtPoint(sounds.jump, transform, false, 1f, 1f);
							
							JumpParticles();
						}
						else if(startedFall)
						{
							// A jump from a fall needs vertical below the threshold or no
							// horizontal motion.
							if(vertical < doubleJumpThreshold || horizontal == 0)
							{
								Debug.Log("Jump up from fall.");
								vertical = jumpSpeed;
								
								horizontal = runSpeed * currentlyFacing;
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
								SoundPlayer.CreateSourceAtPoint(sounds.doubleJump, transform, false, 1f, 1f);
								
								JumpParticles();
							}
						}

					}
					else if(!hasJumped && IsOnWall() && onWall)
					{
						// Mid-jump but still on a wall with the double jump unused, an up swipe
						// jumps away without spending it.
						horizontal = -wasHorizontal;
						wasHorizontal = horizontal;
						vertical = jumpSpeed;
						isFloating = false;
						isJumping = true;
						currentlyFacing = horizontal > 0 ? 1 : -1;
						animHolder.SetDirection(currentlyFacing);
					}
					
					else if(!hasJumped && !hasDashed)
					{
						// Double jump, allowed near the apex or when stopped; it also ends a
						// knockback early.
						if(vertical < doubleJumpThreshold || horizontal == 0)
						{

						hasJumped = true;
						if(takingDamage)
						{
							horizontal = currentlyFacing * runSpeed;
						}
						takingDamage = false;
						
						wasHorizontal = horizontal;
						isFloating = false;
						
						vertical = jumpSpeed;
						horizontal = runSpeed * currentlyFacing;
						isJumping = true;
						// Turns to the side picked in FindInputDirection, and the next line gives
						// the speed that sign; facing +1 with upInputDirection -1 gives -runSpeed.
						currentlyFacing = upInputDirection;
						animHolder.SetDirection(currentlyFacing);
						horizontal = wasHorizontal = Mathf.Abs(horizontal) * Mathf.Sign(currentlyFacing);
						
						animHolder.SetAnim(AnimationHolder.AnimationHandle.DoubleJump);
						SoundPlayer.CreateSourceAtPoint(sounds.doubleJump, transform, false, 1f, 1f);
						
						JumpParticles();
						}
					}
					else
					{
						// With no jump left, an up swipe starts a glide.
						if(!isFloating)
						{
							isFloating = true;
							glideHorizontal = horizontal;
							animHolder.SetAnim(AnimationHolder.AnimationHandle.Glide);
							SoundPlayer.CreateSourceAtPoint(sounds.helicopter, transform, true, 1f, 1f);
						}
					}
					
					break;
				case InputDirection.LeftUp:
					isStuck = false;
					byWall = byBreakable = false;
					
					// Mirror of the RightUp case for the left side.
					if(!isFloating && hasJumped)
					{
						isFloating = true;
						glideHorizontal = horizontal;
						animHolder.SetAnim(AnimationHolder.AnimationHandle.Glide);
						SoundPlayer.CreateSourceAtPoint(sounds.helicopter, transform, true, 1f, 1f);
					}
					
					if(isDashing)
					{
						isDashing = false;
						dashScale = 1f;
						dashCounter = 0f;
					}
					else if(isDashingDown)
					{
						isDashingDown = false;
						vertical = 0f;
					}
					
					if(!isJumping)
					{					
						if(onWall)
						{
							// Jumps off only a wall on the right, where wasHorizontal points right
							// into it.
							if(wasHorizontal > 0)
							{
								horizontal = -runSpeed;
								wasHorizontal = horizontal;
								
								onWall = false;
								SoundPlayer.StopLoop(transform, sounds.wallHug);
								vertical = jumpSpeed;
								isJumping = true;
								
								
								
								currentlyFacing = horizontal > 0 ? 1 : -1;
								animHolder.SetDirection(currentlyFacing);
								
								animHolder.SetAnim(AnimationHolder.AnimationHandle.Jump);
								SoundPlayer.CreateSourceAtPoint(sounds.jump, transform, false, 1f, 1f);
								
								JumpParticles();
							}
						}
						else if(onGround || timeSinceGround < jumpAfterLedgeTimer)
						{
							if(!onIce || currentlyFacing==-1)
							{
								horizontal = -runSpeed;
								wasHorizontal = horizontal;
								vertical = jumpSpeed;
								isJumping = true;
								
								currentlyFacing = horizontal > 0 ? 1 : -1;
								animHolder.SetDirection(currentlyFacing);
								
								animHolder.SetAnim(AnimationHolder.AnimationHandle.Jump);
								SoundPlayer.CreateSourceAtPoint(sounds.jump, transform, false, 1f, 1f);
								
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
							SoundPlayer.CreateSourceAtPoint(sounds.doubleJump, transform, false, 1f, 1f);
							
							JumpParticles();
						}
					}
					else if(!onWall && horizontal == 0f && wasHorizontal > 1f)
					{
						// Mid-jump, stopped against a wall on the right, a left-up swipe still
						// jumps away from it.
						horizontal = -runSpeed;
						wasHorizontal = horizontal;
						vertical = jumpSpeed;
						isJumping = true;
						currentlyFacing = horizontal > 0 ? 1 : -1;
						animHolder.SetDirection(currentlyFacing);
		
						animHolder.SetAnim(AnimationHolder.AnimationHandle.Jump);
						SoundPlayer.CreateSourceAtPoint(sounds.jump, transform, false, 1f, 1f);
						
						JumpParticles();
					}
					else if(!hasJumped && !hasDashed && vertical < doubleJumpThreshold)
					{
						hasJumped = true;
						horizontal = -runSpeed;
						wasHorizontal = horizontal;
						isFloating = false;
						vertical = jumpSpeed;
						isJumping = true;
						currentlyFacing = horizontal > 0 ? 1 : -1;
						animHolder.SetDirection(currentlyFacing);
		
						animHolder.SetAnim(AnimationHolder.AnimationHandle.DoubleJump);
						SoundPlayer.CreateSourceAtPoint(sounds.doubleJump, transform, false, 1f, 1f);
						
						JumpParticles();
					}
					break;
				case InputDirection.Left:
					// Finn can't move
					if(isStuck)
					{
						// On a Sticky floor a swipe only turns; wasHorizontal is set so the next
						// jump goes left.
						currentlyFacing = -1f;
						animHolder.SetDirection(currentlyFacing);
						// fake last direction for jumps
						wasHorizontal = -runSpeed;
						break;
					}
						// Mirror of the Right case: an opposite swipe cancels a dash and runs
						// left.
						if(isDashing)
						{
							if(currentlyFacing == 1)
							{
								isDashing = false;
								dashScale = 1f;
								dashCounter = 0f;
								
								horizontal = wasHorizontal = -runSpeed;
								currentlyFacing = -1f;
								animHolder.SetDirection(currentlyFacing); if(onGround)
								{
									animHolder.SetAnim(AnimationHolder.AnimationHandle.Run);
									SoundPlayer.CreateSourceAtPoint(sounds.walk, transform, true, 1f, 1f);
								}
								else animHolder.SetAnim(AnimationHolder.AnimationHandle.Fall);
							}
							else break;
						}
						else if(onWall)
						{
							// Jumps right off a wall on the left only when wasHorizontal is
							// positive, that is, the wall is on the right.
							if(wasHorizontal > 0)
							{
								// speed
								currentlyFacing = -1f;
								animHolder.SetDirection(currentlyFacing);
								horizontal = wasHorizontal = -runSpeed;
								
								// movement
								animHolder.SetAnim(AnimationHolder.AnimationHandle.Jump);
								SoundPlayer.CreateSourceAtPoint(sounds.jump, transform, false, 1f, 1f);
								JumpParticles();
								vertical = jumpSpeed;
								onWall = false;
								isJumping = true;
								SoundPlayer.StopLoop(transform, sounds.wallHug);
							}
							else if(lastWall.tag == "Breakable")
							{
								animHolder.SetAnim(AnimationHolder.AnimationHandle.Dash);
								SoundPlayer.CreateSourceAtPoint(sounds.dash, transform, false, 1f, 1f);
								
								isDashing = true;
								
								dashCounter = dashTime;
								
								vertical = 0f;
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
							// Refused only against a non-breakable wall on the left.
							if(!byWall || wallDirection != -1  || byBreakable)
							{
								if(wasHorizontal < 0 && !isDashing)
								{
									animHolder.SetAnim(AnimationHolder.AnimationHandle.Dash);
									SoundPlayer.CreateSourceAtPoint(sounds.dash, transform, false, 1f, 1f);
									isDashing = true;
									horizontal = wasHorizontal;
									dashCounter = dashTime;
								}
								else if(!onIce || horizontal == 0)
								{
									// Facing left, or running right, starts a left run; facing
									// right while stopped only turns.
									if(currentlyFacing == -1 || horizontal > 0)
									{
										animHolder.SetAnim(AnimationHolder.AnimationHandle.Run);
										SoundPlayer.CreateSourceAtPoint(sounds.walk, transform, true, 1f, 1f);
										horizontal = -runSpeed;
										wasHorizontal = horizontal;
										byWall = false;
										byBreakable = false;
									}
									else horizontal = wasHorizontal = 0;
									
									currentlyFacing = -1;
									animHolder.SetDirection(currentlyFacing);
								}
							}
						}
						else if(!isDashing && !hasDashed && !isDashingDown && !hasJumped && horizontal < 0)
						{
							// Air dash to the left, once per air time, only while already moving
							// left.
							animHolder.SetAnim(AnimationHolder.AnimationHandle.Dash);
							SoundPlayer.CreateSourceAtPoint(sounds.dash, transform, false, 1f, 1f);
							isFloating = false;
							vertical = 0f;
							horizontal = -runSpeed;
							wasHorizontal = horizontal;
							isDashing = true;
							hasDashed = true;
							dashCounter = dashTime;
							currentlyFacing = -1f;
							animHolder.SetDirection(currentlyFacing);
						}
						else if(vertical < doubleJumpThreshold)
						{
							// Near the apex or falling: turn and double jump, or toggle the glide
							// when gliding faster than half runSpeed to the left.
							horizontal = wasHorizontal = -runSpeed;
							
							if(currentlyFacing == 1)
							{
								currentlyFacing = -1;
								animHolder.SetDirection(currentlyFacing);
								
								if(!hasJumped && !hasDashed) 
								{
									animHolder.SetAnim(AnimationHolder.AnimationHandle.DoubleJump);
									SoundPlayer.CreateSourceAtPoint(sounds.doubleJump, transform, false, 1f, 1f);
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
									SoundPlayer.CreateSourceAtPoint(sounds.helicopter, transform, true, 1f, 1f);
									glideHorizontal = horizontal;
									vertical = glideVelocity;
								}
								else if(glideHorizontal < -runSpeed * 0.5f)
								{
									animHolder.SetAnim(AnimationHolder.AnimationHandle.Fall);
									SoundPlayer.StopLoop(transform, sounds.helicopter);
									isFloating = false;
								}
							}
							if(isDashingDown)
							{
								isDashingDown = false;
								vertical = 0f;
								animHolder.SetAnim(AnimationHolder.AnimationHandle.Fall);
							}
						}
							
						break;
				// The diagonal down directions trigger no action.
				case InputDirection.LeftDown:
						// Nothing!
						break;
				case InputDirection.Down:
					// A down swipe always lets go of a wall.
					if(onWall)
					{
						onWall = false;
						SoundPlayer.StopLoop(transform, sounds.wallHug);
					}
	
					if(!isDashingDown)
					{
						// Dash down starts in the air, or on a Breakable floor; a glide is left
						// this way only with strongInput.
						if(!onGround || floor.tag == "Breakable")
						{
							if(!isFloating || strongInput) // Detach from floating
							{
								horizontal = 0f;
								wasHorizontal = horizontal;
								vertical = dashDownSpeed;
								isDashingDown = true;
								startedFall = true;
								hasJumped = true;
								camFollowsUpwards = false;
								
								if(isDashing)
								{
									dashCounter = 0f;
									dashScale = 1f;
									isDashing = false;
								}
								
								animHolder.SetAnim(AnimationHolder.AnimationHandle.DashDown);
							}
						}
					}
					
					// A down swipe also ends any dash and stops horizontal motion.
					if(isDashing)
					{
						isDashing = false;
						horizontal = wasHorizontal = 0f;
						dashScale = 1f;
						dashCounter = 0f;
						startedFall = true;
						if(onGround) animHolder.SetAnim(AnimationHolder.AnimationHandle.Idle);
						else animHolder.SetAnim(AnimationHolder.AnimationHandle.Fall);
					}
					
					// Ends a glide, or stops a run on the ground.
					if(isFloating)
					{
						isFloating = false;
					}
					else if(onGround && !isDashingDown)
					{
						animHolder.SetAnim(AnimationHolder.AnimationHandle.Idle);
						horizontal = wasHorizontal = 0f;
					}
					
					break;
				case InputDirection.RightDown:
						// Nothing
						break;
			}
		}
	}
	
	private InputDirection FindInputDirection (Vector3 diff)
	{
		InputDirection result = InputDirection.None;
		
		if(eightWayControl)
		{
			float inc = 2f * Mathf.PI / 16f;
			float angle = Mathf.Atan2(diff.y, diff.x);
			
			// Eight-way mode splits the circle into 16 slices of 22.5 degrees, two per direction;
			// a swipe straight up (90 degrees) falls between 67.5 and 112.5 degrees and becomes
			// Up. Left takes whatever remains around ±180.
			if(inc * 1 >= angle && angle > -inc * 1) result = InputDirection.Right;
			else if(inc * 3 >= angle && angle > inc * 1) result = InputDirection.RightUp;
			else if(inc * 5 >= angle && angle > inc * 3) { result = InputDirection.Up; upInputDirection = (int)currentlyFacing; }
			else if(inc * 7 >= angle && angle > inc * 5) result = InputDirection.LeftUp;
			else if(-inc * 1 >= angle && angle > -inc * 3) result = InputDirection.RightDown;
			else if(-inc * 3 >= angle && angle > -inc * 5) result = InputDirection.Down;
			else if(-inc * 5 >= angle && angle > -inc * 7) result = InputDirection.LeftDown;
			else result = InputDirection.Left;
		}
		else
		{
			// Four-way mode: within 45 degrees of up is Up, more than 135 is Down, otherwise the
			// sign of x picks Right or Left, with 0 going Left.
			float upDiff = Vector3.Angle(Vector3.up, diff);
			
			if(upDiff < 45) 
			{
				result = InputDirection.Up;
				// Facing right with diff.x -0.03 and threshold 0.025 gives -0.03 < -0.025, so the
				// jump turns left; smaller leans keep the facing.
				upInputDirection = (diff.x * currentlyFacing < -backJumpThreshold ? (int)-currentlyFacing : (int)currentlyFacing);
			}			
			else if(upDiff > 135) result = InputDirection.Down;
			else if(diff.x > 0) result = InputDirection.Right;
			else result = InputDirection.Left;
		}
		
		return result;
	}
	
	#endregion
	
	public void HitCollider (ControllerColliderHit hit)
	{
		if(skydiving)
		{
			isFloating = false;
			isDashingDown = false;
			animHolder.SetAnim(AnimationHolder.AnimationHandle.Fall);
			return;
		}
		Vector3 cPos = charControllerRef.transform.position;
		// Contact below the centre of the controller's lower sphere: cPos.y - max(height/2,
		// radius) + radius, so height 10 and radius 3 give cPos.y - 2.
		if(hit.point.y < cPos.y - Mathf.Max(charControllerRef.height/2, charControllerRef.radius) + charControllerRef.radius)
		{
			// Floor if the normal is within slipLimit of up, or within the controller's slopeLimit
			// while running.
			if(Vector3.Angle(Vector3.up, hit.normal) < slipLimit || (horizontal != 0f && Vector3.Angle(Vector3.up, hit.normal) < charControllerRef.slopeLimit))
			{
				floor = lastFloor = hit.collider;
				
				// Reset this flag
				if(floor.gameObject.tag == "Ice") onIce = true;
				else
				{
					onIce = false;
					if(floor.gameObject.tag == "Sticky") GetStuck();
				}
			}
			else if(hit.moveDirection.y < 0 || horizontal == 0) // Slope we can't climb
			{
				// Too steep to stand on while falling or standing: counted as a slip for SetFlags,
				// with only the first such hit kept.
				slips++;
				if(slips == 1) slipHit = hit;
			}
			else WallHit(hit);
		}
		else if(Vector3.Angle(Vector3.down, hit.normal) < charControllerRef.slopeLimit && !onGround)
		{
			// A downward-facing surface counts as ceiling only in the air; otherwise the contact
			// is treated as a wall.
			ceiling = lastCeiling = hit.collider;
		}
		else
		{
			WallHit(hit);
		}
	}
	
	#region Movement Functions
	
	private void WallHit (ControllerColliderHit hit) {
		wall = lastWall = hit.collider;
		// A normal pointing left means the surface faces left, so the wall is on the right (+1).
		if(hit.normal.x < 0) wallDirection = 1;
		else wallDirection = -1;
	}
	
	public CollisionFlags SetFlags (Vector3 movement)
	{
		floor = null;
		wall = null;
		ceiling = null;
		
		charControllerRef.Move(movement);
		
		// Steep-slope handling after the move: on the ground the slope counts as a wall, a Sticky
		// slope counts as floor, otherwise the character is pushed sideways at 200 units per
		// second and stands on the slope if that push touches it.
		if(slips > 0)
		{
			if(onGround) // Off slope onto somewhere with jittery bumps
			{
				wall = slipHit.collider;
			}	
			else if(slipHit.collider.tag == "Sticky")
			{
				floor = slipHit.collider;
			}
			else
			{
				// Re-execute the same as above with second hit
				CollisionFlags slide = charControllerRef.Move(new Vector3(Mathf.Sign(slipHit.normal.x) * 200f * Time.deltaTime, 0f, 0f));
				
				// A tiny horizontal value in the slide direction keeps the character from counting
				// as stopped on the slope.
				horizontal = -Mathf.Sign(slipHit.normal.x) * Time.deltaTime;

				if(slide != 0)
				{
					floor = slipHit.collider;
				}
			}
			
			slips = 0;
			slipHit = null;
		}
		
		// Special case, respawn to ledge and land on it
		if(isDashing)
		{
			// During a dash, ground within 5 units below the feet on the Collision layer counts as
			// floor; without it the character leaves the ground.
			RaycastHit hit;
			if(Physics.Raycast(transform.position - new Vector3(0f, charControllerRef.height/2, 0f), Vector3.down, out hit, 5f, 1 << LayerMask.NameToLayer("Collision")))
			{
				floor = hit.collider;
			}
			else onGround = false;
		}
		
		// The flags come only from the recorded colliders, never from the value Move returns.
		CollisionFlags collisionFlags = CollisionFlags.None;
		collisionFlags |= floor != null ? CollisionFlags.Below : CollisionFlags.None;
		collisionFlags |= wall != null ? CollisionFlags.Sides : CollisionFlags.None;
		collisionFlags |= ceiling != null ? CollisionFlags.Above : CollisionFlags.None;
		
		return collisionFlags;
	}
	
	public bool IsOnWall ()
	{
		// Without a wallSlider the character never counts as on a wall.
		if(wallSlider != null) return wallSlider.IsOnWall;
		return false;
	}
	
	#endregion
	
	void OnTriggerEnter(Collider other)
	{
	}
	
	void OnTriggerExit (Collider other)
	{
	}
	
	public void GetStuck()
	{
		// Only on the ground: a Sticky floor stops the run, and the first contact plays particles
		// and sets isStuck so Left/Right swipes only turn until an up-type swipe clears it.
		if(IsOnGround)
		{
			// Avoid sliding because Finn is rotated or de-centralized
			animHolder.SetAnim(AnimationHolder.AnimationHandle.Idle);
			horizontal = 0f;
			
			if(!isStuck)
			{
				stickyParticles.transform.forward = Vector3.up;
				stickyParticles.Play();
				SoundPlayer.CreateSourceAtPoint(sounds.stickyLand, transform, false, 1f, 1f);
				isStuck = true;
			}
		}
	}
	
	public void Bounce (float power)
	{	
		// An outside impulse sets vertical speed directly and makes the character airborne as if
		// jumping.
		vertical = power;

		animHolder.SetAnim(AnimationHolder.AnimationHandle.Jump);
		SoundPlayer.CreateSourceAtPoint(sounds.bounce, transform, false, 1f, 1f);
		SoundPlayer.StopLoop(transform, sounds.helicopter);

		// Clears the double-jump and dash state, so a bounce restores the air actions.
		hasJumped = false;
		isJumping = true;
		isFloating = false;
		startedFall = false;
		onWall = false;
		SoundPlayer.StopLoop(transform, sounds.wallHug);
		isDashing = false;
		dashScale = 1f;
		dashCounter = 0f;
		takingDamage = false;
		isDashingDown = false;
		camFollowsUpwards = true;

		CamFollow.Instance.FinnLanded(charControllerRef.transform.position);
	}
	
	public void FanBlow(Vector3 direction, float maxFloatSpeed, bool detach)
	{
		// A fan moves a grounded or wall-attached character only when detach is set, otherwise it
		// returns.
		if(IsOnGround)
		{
			if(detach)
			{
				onGround = false;
				startedFall = true;
				hasJumped = false;
				animHolder.SetAnim(AnimationHolder.AnimationHandle.Fall);
			}
			else return;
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
			else return;
		}
		
		// Detaching also ends a dash down.
		if(detach && isDashingDown)
		{
			isDashingDown = false;
			animHolder.SetAnim(AnimationHolder.AnimationHandle.Fall);
		}
		
		// Full strength only for a glide that is not detached; otherwise scaled by
		// fanNoGlideMultiplier, then y is boosted 1.5x. With direction (0,10) and 0.2 the push
		// becomes (0,3).
		direction *= isFloating && !detach ? 1f : fanNoGlideMultiplier;
		direction.y *= 1.5f;
		
		camFollowsUpwards = true;
		blown = true;
		
		// Each axis grows only while the speed on it is under maxFloatSpeed or the push works
		// against it.
		if(Mathf.Abs(charControllerRef.velocity.x) < maxFloatSpeed || charControllerRef.velocity.x - direction.x < 0f) horizontal += direction.x;
		if(Mathf.Abs(charControllerRef.velocity.y) < maxFloatSpeed || charControllerRef.velocity.y - direction.y < 0f) vertical += direction.y;

		// A glide adopts the pushed speed and turns to face it; zero speed keeps the facing.
		if(isFloating)
		{
			glideHorizontal = horizontal;

			int dir = (int)Mathf.Sign(horizontal);

			if (horizontal == 0) {
				wasHorizontal = 0;
			} else {
				currentlyFacing = dir;
				animHolder.SetDirection(currentlyFacing);
				wasHorizontal = runSpeed * dir;
			}
		}
	}

	public void RemovedGround (Collider c)
	{
		// Called when a collider disappears: forgets it as the wall or floor so the character does
		// not stay supported by it.
		if(c == lastWall && byWall)
		{
			byWall = false;
			wall = null;
			wasHorizontal = 0f;
		}
		if(c == floor)
		{
			onGround = false;
			floor = null;
			byWall = false;
		}
	}

	// DAMAGE
	public void TakeDamage (EnemyScript enemy, int damage)
	{
		Debug.Log("Just got touched by "+enemy.name+"!!! EWWWW!");
		
		TakeDamage(enemy.transform.position, damage);
	}
	
	public void TakeDamage (Projectile projectile, int damage)
	{
		Debug.Log("Just got touched by "+projectile.name+"!!! EWWWW!");
		
		TakeDamage(projectile.transform.position, damage);
	}
	
	public void TakeDamage (Vector3 position, int damage)
	{
		
		// Hits during knockback or invulnerability are ignored, so one hit costs health only once.
		if(invulnerable || takingDamage) return;

		
		SoundPlayer.CreateSourceAtPoint(sounds.damage, transform, false, 1f, 1f);

		HasBeenHurtOnLevel = true;
		
		// Knockback points away from the source: character at x 5 and source at x 8 gives -1, so
		// the push goes left.
		float dirX = Mathf.Sign(charControllerRef.transform.position.x - position.x);
	
		takingDamage = true;	
		isDashing = false;
		dashCounter = 0f;
		dashScale = 1f;
		onWall = false;
		SoundPlayer.StopLoop(transform, sounds.wallHug);
		SoundPlayer.StopLoop(transform, sounds.helicopter);
		isDashingDown = false; 
		isFloating = false;
		hasJumped = false;
		
		animHolder.SetAnim(AnimationHolder.AnimationHandle.Fall);
		
		// Make sure Finn is released
		if(grabbedBySpider)
		{
			// Being hurt frees the character from a spider and cancels the sideways knockback.
			hasInput = true;
			grabbedBySpider = false;
			spiderGrabbingMe.GetComponent<Spider>().LetGoOfFinn();
			dirX = 0f;
		}
		
		// Health below 1 starts GameOver; otherwise invincibility runs for invincibilityTime.
		health -= damage;
		GUIHandler.Instance.SetLives(health);
		if(health < 1)
		{
			StartCoroutine(GameOver());
			return;
		}
		else StartCoroutine(InvincibilityTime(invincibilityTime));
		
		// While skydiving the knockback is handled by a coroutine instead of the fields below.
		if(skydiving)
		{
			StartCoroutine(TakeDamageSkydiving());
			return;
		}
		
		horizontal = dirX * damageJump.x;
		vertical = damageJump.y;

	}

	public IEnumerator GameOver()
	{
		// Stops coroutines on frozen guests and dialogs so they do not run on during the death
		// sequence.
		foreach(FrozenGuest frozen in FindObjectsOfType(typeof(FrozenGuest)))
		{
			frozen.StopAllCoroutines();
		}
		
		// Esp. terminate messages still on screen
		foreach(DialogContainer dc in FindObjectsOfType(typeof(DialogContainer)))
		{
			dc.StopAllCoroutines();
		}
		
		// Input is locked and the controller disabled, so Update skips movement for the rest of
		// the sequence.
		HasInput = false;
		charControllerRef.enabled = false;
		
		SoundPlayer.CreateSourceAtPoint(sounds.death, transform, false, 1f, 1f);
		// Waits for the longer of the game-over animation and the fade before reloading.
		float wait = GUIHandler.Instance.TriggerGameOverAnim();
		GUIHandler.Instance.TriggerFadeOut(deathFadeTime);
		
		// Wait for animation to finish
		yield return new WaitForSeconds(Mathf.Max(deathFadeTime, wait));

		HasBeenHurtOnLevel = false;
		AngeredGhostOnLevel = false;

		// Reloads the current scene, which restarts the level.
		Application.LoadLevel(Application.loadedLevel);
		yield return 0;
	}
	
	private IEnumerator TakeDamageSkydiving()
	{
		// A short upward knock with gravity for 0.5 seconds, then the skydive goes back to a dive
		// and the damage state ends.
		vertical = damageJump.y;
		
		float damageTime = 0.5f;
		float t = 0f;
		while(t < damageTime)
		{
			vertical += gravity * Time.deltaTime;
			
			yield return 0;
			t += Time.deltaTime;
		}
		
		vertical = 0f;

		isSkydiveDashingDown = true;
		isFloating = false;
		takingDamage = false;
	}
	
	public IEnumerator InvincibilityTime (float time)
	{
		// The earlier invulnerable value is restored at the end, so a preset invulnerable stays
		// on.
		bool oldInvulnerable = invulnerable;
		invulnerable = true;
		float t = 0f;
		
		Color startColor = standardColor;
		
		while(t < time)
		{
			// Tints the current animation's sprites between damageColor and the standard color
			// along the blink curve over the invincibility time.
			float blend = invincibilityBlinkCurve.Evaluate(t / time);
			foreach(PackedSprite p in animHolder.CurrentNode.GetComponentsInChildren<PackedSprite>()) 
			{
				p.SetColor(Color.Lerp(damageColor, startColor, blend));
			}
			
			t += Time.deltaTime;
			yield return 0;
		}
		
		// The animation is restored to clear the tint.
		invulnerable = oldInvulnerable;
		
		animHolder.RestoreAnim(animHolder.CurrentNode);
	}
	
	#region Extra
	
	public void Move (int dir)
	{
		// Scripted run in a direction (+1 or -1), also setting wasHorizontal so later jumps carry
		// it.
		horizontal = wasHorizontal = dir * runSpeed;
		if(onGround) 
		{
			animHolder.SetAnim(AnimationHolder.AnimationHandle.Run);
			SoundPlayer.CreateSourceAtPoint(sounds.walk, transform, true, 1f, 1f);
		}
		animHolder.SetDirection(dir);
	}
	
	public bool FallenOut
	{
		get { return fallenOut; }
	}
	
	public void FallOut ()
	{
		fallenOut = true;
	}

	private bool JustBelowCorner () {
		RaycastHit hit;
		
		// True when a sphere cast from one third of the height above the centre, toward the wall,
		// finds nothing within 5 units, so the upper body is past the wall's top edge.
		return !Physics.SphereCast(charControllerRef.transform.position + new Vector3(0f, charControllerRef.height/3, 0f), charControllerRef.radius, transform.right * wallDirection, out hit, 5f, 1 << LayerMask.NameToLayer("Collision"));
	}
	
	public void Restart ()
	{
		// Calling Awake re-registers the instance and repeats the static-control placement.
		Awake ();
		
		fallenOut = false;
		
		SoundPlayer.CreateSourceAtPoint(sounds.fall, Camera.main.transform, false, 1f, 1f);
		
		startPos = -Vector3.one;
		horizontal = 0f;
		wasHorizontal = 0f;
		vertical = 0f;
		holdTimer = 0f;
		dashCounter = 0f;
		dashScale = 1f;
		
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

		// Unlocks movement and touch so a respawn never starts locked.
		UnlockMovement();
		SliceHandling.Instance.UnlockTouch();

		lumpy = false;
		lumpyTimer = 0f;
		skydiving = false;
		
		currentlyFacing = 1f;
		animHolder.SetDirection(currentlyFacing);
		
		animHolder.SetAnim(AnimationHolder.AnimationHandle.Fall);
		
		iDir = InputDirection.None;
		
		// Escape spider
		if(grabbedBySpider) EscapeSpider();
		
		// The wall slider is reset too, so IsOnWall does not report a wall from before the
		// respawn.
		wallSlider.Restart();
	}

	#endregion
	
	public void GrabbedBySpider (Transform spider)
	{
		// Lines the character up under the spider horizontally and places the spider spiderOffset
		// above it; Update keeps following from then on.
		charControllerRef.transform.position = new Vector3(spider.position.x, charControllerRef.transform.position.y, charControllerRef.transform.position.z);
		spider.position = charControllerRef.transform.position + spider.up * spiderOffset;		
		grabbedBySpider = true;
		hasInput = false;
		spiderGrabbingMe = spider;
		camFollowsUpwards = true;		
		animHolder.SetAnim(AnimationHolder.AnimationHandle.WallSlide);
	}
	
	public void EscapeSpider ()
	{
		if(grabbedBySpider)
		{
			spiderGrabbingMe.GetComponent<Spider>().LetGoOfFinn();
			grabbedBySpider = false;
			hasJumped = false;
			spiderGrabbingMe = null;
			horizontal = 0f;
			vertical = jumpSpeed;
			wasHorizontal = 0f;
			isFloating = false;
			hasInput = true;
			startedFall = true;
			animHolder.SetAnim(AnimationHolder.AnimationHandle.Jump);
		}
	}
	
	public void Skydive ()
	{
		// A second call during a skydive does nothing.
		if(skydiving) return;

		UnlockMovement();

		animHolder.SetAnim(AnimationHolder.AnimationHandle.Fall);
		vertical = 0f;
		skydiving = true;
		isDashingDown = false;
		horizontal = 0f;
		takingDamage = false;
	}
	
	public void EndSkydive () {
		skydiving = false;
		// Leaves the skydive already falling at the cap speed.
		vertical = fallVelocityCap;
	}
	
	public void MakeLumpy ()
	{
		// Starts the countdown Update uses to reset the level; CureLumpy ends it early.
		lumpy = true;
		lumpyTimer = lumpyTime;
		
		takingDamage = false;
		hasJumped = false;
	}
	
	public void CureLumpy ()
	{
		lumpy = false;
		lumpyTimer = 0f;
	}
	
	public void LockMovement ()
	{
		// Blocks input and drops any glide or dash; grounded characters stop in place.
		hasInput = false;
		wasHorizontal = 0f;
		
		if(isFloating)
		{
			isFloating = false;
			animHolder.SetAnim(AnimationHolder.AnimationHandle.Fall);
			vertical = 0f;
			isDashingDown = false;
			startedFall = true;
		}
		if(isDashing)
		{
			isDashing = false;
			dashCounter = dashTime;
			dashScale = 1f;
		}
		if(onGround)
		{
			horizontal = 0f;
			animHolder.SetAnim(AnimationHolder.AnimationHandle.Idle);
		}
	}
	
	public void UnlockMovement ()
	{
		hasInput = true;
	}
	
	public void SliceAnimMaybe ()
	{
		// A new slice animation plays when the slice turns more than 45 degrees from the last one
		// or a new slice begins.
		Vector2 dir = SliceHandling.Instance.GetSliceVector.normalized;
		if(Vector2.Angle((Vector2)dir, lastSliceDirection) > 45f || SliceHandling.Instance.newSlice)
		{
			animHolder.CycleSliceAnim();
			SoundPlayer.CreateSourceAtPoint(SliceHandling.Instance.sounds.slice, transform, false, 1f, 1f);
			lastSliceDirection = SliceHandling.Instance.GetSliceVector.normalized;
			SliceHandling.Instance.newSlice = false;
		}
	}
	
	public Vector2 lastSliceDirection;
	
	public void MaxHealth ()
	{
		health = GUIHandler.Instance.NumberOfLives;
	}
	
	private void JumpParticles ()
	{
		// Places the particles at the feet, behind the facing direction by one radius.
		jumpParticles.transform.position = charControllerRef.transform.position + new Vector3(-charControllerRef.radius * currentlyFacing, -charControllerRef.height/2, 0f);
		jumpParticles.Play();
	}
	
	// Use this to make sure the loop ends
	public void StopWalkLoop ()
	{
		SoundPlayer.StopLoop(transform, sounds.walk);
	}
	
	public void StopGlideLoop ()
	{
		SoundPlayer.StopLoop(transform, sounds.helicopter);
	}
	
	public void ClearCollected ()
	{
		CollectedCandy = 0;
		CollectedDiamond = 0;
		CollectedFruit = 0;
		CollectedMetal = 0;
		CollectedSoulless = 0;
	}
	
	public void AddCollectedToTreasure ()
	{
		// Loads the saved totals, including the overall junk count.
		int candy;
		PersistantData.Instance.GetData(PersistantData.Save.Candy, out candy);
		int diamond;
		PersistantData.Instance.GetData(PersistantData.Save.Diamonds, out diamond);
		int fruit;
		PersistantData.Instance.GetData(PersistantData.Save.Fruits, out fruit);
		int metal;
		PersistantData.Instance.GetData(PersistantData.Save.Metal, out metal);
		int soulless;
		PersistantData.Instance.GetData(PersistantData.Save.Soulless, out soulless);
		int junk;
		PersistantData.Instance.GetData(PersistantData.Save.JunkPicked, out junk);

		candy += CollectedCandy;
		diamond += CollectedDiamond;
		fruit += CollectedFruit;
		metal += CollectedMetal;
		soulless += CollectedSoulless;

		// Total items picked up on this level, over all five kinds.
		int levelJunkCount = CollectedCandy;
		levelJunkCount += CollectedDiamond;
		levelJunkCount += CollectedFruit;
		levelJunkCount += CollectedMetal;
		levelJunkCount += CollectedSoulless;

		// When the level count plus the saved junk count passes 1000, progress 100 is reported for
		// achievement index 10.
		if (levelJunkCount + junk > 1000) {
			if (GameCenterHandler.Instance) {
				string id = GameCenterHandler.Instance.GetAchievementId (10);
				GameCenterHandler.Instance.ReportProgress(id, 100);
				Debug.LogWarning("ACHIEVEMENT: "+id);
			} else {
				Debug.LogWarning ("No GameCenter object found.");
			}
		} else {
			Debug.Log ("Junk :"+(levelJunkCount + junk));
		}

		// Saved totals are clamped to 0..999, so 995 candy plus 10 is stored as 999; the junk
		// count is stored without a cap.
		candy = Mathf.Clamp(candy, 0, 999);
		diamond = Mathf.Clamp(diamond, 0, 999);
		fruit = Mathf.Clamp(fruit, 0, 999);
		metal = Mathf.Clamp(metal, 0, 999);
		soulless = Mathf.Clamp(soulless, 0, 999);

		PersistantData.Instance.SetData(PersistantData.Save.Candy, candy);
		PersistantData.Instance.SetData(PersistantData.Save.Diamonds, diamond);
		PersistantData.Instance.SetData(PersistantData.Save.Fruits, fruit);
		PersistantData.Instance.SetData(PersistantData.Save.Metal, metal);
		PersistantData.Instance.SetData(PersistantData.Save.Soulless, soulless);
		// All totals are written to storage in one call.
		PersistantData.Instance.SetData(PersistantData.Save.JunkPicked, levelJunkCount + junk);
		PersistantData.Instance.Write();
	}

	#region Movement Curves

	/// <summary>
	/// gravityCurve is sampled between 0 and its last key's time by Update; dashSpeedCurve from 0
	/// to 1 over the course of a dash.
	/// </summary>
	public AnimationCurve gravityCurve;
	public AnimationCurve dashSpeedCurve;

	#endregion
	
	#endregion
	
	/// <summary>
	/// Serializable so the clips can be set in the Inspector; begin holds several clips passed to
	/// SoundPlayer together.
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
}
