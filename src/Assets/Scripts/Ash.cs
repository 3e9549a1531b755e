/*
 * Runs a staged boss fight in which Ash rises with the camera, fires volleys from one of three
 * speaker objects and pauses between solos. Each entry in stages sets shot timing, wind, ascent
 * speed and music. Stage 0 is a waiting state: the first TakeDamage runs the intro through
 * StartDelayed, later hits advance one stage each, and a hit on the last stage runs Die. Buttons
 * call GetVulnerable and GetInvulnerable, which stop all coroutines or restart AttackLoop, so
 * flags such as moving, canWarp and isWarping are reset by hand where coroutines are cut off.
 */
using UnityEngine;
using System.Collections;
using System;

public class Ash : EnemyScript {

	[Serializable]
	public class Sounds
	{
		public AudioClip warpLaugh;
		public AudioClip death;
		public AudioClip appear;
		public AudioClip attack;
		public AudioClip damage;
		public AudioClip pause;
		public AudioClip pauseLoop;
	}
	
	public class AshData : EnemyData
	{
		
	}
	
	public AudioClip winMusic;
	public AudioSource musicPlayer;
	public Sounds sounds;
	public Fan wind;
	public MoveUpwards mover;
	public Amplifier amp;
	/// <summary>
	/// Ash adds no fields to EnemyData; this instance is what DataHolder returns.
	/// </summary>
	public AshData data = new AshData();
	public override EnemyData DataHolder
	{
		get { return data; }
	}
	
	/// <summary>
	/// Lets Update pull Ash toward the camera height; warps, breaks and the death sequence clear
	/// it.
	/// </summary>
	bool moving = true;
	private bool vulnerable;
	public GameObject endGamePlatform;
	public DialogContainer introDialog;
	public DialogContainer introDialog2;
	public DialogContainer outroDialog;
	public DialogContainer outroDialog2;
	
	public GameObject leftSpeaker;
	public GameObject rightSpeaker;
	public GameObject middleSpeaker;
	
	/// <summary>
	/// Blocks new warps during a warp's hidden 0.3 seconds and from a hit until the next stage is
	/// set up.
	/// </summary>
	bool canWarp = true;
	
	[Serializable]
	public class AshSettings
	{
		public string name;
		public float timeBetweenShots;
		public float timeBetweenSalves;
		public int numberOfShots;
		public float blowPower;
		public float maxBlowSpeed;
		public float soloLength;
		public float breakLength;
		public float ascendSpeed;
		public AudioClip music;
		public float moveSpeed = 0.3f;
	}
	
	/// <summary>
	/// Ordered stages; index 0 is the pre-fight state, and a hit on the last index ends the fight.
	/// </summary>
	public AshSettings[] stages;
	public AshSettings currentStage;
	/// <summary>
	/// Projectiles are fired from this speaker's position; Warp picks it by Ash's x relative to
	/// startX.
	/// </summary>
	GameObject currentSpeaker;
	
	Button activeButton;
	
	// Use this for initialization
	void Start () {
		currentSpeaker = middleSpeaker;
		// No attack runs on stage 0 until TakeDamage calls StartDelayed.
		currentStage = stages[0];
		finnReference = FinnMovement.Instance;
		amp.Off();
		moving = false;
		mover.speed = 0;
		wind.gameObject.SetActiveRecursively(false);
		hurtFinnOnContact = false;
		// Unparented so the particles stay where they were played while Ash keeps moving.
		disappearParticles.transform.parent = null;
		appearParticles.transform.parent = null;
	}
	
	public Animation anim;
	public Transform deathPos;
	public ParticleSystem disappearParticles;
	public ParticleSystem appearParticles;
	
