/*
 * Beam that, while firing, follows its shooter each frame, points along the shooter's negative
 * right axis and stretches to the first Collision-layer hit or to maxLength. The beam collider is
 * on only while dangerous is set.
 */
using UnityEngine;

public class Laser : Hurter 
{
	public GameObject myShooter;
	
	public Transform beam;
	public float maxLength = 50;
	
	public Vector3 fireDirection;
	
	Vector3 originalFireDirection;
	
	public Quaternion lastRotation;
	public Vector3 lastPosition;
	
	public float thickness;
	public bool firing;
	public bool dangerous = true;
	public Texture texture;
	
	[HideInInspector]
	public bool updatedFromHandler;
	
	public void FireUp (GameObject shooter)
	{
		beam.gameObject.SetActiveRecursively(true);
		myShooter = shooter;
		lastRotation = myShooter.transform.rotation;
		lastPosition = myShooter.transform.position;
		firing = true;
		UpdateDirection();
		
	}
	
	void Update () 
	{
		
		if (!firing) return;
		updatedFromHandler = false;
		UpdateDirection();
		lastPosition = myShooter.transform.position;
		lastRotation = myShooter.transform.rotation;
	}
	
	void UpdateDirection ()
	{
		Transform trans = transform;
		Transform beamTrans = beam.transform;
		beamTrans.collider.enabled = dangerous;
		fireDirection = -myShooter.transform.right;
		
		trans.position = myShooter.transform.position;

		//looking left fix 2
		beam.right = fireDirection;
		RaycastHit hit;

		// On a hit, the beam is scaled to the hit distance and centred between origin and hit
		// point; a hit 10 units away gives x scale 10, centred 5 units out.
		if(Physics.Raycast(trans.position,fireDirection, out hit, maxLength, 1 << LayerMask.NameToLayer("Collision")))
		{
			
			beamTrans.localScale = new Vector3(Vector3.Distance(hit.point, trans.position) ,thickness, 1);			
			beamTrans.position = (trans.position + hit.point) /2;

		} 
		else 
		{
			// With no hit, the beam takes the full maxLength and is centred halfway along it.
			beamTrans.localScale = new Vector3(maxLength,thickness, 1);
			beamTrans.position = trans.position + fireDirection.normalized*(maxLength/2);
			
		}
		
	}
}
