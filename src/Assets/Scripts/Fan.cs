using UnityEngine;

// Ash's wind: while it is on, it blows Finn along its up direction (within its collider, if it has one).
public class Fan : MonoBehaviour {

	public bool detach;

	float power;
	float maxSpeed;

	public void SetPower(float power, float maxSpeed)
	{
		this.power = power;
		this.maxSpeed = maxSpeed;
	}

	void Update()
	{
		FinnMovement finn = FinnMovement.Instance;
		if (finn == null || power == 0)
			return;
		if (collider && !collider.bounds.Intersects(finn.charControllerRef.bounds))
			return;
		finn.FanBlow(transform.up * power * Time.deltaTime, maxSpeed, detach);
	}
}
