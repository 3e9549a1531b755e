/*
 * Drives one of two linked boss enemies. Each instance keeps the other as clone, and both share a
 * static hit count, lemon-throw counter and dying flag. Update counts down a cooldown and, when it
 * runs out, starts the charged sound-wave attack or the lemon throw. Each attack, when done, hands
 * the next style and cooldown to itself or the clone, depending on hits. A touch from the other
 * boss runs DealDamage, which advances the shared LemongrabSettings stage; the third hit runs the
 * ending of dialog, loot count and scene load. Nothing happens in Update until ControlledStart has
 * run.
 */
using UnityEngine;
using System.Collections;

public class EarlOfLemongrab : EnemyScript {

    [System.Serializable]
    public class Sounds
    {
        public AudioClip lemonAttack;
        public AudioClip damaged;
        public AudioClip micAttack;

        public AudioClip death;
    }
    public Sounds sounds;

    public class LemongrabData : EnemyData
    {
    }

    public LemongrabData data = new LemongrabData();


    private EarlOfLemongrab clone; //Pointer to the other Lemongrab
    public GameObject swordPivot;
    public GameObject sword;

    private bool isMoving;
    private bool aiming;

    /// <summary>
    /// None starts no attack when the cooldown expires, because the switch in Update has no case
    /// for it.
    /// </summary>
    public enum AttackStyle { SoundSword, LemonThrow, None }
    [HideInInspector]
    public float moveSpeed;
    [HideInInspector]
    public float chargeTime;
    public float attackPauseTime = 1;
    [HideInInspector]
    public int lemonsPerBatch = 3;
    [HideInInspector]
    public float lemonSpeed;
    [HideInInspector]
    public float cooldown = 20;

    public GameObject soundWave;
    public GameObject rockShot;
    public float soundWaveSpeed;
    private Vector3 soundWaveVelocity;
    bool soundWaveMoving;

    /// <summary>
    /// Static, so both bosses read and advance one count. It runs from 0 to 3 and doubles as the
    /// index into LemongrabSettings.stages.
    /// </summary>
    private static int hits = 0;

    private float lemonPause;


    private LemongrabSettings settings;

    public Animation anim;
    private bool started;

    /// <summary>
    /// Static count of lemon throws since the last sword handover, compared against the stage's
    /// lemonAttacksBeforeSword. Sword attacks and damage reset it.
    /// </summary>
    static int placeInAttackLoop = 0;

    public AttackStyle attackStyle;
    CapsuleCollider coll;
    public bool dieImmediately;
    /// <summary>
    /// Static, so setting it on the final hit freezes Update and DealDamage for both bosses.
    /// </summary>
    static bool dying;
    public override EnemyData DataHolder { get { return data; } }

    void Start()
    {
        // The collider stays off until ControlledStart, so contacts before the fight do not count
        // as hits.
        coll = normal.GetComponent<CapsuleCollider>();
        coll.enabled = false;

    }

    public override void ControlledStart()
    {
        // Both bosses run this reset. Doing it twice is harmless because every value is set to the
        // same start state.
        hits = 0;
        dying = false;
        placeInAttackLoop = 0;
        StartMoving();

        settings = LemongrabSettings.Instance;

        finnReference = (FinnMovement)FindObjectOfType(typeof(FinnMovement));

        soundWave.SetActiveRecursively(false);
        // Detaching the wave lets it travel in world space, independent of the boss's later
        // movement and rotation.
        soundWave.transform.parent = null;
        settings.currentStage = settings.stages[0];
        AdaptToNewStage();

        if (attackStyle == AttackStyle.None)
        {
            // Storing moveSpeed 0 keeps later StartMoving() calls still. AdaptToNewStage then uses
            // Mathf.Sign(0), which is 1, so this boss moves upward at the stage speed.
            StartMoving(0);
            StopMoving();
        }
        else
        {
            // The first attack comes after half the stage's lemon cooldown. For example,
            // lemonCooldown 6 starts the first attack after 3 seconds.
            cooldown = settings.currentStage.lemonCooldown / 2;
        }

        //Giving a pointer to the other Lemongrab
        foreach (EarlOfLemongrab lemongrab in (EarlOfLemongrab[])FindObjectsOfType(typeof(EarlOfLemongrab)))
        {
            if (lemongrab != this)
            {
                // With exactly two bosses this is the other one. With more, the last one found
                // wins.
                clone = lemongrab;
            }
        }

        started = true;
        coll.enabled = true;
    }

