/*
 * Builds four boss fights out of scene objects. Each public method first calls Arena to get Finn,
 * the shared level parts, a ground block, two side walls and an end trigger. It then creates the
 * boss's objects and fills their fields through Build.Add setup callbacks, so every field is set
 * before the method goes on. Objects that point at each other are linked once both exist, as the
 * amplifier and Ash are. Positions are local to the parent when one is given and world coordinates
 * otherwise.
 */
using UnityEngine;

// The boss fights, each on a floor of its own with Finn, the HUD and the loot count at the end.
public static class Bosses
{
	// The arena's ground has its top at floor; Finn starts at finnY.
	static GUIHandler Arena(float width, float height, float finnY = 20, float floor = 0)
	{
		// Finn has to be built before Common, because Common finds the camera that Level.Finn
		// creates by its name.
		FinnMovement finn = Level.Finn(0, finnY);
		// The camera box spans the arena's full width and height, with its centre 20 below the
		// arena's middle. For Ash (width 400, height 300, floor 0) that gives a centre y of 0 +
		// 150 - 20 = 130.
		GUIHandler hud = Level.Common(finn, 0, finnY, new Bounds(new Vector3(0, floor + height / 2 - 20, 0), new Vector3(width, height, 1000)));
		// A 20-high box centred 10 below floor runs from floor - 20 to floor, so its top sits
		// exactly at floor.
		Level.Block("Ground", 0, floor - 10, width, 20);
		// Each wall is centred at floor + height / 2 with the arena's height, so it runs from
		// floor up to floor + height at x = ±width / 2.
		Level.Block("WallLeft", -width / 2, floor + height / 2, 20, height);
		Level.Block("WallRight", width / 2, floor + height / 2, 20, height);
		EndLevelTrigger end = Build.Obj("LevelEnd").AddComponent<EndLevelTrigger>();
		end.sounds.scoring = Build.Clip("Scoring", 1f);
		return hud;
	}

