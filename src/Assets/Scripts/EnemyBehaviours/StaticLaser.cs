/*
 * Moves a laser emitter along three animation curves, timed from when it was activated, and turns
 * its beam on and off through ShotsHandler. A laser that is on by default pauses for one second
 * when hit by metal; otherwise a metal hit fires a half-second beam. A laser with no group starts
 * itself in Start.
 */
using UnityEngine;
using System.Collections;

public class StaticLaser : EnemyScript 
{
	EnemyTower myTower;
	
	public StaticLaserData data = new StaticLaserData();
	public bool onDefault;
	
	public AnimationCurve rotateCurve;
	public AnimationCurve yCurve;
	public AnimationCurve xCurve;
	
	
	Vector3 startPos;
	float timeOfActivation;
	
	public override EnemyData DataHolder 
	{
		get { return data; }
	}
	
	void Start()
	{
		if(!Group)
		{
			// Without a group, nothing else starts the laser, so it starts at once with the player
			// as target and null data.
			ControlledStart();
			StartBehaviour(FinnMovement.Instance.transform, null, 0);
		}
		// Taken after StartBehaviour, so the x and y curves are offsets from this local position.
		startPos = transform.localPosition;
	}
	
	public override void ControlledStart ()
	{
		normal.animation.Rewind();
		normal.animation.Play();
		imperviousToDashes = true;
		base.ControlledStart ();
		deathAnimPlaying = false;
	}
	
	public override void StartBehaviour(Transform player, EnemyData enemyData, int index)
	{
		base.StartBehaviour(player, enemyData, index);
		State = EnemyState.Active;
		if(onDefault)
		{
			ShotsHandler.Instance.StartLaser(gameObject, true);
		}
		
		timeOfActivation = Time.time;
	}
	
	void Update()
	{
		base.Update();
		// rotateCurve is read in whole turns (0.25 gives 90 degrees), and the x and y curves are
		// added to the start position.
		transform.localRotation = Quaternion.Euler(0, 0, rotateCurve.Evaluate(Time.time - timeOfActivation) * 360);
		transform.localPosition = startPos + new Vector3(xCurve.Evaluate(Time.time - timeOfActivation), yCurve.Evaluate(Time.time - timeOfActivation), 0); 
	}
	
	public override void Unhit(bool metal = true)
	{
		// The base class is always told the hit was metal, whatever value was passed in.
		base.Unhit (true);
		if(!metal)
		{
			return;
		}
		if(onDefault)
		{
			// Stopping the earlier coroutine makes a repeated hit restart the one-second pause
			// instead of stacking pauses.
			StopAllCoroutines();
			StartCoroutine(PauseLaser(1));
		}
		else
		{
			FireLaser();
		}
	}
	
	private IEnumerator PauseLaser(float time)
	{
		ShotsHandler.Instance.StopLaser(gameObject);
		yield return new WaitForSeconds(time);
		ShotsHandler.Instance.StartLaser(gameObject, true);
	}
	
	private void FireLaser()
	{
		ShotsHandler.Instance.StartLaser(gameObject, 0.5F);
	}
	
	public override void Restart ()
	{
		base.Restart ();
		StopAllCoroutines();
		if(onDefault)
		{
			ShotsHandler.Instance.StartLaser(gameObject, true);
		}
		else
		{
			ShotsHandler.Instance.StopLaser(gameObject);
		}
		
		// With 0, the curves are evaluated at the absolute Time.time until StartBehaviour sets the
		// time again.
		timeOfActivation = 0;
	}
	
	public class StaticLaserData : EnemyData
	{
		
	}
}
