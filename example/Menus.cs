/*
 * Builds the menu scenes in code, plus the shared pieces the level scenes also use: Level calls
 * MusicPlayer, DialogHandler and Dialog from here. Each menu scene makes its camera and its panels
 * through Build.Panels, looks up panel transforms with Build.Panel to hang its controls under, and
 * fills that scene's control component. MainMenu, MapMenu and BlacksmithMenu call Build.HidePanels
 * last, only after every child under the panels exists. The control components reach their objects
 * only through the fields set here, so an assignment left out leaves that field unset.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

// The menu scenes: Splash, MainMenu, MapMenu, BlacksmithMenu, LoadLevel and the comics.
public static class Menus
{
	public static void Splash()
	{
		// The camera is kept so it can be handed to SplashControl together with the logo plane's
		// MeshRenderer.
		Camera cam = Build.Camera("Camera", 384);
		GameObject logo = Build.Plane("Zoink", null, 0, 0, 0);
		// The downscaler gets two new textures, one 2048 square named Atlas and one 1024 by 512
		// named Font.
		TextureDownScale downscale = Build.Add<TextureDownScale>(Build.Obj("Downscale"), d => d.textures = new[] { new Texture2D(2048, 2048) { name = "Atlas" }, new Texture2D(1024, 512) { name = "Font" } });
		Build.Add<SplashControl>(Build.Obj("Splash"), s => { s.zoink = logo.GetComponent<MeshRenderer>(); s.downscaleRef = downscale; s.camera = cam; });
	}

	// Objects every menu has: its camera, the fade plane, the panels, the blacksmith's table and the music.
	static UIPanelManager Common(string music, params string[] panels)
	{
		// Makes the camera, then music that does not restart, then the blacksmith table, and
		// finally the panels. The caller still has to hide the panels itself.
		Build.Camera("Camera", 384);
		MusicPlayer(music, false);
		Blacksmith();
		return Build.Panels(panels);
	}

	public static void MusicPlayer(string clip, bool restart)
	{
		GameObject go = Build.Obj("Music");
		// The clip is built 60 seconds long and does not play on awake. The comics pass restart as
		// true, while the menus and levels pass false.
		Build.Add<AudioSource>(go, a => { a.clip = Build.Clip(clip, 60); a.playOnAwake = false; });
		Build.Add<SimpleMusicPlayer>(go, m => m.restartOnSceneStart = restart);
	}

	public static BlacksmithDB Blacksmith()
	{
		GameObject go = Build.Obj("BlacksmithDB");
		string[] blades = { "Grass Sword", "Scarlet", "Root Sword", "Demon Blood Sword" };
		string[] hilts = { "Wooden Hilt", "Golden Hilt", "Crystal Hilt" };
		return Build.Add<BlacksmithDB>(go, db =>
		{
			db.hammeringSeconds = 10;
			db.blades = new BlacksmithDB.Blade[blades.Length];
			for (int i = 0; i < blades.Length; i++)
				db.blades[i] = new BlacksmithDB.Blade { name = blades[i], visualObject = Build.Obj(blades[i], go.transform), costCandy = 2 * i, costDiamond = 3 * i, costFruit = i, costMetal = i, costSoulless = i / 2 };
			db.hilts = new BlacksmithDB.Hilt[hilts.Length];
			for (int i = 0; i < hilts.Length; i++)
				db.hilts[i] = new BlacksmithDB.Hilt { name = hilts[i], visualObject = Build.Obj(hilts[i], go.transform), costCandy = i, costDiamond = 2 * i, costFruit = 2 * i, costMetal = i, costSoulless = i };
		});
	}

	public static void GameCenter()
	{
		Build.Add<GameCenterHandler>(Build.Obj("GameCenter"), g =>
		{
			g.gameBundleIdString = "com.cartoonnetwork.finn";
			// Sets up the achievements handler with 25 ids, "achievement0" through
			// "achievement24".
			g.achievementIdStrings = new string[25];
			for (int i = 0; i < 25; i++)
				g.achievementIdStrings[i] = "achievement" + i;
		});
	}

	/// <summary>
	/// Builds three animated parts: the box and the left and right faces. Each gets a bring-in and
	/// a bring-out clip of 0.3 seconds plus RealTimeAnimation. A null parent puts the handler at
	/// the scene root.
	/// </summary>
	public static DialogHandler DialogHandler(Transform parent = null)
	{
		GameObject go = Build.Obj("DialogHandler", parent);
		DialogHandler handler = go.AddComponent<DialogHandler>();
		GameObject box = Build.Obj("DialogBox", go.transform);
		handler.animationReference = Build.Anim(box, false, "DialogBox_BringIn", 0.3f, "DialogBox_BringOut", 0.3f);
		box.AddComponent<RealTimeAnimation>();
		handler.textReference = Build.Text("DialogText", box.transform);
		GameObject left = Build.Obj("FaceLeft", go.transform);
		handler.leftAnimationReference = Build.Anim(left, false, "FaceLeft_BringIn", 0.3f, "FaceLeft_BringOut", 0.3f);
		left.AddComponent<RealTimeAnimation>();
		handler.leftPortraitReference = left.transform;
		GameObject right = Build.Obj("FaceRight", go.transform);
		handler.rightAnimationReference = Build.Anim(right, false, "FaceRight_BringIn", 0.3f, "FaceRight_BringOut", 0.3f);
		right.AddComponent<RealTimeAnimation>();
		handler.rightPortraitReference = right.transform;
		return handler;
	}

	// A conversation of one paragraph a line, the portraits taking turns.
	public static DialogContainer Dialog(string name, Transform parent, params string[] lines)
	{
		GameObject go = Build.Obj(name, parent);
		DialogContainer dialog = go.AddComponent<DialogContainer>();
		dialog.faceStorage = Build.Obj("Faces", go.transform).transform;
		// Makes one paragraph per line, each holding that single line; with no lines the paragraph
		// array is empty.
		dialog.conversation.paragraphs = new DialogContainer.Paragraph[lines.Length];
		for (int i = 0; i < lines.Length; i++)
		{
			// Even indexes go to the left portrait and odd ones to the right, so three lines give
			// Left, Right, Left. Each paragraph gets its own face object under Faces.
			dialog.conversation.paragraphs[i] = new DialogContainer.Paragraph
			{
				portraitSide = i % 2 == 0 ? DialogContainer.PortraitSide.Left : DialogContainer.PortraitSide.Right,
				portraitTransform = Build.Obj("Face" + i, dialog.faceStorage).transform,
				lines = new[] { new DialogContainer.Line { line = lines[i] } }
			};
		}
		return dialog;
	}

	public static void MainMenu()
	{
		// Passes nine panel names to Common; the settings panel's transform is looked up below to
		// hold the option texts and buttons.
		UIPanelManager panels = Common("MenuMusic", "GUI_MainMenu", "GUI_Options", "GUI_CNMenu", "GUI_CNMenu_Settings", "GUI_CNMenu_Credits", "GUI_CNMenu_Instructions", "GUI_Shop", "GUI_AR", "GUI_Blacksmith");
		GameCenter();
		Build.Obj("PoorManPush").AddComponent<PoorManPush>();
		// An effect that old devices go without.
		GameObject sparkles = Build.Obj("Sparkles");
		sparkles.AddComponent<ParticleSystem>();
		sparkles.AddComponent<DeviceCheck>();
		Transform settings = Build.Panel(panels, "GUI_CNMenu_Settings");
		GameObject menu = Build.Obj("MainMenu");
		menu.AddComponent<PlayHaven.PlayHavenContentRequester>();
		GameObject tutorialScreen = Build.Obj("ControlsTutorialScreen");
		GameObject blocker = Build.Obj("Blocker");
		// The tutorial blocks the blocker object and shows tutorialScreen.
		TutorialScreen tutorial = Build.Add<TutorialScreen>(Build.Obj("ControlsTutorial"), t => { t.screen = tutorialScreen; t.blocked = new[] { blocker }; });
		Build.Add<ControlsPopup>(tutorialScreen, p => p.dialogRoot = tutorialScreen);
		// The screen is switched off only after the popup has been added to it.
		tutorialScreen.active = false;
		Build.Add<MainMenuControl>(menu, m =>
		{
			m.startPanel = "GUI_MainMenu";
			m.fadePlane = Build.Plane("FadePlane", null, 0, 0, -50);
			m.optionsControlString = Build.Text("ControlsText", settings, "CONTROLS:");
			m.stringMusic = Build.Text("MusicText", settings);
			m.stringFX = Build.Text("SoundText", settings);
			m.resetConfirmation = Build.Obj("ResetConfirmation", settings);
			m.controlsButton = Build.Obj("ControlsButton", settings);
			m.blacksmithtNotification = Build.Anim(Build.Obj("BlacksmithNotification"), false, "Notify", 1f);
			m.introAnimation = Build.Anim(Build.Obj("Intro"), true, "MainMenu_Intro", 2f);
			m.introSound = Build.Clip("Intro", 2f);
			m.choseInputTutorial = tutorial;
			m.blocker = blocker;
			m.urlTerms = "http://www.cartoonnetwork.com/terms";
			m.urlPrivacy = "http://www.cartoonnetwork.com/privacy";
			m.urlGoogleMoreCN = "market://search?q=pub:Cartoon+Network";
			m.urlGoogleRateGame = "market://details?id=com.cartoonnetwork.finn";
		});
		// Hiding comes last, once every child of the settings panel exists.
		Build.HidePanels(panels);
	}

	public static void LoadLevel()
	{
		Build.Camera("Camera", 384);
		Build.Obj("Loader").AddComponent<LevelLoader>();
	}

	// The map's level buttons: Level_001..Level_005 and the bosses, which open as the guests before them are rescued.
	public static readonly string[] Bosses = { "Boss_01", "Boss_02", "Boss_03", "Boss_04" };

	public static void MapMenu()
	{
		Camera cam = Build.Camera("MapCamera", 384);
		// Scrolling is limited to plus or minus 1000 on x and plus or minus 400 on y.
		ScrollableCamera scroll = Build.Add<ScrollableCamera>(cam.gameObject, s => { s.minPosition = new Vector2(-1000, -400); s.maxPosition = new Vector2(1000, 400); });
		// Skips Common because this camera is named MapCamera and carries the scroll component.
		// Music and the blacksmith table are added by hand in the same order Common uses.
		UIPanelManager panels = Build.Panels("GUI_Map", "GUI_Shop", "GUI_Guestlist", "GUI_Party");
		MusicPlayer("MapMusic", false);
		Blacksmith();
		Transform map = Build.Panel(panels, "GUI_Map");
		MapMenuControl control = Build.Add<MapMenuControl>(Build.Obj("MapMenu"), m =>
		{
			m.startPanel = "GUI_Map";
			m.fadePlane = Build.Plane("FadePlane", null, 0, 0, -50);
			m.watchShowNotification = Build.Anim(Build.Obj("WatchMessage", map), false, "WatchMessage_BringIn", 0.5f, "WatchMessage_BringOut", 0.5f);
			m.blacksmithtNotification = Build.Anim(Build.Obj("BlacksmithNotification", map), false, "Notify", 1f);
			m.blacksmithButtonRef = Build.Obj("BlacksmithButton", map).transform;
			m.concertButtonRef = Build.Obj("ConcertButton", map).transform;
			m.scrollableRef = scroll;
		});
		// Level buttons get indexes 1 to 5, an empty levelName, and x positions from -200 to 200
		// in steps of 100.
		for (int i = 1; i <= 5; i++)
			LevelButton("Level" + i, map, control, i, "", 100 * i - 300);
		// Boss buttons get indexes 21 to 24, their own names as levelName, and x positions from
		// 300 to 600, inside the scroll limit.
		for (int i = 0; i < Bosses.Length; i++)
			LevelButton(Bosses[i], map, control, 21 + i, Bosses[i], 100 * i + 300);
		// Each story button is tied to the flag for having seen its comic.
		Build.Add<ButtonActivation>(Build.Obj("Story1Button", map), b => b.dependOn = PersistantData.Save.SeenComic1);
		Build.Add<ButtonActivation>(Build.Obj("Story2Button", map), b => b.dependOn = PersistantData.Save.SeenComic2);
		Transform party = Build.Panel(panels, "GUI_Party");
		Build.Add<GuestsOnPartyscreen>(Build.Obj("Guests", party), g =>
		{
			// Makes 44 slots, named Guest1 to Guest44 while the array itself counts from 0.
			g.guests = new GameObject[44];
			for (int i = 0; i < g.guests.Length; i++)
				g.guests[i] = Build.Obj("Guest" + (i + 1), g.transform);
		});
		Build.HidePanels(panels);
	}

	static void LevelButton(string name, Transform parent, MapMenuControl menu, int index, string levelName, float x)
	{
		// Each button is a 3D UI button with an effect, and carries its menu, index and levelName.
		GameObject button = Build.Obj(name, parent, x, 0);
		button.AddComponent<UIButton3D>();
		button.AddComponent<ButtonEffect>();
		Build.Add<LevelButtonControl>(button, b => { b.menu = menu; b.index = index; b.levelName = levelName; });
	}

	public static void BlacksmithMenu()
	{
		UIPanelManager panels = Common("BlacksmithMusic", "GUI_Blacksmith", "GUI_Swordmaking");
		// A dialog handler is needed because the menu's hello dialog is built below.
		DialogHandler();
		Transform smith = Build.Panel(panels, "GUI_Blacksmith");
		Transform making = Build.Panel(panels, "GUI_Swordmaking");
		GameObject sword = Build.Obj("Sword", making);
		// Four blades and three hilts, the same counts as the table built in Blacksmith and the
		// scroll lists below.
		IngameSwordHandler swordHandler = Build.Add<IngameSwordHandler>(sword, h =>
		{
			h.blades = new GameObject[4];
			h.hilts = new GameObject[3];
			for (int i = 0; i < h.blades.Length; i++) h.blades[i] = Build.Obj("Blade" + i, sword.transform);
			for (int i = 0; i < h.hilts.Length; i++) h.hilts[i] = Build.Obj("Hilt" + i, sword.transform);
		});
		GameObject allGUI = Build.Obj("AllGUI");
		Build.Add<BlacksmithMenuControl>(Build.Obj("BlacksmithMenu"), m =>
		{
			m.startPanel = "GUI_Blacksmith";
			m.fadePlane = Build.Plane("FadePlane", null, 0, 0, -50);
			m.blades = ScrollList("Blades", making, 4);
			m.hilts = ScrollList("Hilts", making, 3);
			m.giveButton = Build.Obj("GiveButton", smith);
			m.equipButton = Build.Obj("EquipButton", making);
			m.costNode = Build.Obj("Cost", smith);
			m.blacksmithBubble = Build.Text("Bubble", smith);
			m.costForProductionCandy = Build.Text("CostCandy", m.costNode.transform);
			m.costForProductionDiamonds = Build.Text("CostDiamonds", m.costNode.transform);
			m.costForProductionFruit = Build.Text("CostFruit", m.costNode.transform);
			m.costForProductionMetal = Build.Text("CostMetal", m.costNode.transform);
			m.costForProductionSoulless = Build.Text("CostSoulless", m.costNode.transform);
			m.currentFundingCandy = Build.Text("Candy", smith);
			m.currentFundingDiamonds = Build.Text("Diamonds", smith);
			m.currentFundingFruit = Build.Text("Fruit", smith);
			m.currentFundingMetal = Build.Text("Metal", smith);
			m.currentFundingSoulless = Build.Text("Soulless", smith);
			m.blacksmithSaysNeededForNext = "For the next one I need this much junk.";
			m.blacksmithSaysTooLowCurrency = "You don't have enough junk!";
			// The format takes three numbers and pads the last two to two digits; 1, 5 and 9 give
			// "1:05:09".
			m.blacksmithSaysFinishedIn = "Done in {0}:{1:00}:{2:00}";
			m.blacksmithSaysDone = "It's done!";
			m.blacksmithSaysAllDone = "I have made everything I can.";
			m.blacksmithSaysDoneTimer = 2f;
			m.bladeEffect = Build.Obj("BladeEffect", making);
			m.hiltEffect = Build.Obj("HiltEffect", making);
			m.swordHandlerRef = swordHandler;
			m.enoughSound = Build.Clip("Enough");
			m.notEnoughSound = Build.Clip("NotEnough");
			m.swordDoneSound = Build.Clip("SwordDone");
			m.nextBladeBtn = Build.Obj("NextBlade", making);
			m.prevBladeBtn = Build.Obj("PrevBlade", making);
			m.nextHiltBtn = Build.Obj("NextHilt", making);
			m.prevHiltBtn = Build.Obj("PrevHilt", making);
			m.blacksmithSprite = Build.Obj("BlacksmithSprite");
			m.allGUI = allGUI;
			// The two lines alternate portraits, the first on the left and the second on the
			// right.
			m.helloDialog = Dialog("HelloDialog", null, "Hello there, hero!", "Bring me junk and I'll make you swords.");
		});
		Build.HidePanels(panels);
	}

	static UIScrollList ScrollList(string name, Transform parent, int count)
	{
		UIScrollList list = Build.Obj(name, parent).AddComponent<UIScrollList>();
		// Each list item gets a container and a Locked child, which its helper holds as
		// lockedObject.
		for (int i = 0; i < count; i++)
		{
			GameObject item = Build.Obj(name + "Item" + i, list.transform);
			item.AddComponent<UIListItemContainer>();
			GameObject locked = Build.Obj("Locked", item.transform);
			Build.Add<ContainerHelper>(item, h => h.lockedObject = locked);
		}
		return list;
	}

	// Comic01 follows the main menu and leads to the first level; Comic02 follows it and leads to the map.
	public static void Comic(string name)
	{
		Build.Camera("Camera", 384);
		MusicPlayer("ComicMusic", true);
		GameObject pages = Build.Obj("Pages");
		// Three pages play in order, each 2 seconds long.
		Animation anim = Build.Anim(pages, false, name + "_Page1", 2f, name + "_Page2", 2f, name + "_Page3", 2f);
		GameObject skip = Build.Obj("ComicSkip");
		Build.Anim(Build.Obj("SkipAnimation", skip.transform), false, "Skip", 1f);
		Build.Text("SkipText", skip.transform, "HOLD TO SKIP");
		Build.Plane("SkipCircle", skip.transform);
		Build.Obj("ComicNext");
		Build.Obj("Input").AddComponent<InputHandler>();
		Build.Add<ComicHandler>(Build.Obj("Comic"), c =>
		{
			c.animationObject = anim;
			// The clips are read back by name, so these names must match the ones passed to
			// Build.Anim above.
			c.clips = new AnimationClip[] { anim[name + "_Page1"].clip, anim[name + "_Page2"].clip, anim[name + "_Page3"].clip };
			c.fadePlane = Build.Plane("FadePlane", null, 0, 0, -50);
			// Only Comic01 has a level to load; every other comic gets an empty string.
			c.levelToLoad = name == "Comic01" ? "Level_000" : "";
			c.levelIndexToLoad = 0;
			// Comic01 marks SeenComic1 and Comic02 marks SeenComic2; any other name marks None.
			c.setAsViewed = name == "Comic01" ? PersistantData.Save.SeenComic1 : name == "Comic02" ? PersistantData.Save.SeenComic2 : PersistantData.Save.None;
		});
	}
}
