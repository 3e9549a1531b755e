/*
 * A bomb enemy that stays idle until thrown or sliced, then flies under its own gravity and spin
 * and explodes. The lit flag gates the per-frame motion in Update. OnThrow and HandleSlice set
 * velocity and light it. Explode clears lit, swaps the normal body for the explosion, and scatters
 * the particles and fires, then disables the explosion half a second later. Restart hides the
 * fires before the base restart.
 */
using UnityEngine;
using System.Collections;

public class Bomb : EnemyScript 
{
	public Sounds sounds;

	public BombData data = new BombData();
	
	public bool lit = false;
	/// <summary>
	/// A slice's force magnitude is multiplied by knock, then clamped to minKnock..maxKnock; a
	/// magnitude of 2000 gives 400, which is capped to 200.
	/// </summary>
	static float minKnock = 50f, knock = 0.2f, maxKnock = 200f;
	public bool exploding;
	public float gravity;
	float rotateSpeed = 90f;
	public Fire[] fires;
	public GameObject explosion;
	Vector3 startPosition, thrownFrom, wantedPosition, velocity;
	public Transform firePosition;
	
	int hits = 0;
	public int numberOfHits;
	
	public ParticleSystem[] particles;
	
	  public override EnemyData DataHolder
  {
   	get{ return data; }
  }

	// Use this for initialization
	void Start () {
		startPosition = transform.localPosition;
		foreach (Fire fire in fires) {
			fire.gameObject.SetActiveRecursively(false);
		}
		explosion.SetActiveRecursively(false);
		finnReference = FinnMovement.Instance;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (lit) 
		{
	        // Motion is integrated by hand: gravity is taken off the vertical velocity each frame,
	        // then the position moves by that velocity.
	        velocity = velocity - new Vector3(0, gravity, 0) * Time.deltaTime;
	        transform.position += velocity * Time.deltaTime;
	        transform.Rotate(new Vector3(0, 0, rotateSpeed) * Time.deltaTime);

	
		}
	
	}
	public IEnumerator OnThrow (Vector3 throwVector)
	{
		explosion.SetActiveRecursively(false);
        // Turning the trigger off lets the body produce real collisions, which reach
        // OnCollisionEnter and set off Explode.
        normal.collider.isTrigger = false;
		velocity = throwVector;
		lit = true;
		
		transform.parent = null;
		transform.localScale = Vector3.one;
		normal.transform.localScale = Vector3.one;
		yield return 0;
	}
    void OnCollisionEnter (Collision c)
    {
        StartCoroutine(Explode());
    }
    void OnTriggerEnter (Collider other)
    {
    	// An unlit bomb ignores trigger contacts, so a knight touching an idle bomb does nothing.
    	if(!lit)
    	{
    		return;
    	}
    	if (other.GetComponent<BombKnight>())
			{
    			BombKnight knight = other.GetComponent<BombKnight>();

				hits++;

				velocity = new Vector3(knight.data.throwPower.x, knight.data.throwPower.y, 0); 
	            StartCoroutine(Explode());
				
				
			}
    }

	public override void GotHitByHurter (Hurter hurterObject)
    {
    	if(lit)
    	{
    	StartCoroutine(Explode());	
    	}
    	
    }
	public override void HandleSlice(bool skipFinnSlice = false)
	{ 
		SoundPlayer.CreateSourceAtPoint(sounds.slice, transform, true);
		transform.parent = null;
				
		
		lit = true;
       
        normal.collider.isTrigger = false;
		Vector3 force = SliceHandling.Instance.GetSliceVector;
		force = Vector3.Scale(force, new Vector3(1, 1, 0));
		float forceMagnitude = force.magnitude * knock;
		if (forceMagnitude > maxKnock)
		{
			velocity = force.normalized * maxKnock;
		}
		else if (forceMagnitude < minKnock)
		{

			velocity = force.normalized * minKnock;
		}
		else
		{
			velocity = force.normalized * forceMagnitude;
		}
		// A zero slice vector normalizes to zero, so the minKnock branch would leave the bomb
		// still; this launches it straight up instead.
		if (forceMagnitude == 0)
		{
			velocity = Vector3.up * minKnock;
		}
		// The spin uses the unclamped magnitude, so a magnitude of 400 spins it at 400 degrees per
		// second.
		rotateSpeed = forceMagnitude;
		if (!skipFinnSlice) finnReference.SliceAnimMaybe();
	}
	public IEnumerator Explode ()
	{
		// The exploding flag makes repeat calls during the half-second window do nothing.
		if (!exploding)
		{
		SoundPlayer.CreateSourceAtPoint(sounds.explode, transform, false);
		transform.parent = null;
		exploding = true;
		lit = false;
		explosion.GetComponent<Hurter>().killsBigGame = true;
		velocity = Vector3.zero;
		rigidbody.velocity = Vector3.zero;
		normal.SetActiveRecursively(false);
		explosion.SetActiveRecursively(true);
		
		foreach (ParticleSystem particle in particles)
		{
			// Particles are unparented so they keep playing at the blast point.
			particle.transform.parent = null;
			particle.transform.position = explosion.transform.position;
			particle.Play();
		}
		
		foreach (Fire fire in fires)
		{
	        fire.hasHitGround = false;
			fire.gameObject.SetActiveRecursively(true);
			
			// Any running fire loop is stopped first, so reused fires don't stack loops.
			SoundPlayer.StopLoop(fire.transform, fire.sounds.fireLoop);
			SoundPlayer.CreateSourceAtPoint(fire.sounds.fireLoop, fire.transform, true);
			
			fire.transform.position = firePosition.position;
			fire.transform.parent = null;
			fire.transform.rotation = Quaternion.identity;
		}
		yield return new WaitForSeconds(0.5f);
		explosion.GetComponent<Hurter>().killsBigGame = false;
		explosion.active = false;
		exploding = false;
		}
		
	}
	public override void Restart()
	{
		foreach (Fire fire in fires)
		{
			fire.hasHitGround = false;
			fire.gameObject.SetActiveRecursively(false);
			GetComponent<Hurter>().killsBigGame = false;		
		}
		base.Restart();		
	}

	

	[System.Serializable]
	public class Sounds
	{
		public AudioClip slice;
		public AudioClip explode;	
	}

	public class BombData : EnemyScript.EnemyData
	{
		
		
	}


}
