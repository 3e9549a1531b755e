/*
 * Signs the local user in to the platform's social service through Unity's Social API, keeps a
 * copy of their achievements and reports achievement progress, all from one object that lasts
 * across scenes. Start calls Authenticate. On success, HandleAuthenticated starts an achievement
 * load and calls the authenticateSucceed subscribers; on failure it calls the authenticateFailed
 * subscribers. HandleAchievementsLoaded stores the loaded array in achievementsHolder, which
 * GetCompletedAchievements and ReportProgress read, and then fires achievementsLoaded. Each
 * successful progress report reloads the achievements so the stored copy follows the server.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;

	public class GameCenterHandler : MonoBehaviour {
	
	// Public delegates.
	public delegate void Callback();
	
	// Indices into achievementIdStrings.
	public enum AchievementType { frozenGuest = 20, rescuedGuest = 21 }
	
	// Fill in bundle id and achievements ids.
	public string gameBundleIdString;
	public string[] leaderboardIdStrings;
	public string[] achievementIdStrings;
	
	public GameObject menuObject;
	
	private ILeaderboard leaderboardHolder;
	private IAchievement[] achievementsHolder;
	
	private static GameCenterHandler instance = null;
	
	public bool isAuthenticated
	{
		get
		{
			return Social.localUser.authenticated;
		}
	}
	
	public Callback authenticateSucceed
	{
		get;
		set;
	}
	
	public Callback authenticateFailed
	{
		get;
		set;
	}
	
	public Callback achievementsLoaded
	{
		get;
		set;
	}
	
	public static GameCenterHandler Instance
	{
		get
		{
			return instance;
		}
	}
	
	/// <summary>
	/// The first instance is kept and survives scene loads; any later copy destroys its own
	/// GameObject, so Instance keeps pointing at the first one.
	/// </summary>
	void Awake()
	{
    	if (instance != null) {
    		Destroy(this.gameObject);
    		Debug.Log("Removing duplicate GameCenterHandler object.");
    	} else {
    		instance = this;
    		DontDestroyOnLoad(this.gameObject);
    		Debug.Log("GameCenterHandler object set up.");
    	}
	}
	
	void Start()
	{
		Authenticate();
		
		GameCenterPlatform.ShowDefaultAchievementCompletionBanner(true);
	}
	
	public void AddAuthenticateSucceed(Callback call)
	{
		authenticateSucceed += call;
	}
	
	public void RemoveAuthenticateSucceed(Callback call)
	{
		authenticateSucceed -= call;
	}
	
	public void AddAuthenticateFailed(Callback call)
	{
		authenticateFailed += call;
	}
	
	public void RemoveAuthenticateFailed(Callback call)
	{
		authenticateFailed -= call;
	}
	
	public void AddAchievementsLoaded(Callback call)
	{
		achievementsLoaded += call;
	}
	
	public void RemoveAchievementsLoaded(Callback call)
	{
		achievementsLoaded -= call;
	}
	
	public string GetAchievementId(int index)
	{
		// Joins the bundle id and the entry with a dot, so bundle "a.b" and entry "c" give
		// "a.b.c". An index outside the array throws.
		return gameBundleIdString + "." + achievementIdStrings[index];
	}
	
	public int GetIndexOfAchievementId(string achievementID)
	{
		// Stays -1 when no full id built by GetAchievementId matches; otherwise it holds the first
		// matching index.
		int index = -1;
		for (int i = 0; i < achievementIdStrings.Length; i++)
		{
			if (achievementID == GetAchievementId(i))
			{
				index = i;
				break;
			}
		}
		
		return index;
	}
	
	public string[] GetCompletedAchievements()
	{
		// Stays null when the user is not signed in or nothing has loaded yet, so callers must
		// tell null apart from an empty array.
		string[] completedAchievements = null;
		if (isAuthenticated && achievementsHolder != null)
		{
			// The first pass counts completed entries so the result array gets its exact size.
			// With three stored achievements and only the second completed, the result has one id.
			int completedLength = 0;
			foreach (IAchievement achievement in achievementsHolder)
			{
				if (achievement.completed)
				{
					completedLength++;
				}
			}
			
			int j = 0;
			completedAchievements = new string[completedLength];
			for (int i = 0; i < achievementsHolder.Length; i++)
			{
				if (achievementsHolder[i].completed)
				{
					completedAchievements[j++] = achievementsHolder[i].id;
				}
			}
		}

		return completedAchievements;
	}
	
	public void Authenticate()
	{
		// Authenticate if we are not authenticated.
		if (!isAuthenticated)
		{
			// Runs only when not signed in, so repeated calls do not fire the subscribers again.
			Social.localUser.Authenticate(HandleAuthenticated);
		}
	}
	
	// This function gets called when Authenticate completes.
	// Note that if the operation is successful, Social.localUser will contain data from the server.
	void HandleAuthenticated(bool success)
	{
		Debug.Log("*** HandleAuthenticated: success = " + success);
		
		if (success)
		{
			Debug.Log("id " + Social.localUser.id +
					  "\nname:" + Social.localUser.userName);
			
			// The load finishes later, so authenticateSucceed subscribers may run before
			// achievementsHolder is filled.
			Social.LoadAchievements(HandleAchievementsLoaded);
			
			if (authenticateSucceed != null)
			{
				authenticateSucceed();
			}
		}
		else
		{
			if (authenticateFailed != null)
			{
   				authenticateFailed();
			}
		}
	}
	
	void HandleAchievementsLoaded(IAchievement[] achievements)
	{
		Debug.Log("*** HandleAchievementsLoaded");
		
		// Replaces the stored copy before the subscribers run, so they see the new data.
		achievementsHolder = achievements;
		if (achievementsLoaded != null)
		{
   			achievementsLoaded();
		}

		foreach (IAchievement achievement in achievementsHolder)
		{
			Debug.Log("*   achievement = " + achievement);
		}
	}
	
	void HandleAchievementDescriptionsLoaded(IAchievementDescription[] achievementDescriptions)
	{
		Debug.Log("*** HandleAchievementDescriptionsLoaded");

		foreach (IAchievementDescription achievementDescription in achievementDescriptions)
		{
			Debug.Log("*   achievementDescription = " + achievementDescription);
		}
	}

	/// <summary>
	/// Does nothing unless the user is signed in. An id that the stored copy shows as completed is
	/// not reported again. An id missing from the copy, or a copy not yet loaded, is still
	/// reported. Ids are compared as full strings, such as those from GetAchievementId.
	/// </summary>
	public void ReportProgress(string achievementId, double progress)
	{
		if (Social.localUser.authenticated)
		{
			if (achievementsHolder != null)
			{
				foreach (IAchievement achievement in achievementsHolder)
				{
					Debug.Log("" + achievement.id + " same as " + achievementId + " ?");
					if (achievement.id == achievementId && achievement.completed)
					{
						Debug.Log("" + achievementId + " already finished.");
						return;
					}
				}
			}
			Social.ReportProgress(achievementId, progress, HandleProgressReported);	
		}
	}

	// This function gets called when ReportProgress completes.
	void HandleProgressReported(bool success)
	{
		Debug.Log("*** HandleProgressReported: success = " + success);
		if (success)
		{
			Debug.Log("Reloading finished achievements.");
			// The reload refreshes achievementsHolder, so later ReportProgress calls skip
			// achievements that are now completed.
			Social.LoadAchievements(HandleAchievementsLoaded);
		}
	}
	
	public void ShowAchievements()
	{
		if (Social.localUser.authenticated)
		{
			Social.ShowAchievementsUI();
		}
	}
	
	public void ShowLeaderboard()
	{
		if (Social.localUser.authenticated)
		{
			Social.ShowLeaderboardUI();
		}
	}
	
	public void WeHaveLoadedAchievements()
	{
		// Unsubscribes before doing its work, so each time it is added it runs on only one load.
		RemoveAchievementsLoaded(WeHaveLoadedAchievements);
		HandleAchievementDifferences();
	}
	
	public void HandleAchievementDifferences()
	{
		Debug.LogWarning("*** TODO: HandleAchievementDifferences:");
	}
}
