/*
 * Forwards every controller collision hit on this object to the linked FinnMovement's HitCollider.
 */
using UnityEngine;

public class CharacterSubCollider : MonoBehaviour 
{
	public FinnMovement finnRef;
	
	void OnControllerColliderHit(ControllerColliderHit hit)
	{
		finnRef.HitCollider(hit);
	}
}
