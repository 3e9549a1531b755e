/*
 * Runs an enemy that waits for a staggered delay, then flies under group gravity, spins and
 * bounces off objects on the Collision layer using sphere casts. It is killed when its lifetime
 * runs out (a lifetime of 0 means no limit), and it can also be killed once it leaves the screen.
 * Slicing or dashing knocks it away with a new velocity; unless it is invulnerable, this sets the
 * bounced flag so the next wall contact kills it. Flags in BounceData choose immediate death,
 * death off screen, harmlessness after a bounce, and a separate self-reset for ice king penguins.
 */
using UnityEngine;
using System.Collections;

public class BounceBehaviour : EnemyScript {
	[System.Serializable]
	public class BounceData : EnemyData {
		public Vector3 startVelocity;
		public float lifeTime;
		public bool invulnerable;
		public bool dieWhenOffscreen;
		public bool harmlessWhenBounced;
		public bool iceKingPenguin;
		public bool dieImmediately;
	}
	
	[System.Serializable]
	public class Sounds {
		public AudioClip[] appear;
		public AudioClip bounce;
		public AudioClip[] slice;
		public AudioClip[] die;
	}
	
	public Sounds sounds;
	
	public BounceData specializedDataHolder = new BounceData();
	private float localLifeTime = 0;
	private Vector3 localStartVelocity = new Vector3();
	
	private static bool tumbleweed = false;
	private CamFollow cam;
	
	public override EnemyData DataHolder {
		get {
			return specializedDataHolder;
		}
	}
	
	public float LocalLifeTime {
		get {
			return localLifeTime;
		}
		set {
			localLifeTime = value;
		}
	}
	
	public Vector3 LocalStartVelocity {
		get {
			return localStartVelocity;
		}
		set {
			localStartVelocity = value;
		}
	}
	
	public override void ControlledStart() {
		invisible = true;
		base.ControlledStart();
		cam = FindObjectOfType(typeof(CamFollow)) as CamFollow;
	}
	
	public override void StartBehaviour(Transform player, EnemyData enemyData, int index = 0) {
		base.StartBehaviour(player, enemyData, index);
		if (State != EnemyState.NotActive) {
			return;
		}
		
		// Only the first member of a group plays the appear sound.
		if (index == 0) {
			SoundPlayer.CreateSourceAtPoint(sounds.appear, player, false, 1, 1);	
		}
		
		BounceData bounceEnemyData = enemyData as BounceData;
		
		// Faces the direction of travel: moving left gives x scale 1, any other direction gives
		// -1.
		transform.localScale = new Vector3(bounceEnemyData.startVelocity.x < 0 ? 1 : -1, 1.0f, 1.0f);
		
		LocalWaitToStart = bounceEnemyData.waitToStart + index * bounceEnemyData.waitToStartDiff;
		LocalLifeTime = bounceEnemyData.lifeTime;
		LocalStartVelocity = bounceEnemyData.startVelocity;
		
		State = EnemyState.Bouncy;
		StartCoroutine( LocalBounce(player) );
	}
	
	private bool bounced = false;
	private float knockSpeed = 0.0f;
	
	private bool temporarilyHarmless = false;
	
	/// <summary>
	/// Runs 0.3 seconds after a dash knock and puts the object back on the Destroyable layer.
	/// </summary>
	private void GetHarmful() {
		if (temporarilyHarmless) {
			temporarilyHarmless = false;
			gameObject.layer = LayerMask.NameToLayer("Destroyable");
		}
	}
	
	public override void DieFromDashing(Vector3 attackOrigin) {
		if (specializedDataHolder.dieImmediately) {
			SliceHandling.Instance.IncreaseCombo();
			base.HandleSlice(true);
			
			SoundPlayer.CreateSourceAtPoint(sounds.die, transform, false, 1, 1);
		} else {
			// While this is set, HandleSlice ignores normal slices, so one dash cannot be followed
			// at once by a slice.
			temporarilyHarmless = true;
			gameObject.layer = LayerMask.NameToLayer("SliceOnly");
			Invoke("GetHarmful", 0.3f);
			if (!specializedDataHolder.invulnerable) {
				bounced = true;
			}
			// Fixed knock of 120 along the player's facing and 100 upward, a speed of about 156,
			// which also sets the spin rate.
			velocity = new Vector3(finnReference.currentlyFacing * 120.0f, 100.0f, 0.0f);
			knockSpeed = velocity.magnitude;
		}
	}
	
	public override void HandleSlice(bool skipFinnSlice = false) {
		if (skipFinnSlice || specializedDataHolder.dieImmediately) {
			SliceHandling.Instance.IncreaseCombo();
			base.HandleSlice(skipFinnSlice);
			
			SoundPlayer.CreateSourceAtPoint(sounds.die, transform, false, 1, 1);
		} else {
			if (temporarilyHarmless) {
				return;
			}
			
			SoundPlayer.CreateSourceAtPoint(sounds.slice, transform, false, 1, 1);
			
			if (!specializedDataHolder.invulnerable) {	
				bounced = true;
			}
			if (specializedDataHolder.harmlessWhenBounced) {
				gameObject.layer = LayerMask.NameToLayer("SliceOnly");
			}
			
			// Adds the camera's movement to the slice vector and drops z.
			Vector3 sliceVec = SliceHandling.Instance.GetSliceVector + cam.Moved;
			sliceVec = Vector3.Scale(sliceVec, new Vector3(1, 1, 0));
			
			// Knock speed is 0.2 times the slice length, limited to 50..200: a length of 500 gives
			// 100, 2000 gives 200, and 100 is raised to 50.
			float knock = sliceVec.magnitude * BounceBehaviour.knock;
			
			if (knock > BounceBehaviour.maxKnock) {
				velocity = sliceVec.normalized * maxKnock;
			} else if (knock < BounceBehaviour.minKnock) {
				velocity = sliceVec.normalized * minKnock;
			} else {
				velocity = sliceVec.normalized * knock;
			}
			
			// A zero slice vector would normalize to zero, so the enemy is sent straight up at the
			// minimum speed instead.
			if (knock == 0) {
				velocity = Vector3.up * minKnock;
			}
			
			knockSpeed = velocity.magnitude;
		
			finnReference.SliceAnimMaybe();
		}
	}
	
