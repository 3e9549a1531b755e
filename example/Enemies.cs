/*
 * Builds enemy setups in code for the levels and tests: each factory makes GameObjects through
 * Build, adds the behaviour component and fills its fields. Most enemies sit in an EnemyGroup made
 * by Group, whose trigger object points back at that group. Enemy gives a body its layer, trigger
 * box and kinematic Rigidbody, and Looks then adds the Normal and Sliced children and the junk the
 * enemy is worth. One<T> chains these for a single enemy and runs a caller's setup after Looks.
 * Ghost, Log, Hand, the Hydra and Tower build their own roots without Group.
 */
using UnityEngine;

// The enemy groups the levels and tests place: each a group, its trigger and its enemies.
public static class Enemies
{
	/// <summary>
	/// Puts the trigger 60 units left of the group at the same height, as a trigger box
	/// triggerWidth wide and 200 high; Group("Group1", 200, 40) gets its trigger at x 140. Later
	/// code finds that trigger either by its name, name + "Trigger", or by its enemyGroup field.
	/// </summary>
	public static EnemyGroup Group(string name, float x, float y, float triggerWidth = 120)
	{
		GameObject go = Build.Obj(name, null, x, y);
		EnemyGroup group = go.AddComponent<EnemyGroup>();
		GameObject trigger = Build.Obj(name + "Trigger", null, x - 60, y);
		Build.Box(trigger, triggerWidth, 200, true);
		// The trigger's enemyGroup field is what One<T> compares against when it looks for this
		// trigger to move it.
		Build.Add<EnemyGroupTrigger>(trigger, t => t.enemyGroup = group);
		return group;
	}

	// An enemy's look: its normal and sliced sprites; the collider slicing finds is on the enemy itself.
	public static GameObject Enemy(string name, Transform parent, float x, float y, string layer = "Destroyable", float size = 16)
	{
		// The body gets a square trigger box of the given size and a kinematic Rigidbody without
		// gravity, so physics forces neither drop nor push it. The layer defaults to
		// "Destroyable"; the Hydra passes "SliceOnly".
		GameObject go = Build.Obj(name, parent, x, y);
		go.layer = LayerMask.NameToLayer(layer);
		Build.Box(go, size, size, true);
		Build.Add<Rigidbody>(go, r => { r.isKinematic = true; r.useGravity = false; });
		return go;
	}

	/// <summary>
	/// Candy and diamonds both default to 1, and passing 0 makes an enemy worth none of that kind.
	/// Code that parents parts under e.normal, as LumpClouds, BombKnight and RobotPogo do, has to
	/// run after this call, because normal only exists once it returns.
	/// </summary>
	public static void Looks(EnemyScript e, int candy = 1, int diamonds = 1)
	{
		e.normal = Build.Obj("Normal", e.transform);
		e.sliced = Build.Obj("Sliced", e.transform);
		Build.Anim(e.sliced, false, "Sliced 1", 0.5f, "Sliced 2", 0.5f);
		e.junkValue.candy = candy;
		e.junkValue.diamonds = diamonds;
	}

	/// <summary>
	/// The group starts in HangingHard and always holds exactly two bats.
	/// </summary>
	public static EnemyGroup StaticGroup(string name, float x, float y)
	{
		EnemyGroup group = Group(name, x, y);
		group.activationState = EnemyState.HangingHard;
		// The array size and the loop bound are both 2, so changing the bat count means changing
		// both values.
		group.enemies = new EnemyScript[2];
		for (int i = 0; i < 2; i++)
		{
			// Bats stand at local x 0 and 30 under the group, so they move with it.
			GameObject go = Enemy("Bat" + i, group.transform, 30 * i, 0);
			StaticAttackBehaviour e = go.AddComponent<StaticAttackBehaviour>();
			group.enemies[i] = e;
			Looks(e);
			// Only the first bat is flagged useAsGroupData.
			e.specializedDataHolder.useAsGroupData = i == 0;
			e.specializedDataHolder.waitToStart = 0.5f;
			e.specializedDataHolder.waitToStartDiff = 0.5f;
			e.specializedDataHolder.chargeTime = 0.5f;
			e.specializedDataHolder.chargeLength = 10;
			e.specializedDataHolder.attackTime = 1f;
		}
		return group;
	}

