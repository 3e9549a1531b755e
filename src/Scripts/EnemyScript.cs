using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Base enemy that switches between the closed, normal and sliced models, turns hits into a slice
/// and death, and runs the shared attack movements.
/// </summary>
public abstract class EnemyScript : MonoBehaviour {
	// Subobjects
	public GameObject closed;
	public GameObject normal;
	public GameObject sliced;
	
	// Sliced
	private bool gotHit = false;
	private bool gotHitLast = false;
	
	// Animations
	private float currentMoveBlend;
	private string sliceAnimName;
	private int sliceAnimCount;
	protected bool deathAnimPlaying = false;
	protected bool hurtFinnOnContact = true;
	
	// Helper Values
	private bool startedOnce = false;
	protected bool invisible = false;
	
	// Life cycle
	private EnemyState state;
	private EnemyState oldState;
	protected bool imperviousToDashes = false;
	protected bool explodeWhenTouchingPlayer = false;

	// All-Movement
	[HideInInspector]
	public bool forceCameraRight = false;
	

	protected FinnMovement finnReference = null;
	

	/* Share data
	===============================================================*/	
	public abstract EnemyData DataHolder {
		get;
	}
	
	[System.Serializable]
	public class EnemyData {
		public bool	useAsGroupData = false;
		public float waitToStart = 0.0f;
		public float waitToStartDiff = 0.0f;
	}
	
	/* Values
	===============================================================*/
	public bool HurtFinnOnContact {
		get { return hurtFinnOnContact; }
		set { hurtFinnOnContact = value; }
	}
	
	// Varies per enemy
	float localWaitToStart;
	public float LocalWaitToStart {
		get { return localWaitToStart; }
		set { localWaitToStart = value; }
	}
	
	// Determines wether the enemy sends a hurt event to the appropriate methods.
	public bool Alive {
		// This only mirrors whether the normal model is active, and the setter does nothing.
		get { return normal.active; }
		
		private set {
		}
	}
	
	// The state of the enemy.
	public EnemyState State {
		get { return state; }
		set {
			// Every assignment copies the previous state, even when the value is unchanged.
			OldState = state;
			state = value;
		}
	}
	
	// OldState to detect
	public EnemyState OldState {
		get { return oldState; }
		private set {
			oldState = value;
		}
	}
	
	// Time settings
	public float WaitTime { get; set; }
	public float AttackTime { get; set; }
	public float MoveTime { get; set; }
	public float ChargeTime { get; set; }
	public float ChargeLength { get; set; }
	public float RotationSize { get; set; }
	public float RotationTime { get; set; }
	
	// Player transform
	static Transform player;
	public static Transform Player {
		get { return player; }
		set { player = value; }
	}
	
	// Resting place
	public Vector3 ResetPos { get; set; }
	public Vector3 PosInContainer { get; set; }
	public Quaternion ResetRot { get; set; }
	
	// What group is this object in?
	public EnemyGroup Group { get; set; }
	
	
	/* Monobehaviour methods
	===============================================================*/
	public virtual void ControlledStart() {
		if (closed) {
			closed.SetActiveRecursively(false);
		}
		if (normal) {
			normal.SetActiveRecursively(true);
		}
		if (sliced) {
			if (sliced.animation != null && sliced.animation.clip != null) {
				sliceAnimName = sliced.animation.clip.name;
				// Only the first word of the clip name is kept. HandleSlice appends " N" for N
				// from 1 to the clip count, so clips named "Slice 1" and "Slice 2" give the base
				// "Slice".
				string[] sliceAnimNameSplit = sliceAnimName.Split(' ');
				sliceAnimName = sliceAnimNameSplit[0];
				sliceAnimCount = sliced.animation.GetClipCount();
			}
			
			
			sliced.SetActiveRecursively(false);
		}
		if (collider) {
			collider.enabled = true;
		}
		
		gotHit = false;
		gotHitLast = false;
		deathAnimPlaying = false;
		
		

		
		State = EnemyState.NotActive;
		
		// The reset pose is taken once, so a later ControlledStart from Restart does not capture a
		// moved position.
		if (!startedOnce) {
			ResetPos = transform.position;
			ResetRot = transform.rotation;
			PosInContainer = transform.localPosition;
			
			startedOnce = true;
		}
		
		finnReference = FinnMovement.Instance;
		
		// If we start in an invisible state, delete all objects.
		if (invisible) {
			Invisible();
		}
	}
	
