using UnityEngine;

// A shot from the ShotsHandler's pool: it flies from where it is fired towards its target point for the given time,
// hurts Finn if it meets him, and then goes back to the pool.
public class Projectile : MonoBehaviour {

	public int damage = 1;

	Vector3 velocity;
	float timeLeft;
	bool flying;

	public void StartProjectile(Vector3 fromPosition, Vector3 toPosition, float time)
	{
		transform.position = fromPosition;
		velocity = (toPosition - fromPosition).normalized * ShotsHandler.Instance.ShotSpeed;
		timeLeft = time;
		flying = true;
	}

	public void ControlledUpdate()
	{
		if (!flying)
			return;
		transform.position += velocity * Time.deltaTime;
		timeLeft -= Time.deltaTime;
		if (timeLeft <= 0)
			Done();
	}

	void OnTriggerEnter(Collider other)
	{
		if (flying && other.tag == "Player")
		{
			FinnMovement.Instance.TakeDamage(this, damage);
			Done();
		}
	}

	void Done()
	{
		flying = false;
		ShotsHandler.Instance.RemoveProjectile(this);
	}
}
