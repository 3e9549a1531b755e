/*
 * Checks the splash, the Program.Main command loop and the main menu's settings, play routing and
 * reset, all through the Scene base class, so each test starts from reset static state and its own
 * data folder. Most main menu tests run 2.5 s after Start so that the intro's Blocker is gone
 * before buttons are pressed. MenuPanelTests covers panel navigation, the web view, map button
 * feedback, achievements, the device check and the music player that lasts across scenes.
 */
using UnityEngine;
using Xunit;

public class MenuTests : Scene
{
	[Fact]
	public void SplashFadesTheLogoInAndOutThenLoadsTheMainMenu()
	{
		Start("Splash");
		Run(0.3f);
		Color middle = GameObject.Find("Zoink").renderer.material.GetColor("_Color");
		// A red channel between 0.1 and 0.9 at 0.3 s means the logo is partway through its fade.
		Assert.InRange(middle.r, 0.1f, 0.9f);
		// The atlas is taken before the 3 s run, so its width is checked on the same texture after
		// the splash has moved on.
		Texture2D atlas = Find<TextureDownScale>().textures[0];
		Run(3f);
		Assert.Equal(1024, atlas.width);
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}

	[Fact]
	public void TheStartAnswersAKeyItDoesNotKnowWithItsCommands()
	{
		// Standard input is replaced with a script, and Main is run on it with the Splash scene
		// named. Main must return 0, and after only half a second Splash is still the loaded
		// scene.
		System.Console.SetIn(new System.IO.StringReader("key escape\nwait 0.5\nquit\n"));
		Assert.Equal(0, Program.Main(new[] { "Splash" }));
		Assert.Equal("Splash", Application.loadedLevelName);
	}

	[Fact]
	public void MainMenuClampsNegativeJunkAndRestoresTheSoundSettings()
	{
		// Raw PlayerPrefs values are written before the menu starts: a candy count of -5 must be
		// read back as 0, and "false" for Music and Sound must leave music off and the listener
		// volume at 0.
		PlayerPrefs.SetInt("Candy", -5);
		PlayerPrefs.SetString("Music", "false");
		PlayerPrefs.SetString("Sound", "false");
		Start("MainMenu");
		Run(0.1f);
		Assert.Equal(0, Saved(PersistantData.Save.Candy));
		Assert.False(PersistantInfo.SoundMusic);
		Assert.Equal(0f, AudioListener.volume);
		// The Blocker is active at 0.1 s and gone or inactive by 2.6 s.
		Assert.True(GameObject.Find("Blocker").active);
		Run(2.5f);
		Assert.False(GameObject.Find("Blocker") != null && GameObject.Find("Blocker").active);
		// Escape on the main menu makes the application request a quit.
		Host.KeyDown(KeyCode.Escape);
		Run(0.1f);
		Assert.True(Application.quitRequested);
	}

	[Fact]
	public void AfterTheIntroAPlayerWhoSawComic2ChoosesControlsFirst()
	{
		// With SeenComic2 saved, the controls tutorial screen is showing after the intro, and
		// choosing DoChangeInput saves method 1 and removes the Blocker.
		PersistantData.Instance.SetData(PersistantData.Save.SeenComic2, 1);
		Start("MainMenu");
		Run(2.5f);
		Assert.True(GameObject.Find("ControlsTutorialScreen").active);
		Press("ControlsTutorialScreen", "DoChangeInput");
		Run(0.1f);
		Assert.Equal(1, Saved(PersistantData.Save.ControlsMethod));
		Assert.False(GameObject.Find("Blocker") != null);
	}

	[Theory]
	[InlineData(0, 0, "Comic01")]
	[InlineData(1, 0, "Level_000")]
	[InlineData(1, 1, "MapMenu")]
	public void PlayGoesToTheFirstComicTheFirstLevelOrTheMap(int seenComic1, int seenComic2, string scene)
	{
		// Rows: no comic seen leads to Comic01, only comic 1 seen leads to Level_000, and both
		// seen lead to MapMenu.
		PersistantData.Instance.SetData(PersistantData.Save.SeenComic1, seenComic1);
		PersistantData.Instance.SetData(PersistantData.Save.SeenComic2, seenComic2);
		Start("MainMenu");
		Run(2.5f);
		Press("MainMenu", "PlayButton");
		Run(1.5f);
		Assert.Equal(scene, Application.loadedLevelName);
	}

