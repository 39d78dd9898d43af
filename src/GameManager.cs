using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The state of the game being played: place, party, stash, gold and quest progress.
/// </summary>
public class GameManager : MonoBehaviour {

	public static GameManager Instance;

	// Scene settings: the chairs the party sits in (index = chair), the tavern that holds the
	// members waiting there, and the monster slots of a battle (index = monster position).
	public List<Transform> chairs = new List<Transform>();
	public Transform tavern;
	public List<GameObject> monsterSlots = new List<GameObject>();

	public Dictionary<int, Character> players = new Dictionary<int, Character>();
	public List<Character> tavernPlayers = new List<Character>();
	public Dictionary<int, Character> monsters = new Dictionary<int, Character>();
	public Dictionary<Item, int> itemStash = new Dictionary<Item, int>();
	public List<string> questsCompleted = new List<string>();
	// Quests completed in this slot in any round, new game plus included.
	public List<string> questsEverCompleted = new List<string>();
	public List<string> placesVisited = new List<string>();

	public int gold;
	public Quest currentQuest;
	public Campaign currentCampaign;
	public int currentSavedGame;
	public int gamePlus;
	public int campaignDuration;
	public bool menuScreen = true;
	public Blacksmith blacksmith = new Blacksmith();

	public float extraCraftingChance;
	public float extraMiningChance;
	public float lessTravelCost;

	string currentPlace;
	public Place placeGO;

	void Awake () {
		Instance = this;
	}

	// The game opens in the room (the menu): its owned goodies show from the start.
	void Start () {
		ShowHideRoomGoodies();
	}

	/// <summary>
	/// Setting the place moves the party there: placeGO follows, the visit is recorded and the
	/// current quest is told about the arrival.
	/// </summary>
	public string place {
		get { return currentPlace; }
		set {
			SetPlace(value);
			AddPlaceVisited(currentPlace);
			SaveManager.Instance.SaveGameStats();
			if (currentQuest != null) currentQuest.ArrivingAt(currentPlace);
		}
	}

	/// <summary>
	/// Sets the place without arriving (used when a saved game is loaded).
	/// </summary>
	public void SetPlace(string placeName) {
		placeGO = GameLibrary.Instance.GetPlace(placeName);
		currentPlace = placeGO.name;
	}

	public void AddPlaceVisited(string placeName) {
		if (!string.IsNullOrEmpty(placeName) && !placesVisited.Contains(placeName)) placesVisited.Add(placeName);
	}

	public bool IsPlaceVisited(string placeName) {
		return placesVisited.Contains(placeName);
	}

	public List<Character> allPlayers {
		get {
			List<Character> list = new List<Character>(players.Values);
			list.AddRange(tavernPlayers);
			return list;
		}
	}

	public int topLevel {
		get {
			int top = 0;
			foreach (Character c in players.Values) top = Mathf.Max(top, c.level);
			return top;
		}
	}

	public bool hasSavedGame {
		get {
			for (int i = 0; i < 3; i++) {
				if (Crypt.Instance.hasKey("SavedGame_" + i)) return true;
			}
			return false;
		}
	}

	public bool SpendGold(int amount) {
		if (amount > gold) return false;
		gold -= amount;
		SaveManager.Instance.SaveGold();
		return true;
	}

	/// <summary>
	/// With bonus the party's extraGold modifiers (Character.ItemStat) raise the amount (0.1 gives 10% more).
	/// </summary>
	public void GainGold(int amount, bool bonus) {
		if (bonus) {
			float extra = 0;
			foreach (Character c in players.Values) extra += c.ItemStat(m => m.extraGold);
			amount = Mathf.RoundToInt(amount * (1f + extra));
		}
		gold += Mathf.Max(amount, 0);
		SaveManager.Instance.SaveGold();
	}

