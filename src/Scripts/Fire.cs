using UnityEngine;

// A burning spot left by a Bomb: it falls to the ground, burns there for a while, hurting what touches it, and goes out.
public class Fire : Hurter {

	[System.Serializable]
	public class Sounds
	{
		public AudioClip fireLoop;
	}

	public Sounds sounds;
	public bool hasHitGround;
	public float fallSpeed = 100f;
	public float burnTime = 3f;

	float burnt;

	void Update()
	{
		if (!hasHitGround)
		{
			float step = fallSpeed * Time.deltaTime;
			RaycastHit hit;
			if (Physics.Raycast(transform.position, Vector3.down, out hit, step, 1 << LayerMask.NameToLayer("Collision")))
			{
				transform.position = hit.point;
				hasHitGround = true;
				burnt = 0;
			}
			else
			{
				transform.position += Vector3.down * step;
			}
			return;
		}
		burnt += Time.deltaTime;
		if (burnt >= burnTime)
		{
			SoundPlayer.StopLoop(transform, sounds.fireLoop);
			gameObject.SetActiveRecursively(false);
		}
	}
}
