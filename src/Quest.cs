using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A quest: travel to a place (no monster and no item), slay howMany of a monster, or collect
/// howMany of an item; then deliver it at the delivery place. The object's name is its id.
/// </summary>
public class Quest : MonoBehaviour {
	public string originPlaceName;
	public string wherePlaceName;
	public string deliveryPlaceName;
	// "Master" speaks through the master's balloon; anything else is an NPC sprite name.
	public string StorySpeaker = "Master";
	// Place the party is moved to once the reward is given; empty for none.
	public string teleportWin = "";

	public Character monster;
	public Item item;
	public int howMany = 1;
	public int currentHowMany;

	public int experienceGained;
	public int goldGained;
	public Item prizeItem;
	public float increaseChanceEquip;
	public float increaseChanceItem;

	public bool isCampaignQuest;
	public Quest followUp;
	public Quest previousQuest;
	public List<Quest> preRequisites;

	public QuestState questState;
	// Set when the state changed and the quest panel has not shown it yet.
	public bool questAlert;

	public Place where {
		get { return GameLibrary.Instance.GetPlace(wherePlaceName); }
	}

	public Place deliveryPlace {
		get { return GameLibrary.Instance.GetPlace(deliveryPlaceName); }
	}

	public bool hasMonster {
		get { return monster != null; }
	}

	public bool hasItem {
		get { return item != null; }
	}

	public bool isFollowUp {
		get { return previousQuest != null; }
	}

	public string questName {
		get { return Text(string.Empty); }
	}

	public string Story {
		get { return Text("_Story"); }
	}

	public string storyEnd {
		get { return Text("_StoryEnd"); }
	}

	/// <summary>
	/// Quests sheet entry name + suffix; without one, the quest's name.
	/// </summary>
	string Text(string suffix) {
		string key = name + suffix;
		string s = Language.Get(key, "Quests");
		return s == key ? name : s;
	}

	public void Startup() {
		questState = QuestState.Started;
		currentHowMany = 0;
		questAlert = false;
		ShowQuestPanel();
	}

	/// <summary>
	/// A travel quest is completed at its place; a completed quest is delivered at its delivery
	/// place (the quest panel then gives the reward).
	/// </summary>
	public void ArrivingAt(string placeName) {
		bool changed = false;
		if (questState == QuestState.Started && !hasMonster && !hasItem && placeName == wherePlaceName) {
			Complete();
			changed = true;
		}
		if (questState == QuestState.Completed && placeName == deliveryPlaceName) {
			QuestCompleteAndDelivered();
			changed = true;
		}
		if (changed) {
			SaveManager.Instance.SaveQuests();
			UpdateQuestState();
		}
	}

	/// <summary>
	/// Called after a won battle for each monster slain. A slay quest counts its own monster; a
	/// collect quest gets one of its items for each monster slain at the quest's place.
	/// </summary>
	public void AddKill(string monsterName) {
		if (questState != QuestState.Started) return;
		string slain = monsterName.Replace("(Clone)", string.Empty);
		if (hasMonster ? slain == monster.name : hasItem && GameManager.Instance.place == wherePlaceName) {
			currentHowMany++;
			if (currentHowMany >= howMany) Complete();
			SaveManager.Instance.SaveQuests();
		}
	}

	void Complete() {
		questState = QuestState.Completed;
		questAlert = true;
	}

	public void QuestCompleteAndDelivered() {
		questState = QuestState.Delivered;
	}

	public void UpdateQuestState() {
		questAlert = false;
		ShowQuestPanel();
	}

	/// <summary>
	/// Opens the quest panel for the current quest now; when it is already open, its caller closes
	/// it right after, so it is reopened on the next frame instead.
	/// </summary>
	void ShowQuestPanel() {
		if (GameManager.Instance.currentQuest != this) return;
		if (ScreenHelper.Instance.GetScreen("Panel-Quest").activeSelf) {
			GameManager.Instance.StartCoroutine(ReopenQuestPanel());
		} else {
			ScreenHelper.Instance.GetScreen("Panel-Quest").SetActiveRecursively(true);
		}
	}

	IEnumerator ReopenQuestPanel() {
		yield return null;
		if (GameManager.Instance.currentQuest == this) {
			GameObject panel = ScreenHelper.Instance.GetScreen("Panel-Quest");
			panel.SetActiveRecursively(false);
			panel.SetActiveRecursively(true);
		}
	}
}
