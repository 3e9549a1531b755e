/*
 * Slicing this switch cuts its wind and makes Ash vulnerable, and Finn dropping below its zone
 * turns it back on with GetInvulnerable. Fry disables it for good and opens the ceiling above.
 */
using UnityEngine;

public class Button : EnemyScript {
	
	public class ButtonData : EnemyData
	{
		
	}
	
	public ButtonData data = new ButtonData();
	public override EnemyData DataHolder
	{
		get { return data; }
	}
	
	public Collider zone;
	public Ash ash;
	public GameObject wind;
	bool fried;
	bool isOn;
	public GameObject ceiling;
	public GameObject nextButtonCeiling;
	
	BoxCollider camBox;

	// Use this for initialization
	void Start () {
		State = EnemyState.Active;
		ash = (Ash)FindObjectOfType(typeof(Ash));
		finnReference = FinnMovement.Instance;
		// Needs an object named CamBox with a BoxCollider; Fry resizes it.
		camBox = (BoxCollider)GameObject.Find("CamBox").collider;
	}
	
	public override void SliceCall ()
	{
		if (!fried)
			TurnOff();
	}
	
	public void TurnOff()
	{
		wind.SetActiveRecursively(false);
		ash.GetVulnerable(this);
		isOn = false;
	}
	
	void TurnOn()
	{
		wind.SetActiveRecursively(true);
		ash.GetInvulnerable();
		isOn = true;
	}
	
	// Update is called once per frame
	void Update () {
		if (finnReference.transform.position.y < zone.bounds.min.y && !fried && !isOn)
		{
			TurnOn();
		}
	}
	
	public void Fry()
	{
		fried = true;
		ceiling.SetActiveRecursively(false);
		// The camera box grows upward by the distance between the two ceilings; moving the center
		// by half keeps its lower edge in place.
		Vector3 diff = new Vector3(0,Vector3.Distance(nextButtonCeiling.transform.position, ceiling.transform.position),0);
		camBox.size += diff;
		camBox.center += diff/2f;
		wind.SetActiveRecursively(true);
		State = EnemyState.Dead;
	}
	
	public override void Restart()
	{
		base.Restart();
		fried = false;
		TurnOn();
	}
}