	// A row of bouncers that die at one slice, hanging where they are until the group wakes.
	public static EnemyGroup Bouncers(string name, float x, float y, int count, float triggerX)
	{
		EnemyGroup group = Group(name, x, y);
		// With zero group gravity the bouncers stay where they are placed. A caller can overwrite
		// groupGravity on the returned group afterwards.
		group.groupGravity = Vector3.zero;
		// The trigger is looked up by name after Group has made it, then moved from its default
		// spot to triggerX.
		GameObject.Find(name + "Trigger").transform.position = new Vector3(triggerX, y, 0);
		for (int i = 0; i < count; i++)
		{
			// Bouncers are placed 20 apart; with count 3 they sit at local x 0, 20 and 40, and
			// with count 0 the group has no bouncers.
			BounceBehaviour b = Enemy("Bouncer" + i, group.transform, 20 * i, 0).AddComponent<BounceBehaviour>();
			// Each bouncer is worth one candy and no diamonds.
			Looks(b, 1, 0);
			b.specializedDataHolder.useAsGroupData = i == 0;
			b.specializedDataHolder.dieImmediately = true;
		}
		return group;
	}

	// Lump clouds Finn can stand on: slicing one breaks it and its neighbours, and it grows back later.
	public static EnemyGroup LumpClouds(string name, float x, float y, int count, float triggerX)
	{
		EnemyGroup group = Group(name, x, y);
		GameObject.Find(name + "Trigger").transform.position = new Vector3(triggerX, y, 0);
		for (int i = 0; i < count; i++)
		{
			GameObject go = Build.Obj("Cloud" + i, group.transform, 20 * i, 0);
			go.layer = LumpLayer;
			// The trigger sphere belongs to the cloud object itself. Finn stands on the separate
			// solid block added below.
			Build.Add<SphereCollider>(go, c => { c.radius = 12; c.isTrigger = true; });
			Build.Add<Rigidbody>(go, r => { r.isKinematic = true; r.useGravity = false; });
			LumpCloud cloud = go.AddComponent<LumpCloud>();
			Looks(cloud, 0, 0);
			// Level.Block makes a solid on the Collision layer at the world origin.
			GameObject top = Level.Block("CloudTop" + i, 0, 0, 20, 6);
			top.transform.parent = cloud.normal.transform;
			// Zeroing the local position after reparenting puts the block on the cloud's centre;
			// done in the other order, it would stay 20 * i units away from its cloud.
			top.transform.localPosition = Vector3.zero;
			cloud.physicalCollider = top.collider;
			cloud.sprite = Build.Obj("CloudSprite", go.transform);
			cloud.idleAnimation = new AnimationClip("CloudIdle", 1f);
			cloud.growAnimation = new AnimationClip("CloudGrow", 1f);
			Animation anim = cloud.sprite.AddComponent<Animation>();
			anim.AddClip(cloud.idleAnimation, "CloudIdle");
			// Both clips are registered under the same names they were created with.
			anim.AddClip(cloud.growAnimation, "CloudGrow");
			cloud.data.growBackTime = 2f;
			// Only the first cloud is marked as a regrower.
			cloud.regrower = i == 0;
		}
		return group;
	}

	/// <summary>
	/// Looked up again on each read, with no cached value.
	/// </summary>
	static int LumpLayer { get { return LayerMask.NameToLayer("LumpClouds"); } }

	// A group of one enemy of a kind, made by the setup given, its trigger around triggerX.
	public static T One<T>(string name, float x, float y, float triggerX, System.Action<T> setup = null, string layer = "Destroyable", float size = 16) where T : EnemyScript
	{
		// The group takes the name with "Group" appended, so the enemy itself keeps the plain
		// name.
		EnemyGroup group = Group(name + "Group", x, y);
		// The trigger is matched by group reference rather than by name. The search walks every
		// EnemyGroupTrigger in the scene.
		foreach (EnemyGroupTrigger t in Object.FindObjectsOfType(typeof(EnemyGroupTrigger)))
			if (t.enemyGroup == group)
				t.transform.position = new Vector3(triggerX, y, 0);
		// The enemy sits at the group's origin, and the size and layer are passed through to
		// Enemy.
		T e = Enemy(name, group.transform, 0, 0, layer, size).AddComponent<T>();
		Looks(e);
		e.DataHolder.useAsGroupData = true;
		// A null setup leaves the enemy with only the defaults from Enemy and Looks. The setup
		// runs after Looks, so it can use e.normal and e.sliced.
		if (setup != null)
			setup(e);
		return e;
	}

