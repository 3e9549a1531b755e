/*
 * Drives the map panel. Start fades in, hooks map enter and exit events, registers for blacksmith
 * completion and starts button pulse animations when there is news. It then either jumps to the
 * shop or schedules the six-second watch message. Buttons move to other panels or scenes through
 * PersistantInfo fields, which record where the player came from and what the loader scene should
 * open. Fade and load coroutines use the shared fadeTime, so panel swaps and loads happen when the
 * screen is fully black.
 */
using UnityEngine;
using System.Collections;

public class MapMenuControl : PanelControl
{
    public GameObject	fadePlane;
	public Animation	watchShowNotification;
	/// <summary>
	/// True only while EncourageWatchingAdventureTime is still in its six-second wait; ExitingMap
	/// reads it to decide between stopping the wait and playing the exit animation.
	/// </summary>
	private bool		waitingToShowWatchMessage;

    protected float  fadeTime = 1.0f;
	
	public Animation blacksmithtNotification;
	public Transform blacksmithButtonRef;
	public Transform concertButtonRef;
	
	public ScrollableCamera	scrollableRef;
	
	protected override void Awake()
	{
        base.Awake();
	}
	
	protected override void Start()
	{
		base.Start();
		
		Debug.Log( "MapMenuControl.Start() came from " + PersistantInfo.FromType + " # " + PersistantInfo.FromNumber );
    	
		// Set it immediately, so the comic can't accidentally play music
		AudioListener.volume = (PersistantInfo.SoundFX) ? 1f : 0f;
    	
    	// Begin the fade in
		TriggerFadeIn ();
		
		AddBringInCallback( "GUI_Map", EnteringMap );
		AddDismissCallback( "GUI_Map", ExitingMap );
		
		Debug.Log( "GRS [" + SettingsContainer.GuestsRescuedString() + "]" );
		
		if( BlacksmithDB.Instance )
		{
			BlacksmithDB.Instance.RegisterCallback( new BlacksmithDB.BlacksmithCallback(BlacksmithFinished) );
		}
		else
		{
			Debug.LogWarning("MapMenuControl found no BlacksmithDB.");
		}
		
		// GetInt returns 0 for a missing key, so a player with no "HasMetBlacksmith" preference
		// also gets the pulsing button.
		if (PersistantInfo.AnimateBlacksmithButton || PlayerPrefs.GetInt("HasMetBlacksmith") == 0)
		{
			StartBlacksmithButtonAnimating();
		}
		
		if (PersistantInfo.NewGuest)
		{
			StartConcertButtonAnimating();
		}
		
		// force the 'back' stack later if we are coming from the shop
		Debug.Log( "Humm " + PersistantInfo.FromType + " " + PersistantInfo.ToType );
		// This arrival pair sends the player straight to the shop; Story buttons set ToType to
		// ComicMenu, which is half of this check.
		if ( PersistantInfo.FromType == PersistantInfo.FromMenuType.Comic && PersistantInfo.ToType == PersistantInfo.FromMenuType.ComicMenu )
		{
			scrollableRef.LeavingMap();
			Goto( "GUI_Shop" );
		}
		else
		{
			PersistantInfo.FromType = PersistantInfo.FromMenuType.Map;
			// Started by name so that ExitingMap can stop it with StopCoroutine by the same
			// string.
			StartCoroutine("EncourageWatchingAdventureTime");
		}
	}

	private void BlacksmithFinished( int lastItemIndex, bool hilt )
	{
		Debug.Log ("MapMenuControl.BlacksmithFinished() called.");
		if( blacksmithtNotification )
		{
			blacksmithtNotification.Play();
		}
		PersistantInfo.AnimateBlacksmithButton = true;
		StartBlacksmithButtonAnimating();
	}
	
	IEnumerator EncourageWatchingAdventureTime()
	{
		waitingToShowWatchMessage = true;
		yield return new WaitForSeconds(6);
		
		if (watchShowNotification)
		{
			watchShowNotification.Play("WatchMessage_BringIn");
		}
		waitingToShowWatchMessage = false;
	}

	public void MainMenuButton()
	{
		BangoMapping.Send("Click", "Quit to Main Menu", "Home, Game", string.Empty, "AYAKM", "LORVORIX");
		TriggerWaitAndLoad("MainMenu");
		TriggerFadeOut();
	}
	
	public void GuestListButton()
	{
		scrollableRef.LeavingMap();
		Goto( "GUI_Guestlist" );
	}

	public void PartyButton()
	{
		scrollableRef.LeavingMap();
		StartCoroutine(FadeToParty());
	}
	
