/*
 * Runs a pogo robot that hops under its own gravity, fires three shots near the top of each hop,
 * and loses its leg when cut. Update applies gravity while airborne and starts Shoot when the
 * upward speed drops below 20; OnCollisionEnter sends floor hits to Bounce, turns the robot away
 * from walls, and calls Explode once it is falling. A Hurter hit only sets a flag, so the leg is
 * cut at the next launch through HandleSlice, which detaches the leg and stops all coroutines.
 * Restart undoes what HandleSlice and Explode change.
 */
using UnityEngine;
using System.Collections;

public class RobotPogo : EnemyScript 
{
	[System.Serializable]
	public class Sounds
	{
		public AudioClip fire;
		public AudioClip cutLeg;
		public AudioClip explode;
		public AudioClip jump;
	}
	
	public Sounds sounds;
	
	public RobotPogoData data = new RobotPogoData();
	
	public Transform leg;
	public Transform foot;
	public Collider footDamage;
	public float bounceHeight;
	public float gravity;
	public float rotateSpeed = 40.0f;
	
	/// <summary>
	/// onGround is true while Bounce holds the robot on the floor; falling is set once the leg has
	/// been cut.
	/// </summary>
	bool onGround;
	bool falling;
	public float bounceLength;
	bool breakOnNextJump;
	
	Vector3 lastVelocity;
	bool started;
	
	/// <summary>
	/// The leg's starting local position, kept so Restart can reattach the leg where it was.
	/// </summary>
	Vector3 legOffset;
	
	public ParticleSystem[] particles;
	
	public override EnemyData DataHolder 
	{
		get { return data; }
	}
	
	void Start()
	{
		legSlice.SetActiveRecursively(false);
		
		imperviousToDashes = true;
		sliced.SetActiveRecursively(false);
		finnReference = FinnMovement.Instance;
		// bounceLength changes sign during play, so the inspector value is kept here for Restart.
		startBounceLength = bounceLength;
		legOffset = leg.transform.localPosition;	
	}
	
	public override void StartBehaviour(Transform player, EnemyData enemyData, int index)
	{
		started = true;
	}
	
	float startBounceLength;
	public GameObject legSlice;
	
	void Update()
	{
		if(started)
		{
			if(!onGround)
			{
				rigidbody.velocity += new Vector3(0, -gravity * Time.deltaTime, 0);
				// This is true only on the frame the vertical speed crosses from 20 or more to
				// below 20 (e.g. 21 last frame and 18 now), so it fires once per hop; lastVelocity
				// must be stored after this check.
				if(rigidbody.velocity.y < 20 && lastVelocity.y >= 20 && !falling) 
				{
					StartCoroutine(Shoot());
				}
				
				lastVelocity = rigidbody.velocity;
			}
			
			if(falling)
			{
				// Once falling, the detached leg gets 1.2 times the gravity, and the body spins at
				// rotateSpeed degrees per second around Z.
				leg.rigidbody.velocity += new Vector3(0, -gravity * 1.2F * Time.deltaTime, 0);
				transform.Rotate(new Vector3(0, 0, rotateSpeed) * Time.deltaTime);
			}
		}
	}
	
	void OnCollisionEnter(Collision c)
	{
		// Contact normals are summed rather than averaged; only the angle of the sum and the sign
		// of its x are used.
		Vector3 normal = Vector3.zero;
		foreach(ContactPoint cp in c.contacts)
		{
			normal += cp.normal;
		}
		
		// A falling robot explodes on any contact; otherwise a summed normal within 45 degrees of
		// up is a floor, and anything steeper is a wall.
		if(falling)
		{
			StartCoroutine(Explode());
		}
		else if(Vector3.Angle(Vector3.up, normal) < 45)
		{
			// While Bounce holds the robot on the ground, further floor contacts do not start
			// another Bounce.
			if(!onGround)
			{
				StartCoroutine(Bounce());
			}
		}
		else
		{
			// Sends the robot away from the wall: a normal with x = -1 and a bounceLength of 15
			// gives a horizontal speed of -15.
			bounceLength = Mathf.Abs(bounceLength) * Mathf.Sign(normal.x);
			rigidbody.velocity = new Vector3(bounceLength, rigidbody.velocity.y, 0);
		}
	}
	
	public override void GotHitByHurter(Hurter hurterObject)
	{
		breakOnNextJump = true;
	}
	
	public IEnumerator Bounce()
	{
		rigidbody.velocity = Vector3.zero;
		onGround = true;
		// Flipping the sign at each landing makes the hops alternate direction, because the launch
		// velocity below is built from bounceLength.
		bounceLength = -bounceLength;
		normal.animation.Play("RoboBounce");
		// The wait uses the length of the Animation component's default clip.
		yield return new WaitForSeconds(normal.animation.clip.length);
		
		SoundPlayer.CreateSourceAtPoint(sounds.jump, transform, false, 1, 1);
		rigidbody.velocity = new Vector3(bounceLength, bounceHeight, 0);
		// The cut happens after the launch velocity is set, so HandleSlice multiplies this jump by
		// 1.3; its StopAllCoroutines ends this coroutine, and HandleSlice clears onGround itself.
		if(breakOnNextJump)
		{
			HandleSlice();
		}
		onGround = false;
	}
	