	/// <summary>
	/// Adds one of the item; a new kind is refused when the stash already holds 20 kinds.
	/// </summary>
	public void AddItemToStash(Item item) {
		if (item == null) return;
		if (itemStash.ContainsKey(item)) {
			itemStash[item]++;
		} else if (itemStash.Count < 20) {
			itemStash.Add(item, 1);
		} else {
			Debug.Log("Stash full: " + item.name + " not added");
			return;
		}
		SaveManager.Instance.SaveItems();
	}

	public void RemoveItemFromStash(Item item) {
		if (item == null || !itemStash.ContainsKey(item)) return;
		if (--itemStash[item] <= 0) itemStash.Remove(item);
		SaveManager.Instance.SaveItems();
	}

	public int NumberOfUsableItems() {
		return CountUsable(false);
	}

	/// <summary>
	/// Outside a battle only the consumables that heal or restore mana can be used.
	/// </summary>
	public int NumberOfUsableItemsOutsideBattle() {
		return CountUsable(true);
	}

	int CountUsable(bool outsideBattle) {
		int count = 0;
		foreach (KeyValuePair<Item, int> pair in itemStash) {
			if (pair.Key.itemType != ItemType.Usable) continue;
			if (outsideBattle && !Restores(pair.Key)) continue;
			count += pair.Value;
		}
		return count;
	}

	static bool Restores(Item item) {
		foreach (ItemModifier m in item.GetComponents<ItemModifier>()) {
			if (m.heal > 0 || m.recoverMana > 0) return true;
		}
		return false;
	}

	public Item RandomPrizeItem(ItemType type, DLC_Campaign dlc) {
		List<Item> items = GameLibrary.Instance.GetItems(dlc, true).FindAll(i => i.itemType == type);
		if (items.Count == 0) return null;
		Item item = items[Random.Range(0, items.Count)];
		AddItemToStash(item);
		return item;
	}

	public void AddQuestCompleted(string questName) {
		if (!questsCompleted.Contains(questName)) questsCompleted.Add(questName);
		if (!questsEverCompleted.Contains(questName)) questsEverCompleted.Add(questName);
		SaveManager.Instance.SaveQuests();
	}

	public void RemoveQuestCompleted(string questName) {
		questsCompleted.Remove(questName);
		SaveManager.Instance.SaveQuests();
	}

	public bool IsQuestCompleted(string questName) {
		return questsCompleted.Contains(questName);
	}

	public bool IsQuestEverBeenComplete(string questName) {
		return IsQuestCompleted(questName) || questsEverCompleted.Contains(questName);
	}

	public bool isInitialQuestNotCompleted() {
		return currentCampaign != null && currentCampaign.initialQuest != null && !IsQuestCompleted(currentCampaign.initialQuest.name);
	}

	public DLC_Campaign GetCurrentPlaceDlcId() {
		return currentCampaign.GetPlaceDlcId(placeGO);
	}

	/// <summary>
	/// Starts a clone of the quest prefab as the current quest.
	/// </summary>
	public Quest StartQuest(Quest prefab, bool startup) {
		if (currentQuest != null) Destroy(currentQuest.gameObject);
		currentQuest = null;
		if (prefab == null) return null;
		Quest quest = ((GameObject)Instantiate(prefab.gameObject)).GetComponent<Quest>();
		quest.name = prefab.name;
		currentQuest = quest;
		if (startup) quest.Startup();
		return quest;
	}

	public int PlayersAlive() {
		int alive = 0;
		foreach (Character c in players.Values) {
			if (!c.isDead) alive++;
		}
		return alive;
	}

	public void CreateNewPlayer(Character character, CharacterClass characterClass, int chair) {
		Character c = SpawnPlayer(character, characterClass, chair);
		c.hp = c.hpTarget = c.maxHP;
		c.mp = c.mpTarget = c.maxMP;
		c.isDead = false;
		SaveManager.Instance.SaveCharacters();
	}