	/// <summary>
	/// Input stays blocked for both fades. The panel is swapped after one fade length, while the
	/// screen is black, and input returns once the fade in has had its time.
	/// </summary>
	IEnumerator FadeToParty()
	{
		UIManager.instance.blockInput = true;
		TriggerFadeOut();
		yield return new WaitForSeconds(fadeTime);
		Goto( "GUI_Party" );
		TriggerFadeIn();
		yield return new WaitForSeconds(fadeTime);
		UIManager.instance.blockInput = false;
	}
	
	public void BackFromPartyButton()
	{
		StartCoroutine(FadeFromParty());
	}
	
	/// <summary>
	/// Same timing as FadeToParty, with Back and a camera reset done while the screen is black.
	/// </summary>
	IEnumerator FadeFromParty()
	{
		UIManager.instance.blockInput = true;
		TriggerFadeOut();
		yield return new WaitForSeconds(fadeTime);
		Back();
		scrollableRef.ResetCamPosAndSize();
		TriggerFadeIn();
		yield return new WaitForSeconds(fadeTime);
		UIManager.instance.blockInput = false;
	}

	public void BlacksmithButton()
	{
		scrollableRef.LeavingMap();
		PersistantInfo.AnimateBlacksmithButton = false;
		BangoMapping.Send("Click", "Blacksmith", "Home", string.Empty, "AYAKM", "LORVORIX");
		TriggerWaitAndLoad("BlacksmithMenu");
		TriggerFadeOut();
	}

	public void ShopButton()
	{
		scrollableRef.LeavingMap();
		Goto( "GUI_Shop" );
		scrollableRef.ResetCamPosAndSize();
	}

	/// <summary>
	/// Each Story button stores the comic name and sets the from and to types to ComicMenu before
	/// loading through the loader scene; WaitAndLoad writes the same name to ToLevelString again.
	/// </summary>
	public void Story1Button()
	{
		PersistantInfo.FromType = PersistantInfo.FromMenuType.ComicMenu;
		PersistantInfo.ToType = PersistantInfo.FromMenuType.ComicMenu;
		PersistantInfo.ToLevelString = "Comic01";
		TriggerFadeOut();
		TriggerWaitAndLoad("Comic01", true);
	}
	
	public void Story2Button()
	{
		PersistantInfo.FromType = PersistantInfo.FromMenuType.ComicMenu;
		PersistantInfo.ToType = PersistantInfo.FromMenuType.ComicMenu;
		PersistantInfo.ToLevelString = "Comic02";
		TriggerFadeOut();
		TriggerWaitAndLoad("Comic02", true);
	}
	
	public void Story3Button()
	{
		PersistantInfo.FromType = PersistantInfo.FromMenuType.ComicMenu;
		PersistantInfo.ToType = PersistantInfo.FromMenuType.ComicMenu;
		PersistantInfo.ToLevelString = "Comic03";
		TriggerFadeOut();
		TriggerWaitAndLoad("Comic03", true);
	}
	
	public void Story4Button()
	{
		PersistantInfo.FromType = PersistantInfo.FromMenuType.ComicMenu;
		PersistantInfo.ToType = PersistantInfo.FromMenuType.ComicMenu;
		PersistantInfo.ToLevelString = "Comic04";
		TriggerFadeOut();
		TriggerWaitAndLoad("Comic04", true);
	}
	
	public void Story5Button()
	{
		PersistantInfo.FromType = PersistantInfo.FromMenuType.ComicMenu;
		PersistantInfo.ToType = PersistantInfo.FromMenuType.ComicMenu;
		PersistantInfo.ToLevelString = "Comic05";
		TriggerFadeOut();
		TriggerWaitAndLoad("Comic05", true);
	}
	
	public void Story6Button()
	{
		PersistantInfo.FromType = PersistantInfo.FromMenuType.ComicMenu;
		PersistantInfo.ToType = PersistantInfo.FromMenuType.ComicMenu;
		PersistantInfo.ToLevelString = "Comic06";
		TriggerFadeOut();
		TriggerWaitAndLoad("Comic06", true);
	}
	
	public void Story7Button()
	{
		PersistantInfo.FromType = PersistantInfo.FromMenuType.ComicMenu;
		PersistantInfo.ToType = PersistantInfo.FromMenuType.ComicMenu;
		PersistantInfo.ToLevelString = "Comic07";
		TriggerFadeOut();
		TriggerWaitAndLoad("Comic07", true);
	}
	
	public void Story8Button()
	{
		PersistantInfo.FromType = PersistantInfo.FromMenuType.ComicMenu;
		PersistantInfo.ToType = PersistantInfo.FromMenuType.ComicMenu;
		PersistantInfo.ToLevelString = "Comic08";
		TriggerFadeOut();
		TriggerWaitAndLoad("Comic08", true);
	}
	
