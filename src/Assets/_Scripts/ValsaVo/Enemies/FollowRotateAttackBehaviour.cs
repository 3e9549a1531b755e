/*
 * Drives an enemy that, once its group starts it, flies in beside the camera, holds a slot in the
 * group's formation, spins around that slot and fires, then escapes. StartBehaviour copies the
 * group's shared data into per-enemy local values and starts FollowSpinAndShoot, which runs the
 * entrance, spin and attack phases and then chains into Escape. When a SleepingBehaviour sits on
 * the same object, this variant skips shields, turning, firing, slicing and its own trigger
 * handling, and forwards hits to that script. State is read by the group and by HandleSlice to
 * count which enemies are still alive.
 */
using UnityEngine;
using System.Collections;

public class FollowRotateAttackBehaviour : EnemyScript
{
	[System.Serializable()]
	public class FollowRotateAttackData : EnemyData
	{
		public float moveTime;
		public float rotationSize;
		public float rotationTime;
		public float attackTime;
		public int numberOfShots;
		public float waitToPositionDiff;
		public float ghostEscapeDelay;
	}
	
	[System.Serializable()]
	public class Sounds
	{
		public AudioClip[] appear;
		public AudioClip fire;
		public AudioClip[] die;
		public AudioClip escape;
	}
	
	/// <summary>
	/// Filled in Start from the same GameObject; whether it is present decides which variant this
	/// enemy plays throughout the class.
	/// </summary>
	public SleepingBehaviour ghostScript;
	public Sounds sounds;
	
	// Member variables that are local per enemy (Done with local variables in dataHolder in LaunchBehaviour)
	private float localMoveTime;
	private float localRotationSize;
	private float localRotationTime;
	private float localAttackTime;
	private int localNumberOfShots;
	private float localWaitToPosition;
	private float localEscapeDelay;
	public FollowRotateAttackData specializedDataHolder = new FollowRotateAttackData();
	public override EnemyData DataHolder { get { return specializedDataHolder; } }
	
	public float LocalMoveTime 
	{
		get { return localMoveTime; } 
		set { localMoveTime = value; }
	}
	public float LocalRotationSize
	{
		get { return localRotationSize; } 
		set { localRotationSize = value; }
	}
	public float LocalRotationTime
	{
		get { return localRotationTime; } 
		set { localRotationTime = value; }
	}
	public float LocalAttackTime
	{
		get { return localAttackTime; } 
		set { localAttackTime = value; }
	}
	public int LocalNumberOfShots
	{
		get { return localNumberOfShots; } 
		set { localNumberOfShots = value; }
	}
	public float LocalWaitToPosition
	{
		get { return localWaitToPosition; } 
		set { localWaitToPosition = value; }
	}
	
	/// <summary>
	/// When non-zero, the enemy enters from 600 units along this direction from its target spot and
	/// escapes against it; when zero it starts from its current position and escapes up and to the
	/// right.
	/// </summary>
	public Vector2 entranceVector;
	
	// Use this for initialization
	void Start()
	{
		imperviousToDashes = true;
		hurtFinnOnContact = false;
		forceCameraRight = true;
		ghostScript = (SleepingBehaviour)GetComponent(typeof(SleepingBehaviour));
		Group = (EnemyGroup)Helper.FindComponentInParents(typeof(EnemyGroup), transform);
	}
	
	public override void ControlledStart()
	{
		base.ControlledStart();
	}
	
	/// <summary>
	/// Acts only on an Active enemy. The index staggers timing: with waitToStart 1, waitToStartDiff
	/// 0.5, waitToPositionDiff 0.2 and index 2, LocalWaitToStart is 2 and LocalWaitToPosition is
	/// 0.4. Only index 0 plays the appear sound, so a group plays it once.
	/// </summary>
	public override void StartBehaviour(Transform player, EnemyData enemyData, int index = 0)
	{
		if (State == EnemyState.Active)
		{
			if (index == 0)
			{
				SoundPlayer.CreateSourceAtPoint(sounds.appear, player, false, 1, 1);
			}
			FollowRotateAttackData followData = (FollowRotateAttackData)enemyData;
			LocalWaitToStart = followData.waitToStart + index * followData.waitToStartDiff;
			LocalWaitToPosition = index * followData.waitToPositionDiff;
			LocalMoveTime = followData.moveTime;
			LocalRotationSize = followData.rotationSize;
			LocalRotationTime = followData.rotationTime;
			LocalAttackTime = followData.attackTime;
			LocalNumberOfShots = followData.numberOfShots;
			if (ghostScript)
			{
				localEscapeDelay = followData.ghostEscapeDelay;
			}
			State = EnemyState.FollowShooting;
			// Stopping first keeps a restarted enemy from running two movement routines at once.
			StopAllCoroutines();
			StartCoroutine(FollowSpinAndShoot(player));
		}
		
		// Zero shots means the shooting loop never ends by count; this check runs even when the
		// enemy was not Active.
		if (LocalNumberOfShots == 0)
		{
			Group.CaresAboutExit = true;
		}
	}
	