	// Ash's tower: hitting his amplifier starts the fight and moves it on a stage; the last hit beats him.
	public static void Ash()
	{
		// This uses the defaults: Finn at y 20 and the ground's top at y 0.
		Arena(400, 300);
		Menus.MusicPlayer("BossMusic", false);
		// Ash is parented to this holder, so the MoveUpwards on the holder carries Ash along with
		// it.
		GameObject holder = Build.Obj("AshHolder", null, 0, 0);
		MoveUpwards mover = holder.AddComponent<MoveUpwards>();
		GameObject ashObject = Enemies.Enemy("Ash", holder.transform, 110, 80, "Destroyable", 30);
		ashObject.AddComponent<MeshRenderer>();
		GameObject amp = Enemies.Enemy("Amplifier", null, -120, 15, "Destroyable", 24);
		// The on and broken visuals are children of the amplifier, so they move and deactivate
		// together with it.
		Amplifier amplifier = Build.Add<Amplifier>(amp, a => { a.onVisual = Build.Obj("AmpOn", amp.transform); a.sliced = Build.Obj("AmpBroken", amp.transform); });
		GameObject wind = Build.Obj("Wind");
		Fan fan = wind.AddComponent<Fan>();
		Ash ash = Build.Add<Ash>(ashObject, a =>
		{
			a.wind = fan;
			a.mover = mover;
			a.amp = amplifier;
			a.anim = Build.Anim(ashObject, false, "Death", 1f, "DeathLoop", 1f, "PlayLoop", 2f, "CheerLoop", 2f);
			a.deathPos = Build.Obj("AshDeathPosition", null, 60, 20).transform;
			a.disappearParticles = Build.Obj("Disappear", ashObject.transform).AddComponent<ParticleSystem>();
			a.appearParticles = Build.Obj("Appear", ashObject.transform).AddComponent<ParticleSystem>();
			a.musicPlayer = Build.Obj("AshMusic").AddComponent<AudioSource>();
			a.musicPlayer.playOnAwake = false;
			a.winMusic = Build.Clip("WinMusic", 10);
			a.leftSpeaker = Build.Obj("LeftSpeaker", null, -150, 120);
			a.rightSpeaker = Build.Obj("RightSpeaker", null, 150, 120);
			a.middleSpeaker = Build.Obj("MiddleSpeaker", null, 0, 140);
			a.endGamePlatform = Level.Block("EndPlatform", 0, -10, 400, 4);
			a.introDialog = Menus.Dialog("AshIntro", null, "Finn! You broke my amp!");
			a.introDialog2 = Menus.Dialog("AshIntro2", null, "Now feel the music!");
			a.outroDialog = Menus.Dialog("AshOutro", null, "Noooo!");
			a.outroDialog2 = Menus.Dialog("AshOutro2", null, "My hair!");
			// The hair box starts disabled and has to be switched on at runtime before it can
			// register anything.
			a.hairCollider = Build.Box(Build.Obj("Hair", ashObject.transform, 0, 20), 10, 10, true);
			a.hairCollider.enabled = false;
			a.positionYOffset = 40;
			a.sounds.warpLaugh = Build.Clip("WarpLaugh", 0.5f);
			a.sounds.death = Build.Clip("AshDeath", 1f);
			a.sounds.appear = Build.Clip("AshAppear", 0.5f);
			a.sounds.attack = Build.Clip("AshAttack", 0.3f);
			a.sounds.damage = Build.Clip("AshDamage", 0.5f);
			a.sounds.pause = Build.Clip("AshPause", 0.5f);
			a.sounds.pauseLoop = Build.Clip("AshPauseLoop", 1f);
			// The stages are listed in play order. Intro has 0 shots, 0 blow power and 0 ascend
			// speed, and only the later two stages blow and ascend.
			a.stages = new[] { Stage("Intro", 0, 0, 0), Stage("Verse", 3, 300, 20), Stage("Chorus", 4, 320, 25) };
			a.junkValue.candy = 5;
			a.junkValue.metal = 3;
		});
		// The amplifier only exists before Ash does, so its link back to Ash is set here, after
		// Ash is built.
		amplifier.ash = ash;
		// The wind button hangs up the tower: Finn glides up to it on Ash's wind, and dropping below its zone turns it back on.
		GameObject button = Enemies.Enemy("WindButton", null, 150, 150, "Destroyable", 16);
		Build.Add<Button>(button, b =>
		{
			b.ash = ash;
			// A 100 by 10 trigger centred at (150, 55), directly below the button at (150, 150).
			b.zone = Build.Box(Build.Obj("WindButtonZone", null, 150, 55), 100, 10, true);
			b.wind = Build.Obj("ButtonWind", button.transform);
			// The ceiling runs from y 280 to 300, which closes the top of the 300-high arena.
			b.ceiling = Level.Block("Ceiling", 0, 290, 400, 20);
			// This marker sits at y 400, above the arena's ceiling.
			b.nextButtonCeiling = Build.Obj("NextCeiling", null, 150, 400);
		});
	}

	/// <summary>
	/// Every stage shares the same shot timing, blow cap, solo and break lengths and move speed;
	/// only shots, blow power and ascend speed differ. The music clip is named "Ash" plus the stage
	/// name, for example "AshVerse", and is 20 long.
	/// </summary>
	static Ash.AshSettings Stage(string name, int shots, float blowPower, float ascendSpeed)
	{
		return new Ash.AshSettings { name = name, numberOfShots = shots, timeBetweenShots = 0.3f, timeBetweenSalves = 1f, blowPower = blowPower, maxBlowSpeed = 40, soloLength = 4, breakLength = 2, ascendSpeed = ascendSpeed, music = Build.Clip("Ash" + name, 20), moveSpeed = 0.3f };
	}

