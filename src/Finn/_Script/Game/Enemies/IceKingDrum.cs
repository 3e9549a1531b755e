/*
 * A drum enemy whose slices lower a health pool shared by every drum. A slice that leaves health
 * above zero plays a shake; the slice that empties it starts GiveFinnJunk and calls
 * IceKingSettings.LevelUp. LevelUp resets health and calls Die on one drum, which then falls and
 * spins.
 */
using UnityEngine;
using System.Collections;

public class IceKingDrum : EnemyScript 
{
	/// <summary>
	/// Static, so every drum draws from one pool; IceKingSettings sets it to the state's drumHealth
	/// in Awake and LevelUp.
	/// </summary>
	public static float health;
	public override EnemyData DataHolder { get { return data; } }
	public DrumData data = new DrumData();
	public class DrumData : EnemyData 
	{}
	IceKingSettings settings;
	public AudioClip sound;
	public GameObject graphics;
	public AnimationCurve shakeCurve;
	
	Vector3 velocity;
	float rotationVelocity = 100;
	float gravity = -100;

	public void Start() 
	{
		State = EnemyState.Active;
		settings = IceKingSettings.Instance;
		
		finnReference = FinnMovement.Instance;
	}

	public override void HandleSlice(bool skipFinnSlice) 
	{
		if(!skipFinnSlice) {
			finnReference.SliceAnimMaybe();
		}
		health--;
		SoundPlayer.CreateSourceAtPoint(sound, transform, false, 1, 1);
		if(health <= 0) {
			State = EnemyState.Active; // Control it for a tick to prevent slice behaviour EnemyScript.HandleSlice.
			StartCoroutine(GiveFinnJunk());
			settings.LevelUp();
		}
		else if(State != EnemyState.Dead) {
			StartCoroutine(HitAnimation());	
		}
	}
	
	IEnumerator HitAnimation() {
		float shakeTime = 1;
		float t = 0;
		while(t < shakeTime) {
			// Shake grows as health falls: with drumHealth 4 and health 3, shakePowerCurve is read
			// at 0.25 and scaled by 50 into the yaw amplitude.
			float shakePower = settings.shakePowerCurve.Evaluate(1-(health/settings.CurrentState.drumHealth)) * 50;
			graphics.transform.localRotation = Quaternion.Euler(0, shakeCurve.Evaluate(t/shakeTime) * shakePower, 0);
			yield return 0;
			t += Time.deltaTime;
		}
		
	}
	
	void Update() {
		if(State == EnemyState.Dead) {
			velocity.y += gravity * Time.deltaTime;
			graphics.transform.parent = transform;
			graphics.transform.Rotate(new Vector3(0, rotationVelocity * Time.deltaTime, 0));
			transform.position += velocity * Time.deltaTime;
			// Disables Update once the graphics drop below y -1000, ending the fall.
			if(graphics.transform.position.y < -1000) {
				enabled = false;	
			}
		}
	}
	
	public void Die() {
		// Stops a running shake so it cannot overwrite the spin that Update applies to the
		// graphics.
		StopAllCoroutines();
		State = EnemyState.Dead;
		collider.enabled = false;
		velocity = new Vector3(30, 30, 0);
	}
}
