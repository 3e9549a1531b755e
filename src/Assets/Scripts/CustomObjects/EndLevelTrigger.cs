/*
 * Runs the end-of-level finish screen as a coroutine. It freezes play and game time, swaps the HUD
 * to the GUI_Finish panel and shows this level's junk beside the saved totals. It then ticks each
 * kind up in the order diamonds, fruit, metal, candy, soulless. DelayedCount does the visible
 * count-up through GUIHandler, while CountLoot launches flying icons and paces the kinds.
 * GUIHandler's CountedJunk flag, set once every shown total reaches its target, cuts every wait
 * short and ends the screen by restoring Time.timeScale.
 */
using UnityEngine;
using System.Collections;

// The end of a level: counts the junk Finn collected into the saved totals, on the finish screen.
// The frozen guest at the end of a level is one; a boss level has one of its own.
public class EndLevelTrigger : EnemyScript
{
	public Sounds sounds;
	
	[System.Serializable]
	public class  Sounds
	{
		public AudioClip chip;
		public AudioClip crush;
		public AudioClip[] finish;
		
		public AudioClip scoring;
		public AudioClip scoreSong;
	}
	
	/// <summary>
	/// When this is anything but an empty string, the finish screen hides the blacksmith button.
	/// </summary>
	public string comicName;
	
	public EnemyData triggerData = new EnemyData();
	
	public override EnemyData DataHolder
	{
		get { return triggerData; }
	}
	
	void Start()
	{
		finnReference = FinnMovement.Instance;
	}
	