	// The Ice King's bus: ice attacks and penguins; a penguin knocked into the king drops his barrier,
	// and slicing his drums takes his health stage by stage; then the princess's frozen guest ends the level.
	public static void IceKing()
	{
		// The floor is where the princess comes to rest (IceKingSettings.SpawnPrincess).
		Arena(600, 300, -115, -135);
		// The boss root sits on the floor (y -135). The cube and the king are placed relative to
		// it: the cube at world y -85 and the king at y -65.
		GameObject boss = Build.Obj("IceBoss", null, 120, -135);
		GameObject bus = Build.Obj("IceBussBoss", boss.transform);
		Animation carAnim = Build.Anim(bus, false, "IdleBuss", 1f, "DoorOpen", 1.5f);
		GameObject cube = Build.Obj("IceCube", boss.transform, 0, 50);
		cube.layer = Level.Layer("Collision");
		// The cube is solid and on the Collision layer, unlike the king's trigger boxes.
		Build.Box(cube, 80, 10);
		GameObject holder = Build.Obj("KingHolder", boss.transform, 0, 70);
		GameObject kingObject = Build.Obj("IceKing", holder.transform);
		Build.Box(kingObject, 30, 30, true);
		Build.Add<Rigidbody>(kingObject, r => { r.isKinematic = true; r.useGravity = false; });
		// The barrier is a child of the king and is twice his size (60 against 30), so it covers
		// him and moves with him.
		GameObject barrier = Build.Obj("Barrier", kingObject.transform, 0, 0, -5);
		barrier.layer = Level.Layer("Shielded");
		Build.Box(barrier, 60, 60, true);
		GameObject icicleHolder = Build.Obj("Icicles", boss.transform, 0, 200);
		IceKing king = Build.Add<IceKing>(kingObject, k =>
		{
			k.barrier = barrier;
			k.anim = Build.Anim(kingObject, false, "Idle1", 1f, "Idle2", 1f, "Idle3", 1f, "Idle4", 1f, "Idle5", 1f, "FallOff", 0.5f, "FallOffIdle", 1f, "GetBack", 0.5f);
			k.iceAttack = IceHazard("IceStorm", boss.transform, 0, 200);
			// The icicles are children of icicleHolder, 20 apart at world y 65, so moving the
			// holder moves them all.
			k.icicles = new System.Collections.Generic.List<Transform> { IceHazard("Icicle1", icicleHolder.transform, 0, 0), IceHazard("Icicle2", icicleHolder.transform, 20, 0) };
			k.icicleHolder = icicleHolder.transform;
			k.snowballs = new[] { Snowball("Snowball1", boss.transform), Snowball("Snowball2", boss.transform) };
			k.attackHeight = -60;
			k.waitHeight = 150;
			k.leftAttackPos = -200;
			k.rightAttackPos = -60;
			k.sounds.death = Build.Clip("KingDeath", 1f);
			k.sounds.damage = Build.Clip("KingDamage", 0.5f);
			k.sounds.penguinHit = Build.Clip("PenguinHit", 0.3f);
		});
		// The penguin is turned into a prefab and handed to the settings, which hold up to 3 at
		// once. Its start velocity (-60, 80) sends it up and to the left.
		GameObject penguin = Build.Prefab(Enemies.Enemy("Penguin", null, 0, 0));
		Enemies.Looks(Build.Add<BounceBehaviour>(penguin, b =>
		{
			b.specializedDataHolder.iceKingPenguin = true;
			b.specializedDataHolder.startVelocity = new Vector3(-60, 80, 0);
			b.specializedDataHolder.harmlessWhenBounced = true;
		}));
		GameObject group = Build.Obj("Penguins");
		EnemyGroup eGroup = group.AddComponent<EnemyGroup>();
		// The princess is placed at (-1000, -500), well outside the 600-wide arena.
		FrozenGuest princess = Level.FrozenGuest("PrincessBubblegum", -1000, -500, 44, "");
		IceKingDrum[] drums = new IceKingDrum[5];
		for (int i = 0; i < drums.Length; i++)
		{
			// Five drums spaced 15 apart along the king, at x -30, -15, 0, 15 and 30. The first
			// four are named Drum1 to Drum4 and the fifth is CowBell.
			GameObject drum = Enemies.Enemy(i < 4 ? "Drum" + (i + 1) : "CowBell", kingObject.transform, -30 + 15 * i, -10);
			drums[i] = Build.Add<IceKingDrum>(drum, d => { d.graphics = Build.Obj("DrumGraphics", drum.transform); d.shakeCurve = Build.Curve(0, 0, 1, 1); d.sound = Build.Clip("Drum", 0.2f); });
		}
		Build.Add<IceKingSettings>(boss, s =>
		{
			s.maxPenguins = 3;
			s.iceCube = cube.transform;
			s.carAnim = carAnim;
			// Only the first four go into drums; the fifth is passed to cowBell by its GameObject.
			s.drums = new[] { drums[0], drums[1], drums[2], drums[3] };
			s.cowBell = drums[4].gameObject;
			s.penguinPrefab = penguin;
			s.eGroup = eGroup;
			s.shakePowerCurve = Build.Curve(0, 0, 1, 1);
			s.princessBubblegum = princess;
			s.penguinSpawnPoint = Build.Obj("PenguinSpawn", boss.transform, -40, 30).transform;
			s.musicPlayer = Build.Obj("KingMusic").AddComponent<AudioSource>();
			s.musicPlayer.playOnAwake = false;
			s.winMusic = Build.Clip("WinMusic", 10);
			s.startDialog = Menus.Dialog("KingIntro", null, "Give me back my princess!");
			// Five stages that differ only in name and music clip (KingMusic0 to KingMusic4). Each
			// stage has drumHealth 2.
			s.States = new IceKingSettings.IceKingState[5];
			for (int i = 0; i < 5; i++)
				s.States[i] = new IceKingSettings.IceKingState { name = "Stage" + i, moveSpeed = 5, timeBeforePenguin = 1, vulnerableTime = 6, iceAttacks = 1, waitForPenguinMaxTime = 6, timeBeforeIceAttack = 0.5f, icePositionTime = 0.5f, iceWaitTime = 0.3f, iceFallTime = 0.3f, drumHealth = 2, stormLeftChance = 1, icicleRandomChance = 1, snowballChance = 1, music = Build.Clip("KingMusic" + i, 20) };
		});
	}

