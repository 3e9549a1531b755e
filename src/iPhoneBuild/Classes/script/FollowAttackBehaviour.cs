/*
 * Drives an enemy that flies in to a spot that follows the camera, hovers, pulls back from the
 * player and then lunges. StartBehaviour copies timing from the shared data, staggered by the
 * enemy's index, and starts one coroutine that runs these phases in order, leaving early whenever
 * CheckForBreak returns true. When a SleepingBehaviour is on the same object the enemy acts as a
 * ghost: slicing and trigger contacts are ignored, and the lunge becomes a feint that ends with
 * the enemy flying away.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FollowAttackBehaviour : EnemyScript {

	[Serializable]
	public class Sounds {
		public AudioClip[] appear;
		public AudioClip attack;
		public AudioClip[] die;
		public AudioClip ghostAppear;
	}
	public Sounds sounds;
	
	
	//Attack data
	public FollowAttackData specializedDataHolder = new FollowAttackData();
	public override EnemyData DataHolder { get { return specializedDataHolder; } }
	
	[Serializable]
	public class FollowAttackData : EnemyData
	{
		public float moveTime;
		public float chargeLength;
		public float chargeTime;
		public float attackTime;
		public float waitToPositionDiff;
		public float ghostWaitTimeAtEnd = 1;
	}
	
	//Ghost specifics
	private SleepingBehaviour ghostScript;
	
	private float localWaitToPosition;
	public float LocalWaitToPosition { get { return localWaitToPosition; } set { localWaitToPosition = value; } }
	private float localMoveTime;
	public float LocalMoveTime { get { return localMoveTime; } set { localMoveTime = value; } }
	private float localChargeLength;
	public float LocalChargeLength { get { return localChargeLength; } set { localChargeLength = value; } }
	private float localChargeTime;
	public float LocalChargeTime { get { return localChargeTime; } set { localChargeTime = value; } }
	private float localAttackTime;
	public float LocalAttackTime { get { return localAttackTime; } set { localAttackTime = value; } }
	private float localGhostWaitTimeAtEnd;

    // Store these for easy set off after reading the data once
    private float waitToStartDiffRef;
    private float waitToPositionDiffRef;
    private int indexRef;
	
	public Vector2 entranceVector;
    //===================================================================

	void Start() {
		// Contact damage stays off until the real lunge turns it on.
		explodeWhenTouchingPlayer = false;
		hurtFinnOnContact = false;
		forceCameraRight = true;

		//Ghost specifics
		ghostScript = GetComponent<SleepingBehaviour>();
	}

	public override void ControlledStart() { 
		base.ControlledStart();
	}
	
	public override void StartBehaviour (Transform player, EnemyData enemyData, int index=0) {
		// Only an inactive enemy can start, so a repeated call while the attack runs is ignored.
		// Only index 0 plays the appear sound, so a group plays it once.
		if (State == EnemyState.NotActive) {
			if (index == 0) {
				SoundPlayer.CreateSourceAtPoint(sounds.appear, player);
			}

			FollowAttackData data = enemyData as FollowAttackData;
			// Index staggers the timing: with index 2, waitToPositionDiff 0.5, waitToStart 1 and
			// waitToStartDiff 0.3, the enemy waits 1 s before moving in and hovers 1.6 s before
			// charging.
			LocalWaitToPosition = index * data.waitToPositionDiff;
			LocalWaitToStart = data.waitToStart + index * data.waitToStartDiff;
			LocalMoveTime = data.moveTime;
			LocalChargeLength = data.chargeLength;
			LocalChargeTime = data.chargeTime;
			LocalAttackTime = data.attackTime;

            waitToStartDiffRef = data.waitToStartDiff;
            waitToPositionDiffRef = data.waitToPositionDiff;
            localGhostWaitTimeAtEnd = data.ghostWaitTimeAtEnd;
            indexRef = index;
			
			State = EnemyState.FollowAttackingHard;
			StartCoroutine( FollowCamAndPerformHardAttack(player) );
		}
	}
	
	public override void HandleSlice(bool skipFinnSlice) {
		// Ghosts cannot be sliced: they get no sound, no base handling and no combo.
		if (!ghostScript) {
			SoundPlayer.CreateSourceAtPoint(sounds.die, transform);
			base.HandleSlice(skipFinnSlice);
			if (!skipFinnSlice) {
				SliceHandling.Instance.IncreaseCombo();
			}
		}
	}
	
	public override void GotHit() {
		base.GotHit();
		
		if (ghostScript) ghostScript.GotHit();
	}
	
	public override void OnTriggerEnter(Collider other) {
		//Ghost specifics
		if (!ghostScript) {
			base.OnTriggerEnter(other);
		}
	}
	
	public override void OnTriggerStay(Collider other) {
		//Ghost specifics
		if (!ghostScript) {
			base.OnTriggerStay(other);
        }
	}
	
	private IEnumerator FollowCamAndPerformHardAttack(Transform player) {
		Vector3 fromPos = transform.position;
        Vector3 oldWantedPos = CameraPosition() + Group.followCamOffset;
		Vector3 newWantedPos = CameraPosition() + Group.followCamOffset;
		// The cosine runs from 0 to PI, so entry takes LocalMoveTime seconds, and (1-cos)/2 eases
		// the blend in and out from 0 to 1.
		float moveSpeed = Mathf.PI / LocalMoveTime;
		//Wait to enter
		{ float time = LocalWaitToPosition; while (time > 0) { yield return 0; time -= Time.deltaTime; } }
		
		//Move towards position
		if (entranceVector != Vector2.zero) {
            // A set entranceVector makes the flight start 600 units from the target along that
            // direction, not where the enemy stands.
            fromPos = newWantedPos + (Vector3)entranceVector.normalized * 600f;
		}
		{ float cosine = 0; while (cosine < Mathf.PI) {
			if (CheckForBreak()) yield break;
			float lerpVal = (1-Mathf.Cos(cosine)) / 2;
			newWantedPos = CameraPosition() + Group.followCamOffset;
			// The target is recomputed from the camera each frame and passed through
			// GetWantedPlayerPos together with the previous value, so the enemy follows a moving
			// spot.
			oldWantedPos = GetWantedPlayerPos(oldWantedPos, newWantedPos, Time.frameCount);
			transform.position = Vector3.Lerp(fromPos, oldWantedPos + PosInContainer, lerpVal);
			yield return null;
			cosine += Time.deltaTime * moveSpeed;
		} }

        // LocalWaitToStart is read only when the hover below begins, so a change made by
        // RearrangeTiming up to this point still applies.
        Group.RearrangeGhosts();
		
		//Wait to charge
		{ float time = LocalWaitToStart; while (time > 0) {
                if (CheckForBreak()) yield break;
				newWantedPos = CameraPosition() + Group.followCamOffset;
				oldWantedPos = GetWantedPlayerPos(oldWantedPos, newWantedPos, Time.frameCount);
				transform.position = oldWantedPos + PosInContainer;
				yield return null;
				time -= Time.deltaTime; 
		} }
		
		//Move away from the player to charge up
		float chargeCurve = Mathf.PI/2;
		// Sine over 0 to PI/2 in LocalChargeTime seconds starts the pull-back fast and slows it to
		// a stop LocalChargeLength away, along the line from the player to the enemy.
		float chargeSpeed = chargeCurve / LocalChargeTime;
		Vector3 startPos = transform.position;
		Vector3 chargePos = startPos + LocalChargeLength * (startPos - player.position).normalized;
		{ float sine = 0; while (sine < chargeCurve) {
				if (CheckForBreak()) yield break;
				float lerpVal = Mathf.Sin(sine);
				transform.position = Vector3.Lerp(startPos, chargePos, lerpVal);
				yield return null;
				sine += Time.deltaTime * chargeSpeed;
		} }
		
		//Attack the player
		fromPos = transform.position;
		float attackCurve = Mathf.PI/2;
		float attackSpeed = attackCurve / LocalAttackTime;
		if (ghostScript) {
			
			//Feint attack
			SoundPlayer.CreateSourceAtPoint(ghostScript.sounds.feintAttack, transform);
			// The feint keeps this offset from the camera spot and drifts toward it, lerping by
			// deltaTime each frame, for ghostWaitTimeAtEnd seconds.
			Vector3 currentOffset = transform.position - CameraPosition() - Group.followCamOffset;
			//Stay for a short while
			{ float t = 0; while (t < localGhostWaitTimeAtEnd) {
				newWantedPos = CameraPosition() + Group.followCamOffset + currentOffset;
				transform.position = Vector3.Lerp(transform.position, newWantedPos, Time.deltaTime);
				yield return 0;
				t += Time.deltaTime;
			} }
			
			//Fly away
			float escapeTime = 2;
			Vector3 velocity = Vector3.zero;
			// The death is reported and the state set to NotActive before the escape begins.
			Group.ReportDeath(this);
			State = EnemyState.NotActive;
			
			{ float f = 0;
			while (f < escapeTime) {
				// Velocity gains (5,10,0) per second and is added to the position each frame for 2
				// seconds, so the ghost speeds off up and to the right before its normal object is
				// hidden.
				velocity = velocity + new Vector3(5, 10, 0)*Time.deltaTime;
				transform.position += velocity;
				yield return 0;
				f += Time.deltaTime;
			} }
			
			normal.SetActiveRecursively(false);
		} else {
			SoundPlayer.CreateSourceAtPoint(sounds.attack, transform);
			explodeWhenTouchingPlayer = true;
			hurtFinnOnContact = true;
			{ float cosine = 0; while (cosine < attackCurve) {
					if (CheckForBreak()) yield break;
					// 1-cos over 0 to PI/2 starts slowly and speeds up, heading for the player's
					// position as read each frame over LocalAttackTime.
					float lerpVal = 1 - Mathf.Cos(cosine);
					transform.position = Vector3.Lerp(fromPos, player.position, lerpVal);
					yield return null;
					cosine += Time.deltaTime * attackSpeed;
			} }
		}
	}
	
	public void RearrangeTiming() {
        // Array.IndexOf returns -1 when this enemy is absent.
        int index = Array.IndexOf(Group.enemies, this); //Index not guaranteed for ghost flock.
        int movement = index - indexRef;
        // Shifts the charge wait by the index change times both diffs: moving from index 3 to 1
        // with diffs 0.3 and 0.5 subtracts 1.6 s.
        LocalWaitToStart += movement * (waitToStartDiffRef + waitToPositionDiffRef);
	}
	public override void Restart() {
		// Stops the attack coroutine before the base reset so it cannot keep moving the enemy
		// afterwards.
		StopAllCoroutines();
		base.Restart();
	}
}
