/*
 * Runs the boss's attack cycle and its stunned and recovery phases. AttackLoop runs a number of
 * ice attacks set by the current IceKingSettings state, then summons a penguin and waits until it
 * dies or a timeout passes. A penguin touching the king while it is not vulnerable is killed and
 * calls GetHit, which stops the loop, drops the barrier and schedules RegainConsciousness; Recover
 * restores the barrier and restarts the loop. The flags attackLooping, recovering and dying keep
 * these coroutines from running twice, and IceKingSettings ends the cycle through Die and
 * attackLooping.
 */
using UnityEngine;
using System.Collections;

public class IceKing : MonoBehaviour {
	[System.Serializable]
	public class Sounds {
		public AudioClip death;
		public AudioClip iceAttack;
		public AudioClip snowballAttack;
		public AudioClip penguinHit;
		public AudioClip damage;
		public AudioClip releasePrincess;
	}
	public Sounds sounds;
	public GameObject barrier;
	/// <summary>
	/// True from GetHit until Recover finishes; while set, penguin contact is ignored and Update
	/// shows the fallen idle.
	/// </summary>
	bool vulnerable;
	IceKingSettings settings;
	FinnMovement finn;
	public Transform iceAttack;
	public float attackHeight = -50;
	public float waitHeight = 30;
	public float leftAttackPos = -150;
	public float rightAttackPos = -90;
	public System.Collections.Generic.List<Transform> icicles;
	public Transform icicleHolder;
	/// <summary>
	/// Round-robin position in icicles, wrapping to 0 after the last entry.
	/// </summary>
	int icicleIndex;
	public Snowball[] snowballs;
	int snowballIndex;
	public Animation anim;
	bool dying;
	bool recovering;
	
	/// <summary>
	/// Set by SummonPenguin; AttackLoop polls its Alive flag to end the wait early.
	/// </summary>
	BounceBehaviour currentPenguin;
	
	public bool attackLooping;
	void Start() {
		settings = IceKingSettings.Instance;
		transform.parent.parent = settings.iceCube;
		// Started by name so StopCoroutine("AttackLoop") here and in IceKingSettings.Die can stop
		// it.
		StartCoroutine("AttackLoop");
		finn = FinnMovement.Instance;
		foreach(Snowball snowball in snowballs) {
			snowball.transform.parent = icicleHolder;
			snowball.gameObject.SetActiveRecursively(false);
		}
	}

	public void OnTriggerStay(Collider other) {
		BounceBehaviour penguin = (BounceBehaviour)Helper.FindComponentInParents(typeof(BounceBehaviour), other.transform); 
		// Only the first frame of an overlap counts, because GetHit sets vulnerable and later
		// frames are ignored until Recover clears it.
		if(!vulnerable && penguin) {
			settings.KillPenguin(penguin);
			GetHit();
		}
	}
	public void GetHit() {
		SoundPlayer.CreateSourceAtPoint(sounds.penguinHit, finn.transform, false, 1, 1);
		vulnerable = true;
		StopCoroutine("AttackLoop");
		attackLooping = false;
		barrier.SetActiveRecursively(false);
		// When the current state is at index 4 of States, FallOff is skipped, and Update makes the
		// same exception for the fallen idle.
		if(System.Array.IndexOf(settings.States, settings.currentState) != 4)
			anim.Play("FallOff");
		StartCoroutine (RegainConsciousness(settings.CurrentState.vulnerableTime));
	}
	public void Die() {
		dying = true;
	}
	IEnumerator RegainConsciousness(float time) {
		if(recovering)
			yield break;
		yield return new WaitForSeconds(time);
		// LevelUp may already have run Recover and cleared vulnerable, in which case nothing more
		// happens.
		if(vulnerable) {
			StartCoroutine (Recover());
		}
	}
	public IEnumerator Recover() {
		if(recovering || dying)
			yield break;
		
		recovering = true;
		// GetBack and its wait only run if the fallen idle is showing; otherwise recovery is
		// immediate.
		if(anim.IsPlaying("FallOffIdle")) {
			anim.Play("GetBack");
			yield return new WaitForSeconds(anim["GetBack"].length);
		}
		vulnerable = false;
		barrier.SetActiveRecursively(true);
		StartCoroutine("AttackLoop");
		recovering = false;
		settings.musicPlayer.Play();
	}
	IEnumerator AttackLoop() {
		if(attackLooping || dying) 
			yield break;
		attackLooping = true;
		
		while(true) {
			// CurrentState is read again on each pass, so a LevelUp in mid-cycle changes the
			// remaining count and timings. With iceAttacks 3, three attacks each wait
			// timeBeforeIceAttack and finish before the penguin phase.
			for(int i = 0; i < settings.CurrentState.iceAttacks; i++) {
				if(!attackLooping)
					yield break;
				yield return new WaitForSeconds(settings.CurrentState.timeBeforeIceAttack);
				yield return StartCoroutine(IceAttack());
			}
			if(!attackLooping)
				yield break;
			yield return new WaitForSeconds(settings.CurrentState.timeBeforePenguin);
			if(!attackLooping)
				yield break;
			
			// Hosted on the settings object, so stopping the king's coroutines does not interrupt
			// a summon in progress.
			yield return settings.StartCoroutine(SummonPenguin());
			float penguinWaitTimer = 0;
			// Ends when the penguin is no longer alive or after waitForPenguinMaxTime seconds;
			// then the cycle repeats.
			while(penguinWaitTimer < settings.CurrentState.waitForPenguinMaxTime && currentPenguin.Alive) {
				if(!attackLooping)
					yield break;
				penguinWaitTimer += Time.deltaTime;
				yield return 0;
			}
		}
	}
	
