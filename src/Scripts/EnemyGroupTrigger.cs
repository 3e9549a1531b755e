using UnityEngine;

public class EnemyGroupTrigger : MonoBehaviour {
	public EnemyGroup enemyGroup;
	
	void Awake () {
	}
	
	// This always does the same base thing as EnemyScripts OnTriggerEnter
	void OnTriggerEnter(Collider other) {
		// Only the player starts the group. The delay coroutine runs on this trigger, so the
		// group's StopAllCoroutines does not cancel it.
		if (other.tag == "Player" && enemyGroup) {
			this.StartCoroutine(enemyGroup.TriggerEntry(other.transform));
		}
	}
	
	void OnTriggerExit(Collider other) {
		if (other.tag == "Player" && enemyGroup) {
			enemyGroup.ExitTrigger();
		}
	}
	
	void Restart() {
		
	}
}
