/*
 * Drives the main menu panel. On load it clamps any negative currency counts to zero and saves
 * them, then fades in from black, plays the intro sound and requests the launch ad placement.
 * Update waits for the intro animation to end, then either runs the input-choice tutorial or lifts
 * the input blocker. Button handlers switch panels through Goto, toggle music, sound and control
 * scheme (mirrored to PlayerPrefs and persistent data), reset progress, open web pages or load a
 * scene. Every scene change here pairs TriggerFadeOut with TriggerWaitAndLoad; both use fadeTime,
 * so the load starts as the screen turns fully black.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MainMenuControl : PanelControl
{

	// Always link these, not prefabs.
	public SpriteText optionsControlString;
	public Animation blacksmithtNotification;
	public GameObject fadePlane;
	
	// Web links
	public string		urlTerms;
	public string		urlPrivacy;
	public string		urlCytevia;
	public string		urlRadium;
	/// <summary>
	/// Static and filled from this object's own component in Awake, so every request made here must
	/// come after Awake has run.
	/// </summary>
	public static PlayHaven.PlayHavenContentRequester adRequester;
	public AudioClip	introSound;
	public SpriteText	stringMusic;
	public SpriteText	stringFX;
	public GameObject	resetConfirmation;
	public GameObject	controlsButton;
	public TutorialScreen	choseInputTutorial;
	public Animation		introAnimation;
	/// <summary>
	/// Shown in Start to stop input during the intro; Update hides it only on the branch that does
	/// not run the tutorial.
	/// </summary>
	public GameObject		blocker;
	
	/// <summary>
	/// Set once the intro animation has stopped, so the intro check in Update runs its decision a
	/// single time.
	/// </summary>
	protected bool				introPlayed;
	/// <summary>
	/// Label text captured in Awake; OptionsControlsUpdate appends the scheme name to this, so
	/// repeated updates never stack suffixes.
	/// </summary>
	protected string			optionsControlStringBase;
	protected int				failCounter = -1;
	/// <summary>
	/// Shared by the fades and WaitAndLoad; changing it keeps them in step because both read the
	/// same value.
	/// </summary>
	protected float				fadeTime = 1f;
	
	protected override void Awake()
	{
		base.Awake();
		
		adRequester = GetComponent<PlayHaven.PlayHavenContentRequester>();
		
		AddBringInCallback( "GUI_Options", OptionsOpened );
		AddBringInCallback( "GUI_CNMenu_Settings", SettingsOpened );
		if (optionsControlString != null)
			optionsControlStringBase = optionsControlString.Text;

		int candy;
		PersistantData.Instance.GetData(PersistantData.Save.Candy, out candy);
		int diamonds;
		PersistantData.Instance.GetData(PersistantData.Save.Diamonds, out diamonds);
		int fruits;
		PersistantData.Instance.GetData(PersistantData.Save.Fruits, out fruits);
		int metal;
		PersistantData.Instance.GetData(PersistantData.Save.Metal, out metal);
		int soulless;
		PersistantData.Instance.GetData(PersistantData.Save.Soulless, out soulless);
		// If any one count is negative, all five are clamped and rewritten, with one Write at the
		// end. For example, candy -5 and diamonds 3 are saved as 0 and 3.
		if (candy < 0 || diamonds < 0 || fruits < 0 || metal < 0 || soulless < 0)
		{
			candy		= Mathf.Max(0, candy);
			diamonds	= Mathf.Max(0, diamonds);
			fruits		= Mathf.Max(0, fruits);
			metal		= Mathf.Max(0, metal);
			soulless	= Mathf.Max(0, soulless);
			PersistantData.Instance.SetData(PersistantData.Save.Candy, candy);
			PersistantData.Instance.SetData(PersistantData.Save.Diamonds, diamonds);
			PersistantData.Instance.SetData(PersistantData.Save.Fruits, fruits);
			PersistantData.Instance.SetData(PersistantData.Save.Metal, metal);
			PersistantData.Instance.SetData(PersistantData.Save.Soulless, soulless);
			PersistantData.Instance.Write();
		}

		NewTime.Init();
		NewTime.Reset();
	}
	
	protected override void Start()
	{
		base.Start();

		// Applied from the stored flag first; it is set again once the "Sound" preference has been
		// read below.
		AudioListener.volume = (PersistantInfo.SoundFX) ? 1f : 0f;
		AudioSource.PlayClipAtPoint(introSound, this.transform.position);
		TriggerFadeIn();
		if( BlacksmithDB.Instance )
		{
			BlacksmithDB.Instance.RegisterCallback( new BlacksmithDB.BlacksmithCallback(BlacksmithFinished) );
		}
		else
		{
			Debug.LogWarning("MainMenuControl found no BlacksmithDB.");
		}
		blocker.active = true;
		introPlayed = false;

		adRequester.placement = "game_launch";
		adRequester.Request();
		
		// Preference values other than "true" or "false" leave the flag unchanged, and
		// SetupMusicString then writes the current flag back, replacing the odd value.
		if( PlayerPrefs.HasKey("Music") )
		{
			string musicString = PlayerPrefs.GetString("Music");
			if( musicString == "true" )
			{
				PersistantInfo.SoundMusic = true;
			}
			else if( musicString == "false" )
			{
				PersistantInfo.SoundMusic = false;
			}
			
			SimpleMusicPlayer music = FindObjectOfType(typeof(SimpleMusicPlayer)) as SimpleMusicPlayer;
			if( music )
			{
				music.MusicOnOffUpdate();
			}

			SetupMusicString();
		}

		if( PlayerPrefs.HasKey("Sound") )
		{
			string soundString = PlayerPrefs.GetString("Sound");
			if( soundString == "true" )
			{
				PersistantInfo.SoundFX = true;
			}
			else if( soundString == "false" )
			{
				PersistantInfo.SoundFX = false;
			}
			AudioListener.volume = (PersistantInfo.SoundFX) ? 1f : 0f;
			SetupFXString();
		}
	}
	
	void Update()
	{
    	if (Input.GetKeyDown(KeyCode.Escape))
        	Application.Quit();
			
		if (introPlayed)
		{
			return;
		}
		
		// Runs once the intro animation stops. The tutorial runs only if the controls popup flag
		// is still false and the second comic has been seen; otherwise the blocker is simply
		// hidden.
		if (!introAnimation.isPlaying)
		{
			introPlayed = true;
			
			bool firstTimeChoosingControls;
			PersistantData.Instance.GetData(PersistantData.Save.ControlsMethodPopup, out firstTimeChoosingControls);
			int comicSeen;
			PersistantData.Instance.GetData(PersistantData.Save.SeenComic2, out comicSeen);
			if (!firstTimeChoosingControls && comicSeen > 0)
			{
				choseInputTutorial.Run();
			}
			else
			{
				blocker.active = false;
			}
		}
	}
	
	public void PlayButton()
	{
		adRequester.placement = "game_play";
		adRequester.Request();

		PersistantInfo.FromType = PersistantInfo.FromMenuType.Main;
		PersistantInfo.FromNumber = -1;
	
		int comic1Seen;
		PersistantData.Instance.GetData(PersistantData.Save.SeenComic1, out comic1Seen);
		int comic2Seen;
		PersistantData.Instance.GetData(PersistantData.Save.SeenComic2, out comic2Seen);

		BangoMapping.Send("Click", "Play", "Home", string.Empty, "AYAKM", "LORVORIX");
		
		// Chooses the scene from progress. Second comic seen goes to MapMenu; else first comic
		// seen loads Level_000 through the loader scene; else Comic01 plays. For example,
		// comic1Seen 1 and comic2Seen 0 gives Level_000.
		if (comic2Seen > 0 )
		{
			TriggerWaitAndLoad("MapMenu");
			TriggerFadeOut();
		}
		else if (comic1Seen > 0 )
		{
			TriggerWaitAndLoad("Level_000", true);
			TriggerFadeOut();
		}
		else
		{
			TriggerWaitAndLoad("Comic01");
			TriggerFadeOut();
		}
	}

	public void OptionsButton()
	{
		Goto( "GUI_CNMenu_Settings" );
	}
	
	private void OptionsOpened()
	{
		int controls = SettingsContainer.OptionsControl;
		OptionsControlsUpdate( controls );
	}

	/// <summary>
	/// Cycles the scheme 0, 1, 2, then back to 0 (2 + 1 = 3, 3 % 3 = 0), storing it both in
	/// SettingsContainer and in persistent data.
	/// </summary>
	public void ToggleControls()
	{
		int option = SettingsContainer.OptionsControl;
		option = (option + 1) % 3;
		SettingsContainer.OptionsControl = option;
		PersistantData.Instance.SetData(PersistantData.Save.ControlsMethod, option);
		OptionsControlsUpdate( option );
	}

	/// <summary>
	/// Any mode outside 0 to 2 leaves the label as it is. Each call also sends an analytics event,
	/// including calls made just by opening a panel.
	/// </summary>
	private void OptionsControlsUpdate(int mode)
	{
		switch (mode)
		{
			case 0: 
				optionsControlString.Text = optionsControlStringBase + " FINN";
				BangoMapping.Send("Click", "Controls Finn", "Home", string.Empty, "AYAKM", "LORVORIX");
				break;
			case 1:
				optionsControlString.Text = optionsControlStringBase + " LEFT CORNER";
				BangoMapping.Send("Click", "Controls Left Corner", "Home", string.Empty, "AYAKM", "LORVORIX");
				break;
			case 2:
				optionsControlString.Text = optionsControlStringBase + " RIGHT CORNER";
				BangoMapping.Send("Click", "Controls Right Corner", "Home", string.Empty, "AYAKM", "LORVORIX");
				break;
			default: break;
		}
	}

	private void SettingsOpened()
	{
		resetConfirmation.SetActiveRecursively(false);
		SetupMusicString();
		SetupFXString();

		int controls = SettingsContainer.OptionsControl;
		OptionsControlsUpdate(controls);
		
		int comicSeen;
		PersistantData.Instance.GetData(PersistantData.Save.SeenComic2, out comicSeen);
		// The controls button is offered only after the second comic has been seen.
		controlsButton.SetActiveRecursively(comicSeen > 0);
	}
	
	private void ToggleMusic()
	{
		PersistantInfo.SoundMusic = !PersistantInfo.SoundMusic;
		SetupMusicString();		
		SimpleMusicPlayer music = FindObjectOfType(typeof(SimpleMusicPlayer)) as SimpleMusicPlayer;
		if( music )
		{
			music.MusicOnOffUpdate();
		}
	}
	
	private void ToggleFX()
	{
		PersistantInfo.SoundFX = !PersistantInfo.SoundFX;
		SetupFXString();		
		AudioListener.volume = (PersistantInfo.SoundFX) ? 1f : 0f;
	}
	
	/// <summary>
	/// Besides setting the label, this writes the "Music" preference that Start reads back, so each
	/// call keeps the stored value in line with the flag.
	/// </summary>
	private void SetupMusicString()
	{
		if( PersistantInfo.SoundMusic )
		{
			stringMusic.Text = "MUSIC ON";

			BangoMapping.Send("Click", "Music on", "Home", string.Empty, "AYAKM", "LORVORIX");
			PlayerPrefs.SetString("Music", "true");
		}
		else
		{
			stringMusic.Text = "MUSIC OFF";
			
			BangoMapping.Send("Click", "Music off", "Home", string.Empty, "AYAKM", "LORVORIX");
			PlayerPrefs.SetString("Music", "false");
		}
	}
	
	private void SetupFXString()
	{
		if( PersistantInfo.SoundFX )
		{
			stringFX.Text = "SOUND ON";

			BangoMapping.Send("Click", "SFX on", "Home", string.Empty, "AYAKM", "LORVORIX");
			PlayerPrefs.SetString("Sound", "true");
		}
		else
		{
			stringFX.Text = "SOUND OFF";
			
			BangoMapping.Send("Click", "SFX off", "Home", string.Empty, "AYAKM", "LORVORIX");
			PlayerPrefs.SetString("Sound", "false");
		}
	}

	private void ResetButton()
	{
		resetConfirmation.SetActiveRecursively(true);
	}

	private void DoResetButton()
	{
		// Resets are ordered so guest saves clear before the rescued list is flushed, and
		// everything is written once at the end by the Write call below.
		Debug.LogWarning("RESET MOST PERSISTANT DATA."); // just in case someone changes this, we should know it happened at some point :(
		
		// Candy etc.
		PersistantData.Instance.ResetCurrency();
		// Reset guest statuses (from 'rescued' up)
		PersistantData.Instance.ResetGuestsSave();
		// after reseting the guests, we should therefore remove all 'rescued' statuses 
		SettingsContainer.FlushGuestRescued();
		// Has seen comic
		PersistantData.Instance.ResetSeenComics();
		PersistantData.Instance.ResetSeenIslands();
		// Blacksmith persistant data.
		if( BlacksmithDB.Instance )
		{
			BlacksmithDB.Instance.Reset();
		}
		// Player controls
		controlsButton.SetActiveRecursively(false); // if we reset this, we can't have seen the comic!
		PersistantData.Instance.ResetControls();
		SettingsContainer.OptionsControl = 0;
		
		PersistantData.Instance.Write();
		
		resetConfirmation.SetActiveRecursively(false);
	}

	private void SkipResetButton()
	{
		resetConfirmation.SetActiveRecursively(false);
	}

	private void CreditsButton()
	{
		Goto( "GUI_CNMenu_Credits" );
	}
	
	private void InstructionsButton()
	{
		Goto( "GUI_CNMenu_Instructions" );
	}
	
	// Web links
	
	public string urlAmazonMoreCN;
	public string urlGoogleMoreCN;
	public string urlAmazonRateGame;
	public string urlGoogleRateGame;
	
	private void MoreCNButton()
	{
		adRequester.placement = "game_morecn";
		adRequester.Request();
		
		Application.OpenURL(urlGoogleMoreCN);
	}
	
	private void RateButton()
	{
		Application.OpenURL(urlGoogleRateGame);
	}
	
	private void TermsButton()
	{
		OpenURLtermsinWebview(urlTerms);
	}
	
	private void PrivacyButton()
	{
		OpenURLtermsinWebview(urlPrivacy);
	}


	/// <summary>
	/// Holds the web view that is loading or shown; null means the next Terms or Privacy press
	/// builds or finds one.
	/// </summary>
	UniWebView webview;
	
	/// <summary>
	/// Does nothing while a web view is held, so a second press does not change the URL. Otherwise
	/// it reuses an object tagged "Webview" or creates one, hooks the three handlers and starts
	/// loading; the page is shown only when loading succeeds.
	/// </summary>
	private void OpenURLtermsinWebview(string url)
	{
		if (webview == null)
		{
			GameObject taggedWebview = GameObject.FindGameObjectWithTag("Webview");
			if (taggedWebview != null)
				webview = taggedWebview.GetComponent<UniWebView>();

			if (webview == null)
			{
				GameObject webviewObject = new GameObject("UniWebView");
				webviewObject.AddComponent<UniWebView>();
				webview = webviewObject.GetComponent<UniWebView>();
			}
	
			webview.insets = new UniWebViewEdgeInsets(0, 0, 0, 0);
			webview.OnReceivedMessage += OnReceivedMessage;
			webview.OnLoadComplete += OnLoadComplete;
			webview.OnWebViewShouldClose += OnWebViewShouldClose;
		
			// The webview source is a URL
			webview.url = url;
			webview.bouncesEnable = true;
			webview.Load();
		}
	}
	
	/// <summary>
	/// A "close" message path hides and destroys the view, detaches the handlers and clears the
	/// field so a later press starts fresh.
	/// </summary>
	void OnReceivedMessage(UniWebView webView, UniWebViewMessage message) {
		if (string.Equals(message.path, "close")) {
			webView.Hide();
			Destroy(webView);
			webView.OnReceivedMessage -= OnReceivedMessage;
			webView.OnLoadComplete -= OnLoadComplete;
			webView.OnWebViewShouldClose -= OnWebViewShouldClose;
			webview = null;
		}
	}
	
	/// <summary>
	/// Allows closing only for the view this menu holds, and clears the field so the next press
	/// builds a new one.
	/// </summary>
	bool OnWebViewShouldClose(UniWebView webView) {
		if (webView == webview) {
			webview = null;
			return true;
		} else {
			return false;
		}
	}
	
	void OnLoadComplete(UniWebView webView, bool success, string errorMessage) {
		if (success) {
			webView.Show();
		} else {
			// Error: let the next press load the page again.
			Destroy(webView);
			webview = null;
		}
	}
	
	private void CyteviaButton()
	{
	}
	
	private void RadiumButton()
	{
	}
	
	/// <summary>
	/// Registered with the blacksmith database in Start. It plays the notice animation if one is
	/// linked and sets the flag the map menu reads to animate its blacksmith button.
	/// </summary>
	private void BlacksmithFinished( int lastItemIndex, bool hilt )
	{
		Debug.Log ("MainMenuControl.BlacksmithFinished() called.");
		if( blacksmithtNotification )
		{
			blacksmithtNotification.Play();
		}
		PersistantInfo.AnimateBlacksmithButton = true;
	}
	
	public void ShopButton()
	{
		Goto( "GUI_Shop" );
	}
	
	public void ARButton()
	{
		Goto( "GUI_AR" );
	}
	
	public void CNMenuButton()
	{
		Goto( "GUI_CNMenu" );
	}

	public void BlacksmithButton()
	{
		Goto( "GUI_Blacksmith" );
	}

	public void GameCenterButton()
	{
		AchievementButtonPressed();
	}

	public void AchievementButtonPressed()
	{
		// When not signed in, both outcome callbacks are registered before Authenticate runs.
		// Whichever outcome arrives, its handler removes both registrations; on success the
		// achievements are then shown.
		if (GameCenterHandler.Instance.isAuthenticated)
		{
			GameCenterHandler.Instance.ShowAchievements();
		}
		else
		{
			failCounter = 2;
			GameCenterHandler.Instance.AddAuthenticateSucceed( new GameCenterHandler.Callback(HandleSuccess_Achievements) );
			GameCenterHandler.Instance.AddAuthenticateFailed( new GameCenterHandler.Callback(HandleFailure_Achievements) );
			GameCenterHandler.Instance.Authenticate();
		}
	}
	
	void HandleSuccess_Achievements()
	{
		GameCenterHandler.Instance.RemoveAuthenticateSucceed( new GameCenterHandler.Callback(HandleSuccess_Achievements) );
		GameCenterHandler.Instance.RemoveAuthenticateFailed( new GameCenterHandler.Callback(HandleFailure_Achievements) );
		GameCenterHandler.Instance.ShowAchievements();
	}
	
	void HandleFailure_Achievements()
	{
		GameCenterHandler.Instance.RemoveAuthenticateSucceed( new GameCenterHandler.Callback(HandleSuccess_Achievements) );
		GameCenterHandler.Instance.RemoveAuthenticateFailed( new GameCenterHandler.Callback(HandleFailure_Achievements) );
	}
	
	public void TriggerWaitAndLoad(string name, bool usingLoader = false)
	{
		StartCoroutine(WaitAndLoad(name, usingLoader));
	}
		
	public void TriggerFadeIn()
	{
		StartCoroutine(FadeIn(new Color(0f, 0f, 0f, 1f), new Color(0f, 0f, 0f, 0f), fadeTime));
	}
	
	public void TriggerFadeOut()
	{
		StartCoroutine(FadeOut(new Color(0f, 0f, 0f, 0f), new Color(0f, 0f, 0f, 1f), fadeTime));
	}
	
	/// <summary>
	/// Blocks UI input, waits one fade length, then loads. With usingLoader the target name is
	/// stored in ToLevelString and the "LoadLevel" scene is loaded instead.
	/// </summary>
	IEnumerator WaitAndLoad(string name, bool usingLoader)
	{
		Debug.Log("WaitAndLoad starts.");
		UIManager.instance.blockInput = true;
		yield return new WaitForSeconds(fadeTime);
		if (usingLoader)
		{
			PersistantInfo.ToLevelString = name;
			Application.LoadLevel("LoadLevel");
		}
		else
		{
			Application.LoadLevel(name);
		}
	}

	/// <summary>
	/// Ramps the plane colour from fromColor toward toColor by elapsed / time. With time 1 and
	/// elapsed 0.5 the alpha is halfway between 1 and 0, at 0.5. After the loop it sets the exact
	/// end colour and hides the plane so it no longer covers the menu.
	/// </summary>
	IEnumerator FadeIn(Color fromColor, Color toColor, float time)
	{
		Debug.Log("FadeIn starts. " + time);
		fadePlane.active = true;
		fadePlane.renderer.material.color = fromColor;
		float elapsed = 0f;
		while (elapsed < time)
		{
			fadePlane.renderer.material.color = Color.Lerp(fromColor, toColor, elapsed / time);
			yield return null;
			elapsed += Time.deltaTime;
		}
		fadePlane.renderer.material.color = toColor;
		fadePlane.active = false;
		Debug.Log("FadeIn done.");
	}

	/// <summary>
	/// Sets the start colour before showing the plane so it appears clear. It stays visible and
	/// opaque at the end, because a scene load is expected to follow.
	/// </summary>
	IEnumerator FadeOut(Color fromColor, Color toColor, float time)
	{
		Debug.Log("FadeOut starts. " + time);
		fadePlane.renderer.material.color = fromColor;
		fadePlane.active = true;
		float elapsed = 0f;
		while (elapsed < time)
		{
			fadePlane.renderer.material.color = Color.Lerp(fromColor, toColor, elapsed / time);
			yield return null;
			elapsed += Time.deltaTime;
		}
		fadePlane.renderer.material.color = toColor;
		Debug.Log("FadeOut done.");
	}
}
