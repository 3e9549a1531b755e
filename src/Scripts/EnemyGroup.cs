using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Owns a set of enemies that are started, activated and counted together, and can keep the camera
/// forced right while its enemies live.
/// </summary>
public class EnemyGroup : MonoBehaviour {
	// Gameobjects
	public EnemyScript[] enemies;
	private EnemyScript.EnemyData enemyData;
	protected bool groupIsActivated = false;
	private bool started = false;
	List<EnemyGroup> otherGroups;
	
	// Data
	public Vector3 groupGravity = new Vector3(0, -100, 0);
	public Vector3 followCamOffset = new Vector3(0, 0, 0);
	public float startDelay = 0.0f;
	public EnemyState activationState = EnemyState.NotActive;
	private bool caresAboutExit;
	private int enemiesAlive;
	
	// Lazy attack
	public Vector3 lazyScale = new Vector3(1.0f, 0.4f, 0.0f);
	public float lazyThreshold = 20.0f;
	
	// Camera restrictions
	private CamFollow cam;
	private bool forceCameraRight;
	private bool alreadyRearranged;
	EnemyScript[] originalEnemyFormation;
	
	/* Values
	===============================================================*/
	public int EnemiesAlive {
		get { return enemiesAlive; }
	}
	
	public bool CaresAboutExit {
		get { return caresAboutExit; }
		set { caresAboutExit = value; }
	}
	
	public bool GroupIsActivated {
		get { return groupIsActivated; }
		set { groupIsActivated = value; }
	}
	
	// Lazy attack cache
	public int FrameNo { get; set; }
	public Vector3 CachedPlayerPos { get; set; }
	
	public Vector3 Gravity {
		get { return groupGravity; }
		private set { groupGravity = value; }
	}
	
	public Vector3 LazyScale {
		get { return lazyScale; }
		private set { lazyScale = value; }
	}
	
	public float LazyThreshold {
		get { return lazyThreshold; }
		private set { lazyThreshold = value; }
	}
	
	/* Initialization / Destruction
	===============================================================*/
	void Start() {
		// An empty inspector list means the group takes every EnemyScript found under it.
		if (enemies.Length == 0) {
			enemies = GetComponentsInChildren<EnemyScript>();
		}
		
		// If we did an early start
		if (!started) {
			// TriggerEntry may already have run ControlledStart before Start, and started keeps it
			// from running twice.
			ControlledStart();
		}
		
		otherGroups = new List<EnemyGroup>();
		// otherGroups is filled only here, so Restart and ReportDeath depend on Start having run
		// first.
		EnemyGroup[] groups = (EnemyGroup[])FindObjectsOfType(typeof(EnemyGroup));
		foreach (EnemyGroup group in groups) {
			if (group != this) {
				otherGroups.Add(group);
			}
		}
	}

	/// <summary>
	/// Can run again on reactivation. It drops null entries, resets the alive count and re-runs
	/// every enemy's ControlledStart.
	/// </summary>
	public virtual void ControlledStart() {		
		// Create a new list without nulls.
		List<EnemyScript> nonNullEnemies = new List<EnemyScript>();
		foreach (EnemyScript enemy in enemies) {
			if (enemy == null) {
				Debug.Log("Group " + this.gameObject.name + " has an empty entry!");
			} else {
				nonNullEnemies.Add(enemy);
			}
		}
		enemies = nonNullEnemies.ToArray();
		enemiesAlive = enemies.Length;
		
		// Tell all enemies where their group is.
		foreach (EnemyScript enemy in enemies) {
			enemy.Group = this;
			enemy.ControlledStart();
			
			// The first enemy flagged useAsGroupData supplies the shared data. Later calls keep
			// it, and it stays null if no enemy is flagged.
			if (enemyData == null && enemy.DataHolder.useAsGroupData) {
				enemyData = enemy.DataHolder;
			}
		}
		
		started = true;
	}
	
	public virtual void Restart() {
		// Reset Booleans and counters.
		groupIsActivated = false;
		// Rearranging only reorders the array, so this length equals the original formation's.
		enemiesAlive = enemies.Length;
		alreadyRearranged = false;
		
		if (originalEnemyFormation != null) {
			this.enemies = originalEnemyFormation;
		}
		
		// If group forced Camera, disable that.
		if (forceCameraRight) {
			forceCameraRight = false;
			// The camera is released only if no other active group still forces it.
			if (!OtherGroupAlsoForces(otherGroups.ToArray())) {
				cam.forceRight = false;
			}
		}
		
		// This stops only coroutines run by this group.
		StopAllCoroutines();
	}
	
	/* Triggers / Exits
	===============================================================*/
	public virtual IEnumerator TriggerEntry(Transform player) {
		
		yield return new WaitForSeconds(startDelay);
		
		Debug.Log("GO " + name + " active " + gameObject.active);
		// If is it sleeping
		if (!gameObject.active) {
			Debug.Log("Activating");
			gameObject.SetActiveRecursively(true);
			
			Debug.Log("Run ControlledStart");
			ControlledStart();
		}
		
		// The override applies only before first activation. SetStateOnGroup returns early on a
		// repeat entry, so enemies are never started twice.
		if (!groupIsActivated && activationState != EnemyState.NotActive) OverrideStateOnGroup(activationState);
		SetStateOnGroup(player, EnemyState.StaticAttackingHard);
	}
	
