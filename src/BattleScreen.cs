using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Panel-Battle: spawns the encounter into the monster slots when it opens and runs the turns by
/// initiative until the monsters or the party are dead, or the party ran.
/// </summary>
public class BattleScreen : MonoBehaviour
{
	// Monsters to fight next instead of the place's (a dungeon room may fill it); emptied on use.
	public List<Character> encounter = new List<Character>();
	public bool fled;
	// How the last battle ended.
	public bool victory;

	List<string> slain = new List<string>();
	int experience;
	int gold;

	void OnEnable ()
	{
		StartCoroutine(Fight());
	}

	IEnumerator Fight ()
	{
		GameManager gm = GameManager.Instance;
		MasterManager.Instance.battleMode = true;
		fled = false;
		victory = false;
		HidePlayerPanels();
		MediaLibrary.Instance.PlayMusic("music_battle");
		Spawn();
		yield return new WaitForSeconds(0.5f);

		while (!Over()) {
			List<Character> order = new List<Character>(gm.players.Values);
			order.AddRange(gm.monsters.Values);
			// Higher initiative first; on a tie the party before the monsters, then by position.
			order.Sort(delegate(Character x, Character y) {
				if (x.initiative != y.initiative) return y.initiative - x.initiative;
				if (x.isPlayer != y.isPlayer) return x.isPlayer ? -1 : 1;
				return x.position - y.position;
			});
			foreach (Character c in order) {
				if (Over()) break;
				if (c == null || c.isDead) continue;
				c.TickBuffs();
				if (c.isDead || Over()) continue;
				yield return StartCoroutine(c.Action());
			}
			yield return null;
		}
		HidePlayerPanels();
		yield return new WaitForSeconds(0.5f);
		End();
	}

	bool Over ()
	{
		return fled || GameManager.Instance.PlayersAlive() <= 0 || AllMonstersDead();
	}

	bool AllMonstersDead ()
	{
		foreach (Character m in GameManager.Instance.monsters.Values) {
			if (m != null && !m.isDead) return false;
		}
		return true;
	}

	/// <summary>
	/// The current quest's monster when it is hunted here (in a dungeon only its boss lair brings
	/// it, as the encounter), else the place's monsters: one to as many
	/// as living members (at most the slots), each picked at random.
	/// </summary>
	void Spawn ()
	{
		GameManager gm = GameManager.Instance;
		foreach (Character m in new List<Character>(gm.monsters.Values)) {
			if (m != null) Destroy(m.gameObject);
		}
		gm.monsters.Clear();
		foreach (GameObject slot in gm.monsterSlots) {
			if (slot != null) slot.SetActiveRecursively(false);
		}

		List<Character> chosen = new List<Character>(encounter);
		encounter.Clear();
		if (chosen.Count == 0) {
			Quest quest = gm.currentQuest;
			List<Character> pool = gm.placeGO.GetMonsters();
			if (quest != null && quest.questState == QuestState.Started && quest.hasMonster && quest.wherePlaceName == gm.place && !(gm.placeGO is Dungeon)) {
				pool = new List<Character> { quest.monster };
			}
			int count = Mathf.Min(gm.monsterSlots.Count, Random.Range(1, Mathf.Max(gm.PlayersAlive(), 1) + 1));
			for (int i = 0; i < count && pool.Count > 0; i++) {
				chosen.Add(pool[Random.Range(0, pool.Count)]);
			}
		}

		slain.Clear();
		experience = 0;
		gold = 0;
		for (int i = 0; i < chosen.Count && i < gm.monsterSlots.Count; i++) {
			Character prefab = chosen[i];
			GameObject slot = gm.monsterSlots[i];
			GameObject go = (GameObject)Instantiate(prefab.gameObject);
			go.name = prefab.name;
			go.transform.parent = slot.transform;
			go.transform.localPosition = Vector3.zero;
			Character monster = go.GetComponent<Character>();
			monster.isPlayer = false;
			monster.isDead = false;
			monster.position = i;
			gm.monsters[i] = monster;
			slot.SetActiveRecursively(true);

			// Worth the monster's level, doubled when elite, tripled for a boss: 10 experience and
			// 5 gold a point.
			int worth = monster.Level * (monster.isElite ? 2 : 1) * (monster.characterClass.isBoss ? 3 : 1);
			experience += 10 * worth;
			gold += 5 * worth;
			slain.Add(prefab.name);
		}
	}

	void End ()
	{
		GameManager gm = GameManager.Instance;
		victory = !fled && gm.PlayersAlive() > 0;
		bool hard = gm.PlayersAlive() < gm.players.Count;

		foreach (Character m in new List<Character>(gm.monsters.Values)) {
			if (m != null) Destroy(m.gameObject);
		}
		MasterManager.Instance.battleMode = false;
		Character.choosingMonster = false;
		// Cover and buffs last for this battle, not into the next one.
		foreach (Character c in gm.players.Values) {
			c.underCover = false;
			foreach (Buff b in c.buffs.ToArray()) b.Deactivate();
		}

		if (victory) {
			foreach (Character c in gm.players.Values) {
				if (c.isDead) {
					// Members who fell get up with 1 hp and no share of the experience.
					c.isDead = false;
					c.Heal(1);
				} else {
					c.experienceTarget += Mathf.RoundToInt(experience * (1f + c.ItemStat(m => m.extraXP)));
				}
			}
			gm.GainGold(gold, true);
			if (gm.currentQuest != null) {
				foreach (string monsterName in slain) gm.currentQuest.AddKill(monsterName);
			}
			SaveManager.Instance.SaveCharacters();
			ChatManager.Instance.RandomChat(hard ? ChatCategory.BattleIsHard : ChatCategory.BattleEnded, 1f);
		}
		if (victory || fled) {
			MediaLibrary.Instance.PlayMusicFromPlace(true);
		} else {
			// A wiped party fails the quest that hunts its monster or item here.
			Quest quest = gm.currentQuest;
			if (quest != null && quest.questState == QuestState.Started && (quest.hasMonster || quest.hasItem) && quest.wherePlaceName == gm.place) {
				quest.questState = QuestState.Failed;
				SaveManager.Instance.SaveQuests();
			}
			// The defeat banner puts the place's music back when it closes.
			ScreenHelper.Instance.GetScreen("Panel-Defeat").SetActiveRecursively(true);
			ScreenHelper.Instance.GetScreen("Panel-GameOver").SetActiveRecursively(true);
		}
		gameObject.SetActiveRecursively(false);
	}

	void HidePlayerPanels ()
	{
		ScreenHelper.Instance.GetScreen("Panel-PlayerBattle").SetActiveRecursively(false);
		ScreenHelper.Instance.GetScreen("Panel-PlayerChooseTarget").SetActiveRecursively(false);
		ScreenHelper.Instance.GetScreen("Panel-PlayerUseItem").SetActiveRecursively(false);
		ScreenHelper.Instance.GetScreen("Panel-PlayerUseSkill").SetActiveRecursively(false);
	}
}