	public IEnumerator Explode()
	{
		SoundPlayer.CreateSourceAtPoint(sounds.explode, transform, false, 1, 1);
		normal.SetActiveRecursively(false);
		
		// Disabling the collider stops further collisions, and the particles are unparented so
		// they keep playing in place; Restart reparents them.
		collider.isTrigger = true;
		collider.enabled = false;
		sliced.SetActiveRecursively(true);
		foreach(ParticleSystem p in particles)
		{
			p.transform.parent = null;
			p.Play();
		}
		rigidbody.velocity = Vector3.zero;
		onGround = true;
		yield return new WaitForSeconds(.5F);
		sliced.SetActiveRecursively(false);
	}
	
	public override void HandleSlice(bool skipFinnSlice = false)
	{
		// The freed leg gets its own Rigidbody, limited to the XY plane and to spin around Z, with
		// Unity gravity off because Update adds gravity to it by hand.
		leg.parent = null;
		
		SoundPlayer.CreateSourceAtPoint(sounds.cutLeg, transform, false, 1, 1);
		SliceHandling.Instance.IncreaseCombo();
		
		leg.gameObject.AddComponent(typeof(Rigidbody));
		leg.rigidbody.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
		leg.rigidbody.velocity *= 0.8F;
		leg.rigidbody.useGravity = false;
		
		
		legSlice.SetActiveRecursively(true);
		legSlice.transform.parent = null;
		legSlice.transform.position = transform.position;
		
		rigidbody.velocity *= 1.3F;
		
		// The leg and foot move to GroundOnly, and the foot's damage collider is turned off;
		// Restart puts back SliceOnly and Shielded.
		leg.gameObject.layer = LayerMask.NameToLayer("GroundOnly");
		foot.gameObject.layer = LayerMask.NameToLayer("GroundOnly");
		footDamage.enabled = false;
		
		collider.isTrigger = false;
		leg.collider.isTrigger = false;
		falling = true;
		onGround = false;
		// Cancels any Bounce or Shoot that is still pending.
		StopAllCoroutines();
		
		if(!skipFinnSlice)
		{
			finnReference.SliceAnimMaybe();
		}
	}
	
	public IEnumerator Shoot()
	{
		// Three shots, each a third of the default clip length apart, aimed from the foot along
		// its -right, -right-up diagonal, and -up directions.
		yield return new WaitForSeconds(animation.clip.length/3);
		
		SoundPlayer.CreateSourceAtPoint(sounds.fire, transform, false, 1, 1);
		
		ShotsHandler.Instance.FireProjectile(foot.transform.position, foot.transform.position - foot.transform.right);
		yield return new WaitForSeconds(animation.clip.length/3);
		
		SoundPlayer.CreateSourceAtPoint(sounds.fire, transform, false, 1, 1);
		ShotsHandler.Instance.FireProjectile(foot.transform.position, foot.transform.position - foot.transform.right - foot.transform.up);
		
		yield return new WaitForSeconds(animation.clip.length/3);
		
		SoundPlayer.CreateSourceAtPoint(sounds.fire, transform, false, 1, 1);
		ShotsHandler.Instance.FireProjectile(foot.transform.position, foot.transform.position - foot.transform.up);
	}
	
	public override void Restart ()
	{
		foreach(ParticleSystem p in particles)
		{
			p.transform.parent = sliced.transform;
		}
		transform.rotation = Quaternion.identity;
		legSlice.SetActiveRecursively(false);
		leg.collider.isTrigger = true;
		base.Restart ();
		started = false;
		falling = false;
		onGround = false;
		breakOnNextJump = false;
		bounceLength = startBounceLength;
		
		collider.isTrigger = true;
		collider.enabled = true;
		StopAllCoroutines();
		rigidbody.velocity = Vector3.zero;
		
		leg.gameObject.layer = LayerMask.NameToLayer("SliceOnly");
		foot.gameObject.layer = LayerMask.NameToLayer("Shielded");
		footDamage.enabled = true;
		
		leg.transform.parent = transform;
		leg.transform.localPosition = legOffset;
		leg.transform.rotation = Quaternion.identity;
		
		// Removes the Rigidbody that HandleSlice added, so the leg moves with the body again.
		if(leg.rigidbody)
		{
			Destroy(leg.rigidbody);
		}
	}
	
	[System.Serializable]
	public class RobotPogoData : EnemyData{}
}