	public IEnumerator CountLoot()
	{
		if(sounds.scoreSong)
			AudioSource.PlayClipAtPoint(sounds.scoreSong, Vector3.zero);
		SoundPlayer.CreateSourceAtPoint(sounds.scoring, finnReference.transform, false);
		SliceHandling.Instance.LockTouch();
		finnReference.LockMovement();
		// The pause flag and the touch and movement locks keep Finn and the slicing idle while the
		// screen is up; CountLoot itself restores only Time.timeScale.
		PauseContainer.IsPaused = true;

		UIPanelManager.instance.Dismiss();
		UIPanelManager.instance.BringIn("GUI_Finish");
		
		if(comicName != string.Empty)
		{
			GUIHandler.Instance.blacksmithButton.SetActiveRecursively(false);
		}

		// analytics
		
		string appName = Application.loadedLevelName;
		BangoMapping.Send(
			"Game_Complete",
			appName+" Success",
			"Game",
			"Game Complete", 
			"AYAKM",
			"CN"
			);
		
		
		
		// The finish animation is started through RealTimeAnimation because Time.timeScale is set
		// to 0 below, and an ordinary animation would not advance.
		Transform childGUI = GUIHandler.Instance.transform.FindChild("GUI_Finish");
		if(childGUI)
		{
			Transform childAnimHolder = childGUI.FindChild("AnimHolder");
			if(childAnimHolder)
			{
				RealTimeAnimation realtimeRef = childAnimHolder.GetComponent<RealTimeAnimation>();
				if(realtimeRef)
				{
					realtimeRef.AnimStart();
				}
				else
				{
					Debug.LogWarning("No RealTimeAnimtaion script found");
				}
			}
			else
			{
				Debug.LogWarning("No AnimHolder object found");
			}
		}
		else
		{
			Debug.LogWarning("No GUI_Finish object found");
		}
		
		// candy-numbers
		int thisLevelCandy = FinnMovement.Instance.CollectedCandy;
		
		// diamond-numbers
		int thisLevelDiamond = FinnMovement.Instance.CollectedDiamond;
		
		// fruit-numbers
		int thisLevelFruit = FinnMovement.Instance.CollectedFruit;
		
		// metal-numbers
		int thisLevelMetal = FinnMovement.Instance.CollectedMetal;
		
		// soulless-numbers
		int thisLevelSoulless = FinnMovement.Instance.CollectedSoulless;
		
		// old treasure
		int totalCandy; 
		PersistantData.Instance.GetData(PersistantData.Save.Candy, out totalCandy);
		int totalDiamond;
		PersistantData.Instance.GetData(PersistantData.Save.Diamonds, out totalDiamond);
		int totalFruit;
		PersistantData.Instance.GetData(PersistantData.Save.Fruits, out totalFruit);
		int totalMetal;
		PersistantData.Instance.GetData(PersistantData.Save.Metal, out totalMetal);
		int totalSoulless;
		PersistantData.Instance.GetData(PersistantData.Save.Soulless, out totalSoulless);
		
		// Starts GUIHandler's count: each shown total begins at the saved total, and its target is
		// that plus this level's amount. With nothing collected, every target already equals its
		// shown value, so CountedJunk turns true on GUIHandler's next Update.
		GUIHandler.Instance.UpdateCountdown(thisLevelCandy, totalCandy,
										   thisLevelDiamond, totalDiamond,
										   thisLevelFruit, totalFruit, 
										   thisLevelMetal, totalMetal,
										   thisLevelSoulless, totalSoulless);
		
		FinnMovement.Instance.AddCollectedToTreasure();
		
		// Cleared after UpdateCountdown so the waits below start from a fresh flag. The waits use
		// NewTime, which runs on real time, because Time.timeScale is 0 from the next line on.
		GUIHandler.Instance.CountedJunk = false;
		Time.timeScale = 0;
		
		float waitBeforeCount = NewTime.TotalTime + 1.5f;
		while(NewTime.TotalTime < waitBeforeCount && !GUIHandler.Instance.CountedJunk)
			yield return null;
		
		int everyXm = 5;
		int everyX = 0;
		
		// DelayedCount does this kind's visible count-up in parallel; the loop below only paces
		// the screen and launches icons.
		if(thisLevelDiamond > 0 && !GUIHandler.Instance.CountedJunk)
			StartCoroutine(DelayedCount(PickupType.Diamonds, thisLevelDiamond, totalDiamond));
		
		while(thisLevelDiamond > 0 && !GUIHandler.Instance.CountedJunk)
		{
			thisLevelDiamond--;
			totalDiamond++;
			
			// An icon flies every fifth pass: with 12 diamonds, everyX is 0 on passes 1, 6 and 11,
			// so three icons fly.
			if(everyX == 0)
				StartCoroutine(GUIHandler.Instance.JunkToPosition(PickupType.Diamonds));
			everyX = (everyX + 1) % everyXm;
			yield return null;
		}

		waitBeforeCount = NewTime.TotalTime + 0.5f;
		while(NewTime.TotalTime < waitBeforeCount && !GUIHandler.Instance.CountedJunk)
			yield return null;

		everyX = 0;
		
		if(thisLevelFruit > 0 && !GUIHandler.Instance.CountedJunk)
			StartCoroutine(DelayedCount(PickupType.Fruit, thisLevelFruit, totalFruit));
		
		while(thisLevelFruit > 0 && !GUIHandler.Instance.CountedJunk)
		{
			thisLevelFruit--;
			totalFruit++;
			if(everyX == 0)
				StartCoroutine(GUIHandler.Instance.JunkToPosition(PickupType.Fruit));
			everyX = (everyX + 1) % everyXm;
			yield return null;
		}

		waitBeforeCount = NewTime.TotalTime + 0.5f;
		while(NewTime.TotalTime < waitBeforeCount && !GUIHandler.Instance.CountedJunk)
			yield return null;
		everyX = 0;
		
		if(thisLevelMetal > 0 && !GUIHandler.Instance.CountedJunk)
			StartCoroutine(DelayedCount(PickupType.Metal, thisLevelMetal, totalMetal));
		
		while(thisLevelMetal > 0 && !GUIHandler.Instance.CountedJunk)
		{
			thisLevelMetal--;
			totalMetal++;
			if(everyX == 0)
				StartCoroutine(GUIHandler.Instance.JunkToPosition(PickupType.Metal));
			everyX = (everyX + 1) % everyXm;
			yield return null;
		}

		waitBeforeCount = NewTime.TotalTime + 0.5f;
		while(NewTime.TotalTime < waitBeforeCount && !GUIHandler.Instance.CountedJunk)
			yield return null;
		everyX = 0;
		
		if(thisLevelCandy > 0 && !GUIHandler.Instance.CountedJunk)
			StartCoroutine(DelayedCount(PickupType.Candy, thisLevelCandy, totalCandy));
		
		while(thisLevelCandy > 0 && !GUIHandler.Instance.CountedJunk)
		{
			thisLevelCandy--;
			totalCandy++;
			if(everyX == 0)
				StartCoroutine(GUIHandler.Instance.JunkToPosition(PickupType.Candy));
			everyX = (everyX + 1) % everyXm;
			yield return null;
		}

		waitBeforeCount = NewTime.TotalTime + 0.5f;
		while(NewTime.TotalTime < waitBeforeCount && !GUIHandler.Instance.CountedJunk)
			yield return null;
		everyX = 0;
		if(thisLevelSoulless > 0 && !GUIHandler.Instance.CountedJunk)
			StartCoroutine(DelayedCount(PickupType.Soulless, thisLevelSoulless, totalSoulless));
		
		while(thisLevelSoulless > 0 && !GUIHandler.Instance.CountedJunk)
		{
			thisLevelSoulless--;
			totalSoulless++;
			if(everyX == 0)
				StartCoroutine(GUIHandler.Instance.JunkToPosition(PickupType.Soulless));
			everyX = (everyX + 1) % everyXm;
			yield return null;
		}

		// After the last kind, waits for GUIHandler to report every total counted before letting
		// game time run again.
		while(!GUIHandler.Instance.CountedJunk)
			yield return null;
		
		Time.timeScale = 1;
	}

	IEnumerator DelayedCount(PickupType type, int thisLevel, int total)
	{
		// Waits 0.7 seconds of real time before ticking, or skips the wait once the count is
		// marked done.
		float waitBeforeCount = NewTime.TotalTime + 0.7f;
		while(NewTime.TotalTime < waitBeforeCount && !GUIHandler.Instance.CountedJunk)
			yield return null;

		int everyX = 0;
		int everyXm = 5;
		while(thisLevel > 0 && !GUIHandler.Instance.CountedJunk)
		{
			thisLevel--;
			total++;
			// Each frame adds one and pushes the total to GUIHandler. With thisLevel 3 and total
			// 10, the text reads 11, 12, 13, and the sound plays only on the first tick because
			// everyX cycles 0 to 4. Reaching total plus thisLevel is what lets GUIHandler set
			// CountedJunk.
			GUIHandler.Instance.UpdateCountup(type, total);
			if(everyX == 0)
				GUIHandler.Instance.PlayPickupSound(type);
			everyX = (everyX + 1) % everyXm;
			yield return null;
		}
	}
}