	public static AvoidBehaviour Avoider(float x, float y, float triggerX)
	{
		return One<AvoidBehaviour>("Avoider", x, y, triggerX, a =>
		{
			a.data.speed = 40; a.data.activeTime = 4; a.data.escapeVector = new Vector3(0.5f, 0.5f, 0); a.data.detectRadius = 40; a.data.randomSpeed = 0.2f; a.data.maxSpeed = 3;
			// This drag acts on the Rigidbody that Enemy added.
			a.rigidbody.drag = 1;
		});
	}

	public static Tumbleweed Tumbleweed(float x, float y, float triggerX)
	{
		// Its touch box reaches past its controller, so that it meets Finn before it bounces off him.
		Tumbleweed t = One<Tumbleweed>("Tumbleweed", x, y, triggerX, w =>
		{
			w.data.startSpeed = 60; w.data.gravity = -150; w.data.canBeKnocked = true; w.data.knockPower = 1; w.data.maxKnockSpeed = 200;
		}, "Destroyable", 24);
		// The controller is added after One returns. Its 16-unit width against the 24-unit box
		// leaves the box 4 units past the controller on each side.
		Build.Add<CharacterController>(t.gameObject, c => { c.radius = 8; c.height = 16; });
		return t;
	}

	public static BombKnight BombKnight(float x, float y, float triggerX)
	{
		BombKnight knight = One<BombKnight>("BombKnight", x, y, triggerX, k =>
		{
			k.data.timeBeforeFirstBomb = 0.5f; k.data.timeToReload = 1f; k.data.throwPower = new Vector2(-60, 120);
			// His arm is part of his look, so that the bomb in it goes when he does.
			k.arm = Build.Obj("Arm", k.normal.transform, -10, 10).transform;
			AnimationClip throwClip = new AnimationClip("BombKnight_Throw", 0.5f);
			// The event calls ThrowBomb 0.3 seconds into the 0.5-second throw clip.
			throwClip.AddEvent(new AnimationEvent { time = 0.3f, functionName = "ThrowBomb" });
			Animation anim = Build.Anim(k.normal, false, "BombKnight_Idle", 1f);
			// The throw clip joins the idle clip on the Animation of k.normal, under its own name.
			anim.AddClip(throwClip, throwClip.name);
		});
		// The bomb is built after One returns because it needs knight.arm, which the setup
		// assigns. Parenting it to the arm ties it to the arm.
		GameObject bombObject = Build.Obj("Bomb", knight.arm);
		// Unity gravity is off; the bomb instead carries its own gravity value, set to 150 below.
		Build.Add<Rigidbody>(bombObject, r => r.useGravity = false);
		Bomb bomb = bombObject.AddComponent<Bomb>();
		Looks(bomb, 0, 0);
		// The Destroyable layer and the 8 by 8 trigger go on the bomb's normal child, not on its
		// root.
		bomb.normal.layer = LayerMask.NameToLayer("Destroyable");
		Build.Box(bomb.normal, 8, 8, true);
		bomb.gravity = 150;
		bomb.explosion = Build.Obj("Explosion", bombObject.transform);
		// The explosion is a 40 by 40 trigger with a Hurter, much larger than the bomb's own box.
		Build.Box(bomb.explosion, 40, 40, true);
		bomb.explosion.AddComponent<Hurter>();
		bomb.firePosition = Build.Obj("FirePosition", bombObject.transform).transform;
		bomb.fires = new Fire[2];
		// Builds two fires, each a 10 by 10 trigger with a looping clip and a 2-second burn time.
		for (int i = 0; i < 2; i++)
		{
			GameObject fire = Build.Obj("Fire" + i, bombObject.transform);
			Build.Box(fire, 10, 10, true);
			bomb.fires[i] = Build.Add<Fire>(fire, f => { f.sounds.fireLoop = Build.Clip("FireLoop", 1f); f.burnTime = 2f; });
		}
		knight.myBomb = bomb;
		return knight;
	}