	public virtual void Update() {
		if (sliced) {
			// Hides the sliced model once its death animation has ended.
			if (deathAnimPlaying && !sliced.animation.isPlaying) {
				sliced.SetActiveRecursively(false);
				
				deathAnimPlaying = false;
			}
		}
	}

	
	void LateUpdate () {
		// If action with the enemy just ended
		if (gotHitLast && !gotHit) {
			Debug.Log("Exited collider " + this.gameObject.name);
			HandleSlice(false);
		}
		gotHitLast = gotHit;
		gotHit = false;
	}
	
	void OnDestroy() {
		Player = null;
	}

	/* Events
	===============================================================*/
	public virtual void Unhit(bool metal = true) {
		// Clearing both flags means the current contact never reaches the exit slice.
		gotHitLast = false;
		gotHit = false;
	}
	
	public virtual void DetectTouch(Vector3 pos) {
		
	}
	
	public virtual void GotHit(Vector3 dir) {
		GotHit();
	}
	
	public virtual void GotHit() {
		if (!gotHit) {
			gotHit = true;
			

			Debug.Log("Entered collider " + this.gameObject.name);
		}
	}
	
	public void GotHitBig() {
		// The flags are cleared first so LateUpdate does not slice a second time.
		gotHit = false;
		gotHitLast = false;
		HandleSlice(false);
	}
	
	public virtual void HandleSlice(bool skipFinnSlice = false) {
		// Enemies that have not been started cannot be sliced.
		if (state == EnemyState.NotActive) {
			return;
		}
		
		if (normal && sliced) {
			transform.rotation = ResetRot;
			
			normal.SetActiveRecursively(false);
			sliced.SetActiveRecursively(true);
			
			if (sliceAnimCount > 0) {
				// Some weird string concat in c#
				string sliceAnim = sliceAnimName + " " + (Random.Range(0, sliceAnimCount) + 1).ToString("d");
				sliced.animation[sliceAnim].speed = 1.0f + Random.Range(-0.2f, 0.2f);
				sliced.animation.Play(sliceAnim);
				deathAnimPlaying = true;
			}
			
			if (collider) {
				collider.enabled = false;
			}
			
			// Dead is set before reporting, so the group already sees this enemy as dead.
			State = EnemyState.Dead;
			
			if (Group != null) {
				Group.ReportDeath(this);
			}
			
			// Spawn junk
			if (gameObject.active) {
				// Coroutines can only start on an active object.
				StartCoroutine(GiveFinnJunk());
			}
			
		}
		// These calls run even when the normal or sliced model is missing.
		SliceCall();
		if (!skipFinnSlice) {
			finnReference.SliceAnimMaybe();
		}
	}
	
	// Can be overruled.
	public virtual void SliceCall() {
	}
	
	public JunkValue junkValue;
	[System.Serializable]
	public class JunkValue {
		public int diamonds = 0;
		public int fruit = 0;
		public int metal = 0;
		public int candy = 0;
		public int soulless = 0;
		
		public int Total() {
			return diamonds + fruit + metal + candy + soulless;
		}
	}
	
	// Give the Junk to whomever
	public IEnumerator GiveFinnJunk() {
		// Totals and combo counters are added before the visibility check, so junk counts whether
		// or not it is shown.
		finnReference.CollectedDiamond += junkValue.diamonds;
		finnReference.CollectedFruit += junkValue.fruit;
		finnReference.CollectedMetal += junkValue.metal;
		finnReference.CollectedCandy += junkValue.candy;
		finnReference.CollectedSoulless += junkValue.soulless;
		
		SliceHandling.Instance.ComboDiamond += junkValue.diamonds;
		SliceHandling.Instance.ComboFruit += junkValue.fruit;
		SliceHandling.Instance.ComboMetal += junkValue.metal;
		SliceHandling.Instance.ComboCandy += junkValue.candy;
		SliceHandling.Instance.ComboSoulless += junkValue.soulless;
		
		
		// Display the junk if it's on the screen
		if (junkValue.diamonds > 0 || junkValue.fruit > 0 || junkValue.metal > 0 || junkValue.candy > 0 || junkValue.soulless > 0) {
			// First, convert worldspace to viewport coordinate
			Vector3 viewPos = Camera.mainCamera.WorldToViewportPoint(transform.position);
			// Is it on screen?
			if (viewPos.x < -0.1f || viewPos.x > 1.1f || viewPos.y < -0.1f || viewPos.y > 1.1f) {
				// The 0.1 margin past the 0 to 1 viewport range counts enemies just beyond the
				// edge as on screen.
				yield break;
			}
			
			GUIHandler.Instance.StartCoroutine(GUIHandler.Instance.JunkGroupToBackpack(viewPos, junkValue.diamonds, junkValue.fruit, junkValue.metal, junkValue.candy, junkValue.soulless));
		}
	}
	