	/// <summary>
	/// Ghost variants ignore slices here. Otherwise the enemy dies, and if every group member is
	/// now dead and the combo multiplier reaches the group size, achievement progress is reported
	/// at 100 percent.
	/// </summary>
	public override void HandleSlice(bool skipFinnSlice)
	{
		if (!ghostScript)
		{
			SoundPlayer.CreateSourceAtPoint(sounds.die, transform, false, 1, 1);
			StopAllCoroutines();
			base.HandleSlice(skipFinnSlice);
			closed.SetActiveRecursively(false);
			if (!skipFinnSlice)
			{
				SliceHandling.Instance.IncreaseCombo();
			}
			
			bool enemyAlive = false;
			// Every group member is cast to this type, so a group holding another enemy type would
			// throw here.
			foreach (FollowRotateAttackBehaviour enemy in Group.enemies)
			{
				Debug.Log("Name :" + enemy.name + " " + enemy.State);
				if (enemy.State != EnemyState.Dead)
				{
					enemyAlive = true;
					break;
				}
			}
			
			if (! enemyAlive && SliceHandling.Instance.MultiplierCount >= Group.enemies.Length)
			{
				if (GameCenterHandler.Instance)
				{
					string achievementId = GameCenterHandler.Instance.GetAchievementId(20);
					GameCenterHandler.Instance.ReportProgress(achievementId, 100d);
					Debug.LogWarning("ACHIEVEMENT: " + achievementId);
				}
				else
				{
					Debug.LogWarning("No GameCenter object found.");
				}
			}
		}
	}
	
	public override void GotHit()
	{
		base.GotHit();
		if (ghostScript)
		{
			ghostScript.GotHit();
		}
	}
	
	public override void OnTriggerEnter(Collider other)
	{
		if (!ghostScript)
		{
			base.OnTriggerEnter(other);
		}
	}
	
	public override void OnTriggerStay(Collider other)
	{
		if (!ghostScript)
		{
			base.OnTriggerStay(other);
		}
	}
	
	/// <summary>
	/// Leaving the trigger abandons whatever phase is running and goes straight to Escape.
	/// </summary>
	public override void TriggerExit()
	{
		StopAllCoroutines();
		StartCoroutine(Escape());
	}
	