	// A robot on a pogo leg: hops, fires from its foot, and falls and explodes when its leg is cut.
	public static RobotPogo RobotPogo(float x, float y, float triggerX)
	{
		return One<RobotPogo>("RobotPogo", x, y, triggerX, r =>
		{
			// This undoes the kinematic setting from Enemy so the body can move under physics.
			// Unity gravity stays off, and the robot's own gravity field is set to 300.
			r.rigidbody.isKinematic = false;
			r.rigidbody.useGravity = false;
			// One animation goes on the root and another on normal.
			Build.Anim(r.gameObject, false, "RoboShoot", 0.6f);
			Build.Anim(r.normal, false, "RoboBounce", 0.3f);
			// The leg hangs 12 below the body on the SliceOnly layer, and the foot hangs 6 below
			// the leg, 18 below the body in total.
			GameObject leg = Build.Obj("Leg", r.transform, 0, -12);
			leg.layer = LayerMask.NameToLayer("SliceOnly");
			Build.Box(leg, 6, 8, true);
			GameObject foot = Build.Obj("Foot", leg.transform, 0, -6);
			foot.layer = LayerMask.NameToLayer("Shielded");
			// Unlike the other boxes here, the foot's box is made without the trigger flag.
			Build.Box(foot, 10, 4);
			GameObject damage = Build.Obj("FootDamage", foot.transform);
			// The 12 by 6 damage box reaches 1 unit past the 10 by 4 foot on every side.
			Build.Box(damage, 12, 6, true);
			damage.AddComponent<Hurter>();
			r.leg = leg.transform;
			r.foot = foot.transform;
			r.footDamage = damage.collider;
			r.legSlice = Build.Obj("LegSlice", r.transform);
			r.bounceHeight = 150;
			r.gravity = 300;
			r.bounceLength = 30;
		});
	}

	// A ghost asleep in the air: a slice wakes it, and it rises and dives at Finn.
	public static SleepingBehaviour Ghost(float x, float y)
	{
		// The ghost has no group and no trigger, and with Looks(ghost, 0, 0) it is worth no junk.
		GameObject go = Enemy("Ghost", null, x, y);
		SleepingBehaviour ghost = go.AddComponent<SleepingBehaviour>();
		Looks(ghost, 0, 0);
		Build.Anim(ghost.normal, false, "Ghost_Idle", 1f, "Ghost_Shake", 0.5f);
		ghost.data.riseTime = 1; ghost.data.riseHeight = 30; ghost.data.attackSpeed = 150;
		return ghost;
	}

	public static Spider Spider(float x, float y, float triggerX)
	{
		return One<Spider>("Spider", x, y, triggerX, s =>
		{
			s.fallTime = 1; s.riseTime = 2;
			s.sounds.grabFinn = Build.Clip("SpiderGrab", 1f);
			s.sounds.nearKillLoop = Build.Clip("NearKill", 1f);
			// The thread sits 50 units above the spider.
			s.thread = Build.Obj("Thread", s.transform, 0, 50).transform;
			Build.Anim(s.normal, false, "Spider_Start", 0.5f, "Spider_Grab", 0.5f);
		});
	}

	// A laser turret: it fires when the group wakes; a hit on its metal shell stops it for a moment.
	public static StaticLaser LaserTurret(float x, float y, float triggerX)
	{
		return One<StaticLaser>("Turret", x, y, triggerX, t =>
		{
			t.onDefault = true;
			// Sets the turret's xCurve from Build.Curve(0, 0, 2, 20).
			t.xCurve = Build.Curve(0, 0, 2, 20);
			Build.Anim(t.normal, false, "Turret_Idle", 1f);
			// The shell sits at z -5 on the Shielded layer. Its 18-unit box reaches 1 unit past
			// the 16-unit body on each side.
			GameObject shell = Build.Obj("Shell", t.transform, 0, 0, -5);
			shell.layer = LayerMask.NameToLayer("Shielded");
			Build.Box(shell, 18, 18, true);
		});
	}