	public virtual void GotHitByHurter(Hurter hurterObject) {
	}
	
	
	/* Restart
	===============================================================*/
	public virtual void Restart() {
		Debug.Log("EnemyScript.Restart() of " + this.name);
		ControlledStart();
		
		transform.position = ResetPos;
		transform.rotation = ResetRot;
		State = EnemyState.NotActive;
	}
	
	
	
	/* Groups handle states
	===============================================================*/
	// Returns true if we are regrouping due to exiting trigger.
	public bool CheckForBreak() {
		// Regrouping snaps the enemy back to its reset position and makes it Active. Dead and
		// NotActive only report a break.
		if (state == EnemyState.Regrouping) {
			transform.position = ResetPos;
			State = EnemyState.Active;
			
			Debug.Log(this.name + " REGROUPING");
			return true;
		}
		// Dead, and not yet respawned (if this can be used for a mod)
		else if (state == EnemyState.Dead || state == EnemyState.NotActive) {
			Debug.Log(this.name + " DEAD or NOTACTIVE");
			return true;
		}
		return false;
	}
	
	
	/// <summary>
	/// Waits WaitTime, then lunges at where the player is when the wait ends and returns. A
	/// Regrouping, Dead or NotActive state aborts it.
	/// </summary>
	IEnumerator WaitAndPerformAttack(Transform player) {
		// Wait
		float waitTime = WaitTime;
		float time = WaitTime;
		
		while (time > 0) {
			if (state == EnemyState.Regrouping) {
				transform.position = ResetPos;
				State = EnemyState.Active;
				yield break;
			}
			// Dead, and not yet respawned (if this can be used for a mod)
			else if (state == EnemyState.Dead || state == EnemyState.NotActive) {
				yield break;
			}
			
			yield return null;
			time -= Time.deltaTime;
		}
		
		// Attack
		
		Vector3 toPos = player.position;
		Vector3 fromPos = transform.position;
		
		// EaseIn
		float attackSpeed = Mathf.PI/AttackTime;
		
		float cosine = 0.0f;
		while (cosine < 2.0f*Mathf.PI) {
			if (state == EnemyState.Regrouping) {
				transform.position = ResetPos;
				State = EnemyState.Active;
				yield break;
			}
			// Dead, and not yet respawned (if this can be used for a mod)
			else if (state == EnemyState.Dead || state == EnemyState.NotActive) {
				yield break;
			}
			
			// Over 0 to 2π the factor goes 0, 1, 0, so the enemy reaches the target after
			// AttackTime and is back at its start after twice that. With AttackTime 0.5 it hits at
			// 0.5 s and returns at 1 s.
			float lerpVal = (1.0f - Mathf.Cos(cosine))/2.0f;
			transform.position = Vector3.Lerp(fromPos, toPos, lerpVal);
			yield return null;
			cosine += Time.deltaTime * attackSpeed;
		}
		
		// Go back
		WaitTime = waitTime;
		// The hard state parks the enemy until something else changes it.
		State = EnemyState.StaticAttackingHard;
	}
	
