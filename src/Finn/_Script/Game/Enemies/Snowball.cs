using UnityEngine;

// The Ice King's snowball: thrown at where Finn is, it hurts him if it meets him, and deactivates itself when done.
public class Snowball : MonoBehaviour {

	public float speed = 150f;
	public float lifeTime = 3f;
	public int damage = 1;

	Vector3 velocity;
	float timeLeft;

	// Called again for each throw, once the snowball is placed at the king.
	public void Start()
	{
		FinnMovement finn = FinnMovement.Instance;
		Vector3 target = finn ? finn.charControllerRef.transform.position : transform.position + Vector3.left;
		velocity = Vector3.Scale(target - transform.position, new Vector3(1, 1, 0)).normalized * speed;
		timeLeft = lifeTime;
	}

	void Update()
	{
		transform.position += velocity * Time.deltaTime;
		timeLeft -= Time.deltaTime;
		if (timeLeft <= 0)
			gameObject.SetActiveRecursively(false);
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player")
		{
			FinnMovement.Instance.TakeDamage(transform.position, damage);
			gameObject.SetActiveRecursively(false);
		}
	}
}
