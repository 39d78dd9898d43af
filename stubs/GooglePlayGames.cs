// Stand-in for the Google Play Games plug-in (sign-in and cloud state); not the real service: state lives in memory.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
	public interface OnStateLoadedListener
	{
		void OnStateLoaded (bool success, int slot, byte[] data);
		byte[] OnStateConflict (int slot, byte[] localData, byte[] serverData);
		void OnStateSaved (bool success, int slot);
	}
}

namespace GooglePlayGames
{
	using GooglePlayGames.BasicApi;

	public class PlayGamesPlatform : ISocialPlatform
	{
		class LocalUser : ILocalUser
		{
			public PlayGamesPlatform platform;
			public bool authenticated { get; set; }
			public void Authenticate (Action<bool> callback) { platform.Authenticate(this, callback); }
		}

		static PlayGamesPlatform instance;
		readonly LocalUser user;
		readonly Dictionary<int, byte[]> states = new Dictionary<int, byte[]>();
		public readonly Dictionary<string, double> progress = new Dictionary<string, double>();

		public PlayGamesPlatform () { user = new LocalUser { platform = this }; }

		public static PlayGamesPlatform Instance { get { if (instance == null) instance = new PlayGamesPlatform(); return instance; } }

		// After the engine was reset (Social.Active no longer this platform) it starts afresh, with no state.
		public static PlayGamesPlatform Activate ()
		{
			if (instance == null || Social.Active != instance) instance = new PlayGamesPlatform();
			Social.Active = instance;
			return Instance;
		}

		public ILocalUser localUser { get { return user; } }

		public void Authenticate (ILocalUser localUser, Action<bool> callback)
		{
			user.authenticated = true;
			Debug.Log("Play Games: signed in");
			if (callback != null) callback(true);
		}

		public void SignOut ()
		{
			user.authenticated = false;
			Debug.Log("Play Games: signed out");
		}

		// Signed out, a report is refused and nothing is kept.
		public void ReportProgress (string id, double progress, Action<bool> callback)
		{
			if (user.authenticated) this.progress[id] = progress;
			if (callback != null) callback(user.authenticated);
		}

		public void ShowAchievementsUI () { Debug.Log("Play Games: achievements " + progress.Count); }
		public void ShowLeaderboardUI () { Debug.Log("Play Games: leaderboards"); }

		public void UpdateState (int slot, byte[] data, OnStateLoadedListener listener)
		{
			states[slot] = data;
			listener.OnStateSaved(true, slot);
		}

		// Nothing stored answers an empty state.
		public void LoadState (int slot, OnStateLoadedListener listener)
		{
			byte[] data;
			listener.OnStateLoaded(true, slot, states.TryGetValue(slot, out data) ? data : new byte[0]);
		}
	}
}