	private static float minKnock = 50.0f;
	private static float knock = 0.2f;
	private static float maxKnock = 200.0f;
	
	private Vector3 velocity = new Vector3();
	
	private IEnumerator LocalBounce(Transform player) {
		// During the delay the coroutine ends early whenever CheckForBreak returns true.
		float time = LocalWaitToStart;
		while (time > 0) {
			if (CheckForBreak()) {
				yield break;
			}
				
			yield return null;
			time -= Time.deltaTime;
		}
		
		velocity = LocalStartVelocity;

		float timer = LocalLifeTime;
		// A lifetime of 0 keeps the loop running until it is broken off or the enemy is killed.
		while (timer > 0 || localLifeTime == 0) {
			if (CheckForBreak()) {
				yield break;
			}
				
			velocity += Group.Gravity * Time.deltaTime;
			
			// Spins at five times knockSpeed in degrees per second; it stays at zero until the
			// enemy is knocked.
			transform.Rotate(0.0f, 0.0f, knockSpeed * Time.deltaTime * 5.0f);
			
			Vector3 fromPos = transform.position;
			Vector3 toPos = fromPos + velocity * Time.deltaTime;
			Vector3 diff = toPos - fromPos;
			
			int layers = (1 << LayerMask.NameToLayer("Collision"));
			
			if (specializedDataHolder.dieWhenOffscreen) {
				// Killed once it is more than 50 units past the camera's left edge.
				if (transform.position.x < Helper.CameraBounds().min.x - 50.0f) {
					base.HandleSlice(true);
					sliced.SetActiveRecursively(false);
				}
			}
			
			
			// Sweeps a sphere of radius 7.5 along this frame's step and adds up the normals of
			// every hit.
			RaycastHit[] hits = Physics.SphereCastAll(fromPos, 7.5f, diff.normalized, diff.magnitude, layers);
			bool bumpedByKing = false;
			Vector3 normal = Vector3.zero;
			foreach (RaycastHit hit in hits) {
				normal += hit.normal;
				
				// Only one ice king's velocity is added per frame, even if several hits belong to
				// it.
				if (Helper.FindComponentInParents(typeof(IceKingSettings), hit.collider.transform) && !bumpedByKing) {
					IceKingSettings iceKing = Helper.FindComponentInParents(typeof(IceKingSettings), hit.collider.transform) as IceKingSettings;
					velocity += iceKing.velocity;
					bumpedByKing = true;
				}
			}
			
			if (normal != Vector3.zero) {
				SoundPlayer.CreateSourceAtPoint(sounds.bounce, transform, false, 1, 1);
				normal.Normalize();
				
				// Reflects the velocity about the normal with z removed, e.g. normal (0,1,0) and
				// velocity (30,-40,0) give (30,40,0).
				float dot = Vector3.Dot(normal, velocity);
				velocity += Vector3.Scale(-2*normal*dot, new Vector3(1, 1, 0));
				if (!specializedDataHolder.invulnerable) {				
					transform.localScale = new Vector3(velocity.x < 0 ? 1 : -1, 1.0f, 1.0f);
				}
				
				toPos += velocity * Time.deltaTime;
				
				// A knocked, non-invulnerable enemy dies at its first wall contact.
				if (bounced) {
					base.HandleSlice(true);
					SoundPlayer.CreateSourceAtPoint(sounds.die, transform, false, 1, 1);
					
				}
			}
			
			transform.position = toPos;
			
			yield return null;
			timer -= Time.deltaTime;
		}
		
		// Reached when the lifetime runs out.
		base.HandleSlice(true);
	}
	
	public override void GotHitByHurter(Hurter hurterObject) {
		base.HandleSlice(true);
		SoundPlayer.CreateSourceAtPoint(sounds.die, transform, false, 1, 1);
	}
	
	public override void Restart() {
		// Ice king penguins reset their own collider, visuals, position offsets, rotation and
		// layer instead of using the base restart; both paths clear the knock state.
		if (specializedDataHolder.iceKingPenguin) {
			collider.enabled = true;
			StopAllCoroutines();
			normal.SetActiveRecursively(true);
			sliced.SetActiveRecursively(false);
			normal.transform.localPosition = Vector3.zero;
			sliced.transform.localPosition = Vector3.zero;
			
			velocity = LocalStartVelocity;
			
			State = EnemyState.NotActive;	
			
			transform.rotation = Quaternion.identity;
			
			gameObject.layer = LayerMask.NameToLayer("Destroyable");
		} else {
			base.Restart();
		}
		bounced = false;
		knockSpeed = 0.0f;
	}
}