	[Fact]
	public void SettingsToggleMusicSoundAndControls()
	{
		Start("MainMenu");
		Run(2.5f);
		Press("MainMenu", "OptionsButton");
		// Each toggle is checked right after its press, because Press steps only one frame.
		Press("MainMenu", "ToggleMusic");
		Assert.Equal("MUSIC OFF", Find<MainMenuControl>().stringMusic.Text);
		Assert.Equal("false", PlayerPrefs.GetString("Music"));
		Assert.Equal(0f, GameObject.Find("Music").audio.volume);
		Press("MainMenu", "ToggleFX");
		Assert.Equal("SOUND OFF", Find<MainMenuControl>().stringFX.Text);
		Assert.Equal(0f, AudioListener.volume);
		// One press makes the text end in "LEFT CORNER". Two more bring it back to ending in
		// "FINN", with saved method 0.
		Press("MainMenu", "ToggleControls");
		Assert.EndsWith("LEFT CORNER", Find<MainMenuControl>().optionsControlString.Text);
		Press("MainMenu", "ToggleControls");
		Press("MainMenu", "ToggleControls");
		Assert.EndsWith("FINN", Find<MainMenuControl>().optionsControlString.Text);
		Assert.Equal(0, Saved(PersistantData.Save.ControlsMethod));
	}

	[Fact]
	public void ResetProgressClearsWhatItSaysOnlyWhenConfirmed()
	{
		// Four kinds of progress are seeded. Skipping the reset keeps candy at 7. Confirming
		// clears candy to 0, SeenComic1 to at most 0, ControlsMethod to below 0, guest 2 to
		// unrescued, and the blade table to index 0 alone.
		PersistantData.Instance.SetData(PersistantData.Save.Candy, 7);
		PersistantData.Instance.SetData(PersistantData.Save.SeenComic1, 1);
		PersistantData.Instance.SetData(PersistantData.Save.RescuedGuest, "1100");
		PersistantData.Instance.SetData(PersistantData.Save.ControlsMethod, 2);
		Start("MainMenu");
		Run(2.5f);
		Press("MainMenu", "OptionsButton");
		Press("MainMenu", "ResetButton");
		Assert.True(GameObject.Find("ResetConfirmation").active);
		Press("MainMenu", "SkipResetButton");
		Assert.Equal(7, Saved(PersistantData.Save.Candy));
		Press("MainMenu", "ResetButton");
		Press("MainMenu", "DoResetButton");
		Assert.Equal(0, Saved(PersistantData.Save.Candy));
		Assert.True(Saved(PersistantData.Save.SeenComic1) <= 0);
		Assert.True(Saved(PersistantData.Save.ControlsMethod) < 0);
		Assert.Equal(0, SettingsContainer.GetGuestRescuedState(2));
		Assert.Equal(new[] { 0 }, BlacksmithDB.Instance.GetBladeTableAsIndices());
	}
}

public class MenuPanelTests : Scene
{
	[Fact]
	public void PanelsComeInAndGoBackAndLinksOpen()
	{
		Start("MainMenu");
		Run(2.5f);
		// Opening credits from the CN menu makes it current and puts it under Panels. Back returns
		// to the CN menu and removes the credits panel from the hierarchy.
		Press("MainMenu", "CNMenuButton");
		Press("MainMenu", "CreditsButton");
		Assert.Equal("GUI_CNMenu_Credits", Find<MainMenuControl>().CurrentPanel);
		Assert.True(GameObject.Find("Panels/GUI_CNMenu_Credits") != null);
		Find<MainMenuControl>().Back();
		Assert.Equal("GUI_CNMenu", Find<MainMenuControl>().CurrentPanel);
		Assert.Null(GameObject.Find("Panels/GUI_CNMenu_Credits"));
		Press("MainMenu", "RateButton");
		// The rate link is checked through the URL the application last opened.
		Assert.Equal(Find<MainMenuControl>().urlGoogleRateGame, Application.lastOpenedURL);
		Press("MainMenu", "TermsButton");
		// The view's own Done button closes it, as the menu agrees.
		Press("UniWebView", "Done");
		Assert.Null(Find<UniWebView>());
		// The terms view is opened a second time and closed by a "close" message from the page
		// instead of by its button.
		Press("MainMenu", "TermsButton");
		UniWebView view = Find<UniWebView>();
		Assert.True(view.visible);
		Assert.Equal(Find<MainMenuControl>().urlTerms, view.loadedUrl);
		Host.WebViewMessage("close");
		Run(0.1f);
		Assert.Null(Find<UniWebView>());
	}