	public static PathingBehaviour Pather(float x, float y, float triggerX)
	{
		PathingBehaviour p = One<PathingBehaviour>("Pather", x, y, triggerX, e =>
		{
			e.closed = Build.Obj("Closed", e.transform);
			e.specializedDataHolder.moveTime = 1;
			// Both path ends are loose scene objects, not children of the enemy. The path runs
			// from the spawn point to 60 units above it.
			e.specializedDataHolder.fromPos = Build.Obj("PathStart", null, x, y).transform;
			e.specializedDataHolder.toPos = Build.Obj("PathEnd", null, x, y + 60).transform;
		});
		// The parent is the group because Enemy placed the body under group.transform. Setting
		// Active here, after One, overrides the group's earlier state.
		p.transform.parent.GetComponent<EnemyGroup>().activationState = EnemyState.Active;
		return p;
	}

	public static FollowRotateAttackBehaviour Spinner(float x, float y, float triggerX)
	{
		FollowRotateAttackBehaviour f = One<FollowRotateAttackBehaviour>("Spinner", x, y, triggerX, e =>
		{
			e.closed = Build.Obj("Closed", e.transform);
			e.specializedDataHolder.moveTime = 0.5f; e.specializedDataHolder.rotationSize = 20; e.specializedDataHolder.rotationTime = 1;
			e.specializedDataHolder.attackTime = 0.5f; e.specializedDataHolder.numberOfShots = 2;
		});
		// Reaches the group through the parent, as Pather does, and also gives it a camera offset.
		f.transform.parent.GetComponent<EnemyGroup>().activationState = EnemyState.Active;
		f.transform.parent.GetComponent<EnemyGroup>().followCamOffset = new Vector3(60, 40, 100);
		return f;
	}

	public static FollowAttackBehaviour Diver(float x, float y, float triggerX)
	{
		FollowAttackBehaviour f = One<FollowAttackBehaviour>("Diver", x, y, triggerX, e =>
		{
			e.specializedDataHolder.moveTime = 0.5f; e.specializedDataHolder.chargeLength = 10; e.specializedDataHolder.chargeTime = 0.3f; e.specializedDataHolder.attackTime = 0.5f;
		});
		// Sets only the camera offset; the activation state is left as Group made it.
		f.transform.parent.GetComponent<EnemyGroup>().followCamOffset = new Vector3(60, 40, 0);
		return f;
	}

	// A log standing on its end: a slice drops it, and while it falls it crushes what is under it; it comes to lie low enough to jump over.
	public static LogBehaviour Log(float x, float y)
	{
		// Uses a 12-unit Destroyable body with no group and no Looks.
		GameObject go = Enemy("Log", null, x, y, "Destroyable", 12);
		LogBehaviour log = go.AddComponent<LogBehaviour>();
		GameObject body = Build.Obj("LogBody", go.transform);
		// The 10 by 40 solid moves into body, so it travels with it.
		GameObject solid = Level.Block("LogSolid", 0, 0, 10, 40);
		solid.transform.parent = body.transform;
		solid.transform.localPosition = Vector3.zero;
		GameObject crush = Build.Obj("LogHurter", body.transform);
		// The 14 by 44 crush box reaches 2 units past the solid on each side.
		Build.Box(crush, 14, 44, true);
		Hurter hurter = crush.AddComponent<Hurter>();
		hurter.killsBigGame = true;
		log.collision = solid.collider;
		log.hurter = crush.collider;
		// The body child, carrying both the solid and the crush box, is the moving target, not the
		// log's root.
		log.specializedDataHolder.targetToMove = body.transform;
		// The resting point is a loose scene object 40 right of and 30 below the spawn point,
		// reached over 0.5 seconds.
		log.specializedDataHolder.targetPosition = Build.Obj("LogDown", null, x + 40, y - 30).transform;
		log.specializedDataHolder.movingTime = 0.5f;
		return log;
	}

	public static HandBehaviour Hand(float x, float y)
	{
		GameObject go = Enemy("Hand", null, x, y);
		HandBehaviour hand = go.AddComponent<HandBehaviour>();
		Looks(hand);
		return hand;
	}