	/// <summary>
	/// A clone of the player type with a clone of the class and of each class skill (level 0); a
	/// chair of -1 puts it in the tavern.
	/// </summary>
	public Character SpawnPlayer(Character type, CharacterClass characterClass, int chair) {
		Character c = ((GameObject)Instantiate(type.gameObject)).GetComponent<Character>();
		c.name = type.name;
		c.isPlayer = true;
		CharacterClass cls = ((GameObject)Instantiate(characterClass.gameObject)).GetComponent<CharacterClass>();
		cls.name = characterClass.name;
		cls.transform.parent = c.transform;
		c.characterClass = cls;
		c.skills = new List<Skill>();
		foreach (Skill prefab in characterClass.skills) {
			Skill skill = ((GameObject)Instantiate(prefab.gameObject)).GetComponent<Skill>();
			skill.name = prefab.name;
			skill.transform.parent = c.transform;
			skill.caster = c;
			skill.level = 0;
			c.skills.Add(skill);
		}
		if (chair >= 0) SeatPlayer(c, chair);
		else MoveToTavern(c);
		return c;
	}

	public void SeatPlayer(Character c, int chair) {
		tavernPlayers.Remove(c);
		if (players.ContainsKey(chair) && players[chair] != c) MoveToTavern(players[chair]);
		players[chair] = c;
		c.position = chair;
		c.transform.parent = chair < chairs.Count ? chairs[chair] : transform;
		c.transform.localPosition = Vector3.zero;
		c.gameObject.SetActiveRecursively(true);
	}

	public void MoveToTavern(Character c) {
		if (players.ContainsKey(c.position) && players[c.position] == c) players.Remove(c.position);
		if (!tavernPlayers.Contains(c)) tavernPlayers.Add(c);
		c.transform.parent = tavern != null ? tavern : transform;
		c.gameObject.SetActiveRecursively(false);
	}

	// Forgets the game being played.
	public void ClearGame() {
		foreach (Character c in allPlayers) Destroy(c.gameObject);
		players.Clear();
		tavernPlayers.Clear();
		monsters.Clear();
		itemStash.Clear();
		questsCompleted.Clear();
		questsEverCompleted.Clear();
		placesVisited.Clear();
		if (currentQuest != null) Destroy(currentQuest.gameObject);
		currentQuest = null;
		gold = 0;
		gamePlus = 0;
		campaignDuration = 1;
		blacksmith = new Blacksmith();
		foreach (Campaign campaign in GameLibrary.Instance.campaigns) {
			foreach (Place place in campaign.GetPlaces(DLC_Campaign.Any)) {
				if (place is Dungeon) ((Dungeon)place).ResetDungeon();
			}
		}
	}

	/// <summary>
	/// A fresh game in the current slot: first campaign, its initial place and quest.
	/// </summary>
	public void CreateNewGame() {
		ClearGame();
		currentCampaign = GameLibrary.Instance.campaigns[0];
		SetPlace(currentCampaign.initialPlace);
		AddPlaceVisited(currentPlace);
		StartPlaying();
		// The slot's new-game-plus offer belonged to the game this one replaces.
		Crypt.Instance.deleteKey(currentSavedGame + "gamePlusAvailable");
		SaveManager.Instance.SaveGame();
		StartQuest(currentCampaign.initialQuest, true);
		SaveManager.Instance.SaveQuests();
	}

	/// <summary>
	/// Leaves the menu: the main menu closes and the game's screens take over.
	/// </summary>
	public void StartPlaying() {
		menuScreen = false;
		if (ScreenHelper.Instance == null) return;
		try {
			GameObject menu = ScreenHelper.Instance.GetScreen("Panel-MainMenu");
			if (menu.activeSelf) menu.SendMessage("Close");
		} catch (KeyNotFoundException) {
		}
	}

	/// <summary>
	/// Room goodies that the save owns are shown in the room (the menu or a place drawn with the
	/// room background), hidden everywhere else.
	/// </summary>
	void ShowHideRoomGoodies() {
		bool inRoom = menuScreen || (placeGO != null && placeGO.backgroundImage == "place_room");
		foreach (Goodie goodie in GameLibrary.Instance.goodies) {
			if (goodie != null) goodie.gameObject.SetActiveRecursively(inRoom && goodie.IsOwned);
		}
	}
}