	// An ice storm or icicle: a hurter that falls on Finn.
	static Transform IceHazard(string name, Transform parent, float x, float y)
	{
		// The returned transform is the outer object, and the hurting box is a child of it.
		GameObject go = Build.Obj(name, parent, x, y);
		GameObject ice = Build.Obj(name + "Ice", go.transform);
		Build.Box(ice, 20, 20, true);
		// The Hurter starts disabled, so the ice does no harm until something switches it on.
		ice.AddComponent<Hurter>().enabled = false;
		ice.AddComponent<PackedSprite>();
		return go.transform;
	}

	/// <summary>
	/// A small sphere trigger with a kinematic, gravity-free body, so it only moves when its
	/// position is set.
	/// </summary>
	static Snowball Snowball(string name, Transform parent)
	{
		GameObject go = Build.Obj(name, parent);
		Build.Add<SphereCollider>(go, c => { c.radius = 6; c.isTrigger = true; });
		Build.Add<Rigidbody>(go, r => { r.isKinematic = true; r.useGravity = false; });
		return go.AddComponent<Snowball>();
	}

	// The Witch follows Finn, unrolls her nose, grows leaves in the formations and charges them;
	// slicing her exposed nose takes her down segment by segment.
	public static void Witch()
	{
		// The arena is 1200 wide, so the walls stand at x ±600.
		Arena(1200, 300);
		GameObject leaf = Build.Prefab(Enemies.Enemy("Leaf", null, 0, 0, "Destroyable", 10));
		Leaf leafScript = leaf.AddComponent<Leaf>();
		leafScript.closed = Build.Obj("LeafClosed", leaf.transform);
		Enemies.Looks(leafScript, 0, 0);
		// The leaf pool is placed at y -300, far below the arena floor at 0.
		Build.Add<LeavesHandler>(Build.Obj("Leaves", null, 0, -300), h => { h.leafPrefab = leaf; h.numberOfLeaves = 12; });
		GameObject collection = Build.Obj("Formations");
		for (int stage = 0; stage < 3; stage++)
		{
			GameObject st = Build.Obj("Stage" + stage, collection.transform);
			// Each of the three stages gets the same timings, and only stageIndex (0, 1, 2) tells
			// them apart.
			FH_Stage fhStage = Build.Add<FH_Stage>(st, f => { f.waitTime = 1; f.growTime = 1; f.formationTime = 0.5f; f.chargeTime = 0.5f; f.attackTime = 0.5f; });
			fhStage.stageIndex = stage;
			GameObject formation = Build.Obj("Formation0", st.transform);
			for (int i = 0; i < 3; i++)
				Build.Obj("Position" + i, formation.transform, 20 * i, 10 * i);
			Build.Add<FH_Formation>(formation, f => f.calculateAgainst = fhStage);
		}
		// FH_Collection is added only after all its stage children exist.
		collection.AddComponent<FH_Collection>();
		GameObject witchObject = Build.Obj("Witch", null, 100, 120);
		NoseSegment[] nose = new NoseSegment[3];
		for (int i = 0; i < nose.Length; i++)
		{
			// The segments hang left of the witch at x -25, -50 and -75, each 25 further out than
			// the one before.
			GameObject segment = Enemies.Enemy("Nose" + i, witchObject.transform, -25 * (i + 1), 0, "Destroyable", 20);
			nose[i] = Build.Add<NoseSegment>(segment, n =>
			{
				n.pivot = Build.Obj("Pivot", segment.transform);
				n.sprite = Build.Obj("NoseSprite", n.pivot.transform);
				n.closed = Build.Obj("NoseClosed", segment.transform);
				n.leafPositions = new[] { Build.Obj("LeafPosition0", segment.transform, 0, 15).transform, Build.Obj("LeafPosition1", segment.transform, 0, -15).transform };
				n.shakeCurve = Build.Curve(0, 0, 1, 1);
				n.shakePowerCurve = Build.Curve(0, 0, 1, 1);
				n.specializedDataHolder.health = 2;
				n.specializedDataHolder.healthPerSlice = 1;
			});
			Enemies.Looks(nose[i], 1, 0);
		}
		GameObject forceField = Build.Obj("ForceField", witchObject.transform);
		Build.Anim(forceField, false, "WitchForceField_BringOut", 0.5f);
		Witch witch = Build.Add<Witch>(witchObject, w =>
		{
			w.nose = nose;
			w.moveSpeed = 2;
			w.followSpeed = 4;
			w.leafStorage = Build.Obj("LeafStorage").transform;
			w.animObject = Build.Anim(Build.Obj("WitchAnimation", witchObject.transform), false, "Boss_A_Idle", 1f, "Boss_A_NoseIdle", 1f, "Boss_A_NoseIn", 0.5f, "Boss_A_NoseOut", 0.5f, "Boss_A_Death", 3f);
			w.forceField = forceField;
			w.deathDialog = Menus.Dialog("WitchDeath", null, "You haven't seen the last of me!");
			w.musicPlayer = Build.Obj("WitchMusic").AddComponent<AudioSource>();
			w.musicPlayer.playOnAwake = false;
			w.winMusic = Build.Clip("WinMusic", 10);
			w.sounds.growLeaves = new[] { Build.Clip("GrowLeaves", 0.5f) };
			w.sounds.damage = Build.Clip("WitchDamage", 0.5f);
			w.sounds.death = Build.Clip("WitchDeath", 1f);
			// This value matches the three segments in the nose array, so the two have to be
			// changed together.
			w.specializedDataHolder.noseSegments = 3;
			w.specializedDataHolder.directionalOffset = new Vector3(80, 40, 100);
			w.specializedDataHolder.standStillOffset = new Vector3(0, 20, 0);
			w.specializedDataHolder.timeFollowAndWait = 1;
			w.specializedDataHolder.timeChangeDirection = 1;
		});
		// A 20 by 200 trigger at x 450, inside the right wall at 600.
		GameObject turn = Build.Obj("SwitchDirection", null, 450, 50);
		Build.Box(turn, 20, 200, true);
		Build.Add<SwitchDirection>(turn, t => { t.witch = witch; t.goRight = false; });
	}

