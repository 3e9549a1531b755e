/*
 * Holds the control, music and sound options in one shared SettingsData object, and caches
 * per-guest rescue states as digit characters. The static constructor loads only the control
 * method from PersistantData, and music and sound start at their defaults. Guest states load
 * lazily on first access and are kept at 45 entries, with slot 0 forced to '1'. Each change
 * recounts rescued guests and reports achievements through GameCenterHandler; nothing here writes
 * guest states back to storage.
 */
using UnityEngine;

public static class SettingsContainer
{
	public class SettingsData
	{
		public int optionsControl;
		public bool optionsMusic;
		public bool optionsSound;
		/// <summary>
		/// The Def fields capture the constructor values, so ResetToDefaults restores control 0
		/// with music and sound on.
		/// </summary>
		public int optionsControlDef;
		public bool optionsMusicDef;
		public bool optionsSoundDef;
		
		public SettingsData()
		{
			optionsControl = 0;
			optionsMusic = true;
			optionsSound = true;
			
			optionsControlDef = optionsControl;
			optionsMusicDef = optionsMusic;
			optionsSoundDef = optionsSound;
		}
	}

	static SettingsData data; 
	
	static SettingsContainer()
	{
		data = new SettingsData();
		
		// A negative stored value is replaced by 0 and saved at once.
		PersistantData.Instance.GetData (PersistantData.Save.ControlsMethod, out data.optionsControl);
		if (data.optionsControl < 0) 
		{
			data.optionsControl = 0;
			PersistantData.Instance.SetData(PersistantData.Save.ControlsMethod, data.optionsControl);
			PersistantData.Instance.Write();
		}
	}
	
	public static int OptionsControl
	{
		get { return data.optionsControl; }
		set { data.optionsControl = value; }
	}
	
	public static bool OptionsMusic
	{
		get { return data.optionsMusic; }
		set { data.optionsMusic = value; }
	}
	
	public static bool OptionsSound
	{
		get { return data.optionsSound; }
		set { data.optionsSound = value; }
	}
	
	public static void ResetToDefaults()
	{
		data.optionsControl = data.optionsControlDef;
		data.optionsMusic = data.optionsMusicDef;
		data.optionsSound = data.optionsSoundDef;
	}
	
	/// <summary>
	/// Copies the three current values and leaves the defaults as they are.
	/// </summary>
	public static void SetData( SettingsData newData ) 
	{
		data.optionsControl = newData.optionsControl;
		data.optionsMusic = newData.optionsMusic;
		data.optionsSound = newData.optionsSound;
	}
	
	/// <summary>
	/// Returns the live object rather than a copy, so changes made to it change the settings
	/// directly.
	/// </summary>
	public static SettingsData GetData() 
	{
		return data;
	}
	
	/// <summary>
	/// Holds one character per guest, with '0' meaning not rescued. It is null until first use and
	/// again after FlushGuestRescued.
	/// </summary>
	static char[] rescued;
	static int maxNumberOfGuests = 45;
	
	public static string GuestsRescuedString()
	{
		if (rescued == null)
		{

			Debug.Log("GRS rescued is zero. Cache from persistant");
			CacheFromPersistant();
		}

		return new string(rescued);
	}
	
	/// <summary>
	/// The next access reloads from persistent data, discarding changes made through
	/// SetGuestRescuedState since the last load.
	/// </summary>
	public static void FlushGuestRescued()
	{
		rescued = null;
	}
	
