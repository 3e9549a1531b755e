/*
 * Runs a knight that throws one reused bomb again and again. The ThrowBombs coroutine arms the
 * bomb on the arm and plays the throw animation. It then waits until the bomb's visible object is
 * inactive, and waits again to reload. ThrowBomb launches the bomb only while it is still attached
 * to the arm. When turning is allowed, Update faces the knight toward the player and mirrors the
 * throw direction to match. Update also hides a bomb that strays over 500 units away and goes back
 * to idle when no animation plays. Only hurters that kill big game can kill the knight.
 */
using UnityEngine;
using System.Collections;

public class BombKnight : EnemyScript {
	[System.Serializable]
	public class BombKnightData : EnemyData {
		public float timeBeforeFirstBomb;
		public float timeToReload;
		public Vector2 throwPower;
	}
	
	[System.Serializable]
	public class Sounds {
		public AudioClip throwBomb;
		public AudioClip death;
	}
	
	public Sounds sounds;
	
	public BombKnightData data = new BombKnightData();
	
	public Bomb myBomb;
	
	private PackedSprite sprite;
	
	private Transform finn;
	
	/// <summary>
	/// Either 1 or -1, as given by Mathf.Sign of the player's x offset.
	/// </summary>
	private float currentlyFacing = 1.0f;
	
	public bool canTurnAround = false;
	
	public Transform arm;
	
	private Animation myAnim;
	
	public float CurrentlyFacing {
		get {
			return currentlyFacing;
		}
	}
	
	public override EnemyData DataHolder {
		get {
			return data;
		}
	}
	
	public override void ControlledStart() {
		myAnim = normal.animation;
		base.ControlledStart();
		collider.enabled = true;
		myBomb.gameObject.SetActiveRecursively(false);
	}
	
	public override void StartBehaviour(Transform player, EnemyData enemyData, int index = 0) {
		finn = player;
		State = EnemyState.Active;
		StartCoroutine( ThrowBombs() );
	}
	
	public IEnumerator ThrowBombs() {
		yield return new WaitForSeconds(data.timeBeforeFirstBomb);
		while (State != EnemyState.Dead) {
			ProduceBomb();
			// The next bomb comes only after the current one has turned its visible object off,
			// plus the reload time.
			while (myBomb.normal.active) {
				yield return 0;
			}
			yield return new WaitForSeconds(data.timeToReload);
		}
	}
	
	void Update() {
		if (finn == null) {
			return;
		}
		if (finn.transform.position.x != transform.position.x && canTurnAround) {
			currentlyFacing = Mathf.Sign(finn.transform.position.x - transform.position.x);
			// The sprite is mirrored against the facing, e.g. a player to the right gives facing 1
			// and x scale -1.
			transform.localScale = new Vector3(-currentlyFacing, 1.0f, 1.0f);
			// Keeps the throw strength but takes the sign of the facing, e.g. -3 becomes 3 for
			// facing 1; this changes the serialized data itself.
			data.throwPower.x = Mathf.Abs(data.throwPower.x) * currentlyFacing;
		}
		if (Vector3.Distance(transform.position, myBomb.transform.position) > 500) {
			myBomb.gameObject.SetActiveRecursively(false);
		}
		if (!normal.animation.isPlaying) {
			myAnim.Play("BombKnight_Idle");
		}
	}
	
	void ProduceBomb() {
		myBomb.normal.SetActiveRecursively(true);
		myBomb.explosion.SetActiveRecursively(false);
		
		SoundPlayer.CreateSourceAtPoint(sounds.throwBomb, transform, false, 1, 1);
		
		myBomb.lit = false;
		// Parented to the arm with a zero local offset, so the bomb follows the arm animation
		// until it is thrown.
		myBomb.transform.parent = arm;
		myBomb.transform.localPosition = Vector3.zero;
		myBomb.gameObject.active = true;
		myBomb.transform.localScale = Vector3.one;
		myBomb.normal.collider.isTrigger = true;
		
		myAnim.Play("BombKnight_Throw");
	}
	
	public void ThrowBomb() {
		// A bomb already released from the arm is not thrown again.
		if (myBomb.transform.parent == arm) {
			StartCoroutine( myBomb.OnThrow( data.throwPower ) );
			myBomb.lit = true;
		}
	}
	
	public override void GotHitByHurter(Hurter hurterObject) {
		if (!hurterObject.killsBigGame) {
			return;
		}
		SoundPlayer.CreateSourceAtPoint(sounds.death, transform, false, 1, 1);
		// The achievement is reported only when the hurter has a LogBehaviour somewhere in its
		// parents.
		if (Helper.FindComponentInParents(typeof(LogBehaviour), hurterObject.transform) as LogBehaviour) {
			if (GameCenterHandler.Instance) {
				string id = GameCenterHandler.Instance.GetAchievementId(14);
				GameCenterHandler.Instance.ReportProgress(id, 100);
				Debug.LogWarning("ACHIEVEMENT: " + id);
			} else {
				Debug.LogWarning("No GameCenter object found.");
			}
		}
		State = EnemyState.Dead;
		normal.SetActiveRecursively(false);
		collider.enabled = false;
		StopAllCoroutines();
	}
	
	/// <summary>
	/// Shows the visible object again before it stops the coroutines and hands over to the base
	/// restart.
	/// </summary>
	public void Restart() {
		normal.SetActiveRecursively(true);
		StopAllCoroutines();
		base.Restart();
	}
}
