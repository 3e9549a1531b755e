/*
 * Drives an enemy that, once hanging in its hard state, waits a staggered delay, pulls back away
 * from the player, then lunges at the player. StartBehaviour copies the tuning values from the
 * passed data into the local properties and starts one coroutine that runs the wait, charge and
 * attack phases in order. Every frame of every phase calls CheckForBreak, and a true result ends
 * the whole sequence at once.
 */
using UnityEngine;
using System.Collections;

public class StaticAttackBehaviour : EnemyScript 
{
	[System.Serializable]
	public class StaticAttackData : EnemyData
	{
		public float chargeTime;
		public float chargeLength;
		public float attackTime;
	}
	
	/// <summary>
	/// Tuning values: chargeTime and attackTime are phase durations in seconds, and chargeLength is
	/// how far the enemy pulls back from the player.
	/// </summary>
	public StaticAttackData specializedDataHolder = new StaticAttackData();
	
	public override EnemyData DataHolder {
		get {
			return specializedDataHolder;
		}
	}
	
	private float localChargeTime;
	public float LocalChargeTime {
		get { 
			return localChargeTime;
		}
		set {
			localChargeTime = value;
		}
	}
	
	private float localAttackTime;
	public float LocalAttackTime {
		get { 
			return localAttackTime;
		}
		set {
			localAttackTime = value;
		}
	}
	
	private float localChargeLength;
	public float LocalChargeLength {
		get { 
			return localChargeLength;
		}
		set {
			localChargeLength = value;
		}
	}
	
	public override void ControlledStart()
	{
		base.ControlledStart();
	}
	
	public override void StartBehaviour(Transform player, EnemyData enemyData, int index = 0)
	{
		// Only a HangingHard enemy starts, and the switch to StaticAttackingHard below makes any
		// later call do nothing.
		if(State == EnemyState.HangingHard)
		{
			// The cast expects StaticAttackData; any other EnemyData type gives null here.
			StaticAttackData data = enemyData as StaticAttackData;
			
			// Staggers the members of a group: with waitToStart 1 and waitToStartDiff 0.25, index
			// 2 waits 1.5 seconds.
			LocalWaitToStart = data.waitToStart + index * data.waitToStartDiff;
			
			LocalChargeTime = data.chargeTime;
			LocalChargeLength = data.chargeLength;
			LocalAttackTime = data.attackTime;
			
			State = EnemyState.StaticAttackingHard;
			StartCoroutine(WaitAndPerformHardAttack(player));
		}
	}
	

	private IEnumerator WaitAndPerformHardAttack(Transform player)
	{
		float time = LocalWaitToStart;
		while(time > 0)
		{
			if(CheckForBreak())
			{
				yield break;
			}
			else
			{
				yield return null;
			}
			time -= Time.deltaTime;
		}
				
		// The charge runs sin over a quarter wave (0 to π/2), so it starts fast and slows to a
		// stop at chargePos; chargeSpeed makes the quarter wave last LocalChargeTime seconds, e.g.
		// 0.5 s gives π radians per second.
		float chargeCurve = (Mathf.PI * 0.5F);
		float chargeSpeed = chargeCurve / LocalChargeTime;
		
		Vector3 startPos = transform.position;
		// The pull-back point is LocalChargeLength units directly away from the player, measured
		// once when the charge begins.
		Vector3 chargePos = startPos + LocalChargeLength * (startPos - player.position).normalized;
		for(float sine = 0; sine < chargeCurve; sine += Time.deltaTime * chargeSpeed)
		{
			if(CheckForBreak())
			{
				yield break;
			}
			float lerpVal = Mathf.Sin(sine);
			transform.position = Vector3.Lerp(startPos, chargePos, lerpVal);
			yield return null;
		}
		
		Vector3 fromPos = transform.position;
		float attackCurve = (Mathf.PI * 0.5F);
		float attackSpeed = attackCurve / LocalAttackTime;
		
		// 1 - cos over the same quarter wave eases in, so the lunge starts slow and speeds up;
		// player.position is read again every frame, so the lunge follows a moving player.
		for(float cosine = 0; cosine < attackCurve; cosine += Time.deltaTime * attackSpeed)
		{
			if(CheckForBreak())
			{
				yield break;
			}
			float lerpVal = 1 - Mathf.Cos(cosine);
			transform.position = Vector3.Lerp(fromPos, player.position, lerpVal);
			yield return null;
		}
	}
}
