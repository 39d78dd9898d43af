/*
 * Xunit tests for start-up: the main menu's animation, buttons and links, the DLC banner, new and
 * loaded save slots and game plus, gold limits, library lookups with fallbacks, and scene layout
 * such as backgrounds, clouds and chat balloons. Static properties are shortcuts to the
 * singletons. L reads a LoadGameScreen from either the load panel or the new-game panel. Most
 * tests set state through GameManager or Crypt and then call StartGame to reload the menu and
 * check what was saved.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;
using static Xunit.Assert;

public class StartTests : GameTest
{
	static GameManager G => GameManager.Instance;
	static Crypt C => Crypt.Instance;
	static GameLibrary Lib => GameLibrary.Instance;
	MainMenu M => Panel("Panel-MainMenu").GetComponent<MainMenu>();
	LoadGameScreen L (string p = "Panel-LoadGame") => Panel(p).GetComponent<LoadGameScreen>();
	static void Run (float s) => Program.RunFor(s);
	static ScreenHelper SH => ScreenHelper.Instance;
	static float Y (GameObject go) => go.transform.localPosition.y;
	/// <summary>
	/// Sets MainMenu's static showHalloweenBanner field through reflection, before the next
	/// StartGame.
	/// </summary>
	static void Banner () => typeof(MainMenu).GetField("showHalloweenBanner", (System.Reflection.BindingFlags)40).SetValue(null, true);

	[Fact]
	public void NewGameStartsTheInitialQuestInTheFirstPlace ()
	{
		NewGame();
		False(G.menuScreen);
		Equal("Village", G.place);
		Equal(QuestState.Started, G.currentQuest.questState);
		True(Panel("Panel-Quest").activeSelf);
	}

	[Fact]
	public void LoadingSwitchesLanguageAndSkipsToMain ()
	{
		string file = AppContext.BaseDirectory + "Languages/German.txt";
		// Writes a one-entry German file just for this start and deletes it afterwards. The label
		// is read first, and English is restored before the assertion, so a failure cannot leave
		// German active.
		File.WriteAllText(file, "Interface.LoadGame_Empty=Leer");
		C.setPlayerPrefs("LangCode", "German");
		StartGame();
		File.Delete(file);
		Do("click btn2");
		string t = L("Panel-NewGame").labels[0].text;
		Language.SwitchLanguage(LanguageCode.EN);
		Equal("Leer", t);
	}

	[Fact]
	public void MenuAnimatesInWithButtonsByPlatform ()
	{
		var ps = new[] { RuntimePlatform.LinuxPlayer, RuntimePlatform.Android, RuntimePlatform.IPhonePlayer };
		string[] want = { "PC Others ", "Mobile Android ", "Mobile iOS " };
		// For each platform the scene is loaded for 0.1 s. btn2 still sits at y −5 mid-animation,
		// and the children of btn3 and miniLogos must match that platform's names.
		for (int i = 0; i < 3; i++) {
			Application.platform = ps[i];
			Load("Loading", 0.1f);
			Equal(-5, M.btn2.transform.position.y);
			string kids = "";
			foreach (GameObject g in new[] { M.btn3, M.miniLogos }) foreach (Transform t in g.transform) kids += t.name + " ";
			Equal(want[i], kids);
		}
		// After 2 s the menu has slid into place. Load stays hidden with no save, and the logo
		// becomes the deluxe one within 0.1 s of the pref being set.
		Run(2);
		Equal(0, M.btn2.transform.position.y);
		Equal(0, Y(M.logo));
		False(M.btn1.activeSelf);
		Equal("logo", M.logo.GetComponent<UISprite>().spriteName);
		C.setPlayerPrefs("isDeluxeEdition", "1");
		Run(.1f);
		Equal("logo_deluxe", M.logo.GetComponent<UISprite>().spriteName);
	}

	[Fact]
	public void MenuOpensSitesHidesClosesAndExits ()
	{
		StartGame();
		Do("Panel-MainMenu HideLogo");
		Equal(600, Y(M.logo));
		// Console output is captured around the link clicks and restored in finally even if Do
		// throws. Every link is expected in the log, and the PC button quits.
		var (o, old) = (new StringWriter(), Console.Out);
		Console.SetOut(o);
		try { Do("click BeholdSite", "click ParadoxSite", "click FacebookSite", "Panel-MainMenu GameCenterSite", "click PC"); }
		finally { Console.SetOut(old); }
		foreach (string s in new[] { "studio.example", "publisher.example/", "facebook.com/", "achievements" })
			Contains(s, o.ToString());
		True(Application.isQuitting);
		Do("Panel-MainMenu Close");
		False(M.gameObject.activeSelf);
	}

	[Fact]
	public void DlcBannerReturnsAfterStoreWhileUnowned ()
	{
		Banner();
		StartGame();
		// Opening the store hides the banner and closing it brings it back at y 0; HideBanner
		// moves it to y 600. Once the DLC is bought, the banner stays hidden even with the flag
		// forced.
		Run(4);
		Do("click halloweenDlcBanner");
		True(Panel("Panel-GetDlcCampaign").activeSelf);
		False(M.halloweenDlcBanner.activeSelf);
		Do("Panel-GetDlcCampaign Close");
		True(M.halloweenDlcBanner.activeSelf);
		Equal(0, Y(M.halloweenDlcBanner));
		Do("click HideBanner");
		Equal(600, Y(M.halloweenDlcBanner));
		Banner();
		SaveManager.Instance.DlcCampaignBought(Campaign.HalloweenID);
		StartGame();
		False(M.halloweenDlcBanner.activeSelf);
	}

	[Fact]
	public void LoadGameShowsSlotsAndContinuesTheSave ()
	{
		NewGame();
		G.GainGold(70, false);
		G.CreateNewPlayer(Lib.playersTypes[0], Lib.playersClass[0], 2);
		G.AddItemToStash(Lib.GetItem("Herb"));
		G.AddQuestCompleted("Quest-Welcome");
		G.campaignDuration = 3;
		G.place = "Forest";
		StartGame();
		Do("click btn1");
		// Slot 0 shows the 3-day save and its place, slot 1 is empty, and continuing restores
		// gold, the slot-2 player, the stash and the quests.
		Equal("3 days ", L().labels[0].text);
		Equal("Forest", L().labelsPlace[0].text);
		Equal("Empty", L().labels[1].text);
		Do("click Slot-0");
		Equal("Forest", G.place);
		Equal(70, G.gold);
		Equal("Player-Boy", G.players[2].name);
		Equal(1, G.itemStash[Lib.GetItem("Herb")]);
		True(G.IsQuestCompleted("Quest-Welcome"));
	}

	[Fact]
	public void OverrideAsksAndSlotsKeepOwnKeys ()
	{
		NewGame();
		G.GainGold(50, false);
		C.setPlayerPrefs("0gamePlusAvailable", "1");
		StartGame();
		False(SH.isAnyWindowOpened());
		// New game on an occupied slot asks before overwriting, and No closes the new-game panel.
		Do("click btn2", "click Slot-0");
		True(SH.isAnyWindowOpened());
		Do("click No");
		False(Panel("Panel-NewGame").activeSelf);
		Do("click btn2", "click Slot-1");
		G.GainGold(30, false);
		// Each slot's keys carry its index as a prefix, so gold in slot 1 leaves slot 0's 50
		// untouched.
		Equal(30, C.getPlayerPrefsInt("1gold"));
		Equal(50, C.getPlayerPrefsInt("0gold"));
		StartGame();
		Do("click btn1");
		// Slot 1 was played last, so the icon sits 0.09 below its label.
		Equal(Y(L().labels[1].gameObject) - 0.09f, Y(L().lastplayedGameIcon), 3);
		Do("Panel-LoadGame Close", "click btn2", "click Slot-0", "click Yes");
		False(G.menuScreen);
		// Overwriting slot 0 resets its gold and removes its game-plus flag.
		Equal(0, C.getPlayerPrefsInt("0gold"));
		False(C.hasKey("0gamePlusAvailable"));
	}

	[Fact]
	public void GamePlusRaisesSlotAndRestartsQuests ()
	{
		NewGame();
		G.AddQuestCompleted("Quest-Welcome");
		G.place = "Forest";
		C.setPlayerPrefs("0gamePlusAvailable", "1");
		StartGame();
		Do("click btn1");
		False(L().lastplayedGameIcon.activeSelf);
		// Game plus bumps the counter, returns to the village and restarts the quest chain; the
		// slot then shows "+" and hides its game-plus button.
		Do("click GamePlus-0", "click Yes");
		Equal(1, G.gamePlus);
		Equal("Village", G.place);
		Empty(G.questsCompleted);
		Equal("Quest-Welcome", G.currentQuest.name);
		StartGame();
		Do("click btn1");
		Equal("1 day +", L().labels[0].text);
		False(L().gamePlusBtns[0].activeSelf);
	}

	[Fact]
	public void GoldNeverGoesNegative ()
	{
		NewGame();
		G.place = "Forest";
		// Gaining −20 from 0 gold stays at 0, travelling without gold leaves the place unchanged,
		// and spending 1 fails.
		G.GainGold(-20, false);
		Do("open Panel-Map", "Panel-Map Travel 0");
		Equal("Forest", G.place);
		False(G.SpendGold(1));
		Equal(0, G.gold);
	}

	[Fact]
	public void LibraryFiltersDlcAndFallsBack ()
	{
		StartGame();
		var items = Lib.GetItems(DLC_Campaign.BaseGame, false);
		// Items come sorted by ascending price.
		for (int i = 1; i < items.Count; i++) True(items[i - 1].Price <= items[i].Price);
		int n = items.Count;
		Equal(n, Lib.GetItems(DLC_Campaign.Any, false).Count);
		// Halloween alone has 2 items and 2 + n with the base game included. Any matches the base
		// game until the DLC is bought, and then adds the 2.
		Equal(2, Lib.GetItems(DLC_Campaign.Halloween, false).Count);
		Equal(n + 2, Lib.GetItems(DLC_Campaign.Halloween, true).Count);
		SaveManager.Instance.DlcCampaignBought(Campaign.HalloweenID);
		Equal(n + 2, Lib.GetItems(DLC_Campaign.Any, false).Count);
		// Unknown names fall back to defaults, and an unknown panel throws.
		Equal("Village", Lib.GetPlace("Nowhere").name);
		Equal("HealthPotion", Lib.GetItem("Nothing").name);
		Equal("MonsterRat", Lib.GetMonster("Nobody").name);
		NotNull(Lib.GetPlayerByName("Nobody"));
		Equal("Mage", Lib.GetClassByName("Mage").name);
		Same(Lib.playersClass[1].skills[0], Lib.GetSkill("Skill-Fireball"));
		Throws<System.Collections.Generic.KeyNotFoundException>(() => Panel("Panel-None"));
		Do("click btn2", "click Slot-0");
		G.AddQuestCompleted("Quest-Rats");
		Equal(new[] { "Forest", "Village" }, Lib.PlacesAlreadyVisitedByQuestsCompleted());
	}

	[Fact]
	public void BackgroundSwapsWhenThePlaceChanges ()
	{
		NewGame();
		// After 3 s the village background is recorded toward the maps achievement. While the
		// place changes, the master is unavailable until the forest background has been
		// instantiated.
		Run(3);
		True(PlayerPrefs.HasKey("place_village"));
		Contains("allmaps", C.getPlayerPrefs("Achievements"));
		G.place = "Forest";
		Run(0.2f);
		False(MasterManager.Instance.isAvailable);
		Run(3);
		True(MasterManager.Instance.isAvailable);
		NotNull(Panel("Panel-Background").transform.Find("place_forest(Clone)"));
	}

	[Fact]
	public void SceneComponentsMove ()
	{
		StartGame();
		Transform master = GameObject.Find("Master").transform, back = Panel("Panel-Background").transform;
		// The master's x offset follows the screen width: −0.0474 at the default, −0.142 at 1024
		// and 0 at 640.
		Equal(-0.0474f, master.localPosition.x, 3);
		Screen.width = 1024;
		Run(.1f);
		Equal(-0.142f, master.localPosition.x, 3);
		Screen.width = 640;
		Run(2);
		Equal(0, master.localPosition.x);
		float x = back.Find("clouds").localPosition.x;
		True(x > .02);
		// The cloned clouds stay one unit left of the originals.
		Equal(x - 1, back.Find("clouds(Clone)").localPosition.x, 4);
		Do("open Panel-RollDice");
		Equal(270, Panel("Panel-RollDice").GetComponent<RollDiceScreen>().shine.transform.localEulerAngles.z, 1);
	}

	[Fact]
	public void BalloonsSizeFromText ()
	{
		NewGame();
		// A player balloon first pops in larger than 1 and then settles at 1. Its background width
		// follows its text (135 vs 260), and the slot-0 balloon is shifted to x −1.42.
		Equal(new Vector3(215, 65, 1), SH.GetComponentInChildren<ChatBaloon>().background.localScale);
		Screen.width = 600;
		for (int k = 0; k < 2; k++) {
			G.CreateNewPlayer(Lib.playersTypes[0], Lib.playersClass[0], k);
			ChatManager.Instance.RandomChat(ChatCategory.Player_Boy, 1f, k);
			Run(.1f);
			ChatBaloon b = SH.GetComponentsInChildren<ChatBaloon>()[1];
			True(b.transform.localScale.x > 1.1f);
			Run(1);
			Equal(Vector3.one, b.transform.localScale);
			Equal(k == 0 ? 135 : 260, b.background.localScale.x);
			Equal(k == 0 ? -1.42f : 0, b.background.position.x, 3);
		}
		G.StartQuest(Lib.GetQuest("Quest-Herbs"), true);
		Run(.1f);
		Equal(145.7f, SH.GetComponentInChildren<ChatBaloonNPC>().background.localScale.y, 1);
	}
}
