using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A place made of rooms. Room state (roomType, foundKey) lives on this component for the game in
/// progress. roomType: 0 unknown, 1 empty, 2 trap, 3 monster, 4 treasure, 5 store.
/// </summary>
public class Dungeon : Place
{
	public string dungeonMap;
	// The place that Exit returns to; empty means the first nearby place.
	public string exitPlace;
	// What a store room sells; empty means every item of the place's campaign.
	public List<Item> storeItems = new List<Item>();
	// Cutscene played before the boss battle (it must destroy itself when done); null skips it.
	public GameObject bossCinematicsPrefab;
	public bool foundKey;

	List<DungeonRoom> roomList = new List<DungeonRoom>();
	// The room types as the first game found them (e.g. a store room), restored for each new game.
	List<int> madeWith;
	int index;
	bool prepared;
	// Counts the moves; only the last move's room is played.
	int moves;

	public List<DungeonRoom> rooms {
		get { Prepare(); return roomList; }
		set { roomList = value; prepared = false; madeWith = null; }
	}

	public int roomIndex {
		get { Prepare(); return index; }
	}

	public DungeonRoom currentRoom {
		get { return rooms[roomIndex]; }
	}

	/// <summary>
	/// On first use the party stands in the entrance room (the first with isEntrance, else room 0),
	/// which counts as a known empty room.
	/// </summary>
	protected void Prepare () {
		if (prepared || roomList == null || roomList.Count == 0) return;
		prepared = true;
		index = Mathf.Max(0, roomList.FindIndex(r => r.isEntrance));
		if (roomList[index].roomType == 0) roomList[index].roomType = 1;
		Visit(index);
	}

	protected virtual void Visit (int room) {
	}

	/// <summary>
	/// Forgets what the rooms were found to hold (back to what they were made with), the key and the
	/// party's position (for a new game).
	/// </summary>
	public virtual void ResetDungeon () {
		if (madeWith == null) madeWith = roomList.ConvertAll(r => r.roomType);
		for (int i = 0; i < roomList.Count; i++) roomList[i].roomType = madeWith[i];
		foundKey = false;
		moves++;
		prepared = false;
	}

	public static bool IsBoss (DungeonRoom room) {
		return !string.IsNullOrEmpty(room.bossName);
	}

	/// <summary>
	/// Moves the party into a room. An unknown room decides now what it holds; the boss lair fights
	/// its boss and a store opens on every entry. It is played once the dungeon and maze screens
	/// have closed, for the last room entered only, so the rooms a maze walk passes through do
	/// nothing.
	/// </summary>
	public void GoToRoom (int id) {
		Prepare();
		index = id;
		Visit(id);
		DungeonRoom room = roomList[id];
		string pending = null;
		if (IsBoss(room)) {
			pending = "boss";
		} else if (room.roomType == 5) {
			pending = "store";
		} else if (room.roomType == 0 && room.isKey) {
			foundKey = true;
			pending = "key";
		} else if (room.roomType == 0) {
			// An unknown room holds one of the five with equal chance.
			room.roomType = UnityEngine.Random.Range(1, 6);
			pending = new string[] { "", "empty", "trap", "monster", "treasure", "store" }[room.roomType];
		}
		if (room.roomType == 0) room.roomType = IsBoss(room) ? 3 : 1;
		moves++;
		if (pending != null) GameManager.Instance.StartCoroutine(Present(moves, pending));
	}

	static GameObject Panel (string panel) {
		return ScreenHelper.Instance.GetScreen(panel);
	}

	static bool IsOpen (string panel) {
		try {
			return Panel(panel).activeSelf;
		} catch (KeyNotFoundException) {
			return false;
		}
	}

	IEnumerator Present (int move, string what) {
		while (IsOpen("Panel-Dungeon") || IsOpen("Panel-Maze")) yield return null;
		if (move != moves) yield break;

		if (what == "key") {
			ChatManager.Instance.RandomChat(ChatCategory.DungeonKey, 1f);
		} else if (what == "boss") {
			ChatManager.Instance.RandomChat(ChatCategory.DungeonBoss, 1f);
			if (bossCinematicsPrefab != null) {
				GameObject cine = Panel("Panel-Cinematics");
				cine.SetActiveRecursively(true);
				CinematicsScreen cs = cine.GetComponent<CinematicsScreen>();
				cs.StartCoroutine(cs.StartCinematics(bossCinematicsPrefab));
				while (cine.activeSelf) yield return null;
			}
			StartBattle(GameLibrary.Instance.GetMonster(currentRoom.bossName));
		} else if (what == "store") {
			ChatManager.Instance.RandomChat(ChatCategory.DungeonVendor, 1f);
			GameObject shop = Panel("Panel-Enchanter");
			shop.GetComponent<EnchanterScreen>().specialItems = new List<Item>(storeItems.Count > 0 ? storeItems : GameLibrary.Instance.GetItems(GameManager.Instance.GetCurrentPlaceDlcId(), true));
			shop.SetActiveRecursively(true);
		} else {
			GameObject random = Panel("Panel-DungeonRandom");
			random.SetActiveRecursively(true);
			random.SendMessage("Show", what);
			yield return new WaitForSeconds(2f);
			random.SetActiveRecursively(false);

			if (what == "trap") {
				SpringTrap();
			} else if (what == "monster") {
				ChatManager.Instance.RandomChat(ChatCategory.DungeonMonster, 1f);
				StartBattle(null);
			} else if (what == "treasure") {
				OpenTreasure();
			}
		}
	}

	/// <summary>
	/// A trap takes a tenth of each living member's max HP (at least 1) but never kills.
	/// </summary>
	void SpringTrap () {
		foreach (Character c in GameManager.Instance.players.Values) {
			if (c.isDead) continue;
			c.hpTarget = Mathf.Max(1, c.hpTarget - Mathf.Max(1, Mathf.RoundToInt(c.maxHP * 0.1f)));
		}
		ChatManager.Instance.RandomChat(ChatCategory.DungeonTrap, 1f);
	}

	/// <summary>
	/// A treasure holds 5 to 10 gold per level of the place and, one time in two, an item
	/// (usable or equipment alike) that goes to the stash.
	/// </summary>
	void OpenTreasure () {
		int gold = Level * UnityEngine.Random.Range(5, 11);
		GameManager.Instance.GainGold(gold, false);
		Item item = null;
		if (UnityEngine.Random.value < 0.5f) {
			item = GameManager.Instance.RandomPrizeItem(UnityEngine.Random.value < 0.5f ? ItemType.Usable : ItemType.Equipment, GameManager.Instance.GetCurrentPlaceDlcId());
		}
		ChatManager.Instance.RandomChat(ChatCategory.DungeonTreasure, 1f);
		GameObject panel = Panel("Panel-DungeonTreasure");
		panel.SetActiveRecursively(true);
		panel.GetComponent<DungeonTreasureScreen>().Show(gold, item);
	}

	// Without a boss the battle screen spawns the place's monsters (or the hunted quest monster).
	void StartBattle (Character boss) {
		GameObject battle = Panel("Panel-Battle");
		if (boss != null) battle.GetComponent<BattleScreen>().encounter.Add(boss);
		battle.SetActiveRecursively(true);
	}

	/// <summary>
	/// Leaves through the entrance: the next visit starts there, the rooms stay as found.
	/// </summary>
	public virtual void Exit () {
		Prepare();
		index = Mathf.Max(0, roomList.FindIndex(r => r.isEntrance));
		moves++;
		GameManager.Instance.place = !string.IsNullOrEmpty(exitPlace) ? exitPlace : nearbyPlaces[0];
	}
}