    void Update()
    {
        if (!started || dying) return;

        //Start attack if we can
        if(cooldown > 0)
        {
            cooldown -= Time.deltaTime;
            if(cooldown <= 0)
            {
                switch (attackStyle)
                {
                    case AttackStyle.SoundSword:
                        StartCoroutine(Attack());
                        break;
                    case AttackStyle.LemonThrow:
                        StartCoroutine(ThrowLemons());
                        break;
                }
            }
        }

        //Keep in view region
        if (transform.position.y > Camera.main.transform.position.y + Camera.main.orthographicSize - 30f)
        {
            rigidbody.velocity = new Vector3(0, -settings.currentStage.moveSpeed, 0);
        }
        if (transform.position.y < Camera.main.transform.position.y - Camera.main.orthographicSize + 30f)
        {
            rigidbody.velocity = new Vector3(0, settings.currentStage.moveSpeed, 0);
        }
        if (!anim.isPlaying)
        {
            anim.Play("LemonIdleFly");
        }
        //Aim
        if (aiming)
        {
            // A mirrored boss (localScale.x not 1) points its right axis away from the player, so
            // its flipped sprite still faces the player.
            if (transform.localScale.x == 1)
            {
                transform.right = (finnReference.charControllerRef.transform.position - transform.position);
            }
            else
            {
                transform.right = (transform.position - finnReference.charControllerRef.transform.position);
            }
        }

        if (soundWaveMoving)
        {
            soundWave.transform.position += soundWaveVelocity * Time.deltaTime;
            soundWave.transform.right = soundWaveVelocity;
            // The wave is switched off once its collider leaves the camera bounds.
            if (!Helper.CameraBounds().Intersects(soundWave.collider.bounds))
            {
                soundWaveMoving = false;
                soundWave.SetActiveRecursively(false);
            }
        }
    }

    public override void OnTriggerEnter(Collider other)
    {
        // Player contact hurts the player and cancels any wave in flight.
        if (other.tag == "Player")
        {
            finnReference.TakeDamage(transform.position, 1);
            soundWave.SetActiveRecursively(false);
            soundWaveMoving = false;
        }

        // A collider that belongs to an EarlOfLemongrab, but is not a direct child of this boss,
        // counts as a hit. Both bosses' coroutines are stopped first, so no attack resumes and
        // overwrites the state that DealDamage sets.
        if (Helper.FindComponentInParents(typeof(EarlOfLemongrab), other.transform) as EarlOfLemongrab != null)
        {
            if (other.transform.parent != transform && !dying)
            {
                StopAllCoroutines();
                clone.StopAllCoroutines();
                aiming = clone.aiming = false;
                transform.rotation = clone.transform.rotation = Quaternion.identity;
                StartCoroutine(DealDamage());
                soundWave.SetActiveRecursively(false);
                soundWaveMoving = false;
            }
        }
    }

