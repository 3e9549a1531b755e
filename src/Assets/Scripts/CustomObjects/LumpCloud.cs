/*
 * Runs sliceable lump clouds as a group. On its first ControlledStart, each cloud finds the group
 * members close to it as neighbours, unless preBaked keeps the inspector list. Slicing a cloud
 * kills it and its neighbours; contagious clouds pass a full slice on to live neighbours after a
 * delay. After growBackTime a dead cloud asks to regrow. It regrows when Finn is more than 30
 * units away and it either has a live neighbour or is a regrower.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LumpCloud : EnemyScript
{
	public Sounds sounds;
	
	[System.Serializable]
	public class  Sounds
	{
		public AudioClip destroy;
		public AudioClip regrow;
	}	
	
	bool wantsToGrowBack = false;
	public List<LumpCloud> adjacentClouds;
	public AnimationClip idleAnimation;
	public AnimationClip growAnimation;
	
	public GameObject sprite;
	private bool startedBefore = false;
	public bool preBaked;
	
	public bool regrower;
	public bool contagious;
	
	public Collider physicalCollider;
	
	public LumpCloudData data = new LumpCloudData();
		
	[System.Serializable]
	public class LumpCloudData : EnemyData
	{
		public float growBackTime;
	}
	
	// Use this for initialization
	void Start ()
	{
		finnReference = FinnMovement.Instance;
		hurtFinnOnContact = false;
	}
	
	public override void ControlledStart()
	{
		State = EnemyState.Active;
		Group.CaresAboutExit = true;

		// Later starts keep the neighbour list found the first time.
		if(startedBefore)
		{
			base.ControlledStart();
		}
		else if(!preBaked)
		{
			adjacentClouds = new List<LumpCloud>();
			foreach(LumpCloud cloud in Group.enemies)
			{
				// Distance is measured in 2D, ignoring z. With a sphere radius of 1.5, clouds
				// within 3 units count as neighbours.
				if(Vector2.Distance(cloud.transform.position, transform.position) < 
				   (GetComponent<SphereCollider>().radius * 2) && 
				   cloud != this)
				{
					adjacentClouds.Add(cloud);
				}
			}
		}
		startedBefore = true;
		
		// The cloud stays hidden until StartBehaviour shows it.
		gameObject.SetActiveRecursively(false);
	}

	public override EnemyData DataHolder
	{
		get 
		{
			return data;
		}
	}
	
	public override void StartBehaviour(Transform player, EnemyData data, int index)
	{
		normal.SetActiveRecursively(true);
		collider.enabled = true;
	}
	
	public override void GotHit()
	{
		HandleSlice(true);
	}
	
	public void HandleSlice()
	{
		HandleSlice(true);
	}
	
	public override void TriggerExit()
	{
		gameObject.SetActiveRecursively(false);
		CancelInvoke();
	}
	
	public override void HandleSlice(bool skipFinnSlice)
	{
		SoundPlayer.CreateSourceAtPoint(sounds.destroy, transform, false);
		
		HandleLumpSlice(skipFinnSlice);
		
		foreach(LumpCloud cloud in adjacentClouds)
		{
			if(cloud == null)
				continue;
			
			// A live neighbour of a contagious cloud gets a full HandleSlice half a second later,
			// so the slice spreads further. Any other neighbour is only lump-sliced, which kills
			// it without spreading.
			if(contagious && cloud.normal.active)
				cloud.Invoke("HandleSlice", 0.5f);
			else
				cloud.HandleLumpSlice(skipFinnSlice);
		}
		finnReference.SliceAnimMaybe();
	}
	
	void HandleLumpSlice()
	{
		HandleLumpSlice(true);
	}
	
	void HandleLumpSlice(bool skipFinnSlice)
	{
		base.HandleSlice(skipFinnSlice);
		State = EnemyState.Dead;
		// Dying schedules the regrow request and tells Finn that this physical collider no longer
		// counts as ground.
		Invoke("GrowBack", data.growBackTime);
		finnReference.RemovedGround(physicalCollider);
	}
	
	void GrowBack()
	{
		wantsToGrowBack = true;
	}
	
	void Update()
	{
		// if they want to grow back, and if far away from player, and if connected to a lump that's not dead
		if(wantsToGrowBack && Vector3.Distance(transform.position, finnReference.transform.position) > 30f)
		{
			// With growBackTime 5, the cloud only asks to regrow after 5 seconds. It regrows on
			// the first frame after that when Finn is more than 30 units away and the neighbour or
			// regrower test passes.
			if(ConnectedToLiveLump() || regrower)
				StartCoroutine(GrowBackProcess());
		}
	}
	
	IEnumerator GrowBackProcess()
	{
		SoundPlayer.CreateSourceAtPoint(sounds.regrow, transform, false);
		wantsToGrowBack = false;
		// Also cancels any pending HandleLumpSlice from a hurter, so a cloud that is regrowing is
		// not killed by that scheduled slice.
		CancelInvoke();
		if(sliced)
			sliced.SetActiveRecursively(false);
		
		sprite.active = true;
		sprite.animation.clip = growAnimation;
		sprite.animation.Rewind();
		sprite.animation.Play();
			
		// The collider and Active state come back halfway through the grow clip. For a 1-second
		// clip that is at 0.5 seconds, and the idle clip starts at 1 second.
		yield return new WaitForSeconds(sprite.animation.clip.length/2);
		
		normal.SetActiveRecursively(true);
		collider.enabled = true;
		State = EnemyState.Active;
		
		yield return new WaitForSeconds(sprite.animation.clip.length/2);
		
		sprite.animation.clip = idleAnimation;
		sprite.animation.Play();
	}
	
	bool ConnectedToLiveLump()
	{
		foreach(LumpCloud cloud in adjacentClouds)
		{
			if(cloud != null && cloud.normal.active)
				return true;
		}
		
		return false;
	}
	
	public override void GotHitByHurter (Hurter hurterObject)
	{
		base.GotHitByHurter (hurterObject);
		
		// The sliced object marks a hit that is already scheduled, so repeated hits from
		// OnTriggerStay do not schedule more lump slices.
		if(!sliced.active)
		{
			Invoke("HandleLumpSlice", hurterObject.lumpDestroyTime);
			sliced.SetActiveRecursively(true);
		}
	}
	
	public override void Restart()
	{
		// Clears a pending regrow and puts the grow animation back to idle from its start.
		CancelInvoke("GrowBack");
		deathAnimPlaying = false;
		base.Restart();
		State = EnemyState.Active;
		wantsToGrowBack = false;
		sprite.animation.clip = idleAnimation;
		sprite.animation.Rewind();
	}
}
