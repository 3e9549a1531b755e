/*
 * Applies damage on trigger enter, trigger stay or collision contact. A Player-tagged object makes
 * Finn take damage; otherwise the hurter passes itself to any enemy parent found through
 * GotHitByHurter. With useLaserDirection, the damage origin is the laser's shooter, found among
 * the parents at Start.
 */
using UnityEngine;

public class Hurter : MonoBehaviour
{
	public bool killsBigGame;
	public bool useLaserDirection;
	
	public float lumpDestroyTime;
	
	int damage = 1;
	protected FinnMovement finn;
	Laser laser;
	
	// Use this for initialization
	void Start ()
	{
		finn = FinnMovement.Instance;
		if(useLaserDirection)
			laser = (Laser)Helper.FindComponentInParents(typeof(Laser), transform);
	}
	
	void OnTriggerEnter(Collider other)
	{
		if(other.tag == "Player")
			HurtFinn(damage);
		else if(Helper.FindEnemyParent(other.transform))
			Helper.FindEnemyParent(other.transform).GotHitByHurter(this);
	}
	
	void OnTriggerStay(Collider other)
	{
		if(other.tag == "Player")
			HurtFinn(damage);
		else if(Helper.FindEnemyParent(other.transform))
			Helper.FindEnemyParent(other.transform).GotHitByHurter(this);
	}
	
	void OnCollisionEnter (Collision c) 
	{
		if(c.gameObject.tag == "Player")
			HurtFinn(damage);
		else if(Helper.FindEnemyParent(c.transform))
			Helper.FindEnemyParent(c.transform).GotHitByHurter(this);
	}
	
	public virtual void HurtFinn(int damage)
	{
		if(finn == null)
			finn = FinnMovement.Instance;
		
		// The origin passed to TakeDamage is the shooter's position for laser hurters and this
		// object's position otherwise.
		finn.TakeDamage(useLaserDirection ? laser.myShooter.transform.position : transform.position, damage);
	}
}
