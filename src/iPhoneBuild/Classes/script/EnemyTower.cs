/*
 * Runs a walking stack of sliceable blocks that patrols back and forth, fires its cannon blocks on
 * a timer and replaces each sliced block with a spare. Start builds the stack from the cannons
 * flags and creates two spares per stacked block, one standard and one cannon, all parented to the
 * tower. After TriggerEntry waits out the start delay and activates the blocks, Update handles
 * firing, movement, per-block updates, swapping through KillPart and restacking each frame. The
 * tower dies once only cannon blocks remain or FellOutOfWorld is set, and Restart rebuilds the
 * stack and pools from the tower's children.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyTower : EnemyGroup {
	
	[Serializable]
	public class Sounds {
		public AudioClip death;
	}
	public Sounds sounds;

    /// <summary>
    /// One flag per stacked block, top first; true makes a cannon block. With 4 entries and height
    /// 25 the controller is 100 tall and centred at 50.
    /// </summary>
    public bool[] cannons;
    public float height = 25;
	public float walkRange = 150;
    private float walkSpeed = 10;

    public bool LaserFired { get; set; } 
    public bool FellOutOfWorld { get; set; } 

    [HideInInspector]
    public List<EnemyTowerPart> parts;

	private bool cannonNext = true;
    [HideInInspector]
    public Queue<EnemyTowerPart> standardPool;
    [HideInInspector]
    public Queue<EnemyTowerPart> cannonPool;

    private Vector3 startPos;
    public EnemyTowerPart standardExample;
    public EnemyTowerPart cannonExample;
    public AnimationClip deathAnimation;
	private Animation anima;

	private float fireTimer;
	public float fireTime;

	private bool dying;

    private List<EnemyTowerPart> originalParts;

    private bool groupIsAttacking = false;

    private FinnMovement finn;

    // The tower is controlled by a character controller
    [HideInInspector]
    public List<EnemyTowerPart> startParts;
    public CharacterController charControl;
    /// <summary>
    /// Downward speed: it grows by 2 each frame the tower moves and is reset when the tower touches
    /// ground.
    /// </summary>
    private float gravity = 0;

	void Start () {
		anima = animation;
        FellOutOfWorld = false;
        LaserFired = false;
        charControl.height = cannons.Length * height;
        charControl.center = new Vector3(0, cannons.Length * height / 2, 0);
		
		// Set up startparts.
		startPos = transform.position;
        startParts = new List<EnemyTowerPart>();
		for (int i = 0; i < cannons.Length; i++) {
			bool cannon = cannons[i];
			EnemyTowerPart part = null;
			if (cannon) {
				part = Instantiate(cannonExample) as EnemyTowerPart;
			} else {
				part = Instantiate(standardExample) as EnemyTowerPart;
			}
			startParts.Add(part);
			part.transform.parent = transform;
			// Block 0 sits highest: with 4 blocks and height 25 the local y values are 100, 75, 50
			// and 25, and each lower block is pushed 0.2 further along z.
			part.transform.localPosition = new Vector3(0, (cannons.Length-i) * height, i * 0.2f);
            part.Group = this;
		}
        enemies = startParts.ToArray();
        ControlledStart();

		fireTimer = fireTime;

		// Set up the pools
		parts.AddRange(startParts);
		cannonPool = new Queue<EnemyTowerPart>();
		standardPool = new Queue<EnemyTowerPart>();
		// Pool size comes from parts.Count, so each pool starts with one spare per stacked block;
		// spares stay hidden with colliders off until KillPart takes them.
		for (int i = 0; i < parts.Count; i++) {
			standardPool.Enqueue(Instantiate(standardExample) as EnemyTowerPart);
			cannonPool.Enqueue(Instantiate(cannonExample) as EnemyTowerPart);
		}
		foreach (EnemyTowerPart part in standardPool) {
			part.ControlledStart();
			part.normal.SetActiveRecursively(false);
			part.sliced.SetActiveRecursively(false);
			part.transform.parent = transform;
            part.Group = this;
            part.collider.enabled = false;
		}
		foreach (EnemyTowerPart part in cannonPool) {
			part.ControlledStart();
			part.normal.SetActiveRecursively(false);
			part.sliced.SetActiveRecursively(false);
			part.transform.parent = transform;
            part.Group = this;
            part.collider.enabled = false;
		}

        // Reset
        foreach (EnemyTowerPart part in parts) {
			part.ControlledStart();
            part.Group = this;
			part.transform.localRotation = Quaternion.identity;
		}

        finn = FinnMovement.Instance;
	}

    // Try not using the player at all.
    public override IEnumerator TriggerEntry(Transform player)
    {
        yield return new WaitForSeconds(startDelay);

        foreach (EnemyTowerPart part in parts)
        {
            part.StartBehaviour(finn.transform, parts[0].data, 0);
        }
        groupIsAttacking = true;
    }

	void Update () {
		if (dying) {
			return;
		}

        if (groupIsAttacking)
        {
            // Do firing mechanic
            fireTimer -= Time.deltaTime;
            if (fireTimer <= 0)
            {
                StartCoroutine(FireShots());
                fireTimer = fireTime;
            }

            // Move tower
            gravity += 2;
            // Only x and y change. The returned flags drive both the ground check and the wall
            // turn below.
            CollisionFlags c = charControl.Move(new Vector3(walkSpeed, -gravity, 0) * Time.deltaTime);
            if ((c & CollisionFlags.CollidedBelow) != CollisionFlags.None)
            {
                gravity = 0;
            }

            // Update parts
            for (int i = parts.Count - 1; i >= 0; i--)
            {
                parts[i].ControlledUpdate();
                // Iterating backwards keeps this safe: KillPart removes the block at i and appends
                // its replacement, so earlier indices stay valid and the new block waits until
                // next frame. A block counts as killed once its normal object is inactive.
                if (!parts[i].normal.active)
                {
                    KillPart(parts[i]);
                }
            }

            // Arrange parts
            for (int i = 0; i < parts.Count; i++)
            {
                // Restacks from list order, y = (Count-1-i)*height: with 4 blocks and height 25
                // this gives 75, 50, 25 and 0, so the newest appended block is at the bottom.
                parts[i].transform.localPosition = new Vector3(0, -i * height + parts.Count * height - height, i * 0.2f);
            }

            // Die if neccesary
            if (AllPartsAreCannons() || FellOutOfWorld)
            {
                dying = true;
                StopAllCoroutines();
                StartCoroutine(Die());
            }

            // Turn around at the ends of the walk range or when hitting a wall
            if (transform.position.x < startPos.x - walkRange/2)
            {
                walkSpeed = Mathf.Abs(walkSpeed);
            }
            else if (transform.position.x > startPos.x + walkRange/2)
            {
                walkSpeed = -Mathf.Abs(walkSpeed);
            }
            else if ((c & CollisionFlags.CollidedSides) != CollisionFlags.None)
            {
                walkSpeed = -walkSpeed;
            }
        }
	}

	private IEnumerator FireShots() {
		// Animate
		anima.Play("TowerFire");
		yield return new WaitForSeconds(anima["TowerFire"].length);
		
		foreach (EnemyTowerPart part in parts) {
			part.FireShot();
		}
		anima.Play("TowerWobble");
	}

	public void KillPart(EnemyTowerPart part) {
		// Animate parts
		for (int i = parts.IndexOf(part); i < parts.Count; i++) {
			Animation anim = parts[i].normal.animation;
			anim.transform.localScale = Vector3.one;
			anim.Play("TowerPartRise");
		}
		
		// Swap parts
		parts.Remove(part);
		// Spare types alternate through cannonNext, starting with a cannon. Each kill takes one
		// spare and returns the removed block to its own type's pool, so the total number of
		// spares stays the same while the split between the pools shifts.
		EnemyTowerPart newPart = cannonNext ? cannonPool.Dequeue() : standardPool.Dequeue();
		cannonNext = !cannonNext;
		parts.Add(newPart);

		newPart.transform.localRotation = Quaternion.identity;
        newPart.ControlledStart();
		newPart.StartBehaviour(finn.transform, newPart.data, 0);
        (part.cannon ? cannonPool : standardPool).Enqueue(part);
	}
	
	private bool AllPartsAreCannons() {
		foreach (EnemyTowerPart part in parts) {
			if (!part.cannon) {
				return false;
			}
		}
		return true;
	}

	public IEnumerator Die() {
		// Disable hurting
		foreach (EnemyTowerPart part in parts) {
			part.HurtFinnOnContact = false;
			part.collider.enabled = false;
		}
		
		// Falling out of the world takes precedence. The no-laser award needs LaserFired false,
		// which a cannon's FireLaser would have set, and at least 4 configured blocks.
		if (FellOutOfWorld) {
			if (GameCenterHandler.Instance) {
				string achievementId = GameCenterHandler.Instance.GetAchievementId(AchievementList.destroyFlyingTower);
				GameCenterHandler.Instance.ReportProgress(achievementId, 100);
				Debug.LogWarning("ACHIEVEMENT: " + achievementId);
			} else {
				Debug.LogWarning("No GameCenter object found.");
			}
		} else if (!LaserFired && cannons.Length >= 4) {
			if (GameCenterHandler.Instance) {
				string achievementId = GameCenterHandler.Instance.GetAchievementId(AchievementList.towerNoLaser);
				GameCenterHandler.Instance.ReportProgress(achievementId, 100);
				Debug.LogWarning("ACHIEVEMENT: " + achievementId);
			} else {
				Debug.LogWarning("No GameCenter object found.");
			}
		}

		SoundPlayer.CreateSourceAtPoint(sounds.death, transform);
		
		// Slice
		anima.clip = deathAnimation;
		anima.Play();
		// Blocks switch to their sliced forms only after the death clip ends; their colliders stay
		// off from the start of Die.
		yield return new WaitForSeconds(anima.clip.length);
		
		foreach (EnemyTowerPart part in parts) {
			part.HurtFinnOnContact = true;
			part.normal.SetActiveRecursively(false);
			part.sliced.SetActiveRecursively(true);
			part.sliced.transform.rotation = Quaternion.identity;
		}
	}
	
	public override void Restart () {
        base.Restart();
		
		LaserFired = false;
		FellOutOfWorld = false;
		groupIsAttacking = false;
		dying = false;
		anima.Stop();
		StopAllCoroutines();
		
		//Reposition
		transform.position = startPos;
		transform.rotation = Quaternion.identity;
		
		//Repopulate parts
		parts = new List<EnemyTowerPart>();
		parts.AddRange(startParts);
		
		//Reset pools
		cannonPool = new Queue<EnemyTowerPart>();
		standardPool = new Queue<EnemyTowerPart>();
		// Every EnemyTowerPart child that is not in the start stack becomes a hidden spare, sorted
		// by its cannon flag. Start blocks get their colliders back and regrow through
		// ControlledStart.
		foreach (EnemyTowerPart part in GetComponentsInChildren(typeof(EnemyTowerPart))) {
			if (!parts.Contains(part)) {
				if (part.cannon) {
					cannonPool.Enqueue(part);
				} else {
					standardPool.Enqueue(part);
				}
				part.normal.SetActiveRecursively(false);
				part.sliced.SetActiveRecursively(false);
				part.collider.enabled = false;
			} else {
				part.collider.enabled = true;
				part.ControlledStart();
			}
		}
	}
}