    /// <summary>
    /// hits is read before it is incremented: at 0 or 1 the clone plays the hit reaction, and at 2
    /// both bosses play the death. After damagePause the new hit count picks the next phase.
    /// </summary>
    public IEnumerator DealDamage()
    {
        if (dying)
        {
            yield break;
        }
        if (dieImmediately)
        {
            // Forcing 2 makes this hit take the final branch.
            hits = 2;
        }
        StopMoving();
        clone.StopMoving();
        placeInAttackLoop = 0;
        if (hits < 2)
        {
            clone.anim.Play("LemonHit");

            SoundPlayer.CreateSourceAtPoint(sounds.damaged, transform, false, 1, 1);
        }
        else
        {

            clone.anim.Play("LemonDeath");
            anim.Play("LemonDeath");

            SoundPlayer.CreateSourceAtPoint(sounds.death, transform, false, 1, 1);

            StartCoroutine(GiveFinnJunk());
        }
        // The clone always runs GiveFinnJunk, and this boss runs it too on the final hit.
        clone.StartCoroutine(clone.GiveFinnJunk());

        yield return new WaitForSeconds(settings.currentStage.damagePause);

        hits++;
        // If there are fewer stages than hits+1, the current stage stays as it is.
        if (hits < LemongrabSettings.Instance.stages.Length)
            settings.currentStage = LemongrabSettings.Instance.stages[hits];

        // The win music plays only on the third hit.
        settings.UpdateMusic(hits == 3);

        switch (hits)
        {
            case 1:
                // Phase after one hit: this boss throws lemons and the clone idles. Both take the
                // new stage's values.
                StartMoving(settings.currentStage.moveSpeed);
                attackStyle = AttackStyle.LemonThrow;
                clone.attackStyle = AttackStyle.None;
                cooldown = settings.currentStage.lemonCooldown;
                AdaptToNewStage();
                clone.AdaptToNewStage();
                break;
            // Phase after two hits: both bosses throw lemons after a full lemon cooldown.
            case 2:
                clone.attackStyle = AttackStyle.LemonThrow;
                clone.cooldown = settings.currentStage.lemonCooldown;
                attackStyle = AttackStyle.LemonThrow;
                cooldown = settings.currentStage.lemonCooldown;
                AdaptToNewStage();
                clone.AdaptToNewStage();
                break;
            case 3:
                dying = true;

                //Fadeout UI, turn off, change to parallax, add dives to count
                GUIHandler.Instance.GameIsRunning = false;
                GUIHandler.Instance.CountupShowing = true;
                // Records the rescued guest and writes it to persistent data before the two-second
                // wait.
                SettingsContainer.SetGuestRescuedState(43, 1);

                PersistantData.Instance.SetData(PersistantData.Save.RescuedGuest, SettingsContainer.GuestsRescuedString());
                PersistantData.Instance.Write();
                yield return new WaitForSeconds(2);
                DialogContainer.skipDialog = false;

                // Turns off the skydive trigger's framing colliders and the trigger itself, and
                // stops the player's skydive and the parallax layers.
                SkydiveTrigger skyTrigger = (SkydiveTrigger)FindObjectOfType(typeof(SkydiveTrigger));
                foreach(Collider c in skyTrigger.framing)
                {
                    c.enabled = false;
                }
                skyTrigger.gameObject.SetActiveRecursively(false);

                CamFollow cam = (CamFollow)FindObjectOfType(typeof(CamFollow));
                cam.fixedY = false;
                cam.targetOffset.y = -20f;
                finnReference.EndSkydive();
                LoopingParallax[] parallaxes = (LoopingParallax[])FindObjectsOfType(typeof(LoopingParallax));
                foreach (LoopingParallax p in parallaxes)
                {
                    p.enabled = false;
                }
                soundWave.SetActiveRecursively(false);
                rockShot.SetActiveRecursively(false);
                clone.soundWave.SetActiveRecursively(false);
                clone.rockShot.SetActiveRecursively(false);
                // Parks both bosses at y -120 with their rotation cleared, then plays the dead
                // idle animation.
                Vector3 deadPosition = transform.position;                
                deadPosition.y = -120;
                transform.position = deadPosition;
                transform.rotation = Quaternion.identity;
                
                deadPosition = clone.transform.position;
                deadPosition.y = -120;
                clone.transform.position = deadPosition;
                clone.transform.rotation = Quaternion.identity;

                anim.Play("LemonDeadIdle");
                clone.anim.Play("LemonDeadIdle");


                // Waits for the end dialog, then for the loot count, then fades out and loads the
                // chosen menu scene.
                yield return StartCoroutine(settings.endDialog.DialogPlayer());

                GUIHandler.Instance.GameIsRunning = false;
                yield return StartCoroutine(((EndLevelTrigger)FindObjectOfType(typeof(EndLevelTrigger))).CountLoot());
                GUIHandler.Instance.TriggerFadeOut();

                if (GUIHandler.Instance.ToBlacksmith)
                {
                    GUIHandler.Instance.TriggerWaitAndLoad("BlacksmithMenu");
                    break;
                }
                else
                {
                    GUIHandler.Instance.TriggerWaitAndLoad("MapMenu");
                    break;
                }
        }

    }