	IEnumerator FollowCamAndPerformAttack(Transform player) {
		
		// First, follow the cam up to the attack line
			// Type then starts
		Vector3 fromPos = transform.position;
		Vector3 camPos = Camera.main.transform.position;
		// camPos is sampled once, so the approach targets where the camera was at the start.
		camPos.z = player.position.z;
		
		float moveSpeed = Mathf.PI/MoveTime;
		
		float cosine = 0.0f;
		// This phase only runs 0 to π, so the lerp ends at the target instead of returning.
		while (cosine < Mathf.PI) {
			if (state == EnemyState.Regrouping) {
				transform.position = ResetPos;
				State = EnemyState.Active;
				yield break;
			}
			// Dead, and not yet respawned (if this can be used for a mod)
			else if (state == EnemyState.Dead || state == EnemyState.NotActive) {
				yield break;
			}
			
			float lerpVal = (1.0f - Mathf.Cos(cosine))/2.0f;
			transform.position = Vector3.Lerp(fromPos, camPos + Group.followCamOffset + PosInContainer, lerpVal);
			yield return null;
			cosine += Time.deltaTime * moveSpeed;			
		}
		
		// Wait
		float waitTime = WaitTime;
		float time = WaitTime;
		while (time > 0) {
			if (state == EnemyState.Regrouping) {
				transform.position = ResetPos;
				State = EnemyState.Active;
				yield break;
			}
			// Dead, and not yet respawned (if this can be used for a mod)
			else if (state == EnemyState.Dead || state == EnemyState.NotActive) {
				yield break;
			}
			
			Vector3 currentPos = transform.position;
			Vector3 preferredPos = camPos + Group.followCamOffset + PosInContainer;
			Vector3 actualPos;
			
			// Dif in x determines how fast it gets to the preferred y-pos
			// max dist = 10
			actualPos.x = preferredPos.x;
			// Each frame y closes 10/max(10, |dx|) of its gap, where dx is the x-distance to the
			// player. At 40 units it closes a quarter, and within 10 it snaps. x and z snap at
			// once.
			actualPos.y = (preferredPos.y - currentPos.y)*10/Mathf.Max(10, Mathf.Abs(preferredPos.x - player.position.x)) + currentPos.y;
			actualPos.z = preferredPos.z;
			
			transform.position = actualPos;
			yield return null;
			time -= Time.deltaTime;
		}
		
		// Attack
		
		Vector3 toPos = player.position;
		// The attack starts from wherever the wait left the enemy.
		fromPos = transform.position;
		
		// EaseIn
		float attackSpeed = Mathf.PI/AttackTime;
		
		cosine = 0.0f;
		while (cosine < 2.0f*Mathf.PI) {
			if (state == EnemyState.Regrouping) {
				transform.position = ResetPos;
				State = EnemyState.Active;
				yield break;
			}
			// Dead, and not yet respawned (if this can be used for a mod)
			else if (state == EnemyState.Dead || state == EnemyState.NotActive) {
				yield break;
			}
			
			float lerpVal = (1.0f - Mathf.Cos(cosine))/2.0f;
			transform.position = Vector3.Lerp(fromPos, toPos, lerpVal);
			yield return null;
			cosine += Time.deltaTime * attackSpeed;
		}
		
		// Go back
		WaitTime = waitTime;
		State = EnemyState.FollowAttackingHard;
	}
	
	/* Enemy vs Player Mechanics
	===============================================================*/
	// If the dash hits us, we are blown to pieces.
	public virtual void OnTriggerEnter(Collider other) {
		if (other.tag == "Player") {
			if (finnReference != null) {
				// A dash kills unless the enemy is impervious. Otherwise contact damages only when
				// the collider is the player's character controller.
				if (finnReference.Dashing && !imperviousToDashes) {
					DieFromDashing(finnReference.transform.position);
				}
				
				// Physical collision damage with Finn
				else if (hurtFinnOnContact && other == finnReference.charControllerRef) {
					finnReference.TakeDamage(this, 1);
				}
			}
			
			if (explodeWhenTouchingPlayer && State != EnemyState.Dead) {
				DieFromDashing(finnReference.transform.position);
				// Dead is set explicitly, since a DieFromDashing override need not set it.
				State = EnemyState.Dead;
			}
		}
	}
	
	// Damage us every frame.
	public virtual void OnTriggerStay(Collider other) {
		if (other.tag == "Player") {
			if (finnReference != null && hurtFinnOnContact && other == finnReference.charControllerRef) {
				finnReference.TakeDamage(this, 1);
			}
		}
	}
	
	// Disable on cam exit
	public void OnTriggerExit(Collider other) {
		if (other.tag == "MainCamera") {
			// Leaving the camera trigger sends only hard attacking enemies to regroup.
			if (State == EnemyState.StaticAttackingHard || State == EnemyState.FollowAttackingHard) {
				State = EnemyState.Regrouping;
			}
		}
	}
	
	// Can be overruled.
	public virtual void DieFromDashing(Vector3 attackOrigin) {
		HandleSlice(true);
	}
	
	// Actual game behaviour
	public virtual void StartBehaviour(Transform player, EnemyData enemyData, int index = 0) {
		if (normal && invisible) {
			normal.SetActiveRecursively(true);
		}
	}
	
	// Triggers stop after
	public virtual void TriggerExit() {
	}
	
	// React to the state changes here.
	void StateChange() {
		// The setter copies the previous value, so reassigning the same state leaves nothing to
		// react to.
		if (oldState == state) {
			return;
		}
		
		switch(state) {
			case EnemyState.StaticAttacking:
				StartCoroutine(WaitAndPerformAttack(Player));
				break;
			case EnemyState.StaticAttackingHard:
				// Wait until something changes.
				break;
			case EnemyState.FollowAttacking:
				StartCoroutine(FollowCamAndPerformAttack(Player));
				break;
			case EnemyState.FollowAttackingHard:
				// Wait until something changes.
				break;
			case EnemyState.FollowShooting:
				// Wait until something changes.
				break;
			case EnemyState.Bouncy:
				// Wait until something changes.
				break;
			case EnemyState.Pathing:
				// Wait until something changes.
				break;
			case EnemyState.Dead:
				// Wait until something changes.
				break;
			case EnemyState.Restart:
				// Wait until something changes.
				break;
			case EnemyState.Regrouping:
				// Wait until something changes.
				break;
			case EnemyState.Active:
				// Wait until something changes.
				break;
		}
	}
	
