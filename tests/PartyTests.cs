/*
 * Covers recruiting, roster limits, the tavern, the member sheet and options panel, skill reset
 * and member removal, stash equipping, and the blacksmith's success rate. The short helpers return
 * the game manager, the member in a chair, a library item by name, a saved value for save slot 0
 * (its keys start with "0"), a label's text, and whether a panel is active. Recruit opens the
 * new-member panel on a chair, runs any extra input lines to pick a type, then adds and confirms.
 * Party uses Recruit for three members after granting 10 gold and checks that all of it was spent.
 * Options selects the chair before opening the options panel, so the panel opens on that member.
 */
using UnityEngine;
using Xunit;

public class PartyTests : GameTest
{
	static GameManager G => GameManager.Instance;
	static Character P (int chair) => G.players[chair];
	static Item I (string name) => GameLibrary.Instance.dicItem[name];
	static string Saved (string key) => Crypt.Instance.getPlayerPrefs("0" + key);
	string L (string panel, string label) => Panel(panel).transform.Find(label).GetComponent<UILabel>().text;
	bool On (string panel) => Panel(panel).activeSelf;

	void Recruit (int chair, params string[] pick)
	{
		// The chair is set on the panel only after the panel has opened.
		Do("open Panel-NewPlayer", "set Panel-NewPlayer chairSelected " + chair);
		Do(pick);
		Do("click addButton", "Panel-Question Yes");
	}

	// Boy (Warrior) in chair 0, Grandma (Mage) in 2, Hipster (Cleric) in 4, for 10 gold.
	void Party ()
	{
		NewGame();
		G.GainGold(10, false);
		Recruit(0); Recruit(2); Recruit(4);
		Assert.Equal(0, G.gold);
	}

	void Options (int chair, params string[] then)
	{
		Do("set Panel-PlayerOptions playerSelected " + chair, "open Panel-PlayerOptions");
		Do(then);
	}

	static void Unlock ()
	{
		G.AddQuestCompleted("Quest-Rats");
		// Completing Quest-Rats and buying the Halloween campaign add types and classes to what
		// the panel offers.
		SaveManager.Instance.DlcCampaignBought(Campaign.HalloweenID);
	}

	[Fact]
	public void RecruitCostsRosterPriceLessPassiveAndSitsInTheChosenChair ()
	{
		NewGame();
		// NextAvailableCharacter moves to another pick before the first two members are added.
		Recruit(0, "Panel-NewPlayer NextAvailableCharacter");
		Recruit(1, "Panel-NewPlayer NextAvailableCharacter");
		Do("open Panel-NewPlayer", "set Panel-NewPlayer chairSelected 4");
		// two on the roster: 10, less Boy's 20%
		Assert.Equal("Boy", L("Panel-NewPlayer", "characterLabel"));
		Assert.Equal("8", L("Panel-NewPlayer", "healthLabel"));
		Assert.EndsWith("]8", L("Panel-NewPlayer", "addButton/label"));
		// Without enough gold nobody is added: the second question leads to the get-gold panel,
		// and the roster stays at 2.
		Do("click addButton", "Panel-Question Yes", "Panel-Question Yes");
		Assert.True(On("Panel-GetGold"));
		Assert.Equal(2, G.players.Count);
		G.GainGold(10, false);
		Do("click addButton", "Panel-Question Yes");
		// 10 gold less the price of 8 leaves 2.
		Assert.Equal(2, G.gold);
		Assert.Equal("Cleric", P(4).characterClass.name);
		Assert.Equal(P(4).maxHP, P(4).hp);
		Assert.Contains("Can I play too?", Shown());
		// The slot-0 save lists the new member by its type and class.
		Assert.Contains("Player-Boy;Cleric", Saved("characters"));
		Assert.False(On("Panel-NewPlayer"));
	}