	/// <summary>
	/// Intro for the first hit: plays two dialogs with Finn and touch locked, warps Ash to startX,
	/// then switches to stages[1] and starts wind, ascent, the amp and AttackLoop.
	/// </summary>
	IEnumerator StartDelayed()
	{
		// The amp ignores hits until the fight is running.
		amp.invulnerable = true;
		yield return new WaitForSeconds(0.5f);
		yield return introDialog.StartCoroutine(introDialog.DialogPlayer());
		SoundPlayer.CreateSourceAtPoint(sounds.appear, finnReference.transform, false, 1,1);
		finnReference.LockMovement();
		SliceHandling.Instance.LockTouch();
		yield return StartCoroutine(WarpTo(new Vector3(startX, transform.position.y, transform.position.z)));
		// Turns Finn toward Ash: when Finn is right of Ash the sign is 1 and Finn faces -1;
		// applied only while he is on the ground.
		int facingDiff = (int)Mathf.Sign(finnReference.charControllerRef.transform.position.x - transform.position.x);
		if (facingDiff != 0 && finnReference.IsOnGround) {
			finnReference.currentlyFacing = -facingDiff;
			finnReference.animHolder.SetDirection(finnReference.currentlyFacing);
		}
		yield return introDialog.StartCoroutine(introDialog2.DialogPlayer());
		SoundPlayer.CreateSourceAtPoint(sounds.appear, finnReference.transform, false, 1,1);
		yield return new WaitForSeconds(1);
		// Moves from stage 0 to stage 1, so stages needs at least two entries.
		currentStage = stages[System.Array.IndexOf(stages, currentStage) + 1];
		if (musicPlayer)
		{
			musicPlayer.clip = currentStage.music;
			musicPlayer.Play();
		}
		mover.speed = currentStage.ascendSpeed;
		wind.gameObject.SetActiveRecursively(true);
		wind.SetPower(currentStage.blowPower, currentStage.maxBlowSpeed);
		amp.invulnerable = false;
		moving = true;
		amp.On();
		// Stays set until Die clears it.
		DialogContainer.skipDialog = true;
		StartCoroutine(AttackLoop());
	}
	
	/// <summary>
	/// A slice warps Ash when no warp is hiding him; in the death scene, once ZoomIn allows it, it
	/// cuts the hair and starts ZoomOut.
	/// </summary>
	public override void HandleSlice (bool skipFinnSlice)
	{
		if (canWarp)
		{
			StartCoroutine(Warp());
			
			if (!skipFinnSlice)
				finnReference.SliceAnimMaybe();
		}
		
		if (hairCanBeCut)
		{
			// Cleared at once so repeated slices during ZoomOut's one-second wait start only one
			// ZoomOut.
			hairCanBeCut = false;
			StartCoroutine(ZoomOut());
		}
	}

	// Update is called once per frame
	void Update () {
		// While a Button holds Ash vulnerable he stays where he is.
		if (vulnerable)
			return;
		
		if (moving)
		{
			// Keeps local x and z and sets local y so Ash sits positionYOffset above the camera's
			// height, measured from the parent.
			Vector3 wantedPosition = new Vector3(
				transform.localPosition.x, Camera.main.transform.position.y - transform.parent.position.y + positionYOffset, transform.localPosition.z);
			
			// Closes a fraction of the gap each frame; moveSpeed 0.3 at 60 frames per second is
			// about 0.5% per frame, so Ash trails fast camera moves.
			transform.localPosition = Vector3.Lerp(transform.localPosition, wantedPosition, Time.deltaTime * currentStage.moveSpeed);
		}
	}
	
