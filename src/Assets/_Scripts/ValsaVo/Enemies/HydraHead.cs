/*
 * One hydra head owned by a HydraGroup. Slicing stops its laser, reports to the body and disables
 * the neck collider. GrowOut replays the grow animation and resets the sliced parts, then after a
 * delay either kills the body or starts the laser. While the sliced part is active it falls with
 * growing speed.
 */
using UnityEngine;
using System.Collections;

public class HydraHead : EnemyScript 
{
	public class HydraData : EnemyData
	{
	}
	public HydraData data = new HydraData();
	public override EnemyData DataHolder { get { return data; } }
	
	public float gravity = 1;
	
	float fallSpeed;
	
	HydraGroup myBody;

	public Collider neck;
	public Transform slicedNeck;
	public Transform head;
	Quaternion originalRotation;
	public float timeFromFullRegrowToLaser;
	public void Init (HydraGroup body)
	{
		originalRotation = transform.localRotation;
		myBody = body;
		ControlledStart();
		State = EnemyState.Active;
	}
	
	public override void HandleSlice (bool skipFinnSlice = false)
	{
		ShotsHandler.Instance.StopLaser(head.gameObject);
		base.HandleSlice(false);
		myBody.ReportDeath(this);
		State = EnemyState.Dead;
		StopAllCoroutines();
		neck.enabled = false;
	}
	
	public IEnumerator GrowOut()
	{
		transform.localRotation = originalRotation;
		State = EnemyState.Active;
		normal.SetActiveRecursively(true);
		normal.animation.Play("HydraHeadGrow");
		yield return new WaitForSeconds(normal.animation.clip.length);
		fallSpeed = 0;
		
		// Aligning the sliced neck with the live neck makes the next slice start from the current
		// pose.
		slicedNeck.position = neck.transform.position;
		slicedNeck.localRotation = neck.transform.localRotation;
		
		sliced.SetActiveRecursively(false);
		neck.enabled = true;
		yield return new WaitForSeconds(timeFromFullRegrowToLaser);
		// The death check runs after the laser delay, so the body dies when this regrowth
		// completes the full set.
		if (myBody.CheckDeath())
		{
			myBody.Die();
		}
		else 
		{
			ShotsHandler.Instance.StartLaser(head.gameObject,true);
		}

		
		
	}
	
	public void Die()
	{
		neck.collider.enabled = false;
		StopAllCoroutines();
		ShotsHandler.Instance.StopLaser(head.gameObject);
	}
	
	
	void Update () 
	{
		base.Update();
		if (sliced.active)
		{
			fallSpeed -= gravity * Time.deltaTime;
			sliced.transform.position += new Vector3(0,fallSpeed,0) * Time.deltaTime;
		}
	}
}