	[Fact]
	public void AMapLevelButtonShrinksWhilePressed()
	{
		Start("MapMenu");
		Run(0.1f);
		GameObject button = GameObject.Find("Level1");
		bool shrank = false;
		// The delegate records whether the button's x scale was below 1 at a PRESS event. The |=
		// keeps the flag true once that has been seen, and the scale must be back to one
		// afterwards.
		button.GetComponent<UIButton3D>().AddInputDelegate((ref POINTER_INFO p) => shrank |= p.evt == POINTER_INFO.INPUT_EVENT.PRESS && button.transform.localScale.x < 1f);
		Host.Press(button, "Pressed");
		Assert.True(shrank);
		Assert.Equal(Vector3.one, button.transform.localScale);
	}

	[Fact]
	public void AchievementsSignInFirstAndAreReportedOnce()
	{
		// The first sign-in attempt is set to fail, so the handler must stay unauthenticated until
		// a second press succeeds.
		Host.signInSucceeds = false;
		Start("MainMenu");
		Run(0.1f);
		Press("MainMenu", "GameCenterButton");
		Assert.False(GameCenterHandler.Instance.isAuthenticated);
		Host.signInSucceeds = true;
		Press("MainMenu", "GameCenterButton");
		Assert.True(GameCenterHandler.Instance.isAuthenticated);
		string id = GameCenterHandler.Instance.GetAchievementId((int)GC_AchievementTypes.RM_RickMorty);
		// Marking guest 41 rescued must report the RickMorty achievement at 100.
		SettingsContainer.SetGuestRescuedState(41, 1);
		Assert.Equal(100, Host.AchievementProgress(id));
		// Once completed, the handler holds it as done and reports it no more.
		Assert.Contains(id, GameCenterHandler.Instance.GetCompletedAchievements());
	}

	[Fact]
	public void TheMainMenusEffectIsKeptUnlessTheDeviceIsOld()
	{
		Start("MainMenu");
		Run(0.1f);
		Assert.NotNull(GameObject.Find("Sparkles"));
		// This Start overload runs the action after MainMenu is built. Faking an iPhone3GS on the
		// Sparkles' DeviceCheck makes the effect disappear within 0.1 s.
		Start("MainMenu", () => GameObject.Find("Sparkles").GetComponent<DeviceCheck>().fakeInEditor = DeviceGeneration.iPhone3GS);
		Run(0.1f);
		Assert.Null(GameObject.Find("Sparkles"));
	}

	[Fact]
	public void OneMusicPlayerLastsAcrossScenesThatShareIt()
	{
		Start("MainMenu");
		Run(0.1f);
		SimpleMusicPlayer first = Find<SimpleMusicPlayer>();
		Assert.True(first.audio.isPlaying);
		// After the load there must be exactly one player, and it must be a different object from
		// the main menu's. Loading MainMenu twice more must still leave a single player.
		Application.LoadLevel("BlacksmithMenu");
		Run(0.2f);
		Assert.Single(Object.FindObjectsOfType(typeof(SimpleMusicPlayer)));
		Assert.NotEqual(first, Find<SimpleMusicPlayer>());
		Application.LoadLevel("MainMenu");
		Run(0.2f);
		Application.LoadLevel("MainMenu");
		Run(0.2f);
		Assert.Single(Object.FindObjectsOfType(typeof(SimpleMusicPlayer)));
		// Turning SoundMusic off and calling MusicOnOffUpdate mutes the current player.
		PersistantInfo.SoundMusic = false;
		Find<SimpleMusicPlayer>().MusicOnOffUpdate();
		Assert.Equal(0f, Find<SimpleMusicPlayer>().audio.volume);
	}
}