	/// <summary>
	/// The branch depends on the current stage index: 0 starts the intro, the last index ends the
	/// fight, and any other index pauses two seconds and moves to the next stage.
	/// </summary>
	public IEnumerator TakeDamage()
	{
		// The break sound was started by name in AttackLoop, so it can be stopped by name; its
		// looping clip is stopped separately.
		StopCoroutine("BreakSound");
		SoundPlayer.StopLoop(finnReference.transform, sounds.pauseLoop);
		canWarp = false;
		
		StartCoroutine(GiveFinnJunk());
		
		if (System.Array.IndexOf(stages, currentStage) >= stages.Length-1)
		{
			// Stops AttackLoop, warps and pending volleys so nothing acts during the death
			// sequence.
			StopAllCoroutines();
			StartCoroutine(Die());
			musicPlayer.clip = winMusic;
			musicPlayer.Play();
		}
		else if (System.Array.IndexOf(stages, currentStage) == 0)
		{
			StartCoroutine(StartDelayed());
		}
		else
		{
			SoundPlayer.CreateSourceAtPoint(sounds.damage, finnReference.transform, false, 1,1);
			amp.invulnerable = true;
			musicPlayer.Stop();
			// During this pause the amp ignores hits and canWarp stays false until the next stage
			// is running.
			yield return new WaitForSeconds(2);
			currentStage = stages[System.Array.IndexOf(stages, currentStage) + 1];
			musicPlayer.clip = currentStage.music;
			musicPlayer.Play();
			wind.gameObject.SetActiveRecursively(true);
			amp.On();
			wind.SetPower(currentStage.blowPower, currentStage.maxBlowSpeed);
			mover.speed = currentStage.ascendSpeed;
			StartCoroutine(AttackLoop());
			amp.invulnerable = false;
			canWarp = true;
			moving = true;
		}
	}
	
	/// <summary>
	/// Saves the rescue state, stops music and Finn, clears the level around endGamePlatform,
	/// slides Ash to deathPos, plays the death animation and outro, optionally waits for the hair
	/// slash, flies Ash off and loads the next menu.
	/// </summary>
	public IEnumerator Die()
	{
		GUIHandler.Instance.CountupShowing = true;
		GUIHandler.Instance.GameIsRunning = false;
		DialogContainer.skipDialog = false;
		SettingsContainer.SetGuestRescuedState(42, 1);
		PersistantData.Instance.SetData(PersistantData.Save.RescuedGuest,
											   SettingsContainer.GuestsRescuedString());
		PersistantData.Instance.Write();
		SoundPlayer.CreateSourceAtPoint(sounds.death, finnReference.transform, false, 1,1);
		musicPlayer.Stop();
		finnReference.LockMovement();
		amp.StartCoroutine(amp.Die());
		ClearLevel();
		// The camera box is parented to Finn's controller so it follows him once the surrounding
		// level is removed.
		GameObject.Find("CamBox").transform.parent = finnReference.charControllerRef.transform;
		
		finnReference.HasInput = false;
		Vector3 startPos = transform.position;
		if (finnReference.charControllerRef.transform.position.x > deathPos.position.x)
			finnReference.currentlyFacing = 1;
		else
			finnReference.currentlyFacing = -1;
		finnReference.animHolder.SetDirection(finnReference.currentlyFacing);
		// The slide to deathPos lasts one Death clip length, with t/length running from 0 to 1,
		// and the clip plays only after it.
		for (float t = 0; t <= anim["Death"].length; t += Time.deltaTime)
		{
			transform.position = Vector3.Lerp(startPos, deathPos.position, t/anim["Death"].length);
			yield return 0;
		}
		anim.Play("Death");
		yield return new WaitForSeconds(anim["Death"].length);
		yield return outroDialog.StartCoroutine(outroDialog.DialogPlayer());
		GUIHandler.Instance.GameIsRunning = false;
		
		finnReference.LockMovement();
		anim.Play("DeathLoop");
		
		// With requireHairSlash the camera zooms in, and the sequence waits until a slice runs
		// ZoomOut, which clears ashStillHasHair.
		if (requireHairSlash)
		{
			yield return StartCoroutine(ZoomIn());
			while (ashStillHasHair)
			{
				yield return null;
			}
			yield return outroDialog.StartCoroutine(outroDialog2.DialogPlayer());
			GUIHandler.Instance.GameIsRunning = false;
		}
		
		// Ash flies right at 40 units per second for 4 seconds, about 160 units, before loot is
		// counted.
		float escapeTime = 4;
		float moveSpeed = 40;
		for (float t = 0; t < escapeTime; t += Time.deltaTime)
		{
			transform.position += new Vector3(moveSpeed * Time.deltaTime,0,0);
			yield return null;
		}
		
		// Needs an EndLevelTrigger in the scene; the cast result is used directly.
		yield return StartCoroutine(((EndLevelTrigger)FindObjectOfType(typeof(EndLevelTrigger))).CountLoot());
		
		GUIHandler.Instance.TriggerFadeOut();
		if (GUIHandler.Instance.ToBlacksmith)
			GUIHandler.Instance.TriggerWaitAndLoad("BlacksmithMenu");
		else
			GUIHandler.Instance.TriggerWaitAndLoad("MapMenu");
	}
	
