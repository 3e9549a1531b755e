using UnityEngine;
using System.Collections;

/// <summary>
/// Log enemy: slicing it moves targetToMove from its own position to targetPosition over movingTime
/// seconds. While it moves, the solid collider is off and the hurter collider is on.
/// </summary>
public class LogBehaviour : EnemyScript 
{
	[System.Serializable()]
	public class LogData : EnemyData
	{
		 public Transform targetToMove; // position moves from
		 public Transform targetPosition; // position moves to
		 public float movingTime;
		 // when we use public variables attached to the instance of a class (like LogData) the InspectorGUI shows different variables for each instance, as these variables are not defined in the prefab.
		 public Animation floatAnimation;
		 // if the player can be damaged when shoved to the ground.
		 public bool hurtsWhenHanging;
	}
	
	[System.Serializable()]
	public class Sounds
	{
		public AudioClip[] cut;
	}
	
	public Sounds sounds;
	
	public Collider collision;
	public Collider hurter;
	
	public LogData specializedDataHolder = new LogData();
	public override EnemyData DataHolder { get { return specializedDataHolder; } }

	void Start ()
	{
		ControlledStart();
		State = EnemyState.Active;
		hurtFinnOnContact = false;
		// set standard collider on
		collision.enabled = true;
		// The hurter's GameObject is activated only here. When hurtsWhenHanging is false, only the
		// collider component is turned off.
		if (specializedDataHolder.hurtsWhenHanging)
		{
			hurter.gameObject.active = true; 
			hurter.enabled = true; 
		} else 
		{
			hurter.enabled = false;
		}
		// When no Animation is assigned, the first one found on this object or its children is
		// used.
		if (! specializedDataHolder.floatAnimation)
		{
			specializedDataHolder.floatAnimation = GetComponentInChildren<Animation>();
		}
	}
	
	/// <summary>
	/// Puts the log back at ResetPos, then reruns Start so the colliders return to their initial
	/// states.
	/// </summary>
	public virtual void Restart()
	{
		Debug.Log("LogBehaviour.Restart() of " + name);
		LogData enemyData = (LogData) DataHolder;
		// Set log into "initial standing" position
		enemyData.targetToMove.position = ResetPos;
		Start();
	}
	
	public override void SliceCall()
	{
		Debug.Log("LogBehaviour.SliceCall()");
		SoundPlayer.CreateSourceAtPoint(sounds.cut, transform, false, 1, 1);
		LogData enemyData = (LogData) DataHolder;
		StartCoroutine(MoveTargetFromTo(enemyData.targetToMove.position, enemyData.targetPosition.position, enemyData));
		if (specializedDataHolder.floatAnimation)
		{
			specializedDataHolder.floatAnimation.Play();
		}
	}
	
	IEnumerator MoveTargetFromTo (Vector3 fromPos, Vector3 toPos, LogData enemyData)
	{
		Debug.Log("LogBehaviour.MoveTargetFromTo(" + fromPos + ", " + toPos + ")");
		// turn off the solid collider
		collision.enabled = false;
		// but turn on the "hurter" collider
		hurter.enabled = true;

		float time = 0;
		
		// t = time/movingTime runs from 0 up to at most 1. For example, movingTime 0.5 reaches t =
		// 1 at time 0.5.
		while (time <= enemyData.movingTime)
		{
			enemyData.targetToMove.position = Vector3.Lerp(fromPos, toPos, time/enemyData.movingTime);
			yield return null;
			time += Time.deltaTime;
		}
		
		// move the player up so he's not stuck in the log
		collision.enabled = true;
		// The collider is enabled before its bounds are read, because a disabled Unity collider
		// reports empty bounds.
		if (collision.bounds.Intersects(finnReference.charControllerRef.bounds))
		{
			// Sets the character's centre half its height above the log's top, so its feet rest on
			// the log. z is forced to 0.
			finnReference.charControllerRef.transform.position = new Vector3(finnReference.charControllerRef.transform.position.x,
			                                                                 collision.bounds.max.y + finnReference.charControllerRef.height / 2,
			                                                                 0);
		} 
		
		// we now turn off the "hurter" collider
		hurter.enabled = false;
	}
}