	[Fact]
	public void OnlyFreeUnlockedTypesAndClassesAreOfferedAndThreeIsTheLimit ()
	{
		Party();
		// With three members seated, the panel refuses to open and an alert shows instead.
		Do("open Panel-NewPlayer");
		Assert.False(On("Panel-NewPlayer"));
		Assert.True(On("Panel-Alert"));
		Unlock();
		Do("Panel-Alert Ok", "open Panel-NewPlayer", "Panel-NewPlayer NextAvailableCharacter");
		Assert.Equal("Nerd", L("Panel-NewPlayer", "characterLabel"));
		Assert.Equal("Witch", L("Panel-NewPlayer", "classLabel"));
		Assert.Equal("Locked", L("Panel-NewPlayer", "addButton/label"));
		// A locked pick shows an alert and never the purchase question.
		Do("click addButton");
		Assert.True(On("Panel-Alert"));
		Assert.False(On("Panel-Question"));
		// Setting the deluxe flag in the prefs makes the next pick Special Guest, and the roster
		// stays at 3.
		Crypt.Instance.setPlayerPrefs("isDeluxeEdition", "1");
		Do("Panel-Alert Ok", "Panel-NewPlayer NextAvailableCharacter");
		Assert.Equal("Special Guest", L("Panel-NewPlayer", "characterLabel"));
		Assert.Equal(3, G.players.Count);
	}

	[Fact]
	public void TavernMembersCountInThePriceAndAreShownEquippedWithoutArrows ()
	{
		NewGame();
		G.GainGold(90, false);
		Recruit(0); Recruit(1);
		Do("open Panel-Tavern");
		// This recruit, made with the tavern open, joins the tavern list rather than a chair.
		Recruit(0);
		Assert.Equal("Boy, Warrior", L("Panel-Tavern", "nameLabel"));
		G.AddItemToStash(I("Mace"));
		// Tavern members can be equipped through the stash; with the Mace the sheet shows an
		// attack of 3-5.
		Do("click Options", "click stashBtn", "drag Stash-0 Equip-0", "click Sheet");
		Assert.Same(I("Mace"), G.tavernPlayers[0].equippedItems[0]);
		Assert.Equal("3-5", L("Panel-PlayerSheet", "attackLabel"));
		// The sheet has no right arrow for a tavern member.
		Assert.False(Panel("Panel-PlayerSheet").transform.Find("rightArrow").gameObject.activeSelf);
		Unlock();
		Do("Panel-PlayerOptions Close", "Panel-PlayerOptions Close", "click Recruit");
		// The tavern member counts toward the next recruit's price, which is now 80.
		Assert.EndsWith("]80", L("Panel-NewPlayer", "addButton/label"));
	}

	[Fact]
	public void SheetUpgradesFirstLevelAtOnceLaterAfterAQuestionAndCyclesChairs ()
	{
		Party();
		Character g = P(2);
		g.skillPoints = 2;
		Options(2, "click Sheet");
		Assert.Equal("Grandma, Mage", L("Panel-PlayerSheet", "nameLabel"));
		Assert.Equal("1 (17%)", L("Panel-PlayerSheet", "aggroLabel"));
		Assert.Contains("(Passive)", L("Panel-PlayerSheet", "skillNameLabel"));
		// A skill at level 0 is upgraded at once.
		Do("click SkillBtn-1", "click upgradeSkillButton");
		Assert.Equal(1, g.skills[0].level);
		// From level 1 on, a question is asked first, and the level stays the same until Yes.
		Do("click upgradeSkillButton");
		Assert.Equal(1, g.skills[0].level);
		Do("Panel-Question Yes");
		Assert.Equal(2, g.skills[0].level);
		// The save holds the new skill levels.
		Assert.Contains(";0;2,0,0,0;", Saved("characters"));
		// Raising the skill from 14 to 15 earns the skill15 achievement.
		g.skills[0].level = 14; g.skillPoints = 1;
		Do("click SkillBtn-1", "click upgradeSkillButton", "Panel-Question Yes");
		Assert.Contains("skill15", Crypt.Instance.getPlayerPrefs("Achievements"));
		// The right arrow goes from chair 2 to 4 and then to 0, skipping empty chairs; the left
		// arrow from 0 goes back to 4.
		Do("click rightArrow");
		Assert.Equal("Hipster, Cleric", L("Panel-PlayerSheet", "nameLabel"));
		Do("click rightArrow");
		Assert.Equal("Boy, Warrior", L("Panel-PlayerSheet", "nameLabel"));
		Do("click leftArrow");
		Assert.Equal(4, PlayerOptions.Instance.playerSelected);
	}

