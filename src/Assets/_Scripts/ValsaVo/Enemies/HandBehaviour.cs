/*
 * Enemy that activates itself on start and, on Restart, returns to its stored reset position and
 * rotation before running Start again.
 */
using UnityEngine;

public class HandBehaviour : EnemyScript
{
	[System.Serializable()]
	public class HandData : EnemyData
	{
	}
	
	public HandData specializedDataHolder = new HandData();
	public override EnemyData DataHolder { get { return specializedDataHolder; } }
	
	
	void Start()
	{
		ControlledStart();
		State = EnemyState.Active;
	}
	
	public virtual void Restart()
	{
		Debug.Log("HandBehaviour.Restart() of " + name);
		transform.position = ResetPos;
		transform.rotation = ResetRot;
		Start();
	}
}