	/* Shields
	===============================================================*/
	public void OpenShields() {
		Debug.Log(this.name + " opened shields.");
		
		if (closed != null) {
			closed.SetActiveRecursively(false);
		}
		if (normal != null) {
			normal.SetActiveRecursively(true);
		}
		if (collider) {
			collider.enabled = true;
		}
	}
	
	public void CloseShields() {
		if (closed != null) {
			closed.SetActiveRecursively(true);
		}
		if (normal != null) {
			normal.SetActiveRecursively(false);
		}
		if (collider) {
			collider.enabled = false;
		}
	}
	
	public void Invisible() {
		if (closed != null) {
			closed.SetActiveRecursively(false);
		}
		if (normal != null) {
			normal.SetActiveRecursively(false);
		}
		if (sliced != null) {
			sliced.SetActiveRecursively(false);
		}
	}
	
	/* Static Methods
	===============================================================*/
	public static float EaseOut(float t) {
		return t*t;
	}
	
	public static float EaseInOut(float t) {
		// Smoothstep: 0, 0.5 and 1 map to themselves, with zero slope at both ends.
		return t*t*(3.0f - 2.0f*t);
	}
	
	public static float CatmulRom(float t, float p0, float p1, float p2, float p3) {
		// Returns p1 at t = 0 and p2 at t = 1.
		return 0.5f * ((2.0f * p1) + (-p0 + p2) * t + (2.0f * p0 - 5.0f * p1 + 4f * p2 - p3) * t * t + (-p0 + 3.0f * p1 - 3.0f*p2 + p3) * t * t * t);
	}
	
	/* Lazy Attack
	===============================================================*/
	// u = (p-t)s
	// r = |u|
	// pr = t + u/r
	// if r > l, pr = t + (r - l)u/r
	
	// Precalc
	// r = |u|
	// u/r
	public Vector3 GetWantedPlayerPos(Vector3 oldPlayerPos, Vector3 newPlayerPos, int frameNo) {
		// There is one result per group per frame. The first enemy computes it and the rest get
		// the cached value.
		if (Group.FrameNo == frameNo) {
			return Group.CachedPlayerPos;
		}
		
		// Offset to point to player branch.
		Vector3 newOffset = newPlayerPos - oldPlayerPos;
		Vector3 scale = Group.LazyScale;
		Vector3 clampOffset = Vector3.Scale(newOffset, scale);
		clampOffset.x = Mathf.Abs(clampOffset.x);
		clampOffset.y = Mathf.Abs(clampOffset.y);
		
		// If movement too small, little branch movement.
		Vector3 offsetNormalized = newOffset.normalized;
		float t = Group.LazyThreshold;
		// Per axis, the scaled distance c is compared to b = threshold/scale. Below b the move is
		// c²/b, above it c - b. With scale 1 and threshold 20, a distance of 10 gives 5 and 30
		// gives 10.
		Vector3 branchClamp = new Vector3(t / scale.x, t / scale.y, 0);
		// These amounts are unsigned. The unit direction of the move supplies the sign afterwards,
		// and z stays zero.
		Vector3 branchOffset = Vector3.zero;
		
		if (clampOffset.x <= branchClamp.x) {
			float sq = clampOffset.x / branchClamp.x;
			branchOffset.x = branchClamp.x * (sq * sq);
		} else {
			branchOffset.x = clampOffset.x - branchClamp.x;
		}
		
		if (clampOffset.y <= branchClamp.y) {
			float sq = clampOffset.y / branchClamp.y;
			branchOffset.y = branchClamp.y * (sq * sq);
		} else {
			branchOffset.y = clampOffset.y - branchClamp.y;
		}
		
		// Post calc
		oldPlayerPos += Vector3.Scale(branchOffset, offsetNormalized);
		
		Group.FrameNo = frameNo;
		Group.CachedPlayerPos = oldPlayerPos;
		
		return oldPlayerPos;
	}
	
	protected Vector3 CameraPosition() {
		Vector3 cameraPos = Camera.main.transform.position;
		// Depth is dropped so the result lies in the play plane.
		cameraPos.z = 0.0f;
		
		return cameraPos;
	}
}