	bool hairCanBeCut;
	public bool requireHairSlash;
	public Collider hairCollider;
	
	/// <summary>
	/// Over 0.5 seconds, moves the camera to 20 units above Ash and shrinks its size to a seventh,
	/// with follow off and only the hair collider active, then slows time to 0.3.
	/// </summary>
	IEnumerator ZoomIn()
	{
		hairCanBeCut = true;
		canWarp = false;
		Camera cam = Camera.main;
		CamFollow camFollow = cam.GetComponent<CamFollow>();
		float duration = 0.5f;
		Vector3 startPos = cam.transform.position;
		float startSize = cam.orthographicSize;
		
		camFollow.enabled = false;
		
		hairCollider.enabled = true;
		// Ash's own collider is off so slices reach the hair collider.
		collider.enabled = false;
		
		for (float t = 0; t < duration; t += Time.deltaTime)
		{
			cam.transform.position = Vector3.Lerp(startPos, new Vector3(transform.position.x, transform.position.y + 20, startPos.z), t/duration);
			cam.orthographicSize = Mathf.Lerp(startSize, startSize/7, t/duration);
			yield return 0;
		}
		
		// Set after the loop so the zoom runs at normal speed; ZoomOut restores 1.
		Time.timeScale = 0.3f;
	}
	IEnumerator ZoomOut()
	{
		// Time scale is restored first, so the wait below lasts one normal second.
		Time.timeScale = 1;
		yield return new WaitForSeconds(1);
		
		hairCollider.enabled = false;
		hairCanBeCut = false;
		ashStillHasHair = false;
		Camera cam = Camera.main;
		CamFollow camFollow = cam.GetComponent<CamFollow>();
		float duration = 0.5f;
		float startSize = cam.orthographicSize;
		
		camFollow.enabled = true;
		
		for (float t = 0; t < duration; t += Time.deltaTime)
		{
			// Multiplying by 7 undoes ZoomIn's division: a size of 70 goes to 10 and back to 70.
			cam.orthographicSize = Mathf.Lerp(startSize, startSize*7, t/duration);
			yield return 0;
		}
	}
	
	/// <summary>
	/// Deactivates solid BoxCollider objects around endGamePlatform so the death scene plays on an
	/// empty stage.
	/// </summary>
	void ClearLevel()
	{
		Bounds bounds = endGamePlatform.collider.bounds;
		// Expand adds to the total size, so the box grows 150 units above and 150 below the
		// platform.
		bounds.Expand(new Vector3(0,300,0));
		foreach (BoxCollider col in FindObjectsOfType(typeof(BoxCollider)))
		{
			if (col.bounds.Intersects(bounds))
			{
				// An EndlessLevelTrigger here means the area repeats at its teleportDiff offset;
				// solid colliders in that copy are cleared too, leaving triggers.
				if (col.GetComponent<EndlessLevelTrigger>())
				{
					Bounds otherBounds = bounds;
					otherBounds.center += (Vector3)col.GetComponent<EndlessLevelTrigger>().teleportDiff;
					foreach (BoxCollider other in FindObjectsOfType(typeof(BoxCollider)))
					{
						if (other.bounds.Intersects(otherBounds) && !other.GetComponent<EndlessLevelTrigger>() && !other.isTrigger)
						{
							other.gameObject.SetActiveRecursively(false);
						}
					}
				}
				else if (!col.isTrigger && col.gameObject != endGamePlatform)
				{
					col.gameObject.SetActiveRecursively(false);
				}
			}
		}
	}
	