	// The Earl of Lemongrab: the intro cages Finn, the skydive starts the fight; the two Lemongrabs attack in turn
	// with sound waves and lemons, and one's attack hitting the other deals damage.
	public static void Lemongrab()
	{
		// Finn starts at y 120 at x 0, above the Floor block. That block runs from x -40 to 120
		// and has its top at y 110.
		Arena(600, 300, 120);
		Level.Block("Floor", 40, 100, 160, 20);
		// This lip stands on the floor's right end, from x 120 to 130 and up to y 122.
		Level.Block("FloorWall", 125, 116, 10, 12);
		GameObject intro = Build.Obj("Ambush", null, 60, 130);
		Build.Box(intro, 20, 40, true);
		GameObject lemons = Build.Obj("Lemongrabs", null, 200, 40);
		Build.Add<LemonGrabIntroEvent>(intro, e =>
		{
			// The cage drops at x 110, ahead of the ambush trigger at x 60 on the same floor.
			e.cage = Build.Anim(Build.Obj("Cage", null, 110, 130), false, "CageDrop", 0.5f);
			e.lemongrabs = Build.Anim(lemons, false, "Boss_B_StartFall", 1f, "Boss_B_Ambush", 1f);
			e.dialog = Menus.Dialog("AmbushDialog", null, "What's this?");
			e.dialog2 = Menus.Dialog("AmbushDialog2", null, "UNACCEPTABLE!");
			e.cam = Camera.main.GetComponent<CamFollow>();
		});
		GameObject lemon = Build.Prefab(Enemies.Enemy("Lemon", null, 0, 0, "Destroyable", 10));
		Enemies.Looks(lemon.AddComponent<Lemon>(), 0, 0);
		Build.Add<LemonHandler>(Build.Obj("LemonHandler", null, 0, -500), h => { h.lemonPrefab = lemon; h.numberOfLemons = 6; });
		for (int i = 0; i < 2; i++)
			Build.Add<LoopingParallax>(Build.Obj("Parallax" + i, null, 200, 100 * i), p => { p.loopHeight = 200; p.speed = 60; }).enabled = false;
		// The frame spans x 285 to 295, just inside the right wall, and starts disabled. It is
		// given to the skydive trigger as its framing.
		Collider frame = Build.Box(Build.Obj("Frame", null, 290, 0), 10, 600);
		frame.enabled = false;
		// Finn falls into the skydive just past the wall, left of the Lemongrabs' reach.
		GameObject sky = Build.Obj("Skydive", null, 170, 130);
		Build.Box(sky, 40, 240, true);
		LemongrabSettings settings = Build.Add<LemongrabSettings>(lemons, s =>
		{
			s.stages = new LemongrabSettings.Stage[4];
			for (int i = 0; i < 4; i++)
				s.stages[i] = new LemongrabSettings.Stage { name = "Stage" + i, moveSpeed = 40, lemonCooldown = 2, swordCooldown = 1, lemonAttacksBeforeSword = 1, lemonsPerAttack = 2, lemonSpeed = 60, damagePause = 1, chargeTime = 0.5f, lemonPause = 0.5f, pauseAfterAttack = 0.5f, music = Build.Clip("LemonMusic" + i, 20) };
			s.endDialog = Menus.Dialog("LemongrabEnd", null, "Unacceptable...");
			s.musicPlayer = Build.Obj("LemonMusic").AddComponent<AudioSource>();
			s.musicPlayer.playOnAwake = false;
			s.winMusic = Build.Clip("WinMusic", 10);
		});
		Build.Add<SkydiveTrigger>(sky, t => { t.lemonGrabs = settings; t.framing = new[] { frame }; });
		// Side by side, so that most throws fly past the other one before one of them hits it.
		Earl("Lemongrab", lemons.transform, 15, 80, 1, EarlOfLemongrab.AttackStyle.LemonThrow);
		Earl("Lemongrab2", lemons.transform, 55, 80, -1, EarlOfLemongrab.AttackStyle.None);
	}