	public void EnteringMap() // this is an event from the GUIPanel now!
	{
		scrollableRef.EnteringMap();
		if (watchShowNotification)
			watchShowNotification.Play("WatchMessage_BringIn");
	}
	
	/// <summary>
	/// If the watch message is still waiting it is cancelled and never shown; otherwise the message
	/// is animated out.
	/// </summary>
	public void ExitingMap() // this is an event from the GUIPanel now!
	{
		if (waitingToShowWatchMessage)
		{
			StopCoroutine("EncourageWatchingAdventureTime");
			waitingToShowWatchMessage = false;
		}
		else if (watchShowNotification)
		{
			watchShowNotification.Play("WatchMessage_BringOut");
		}
	}
	
	public void StartBlacksmithButtonAnimating()
	{
		if (blacksmithButtonRef)
		{
			StartCoroutine( BlacksmithButtonAnimate() );
		}
	}
	
	/// <summary>
	/// Pulses the scale between 1 and 1.15 using the absolute cosine, which repeats about every
	/// 0.76 s (pi / 4.12). Real time is used, so a time scale of zero does not freeze it. It stops
	/// once both conditions clear or the transform is gone.
	/// </summary>
	IEnumerator BlacksmithButtonAnimate()
	{
		while ((PersistantInfo.AnimateBlacksmithButton || PlayerPrefs.GetInt("HasMetBlacksmith") == 0) && blacksmithButtonRef)
		{
			float time = Time.realtimeSinceStartup;
			blacksmithButtonRef.localScale = (Vector3.one + (Vector3.one * (Mathf.Abs(0.15f*Mathf.Cos(time*4.12f)) )));
			yield return null;
		}
	}
	
	public void StartConcertButtonAnimating()
	{
		if (concertButtonRef)
		{
			StartCoroutine( ConcertButtonAnimate() );
		}
	}
	
	/// <summary>
	/// Same pulse as the blacksmith button but with sine, so when both run the two buttons peak at
	/// different moments.
	/// </summary>
	IEnumerator ConcertButtonAnimate()
	{
		while (PersistantInfo.NewGuest && concertButtonRef)
		{
			float time = Time.realtimeSinceStartup;
			concertButtonRef.localScale = (Vector3.one + (Vector3.one * (Mathf.Abs(0.15f*Mathf.Sin(time*4.12f)) )));
			yield return null;
		}
	}

	// NOTE: NEVER CALL LOAD MAP BEFORE THIS
	public void LoadLevel(int index)
	{
		// The "d3" format pads to three digits, so index 7 loads "Level_007" through the loader
		// scene.
		Debug.Log( "LoadLevel(index) Level_" + index.ToString( "d3" ) );
		TriggerFadeOut();
		TriggerWaitAndLoad("Level_" + index.ToString("d3"), true);
	}
	
	// NOTE: NEVER CALL LOAD MAP BEFORE THIS
	public void LoadLevel(string name, int followedByLevel = -1)
	{
		Debug.Log("MapMenuControl.LoadLevel(" + name + ", " + followedByLevel + ")" );
		TriggerFadeOut();
		TriggerWaitAndLoad(name);
		// Values 0 to 20 record the level that should follow, such as 5 giving ToNumber 5 and
		// "Level_005". A value of 24 sets "Boss_04" without touching ToNumber, and any other value
		// leaves PersistantInfo alone. These writes happen at once, well before the delayed load.
		if (followedByLevel >= 0 && followedByLevel <= 20)
		{
			PersistantInfo.FromType = PersistantInfo.FromMenuType.Map;
			PersistantInfo.ToType = PersistantInfo.FromMenuType.Level;
			PersistantInfo.ToNumber = followedByLevel;
			PersistantInfo.ToLevelString = "Level_" + followedByLevel.ToString("d3");
		}
		else if (followedByLevel == 24)
		{
			PersistantInfo.FromType = PersistantInfo.FromMenuType.Map;
			PersistantInfo.ToType = PersistantInfo.FromMenuType.Level;
			PersistantInfo.ToLevelString = "Boss_04";
		}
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
	/// Same as the main menu version: blocks input, waits one fade length, then loads either the
	/// named scene or the loader scene with the name stored in ToLevelString.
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
	/// Lerps alpha from 1 to 0 over fadeTime, sets the exact end colour and then hides the plane.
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
	/// Lerps alpha from 0 to 1 and leaves the plane shown; FadeToParty and FadeFromParty rely on it
	/// staying black until their fade in starts.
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
