using UnityEngine;

// The level scenes: one layout for every Level_ scene, and the parts every level and boss fight has
// (Finn with his touch zone and sword, the camera, the HUD, touch input, slicing, shots, dialogs).
public static class Level
{
	public static int Layer(string name) { return LayerMask.NameToLayer(name); }

	// A solid block of the level, on the "Collision" layer.
	public static GameObject Block(string name, float x, float y, float w, float h, string tag = "Untagged")
	{
		GameObject go = Build.Obj(name, null, x, y);
		go.layer = Layer("Collision");
		go.tag = tag;
		Build.Box(go, w, h);
		return go;
	}

	public static FinnMovement Finn(float x, float y)
	{
		// The camera comes first in the scene, so that it finds Finn's touch zone before the zone moves to a corner.
		Build.Camera("Main Camera", 100, x, y);
		GameObject root = Build.Obj("Finn", null, x, y);
		GameObject body = Build.Obj("Finn2", root.transform);
		body.tag = "Player";
		body.layer = Layer("Player");
		CharacterController controller = Build.Add<CharacterController>(body, c => { c.radius = 6; c.height = 20; c.slopeLimit = 45; });
		GameObject zone = Build.Obj("FinnMovement", body.transform);
		zone.layer = Layer("Touchable");
		Build.Add<SphereCollider>(zone, s => { s.radius = 30; s.isTrigger = true; });
		GameObject fist = Build.Obj("Fist", zone.transform, 10, 0);
		fist.tag = "Player";
		SphereCollider fistCollider = Build.Add<SphereCollider>(fist, s => { s.radius = 8; s.isTrigger = true; });
		GameObject slider = Build.Obj("WallSlider", body.transform);
		Build.Box(slider, 16, 10, true);
		Build.Add<Rigidbody>(slider, r => { r.isKinematic = true; r.useGravity = false; });
		WallSlider wallSlider = slider.AddComponent<WallSlider>();
		AnimationHolder holder = (AnimationHolder)System.Activator.CreateInstance(typeof(AnimationHolder), true);
		holder.idle = Node("Idle", body);
		holder.run = Node("Run", body);
		holder.jump = Node("Jump", body);
		holder.fall = Node("Fall", body);
		holder.doubleJump = Node("DoubleJump", body);
		holder.dash = Node("Dash", body);
		holder.dashDown = Node("DashDown", body);
		holder.glide = Node("Glide", body);
		holder.wallSlide = Node("WallSlide", body);
		holder.slice1 = Node("Slice1", body);
		holder.slice2 = Node("Slice2", body);
		holder.slice3 = Node("Slice3", body);
		holder.top = body;
		holder.sliceTime = 0.3f;
		CharacterSubCollider sub = body.AddComponent<CharacterSubCollider>();
		FinnMovement finn = Build.Add<FinnMovement>(zone, f =>
		{
			f.charControllerRef = controller;
			f.wallSlider = wallSlider;
			f.fistCollider = fistCollider;
			f.animHolder = holder;
			f.runSpeed = 80;
			f.jumpSpeed = 120;
			f.gravity = -300;
			f.fallVelocityCap = -250;
			f.slideVelocity = -40;
			f.glideVelocity = -30;
			f.dashTime = 0.5f;
			f.dashDownSpeed = -200;
			f.maxDashDownSpeed = -300;
			f.skydiveGlideSpeed = 60;
			f.skydiveDashSpeed = -60;
			f.damageJump = new Vector2(60, 80);
			f.invincibilityTime = 1.5f;
			f.wallHugThreshold = 200;
			f.floatAcc = 5;
			f.lumpyTime = 10;
			f.gravityCurve = Build.Curve(0, 1, 1, 1);
			f.dashSpeedCurve = Build.Curve(0, 0, 1, 1);
			f.invincibilityBlinkCurve = Build.Curve(0, 0, 1, 1);
			f.standardColor = Color.white;
			f.damageColor = Color.red;
			f.controlVisual = Build.Plane("ControlVisual", zone.transform);
			f.visualStandard = new Material();
			f.visualArrow = new Material();
			f.jumpParticles = Build.Obj("JumpParticles", root.transform).AddComponent<ParticleSystem>();
			f.stompParticles = Build.Obj("StompParticles", root.transform).AddComponent<ParticleSystem>();
			f.stickyParticles = Build.Obj("StickyParticles", root.transform).AddComponent<ParticleSystem>();
			f.sounds.begin = new[] { Build.Clip("Begin") };
			f.sounds.land = Build.Clip("Land", 0.2f);
			f.sounds.jump = Build.Clip("Jump", 0.3f);
			f.sounds.walk = Build.Clip("Walk", 0.4f);
			f.sounds.wallHug = Build.Clip("WallHug", 0.5f);
			f.sounds.doubleJump = Build.Clip("DoubleJump", 0.3f);
			f.sounds.helicopter = Build.Clip("Helicopter", 0.5f);
			f.sounds.dash = Build.Clip("Dash", 0.3f);
			f.sounds.dashDown = Build.Clip("DashDown", 0.3f);
			f.sounds.damage = Build.Clip("Damage", 0.3f);
			f.sounds.death = Build.Clip("Death", 1f);
			f.sounds.fall = Build.Clip("Fall", 0.5f);
		});
		sub.finnRef = finn;
		// The sword Finn holds: the blade and hilt he has equipped.
		GameObject sword = Build.Obj("Sword", body.transform);
		Build.Add<IngameSwordHandler>(sword, h =>
		{
			h.blades = new GameObject[4];
			h.hilts = new GameObject[3];
			for (int i = 0; i < h.blades.Length; i++) h.blades[i] = Build.Obj("Blade" + i, sword.transform);
			for (int i = 0; i < h.hilts.Length; i++) h.hilts[i] = Build.Obj("Hilt" + i, sword.transform);
		});
		return finn;
	}