	public virtual void ExitTrigger() {
		if (caresAboutExit) {
			// Enemies are told before Restart, which may swap the array back to its original
			// order.
			foreach (EnemyScript enemy in this.enemies) {
				enemy.TriggerExit();
			}
			Restart();
		}
	}
	
	/* Formation control
	===============================================================*/
	public Vector3 TransformToGroup(Vector3 worldPos) {
		return transform.InverseTransformPoint(worldPos);
	}
	
	// You have to set the player afterwards!
	public void OverrideStateOnGroup(EnemyState state) {
		for (int i = 0; i < enemies.Length; i++) {	
			enemies[i].State = state;
		}
	}
	
	// Set force camera right if necessary
	public void SetStateOnGroup(Transform player, EnemyState state) {
		if (groupIsActivated) {
			return;
		}
		// Only trigger cam if the first enemy wants it.
		foreach (EnemyScript enemy in enemies) {
			if (enemy.forceCameraRight) {
				forceCameraRight = true;
				// cam is looked up only when an enemy forces. Restart and ReportDeath touch cam
				// only while forceCameraRight is set, so it is assigned by then.
				cam = (CamFollow)FindObjectOfType(typeof(CamFollow));
				cam.forceRight = true;
			}
			// The loop stops after the first enemy, matching OtherGroupAlsoForces, which checks
			// only enemies[0].
			break;
		}
		
		for (var i = 0; i < enemies.Length; i++) {
			enemies[i].gameObject.active = true;
			// The index follows the current array order, which RearrangeGhosts may have changed.
			enemies[i].StartBehaviour(player, enemyData, i);
		}
		
		groupIsActivated = true;
	}
	
	/* If any of our enemy's are on sleep, make them attack as last ones and the first ones as the
	 * rearranged group.
	 */
	public void RearrangeGhosts() {
		// Check if we rearranged already.
		if (alreadyRearranged) {
			return;
		}

		// Awake enemies go first and sleeping ones last, and order within each part is kept.
		List<EnemyScript> newEnemyOrder = new List<EnemyScript>();
		bool hasSleeping = false;

		// Only the non-sleeping ones
		foreach (EnemyScript enemy in enemies) {
			if (!enemy.GetComponent<SleepingBehaviour>()) {
				newEnemyOrder.Add(enemy);
			}
		}
		
		// Only the sleeping ones
		foreach (EnemyScript enemy in enemies) {
			if (enemy.GetComponent<SleepingBehaviour>()) {
				newEnemyOrder.Add(enemy);
				hasSleeping = true;
			}
		}
		
		// Old and new array
		// Has sleeping and hasn't been rearranged as of yet.
		if (hasSleeping) {
			// The original order is saved so Restart can restore it. Nothing changes when no enemy
			// sleeps.
			alreadyRearranged = true;
			originalEnemyFormation = enemies;
			enemies = newEnemyOrder.ToArray();
			foreach (FollowAttackBehaviour enemy in enemies) {
				enemy.RearrangeTiming();
			}
		}
	}
	
	
	/* Enemies report death
	===============================================================*/
	public void ReportDeath(EnemyScript enemy) {
		// Decremented on every report, with no floor at zero.
		enemiesAlive--;
		
		// If group forced Camera, disable that.
		if (forceCameraRight) {
			if (OtherGroupAlsoForces(otherGroups.ToArray())) {
				return;
			}
			foreach (EnemyScript e in enemies) {
				// Any enemy still alive or attacking keeps the camera forced. The reporting enemy
				// is skipped.
				if (e.State != EnemyState.Dead && e.State != EnemyState.NotActive && e != enemy) {
					return;
				}
			}
			forceCameraRight = false;
			cam.forceRight = false;
		}
	}
	
	/* A group forces.
	===============================================================*/
	// Returns true if at least one other group forces right. Also evaluates every group's state.
	public static bool OtherGroupAlsoForces(EnemyGroup[] groups) {
		// An empty array gives false. A group counts only when it is activated, its first enemy
		// forces the camera, and at least one enemy is neither Dead nor NotActive.
		foreach (EnemyGroup group in groups) {
			if (
				group.enemies.Length != 0 &&
				group.enemies[0] != null &&
				group.enemies[0].forceCameraRight &&
				group.groupIsActivated
			) {
				foreach (EnemyScript e in group.enemies) {
					if (
						e.State != EnemyState.Dead &&
						e.State != EnemyState.NotActive
					) {
						return true;
					}
				}
			}
		}
		return false;
	}
	
	// Finds the first group that forces right, while that group is still active. False if no group forces.
	public static bool AnyGroupForces () {
		// This array holds every group, so unlike callers passing otherGroups it also checks the
		// caller's own group.
		EnemyGroup[] enemyGroups = (EnemyGroup[])FindObjectsOfType(typeof(EnemyGroup));
		return OtherGroupAlsoForces(enemyGroups);
	}
}
