// The Main scene's panels: children of the ScreenHelper, each a UIPanel named Panel-... with its
// screen component, inactive until opened except the main menu and the background. A button is
// named after the screen's field that holds it or the method it calls, and sends that method to
// its panel (GUIButton); the remaining widget fields get children named after them (Build.Fill).
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	// A panel with buttons: "Method", or "field=Method" for a button the screen holds in a field.
	static T Screen<T> (GameObject ui, string name, params string[] buttons) where T : Component
	{
		// Build.Panel leaves the panel inactive, and every button targets the panel's own name, so
		// a click calls the method on the screen component of that panel. For "closeBtn=Close" the
		// button is named closeBtn, calls Close, and is stored in the screen's closeBtn field. For
		// a plain "Close" the button takes the method's name and no field is set.
		T screen = Build.Panel<T>(ui, name);
		foreach (string spec in buttons) {
			// With no '=' the split gives one element, so fm[0] and fm[fm.Length - 1] are the same
			// string. "travelBtn=Travel" gives ["travelBtn", "Travel"].
			string[] fm = spec.Split('=');
			GUIButton b = Build.Button(screen.gameObject, fm[0], name, fm[fm.Length - 1]);
			// The field's declared type decides what is stored: the GUIButton itself or its
			// GameObject. Build.Set then writes it by name.
			if (fm.Length > 1) Build.Set(screen, fm[0], typeof(T).GetField(fm[0]).FieldType == typeof(GUIButton) ? (object)b : b.gameObject);
		}
		return screen;
	}

	static UISprite Sprite (GameObject parent, string name)
	{
		return Build.Child<UISprite>(parent, name);
	}

	/// <summary>
	/// Builds every panel under ui. Fields set here are kept, because the Fill pass near the end
	/// only gives children to fields that are still empty. Lines that use Fill-made fields, such as
	/// the shines, must stay after that pass.
	/// </summary>
	static void Panels (GameObject ui)
	{
		// Only the background and the main menu are built active. Every Screen<T> panel starts
		// inactive.
		GameObject back = Build.Panel<UIPanel>(ui, "Panel-Background", true).gameObject;
		Sprite(Build.Go("Background_Room", back), "bg").spriteName = "place_room";

		// m is "Panel-MainMenu", the name that every menu button targets.
		MainMenu menu = Build.Panel<MainMenu>(ui, "Panel-MainMenu", true);
		string m = menu.name;
		menu.logo = Sprite(menu.gameObject, "logo").gameObject;
		// The banner is itself a button. HideBanner is its child, so deactivating the banner also
		// hides the close button.
		menu.halloweenDlcBanner = Build.Button(menu.gameObject, "halloweenDlcBanner", m, "BuyHalloweenDLC").gameObject;
		Build.Button(menu.halloweenDlcBanner, "HideBanner", m, "HideHalloweenBanner");
		// btn1 and btn2 both call HideLogo. Inside the loop below, each also gets a
		// UIButtonActivate that opens the load or new-game panel, so one click does both things.
		menu.btn1 = Build.Button(menu.gameObject, "btn1", m, "HideLogo", 0, "Continue").gameObject;
		menu.btn2 = Build.Button(menu.gameObject, "btn2", m, "HideLogo", 0, "New game").gameObject;
		// btn3 is only a group. Its PC and Mobile children are the buttons.
		menu.btn3 = Build.Go("btn3", menu.gameObject);
		Build.Button(menu.btn3, "PC", m, "Exit");
		Build.Button(menu.btn3, "Mobile", m, "GooglePlayGamesLogin");
		menu.miniLogos = Build.Go("miniLogos", menu.gameObject);
		GameObject others = Build.Go("Others", menu.miniLogos);
		// Each site button is named after the method it calls.
		foreach (string site in new[] { "BeholdSite", "ParadoxSite", "FacebookSite" }) Build.Button(others, site, m, site);
		Build.Button(Build.Go("iOS", menu.miniLogos), "GameCenter", m, "GameCenterSite");
		Build.Button(Build.Go("Android", menu.miniLogos), "GooglePlay", m, "GooglePlayGamesLogin");

		// n = 0 builds Panel-LoadGame and n = 1 builds Panel-NewGame. Both are the same screen
		// type, and only the new-game one has isOverride set.
		for (int n = 0; n < 2; n++) {
			LoadGameScreen lg = Screen<LoadGameScreen>(ui, n == 0 ? "Panel-LoadGame" : "Panel-NewGame", "Close");
			lg.isOverride = n == 1;
			// The lists are created here because slots are added to them at once. The Fill pass
			// runs too late for this.
			lg.labels = new List<UILabel>();
			lg.labelsPlace = new List<UILabel>();
			lg.gamePlusBtns = new List<GameObject>();
			// Three slots, each calling ChooseButton with its index. Their y positions are 0.3, 0
			// and -0.3.
			for (int i = 0; i < 3; i++) {
				GameObject slot = Build.Button(lg.gameObject, "Slot-" + i, lg.name, "ChooseButton", i).gameObject;
				slot.transform.localPosition = new Vector3(0, 0.3f - 0.3f * i, 0);
				// The "label" child that Build.Button made becomes the slot's entry in labels.
				lg.labels.Add(slot.transform.Find("label").GetComponent<UILabel>());
				lg.labelsPlace.Add(Build.Child<UILabel>(slot, "place"));
				lg.gamePlusBtns.Add(Build.Button(slot, "GamePlus-" + i, lg.name, "GamePlus", i).gameObject);
			}
			lg.lastplayedGameIcon = Sprite(lg.gameObject, "lastplayedGameIcon").gameObject;
			(n == 0 ? menu.btn1 : menu.btn2).AddComponent<UIButtonActivate>().target = lg.gameObject;
		}

		// Every QuestScreen button is held in a field, so each spec has the field=Method form.
		Screen<QuestScreen>(ui, "Panel-Quest", "closeBtn=Close", "completedBtn=Complete", "travelBtn=Travel", "battleBtn=Battle", "dungeonBtn=Dungeon", "abandonBtn=Abandon", "restartBtn=Restart");
		QuestDoneScreen done = Screen<QuestDoneScreen>(ui, "Panel-QuestDone", "Close");
		done.itemSprites = Build.Many<UISprite>(done.gameObject, "prize", 3);
		// A template under the inactive Prefabs holder, built with an empty target and callback.
		// MapScreen gets it as placePrefab.
		GUIButton place = Build.Button(Prefabs, "MapPlace", string.Empty, string.Empty);
		place.gameObject.AddComponent<UISprite>();
		Screen<MapScreen>(ui, "Panel-Map", "Close").placePrefab = place.gameObject;
		// No buttons are given here. Its widget fields come from the Fill pass.
		Screen<BattleScreen>(ui, "Panel-Battle");

		// The five buttons are named after their methods, so transform.Find can reach them by
		// those names to give them sprite children.
		PlayerBattleScreen pb = Screen<PlayerBattleScreen>(ui, "Panel-PlayerBattle", "Attack", "Cover", "UseItem", "UseSkill", "Run");
		pb.attackSprite = Sprite(pb.transform.Find("Attack").gameObject, "sprite");
		pb.itemBtnSprite = Sprite(pb.transform.Find("UseItem").gameObject, "sprite");
		pb.skillBtnSprite = Sprite(pb.transform.Find("UseSkill").gameObject, "sprite");
		Screen<PlayerChooseTarget>(ui, "Panel-PlayerChooseTarget", "Cancel");
		// useItem is kept because it becomes the third of the option tabs.
		UseItemScreen useItem = Screen<UseItemScreen>(ui, "Panel-PlayerUseItem", "Previous", "Next", "Use", "Close");
		Screen<UseSkillScreen>(ui, "Panel-PlayerUseSkill", "Previous", "Next", "Use", "Close");
		// dice is kept because its shine, made by Fill, is turned after the Fill pass.
		RollDiceScreen dice = Screen<RollDiceScreen>(ui, "Panel-RollDice");
		dice.dice = Sprite(dice.gameObject, "dice");
		dice.dice.gameObject.AddComponent<UISpriteAnimation>();
		Screen<DefeatScreen>(ui, "Panel-Defeat", "Close");
		Screen<GameOverScreen>(ui, "Panel-GameOver", "Continue", "BuyGold");
		Screen<CampaignComplete>(ui, "Panel-CampaignComplete", "Close");

		// The shopkeeper's animation starts disabled. Its prefix plus a frame number gives names
		// like the starting sprite interface_enchanter_lvl01.
		EnchanterScreen shop = Screen<EnchanterScreen>(ui, "Panel-Enchanter", "stashButton=Stash", "Close");
		UISprite keeper = Sprite(shop.gameObject, "enchanterer");
		keeper.spriteName = "interface_enchanter_lvl01";
		shop.enchanterer = keeper.gameObject.AddComponent<UISpriteAnimation>();
		shop.enchanterer.namePrefix = "interface_enchanter_lvl0";
		shop.enchanterer.enabled = false;
		shop.subwindow = Build.Go("subwindow", shop.gameObject);
		shop.listPanel = Build.Child<UIPanel>(shop.subwindow, "EnchanterList");
		shop.nest = Build.Go("nest", shop.listPanel.gameObject);
		shop.slider = Build.Child<UISlider>(shop.subwindow, "slider");
		// The slider reports to the shop object itself.
		shop.slider.eventReceiver = shop.gameObject;
		shop.offset = new Vector3(0, -60, 0);
		// Each tab is a button calling ChangeTab with 0 or 1. The field holds the UISprite added
		// to that button's object.
		shop.tabBtn0 = Build.Button(shop.subwindow, "Tab-Consumables", shop.name, "ChangeTab", 0).gameObject.AddComponent<UISprite>();
		shop.tabBtn1 = Build.Button(shop.subwindow, "Tab-Equipment", shop.name, "ChangeTab", 1).gameObject.AddComponent<UISprite>();
		// The row template under Prefabs holds its own filled ItemEnchanterList. A GUIButton on
		// the row calls PurchaseItem on Panel-Enchanter.
		shop.listPrefab = Build.Go("ShopRow", Prefabs);
		Build.Fill(shop.listPrefab.AddComponent<ItemEnchanterList>());
		shop.listPrefab.AddComponent<ScrollEnchanterList>();
		GUIButton buy = shop.listPrefab.AddComponent<GUIButton>();
		buy.target = shop.name;
		buy.callback = "PurchaseItem";

		PlayerStash stash = Screen<PlayerStash>(ui, "Panel-PlayerStash");
		// There are 20 stash slots, Stash-0 to Stash-19, and as many equipment slots as
		// Character.EquipSlots.
		stash.stashSlots = Slots(stash, "Stash-", 20);
		stash.equipmentSlots = Slots(stash, "Equip-", global::Character.EquipSlots);
		StashItemDrag trash = Build.Child<StashItemDrag>(stash.gameObject, "Trash");
		trash.playerStash = stash;
		// An index of -1 marks the trash. Program.Render lists only slots with index >= 0, so the
		// trash is never printed.
		trash.index = -1;

		PlayerSheet sheet = Screen<PlayerSheet>(ui, "Panel-PlayerSheet", "upgradeSkillButton=UpgradeSkill", "leftArrow=PreviousPlayer", "rightArrow=NextPlayer");
		sheet.skillsBtns = SkillButtons(sheet);
		sheet.availableSkillBaloon = Build.Go("availableSkillBaloon", sheet.gameObject);
		sheet.availableSkillPointsLabel = Build.Child<UILabel>(sheet.availableSkillBaloon, "availableSkillPointsLabel");
		ResetPlayersScreen reset = Screen<ResetPlayersScreen>(ui, "Panel-ResetPlayers", "skillsBtn=ResetSkills", "removeBtn=RemovePlayer", "cancelBtn=Cancel", "closeBtn=Close");

		// The OpenTab values 0, 1 and 2 on Sheet, stashBtn and useItemBtn match the order of tabs:
		// sheet, stash, use item.
		PlayerOptions options = Screen<PlayerOptions>(ui, "Panel-PlayerOptions", "Close");
		options.mainScreen = Build.Go("mainScreen", options.gameObject);
		Build.Button(options.mainScreen, "Sheet", options.name, "OpenTab", 0, "Sheet");
		options.stashBtn = Build.Button(options.mainScreen, "stashBtn", options.name, "OpenTab", 1, "Stash").gameObject;
		options.useItemBtn = Build.Button(options.mainScreen, "useItemBtn", options.name, "OpenTab", 2, "Use item").gameObject;
		Sprite(options.useItemBtn, "Sprite");
		options.useItemBtn.AddComponent<BoxCollider>();
		options.tabs = Build.List(sheet.gameObject, stash.gameObject, useItem.gameObject);

		NewPlayerScreen recruit = Screen<NewPlayerScreen>(ui, "Panel-NewPlayer", "NextAvailableCharacter", "PreviousAvailableCharacter", "NextAvailableClass", "PreviousAvailableClass", "Close");
		recruit.skillsBtns = SkillButtons(recruit);
		// addButton holds the button's label, not the button. The label is found through the
		// "label" child that Build.Button creates.
		recruit.addButton = Build.Button(recruit.gameObject, "addButton", recruit.name, "AddSelectedPlayer").transform.Find("label").GetComponent<UILabel>();
		TavernScreen tavern = Screen<TavernScreen>(ui, "Panel-Tavern", "leftArrow=PreviousMember", "rightArrow=NextMember", "Options", "Close");
		// These buttons open the recruit and reset panels built above. Both panels are still
		// inactive at this point.
		Build.Opener(tavern.gameObject, "Recruit", recruit.gameObject);
		Build.Opener(tavern.gameObject, "ResetPlayers", reset.gameObject);

		// Both panels use GetGoldScreen. Only Panel-GetDlcCampaign gets the BuyDlcCampaign button,
		// whose stringValue is Campaign.HalloweenID. The other panel gets RestorePurchases with a
		// null stringValue.
		foreach (string name in new[] { "Panel-GetGold", "Panel-GetDlcCampaign" }) {
			GetGoldScreen gold = Screen<GetGoldScreen>(ui, name, "Close");
			gold.buttons = Build.Go("buttons", gold.gameObject);
			gold.backgroundPrefab = Sprite(Prefabs, "GoldBackground").gameObject;
			bool dlc = name == "Panel-GetDlcCampaign";
			Build.Button(gold.buttons, dlc ? "BuyHalloween" : "RestorePurchases", name, dlc ? "BuyDlcCampaign" : "RestorePurchases").stringValue = dlc ? Campaign.HalloweenID : null;
		}

		RedeemCodeScreen redeem = Screen<RedeemCodeScreen>(ui, "Panel-RedeemCode", "Close");
		// Without a ServerUrl, redeemUrl keeps whatever the component already holds.
		if (ServerUrl != null) redeem.redeemUrl = ServerUrl + "/crypt/crypt.php";
		redeem.inputData = Build.Go("inputData", redeem.gameObject);
		redeem.uiInput = Build.Child<UIInput>(redeem.inputData, "code");
		redeem.uiInput.eventReceiver = redeem.gameObject;
		Build.Button(redeem.inputData, "Redeem", redeem.name, "Redeem");
		// This relies on Panel-GetGold having been built by the loop above, because the opener is
		// placed inside it.
		Build.Opener(ui.transform.Find("Panel-GetGold").gameObject, "RedeemCode", redeem.gameObject);

		DungeonScreen dungeon = Screen<DungeonScreen>(ui, "Panel-Dungeon", "Exit", "Close");
		dungeon.mapIconPrefab = MapIcon();
		dungeon.dungeonMap = Sprite(dungeon.gameObject, "dungeonMap");
		dungeon.topLeft = Build.Go("topLeft", dungeon.gameObject).transform;
		// The two corners sit at (-150, 100) and (150, -100), spanning 300 by 200.
		dungeon.topLeft.localPosition = new Vector3(-150, 100, 0);
		dungeon.bottomRight = Build.Go("bottomRight", dungeon.gameObject).transform;
		dungeon.bottomRight.localPosition = new Vector3(150, -100, 0);
		DungeonRandomScreen random = Screen<DungeonRandomScreen>(ui, "Panel-DungeonRandom");
		Screen<DungeonTreasureScreen>(ui, "Panel-DungeonTreasure", "Close");

		MazeScreen maze = Screen<MazeScreen>(ui, "Panel-Maze", "btnClose=Close", "btnExit=Exit");
		Build.Go("WindowBackground", maze.gameObject);
		maze.scrollPanel = Build.Child<UIPanel>(maze.gameObject, "MazeClip").gameObject;
		maze.scrollable = Build.Go("scrollable", maze.scrollPanel);
		maze.dungeonMap = Sprite(maze.scrollable, "dungeonMap");
		// These transforms are set through Build.Set by name, which also reaches non-public
		// fields.
		foreach (string t in new[] { "nest", "currRoomArrow", "topLeft", "bottomRight" }) Build.Set(maze, t, Build.Go(t, maze.scrollable).transform);
		maze.scrollableFogOfWarPanel = Build.Go("scrollableFogOfWarPanel", maze.scrollPanel);
		maze.fogOfWarTiled = Build.Child<FogOfWarTiledSprite>(maze.scrollableFogOfWarPanel, "fogOfWarTiled");
		maze.mapIconPrefab = MapIcon();
		maze.horsePrefab = Sprite(Prefabs, "Horse").gameObject;
		maze.dotPathPrefab = Sprite(Prefabs, "Dot").gameObject;
		// Both maps share the atlas made in Begin, which holds the map sprite sizes.
		dungeon.dungeonMap.atlas = maze.dungeonMap.atlas = Atlas;

		// Screen<UIPanel> reuses the UIPanel that Build.Panel adds, so Panel-GoToNextChat has no
		// second component.
		Screen<CinematicsScreen>(ui, "Panel-Cinematics");
		Screen<UIPanel>(ui, "Panel-GoToNextChat");
		// The alert and question windows are added here too. Windows already fills them, so the
		// pass below only finds fields that are still empty.
		Windows(ui);
		// Fills every MonoBehaviour on each panel, skipping any "target" field.
		for (int i = 0; i < ui.transform.childCount; i++)
			foreach (MonoBehaviour c in ui.transform.GetChild(i).GetComponents<MonoBehaviour>()) Build.Fill(c, "target");
		// The shines turn; the clouds drift behind the table.
		dice.shine.AddComponent<Rotate>().axis = new Vector3(0, 0, -90);
		// random.shine is a component while dice.shine is a GameObject, hence the extra
		// .gameObject. Both turn at -90 on z.
		random.shine.gameObject.AddComponent<Rotate>().axis = new Vector3(0, 0, -90);
		Sprite(back, "clouds").gameObject.AddComponent<OffsetTiledSprite>();
	}

	/// <summary>
	/// Each slot is a StashItemDrag that points back to the stash and has an "icon" sprite and a
	/// "count" label.
	/// </summary>
	static List<StashItemDrag> Slots (PlayerStash stash, string prefix, int n)
	{
		List<StashItemDrag> slots = Build.Many<StashItemDrag>(stash.gameObject, prefix, n);
		foreach (StashItemDrag s in slots) {
			s.playerStash = stash;
			Sprite(s.gameObject, "icon");
			Build.Child<UILabel>(s.gameObject, "count");
		}
		return slots;
	}

	// Five skill buttons (the passive first), each with an animated icon.
	static List<GameObject> SkillButtons (Component panel)
	{
		List<GameObject> buttons = new List<GameObject>();
		for (int i = 0; i < 5; i++) {
			// Passing string.Empty rather than null leaves the label blank instead of showing
			// "SelectSkill". Render skips empty labels.
			GameObject b = Build.Button(panel.gameObject, "SkillBtn-" + i, panel.name, "SelectSkill", i, string.Empty).gameObject;
			Sprite(b, "icon").gameObject.AddComponent<UISpriteAnimation>();
			buttons.Add(b);
		}
		return buttons;
	}

	// A room icon of the dungeon and maze maps: "icon" (sprite and button) and "star".
	static GameObject MapIcon ()
	{
		// Each call makes a new template, so the dungeon and the maze each get their own MapIcon
		// under Prefabs. The icon's GUIButton is left with default fields.
		GameObject icon = Build.Go("MapIcon", Prefabs);
		Sprite(icon, "icon").gameObject.AddComponent<GUIButton>();
		Sprite(icon, "star");
		return icon;
	}
}