	[Fact]
	public void OptionsTabsToggleCloseTwiceAndHideInBattle ()
	{
		Party();
		Options(0);
		Collider use = PlayerOptions.Instance.useItemBtn.GetComponent<Collider>();
		// With an empty stash, the use-item button's collider is off.
		Assert.False(use.enabled);
		// Opening the sheet closes the stash, and clicking Sheet again closes the sheet.
		Do("click stashBtn", "click Sheet");
		Assert.False(On("Panel-PlayerStash"));
		Do("click Sheet");
		Assert.False(On("Panel-PlayerSheet"));
		// The first Close shuts only the open sheet; the second one closes the options panel.
		Do("click Sheet", "Panel-PlayerOptions Close");
		Assert.False(On("Panel-PlayerSheet"));
		Assert.True(On("Panel-PlayerOptions"));
		Do("Panel-PlayerOptions Close");
		Assert.False(On("Panel-PlayerOptions"));
		G.AddItemToStash(I("HealthPotion"));
		Options(0);
		Assert.True(use.enabled);
		// In battle mode the stash and use-item buttons are hidden.
		Do("Panel-PlayerOptions Close", "set Master battleMode true");
		Options(0);
		Assert.False(PlayerOptions.Instance.stashBtn.activeSelf);
		Assert.False(PlayerOptions.Instance.useItemBtn.activeSelf);
	}

	[Fact]
	public void ClickOnASeatedMemberOpensItsOptionsUnlessAScreenIsChoosing ()
	{
		Party();
		Do("click Player-Grandma");
		Assert.True(On("Panel-PlayerOptions"));
		Assert.Equal(2, PlayerOptions.Instance.playerSelected);
		// While the reset screen is choosing a member, clicking one asks a question instead of
		// opening that member's options.
		Do("Panel-PlayerOptions Close", "open Panel-Tavern", "click ResetPlayers", "click skillsBtn", "click Player-Boy");
		Assert.True(On("Panel-Question"));
		Assert.False(On("Panel-PlayerOptions"));
		Do("Panel-Question No");
		G.place = "Forest";
		// In battle, clicking a seated member still opens its options, without the stash button.
		Do("open Panel-Battle", "click Player-Hipster");
		Assert.Equal(4, PlayerOptions.Instance.playerSelected);
		Assert.True(On("Panel-PlayerOptions"));
		Assert.False(PlayerOptions.Instance.stashBtn.activeSelf);
	}

	[Fact]
	public void ResetReturnsSkillPointsFor150AndRemoveKeepsTwo ()
	{
		Party();
		Character g = P(2);
		// Levels 2 + 1 are in use, so the reset returns 3 skill points and costs 150 of the 160
		// gold.
		g.skills[0].level = 2; g.skills[3].level = 1;
		G.GainGold(160, false);
		Do("open Panel-Tavern", "click ResetPlayers", "click skillsBtn", "click Player-Grandma", "Panel-Question Yes");
		Assert.Equal(3, g.skillPoints);
		Assert.Equal(0, g.UsedSkillPoints);
		Assert.Equal(10, G.gold);
		// Cancel clears the remove choice, so clicking Boy afterwards asks nothing.
		Do("click ResetPlayers", "click removeBtn", "click cancelBtn", "click Player-Boy");
		Assert.False(On("Panel-Question"));
		Do("click removeBtn", "click Player-Hipster", "Panel-Question Yes");
		Assert.Equal(2, G.players.Count);
		Assert.DoesNotContain("Hipster", Saved("characters"));
		// With only two members left, removal is refused with an alert, and the skills button is
		// shown again.
		Do("click ResetPlayers", "click removeBtn");
		Assert.True(On("Panel-Alert"));
		Assert.True(Panel("Panel-ResetPlayers").GetComponent<ResetPlayersScreen>().skillsBtn.activeSelf);
	}

