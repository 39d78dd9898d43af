/*
 * Saves a game slot field by field into Crypt-backed preferences, under keys prefixed by the slot
 * number, and rebuilds GameManager from them. Each Save method writes one area, and each returns
 * at once unless Playing. SaveGame runs them all in turn. LoadGame clears the game, then restores
 * campaign, counters, place, visited places, completed quests, stash, blacksmith, characters and
 * finally the current quest. It skips unknown names and reads unparsable numbers as 0.
 * ContinueSavedGame wraps LoadGame with the start of play and a full save.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Writes and reads the game through Crypt. Keys of a save slot start with the slot number
/// (0 to 2), the ones LoadGameScreen reads among them.
/// </summary>
public class SaveManager {
	private static SaveManager instance;
	/// <summary>
	/// Created on first use; it holds no game state itself and reads everything through GameManager
	/// and Crypt on each call.
	/// </summary>
	public static SaveManager Instance { get { if (instance == null) instance = new SaveManager(); return instance; } }

	static Crypt Crypt { get { return Crypt.Instance; } }
	static GameManager Game { get { return GameManager.Instance; } }

	/// <summary>
	/// Prefix of every per-slot key: slot 1 with "gold" gives the key "1gold".
	/// </summary>
	string Slot { get { return Game.currentSavedGame.ToString(); } }

	// Nothing is written while the menu is shown: no game is being played.
	bool Playing { get { return Game != null && !Game.menuScreen; } }

	/// <summary>
	/// A global key, not per slot, stored as "1" or "0"; any other stored value reads as false.
	/// </summary>
	public bool GooglePlayOptOut {
		get { return Crypt.getPlayerPrefs("GooglePlayOptOut") == "1"; }
		set { Crypt.setPlayerPrefs("GooglePlayOptOut", value ? "1" : "0"); }
	}

	/// <summary>
	/// Ownership is only whether the key exists, whatever value it holds.
	/// </summary>
	public bool IsDlcCampaignOwned(string dlcId) {
		return Crypt.hasKey("dlc_" + dlcId);
	}

	public void DlcCampaignBought(string dlcId) {
		Crypt.setPlayerPrefs("dlc_" + dlcId, "1");
	}

	public void SaveGame() {
		SaveGameStats();
		SaveGold();
		SaveItems();
		SaveCharacters();
		SaveQuests();
		SaveBlacksmith();
	}

	public void SaveGameStats() {
		if (!Playing) return;
		// Marks the slot as used and remembers it as the most recent one; both keys sit outside
		// the slot prefix.
		Crypt.setPlayerPrefs("SavedGame_" + Slot, "1");
		Crypt.setPlayerPrefs("LastPlayedGame", Slot);
		Crypt.setPlayerPrefs(Slot + "campaign", Game.currentCampaign.name);
		Crypt.setPlayerPrefs(Slot + "place", Game.place);
		Crypt.setPlayerPrefs(Slot + "campaignDuration", Game.campaignDuration.ToString());
		Crypt.setPlayerPrefs(Slot + "gamePlus", Game.gamePlus.ToString());
		Crypt.setPlayerPrefs(Slot + "placesVisited", string.Join("|", Game.placesVisited.ToArray()));
	}

	public void SaveGold() {
		if (Playing) Crypt.setPlayerPrefs(Slot + "gold", Game.gold.ToString());
	}

	/// <summary>
	/// The stash as "item:count|item:count".
	/// </summary>
	public void SaveItems() {
		if (!Playing) return;
		List<string> entries = new List<string>();
		// Item prefab names are the keys: two of Potion and one of Elixir give
		// "Potion:2|Elixir:1".
		foreach (KeyValuePair<Item, int> pair in Game.itemStash) entries.Add(pair.Key.name + ":" + pair.Value);
		Crypt.setPlayerPrefs(Slot + "items", string.Join("|", entries.ToArray()));
	}

	/// <summary>
	/// One entry a character, "|" between them: type;class;level;experience;skill points;skill
	/// levels;equipment;chair (-1 in the tavern);hp;mp.
	/// </summary>
	public void SaveCharacters() {
		if (!Playing) return;
		List<string> entries = new List<string>();
		foreach (Character c in Game.allPlayers) {
			if (c == null) continue;
			List<string> levels = new List<string>();
			foreach (Skill s in c.skills) levels.Add(s.level.ToString());
			List<string> equipment = new List<string>();
			foreach (Item item in c.equippedItems) equipment.Add(item != null ? item.name : "");
			// A character counts as seated only when the players table holds this very object at
			// its position; anyone else is saved with -1.
			int chair = Game.players.ContainsKey(c.position) && Game.players[c.position] == c ? c.position : -1;
			entries.Add(string.Join(";", new string[] {
				c.name, c.characterClass.name, c.level.ToString(), c.experienceTarget.ToString(), c.skillPoints.ToString(),
				string.Join(",", levels.ToArray()), string.Join(",", equipment.ToArray()), chair.ToString(),
				c.hpTarget.ToString(), c.mpTarget.ToString() }));
		}
		Crypt.setPlayerPrefs(Slot + "characters", string.Join("|", entries.ToArray()));
	}

	public void SaveQuests() {
		if (!Playing) return;
		Crypt.setPlayerPrefs(Slot + "QuestsCompleted", string.Join("|", Game.questsCompleted.ToArray()));
		Crypt.setPlayerPrefs(Slot + "QuestsEverCompleted", string.Join("|", Game.questsEverCompleted.ToArray()));
		Quest q = Game.currentQuest;
		if (q != null) {
			// The state is stored as its enum number: a Completed quest at 3 kills writes
			// "Name;2;3".
			Crypt.setPlayerPrefs(Slot + "Quest", q.name + ";" + (int)q.questState + ";" + q.currentHowMany);
		} else {
			// Without a current quest the key is removed, so the next load starts no quest.
			Crypt.deleteKey(Slot + "Quest");
		}
		Crypt.setPlayerPrefs(Slot + "InitialQuestNotCompleted", Game.isInitialQuestNotCompleted() ? "1" : "0");
	}

	public void SaveBlacksmith() {
		if (!Playing) return;
		Blacksmith b = Game.blacksmith;
		Crypt.setPlayerPrefs(Slot + "blacksmith", b.level + ";" + b.experience + ";" + b.experienceTarget);
	}

	/// <summary>
	/// Loads the current slot and starts playing it.
	/// </summary>
	public void ContinueSavedGame() {
		LoadGame();
		Game.StartPlaying();
		Quest initial = Game.currentCampaign.initialQuest;
		// A slot whose progress was wiped (new game plus) begins with the initial quest again.
		if (Game.currentQuest == null && initial != null && Crypt.getPlayerPrefs(Slot + "InitialQuestNotCompleted") == "1" && !Game.IsQuestCompleted(initial.name)) {
			Game.StartQuest(initial, true);
		}
		SaveGame();
	}

	public void LoadGame() {
		GameManager game = Game;
		GameLibrary library = GameLibrary.Instance;
		// Emptied first because the lists below are appended to, not replaced.
		game.ClearGame();

		string campaign = Crypt.getPlayerPrefs(Slot + "campaign");
		game.currentCampaign = library.campaigns.Find(c => c.name == campaign);
		// An unknown or missing campaign name falls back to the library's first campaign.
		if (game.currentCampaign == null) game.currentCampaign = library.campaigns[0];

		game.gamePlus = Crypt.getPlayerPrefsInt(Slot + "gamePlus");
		game.campaignDuration = Crypt.getPlayerPrefsInt(Slot + "campaignDuration", "1");
		game.gold = Crypt.getPlayerPrefsInt(Slot + "gold");
		game.SetPlace(Crypt.getPlayerPrefs(Slot + "place"));
		game.placesVisited.AddRange(Split(Crypt.getPlayerPrefs(Slot + "placesVisited"), '|'));
		// The loaded place joins the visited places after the saved ones.
		game.AddPlaceVisited(game.place);
		game.questsCompleted.AddRange(Split(Crypt.getPlayerPrefs(Slot + "QuestsCompleted"), '|'));
		game.questsEverCompleted.AddRange(Split(Crypt.getPlayerPrefs(Slot + "QuestsEverCompleted"), '|'));

		foreach (string entry in Split(Crypt.getPlayerPrefs(Slot + "items"), '|')) {
			string[] parts = entry.Split(':');
			Item item = library.dicItem.ContainsKey(parts[0]) ? library.dicItem[parts[0]] : null;
			int count;
			// Entries with an unknown item, no count, or a count of zero or less are dropped; a
			// repeated name keeps its last count.
			if (item != null && parts.Length > 1 && int.TryParse(parts[1], out count) && count > 0) game.itemStash[item] = count;
		}

		string[] smith = Crypt.getPlayerPrefs(Slot + "blacksmith").Split(';');
		// Read only when exactly three fields are present; otherwise the values left by ClearGame
		// stay.
		if (smith.Length == 3) {
			int.TryParse(smith[0], out game.blacksmith.level);
			int.TryParse(smith[1], out game.blacksmith.experience);
			int.TryParse(smith[2], out game.blacksmith.experienceTarget);
		}

		foreach (string entry in Split(Crypt.getPlayerPrefs(Slot + "characters"), '|')) LoadCharacter(entry.Split(';'));

		// Restored after the characters; with fewer than three fields the quest keeps the state
		// StartQuest gave it.
		string[] quest = Crypt.getPlayerPrefs(Slot + "Quest").Split(';');
		Quest prefab = library.GetQuest(quest[0]);
		if (prefab != null) {
			Quest q = game.StartQuest(prefab, false);
			if (quest.Length > 2) {
				q.questState = (QuestState)Int(quest[1]);
				q.currentHowMany = Int(quest[2]);
			}
		}
	}

	void LoadCharacter(string[] f) {
		// Entries with fewer than ten fields are skipped; extra fields are ignored.
		if (f.Length < 10) return;
		GameLibrary library = GameLibrary.Instance;
		Character type = library.playersTypes.Find(t => t.name == f[0]);
		CharacterClass cls = library.playersClass.Find(t => t.name == f[1]);
		// Exact names only: a fallback to another type or class could seat a locked one.
		if (type == null || cls == null) return;
		// f[7] is the chair, -1 for a tavern member.
		Character c = Game.SpawnPlayer(type, cls, Int(f[7]));
		c.level = Int(f[2]);
		// Current and target values both take the saved target, for experience here and for hp and
		// mp below.
		c.experience = c.experienceTarget = Int(f[3]);
		c.skillPoints = Int(f[4]);
		string[] levels = f[5].Split(',');
		// Skills and equipment are matched by index up to the shorter list; an unknown item name
		// leaves that slot empty.
		for (int i = 0; i < c.skills.Count && i < levels.Length; i++) c.skills[i].level = Int(levels[i]);
		string[] equipment = f[6].Split(',');
		for (int i = 0; i < c.equippedItems.Length && i < equipment.Length; i++) {
			c.equippedItems[i] = library.dicItem.ContainsKey(equipment[i]) ? library.dicItem[equipment[i]] : null;
		}
		c.hp = c.hpTarget = Int(f[8]);
		c.mp = c.mpTarget = Int(f[9]);
		// A character saved with 0 hp or less comes back dead.
		c.isDead = c.hpTarget <= 0;
	}

	static int Int(string s) {
		int value;
		// Any unparsable text, the empty string included, reads as 0.
		return int.TryParse(s, out value) ? value : 0;
	}

	static List<string> Split(string value, char separator) {
		List<string> list = new List<string>();
		// Empty pieces are dropped: "" gives no entries and "a||b" gives a and b.
		foreach (string s in value.Split(separator)) {
			if (s.Length > 0) list.Add(s);
		}
		return list;
	}
}