	// An animation node of Finn's: a sprite that its starter sets playing when the node is shown.
	static GameObject Node(string name, GameObject body)
	{
		GameObject node = Build.Obj(name, body.transform);
		node.AddComponent<SpriteAnimationStarter>();
		Build.Obj(name + "Sprite", node.transform).AddComponent<PackedSprite>();
		return node;
	}

	// The camera, the level's camera box, input, slicing, shots, the HUD and the dialog box.
	public static GUIHandler Common(FinnMovement finn, float spawnX, float spawnY, Bounds camBox)
	{
		Build.Add<CamFollow>(GameObject.Find("Main Camera"), c =>
		{
			c.target = finn.charControllerRef.transform.parent;
			c.targetOffset = new Vector3(0, -20, 0);
			c.horizontalOffset = new Vector3(30, 0, 0);
			c.followX = 4; c.followXIdle = 2; c.followY = 3; c.followYFalling = 6; c.followYSoaring = 4;
			c.dashScaleSpeed = 2; c.glideScaleSpeed = 2; c.floatOffset = 20;
		});
		GameObject box = Build.Obj("CamBox", null, camBox.center.x, camBox.center.y);
		Build.Box(box, camBox.size.x, camBox.size.y, true, 1000);
		Build.Add<RespawnHandling>(Build.Obj("Respawn", null, spawnX, spawnY));
		Build.Obj("Input").AddComponent<InputHandler>();
		GameObject trail = Build.Obj("Trail");
		trail.AddComponent<NewTrail>();
		Build.Add<SliceHandling>(Build.Obj("Slicing"), s =>
		{
			s.trail = trail;
			s.metalParticles = Build.Obj("MetalParticles").AddComponent<ParticleSystem>();
			s.sounds.slice = new[] { Build.Clip("Slice", 0.2f) };
			s.sounds.sliceMetal = Build.Clip("SliceMetal", 0.2f);
		});
		GameObject shot = Build.Prefab(Build.Obj("Shot"));
		Build.Add<SphereCollider>(shot, s => { s.radius = 4; s.isTrigger = true; });
		shot.AddComponent<Projectile>();
		// The laser the ShotsHandler fires from a shooter: a beam that hurts what it touches.
		GameObject laser = Build.Prefab(Build.Obj("Laser"));
		Build.Add<Rigidbody>(laser, r => { r.isKinematic = true; r.useGravity = false; });
		GameObject beam = Build.Obj("Beam", laser.transform);
		Build.Box(beam, 1, 1, true);
		Build.Add<Laser>(laser, l => { l.beam = beam.transform; l.maxLength = 300; l.thickness = 4; });
		Build.Add<ShotsHandler>(Build.Obj("Shots", null, 0, -1000), s => { s.shotPrefab = shot; s.laserPrefab = laser; s.shotSpeed = 120; s.shotTime = 3; s.numberOfShots = 10; });
		Menus.DialogHandler();
		return Hud();
	}

