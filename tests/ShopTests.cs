/*
 * Xunit tests for the enchanter shop, mining spots and rolls, the dice panel, the gold and DLC
 * store panels, and room goodies. Each test drives the game through the GameTest helpers (NewGame,
 * StartGame, Do, Panel) and then asserts UI state and GameManager state. The constructor sends
 * Console output to a StringWriter, so tests can search the cumulative log for spent-gold lines,
 * store pages and chat lines. Dispose restores the original writer. Party starts a game with one
 * player and a given amount of gold. Roll reseeds UnityEngine.Random so that the game's next 1–20
 * roll falls in a chosen range.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ShopTests : GameTest
{
	GameManager gm => GameManager.Instance;
	EnchanterScreen shop => Panel("Panel-Enchanter").GetComponent<EnchanterScreen>();
	/// <summary>
	/// Collects everything written to Console for the life of this test instance, and Log returns
	/// all of it so far.
	/// </summary>
	StringWriter log = new StringWriter();
	TextWriter stdout = Console.Out;
	string Log => log.ToString();
	string Ach => Crypt.Instance.getPlayerPrefs("Achievements");

	public ShopTests () { Console.SetOut(log); }
	/// <summary>
	/// Restores the original writer before base disposal, so output from later tests does not keep
	/// landing in this instance's buffer.
	/// </summary>
	public override void Dispose () { Console.SetOut(stdout); base.Dispose(); }
	/// <summary>
	/// A chat's localized text holds '|'-separated alternatives, so the chat counts as said when
	/// any one of them appears in the log right after ": ".
	/// </summary>
	bool Said (string chat) => Language.Get(chat, "Chats").Split('|').Any(l => Log.Contains(": " + l));

	Item It (string name) => GameLibrary.Instance.GetItem(name);
	ItemEnchanterList[] Rows () => shop.nest.GetComponentsInChildren<ItemEnchanterList>();
	string[] Names () => Rows().Select(r => r.itemName.text).ToArray();
	/// <summary>
	/// Builds a Do command that sends PurchaseItem with row index i to the enchanter panel.
	/// </summary>
	string Buy (int i) => "Panel-Enchanter PurchaseItem " + i;
	Window Win (string panel) => Panel(panel).GetComponent<Window>();

	void Party (int gold)
	{
		NewGame();
		// Creates the player in slot 0 from the first type and class in the library, then sets
		// gold directly, overriding whatever the new game started with.
		gm.CreateNewPlayer(GameLibrary.Instance.playersTypes[0], GameLibrary.Instance.playersClass[0], 0);
		gm.gold = gold;
	}

	[Fact]
	public void ShopTabsListOneRowAFrame ()
	{
		Party(0);
		Do("open Panel-Enchanter");
		// Grindstone and Herb are hidden
		Assert.Equal(new[] { "Health Potion", "Mana Potion" }, Names());
		// After ChangeTab and only 0.02 s the list holds 1 to 3 rows, so rows are expected to fill
		// in gradually; one second later all 8 are present.
		Panel("Panel-Enchanter").SendMessage("ChangeTab", 1);
		Program.RunFor(0.02f);
		Assert.InRange(Rows().Length, 1, 3);
		Do("wait 1");
		ItemEnchanterList[] rows = Rows();
		Assert.Equal(8, rows.Length);
		Assert.Equal("Lv.1", rows[0].itemLevel.text);
		// Row 4 is the first level-2 item: its level text has a color-tag prefix and its
		// background differs from row 0.
		Assert.Equal("[DD2222]Lv.2", rows[4].itemLevel.text);
		Assert.NotEqual(rows[0].background.color, rows[4].background.color);
		// a vendor without consumables opens on equipment; Close forgets its list
		Do("Panel-Enchanter Close");
		// The special items are added after Close; the next open lists them on equipment in the
		// order Mace, then Iron Sword, and closing again empties the list.
		shop.specialItems.AddRange(new[] { It("IronSword"), It("Mace") });
		Do("open Panel-Enchanter");
		Assert.Equal(new[] { "Mace", "Iron Sword" }, Names());
		Do("Panel-Enchanter Close");
		Assert.Empty(shop.specialItems);
	}

	[Fact]
	public void BuyAsksThenSpendsStashesAndFlashes ()
	{
		Party(100);
		string warning = Language.Get("Enchanter_BuyItem_Prerequesite", "Interface");
		// On the equipment tab, row 0 asks without the prerequisite warning and row 4 asks with
		// it.
		Do("open Panel-Enchanter", "click Tab-Equipment", Buy(0));
		Assert.DoesNotContain(warning, Win("Panel-Question").messageLabel.text);
		Do("Panel-Question No", Buy(4));
		Assert.Contains(warning, Win("Panel-Question").messageLabel.text);
		ItemEnchanterList row = Rows()[4];
		Color before = row.background.color;
		// Confirming makes row 4's background flash for less than a second. The gold drops from
		// 100 to 40, so the hat costs 60, which matches the logged spend line.
		Panel("Panel-Question").SendMessage("Yes");
		Program.RunFor(0.1f);
		Assert.NotEqual(before, row.background.color);
		Do("wait 1");
		Assert.Equal(before, row.background.color);
		Assert.Equal(40, gm.gold);
		Assert.Equal(1, gm.itemStash[It("WizardHat")]);
		Assert.Contains("GoldSpentWithEquipment = 60", Log);
		Do("Panel-Enchanter Close");
		// Leaving the shop after a purchase triggers a chat.
		Assert.True(Said("ExitEnchanterAfterBuying"));
	}

	[Fact]
	public void PurchaseRefusedWithoutGoldOrStashRoom ()
	{
		Party(50);
		Do("open Panel-Enchanter", Buy(0));
		// Gold is lowered after the question was asked. The test expects the confirmed purchase
		// still to fail at 5 gold, and the next Buy to show the out-of-gold question, whose Yes
		// leads to the get-gold panel.
		gm.gold = 5;
		Do("Panel-Question Yes", Buy(0));
		Assert.Equal(Language.Get("OutOfGold", "Interface"), Win("Panel-Question").titleLabel.text);
		Do("Panel-Question Yes", "Panel-GetGold Close");
		Assert.Equal(5, gm.gold);
		Assert.Empty(gm.itemStash);
		gm.gold = 50;
		// 20 kinds: only more of a held one
		gm.itemStash[It("HealthPotion")] = 1;
		// Each Instantiate gives a distinct stash key, so the potion plus 19 herbs make 20 kinds.
		// Buying a new kind (row 1) is refused with the stash-full alert, but another potion (row
		// 0) is accepted: 50 − 40 = 10 gold.
		for (int i = 0; i < 19; i++) gm.itemStash[UnityEngine.Object.Instantiate(It("Herb"))] = 1;
		Do(Buy(1));
		Assert.Equal(Language.Get("Stash_Full_Title", "Interface"), Win("Panel-Alert").titleLabel.text);
		Do("Panel-Alert Ok", Buy(0), "Panel-Question Yes");
		Assert.Equal(2, gm.itemStash[It("HealthPotion")]);
		Assert.Equal(40, gm.gold);
	}

	[Fact]
	public void StashTogglesOrStaysOpenInLandscape ()
	{
		NewGame();
		// In portrait (600×800) the stash button toggles the stash. After switching to landscape
		// (800×600) the stash stays shown and the button hides, and closing the shop hides both.
		Screen.width = 600; Screen.height = 800;
		GameObject stash = Panel("Panel-PlayerStash");
		Do("open Panel-Enchanter");
		Assert.False(stash.activeSelf);
		Do("click stashButton");
		Assert.True(stash.activeSelf);
		Do("click stashButton");
		Assert.False(stash.activeSelf);
		Screen.width = 800; Screen.height = 600;
		Do("wait 0.1");
		Assert.True(stash.activeSelf && !shop.stashButton.activeSelf);
		Do("Panel-Enchanter Close");
		Assert.False(stash.activeSelf || shop.gameObject.activeSelf);
	}

	[Fact]
	public void SliderDragAndWheelScroll ()
	{
		NewGame();
		// 8 rows of 60: the 5 past the first three scroll
		Do("open Panel-Enchanter", "click Tab-Equipment", "set slider sliderValue 1");
		Assert.Equal(300, shop.nest.transform.localPosition.y, 3);
		// Dragging a row by 60 moves the nest to 60, which is slider 60/300 = 0.2; a wheel step of
		// 0.2 then brings it to 0.4.
		Do("set slider sliderValue 0", "drag ShopRow(Clone) 0 60");
		Assert.Equal(60, shop.nest.transform.localPosition.y, 3);
		Input.SetAxis("Mouse ScrollWheel", 0.2f);
		Program.RunFor(0.02f);
		Input.SetAxis("Mouse ScrollWheel", 0);
		Assert.Equal(0.4f, shop.slider.sliderValue, 3);
	}

	[Fact]
	public void MiningSpotsShowInForestAndAreKept ()
	{
		StartGame();
		Mining mining = UnityEngine.Object.FindObjectOfType<Mining>();
		// A spot enabled outside the forest is hidden again within 0.1 s.
		mining.miningSpots[0].SetActiveRecursively(true);
		Do("wait 0.1");
		Assert.False(mining.miningSpots[0].activeSelf);
		Do("Panel-MainMenu ActivateButtons", "click btn2", "click Slot-0", "click travelBtn", "Panel-Map Travel 0", "wait 2");
		// Arriving in the forest shows 1 to 4 of the 6 spots.
		int[] shown = Enumerable.Range(0, 6).Where(i => mining.miningSpots[i].activeSelf).ToArray();
		Assert.InRange(shown.Length, 1, 4);
		gm.gold = 100;
		// The next trip shows no spots and the trip after that shows the same ones again, so the
		// chosen set is expected to persist between visits.
		Do("open Panel-Map", "Panel-Map Travel 0", "wait 2");
		Assert.DoesNotContain(mining.miningSpots, s => s.activeSelf);
		Do("open Panel-Map", "Panel-Map Travel 0", "wait 2");
		Assert.All(shown, i => Assert.True(mining.miningSpots[i].activeSelf));
	}

	// Seeds the random numbers so that the next roll is in lo..hi.
	int Roll (int lo, int hi)
	{
		// Each seed is tried with the same call the game uses. The seed is then set again, so the
		// game's next draw repeats r. If no seed below 300 fits, -1 is returned.
		for (int seed = 0; seed < 300; seed++) {
			UnityEngine.Random.seed = seed;
			int r = UnityEngine.Random.Range(1, 21);
			UnityEngine.Random.seed = seed;
			if (r >= lo && r <= hi) return r;
		}
		return -1;
	}

	[Fact]
	public void MiningNeedsSixWithLuckyBonus ()
	{
		Party(0);
		gm.players[0].equippedItems[0] = It("LuckyCharm");
		gm.place = "Forest";
		Do("wait 2");
		// 4-5 fails alone, the charm's +2 lucky makes it
		int roll = Roll(4, 5);
		Do("Mining Mine 0");
		// The dice label shows the raw roll, without the lucky bonus.
		Assert.Equal(roll.ToString(), Panel("Panel-RollDice").GetComponent<RollDiceScreen>().label.text);
		Do("wait 5");
		Assert.Equal(1, gm.itemStash[It("Grindstone")]);
		Assert.Contains("achievement.mining1", Ach);
		Assert.True(Said("MiningSuccess"));
		// A roll of 1–3 plus 2 stays below six, so no second grindstone is added and the failure
		// chat plays.
		Roll(1, 3);
		Do("Mining Mine 1", "wait 5");
		Assert.Equal(1, gm.itemStash[It("Grindstone")]);
		Assert.True(Said("MiningFailure"));
	}

	[Fact]
	public void MiningAndMapsAchievementsReportTheirStepsOnceSignedIn ()
	{
		Party(0);
		gm.extraMiningChance = 1; // every roll succeeds
		gm.place = "Forest";
		Do("wait 2", "Mining Mine 0", "wait 5");
		var p = GooglePlayGames.PlayGamesPlatform.Instance.progress;
		// No achievement progress is reported before sign-in; after Authenticate, the progress
		// gathered so far is reported.
		Assert.Empty(p); // signed out
		Social.localUser.Authenticate(MainMenu.GooglePlayGamesLoginResult);
		// Looks up each achievement by its id suffix.
		double Progress (string id) => p[p.Keys.Single(k => k.EndsWith(id))];
		// One mine out of ten gives 10 percent.
		Assert.Equal(10, Progress(".mining10"));
		Assert.Equal(100, Progress(".mining1"));
		Assert.Equal(100 * 2 / 6.0, Progress(".allmaps"), 3); // the village's and the forest's of six backgrounds
		// Nine more mines across spots i % 6 make ten in all, which gives 100.
		for (int i = 1; i < 10; i++) Do("Mining Mine " + i % 6, "wait 5");
		Assert.Equal(100, Progress(".mining10"));
	}

	[Fact]
	public void RollDiceCountsBonusAndCloses ()
	{
		NewGame();
		RollDiceScreen dice = Panel("Panel-RollDice").GetComponent<RollDiceScreen>();
		Do("open Panel-RollDice");
		// With roll 4, target 6 and bonus 2, the label shows 4 first and 6 about 0.7 s later, the
		// shine appears because 6 reaches the target, and the panel closes by itself.
		dice.SetNumber(4, 6, 2);
		Program.RunFor(1.1f);
		Assert.Equal("4", dice.label.text);
		Do("wait 0.7");
		Assert.Equal("6", dice.label.text);
		Assert.True(dice.shine.activeSelf);
		Do("wait 3");
		Assert.False(dice.gameObject.activeSelf);
		// Rolls of 1 and 20 each unlock a die achievement, and only 20 reaches 6, so only 20
		// shines.
		foreach (int v in new[] { 1, 20 }) {
			Do("open Panel-RollDice");
			dice.SetNumber(v, 6, 0);
			Do("wait 2");
			Assert.Contains("die" + v, Ach);
			Assert.Equal(v >= 6, dice.shine.activeSelf);
			Do("wait 1");
		}
	}

	[Fact]
	public void GetGoldAndDlcStore ()
	{
		NewGame();
		GetGoldScreen gold = Panel("Panel-GetGold").GetComponent<GetGoldScreen>();
		int n = gold.transform.childCount;
		Do("open Panel-GetGold");
		// While loading, the gold panel shows an extra child that is removed on Close.
		Assert.True(gold.loading.activeSelf && !gold.buttons.activeSelf);
		Assert.Equal(n + 1, gold.transform.childCount);
		Do("Panel-GetGold Close");
		Assert.Equal(n, gold.transform.childCount);
		GameObject dlc = Panel("Panel-GetDlcCampaign");
		Do("open Panel-GetDlcCampaign");
		Assert.True(dlc.GetComponent<GetGoldScreen>().buttons.activeSelf);
		// An unknown DLC id keeps the panel open; the Halloween button closes it and logs the
		// store page.
		Do("Panel-GetDlcCampaign BuyDlcCampaign dlc.other");
		Assert.True(dlc.activeSelf);
		Do("click BuyHalloween");
		Assert.False(dlc.activeSelf);
		Assert.Contains("Store page: " + Campaign.halloweenDlcId, Log);
	}

	[Fact]
	public void OwnedGoodiesInRoomOnly ()
	{
		// Marks the pet goodie as owned before the menu starts: the pet is shown in the menu room
		// and the rug is not, and entering a game hides the pet.
		Crypt.Instance.setPlayerPrefs("Goodie_Goodie-Pet", "1");
		StartGame();
		// sorted by price: the rug, then the pet
		GameObject rug = GameLibrary.Instance.goodies[0].gameObject, pet = GameLibrary.Instance.goodies[1].gameObject;
		Assert.True(pet.activeSelf);
		Assert.False(rug.activeSelf);
		Do("Panel-MainMenu ActivateButtons", "click btn2", "click Slot-0", "wait 2");
		Assert.False(pet.activeSelf);
	}
}
