using UnityEngine;

public class MoveUpwards : MonoBehaviour {
	
	public float speed;
	
	// Update is called once per frame
	void Update () {
		// speed is in units per second; 0 stops the movement.
		if (speed != 0)
			transform.position += new Vector3(0,speed,0) * Time.deltaTime;
	}
}
