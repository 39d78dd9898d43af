using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A dungeon walked on a drawn map: rooms are joined by roads (connections, in map pixels) and
/// the rooms the party has been in are remembered.
/// </summary>
public class Maze : Dungeon
{
	// Language key (sheet "Places") of the name shown on the maze map.
	public string mazePlaceName;
	public List<MazeConnections> connections = new List<MazeConnections>();

	List<int> visited = new List<int>();

	public List<int> visitedRooms {
		get { Prepare(); return visited; }
	}

	protected override void Visit (int room) {
		if (!visited.Contains(room)) visited.Add(room);
	}

	public override void ResetDungeon () {
		base.ResetDungeon();
		visited.Clear();
		ScreenHelper.Instance.GetScreen("Panel-Maze").GetComponent<MazeScreen>().ClearMazeInformations();
	}

	/// <summary>
	/// True while the current quest is to slay this maze's boss here: the quest line then opens
	/// the boss lair without the key.
	/// </summary>
	public bool CheckCurrentQuestLine () {
		Quest q = GameManager.Instance.currentQuest;
		return q != null && q.questState == QuestState.Started && q.hasMonster && q.wherePlaceName == name
			&& rooms.Exists(r => IsBoss(r) && r.bossName == q.monster.name);
	}

	/// <summary>
	/// The maze screen's fog and roads belong to this visit: they are cleared on the way out.
	/// </summary>
	public override void Exit () {
		base.Exit();
		ScreenHelper.Instance.GetScreen("Panel-Maze").GetComponent<MazeScreen>().ClearMazeInformations();
	}
}