	/// <summary>
	/// The local positions are relative to the Lemongrabs parent at (200, 40). The two Earls end up
	/// at world (215, 120) and (255, 120).
	/// </summary>
	static EarlOfLemongrab Earl(string name, Transform parent, float x, float y, float facing, EarlOfLemongrab.AttackStyle style)
	{
		GameObject go = Build.Obj(name, parent, x, y);
		// With facing -1 the x scale is negative, which mirrors the Earl and all its children to
		// face the other way.
		go.transform.localScale = new Vector3(facing, 1, 1);
		// The body uses no gravity but is not kinematic, unlike the king's and the snowballs'
		// bodies.
		Build.Add<Rigidbody>(go, r => r.useGravity = false);
		return Build.Add<EarlOfLemongrab>(go, e =>
		{
			e.normal = Build.Obj(name + "Body", go.transform);
			e.normal.layer = Level.Layer("SliceOnly");
			Build.Add<CapsuleCollider>(e.normal, c => { c.radius = 10; c.height = 30; c.isTrigger = true; });
			e.swordPivot = Build.Obj("SwordPivot", go.transform);
			e.sword = Build.Obj("Sword", e.swordPivot.transform, 10, 0);
			e.soundWave = Build.Obj(name + "SoundWave", go.transform);
			Build.Box(e.soundWave, 10, 20, true);
			e.soundWave.AddComponent<Hurter>();
			e.rockShot = Build.Obj(name + "RockShot", go.transform);
			Build.Add<SphereCollider>(e.rockShot, c => { c.radius = 6; c.isTrigger = true; });
			e.soundWaveSpeed = 150;
			e.attackStyle = style;
			e.anim = Build.Anim(go, false, "LemonIdleFly", 1f, "LemonStandIdle", 1f, "LemonHit", 0.5f, "LemonDeath", 1f, "LemonDeadIdle", 1f, "LemonCharge", 0.5f, "LemonShoot", 0.5f, "LemonThrow", 0.8f);
			e.junkValue.fruit = 3;
		});
	}
}
