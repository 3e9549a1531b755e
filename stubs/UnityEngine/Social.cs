// Stand-in for Unity's Social API and Game Center, a sign-in service: sign-in answers through its callback and reported progress is kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		internal class User : ILocalUser
		{
			public bool authenticated { get; internal set; }
			public string id { get { return authenticated ? "local" : "0"; } }
			public string userName { get { return authenticated ? "Player" : ""; } }
			/// <summary>
			/// Answers at once with Host.signInSucceeds, while Unity asks the platform's sign-in
			/// service and may call back later.
			/// </summary>
			public void Authenticate(Action<bool> callback)
			{
				authenticated = Host.signInSucceeds;
				callback(authenticated);
			}
		}
		internal class Achievement : IAchievement
		{
			public string id { get; set; }
			public double percentCompleted { get; set; }
			public bool completed { get { return percentCompleted >= 100.0; } }
			public override string ToString() { return id + " " + percentCompleted + "%"; }
		}
		static User user = new User();
		internal static Dictionary<string, double> progress = new Dictionary<string, double>();
		public static ILocalUser localUser { get { return user; } }
		internal static void Forget() { user = new User(); progress.Clear(); }

		public static void ReportProgress(string achievementID, double percent, Action<bool> callback)
		{
			if (!user.authenticated) { callback(false); return; }
			double old;
			progress[achievementID] = progress.TryGetValue(achievementID, out old) ? Math.Max(old, percent) : percent;
			Host.Print("Game Center: progress " + achievementID + " " + percent);
			callback(true);
		}
		public static void LoadAchievements(Action<IAchievement[]> callback)
		{
			callback(progress.Select(p => (IAchievement)new Achievement { id = p.Key, percentCompleted = p.Value }).ToArray());
		}
		/// <summary>
		/// These only print a line, while Unity opens the platform's own achievements or
		/// leaderboard screen.
		/// </summary>
		public static void ShowAchievementsUI() { Host.Print("Game Center: achievements shown"); }
		public static void ShowLeaderboardUI() { Host.Print("Game Center: leaderboard shown"); }
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		string id { get; }
		string userName { get; }
		void Authenticate(Action<bool> callback);
	}
	public interface IAchievement
	{
		string id { get; set; }
		double percentCompleted { get; set; }
		bool completed { get; }
	}
	public interface IAchievementDescription
	{
	}
	public interface ILeaderboard
	{
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	public class GameCenterPlatform
	{
		public static void ShowDefaultAchievementCompletionBanner(bool value) { }
	}
}
