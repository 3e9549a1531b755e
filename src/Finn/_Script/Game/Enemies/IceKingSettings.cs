/*
 * Holds the boss fight's shared state: the ordered difficulty states, the current one, the penguin
 * pool and the music. Update moves the whole rig forward while the ice cube is near the camera and
 * back faster when it is not, and asks IceKing to reclaim icicles that are off screen. Each
 * emptied drum pool calls LevelUp, which advances the state and drops one drum, or on the last
 * state runs Die, which saves the rescue, drops the king and releases the FrozenGuest. IceKing
 * reads CurrentState on each attack, so a state change takes effect in mid-cycle.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class IceKingSettings : MonoBehaviour 
{
	[System.Serializable]
	public class IceKingState
	{
		public string name;
		public float moveSpeed;
		public float timeBeforePenguin;
		public float vulnerableTime;
		public int iceAttacks;
		public float waitForPenguinMaxTime;
		public float timeBeforeIceAttack;
		public float icePositionTime;
		public float iceWaitTime;
		public float iceFallTime;
		public float drumHealth;
		public float icicleRandomChance;
		public float icicleFollowChance;
		public float stormLeftChance;
		public float stormRightChance;
		public float stormFollowChance;
		public float snowballChance;
		public AudioClip music;
	}
	/// <summary>
	/// Once the pool reaches this size, AddPenguin recycles the oldest penguin instead of creating
	/// one.
	/// </summary>
	public float maxPenguins;
	public Transform iceCube;
	public Animation carAnim;
	public IceKingDrum[] drums;
	List<EnemyScript> penguins;
	public GameObject penguinPrefab;
	static IceKingSettings instance;
	public GameObject cowBell;
	public EnemyGroup eGroup;
	public static IceKingSettings Instance { get { return instance; } }
	public AnimationCurve shakePowerCurve;
	
	public Vector3 velocity;
	
	bool dying;
	
	public FrozenGuest princessBubblegum;
	/// <summary>
	/// Ordered by difficulty; LevelUp walks it by index, and IceKing.Update maps indexes 0 to 4
	/// onto idle animations.
	/// </summary>
	public IceKingState[] States;
	
	
	FinnMovement finn;
	IceKing king;
	public IceKingState currentState;
	public IceKingState CurrentState { get { return currentState; } }
	public Transform penguinSpawnPoint;
	void Awake() {
		instance = this;
		currentState = States[0];
		IceKingDrum.health = currentState.drumHealth;
	}
	public AudioSource musicPlayer;
	public AudioClip winMusic;
	
	public DialogContainer startDialog;
	

	void Start () {
		penguins = new List<EnemyScript>();
		finn = FinnMovement.Instance;
		king = GetComponentInChildren<IceKing>();
		cowBell.collider.enabled = false;
		// Music starts only after the start dialog finishes.
		StartCoroutine(DelayedStart());
		
	}
	IEnumerator DelayedStart() {
		yield return StartCoroutine(startDialog.DialogPlayer());
		musicPlayer.clip = currentState.music;
		musicPlayer.Play();
	}



	void Update () {
		Bounds camBounds = Helper.CameraBounds();
		camBounds.Expand(50);
		
		// Velocity eases toward its target each frame. With moveSpeed 10 it aims at +10 while the
		// cube overlaps the view, at -15 when it does not, and at zero while dying.
		if(dying)
			velocity = Vector3.Lerp(velocity, Vector3.zero, Time.deltaTime);
		else if(camBounds.Intersects(iceCube.collider.bounds))
			velocity = Vector3.Lerp(velocity, new Vector3(currentState.moveSpeed, 0, 0), Time.deltaTime);
		else
			velocity = Vector3.Lerp(velocity, new Vector3(-currentState.moveSpeed * 1.5f, 0, 0), Time.deltaTime);
			
		transform.position += velocity * Time.deltaTime;
		
		king.PickUpOldIcicles(camBounds);
		
		finn.RemovedGround(iceCube.collider);
	}
	
	public void LevelUp() {
		// On the last state the fight ends instead of advancing, and the dying flag keeps Die from
		// starting twice.
		if(System.Array.IndexOf(States, currentState) >= States.Length-1) {
			if(!dying) {
				StopAllCoroutines();
				StartCoroutine(Die());
			}
		}
		else {
			int idx = System.Array.IndexOf(States, currentState)+1;
			currentState = States[idx];
			if(musicPlayer) {
				musicPlayer.clip = currentState.music;
				musicPlayer.Play();
			}
			SoundPlayer.CreateSourceAtPoint(king.sounds.damage, finn.transform, false, 1, 1);
			
			IceKingDrum.health = currentState.drumHealth;
			// Ends the king's stun early, so its pending RegainConsciousness finds nothing left to
			// do.
			king.StartCoroutine(king.Recover());
			king.barrier.active = true;
			
			// Entering state n drops drum n-1; reaching index 4 also enables the cowbell collider.
			switch(idx) {
				case 1: drums[0].Die(); break;
				case 2: drums[1].Die(); break;
				case 3: drums[2].Die(); break;
				case 4: drums[3].Die(); cowBell.collider.enabled = true; break;
			}
		}
	}
	
	IEnumerator Die() {
		GUIHandler.Instance.GameIsRunning = false;
		musicPlayer.clip = winMusic;
		musicPlayer.Play();
		cowBell.collider.enabled = false;
		dying = true;
		king.Die();
		king.barrier.SetActiveRecursively(false);
		king.StopCoroutine("AttackLoop");
		king.attackLooping = false;
		SoundPlayer.CreateSourceAtPoint(king.sounds.death, finn.transform, false, 1, 1);
		// The rescue is recorded and written at once, before the fall sequence plays.
		SettingsContainer.SetGuestRescuedState(44, 1);
		PersistantData.Instance.SetData(PersistantData.Save.RescuedGuest, SettingsContainer.GuestsRescuedString());
		PersistantData.Instance.Write();
		
		float duration = 5;
		
		Vector3 fallVelocity = new Vector3(0,120,0);
		float fallGravity = 90;
		
		Animation anim = transform.FindChild("IceBussBoss").animation;
		anim.Stop();
		
		{
		float t = 0;
		// For five seconds the king's parent rises and then falls: it starts at 120 up with 90
		// down per second, peaks near 1.33 s and spins one full turn per second.
		while(t < duration) {
			fallVelocity += Vector3.down * fallGravity * Time.deltaTime;
			king.transform.parent.position += fallVelocity * Time.deltaTime;
			king.transform.parent.Rotate(0, (360 * Time.deltaTime), 0);
			yield return 0;
			t += Time.deltaTime;
		}
		}
		PersistantInfo.FromType = PersistantInfo.FromMenuType.Level;
		DialogContainer.skipDialog = false;
		StartCoroutine(SpawnPrincess());
	}
	
	float gravity = 1;
	IEnumerator SpawnPrincess() {
		SoundPlayer.PlayAtPoint(king.sounds.releasePrincess, finn.transform.position);
		
		princessBubblegum.transform.position = penguinSpawnPoint.position;
		Vector3 vel = new Vector3(-0.5f, 2,0);
		// The guest moves by vel times gravity each frame rather than each second, and stops below
		// y -115 or once its crushed object is active.
		while(vel != Vector3.zero && !princessBubblegum.crushed.active) {
			princessBubblegum.transform.Rotate(new Vector3(0,0,720) * Time.deltaTime);
			vel += Vector3.down * gravity* Time.deltaTime;
			princessBubblegum.transform.position += vel * gravity;
			if(princessBubblegum.transform.position.y < -115) {
				vel = Vector3.zero;
				princessBubblegum.transform.rotation = Quaternion.identity;
				yield break;
			}
			yield return 0;
		} 
		princessBubblegum.transform.rotation = Quaternion.identity;
	}
	
	public BounceBehaviour AddPenguin() {
		BounceBehaviour penguin;
		Vector3 penguinStartPos = penguinSpawnPoint.position;
		
		// Moving the reused penguin to the end of the list means the next recycle takes the next
		// oldest.
		if(penguins.Count >= maxPenguins) {
			penguin = (BounceBehaviour)penguins[0];	
			penguins.Remove(penguin);
			penguins.Add(penguin);
			penguin.Restart();
		}
		else {
			GameObject penguinObject = (GameObject)GameObject.Instantiate(penguinPrefab);
			penguin = penguinObject.GetComponent<BounceBehaviour>();
			penguins.Add(penguin);
			eGroup.enemies = penguins.ToArray();
			penguin.Group = eGroup;
			penguin.transform.parent = eGroup.transform;
			penguin.ControlledStart();
		}
		penguin.transform.position = penguinStartPos;
		// New and recycled penguins both restart here from the spawn point, aimed at the player.
		penguin.StartBehaviour(finn.transform, penguin.specializedDataHolder, 0);
		return penguin;
	}
	
	
	
	/// <summary>
	/// Hides the penguin's normal object and marks it Dead.
	/// </summary>
	public void KillPenguin(BounceBehaviour p) {
		p.normal.SetActiveRecursively(false);
		p.State = EnemyState.Dead;
	}
	
}
