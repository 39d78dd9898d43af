using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Achievements: each one reached is recorded in the save and reported to the games service.
/// </summary>
public static class KoPPAchievement {
	const string Key = "Achievements";

	static List<string> Recorded() {
		string value = Crypt.Instance.getPlayerPrefs(Key);
		return value.Length > 0 ? new List<string>(value.Split('|')) : new List<string>();
	}

	public static void report(string achievementId) {
		List<string> ids = Recorded();
		if (!ids.Contains(achievementId)) {
			ids.Add(achievementId);
			Crypt.Instance.setPlayerPrefs(Key, string.Join("|", ids.ToArray()));
		}
		Send(achievementId);
	}

	public static void showAchievements() {
		Social.ShowAchievementsUI();
	}

	/// <summary>
	/// Reports every recorded achievement again (after signing in to the service).
	/// </summary>
	public static void syncAchievements() {
		foreach (string id in Recorded()) Send(id);
	}

	static void Send(string achievementId) {
		Social.ReportProgress(achievementId, 100.0, ok => Debug.Log("Achievement " + achievementId + (ok ? " reported" : " not reported")));
	}
}
