/*
 * Runs a ghost that sleeps until hit, then rises and flies in a straight line toward where the
 * player was, and reports its death once the flight ends. GotHit wakes it only once: it stops
 * coroutines on every EnemyScript on the object and then starts Awaken, which runs the rise, the
 * attack and the cleanup in order. Trigger contacts count only while attacking, and a flight that
 * never touched a hurtable player reports an achievement. StartShaking and StopShaking switch a
 * warning loop sound and animation on and off.
 */
using UnityEngine;
using System.Collections;

public class SleepingBehaviour : EnemyScript 
{
	[System.Serializable]
	public class Sounds
	{
		public AudioClip[] attack;
		public AudioClip sliceCloseLoop;
		public AudioClip feintAttack;
	}
	
	public Sounds sounds;
	
	public GhostData data = new GhostData();
	bool awake;
	Vector3 startPos;
	bool attacking;
	
	/// <summary>
	/// When set, any trigger entry wakes the ghost, not only a hit.
	/// </summary>
	public bool awakenedByGameObjects;
	
	/// <summary>
	/// Set when the player overlaps while hurtable during the attack; if it is still false at the
	/// end, the achievement is reported.
	/// </summary>
	bool hasHurtFinn;
	
	bool shaking;
	
	public bool followCamWhileRising;

	public override EnemyData DataHolder 
	{
		get { return data; }
	}
	
	
	public void Start()
	{
		finnReference = FinnMovement.Instance;
		startPos = transform.position;
		if(sliced)
		{
			sliced.SetActiveRecursively(false);
		}
	}
	
	public void StartShaking()
	{
		shaking = true;
		SoundPlayer.CreateSourceAtPoint(sounds.sliceCloseLoop, transform, true, 1, 1);
		normal.animation.Play("Ghost_Shake");
	}
	
	public void StopShaking()
	{
		shaking = false;
		SoundPlayer.StopLoop(transform, sounds.sliceCloseLoop);
		normal.animation.Play();
	}
	
	void Update()
	{
	}
	
	public void OnTriggerEnter(Collider other)
	{
		if(awakenedByGameObjects)
		{
			GotHit();
		}
		if(attacking)
		{
			if(other.tag == "Player" && finnReference.CanBeHurt)
			{
				hasHurtFinn = true;
			}
			base.OnTriggerEnter(other);
		}
	}
	
	public void OnTriggerStay(Collider other)
	{
		if(attacking)
		{
			if(other.tag == "Player" && finnReference.CanBeHurt)
			{
				hasHurtFinn = true;
			}
			base.OnTriggerStay(other);
		}
	}
	
	public override void GotHit ()
	{
		// If a Leaf component is present, the ghost wakes only while that Leaf is hurting.
		if(GetComponent<Leaf>() && !GetComponent<Leaf>().hurting)
		{
			return;
		}
		
		if(!awake)
		{
			awake = true;
			// Stops coroutines on every EnemyScript on this object, including this one, before
			// Awaken starts.
			EnemyScript[] components = GetComponents<EnemyScript>();
			foreach(EnemyScript c in components)
			{
				c.StopAllCoroutines();
			}
			StartCoroutine(Awaken());
		}
	}
	
	public IEnumerator Awaken()
	{
		shaking = false;
		SoundPlayer.StopLoop(transform, sounds.sliceCloseLoop);
		SoundPlayer.CreateSourceAtPoint(sounds.attack, transform, false, 1, 1);
		finnReference.AngeredGhostOnLevel = true;
		normal.SetActiveRecursively(false);
		sliced.SetActiveRecursively(true);
		
		float t = 0;
		while(t < data.riseTime)
		{
			// Rises at a constant riseHeight/riseTime per second; the defaults give 30 units over
			// 1 second.
			transform.position += new Vector3(0, data.riseHeight/data.riseTime * Time.deltaTime, 0);
			yield return 0;
			t += Time.deltaTime;
		}
		// The direction is fixed once, at the end of the rise, so the flight does not follow the
		// player.
		Vector3 targetDirection = (finnReference.charControllerRef.transform.position - transform.position).normalized;
		attacking = true;
		float attackTimer = 0;
		// The flight lasts 500/attackSpeed seconds, so it covers about 500 units at any speed; the
		// default of 60 gives about 8.3 seconds.
		while(attackTimer < 500/data.attackSpeed)
		{
			transform.position += targetDirection * data.attackSpeed * Time.deltaTime;
			yield return 0;
			attackTimer += Time.deltaTime;
		}
		
		if(!hasHurtFinn)
		{
			if(GameCenterHandler.Instance)
			{
				string id = GameCenterHandler.Instance.GetAchievementId(16);
				GameCenterHandler.Instance.ReportProgress(id, 100.0);
				Debug.LogWarning("ACHIEVEMENT: " + id);
			}
			else
			{
				Debug.LogWarning("No GameCenterObject found");
			}
		}
		
		
		sliced.SetActiveRecursively(false);
		// Each EnemyScript on the object removes its Leaf from LeavesHandler if it is one, and
		// reports its death to its group if it has one.
		EnemyScript[] components = GetComponents<EnemyScript>();
		foreach(EnemyScript c in components)
		{
			if(c is Leaf)
			{
				LeavesHandler.Instance.RemoveLeaf((Leaf)c);
			}
			if(c.Group)
			{
				c.Group.ReportDeath(c);
			}
		}
	}
	
	public override void Restart()
	{
		// StopShaking also restarts the normal animation and stops the loop sound.
		StopShaking();
		normal.SetActiveRecursively(true);
		sliced.SetActiveRecursively(false);
		awake = false;
		attacking = false;
		hasHurtFinn = false;
		transform.position = startPos;
		StopAllCoroutines();
	}
	
	
	[System.Serializable]
	public class GhostData : EnemyData
	{
		public float riseTime = 1;
		public float riseHeight = 30;
		public float attackSpeed = 60;
	}
}
