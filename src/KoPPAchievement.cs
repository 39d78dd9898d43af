using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Achievements: each report is recorded in the save (with a count of its reports) and reported to
/// the games service. Those reached in steps report count / steps of 100%, the rest 100%.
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
		Crypt.Instance.setPlayerPrefs(Key + "." + achievementId, (Count(achievementId) + 1).ToString());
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

	static int Count(string achievementId) {
		return Crypt.Instance.getPlayerPrefsInt(Key + "." + achievementId);
	}

	// mining10: ten successful mines; allmaps: every distinct background (the room's and each place's).
	static int Steps(string achievementId) {
		if (achievementId.EndsWith(".mining10")) return 10;
		if (!achievementId.EndsWith(".allmaps")) return 1;
		List<string> backgrounds = new List<string> { "place_room" };
		foreach (Campaign campaign in GameLibrary.Instance.campaigns) {
			foreach (Place place in campaign.GetPlaces(DLC_Campaign.Any)) {
				if (!backgrounds.Contains(place.backgroundImage)) backgrounds.Add(place.backgroundImage);
			}
		}
		return backgrounds.Count;
	}

	static void Send(string achievementId) {
		int steps = Steps(achievementId);
		double progress = steps > 1 ? System.Math.Min(100.0, 100.0 * Count(achievementId) / steps) : 100.0;
		Social.ReportProgress(achievementId, progress, ok => Debug.Log("Achievement " + achievementId + " at " + progress + "%" + (ok ? " reported" : " not reported")));
	}
}