	public IEnumerator SummonPenguin() {
		float delay = 1;
		settings.carAnim.Play("DoorOpen");
		yield return new WaitForSeconds(delay);
		
		currentPenguin = settings.AddPenguin();
		
		yield return new WaitForSeconds(settings.carAnim["DoorOpen"].length - delay);
		// Zeroes the penguin's z and keeps its x and y.
		currentPenguin.transform.position = Vector3.Scale(currentPenguin.transform.position, new Vector3(1,1,0));
		settings.carAnim.Play("IdleBuss");
	}
	void Update() {
		if(!anim.isPlaying) {
			if(vulnerable && System.Array.IndexOf(settings.States, settings.currentState) != 4) {
				anim.Play("FallOffIdle");
			}
			else {
				// Maps state index 0 to 4 onto Idle1 to Idle5; any other index plays nothing.
				switch (System.Array.IndexOf(settings.States, settings.CurrentState))
				{
				case 0:
					anim.Play("Idle1"); break;
				case 1:
					anim.Play("Idle2"); break;
				case 2:
					anim.Play("Idle3"); break;
				case 3:
					anim.Play("Idle4"); break;
				case 4:
					anim.Play("Idle5"); break;
				}
			}
		}
	}
	enum IceAttackTypes {
		stormLeft,
		stormRight,
		stormFollow,
		icicleRandom,
		icicleFollow,
		snowball
	}
	IceAttackTypes iceAttackType;
	public IEnumerator IceAttack() {
		SoundPlayer.CreateSourceAtPoint(sounds.iceAttack, finn.transform, false, 1, 1);
		Vector3 leftPosition = new Vector3(leftAttackPos, waitHeight, 0);
		Vector3 rightPosition = new Vector3(rightAttackPos, waitHeight, 0);
		
		bool icicle = false;
		
		Transform hurter = iceAttack;

		// Weighted pick with the chances laid end to end in the order stormLeft, stormRight,
		// stormFollow, snowball, icicleRandom, icicleFollow. Example: six weights of 1 give a
		// total of 6; rand 3.5 is past the three storms and below 6-1-1 = 4, so a snowball is
		// thrown.
		float randTotal = settings.CurrentState.stormLeftChance + settings.CurrentState.stormRightChance + settings.CurrentState.stormFollowChance + settings.CurrentState.icicleRandomChance + settings.CurrentState.icicleFollowChance + settings.CurrentState.snowballChance;
		float rand = Random.Range(0f, randTotal);
		if(rand < settings.CurrentState.stormLeftChance) {
			iceAttackType = IceAttackTypes.stormLeft;	
		}
		else if(rand < settings.CurrentState.stormLeftChance + settings.CurrentState.stormRightChance) {
			iceAttackType = IceAttackTypes.stormRight;
		}
		else if(rand < settings.CurrentState.stormLeftChance + settings.CurrentState.stormRightChance + settings.CurrentState.stormFollowChance) {
			iceAttackType = IceAttackTypes.stormFollow;
		}
		else {
			if(rand < randTotal - settings.CurrentState.icicleFollowChance - settings.CurrentState.icicleRandomChance) {
				iceAttackType = IceAttackTypes.snowball;
				yield return StartCoroutine(ThrowSnowball());
				yield break;
			}
			// Icicles are used in rotation, while storms reuse the single iceAttack transform.
			hurter = icicles[icicleIndex];
			icicle = true;
			icicleIndex++;
			if(icicleIndex >= icicles.Count)
				icicleIndex = 0;
			
			if(rand < randTotal - settings.CurrentState.icicleFollowChance) {
				iceAttackType = IceAttackTypes.icicleRandom;
			}
			else {
				iceAttackType = IceAttackTypes.icicleFollow;
			}
		}
		
		PackedSprite sprite = hurter.GetComponentInChildren<PackedSprite>();
		if(sprite)
			sprite.PlayAnim(0);
		
		hurter.transform.parent = settings.transform;
		Vector3 startPos = hurter.localPosition;
		Vector3 wantedPos = new Vector3(hurter.localPosition.x, waitHeight, 0);
		
		// An icicle starts at the settings origin; a storm instead rises from where it is to
		// waitHeight over iceFallTime.
		if(icicle) {
			hurter.localPosition = Vector3.zero;	
		}
		else {
		float t = 0;
		while(t < settings.CurrentState.iceFallTime) {
			hurter.localPosition = Vector3.Lerp(startPos, wantedPos, t/settings.CurrentState.iceFallTime);
			yield return 0;	
			t += Time.deltaTime;
		}
		}
		startPos = hurter.localPosition;
		hurter.GetComponentInChildren<Collider>().isTrigger = true;
		hurter.GetComponentInChildren<Hurter>().enabled = true;
		wantedPos = new Vector3(hurter.localPosition.x, waitHeight, 0);
		
		if(iceAttackType == IceAttackTypes.stormLeft) {
			wantedPos = leftPosition;
		}
		else if(iceAttackType == IceAttackTypes.stormRight) {
			wantedPos = rightPosition;
		}
		else if(iceAttackType == IceAttackTypes.icicleRandom) {
			float randomX = Random.Range(leftPosition.x, rightPosition.x);
			wantedPos = new Vector3(randomX, wantedPos.y, 0);
		}
		{
		float t = 0;
		while(t < settings.CurrentState.icePositionTime) {
			if(iceAttackType == IceAttackTypes.icicleFollow || iceAttackType == IceAttackTypes.stormFollow)
				wantedPos.x = finn.charControllerRef.transform.position.x - hurter.parent.position.x;
			hurter.localPosition = Vector3.Lerp(startPos, wantedPos, t/settings.CurrentState.icePositionTime);
			yield return 0;	
			t += Time.deltaTime;
		}
		}
		yield return new WaitForSeconds(settings.CurrentState.iceWaitTime);
		
		startPos = hurter.localPosition;
		wantedPos = new Vector3(hurter.localPosition.x, attackHeight, 0);
		{
		float t = 0;
		while(t < settings.CurrentState.iceFallTime) {
			hurter.localPosition = Vector3.Lerp(startPos, wantedPos, t/settings.CurrentState.iceFallTime);
			yield return 0;	
			t += Time.deltaTime;
		}
		}
		// Snaps to the end point, since the lerp loop stops just before t reaches iceFallTime.
		hurter.localPosition = wantedPos;
		
		if(icicle) {
			hurter.transform.parent = icicleHolder;
			if(sprite)
				sprite.PlayAnim(1);
		}
		hurter.GetComponentInChildren<Collider>().isTrigger = false;
		hurter.GetComponentInChildren<Hurter>().enabled = false;
		
	}
	
