/*
 * Runs an enemy that drifts randomly near the camera for a set time, gets pushed away by nearby
 * touches, then flies off along a fixed escape vector and hides itself. StartBehaviour starts the
 * BuzzAround coroutine after a staggered delay. That coroutine raises the buzzing flag that
 * DetectTouch checks, and both of them write to the same velocity. Slicing stops the coroutine and
 * adds one to a saved kill count that can report an achievement. Restart stops the coroutine and
 * clears the flag and velocity, so the enemy can be started again.
 */
using UnityEngine;
using System.Collections;

public class AvoidBehaviour : EnemyScript {
	[System.Serializable]
	public class AvoidData : EnemyData {
		public float speed;
		public float activeTime;
		public Vector3 escapeVector;
		public float detectRadius;
		public float randomSpeed;
		public float maxSpeed;
	}
	
	[System.Serializable]
	public class Sounds {
		public AudioClip appear;
		public AudioClip slice;
	}
	
	public Sounds sounds;
	public AvoidData data = new AvoidData();
	
	/// <summary>
	/// Displacement per frame: the coroutine adds it straight to the position each frame without
	/// scaling by deltaTime.
	/// </summary>
	private Vector3 velocity = Vector3.zero;
	
	private bool buzzing = false;
	
	public override EnemyData DataHolder {
		get {
			return data;
		}
	}
	
	public override void ControlledStart() {
		base.ControlledStart();
		hurtFinnOnContact = false;
	}
	
	public override void StartBehaviour(Transform player, EnemyData enemyData, int index = 0) {
		// Makes a second start while the enemy is already active do nothing, so no second
		// coroutine runs.
		if (State != EnemyState.NotActive) {
			return;
		}
		//start coroutine to move all over the place at random
		
		SoundPlayer.PlayAtPoint(sounds.appear, finnReference.transform.position);
		
		State = EnemyState.Active;
		
		AvoidData myData = enemyData as AvoidData;
		// Staggers group members, e.g. waitToStart 1, waitToStartDiff 0.5 and index 2 give a 2
		// second wait.
		LocalWaitToStart = myData.waitToStart + index * myData.waitToStartDiff;
		StartCoroutine( BuzzAround( ) );
	}
	
	//detect if we need to move really really fast
	//aka we have been touched by a finger
	public override void DetectTouch(Vector3 pos) {
		// Flattened so that the distance check is made in the xy plane only.
		pos.z = 0;
		
		if (buzzing && Vector3.Distance(pos, transform.position) < data.detectRadius) {
			// The push grows with the offset from the touch, e.g. an offset of 10, speed 5 and
			// deltaTime 0.02 add 1 unit; maxSpeed is only applied later, inside the coroutine.
			velocity += (transform.position - pos) * Time.deltaTime * data.speed;
		}
	}
	
	public override void SliceCall() {
		IncreaseAvoidersKilledCount();
		StopAllCoroutines();
	}
	
	//very controlled random movement
	IEnumerator BuzzAround() {
		yield return new WaitForSeconds(LocalWaitToStart);
		Camera cam = Camera.main;
		// Box around the camera in xy; its depth of 100 keeps the z position from deciding the
		// intersection test.
		Bounds cameraBounds = new Bounds(
			Vector3.Scale(cam.transform.position, new Vector3(1.0f, 1.0f, 0.0f)),
			new Vector3(cam.orthographicSize*cam.aspect, cam.orthographicSize, 100.0f)
		);
		
		buzzing = true;
		
		float startTime = Time.time;
		while (Time.time < startTime + data.activeTime) {
			// Recentred every frame because the camera can move while the enemy buzzes.
			cameraBounds.center = Vector3.Scale(cam.transform.position, new Vector3(1.0f, 1.0f, 0.0f)); 
			if (!collider.bounds.Intersects(cameraBounds)) {
				// Pulls the enemy back toward the camera at a tenth of the touch push strength,
				// with z removed.
				velocity += Vector3.Scale((cam.transform.position - transform.position) * Time.deltaTime * data.speed / 10.0f, new Vector3(1, 1, 0));
			}
			
			velocity += new Vector3(Random.Range(-data.randomSpeed, data.randomSpeed), Random.Range(-data.randomSpeed, data.randomSpeed), 0);
			if (velocity.magnitude > data.maxSpeed) {
				velocity = velocity.normalized * data.maxSpeed;
			}
			
			transform.position += velocity;
			// Damping from the rigidbody drag, e.g. drag 2 at deltaTime 0.02 scales the velocity
			// by 0.96.
			velocity *= 1-rigidbody.drag*Time.deltaTime;
			yield return 0;
		}
		
		// The escape lasts one second, with no clamp or damping, so the velocity grows by
		// escapeVector every frame; clearing buzzing stops touches from pushing.
		float escapeStartTime = Time.time;
		buzzing = false;
		while (Time.time < escapeStartTime + 1.0f) {
			velocity += data.escapeVector;
			transform.position += velocity;
			yield return 0;
		}
		
		normal.SetActiveRecursively(false);
	}
	
	private void IncreaseAvoidersKilledCount() {
		int avoidersKilled = 0;
		
		PersistantData.Instance.GetData(PersistantData.Save.AvoidersDestroyed, out avoidersKilled);
		// Negative saved values count as zero before the increment.
		if (avoidersKilled < 0) {
			avoidersKilled = 0;
		}
		++avoidersKilled;
		PersistantData.Instance.SetData(PersistantData.Save.AvoidersDestroyed, avoidersKilled);
		PersistantData.Instance.Write();
		
		// Strictly above 20, so the 21st kill and every later kill report the achievement again.
		if (avoidersKilled > 20) {
			if (GameCenterHandler.Instance) {
				string id = GameCenterHandler.Instance.GetAchievementId(22);
				GameCenterHandler.Instance.ReportProgress(id, 100);
				Debug.LogWarning("ACHIEVEMENT: " + id);
			} else {
				Debug.LogWarning("No GameCenter object found.");
			}
		}
	}
	
	public override void Restart() {
		base.Restart();
		StopAllCoroutines();
		buzzing = false;
		velocity = Vector3.zero;
	}
	
	public override void GotHitByHurter(Hurter hurterObject) {
		SoundPlayer.PlayAtPoint(sounds.slice, finnReference.transform.position);
		HandleSlice(true);
	}
}
