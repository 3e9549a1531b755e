/*
 * Re-arms a linked heart pickup when the player enters: turns its collider back on and reactivates
 * its children that have no audio.
 */
using UnityEngine;

public class HeartRestorerTrigger : MonoBehaviour 
{
	public HeartPickup heart;
	
	private void OnTriggerEnter(Collider other)
	{
		if(other.tag == "Player")
		{
			heart.collider.enabled = true;
			foreach(Transform child in heart.transform)
			{
				if(!child.audio)
					child.gameObject.SetActiveRecursively(true);
			}
		}
	}
}