	static GUIHandler Hud()
	{
		// The HUD has a camera of its own, away from the level.
		GameObject gui = Build.Obj("GUI", null, 0, -5000);
		gui.AddComponent<UIPanelManager>();
		Camera guiCamera = Build.Camera("GUI Camera", 100, 0, -5000, -100, "Untagged");
		GameObject ingame = Build.Obj("GUI_Ingame", gui.transform);
		GameObject finish = Build.Obj("GUI_Finish", gui.transform);
		GameObject animHolder = Build.Obj("AnimHolder", finish.transform);
		Build.Anim(animHolder, false, "Finish_BringIn", 1f);
		animHolder.AddComponent<RealTimeAnimation>();
		GameObject corner = Build.Obj("ControlCorner", ingame.transform);
		Build.Add<EZScreenPlacement>(corner, p => { p.renderCamera = guiCamera; p.screenPos = new Vector3(0, 120, 100); p.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.SCREEN_BOTTOM; });
		Build.Obj("ControlNode", corner.transform, 40, 0);
		Build.Add<IngameButtonCallbacks>(gui, b => { b.pauseMenu = Build.Obj("PauseMenu", gui.transform); b.pauseMenu.active = false; });
		GUIHandler hud = Build.Add<GUIHandler>(gui, g =>
		{
			g.numberOfLives = 3;
			g.lifeIcons = new[] { Build.Obj("Life1", ingame.transform), Build.Obj("Life2", ingame.transform), Build.Obj("Life3", ingame.transform) };
			g.fadePlane = Build.Plane("FadePlane", gui.transform, 0, 0, -50);
			g.blacksmithButton = Build.Obj("BlacksmithButton", finish.transform);
			g.gameOverAnim = Build.Obj("GameOver", gui.transform);
			Build.Anim(g.gameOverAnim, false, "GameOver", 1.5f);
			g.backpack = Build.Obj("Backpack", ingame.transform, 120, 80).transform;
			g.heartIcon = Build.Prefab(Build.Obj("HeartIcon"));
			g.bonusIcons = new[] { Build.Prefab(Build.Obj("Bonus2Icon")), Build.Prefab(Build.Obj("Bonus3Icon")) };
			g.junkIcons = new GameObject[5];
			g.levelTexts = new SpriteText[5];
			g.totalTexts = new SpriteText[5];
			g.pickupSounds = new AudioClip[5];
			for (int i = 0; i < 5; i++)
			{
				string kind = ((PickupType)i).ToString();
				g.junkIcons[i] = Build.Prefab(Build.Obj(kind + "Icon"));
				g.levelTexts[i] = Build.Text(kind + "Level", finish.transform, "0");
				g.totalTexts[i] = Build.Text(kind + "Total", finish.transform, "0");
				g.pickupSounds[i] = Build.Clip(kind + "Pickup", 0.1f);
			}
		});
		finish.SetActiveRecursively(false);
		return hud;
	}

