using UnityEngine;

public class HeartPickup : MonoBehaviour 
{
	public AudioClip pickupSound;
	
	public void OnTriggerEnter(Collider other)
	{
		if(other.tag == "Player")
		{
			// The heart is hidden rather than destroyed, so HeartRestorerTrigger can bring it
			// back.
			foreach(Transform child in transform)
			{
				child.gameObject.SetActiveRecursively(false);
			}
			collider.enabled = false;
			
			// Taken before the GUI coroutine, which performs the actual heart addition.
			Vector3 heartPos = Camera.mainCamera.WorldToViewportPoint(transform.position);
			
			// play sound
			SoundPlayer.CreateSourceAtPoint(pickupSound, transform, false);
			
			// gui handling
			// the actual heart addition happens in the coroutine "HeartToLife"
			GUIHandler.Instance.StartCoroutine(GUIHandler.Instance.HeartToLife(heartPos));
		}
	}
}