	public static void SetGuestRescuedState(int guestIndex, int state)
	{
		if ( rescued == null )
		{
			Debug.Log("SGRS: rescued is zero. Cache from persistant");
			CacheFromPersistant();
		}

		// Only indices at or past the end are rejected, with a log and no change.
		if (guestIndex >= rescued.Length)
		{
			Debug.Log("SGRS: guestIndex out of bounds " + guestIndex + " > " + rescued.Length);
			return;
		}
		

		// State 1 becomes '1', which GetGuestRescuedState turns back into 1; the mapping holds for
		// 0 to 9.
		char newState = (char)(state + '0');
		
		rescued[guestIndex] = newState;

		// Runs on every change, so the 30- and 40-guest achievements are reported again each time
		// a threshold is met.
		CountRescuedForAchievement();


		// These achievements depend only on the index and, for 5 and 20, on the player's level
		// state; the state value passed in is not checked.
		if (GameCenterHandler.Instance)
		{
			if (guestIndex == 5)
			{
				if(FinnMovement.Instance.AngeredGhostOnLevel == false)
				{
					string achievementID = GameCenterHandler.Instance.GetAchievementId((int)GC_AchievementTypes.MR_APAtheist);
					GameCenterHandler.Instance.ReportProgress(achievementID, 100.0f);
					Debug.LogWarning("ACHIEVEMENT: "+achievementID);
				}
			}
			else if (guestIndex == 20)
			{
				if(FinnMovement.Instance.HasBeenHurtOnLevel == false)
				{
					string achievementID = GameCenterHandler.Instance.GetAchievementId((int)GC_AchievementTypes.FairyPrincess);
					GameCenterHandler.Instance.ReportProgress(achievementID, 100.0f);
					Debug.LogWarning("ACHIEVEMENT: "+achievementID);
				}
			}
			else if (guestIndex == 41)
			{
				string achievementID = GameCenterHandler.Instance.GetAchievementId((int)GC_AchievementTypes.RM_RickMorty);
				GameCenterHandler.Instance.ReportProgress(achievementID, 100.0f);
				Debug.LogWarning("ACHIEVEMENT: "+achievementID);
			}
			else if (guestIndex == 42)
			{
				string achievementID = GameCenterHandler.Instance.GetAchievementId((int)GC_AchievementTypes.AS_AdventureFilmMaker);
				GameCenterHandler.Instance.ReportProgress(achievementID, 100.0f);
				Debug.LogWarning("ACHIEVEMENT: "+achievementID);
			}
			else if (guestIndex == 43)
			{
				string achievementID = GameCenterHandler.Instance.GetAchievementId((int)GC_AchievementTypes.AT_AdventureTimeWithFinnJake);
				GameCenterHandler.Instance.ReportProgress(achievementID, 100.0f);
				Debug.LogWarning("ACHIEVEMENT: "+achievementID);
			}
			else if (guestIndex == 44)
			{
				string achievementID = GameCenterHandler.Instance.GetAchievementId((int)GC_AchievementTypes.AJ_AdventureOfAJakecito);
				GameCenterHandler.Instance.ReportProgress(achievementID, 100.0f);
				Debug.LogWarning("ACHIEVEMENT: "+achievementID);
			}
		}


		Debug.Log("SGR guestIndex " + guestIndex + " set to " + newState);
	}
	
	public static int GetGuestRescuedState(int guestIndex)
	{

		if (rescued == null)
		{
			Debug.Log("GGRS: rescued is zero. Cache from persistant");
			CacheFromPersistant();
		}

		if (guestIndex >= rescued.Length)
		{
			Debug.Log("GGRS: guestIndex out of bounds " + guestIndex + " > " + rescued.Length);
			return 0;
		}
		
		
		// Inverts the '0' offset used by SetGuestRescuedState; out-of-range indices read as 0.
		return rescued[guestIndex] - '0';
	}
	
	private static void CacheFromPersistant()
	{
		string found;
		PersistantData.Instance.GetData(PersistantData.Save.RescuedGuest, out found);
		// A stored string of 40 characters is copied and padded with five '0's to 45; a longer one
		// is cut to 45.
		if(found.Length != maxNumberOfGuests) 
		{
			Debug.Log("CFP rescuedString length mismatch " + found.Length + " != " + maxNumberOfGuests);
			
			char[] prevRescued = found.ToCharArray();
			
			rescued = new char[maxNumberOfGuests];
			int i = 0;
			for (; i < Mathf.Min(maxNumberOfGuests, prevRescued.Length); i++) 
			{
				rescued[i] = prevRescued[i];
			}
			
			for (; i < maxNumberOfGuests; i++) 
			{
				rescued[i] = '0';
			}
			
			Debug.Log("CFP copied " + i);
		}
		else 
		{
			rescued = found.ToCharArray();
			Debug.Log("CFP rescued populated with " + rescued.Length + " chars");
		}
		
		// the Bama is always there
		rescued[0] = '1';	
	}
	
	private static void CountRescuedForAchievement()
	{
		int rescuedCount = 0;

		// Counts slots 1 to 40 inclusive, skipping slot 0, which is always '1'. Any character
		// other than '0' counts as rescued.
		for(int i = 1; i <= Mathf.Min(40, rescued.Length); i++)
		{
			//Count all that have been rescued..
			if(rescued[i] != '0')
			{
				rescuedCount++;
			}
		}
		
		Debug.LogWarning("CountRescuedForAchievement() rescuedCount:" + rescuedCount);
		
		if(GameCenterHandler.Instance)
		{
				// Both checks run, so 40 or more rescued guests reports both achievements.
				if(rescuedCount >= 30)
				{
					//Rescue 30 levels..
					string achievementID = GameCenterHandler.Instance.GetAchievementId((int)GC_AchievementTypes.Adventurer);
					GameCenterHandler.Instance.ReportProgress(achievementID, 100.0f);
					Debug.LogWarning("ACHIEVEMENT: "+achievementID);
					
				}	
				
				if(rescuedCount >= 40)
				{
					//Rescue 40 levels
					string achievementID = GameCenterHandler.Instance.GetAchievementId((int)GC_AchievementTypes.Lacky);
					GameCenterHandler.Instance.ReportProgress(achievementID, 100.0f);
					Debug.LogWarning("ACHIEVEMENT: "+achievementID);
				}
		}
		else
		{
			Debug.LogWarning("No GameCenter object found.");
		}
		
	}
}
