/*
 * Pins the camera's height while the camera comes close to this trigger box, and handles objects
 * that enter it. Update turns the pin on when CamIsClose becomes true. It turns the pin off once
 * CamIsClose fails and the player has not fallen out. An entering player either gets game over, or
 * takes a fade, one damage point and a level reset. Towers are flagged as fallen out of the world,
 * and destroyable enemies are sliced.
 */
using UnityEngine;
using System.Collections;

public class Outside : MonoBehaviour {
	private CamFollow cam;
	private bool restrictingCamera = false;
	private float xMargin = 50.0f;
	public float yMargin = 0.0f;
	
	public bool killPlayerDead = false;
	
	FinnMovement finn;

	// Use this for initialization
	void Start () {
		cam = (CamFollow)FindObjectOfType(typeof(CamFollow));
		finn = FinnMovement.Instance;
	}
	
	// Update is called once per frame
	void Update () {
		if (restrictingCamera) {
			if (!CamIsClose() && !finn.FallenOut) {
				// Once stopped
				restrictingCamera = false;
				cam.fixedY = false;
				cam.targetOffset = cam.OriginalOffset;
				
				// And trigger camera switches again if needed.
				CameraTrigger[] cameraTriggers = (CameraTrigger[])FindObjectsOfType(typeof(CameraTrigger));
				foreach (CameraTrigger camTrigger in cameraTriggers) {
					if (camTrigger.collider.bounds.Intersects(finn.charControllerRef.bounds)) {
						// Calls OnTriggerEnter directly on triggers the player already overlaps,
						// since Unity sends no new enter event to a collider that is already
						// inside.
						camTrigger.OnTriggerEnter(finn.charControllerRef);
					}
				}
			}
		} else if (CamIsClose()) {
			// Once started
			restrictingCamera = true;
			cam.fixedY = true;
			cam.StopSmoothing();
			// Stores the camera position with targetOffset.x subtracted and targetOffset.y added,
			// e.g. camera (10, 5) with offset (2, 3) gives (8, 8).
			cam.FixedPos = (Vector2)cam.transform.position - new Vector2(cam.targetOffset.x, -cam.targetOffset.y);
		}
	}
	
	/// <summary>
	/// All three tests must hold. For example, with a box top at 0, orthographic size 10 and
	/// yMargin 0, the camera test passes once camera y drops below 10.
	/// </summary>
	bool CamIsClose() {
		// Trigger when Player lies vertically between trigger box and camera height
		// Additionally, within screen
		return cam.transform.position.y < (collider.bounds.max.y + Camera.main.orthographicSize + yMargin) &&
				Mathf.Abs(finn.charControllerRef.transform.position.x - collider.bounds.center.x) < (collider.bounds.size.x / 2.0f) &&
				finn.charControllerRef.transform.position.y <= (cam.transform.position.y + cam.OriginalOffset.y);
	}
	
	IEnumerator OnTriggerEnter(Collider other) {
		Debug.Log("Outside.OnTriggerEnter(" + other.name + ")");
		if (other.tag == "Player" && !FinnMovement.Instance.FallenOut) {
			FinnMovement.Instance.FallOut();
			SliceHandling.Instance.DisableTrail();
			
			// Instant death
			if (killPlayerDead || FinnMovement.Instance.Health == 1) {
				// One health point left means game over, not a damage point.
				FinnMovement.Instance.StartCoroutine (FinnMovement.Instance.GameOver());
			} else {
				// Wait, fade out
				float fadeTime = 0.3f;
				GUIHandler.Instance.TriggerFadeOut(fadeTime);
				// Damage and reset wait until the 0.3-second fade-out has run.
				yield return new WaitForSeconds(fadeTime);
				
				FinnMovement.Instance.TakeDamage(Vector3.zero, 1);
				RespawnHandling.Instance.ResetLevel(other.transform.position, false);
				
				// Unfade
				GUIHandler.Instance.TriggerFadeIn(fadeTime);
			}
			
		} else if (other.gameObject.layer == LayerMask.NameToLayer("GroundOnly")) {
			EnemyTower tower = other.gameObject.GetComponentInChildren<EnemyTower>();
			if (tower) {
				tower.FellOutOfWorld = true;
			}
		} else if (other.gameObject.layer == LayerMask.NameToLayer("Destroyable")) {
			EnemyScript enemy = other.gameObject.GetComponent<EnemyScript>();
			if (enemy != null) {
				enemy.GotHitBig();
			}
		}
	}
}
