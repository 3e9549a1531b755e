/*
 * Sets the camera follow's forceRight flag on the first trigger entry only.
 */
using UnityEngine;

public class ForceCameraLeftTrigger : MonoBehaviour {

	CamFollow cam;
	bool triggered;
	
	void Start()
	{
		cam = (CamFollow)FindObjectOfType(typeof(CamFollow));
	}
	
	void OnTriggerEnter()
	{
		if (!triggered)
		{
			triggered = true;
			cam.forceRight = true;
		}
	}
}
