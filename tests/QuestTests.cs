/*
 * Checks quests end to end: travel quests, which buttons the quest panel shows for each place and
 * state, failing, restarting and abandoning, quests given by the Master, rewards, campaign
 * completion and credits, map travel costs, game over, and each place's quest list. Start begins a
 * new game, closes the initial quest's panel, sets the place and starts the named campaign quest
 * in the given state, so a test can begin at any point of a quest. Has and the saved-key asserts
 * read the prefs through Crypt.Instance, where save slot 0's keys start with "0".
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class QuestTests : GameTest
{
	GameManager gm { get { return GameManager.Instance; } }
	QuestScreen qs { get { return Panel("Panel-Quest").GetComponent<QuestScreen>(); } }
	/// <summary>
	/// The text of the quest panel's dynamic description label, with its color tags.
	/// </summary>
	string Text { get { return qs.dynamicDescriptionLabel.text; } }
	bool Open (string panel) { return Panel(panel).activeSelf; }
	bool Has (string key, string part) { return Crypt.Instance.getPlayerPrefs(key).Contains(part); }

	// A new game with the initial quest's panel closed, then that quest started in its place.
	Quest Start (string quest, string place, QuestState state)
	{
		NewGame();
		Do("click closeBtn");
		gm.SetPlace(place);
		Quest q = gm.StartQuest(gm.currentCampaign.Quests.Find(x => x.name == quest), false);
		q.questState = state;
		return q;
	}

	[Fact]
	public void TravelQuestIsDoneOnArrivalAndItsFollowUpStarts ()
	{
		NewGame();
		Assert.Equal("Travel to [00CC00]Forest[000000].", Text);
		Assert.False(qs.abandonBtn.activeSelf); // the initial quest
		Assert.Contains("first adventure", Object.FindObjectOfType<ChatBaloon>().textLabel.text);
		// Map travel 0 is the Forest here. Arriving there completes Quest-Welcome, and its
		// follow-up, Quest-Rats, starts.
		Do("click travelBtn", "Panel-Map Travel 0");
		Assert.Equal("Forest", gm.place);
		// The trip adds one day, which brings campaignDuration to 2.
		Assert.Equal(2, gm.campaignDuration);
		Assert.Contains("Quest-Welcome", gm.questsCompleted);
		Assert.Equal("Quest-Rats", gm.currentQuest.name);
		Assert.Equal(QuestState.Started, gm.currentQuest.questState);
		Assert.False(Open("Panel-QuestDone")); // rewards wait for the chain's end
		Assert.Contains("Defeat [00CC00]2[000000] [00CC00]Rat", Text);
		Assert.True(qs.battleBtn.activeSelf && qs.abandonBtn.activeSelf);
	}

	[Fact]
	public void QuestPanelOffersWhatEachPlaceAllows ()
	{
		Quest q = Start("Quest-Herbs", "Village", QuestState.Started);
		Do("open Panel-Quest");
		Assert.Equal("npc_herbalist", Object.FindObjectOfType<ChatBaloonNPC>().sprite.spriteName);
		// In the Forest the herb quest can be fought for, so the battle button shows.
		Do("click travelBtn", "Panel-Map Travel 0", "open Panel-Quest");
		Assert.StartsWith("Collect [00CC00]2", Text);
		Assert.True(qs.battleBtn.activeSelf);
		// A completed quest sends the party back to the Village.
		q.questState = QuestState.Completed;
		Do("click closeBtn", "open Panel-Quest");
		Assert.Contains("Go back to [00CC00]Village", Text);
		Do("click closeBtn");
		gm.StartQuest(gm.currentCampaign.Quests[3], true); // the Rat King, in the Crypt
		Assert.True(gm.IsPlaceVisited("Crypt")); // the place it sends the party to
		Do("click travelBtn"); // not on the map: straight there
		Assert.Equal("Crypt", gm.place);
		Assert.Equal(2, gm.campaignDuration); // one trip, by the map
		Do("open Panel-Quest");
		Assert.True(qs.dungeonBtn.activeSelf);
		Assert.False(qs.abandonBtn.activeSelf || qs.battleBtn.activeSelf);
		Do("click dungeonBtn");
		Assert.True(Open("Panel-Dungeon"));
	}

	[Fact]
	public void FailedQuestIsClosedOrRestartedAndAbandonAsksFirst ()
	{
		Quest q = Start("Quest-Rats", "Village", QuestState.Failed);
		q.currentHowMany = 1;
		// For a failed quest that has a follow-up, completedBtn sets Restart instead of closing
		// the quest.
		Do("open Panel-Quest", "click completedBtn");
		Assert.Equal(QuestState.Restart, q.questState); // a follow-up
		Do("open Panel-Quest", "click restartBtn");
		Assert.Equal(QuestState.Started, q.questState);
		// Restarting clears the kill count.
		Assert.Equal(0, q.currentHowMany);
		Do("click abandonBtn");
		Assert.Same(q, gm.currentQuest);
		// Abandon asks first; Yes clears the current quest and deletes its save key.
		Do("click Yes");
		Assert.Null(gm.currentQuest);
		Assert.False(Crypt.Instance.hasKey("0Quest"));
		gm.StartQuest(gm.currentCampaign.Quests[5], false).questState = QuestState.Failed; // Wolves
		Do("open Panel-Quest", "click completedBtn");
		// A failed quest with no follow-up is closed by completedBtn.
		Assert.Null(gm.currentQuest);
	}

	[Fact]
	public void MasterGivesThePlaceQuestAndAWipedQuestBattleFailsIt ()
	{
		NewGame();
		gm.CreateNewPlayer(GameLibrary.Instance.playersTypes[0], GameLibrary.Instance.playersClass[0], 0);
		// After the trip the welcome chain is abandoned so that the Master can give a quest.
		Do("click travelBtn", "Panel-Map Travel 0", "click abandonBtn", "click Yes", "click Master");
		Assert.Equal("Quest-Rats", gm.currentQuest.name); // the campaign's quest first
		Do("click abandonBtn", "click Yes");
		gm.AddQuestCompleted("Quest-Rats");
		Do("click Master");
		Assert.Equal("Quest-Wolves", gm.currentQuest.name);
		Assert.True(Open("Panel-Quest"));
		Do("click Master");
		Assert.False(qs.completedBtn.activeSelf); // the open panel keeps its buttons
		Assert.StartsWith("Quest-Wolves;1;", Crypt.Instance.getPlayerPrefs("0Quest"));
		gm.players[0].isDead = true;
		// With the only member dead, the quest battle is lost at once.
		Do("click battleBtn", "wait 1");
		Assert.True(Open("Panel-GameOver"));
		// The saved quest line changes from ;1; to ;4; once the battle fails the quest.
		Assert.StartsWith("Quest-Wolves;4;", Crypt.Instance.getPlayerPrefs("0Quest"));
		// Continue and Yes revive the party, and the Master then shows the failure text.
		Do("click Continue", "click Yes", "wait 3", "click Master");
		Assert.Equal("The quest has failed.", Text);
		Do("click completedBtn");
		Assert.Null(gm.currentQuest);
		Do("click Master"); // the Village's next quest
		Assert.Equal("Quest-Herbs", gm.currentQuest.name);
	}

	[Fact]
	public void SideQuestGivesItsOwnRewardAndRandomItemsByChance ()
	{
		Quest q = Start("Quest-Wolves", "Forest", QuestState.Completed);
		// Chances above 1 make both random item rolls succeed, giving one Equipment item and one
		// Usable item.
		q.increaseChanceEquip = q.increaseChanceItem = 1.01f;
		Do("open Panel-Quest");
		Assert.True(Open("Panel-QuestDone"));
		Assert.Equal(25, gm.gold);
		Assert.Equal(new[] { ItemType.Equipment, ItemType.Usable }, gm.itemStash.Keys.Select(i => i.itemType).OrderBy(t => t));
		Assert.Contains("Quest-Wolves", gm.questsCompleted);
		Assert.Null(gm.currentQuest);
	}

	[Fact]
	public void EndQuestSumsTheChainThenCampaignCompleteLeadsToCredits ()
	{
		Quest q = Start("Quest-Minotaur", "Village", QuestState.Completed);
		// teleportWin moves the party to the Forest once the quest is done.
		q.teleportWin = "Forest";
		Do("open Panel-Quest");
		QuestDoneScreen done = Panel("Panel-QuestDone").GetComponent<QuestDoneScreen>();
		// The experience shown, 610, is the sum over the whole quest chain.
		Assert.Equal("610", done.experienceLabel.text);
		Assert.Equal(380, gm.gold);
		Assert.Contains(GameLibrary.Instance.GetItem("DragonShield"), gm.itemStash.Keys);
		Assert.Equal("Forest", gm.place);
		Do("click Close", "click Close");
		Assert.True(Open("Panel-CampaignComplete")); // still in its intro
		// The intro lasts about 1.5 seconds; Close then ends the campaign, which saves game plus,
		// the fastcampaign achievement and the completed quest.
		Do("wait 1.5", "click Close");
		Assert.True(Crypt.Instance.hasKey("0gamePlusAvailable"));
		Assert.True(Has("Achievements", "fastcampaign"));
		Assert.True(Has("0QuestsCompleted", "Quest-Minotaur"));
		CreditsMonsters cm = Object.FindObjectOfType<CreditsMonsters>();
		string[] shown = cm.monsterListObj.GetComponentsInChildren<UISprite>().Select(s => s.spriteName).ToArray();
		// The credits show six monster sprites, each one different.
		Assert.Equal(6, shown.Distinct().Count());
		Assert.Equal(6, shown.Length);
		Do("wait 10");
		Assert.True(cm.monsterListObj.transform.position.x < 0);
		// The list scrolls left, and after about 170 seconds in total the credits return to the
		// main menu.
		Do("wait 160");
		Assert.True(Open("Panel-MainMenu"));
	}

	[Fact]
	public void MapShowsPlacesByTheirRulesAndTravelCostsGoldAndADay ()
	{
		Start("Quest-Welcome", "Forest", QuestState.Started);
		// The Labyrinth is hidden until it has been visited, even after its prerequisite quest is
		// done.
		GameLibrary.Instance.GetPlace("Labyrinth").showOnlyAfterVisit = true;
		gm.gold = 20;
		// A negative lessTravelCost raises the price, and the Labyrinth then shows a price of 24.
		gm.lessTravelCost = -0.2f;
		Do("open Panel-Map");
		gm.AddQuestCompleted("Quest-RatKing");
		Do("click Close", "open Panel-Map");
		Assert.DoesNotContain("Labyrinth", Shown());
		gm.AddPlaceVisited("Labyrinth");
		Do("click Close", "open Panel-Map");
		Assert.Contains("Labyrinth / Lv.5 &24", Shown());
		Assert.DoesNotContain("Crypt", Shown());
		Assert.DoesNotContain("Pumpkin", Shown());
		// With 20 gold the trip is refused: a question comes first, and Yes leads to the get-gold
		// panel.
		Do("Panel-Map Travel 1");
		Assert.Equal("Forest", gm.place);
		Do("click Yes");
		Assert.True(Open("Panel-GetGold"));
		gm.gold = 30;
		Do("Panel-Map Travel 1");
		Assert.Equal("Labyrinth", gm.place);
		// 30 gold less the 24 fare leaves 6, and the trip adds a day.
		Assert.Equal(6, gm.gold);
		Assert.Equal(2, gm.campaignDuration);
	}

	[Fact]
	public void GameOverRevivesAndMovesHomeOnlyOnceTheInitialQuestIsDone ()
	{
		Start("Quest-Welcome", "Forest", QuestState.Started);
		gm.CreateNewPlayer(GameLibrary.Instance.playersTypes[0], GameLibrary.Instance.playersClass[0], 0);
		Character c = gm.players[0];
		c.isDead = true;
		c.hp = c.hpTarget = 0;
		c.experience = c.experienceTarget = 5;
		// Continue asks before reviving. Yes sets hp to 1 and clears experience, and the party
		// stays in the Forest while Quest-Welcome is open.
		Do("open Panel-GameOver", "click Continue");
		Assert.True(c.isDead && Open("Panel-Question"));
		Do("click Yes");
		Assert.False(c.isDead);
		Assert.Equal(1, c.hpTarget);
		Assert.Equal(0, c.experienceTarget);
		Assert.Equal("Forest", gm.place);
		Assert.True(Has("Achievements", "gameover"));
		gm.AddQuestCompleted("Quest-Welcome");
		// Once Quest-Welcome is done, a game over saves the Village as the place.
		Do("open Panel-GameOver", "click Continue", "click Yes");
		Assert.Equal("Village", Crypt.Instance.getPlayerPrefs("0place"));
		// BuyGold swaps the game over panel for the get-gold panel.
		Do("open Panel-GameOver", "click BuyGold");
		Assert.True(Open("Panel-GetGold"));
		Assert.False(Open("Panel-GameOver"));
	}

	[Fact]
	public void PlaceQuestsFollowPrerequisitesWithCampaignQuestsFirst ()
	{
		NewGame();
		Campaign cp = gm.currentCampaign;
		Place forest = GameLibrary.Instance.GetPlace("Forest");
		Assert.Equal(3, forest.quests.Count);
		// The Forest holds three quests, but only Quest-Halloween is offered now, and 2/3 count as
		// completed.
		Assert.Equal(new[] { "Quest-Halloween" }, forest.GetQuests().Select(x => x.name));
		Assert.Equal(2 / 3f, forest.QuestCompletedPercentage, 4);
		gm.AddQuestCompleted("Quest-Welcome");
		// After Quest-Welcome, Quest-Halloween is still offered, last in the list, and the
		// percentage reads 0.
		Assert.Equal("Quest-Halloween", forest.GetQuests().Last().name);
		Assert.Equal(0f, forest.QuestCompletedPercentage);
		Assert.Equal(DLC_Campaign.Halloween, cp.GetPlaceDlcId(GameLibrary.Instance.GetPlace("PumpkinFarm")));
		Assert.Equal(DLC_Campaign.BaseGame, cp.GetPlaceDlcId(forest));
		// Five places are counted across all campaigns; PumpkinFarm belongs only to Halloween.
		Assert.Equal(5, cp.GetPlaces(DLC_Campaign.Any).Count);
		Assert.False(cp.PlaceExists(DLC_Campaign.BaseGame, "PumpkinFarm"));
	}
}
