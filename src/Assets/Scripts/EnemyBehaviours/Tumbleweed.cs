/*
 * Moves a tumbleweed through a CharacterController with gravity applied by hand, bouncing off
 * floors and reversing at walls; a slice can knock it along the slice direction.
 */
using UnityEngine;

public class Tumbleweed : EnemyScript 
{
	private Vector3 vel;
	private CharacterController control;
	
	public TumbleWeedData data = new TumbleWeedData();

	public override EnemyData DataHolder 
	{
		get { return data; }
	}
	
	void Start()
	{
		control = GetComponent<CharacterController>();
		if(data.startWithoutTrigger)
		{
			// With startWithoutTrigger it rolls left from the start; otherwise it waits for
			// StartBehaviour.
			vel = new Vector3(-data.startSpeed, 0);
		}
	}
	
	public override void StartBehaviour (Transform player, EnemyData enemyData, int index = 0)
	{
		vel = new Vector3(-data.startSpeed, 0);
	}
	
	void Update()
	{
		// gravity is added as given, so a negative value pulls it down.
		vel.y += data.gravity * Time.deltaTime;
		control.Move(vel * Time.deltaTime);
	}
	
	void OnControllerColliderHit(ControllerColliderHit hit)
	{
		// Any contact other than one from above only, including a side hit, makes it bounce.
		if(control.collisionFlags != CollisionFlags.Above)
			Jump();
		
		// Horizontal direction flips on a side contact whose normal has a nonzero x.
		if((control.collisionFlags & CollisionFlags.Sides) != 0 && hit.normal.x != 0)
		{
			vel.x = -vel.x;
		}
	}
	
	void Jump()
	{
		// E.g. landing at -50 with bounciness 0.3 gives 15, which beats the minimum of 10; a soft
		// landing still gets at least minBounce.
		vel.y = Mathf.Max(-vel.y * data.bounciness, data.minBounce);
	}
	
	public override void HandleSlice (bool skipFinnSlice = false)
	{
		if(!data.canBeKnocked)
			return;
		Vector3 sliceVector = SliceHandling.Instance.GetSliceVector;
		// The speed is clamped between the min and max; with the defaults both set to 30, a knock
		// always moves it at 30.
		float knockSpeed = Mathf.Clamp(sliceVector.magnitude * data.knockPower, data.minKnockSpeed, data.maxKnockSpeed);
		vel = sliceVector.normalized * knockSpeed;
	}
	
	[System.Serializable]
	public class TumbleWeedData : EnemyData
	{
		public float startSpeed;
		public float gravity;
		public bool startWithoutTrigger;
		
		public float bounciness = 0.3F;
		public float minBounce = 10;
		public bool canBeKnocked;
		public float minKnockSpeed = 30;
		public float knockPower = 500;
		public float maxKnockSpeed = 30;

	}
}
