/*
 * Checks the Crypt dungeon and the Labyrinth maze: map icons and which rooms can be reached, room
 * rolls, the store and the key, the boss lair, fog of war, scrolling, and what a new game resets.
 * Enter starts a fresh game with one Warrior in chair 0, sets the place and waits a second before
 * casting the game's place object to the requested dungeon type; a place of the wrong type throws
 * at the cast. Random.seed is set just before a room roll so its outcome is fixed. Icons reads
 * each room button's icon sprite in child order, and the tests read that order as room order.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class DungeonTests : GameTest
{
	GameManager gm { get { return GameManager.Instance; } }

	T Enter<T> (string place) where T : Dungeon
	{
		NewGame();
		gm.CreateNewPlayer(GameLibrary.Instance.playersTypes[0], GameLibrary.Instance.GetClassByName("Warrior"), 0);
		gm.place = place;
		Do("wait 1");
		return (T)gm.placeGO;
	}

	/// <summary>
	/// Every child of nest needs an "icon" child with a UISprite; otherwise the lookup throws.
	/// </summary>
	UISprite[] Icons (Transform nest)
	{
		return Enumerable.Range(0, nest.childCount).Select(i => nest.GetChild(i).Find("icon").GetComponent<UISprite>()).ToArray();
	}

	bool Open (string panel) { return Panel(panel).activeSelf; }

	[Fact]
	public void DungeonMapShowsRoomsAndMovesOncePerOpening ()
	{
		Dungeon d = Enter<Dungeon>("Crypt");
		Do("open Panel-Dungeon");
		DungeonScreen s = Panel("Panel-Dungeon").GetComponent<DungeonScreen>();
		UISprite[] icons = Icons(s.nest);
		Assert.Equal(new[] { "icon-known", "icon-unknown", "icon-store", "icon-unknown", "icon-unknown", "icon-boss" }, icons.Select(i => i.spriteName));
		// rooms next to a known room (0 and the store 2) are reachable, the others greyed
		Assert.Equal(new[] { 1f, 1f, 1f, .5f, 1f, .5f }, icons.Select(i => i.color.a));
		Assert.Equal(new Vector3(-120, 22, -1), s.currRoomArrow.localPosition);
		// Room 5, the boss lair, needs the key, so choosing it shows an alert and the party stays
		// where it is.
		Do("Panel-Dungeon ChooseRoom 5");
		Assert.True(Open("Panel-Alert"));
		// Room 3 is greyed out, so choosing it leaves roomIndex at 0.
		Do("Panel-Alert Ok", "Panel-Dungeon ChooseRoom 3");
		Assert.Equal(0, d.roomIndex);
		Random.seed = 14; // an empty room
		// The second choice comes right after the first, and only the first is taken while the
		// panel is open: the party ends in room 1, not in room 4.
		s.SendMessage("ChooseRoom", 1);
		s.SendMessage("ChooseRoom", 4);
		Do("wait 0.9");
		Assert.Equal(1, d.roomIndex);
		Assert.Equal(new Vector3(-45, 72, -1), s.currRoomArrow.localPosition);
		Assert.True(Open("Panel-Dungeon"));
		// After the move the panel stays open briefly, then closes by itself.
		Do("wait 0.2");
		Assert.False(Open("Panel-Dungeon"));
		// Exit on the map returns the party to the Forest and resets roomIndex to 0.
		Do("wait 2", "open Panel-Dungeon", "Panel-Dungeon Exit");
		Assert.Equal("Forest", gm.place);
		Assert.Equal(0, d.roomIndex);
	}

	[Theory]
	[InlineData(1, "trap")]
	[InlineData(9, "monster")]
	[InlineData(2, "treasure")]
	[InlineData(14, "empty")]
	public void UnknownRoomRollsAndShowsWhatItHolds (int seed, string what)
	{
		Dungeon d = Enter<Dungeon>("Crypt");
		Character p = gm.players[0];
		Random.seed = seed;
		d.GoToRoom(1);
		Do("wait 0.5");
		// Reflection reads the DungeonRandomScreen field named by what; the rolled outcome's
		// sprite is the one set to interface-text.
		Assert.Equal("interface-text", ((UISprite)typeof(DungeonRandomScreen).GetField(what).GetValue(Panel("Panel-DungeonRandom").GetComponent<DungeonRandomScreen>())).spriteName);
		Do("wait 2");
		Assert.False(Open("Panel-DungeonRandom"));
		// A trap costs exactly 1 hp; every other outcome leaves hp full.
		Assert.Equal(what == "trap", p.hpTarget == p.maxHP - 1);
		if (what == "trap") Assert.Matches("A trap!|Watch your step!", Shown());
		Assert.Equal(what == "monster", Open("Panel-Battle"));
		Assert.Equal(what == "treasure", Open("Panel-DungeonTreasure"));
		if (what == "treasure") {
			DungeonTreasureScreen t = Panel("Panel-DungeonTreasure").GetComponent<DungeonTreasureScreen>();
			// The treasure gives between 15 and 30 gold and exactly one item, and the labels show
			// both.
			Assert.InRange(gm.gold, 15, 30);
			Assert.Equal("& " + gm.gold, t.goldLabel.text);
			Assert.Equal(t.itemName.text, gm.itemStash.Keys.Single().itemName);
			Do("Panel-DungeonTreasure Close");
			// Closing the treasure panel brings back the crypt's music.
			Assert.Equal("music_crypt", MediaLibrary.Instance.musicSource.clipName);
		}
	}

	[Fact]
	public void StoreRoomOpensVendorAndKeyOpensBossLair ()
	{
		Dungeon d = Enter<Dungeon>("Crypt");
		d.GoToRoom(2);
		Do("wait 0.2");
		// The enchanter opens on the dungeon's own list of store items.
		Assert.Equal(d.storeItems, Panel("Panel-Enchanter").GetComponent<EnchanterScreen>().specialItems);
		Do("Panel-Enchanter Close");
		// Entering room 3 sets foundKey at once, with no wait.
		d.GoToRoom(3);
		Assert.True(d.foundKey);
		Do("open Panel-Dungeon");
		DungeonScreen s = Panel("Panel-Dungeon").GetComponent<DungeonScreen>();
		Assert.Equal("icon-key", Icons(s.nest)[3].spriteName);
		Assert.True(s.foundKeyGo.activeSelf);
		// With the key the lair opens, and the battle there is against MonsterRatKing.
		Do("Panel-Dungeon ChooseRoom 5", "wait 1");
		Assert.Equal("MonsterRatKing", gm.monsters[0].name);
	}

	[Fact]
	public void ANewGameForgetsTheRoomsAndTheKeyButKeepsTheStore ()
	{
		Dungeon d = Enter<Dungeon>("Crypt");
		d.GoToRoom(3);
		gm.CreateNewGame();
		Assert.False(d.foundKey);
		// The key is gone and the room types are back to their starting values, with the store
		// room 2 still at 5.
		Assert.Equal(new[] { 1, 0, 5, 0, 0, 0 }, d.rooms.Select(r => r.roomType));
	}

	[Fact]
	public void ANewGameClearsTheMazeFogAndRandomRoomsFightThePlaceMonsters ()
	{
		Enter<Maze>("Labyrinth");
		// Escape closes the maze map, but the fog list built when it opened stays until a new
		// game.
		Do("open Panel-Maze", "key Escape");
		MazeScreen s = Panel("Panel-Maze").GetComponent<MazeScreen>();
		Assert.NotNull(s.fogOfWarList);
		gm.CreateNewGame();
		Assert.Null(s.fogOfWarList);
		gm.CreateNewPlayer(GameLibrary.Instance.playersTypes[0], GameLibrary.Instance.GetClassByName("Warrior"), 0);
		gm.place = "Crypt";
		// The Rat King quest is started so that a random crypt room has a place monster to fight.
		gm.StartQuest(gm.currentCampaign.Quests.Find(q => q.name == "Quest-RatKing"), false).questState = QuestState.Started;
		Random.seed = 9; // a monster room
		((Dungeon)gm.placeGO).GoToRoom(1);
		Do("wait 2.5");
		Assert.Contains(gm.monsters[0].name, new[] { "MonsterRat", "MonsterSkeleton" });
	}

	[Fact]
	public void MazeMapIsScaledClampedFoggedAndScrolls ()
	{
		// On a 500-wide screen the map is wider than the view, so it has to be clamped.
		Screen.width = 500;
		Enter<Maze>("Labyrinth");
		Do("open Panel-Maze");
		MazeScreen s = Panel("Panel-Maze").GetComponent<MazeScreen>();
		Assert.Equal(new Vector2(640, 400), (Vector2)s.dungeonMap.transform.localScale);
		Assert.Equal(new Vector3(160, 0, 0), s.toClamp);
		// At the start only rooms 0 and 1 are shown.
		Assert.Equal(new[] { true, true, false, false, false }, Icons(s.nest).Select(i => i.transform.parent.gameObject.activeSelf));
		// room 0 is cell (3, 12): fog is the distance in cells less 3, up to 11 cells away
		int[,] f = s.fogOfWarTiled._tilemap;
		Assert.Equal(new[] { 0, 0, 5, 20 }, new[] { f[3, 12], f[4, 14], f[7, 16], f[15, 12] });
		// Dragging 100 to the left moves the map from 160 to 60; the vertical 30 is dropped.
		Do("drag Panel-Maze -100 30");
		Assert.Equal(new Vector3(60, 0, 0), s.scrollable.transform.localPosition);
		Do("key Escape");
		Assert.False(Open("Panel-Maze"));
		// At a width of 800 nothing needs clamping, so toClamp is zero once the panel reopens.
		Screen.width = 800;
		Do("open Panel-Maze");
		Assert.Equal(Vector3.zero, s.toClamp);
		Do("Panel-Maze Exit");
		Assert.Equal("Forest", gm.place);
		Assert.Null(s.fogOfWarList);
	}

	[Fact]
	public void MazeHorseWalksRoadsRoomByRoomThroughVisitedRooms ()
	{
		Maze m = Enter<Maze>("Labyrinth");
		MazeScreen s = Panel("Panel-Maze").GetComponent<MazeScreen>();
		// Room 2 is not reachable from room 0, so choosing it leaves roomIndex at 0.
		Do("open Panel-Maze", "Panel-Maze ChooseRoom 2");
		Assert.Equal(0, m.roomIndex);
		Random.seed = 14; // empty rooms
		Do("Panel-Maze ChooseRoom 1", "wait 2.5", "open Panel-Maze");
		// the road's bend (cell 7, 16) lies 5 fog steps from both rooms: the horse cleared it
		Assert.Equal(0, s.fogOfWarTiled._tilemap[7, 16]);
		// visited rooms 0 and 1 and their neighbours
		Assert.Equal(new[] { true, true, true, true, false }, Icons(s.nest).Select(i => i.transform.parent.gameObject.activeSelf));
		Do("Panel-Maze ChooseRoom 2", "wait 2.5");
		// Walking into room 2 sets foundKey.
		Assert.True(m.foundKey);
		Random.seed = 14;
		// To reach room 3 the horse goes through visited room 1 first. After 1.2 seconds it is in
		// room 1 with the map still open; 3.5 seconds later it has reached room 3 and the map has
		// closed.
		Do("open Panel-Maze", "Panel-Maze ChooseRoom 3", "wait 1.2");
		Assert.Equal(1, m.roomIndex);
		Assert.True(Open("Panel-Maze"));
		Do("wait 3.5");
		// Visited rooms are listed in the order they were entered.
		Assert.Equal(new[] { 0, 1, 2, 3 }, m.visitedRooms);
		Assert.False(Open("Panel-Maze"));
	}

	[Fact]
	public void MazeRoomOutOfVisitedReachIsWalkedStraightOnce ()
	{
		Maze m = Enter<Maze>("Labyrinth");
		// With room 1's type set to 1, choosing room 3 gives a single straight walk that closes
		// the map and opens the random-room panel.
		m.rooms[1].roomType = 1;
		Random.seed = 14;
		Do("open Panel-Maze", "Panel-Maze ChooseRoom 3", "wait 2.5");
		Assert.False(Open("Panel-Maze"));
		Assert.True(Open("Panel-DungeonRandom"));
	}

	[Fact]
	public void MazeBossLairOpensByQuestLineAfterTheCutscene ()
	{
		Maze m = Enter<Maze>("Labyrinth");
		m.rooms[3].roomType = 1;
		// Until the Minotaur quest has started, choosing the lair only shows an alert.
		Do("open Panel-Maze", "Panel-Maze ChooseRoom 4");
		Assert.True(Open("Panel-Alert"));
		Do("Panel-Alert Ok");
		gm.StartQuest(gm.currentCampaign.Quests.Find(q => q.name == "Quest-Minotaur"), true);
		// Once the quest has started, the lair plays its cutscene: boss music, then the laugh
		// effect, then the labyrinth music again, and after that the Minotaur battle.
		Do("Panel-Maze ChooseRoom 4", "wait 6");
		Assert.True(Open("Panel-Cinematics"));
		Assert.Equal("music_boss", MediaLibrary.Instance.musicSource.clipName);
		Do("wait 4");
		Assert.Equal("effect-bosslaugh", MediaLibrary.Instance.audioSource.clipName);
		// The loop steps 0.02 seconds at a time, for at most 200 steps (4 seconds), until the
		// cutscene panel closes.
		for (int i = 0; i < 200 && Open("Panel-Cinematics"); i++) Program.RunFor(0.02f);
		Assert.Equal("music_labyrinth", MediaLibrary.Instance.musicSource.clipName);
		Do("wait 0.1");
		Assert.Equal("MonsterMinotaur", gm.monsters[0].name);
	}
}