	/// <summary>
	/// With hurtFinnOnContact off, Finn touching Ash makes him warp instead.
	/// </summary>
	public override void OnTriggerEnter (Collider other)
	{
		if (other.tag == "Player")
		{
			StartCoroutine(Warp());
		}
	}
	
	bool isWarping;
	public float positionYOffset;
	bool ashStillHasHair = true;
	
	/// <summary>
	/// Hides Ash for 0.3 seconds, moves him, fires one shot while ascending, and resumes movement
	/// after two seconds unless another warp started meanwhile.
	/// </summary>
	IEnumerator Warp()
	{
		isWarping = true;
		
		disappearParticles.transform.position = transform.position;
		disappearParticles.Play();
		
		canWarp = false;
		moving = false;
		
		float warpX = UnityEngine.Random.Range(0.5f, 1f)*80;
		warpX = 80;
		// Away from startX, Ash returns to it; at startX he jumps to local x -60 when Finn is left
		// of him and 100 otherwise.
		if (transform.position.x != startX)
		{
			warpX = startX - transform.parent.position.x;
		}
		else
		{
			if (finnReference.transform.position.x < transform.position.x)
				warpX = -warpX;
			warpX += 20;
		}
		
		transform.localPosition = new Vector3(warpX, transform.localPosition.y, 0);

		yield return new WaitForSeconds(0.3f);
		
		transform.localPosition = new Vector3(warpX, transform.localPosition.y, 0);
		
		appearParticles.transform.position = transform.position;
		appearParticles.Play();
		
		canWarp = true;
		
		// The speaker follows Ash's side of startX.
		if (transform.position.x == startX)
			currentSpeaker = middleSpeaker;
		else if (transform.position.x < startX)
			currentSpeaker = leftSpeaker;
		else
			currentSpeaker = rightSpeaker;
		
		// mover.speed is 0 before the fight and during breaks, so warps then fire nothing.
		if (mover.speed != 0)
			StartCoroutine(FireShot(true, 1));
		
		SoundPlayer.CreateSourceAtPoint(sounds.warpLaugh, finnReference.transform, false, 1,1);
		isWarping = false;
		// If another Warp starts within these two seconds, this one exits without setting moving
		// and leaves that to the newer warp.
		float t = 0;
		while (t < 2)
		{
			if (isWarping)
				yield break;
			yield return 0;
			t += Time.deltaTime;
		}
		moving = true;
	}
	
	/// <summary>
	/// Ash's central world x; Warp and StartDelayed position him against it.
	/// </summary>
	float startX = 110;
	
	/// <summary>
	/// Parks Ash at local x 2000, out of view, for 0.3 seconds, then places him at pos and waits
	/// one more second.
	/// </summary>
	IEnumerator WarpTo(Vector3 pos)
	{
		disappearParticles.transform.position = transform.position;
		disappearParticles.Play();
		
		canWarp = false;
		moving = false;
		
		transform.localPosition = new Vector3(2000, transform.localPosition.y, 0);

		yield return new WaitForSeconds(0.3f);
		
		transform.position = pos;
		
		appearParticles.transform.position = transform.position;
		appearParticles.Play();
		
		canWarp = true;
		
		yield return new WaitForSeconds(1);
	}
	
