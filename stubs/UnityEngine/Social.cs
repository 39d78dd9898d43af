// Stand-in for the engine (no rendering, physics or assets): the social API; a plug-in makes its platform Social.Active.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void Authenticate(ILocalUser user, Action<bool> callback);
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void ShowAchievementsUI();
		void ShowLeaderboardUI();
	}

	// The platform while no plug-in is active: there is no service here, so it prints what it
	// would do and answers false.
	public class Local : ISocialPlatform, ILocalUser
	{
		public ILocalUser localUser => this;
		public bool authenticated => false;
		public void Authenticate(Action<bool> callback) => Authenticate(this, callback);
		public void Authenticate(ILocalUser user, Action<bool> callback) => Answer("sign-in", callback);
		public void ReportProgress(string achievementID, double progress, Action<bool> callback) => Answer("progress " + progress + " on " + achievementID, callback);
		public void ShowAchievementsUI() => Console.WriteLine("Social: no service, no achievements to show");
		public void ShowLeaderboardUI() => Console.WriteLine("Social: no service, no leaderboard to show");
		static void Answer(string what, Action<bool> callback) { Console.WriteLine("Social: no service for " + what); callback?.Invoke(false); }
	}
}

namespace UnityEngine
{
	public static class Social
	{
		static ISocialPlatform active;
		public static ISocialPlatform Active { get => active ??= new Local(); set => active = value; }
		public static ILocalUser localUser => Active.localUser;
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => Active.ReportProgress(achievementID, progress, callback);
		public static void ShowAchievementsUI() => Active.ShowAchievementsUI();
		public static void ShowLeaderboardUI() => Active.ShowLeaderboardUI();
	}
}