	[Fact]
	public void StashEquipsSwapsMovesUnequipsAndTrashes ()
	{
		Party();
		Character b = P(0);
		G.AddItemToStash(I("WoodenSword")); G.AddItemToStash(I("Mace")); G.AddItemToStash(I("HealthPotion"));
		// The first stash item, the WoodenSword, goes into slot 0 and gives an attack of 4.
		Options(0, "click stashBtn", "drag Stash-0 Equip-0");
		Assert.Equal(4, b.attack);
		// Dragging onto a filled slot swaps: the Mace goes in and the sword goes back to the
		// stash.
		Do("drag Stash-0 Equip-0");
		Assert.Same(I("Mace"), b.equippedItems[0]);
		Assert.True(G.itemStash.ContainsKey(I("WoodenSword")));
		// Moving the Mace between equipment slots is saved at once as the fourth slot.
		Do("drag Equip-0 Equip-3");
		Assert.Null(b.equippedItems[0]);
		Assert.Contains(";,,,Mace;", Saved("characters"));
		// Unequipping back to the stash returns attack to the base 2.
		Do("drag Equip-3 Stash-0");
		Assert.Null(b.equippedItems[3]);
		Assert.Equal(2, b.attack);
		// The potion's stash index is looked up because the moves above reorder the stash.
		string h = "Stash-" + Panel("Panel-PlayerStash").GetComponent<PlayerStash>().currentStash.IndexOf(I("HealthPotion"));
		Do("click " + h);
		Assert.Equal("Health Potion", L("Panel-PlayerStash", "itemNameLabel"));
		// Trashing the potion removes it from the saved items.
		Do("drag " + h + " Trash");
		Assert.DoesNotContain("HealthPotion", Saved("items"));
	}

	[Fact]
	public void EquipNeedsTheLevelAndUnequipNeedsRoom ()
	{
		Party();
		G.AddItemToStash(I("IronSword")); G.AddItemToStash(I("Mace"));
		// The IronSword needs a higher level, so an alert shows and the slot stays empty.
		Options(0, "click stashBtn", "drag Stash-0 Equip-0");
		Assert.True(On("Panel-Alert"));
		Assert.Null(P(0).equippedItems[0]);
		Do("Panel-Alert Ok", "drag Stash-1 Equip-0");
		// Nineteen new Herb instances fill the stash, so there is no room to unequip the Mace and
		// it stays equipped.
		for (int i = 0; i < 19; i++) G.AddItemToStash(Object.Instantiate(I("Herb")));
		Do("drag Equip-0 Stash-0");
		Assert.True(On("Panel-Alert"));
		Assert.Same(I("Mace"), P(0).equippedItems[0]);
	}

	[Fact]
	public void BlacksmithSuccessRateAddsTheMembersPassive ()
	{
		Party();
		// Chair 0 gets a rate of 0.3, while chair 2's member adds 0.1 through a passive; at level
		// 14 chair 2's rate reads 1.
		Assert.Equal(0.3f, G.blacksmith.successRate(0), 3);
		Assert.Equal(0.4f, G.blacksmith.successRate(2), 3);
		G.blacksmith.level = 14;
		Assert.Equal(1f, G.blacksmith.successRate(2), 3);
	}
}