	/// <summary>
	/// Repeats solo and break phases until stopped: for soloLength seconds it fires volleys back to
	/// back, then halts ascent, wind and amp for breakLength seconds with the break sound, then
	/// resumes them.
	/// </summary>
	IEnumerator AttackLoop()
	{
		yield return new WaitForSeconds(2);
		while(true)
		{
			anim.Play("PlayLoop");
			// Speed grows with the stage index: index 1 gives 0.5 + 0.25 + 1 = 1.75, index 2 gives
			// 2.0.
			anim["PlayLoop"].speed = 0.5f + 0.25f*System.Array.IndexOf(stages, currentStage) + 1;
			float soloStartTime = Time.time;
			while (Time.time < soloStartTime + currentStage.soloLength)
			{
				// Waits out warps so shots use the speaker chosen at the new position.
				while (isWarping)
				{
					yield return null;
				}
				// Each volley finishes before the time check, so a solo can overrun soloLength by
				// up to one volley.
				yield return StartCoroutine(FireShot(true, currentStage.numberOfShots));
			}
			mover.speed = 0;
			wind.gameObject.SetActiveRecursively(false);
			amp.Off();
			moving = false;
			anim.Play("CheerLoop");
			
			StartCoroutine("BreakSound");
			float t = 0;
			while (t < currentStage.breakLength)
			{
				yield return 0;
				t += Time.deltaTime;
			}
			StopCoroutine("BreakSound");
			SoundPlayer.StopLoop(finnReference.transform, sounds.pauseLoop);
			moving = true;
			mover.speed = currentStage.ascendSpeed;
			wind.gameObject.SetActiveRecursively(true);
			amp.On();
			yield return 0;
		}
	}
	
	/// <summary>
	/// Plays the pause clip once, then loops pauseLoop until AttackLoop or TakeDamage stops it by
	/// clip.
	/// </summary>
	IEnumerator BreakSound()
	{
		SoundPlayer.CreateSourceAtPoint(sounds.pause, finnReference.transform, false, 1,1);
		yield return new WaitForSeconds(sounds.pause.length);
		SoundPlayer.CreateSourceAtPoint(sounds.pauseLoop, finnReference.transform, true, 1,1);
	}
	
	/// <summary>
	/// Tints Ash red, plays the attack sound and, after 0.2 seconds, fires numberOfShots
	/// projectiles from currentSpeaker, timeBetweenShots apart, then restores white.
	/// </summary>
	IEnumerator FireShot(bool targetFinn, int numberOfShots)
	{
		renderer.material.color = Color.red;
		SoundPlayer.CreateSourceAtPoint(sounds.attack, finnReference.transform, false, 1,1);
		yield return new WaitForSeconds(0.2f);
		for (int i = 0; i < numberOfShots; i++)
		{
			// Aims 30 units above Finn's controller, or just below Ash when targetFinn is false.
			Vector3 direction = targetFinn ? finnReference.charControllerRef.transform.position + Vector3.up*30 : transform.position + Vector3.down;
			ShotsHandler.Instance.FireProjectile(currentSpeaker.transform.position, direction);
			yield return new WaitForSeconds(currentStage.timeBetweenShots);
		}
		renderer.material.color = Color.white;
	}
	
	/// <summary>
	/// Called by a Button when its wind is cut: unless the amp is invulnerable, freezes Ash by
	/// stopping every coroutine, including AttackLoop, warps and volleys.
	/// </summary>
	public void GetVulnerable(Button button)
	{
		if (amp.invulnerable)
			return;
		activeButton = button;
		vulnerable = true;
		StopAllCoroutines();
		// A Warp stopped midway would leave isWarping true and stall AttackLoop's shots.
		isWarping = false;
	}
	
	/// <summary>
	/// Called by a Button when it turns back on; unless the amp is invulnerable, restarts
	/// AttackLoop from its two-second delay.
	/// </summary>
	public void GetInvulnerable()
	{
		if (!vulnerable)
			return;
		vulnerable = false;
		if (amp.invulnerable)
			return;
		moving = true;
		StartCoroutine(AttackLoop());
	}
}