	/// <summary>
	/// Phases in order: wait LocalWaitToPosition, eased entrance over LocalMoveTime, hold in place
	/// for LocalWaitToStart, then one spin, attack wait and shot per loop pass.
	/// </summary>
	IEnumerator FollowSpinAndShoot(Transform player)
	{
		Vector3 fromPos = transform.position;
		// oldWantedPos is the smoothed follow target, passed through GetWantedPlayerPos every
		// frame so the enemy trails the camera instead of snapping to it.
		Vector3 oldWantedPos = CameraPosition() + Group.followCamOffset;
		Vector3 newWantedPos = CameraPosition() + Group.followCamOffset;
				
		Vector3 originalPosInContainer = PosInContainer;
		if (!ghostScript)
		{
			CloseShields();
		}
		// startwait waiting for group to start
		float time = LocalWaitToPosition;
		while (time > 0)
		{
			yield return 0;
			time -= Time.deltaTime;
		}
				
		if (entranceVector != Vector2.zero)
		{
			fromPos = newWantedPos + (Vector3)entranceVector.normalized * 600;
		}
		
		// dynamic show
		float moveSpeed = Mathf.PI / LocalMoveTime;
		float cosine = 0;
		while (cosine < Mathf.PI)
		{
			if (CheckForBreak()) { yield break; }
			float lerpVal = ((1f - Mathf.Cos(cosine)) / 2f);
			newWantedPos = CameraPosition() + Group.followCamOffset;
			
			oldWantedPos = GetWantedPlayerPos(oldWantedPos, newWantedPos, Time.frameCount);
			transform.position = Vector3.Lerp(fromPos, oldWantedPos + PosInContainer, lerpVal);
	
			yield return null;
			cosine += Time.deltaTime * moveSpeed;
		}
		
		time = LocalWaitToStart;
		while (time > 0)
		{
			if (CheckForBreak()) { yield break; }
			newWantedPos = CameraPosition() + Group.followCamOffset;
			
			oldWantedPos = GetWantedPlayerPos(oldWantedPos, newWantedPos, Time.frameCount);
			transform.position = oldWantedPos + PosInContainer;
			
			yield return null;
			time -= Time.deltaTime;
		}
		
		
		// With zero shots the condition stays true, so spinning and firing repeat until
		// CheckForBreak ends the routine or it is stopped.
		for (int i = 0; i < LocalNumberOfShots || LocalNumberOfShots == 0; i++)
		{
			// rotate around
			float lastRotation = 0;
			// Rotation is in radians: rotationSize 1 gives one full turn of 2 pi, and adding
			// rotationAmount * i makes each pass continue from the angle where the last one ended.
			float rotationAmount = LocalRotationSize * Mathf.PI * 2;
			float rotationSpeed = rotationAmount / LocalRotationTime;
			float rotationAdd = Time.deltaTime * rotationSpeed;
			float rotation = 0;
			
			
			while (rotation < rotationAmount)
			{
				if (CheckForBreak()) { yield break; }
				
				// synchronize the pos to container with others in group.
				Vector3 wantedPosInContainer = Vector3.Lerp(Vector3.zero, originalPosInContainer, Group.EnemiesAlive / (float) Group.enemies.Length);
				PosInContainer = Vector3.Lerp(PosInContainer, wantedPosInContainer, Time.deltaTime);
				
				rotationAdd = Time.deltaTime * rotationSpeed;
				lastRotation = rotationAmount * EaseInOut(rotation / rotationAmount) + rotationAmount * i;
				
				Quaternion rotate = Quaternion.Euler(0, 0, lastRotation * Mathf.Rad2Deg);
				
				newWantedPos = CameraPosition() + Group.followCamOffset;
				
				oldWantedPos = GetWantedPlayerPos(oldWantedPos, newWantedPos, Time.frameCount);
				transform.position = oldWantedPos + rotate * PosInContainer;
				
				if (!ghostScript)
				{
					transform.rotation = rotate;
				}
				
				yield return null;
				rotation += rotationAdd;
			}
			
			
			// open up the mouth
			if (!ghostScript)
			{
				OpenShields();
			}
			
			fromPos = transform.position;
			// attack-wait
			time = LocalAttackTime;
			// With shields open, the enemy keeps following the camera at the final spin angle
			// until the attack time runs out.
			while (time > 0)
			{
				if (CheckForBreak()) { yield break; }
				Quaternion rotate = Quaternion.Euler(0, 0, lastRotation * Mathf.Rad2Deg);
				
				newWantedPos = CameraPosition() + Group.followCamOffset;
				
				oldWantedPos = GetWantedPlayerPos(oldWantedPos, newWantedPos, Time.frameCount);
				transform.position = oldWantedPos + rotate * PosInContainer;
				
				yield return null;
				time -= Time.deltaTime;
			}
			
			
			// release
			if (!ghostScript)
			{
				ShotsHandler.Instance.FireProjectile(transform.position, player.position);
				SoundPlayer.CreateSourceAtPoint(sounds.fire, transform, false, 1, 1);
			}
			if (!ghostScript)
			{
				CloseShields();
			}
		}
		
		// After the last shot there is a half-second pause, and the ghost variant then waits its
		// extra escape delay.
		yield return new WaitForSeconds(0.5f);
		
		// pause after release
		if (ghostScript)
		{
			yield return new WaitForSeconds(localEscapeDelay);
		}
		
		StartCoroutine(Escape());
	}
	
	/// <summary>
	/// Reports death and goes NotActive at once, then accelerates away for two seconds. While a
	/// ghost's sliced part is active the movement pauses, but the for-increment still runs on
	/// continue, so the two seconds keep counting.
	/// </summary>
	IEnumerator Escape()
	{
		SoundPlayer.CreateSourceAtPoint(sounds.escape, transform, false, 1, 1);
		float escapeSpeed = 5;
		float escapeTime = 2;
		Vector3 velocity = Vector3.zero;
		
		// In endless mode the group is restarted before this enemy reports its death.
		if (LocalNumberOfShots == 0)
		{
			Group.Restart();
		}
		Group.ReportDeath(this);
		State = EnemyState.NotActive;
		
		// get away
		for (float time = 0; time < escapeTime; time += Time.deltaTime)
		{
			if (ghostScript && ghostScript.sliced.active)
			{
				yield return 0;
				continue;
			}
			
			if (entranceVector == Vector2.zero)
			{
				velocity += new Vector3(escapeSpeed, escapeSpeed * 2, 0) * Time.deltaTime;
			}
			else
			{
				velocity -= (Vector3)entranceVector * escapeSpeed * Time.deltaTime;
			}

			transform.position += velocity;
			yield return 0;
		}
		
		// Endless enemies are reset for reuse; the rest are sliced with skipFinnSlice true, so no
		// combo is added.
		if (LocalNumberOfShots == 0)
		{
			Restart();
			if (ghostScript)
			{
				ghostScript.Restart();
			}
			State = EnemyState.NotActive;
		}
		else
		{
			HandleSlice(true);
		}
	}
}