	// The level layout: ground and walls, a ledge, spikes, a heart, a group of enemies, a drop to fall out of,
	// and the frozen guest at the end. What stands at Group1's place depends on the level number (AtGroup1); past that table, the bats.
	public static void Layout(string name)
	{
		int number = int.Parse(name.Substring("Level_".Length));
		FinnMovement finn = Finn(0, 20);
		Common(finn, 0, 20, new Bounds(new Vector3(500, 60, 0), new Vector3(1400, 400, 1000)));
		Menus.MusicPlayer("LevelMusic", false);
		Block("Ground", 250, -10, 700, 20);
		Block("Ground2", 900, -10, 400, 20);
		Block("WallLeft", -110, 100, 20, 240);
		Block("WallRight", 1110, 100, 20, 240);
		Block("Ledge", 300, 60, 80, 10);
		Block("Pillar", 450, 40, 20, 80);
		GameObject drop = Build.Obj("Outside", null, 650, -120);
		Build.Box(drop, 200, 40, true);
		drop.AddComponent<Outside>();
		GameObject spikes = Build.Obj("Spikes", null, 780, 5);
		Build.Box(spikes, 30, 10, true);
		spikes.AddComponent<Hurter>();
		GameObject heart = Build.Obj("Heart", null, 300, 80);
		Build.Add<SphereCollider>(heart, s => { s.radius = 8; s.isTrigger = true; });
		Build.Obj("HeartSprite", heart.transform);
		Build.Add<HeartPickup>(heart, h => h.pickupSound = Build.Clip("HeartPickup", 0.3f));
		if (number < AtGroup1.Length && AtGroup1[number] != null)
			AtGroup1[number]();
		else
			Bats();
		GameObject zone = Build.Obj("HighCamera", null, 300, 100);
		Build.Box(zone, 100, 200, true);
		Build.Add<CameraTrigger>(zone, c => { c.enterOffset = new Vector3(0, -60, 0); c.smoothTimeEnter = c.smoothTimeExit = 0.5f; c.smoothCurveEnter = c.smoothCurveExit = Build.Curve(0, 0, 1, 1); c.onExit = CameraTrigger.CameraTriggerVariants.RevertToOriginal; });
		Build.Add<Parallaxer>(Build.Obj("Hills", null, 0, 50, 50), p => { p.camReference = Camera.main; p.layerScale = 0.5f; p.discardY = true; });
		Build.Obj("Sky").AddComponent<AttachBackgroundToMainCam>();
		FrozenGuest("Guest", 1000, 20, number, number == 0 ? "Comic02" : "");
	}

	static void Bats()
	{
		Enemies.StaticGroup("Group1", 200, 40).enemies[0].forceCameraRight = true;
	}

	// What each level number holds at Group1's place; Level_001 and the numbers past these have the bats.
	static readonly System.Action[] AtGroup1 =
	{
		Tutorial,
		null,
		() => Enemies.BombKnight(220, 15, 140),
		() => Enemies.Avoider(200, 80, 140),
		() => Enemies.Bouncers("Group1", 200, 60, 3, 140).groupGravity = new Vector3(0, -100, 0),
		() => Enemies.RobotPogo(200, 40, 140),
		() => Enemies.Ghost(200, 60),
		() => Enemies.Spider(200, 100, 200),
		() => Enemies.LaserTurret(200, 10, 140),
		() => Enemies.Tumbleweed(250, 20, 140),
		() => Enemies.Pather(200, 40, 140),
		() => Enemies.Spinner(200, 40, 140),
		() => Enemies.Diver(300, 40, 140),
		() => Enemies.Log(200, 20),
		() => Enemies.Hand(200, 10),
		() => Enemies.Tower(250, 20, 140),
		Lumps,
		() => Enemies.Hydra(200, 130),
		Corridor,
	};

	// Level_000, the first level: a balloon rising, a sign's hint that fades, a dialog that teaches the controls and then
	// shows its tutorial screen, and a pause menu that has no way to the map yet.
	static void Tutorial()
	{
		Bats();
		Build.Add<MoveUpwards>(Build.Plane("Balloon", null, 100, 20), m => m.speed = 15);
		Build.Add<DeactivateAfterSeconds>(Build.Obj("SwipeHint", null, 0, 60), d => d.duration = 5);
		Build.Add<HideInScene>(Build.Obj("MapButton", GameObject.Find("GUI").transform.Find("PauseMenu")), h => h.scenes = new[] { "Level_000" });
		DialogContainer dialog = Menus.Dialog("Sign", null, "Swipe on Finn to run and jump!", "Slice the baddies!");
		dialog.transform.position = new Vector3(50, 20, 0);
		Build.Box(dialog.gameObject, 10, 40, true);
		dialog.onlyTriggerOnce = true;
		dialog.startWalkingAfter = true;
		dialog.skipDialogAfter = true;
		GameObject screen = Build.Obj("TutorialPicture");
		dialog.tutorialAfter = Build.Add<TutorialScreen>(Build.Obj("Tutorial"), t => t.screen = screen);
		screen.active = false;
	}