    /// <summary>
    /// Sequence: stop, aim at the player for chargeTime while Update rotates the boss, hold still
    /// for attackPauseTime, play the shot animation, fire after 0.5 seconds, then pause. After that
    /// the next attack is handed over.
    /// </summary>
    public IEnumerator Attack()
    {
        //Stop And Charge attack
        StopMoving();
        aiming = true;
        anim.Play("LemonCharge");
        yield return new WaitForSeconds(chargeTime);
        aiming = false;

        yield return new WaitForSeconds(attackPauseTime);

        anim.Play("LemonShoot");
        yield return new WaitForSeconds(.5f);
        FireSoundWave();
        yield return new WaitForSeconds(settings.currentStage.pauseAfterAttack);
        placeInAttackLoop = 0;
        // At 0 or 1 hits the clone takes over with lemons and this boss idles. At 2 hits this boss
        // switches to lemons itself and the clone keeps its own style.
        switch (hits)
        {
            case 0:
                clone.attackStyle = AttackStyle.LemonThrow;
                clone.cooldown = settings.currentStage.lemonCooldown;
                attackStyle = AttackStyle.None;
                break;
            case 1:
                clone.attackStyle = AttackStyle.LemonThrow;
                clone.cooldown = settings.currentStage.lemonCooldown;
                attackStyle = AttackStyle.None;
                break;
            case 2:
                attackStyle = AttackStyle.LemonThrow;
                cooldown = settings.currentStage.lemonCooldown;
                break;
        }

        //Restart normal movement
        StartMoving();
        // Clears the tilt left over from aiming.
        transform.rotation = Quaternion.identity;
    }
    /// <summary>
    /// After 0.8 seconds of throw animation, rockShot rises for 2 seconds at (50 × localScale.x,
    /// 150) units per second, about 300 units up. A batch of pooled lemons then falls from above
    /// the camera toward the player.
    /// </summary>
    public IEnumerator ThrowLemons()
    {
        //Stop and Throw Lemons
        StopMoving();
        anim.Play("LemonThrow");
        yield return new WaitForSeconds(.8f);
        SoundPlayer.CreateSourceAtPoint(sounds.lemonAttack, transform, false, 1, 1);
        rockShot.transform.position = transform.position + Vector3.up * 20;

        float t = 0;
        while(t < 2f)
        {
            rockShot.transform.position += new Vector3(50 * transform.localScale.x, 150, 0) * Time.deltaTime;
            yield return null;
            t += Time.deltaTime;
        }

        for (int j = 0; j < lemonsPerBatch; j++)
        {
            // The pool dequeues a lemon, and Queue.Dequeue throws when the queue is empty. A batch
            // therefore fails if more than the pooled number of lemons are active at once.
            Lemon lemon = LemonHandler.Instance.AssignLemon();
            lemon.LemonSpawned();
            // attackSpeed must be set before SetRandomPosition, which reads it to build the
            // velocity.
            lemon.attackSpeed = lemonSpeed;
            lemon.SetRandomPosition();
        }
        placeInAttackLoop++;
        // Only exact equality triggers the handover, so a lemonAttacksBeforeSword of 0 or less
        // never switches to the sword.
        if (placeInAttackLoop == settings.currentStage.lemonAttacksBeforeSword)
        {
            switch (hits)
            {
                case 0:
                    clone.attackStyle = AttackStyle.SoundSword;
                    clone.cooldown = settings.currentStage.swordCooldown;
                    attackStyle = AttackStyle.None;
                    break;
                case 1:
                    clone.attackStyle = AttackStyle.SoundSword;
                    clone.cooldown = settings.currentStage.swordCooldown;
                    attackStyle = AttackStyle.None;
                    break;
                // At two hits both bosses switch to the sword, each after swordCooldown.
                case 2:
                    attackStyle = AttackStyle.SoundSword;
                    clone.attackStyle = AttackStyle.SoundSword;
                    clone.cooldown = settings.currentStage.swordCooldown;
                    cooldown = settings.currentStage.swordCooldown;
                    break;
            }
        }
        else
        {
            // Otherwise this boss throws again after another lemonCooldown.
            cooldown = settings.currentStage.lemonCooldown;
        }
        //Restart normal movement
        StartMoving();
    }

    /// <summary>
    /// Copies the current stage's values into this boss and keeps its direction of travel. For
    /// example, a moveSpeed of -10 with a stage speed of 15 becomes -15.
    /// </summary>
    public void AdaptToNewStage()
    {
        lemonSpeed = settings.currentStage.lemonSpeed;
        lemonsPerBatch = settings.currentStage.lemonsPerAttack;
        StartMoving(settings.currentStage.moveSpeed * Mathf.Sign(moveSpeed));
        chargeTime = settings.currentStage.chargeTime;
        lemonPause = settings.currentStage.lemonPause;
    }

    /// <summary>
    /// The wave starts 15 units along the boss's up axis. Its velocity follows the sword's right
    /// axis at the moment of firing, mirrored by localScale.x, and stays fixed for the rest of its
    /// flight.
    /// </summary>
    public void FireSoundWave()
    {
        //Aim at Point where Lemongrab faces at the moment of firing
        SoundPlayer.CreateSourceAtPoint(sounds.micAttack, transform, false, 1, 1);
        soundWave.SetActiveRecursively(true);
        soundWave.transform.position = transform.position + transform.up * 15;
        
        soundWaveMoving = true;
        soundWaveVelocity = sword.transform.right * soundWaveSpeed * transform.localScale.x;
    }

    /// <summary>
    /// Resumes vertical travel at the stored moveSpeed, including its sign.
    /// </summary>
    public void StartMoving()
    {
        isMoving = true;
        rigidbody.velocity = new Vector3(0, moveSpeed, 0);
    }
    public void StartMoving(float speed)
    {
        isMoving = true;
        moveSpeed = speed;
        rigidbody.velocity = new Vector3(0, speed, 0);
    }
    /// <summary>
    /// moveSpeed is kept, so StartMoving() can resume the same motion later.
    /// </summary>
    public void StopMoving()
    {
        isMoving = false;
        rigidbody.velocity = Vector3.zero;
    }
}
