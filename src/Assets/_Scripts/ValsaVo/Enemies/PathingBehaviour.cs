/*
 * Enemy that moves back and forth between two points forever. StartBehaviour copies the data into
 * per-enemy locals, with an index-staggered wait, and starts Pathing. Pathing waits, eases from
 * one point to the other over moveTime, waits again, eases back and repeats, polling CheckForBreak
 * every frame to exit. ControlledStart picks the closed or normal visuals from startClosed and
 * makes the enemy immune to dashes.
 */
using UnityEngine;
using System.Collections;

public class PathingBehaviour : EnemyScript
{
	[System.Serializable()]
	public class PathingData : EnemyData
	{
		public float moveTime;
		public Transform fromPos;
		public Transform toPos;
		public bool startClosed = true;
	}
	
	private float localMoveTime;
	private Vector3 localFromPos;
	private Vector3 localToPos;
	
	public PathingData specializedDataHolder = new PathingData();
	public override EnemyData DataHolder { get { return specializedDataHolder; } }
	
	public float LocalMoveTime 
	{
		get { return localMoveTime; } 
		set { localMoveTime = value; }
	}
	public Vector3 LocalFromPos 
	{
		get { return localFromPos; } 
		set { localFromPos = value; }
	}
	
	public Vector3 LocalToPos 
	{
		get { return localToPos; } 
		set { localToPos = value; }
	}
		
	public override void ControlledStart()
	{
		base.ControlledStart();
		if (specializedDataHolder.startClosed)
		{
			closed.SetActiveRecursively(true);
			normal.SetActiveRecursively(false);
		}
		else
		{
			closed.SetActiveRecursively(false);
			normal.SetActiveRecursively(true);
		}
		imperviousToDashes = true;
	}
	
	public override void StartBehaviour(Transform player, EnemyData enemyData, int index = 0)
	{
		if (State == EnemyState.Active)
		{
			PathingData pathingData = (PathingData)enemyData;
			// With waitToStart 1, waitToStartDiff 0.5 and index 3, each wait lasts 2.5 seconds.
			LocalWaitToStart = pathingData.waitToStart + index * pathingData.waitToStartDiff;
			LocalMoveTime = pathingData.moveTime;
			// Positions are read once here, so moving the transforms later does not change the
			// current run.
			LocalFromPos = pathingData.fromPos.position;
			LocalToPos = pathingData.toPos.position;
			State = EnemyState.Pathing;
			StartCoroutine(Pathing(player));
		}
	}
	
	IEnumerator Pathing (Transform player)
	{
		transform.position = LocalFromPos;
		while (true)
		{
			Debug.Log("Before first wait.");
			float time = LocalWaitToStart;
			while (time > 0)
			{
				if (CheckForBreak()) { yield break; }
				yield return null;
				time -= Time.deltaTime;
			}
			Debug.Log("Before first lerp.");
				
			float timer = 0;
			while (timer <= LocalMoveTime)
			{
				if (CheckForBreak()) { yield break; }
				// The loop exits once timer passes LocalMoveTime, so the last set position can
				// fall slightly short of LocalToPos.
				transform.position = Vector3.Lerp(LocalFromPos, LocalToPos, EaseInOut(timer / LocalMoveTime));
				yield return null;
				timer += Time.deltaTime;
			}
			Debug.Log("Before second wait.");
			
			time = LocalWaitToStart;
			while (time > 0)
			{
				if (CheckForBreak()) { yield break; }
				yield return null;
				time -= Time.deltaTime;
			}
			Debug.Log("Before second lerp.");
			
			// The return trip runs the timer down from LocalMoveTime to 0 with the same easing,
			// retracing the path in reverse.
			timer = LocalMoveTime;
			while (timer >= 0)
			{
				if (CheckForBreak()) { yield break; }
				transform.position = Vector3.Lerp(LocalFromPos, LocalToPos, EaseInOut(timer / LocalMoveTime));
				yield return null;
				timer -= Time.deltaTime;
			}
		}
	}
}