	// The Hydra, a big enemy of a level: its heads fire lasers; a cut head grows back with another; once all have grown it falls and dies.
	public static HydraGroup Hydra(float x, float y)
	{
		// A 30-unit SliceOnly body with a non-kinematic Rigidbody and Unity gravity off; the
		// group's own gravity is set to 200.
		GameObject body = Enemy("Hydra", null, x, y, "SliceOnly", 30);
		body.rigidbody.isKinematic = false;
		body.rigidbody.useGravity = false;
		GameObject head = Build.Obj("HydraHead", body.transform, 40, 0);
		HydraHead headScript = Build.Add<HydraHead>(head, h =>
		{
			h.normal = Build.Obj("HeadNormal", head.transform);
			Build.Anim(h.normal, false, "HydraHeadGrow", 0.5f);
			// The neck is part of the head's look, so that a hidden head has none.
			GameObject neck = Build.Obj("Neck", h.normal.transform, 10, 0);
			// The neck is a Destroyable trigger, and h.neck takes the value Build.Box returns.
			neck.layer = LayerMask.NameToLayer("Destroyable");
			h.neck = Build.Box(neck, 16, 16, true);
			h.sliced = Build.Obj("HeadSliced", head.transform);
			Build.Anim(h.sliced, false, "HeadSliced 1", 0.5f);
			h.slicedNeck = Build.Obj("SlicedNeck", head.transform).transform;
			h.head = Build.Obj("Mouth", head.transform, 20, 0).transform;
			h.timeFromFullRegrowToLaser = 0.5f;
			h.gravity = 450;
		});
		return Build.Add<HydraGroup>(body, g =>
		{
			g.normal = Build.Obj("BodyNormal", body.transform);
			g.maxHeads = 4;
			g.startHeads = 2;
			// The one head built above serves as headExample. The group starts with 2 heads and
			// allows at most 4.
			g.headExample = headScript;
			g.timeUntouchedBeforeRegrow = 1f;
			g.spinSpeed = 20;
			g.gravity = 200;
		});
	}

	// A tower of parts that walks and fires from its cannons; a sliced part is replaced by a new one.
	public static EnemyTower Tower(float x, float y, float triggerX)
	{
		// Both part kinds are built first as prefabs through Build.Prefab, so the tower can hold
		// them as examples.
		EnemyTowerPart standard = TowerPart("TowerPart", false);
		EnemyTowerPart cannon = TowerPart("TowerCannon", true);
		GameObject go = Build.Obj("Tower", null, x, y);
		// The tower root uses the GroundOnly layer and carries a CharacterController of radius 10,
		// which charControl points to below.
		go.layer = LayerMask.NameToLayer("GroundOnly");
		Build.Add<CharacterController>(go, c => c.radius = 10);
		EnemyTower tower = Build.Add<EnemyTower>(go, t =>
		{
			// The cannons array has two entries, true then false.
			t.cannons = new[] { true, false };
			t.height = 20;
			t.standardExample = standard;
			t.cannonExample = cannon;
			t.deathAnimation = new AnimationClip("TowerDeath", 0.5f);
			t.fireTime = 1;
			t.charControl = go.GetComponent<CharacterController>();
		});
		Build.Anim(go, false, "TowerFire", 0.3f, "TowerWobble", 0.3f);
		GameObject trigger = Build.Obj("TowerTrigger", null, triggerX, y);
		Build.Box(trigger, 120, 200, true);
		// The trigger points straight at the tower, so an EnemyTower must be assignable to
		// enemyGroup. It stands at triggerX, not at the 60-unit offset Group uses.
		Build.Add<EnemyGroupTrigger>(trigger, g => g.enemyGroup = tower);
		return tower;
	}

	static EnemyTowerPart TowerPart(string name, bool cannon)
	{
		// The part is built at the origin with an 18-unit Destroyable box and then turned into a
		// prefab.
		GameObject go = Build.Prefab(Enemy(name, null, 0, 0, "Destroyable", 18));
		EnemyTowerPart part = go.AddComponent<EnemyTowerPart>();
		// Each part is worth one candy and no diamonds, and its mouth sits 10 units to the left.
		Looks(part, 1, 0);
		Build.Anim(part.normal, false, "TowerPartGrow", 0.2f, "TowerPartRise", 0.2f, "TowerIdleCannon", 1f, "Tower_IdleNormal", 1f);
		part.cannon = cannon;
		part.mouth = Build.Obj("Mouth", go.transform, -10, 0).transform;
		return part;
	}
}
