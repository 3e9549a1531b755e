/*
 * When the player collides with it, cures Finn if he is lumpy.
 */
using UnityEngine;

public class LumpCure : MonoBehaviour
{
	protected FinnMovement finn;
	
	// Use this for initialization
	void Start ()
	{
		finn = FinnMovement.Instance;
	}
	
	void OnCollisionEnter (Collision c) 
	{
		if(c.gameObject.tag == "Player")
		{
			if(finn.IsLumpy)
				finn.CureLumpy();
			
			print("cure");
		}
	}
}