	// Lumps: lump clouds that bridge to the ledge, then a patch that makes Finn lumpy and a cure past it,
	// asleep in a group above the pillar's foot until Finn comes near, then falling on him.
	static void Lumps()
	{
		Enemies.LumpClouds("Group1", 180, 60, 3, 140);
		GameObject lumps = Build.Obj("Lumps", null, 360, 5);
		Build.Box(lumps, 20, 10, true);
		lumps.AddComponent<LumpSource>();
		EnemyGroup drop = Enemies.Group("CureDrop", 460, 40, 60);
		GameObject cure = Build.Obj("Cure", drop.transform, -26, 60);
		Build.Box(cure, 8, 8);
		cure.AddComponent<Rigidbody>();
		cure.AddComponent<LumpCure>();
		drop.gameObject.SetActiveRecursively(false);
	}

	// A corridor that goes on: the camera looks ahead, the heart comes back,
	// and the bats and a tree are moved on ahead of Finn as he passes.
	static void Corridor()
	{
		Bats();
		GameObject force = Build.Obj("LookAhead", null, 395, 20);
		Build.Box(force, 10, 40, true);
		force.AddComponent<ForceCameraLeftTrigger>();
		GameObject restorer = Build.Obj("HeartRestorer", null, 380, 20);
		Build.Box(restorer, 10, 40, true);
		Build.Add<HeartRestorerTrigger>(restorer, r => r.heart = GameObject.Find("Heart").GetComponent<HeartPickup>());
		GameObject loop = Build.Obj("Loop", null, 420, 20);
		Build.Box(loop, 10, 40, true);
		Build.Add<EndlessLevelTrigger>(loop, t =>
		{
			t.teleportDiff = new Vector2(400, 0);
			t.thingsToTeleport.Add(Build.Plane("Tree", null, 250, 40, 10).transform);
			t.groupsToTeleport = new[] { GameObject.Find("Group1").GetComponent<EnemyGroup>() };
		});
	}

	public static FrozenGuest FrozenGuest(string name, float x, float y, int guestNumber, string comicName)
	{
		GameObject go = Build.Obj(name, null, x, y);
		go.layer = Layer("Destroyable");
		Build.Box(go, 30, 40, true);
		GameObject guest = Build.Obj("GuestSprite", go.transform, 0, 30);
		Build.Anim(guest, false, "Guest_Jump", 1f);
		GameObject crushed = Build.Obj("Crushed", go.transform);
		Build.Anim(crushed, true, "Ice_Crush", 0.5f);
		crushed.AddComponent<RealTimeAnimation>();
		GameObject thawed = Build.Obj("Thawed", go.transform);
		Build.Box(thawed, 10, 10);
		Build.Add<Rigidbody>(thawed, r => r.useGravity = false);
		Build.Add<FrozenGuestThawed>(thawed, t => { t.gravity = 300; t.jumpHeight = 100; });
		DialogContainer dialog = Menus.Dialog("GuestDialog", go.transform, "Thank you for freeing me!", "No problem, let's go!");
		return Build.Add<FrozenGuest>(go, f =>
		{
			f.IceSpriteProgression = new[] { Build.Obj("Ice1", go.transform), Build.Obj("Ice2", go.transform), Build.Obj("Ice3", go.transform) };
			f.crushed = crushed;
			f.isEndOfLevel = true;
			f.guestNumber = guestNumber;
			f.comicName = comicName;
			f.dialog = dialog;
			f.guest = guest;
			f.sounds.chip = Build.Clip("Chip", 0.2f);
			f.sounds.crush = Build.Clip("Crush", 0.4f);
			f.sounds.finish = new[] { Build.Clip("Finish", 1f) };
			f.sounds.scoring = Build.Clip("Scoring", 1f);
		});
	}
}