	/// <summary>
	/// Called every frame by IceKingSettings.Update with camera bounds grown by 50. Only icicles
	/// still under icicleHolder and outside those bounds are moved back under the settings
	/// transform and shifted 500 units left.
	/// </summary>
	public void PickUpOldIcicles(Bounds camBounds) {
		foreach(Transform icicle in icicles) {
			if(!camBounds.Contains(icicle.position) && icicle.parent == icicleHolder) {
				icicle.parent = settings.transform;
				icicle.transform.position -= new Vector3(500, 0, 0);
			}
		}
	}
	
	/// <summary>
	/// Reuses the snowballs array in rotation, places the chosen one at the king and calls its
	/// Start. The coroutine ends only when that snowball's object deactivates, so IceAttack and
	/// AttackLoop wait on it.
	/// </summary>
	IEnumerator ThrowSnowball() {
		SoundPlayer.CreateSourceAtPoint(sounds.snowballAttack, finn.transform, false, 1, 1);
		snowballIndex++;
		if(snowballIndex >= snowballs.Length)
			snowballIndex = 0;
		Snowball snowball = snowballs[snowballIndex];
		snowball.gameObject.SetActiveRecursively(true);
		
		snowball.transform.position = transform.position;
		snowball.Start();
		while(snowball.gameObject.active)
			yield return 0;
	}
}
