using UnityEngine;

public class HeartRestorerTrigger : MonoBehaviour 
{
	public HeartPickup heart;
	
	private void OnTriggerEnter(Collider other)
	{
		if(other.tag == "Player")
		{
			heart.collider.enabled = true;
			foreach(Transform cc in heart.transform)
			{
				if(!cc.audio)
					cc.gameObject.SetActiveRecursively(true);
			}
		}
	}
}
