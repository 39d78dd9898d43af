// The scene builders (Loading, Main, Credits): they make the objects a scene would hold, with the
// game's own components, and the small world (one campaign with its places, quests, items,
// monsters, player types and classes) as templates under one inactive "Prefabs" object.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	// Loopback server of stubs/PublisherServer (null: the game's default addresses).
	public static string ServerUrl;
	// Pixel sizes of the sprites whose size matters (the maps).
	public static UIAtlas Atlas;
	// The inactive holder of the templates of the scene being built.
	public static GameObject Prefabs;

	/// <summary>
	/// Pairs each scene name with its builder. Program loads "Loading" first.
	/// </summary>
	public static void RegisterAll ()
	{
		Engine.RegisterScene("Loading", Loading);
		Engine.RegisterScene("Main", Main);
		Engine.RegisterScene("Credits", Credits);
	}

	/// <summary>
	/// Runs at the start of every builder. Atlas and Prefabs are remade, so the templates belong to
	/// the scene being built. Crypt's cloudUrl changes only when a ServerUrl is given.
	/// </summary>
	static void Begin ()
	{
		if (ServerUrl != null) Crypt.Instance.cloudUrl = ServerUrl + "/sandbox/accounts/save";
		Atlas = new UIAtlas();
		Atlas.sprites["map_crypt"] = new Vector2(150, 100);
		Atlas.sprites["map_labyrinth"] = new Vector2(160, 100);
		// Prefabs is deactivated, so every template placed under it stays inactive in the
		// hierarchy.
		Prefabs = Build.Go("Prefabs");
		Prefabs.SetActive(false);
	}

	// The account form; LoadingScreen.Start skips it and loads Main.
	public static void Loading ()
	{
		// The windows need a ScreenHelper parent, so the UI object is built first.
		Begin();
		GameObject ui = Build.Go("UI");
		ui.AddComponent<ScreenHelper>();
		Windows(ui);
		LoadingScreen ls = Build.Go("LoadingScreen").AddComponent<LoadingScreen>();
		if (ServerUrl != null) ls.accountsUrl = ServerUrl + "/sandbox";
		ls.loginPanel = Build.Go("loginPanel", ls.gameObject);
		ls.input = Build.Go("input", ls.loginPanel);
		ls.loading = Build.Go("loading", ls.loginPanel);
		ls.email = Build.Child<UIInput>(ls.input, "email");
		ls.password = Build.Child<UIInput>(ls.input, "password");
		// Each button is named after its method and targets the object named LoadingScreen, which
		// is the object made above.
		foreach (string m in new[] { "Login", "Register", "Forgot", "Skip" }) Build.Button(ls.input, m, "LoadingScreen", m);
		ls.statusLabel = Build.Child<UILabel>(ls.loading, "statusLabel");
		ls.cancelBtn = Build.Button(ls.loading, "cancelBtn", "LoadingScreen", "Cancel").gameObject;
	}

	public static void Main ()
	{
		Begin();
		Build.Go("Main Camera").AddComponent<Camera>();
		GameManager gm = Build.Go("GameManager").AddComponent<GameManager>();
		// lib is kept because the room goodies are added to it below.
		GameLibrary lib = Library();
		MediaLibrary media = Build.Go("MediaLibrary").AddComponent<MediaLibrary>();
		media.panelChatBaloon = Balloon();
		media.panelChatBaloonNPCLeft = BalloonNPC();
		MasterManager master = Build.Go("Master").AddComponent<MasterManager>();
		GameObject masterSprite = Build.Child<UISprite>(master.gameObject, "sprite").gameObject;
		// The master's talking animation uses the master_talk frames and starts disabled.
		master.masterAnimation = masterSprite.AddComponent<UISpriteAnimation>();
		master.masterAnimation.namePrefix = "master_talk";
		master.masterAnimation.enabled = false;
		PositionRatioBased seat = master.gameObject.AddComponent<PositionRatioBased>();
		// The default and 5:4 positions are the same, and 16:9 moves 0.3 to the left.
		seat.position = seat.position_5_4 = new Vector3(0, 0.5f, 0);
		seat.position_16_9 = new Vector3(-0.3f, 0.5f, 0);

		// The table: five chairs, the tavern and the battle's monster slots.
		GameObject table = Build.Go("Table");
		for (int i = 0; i < Helper.Chairs; i++) {
			Transform chair = Build.Go("Chair-" + i, table).transform;
			// x = -1 + 0.5 × i, so five chairs sit at -1, -0.5, 0, 0.5 and 1.
			chair.localPosition = new Vector3(-1f + 0.5f * i, -0.6f, 0);
			gm.chairs.Add(chair);
		}
		gm.tavern = Build.Go("Tavern", table).transform;
		// Four monster slots sit at x = -0.75, -0.25, 0.25 and 0.75, all inactive.
		for (int i = 0; i < 4; i++) {
			GameObject slot = Build.Go("MonsterSlot-" + i, table);
			slot.transform.localPosition = new Vector3(-0.75f + 0.5f * i, 0.4f, 0);
			slot.SetActive(false);
			gm.monsterSlots.Add(slot);
		}

		Mining mining = Build.Go("Mining").AddComponent<Mining>();
		mining.particles = new List<ParticleSystem>();
		mining.miningSpots = new List<GameObject>();
		// Six spots run from x = -1.2 to 1.3 in steps of 0.5. Each is inactive, and a click calls
		// Mine on the Mining object with the spot's index. Render lists only the active ones.
		for (int i = 0; i < 6; i++) {
			GameObject spot = Build.Go("MiningSpot-" + i, mining.gameObject);
			spot.transform.localPosition = new Vector3(-1.2f + 0.5f * i, -0.2f, 0);
			spot.AddComponent<UISprite>().spriteName = "mining_rock-1";
			spot.AddComponent<UISpriteAnimation>().namePrefix = "mining_rock";
			TweenColor glow = spot.AddComponent<TweenColor>();
			// A yellowish glow that ping-pongs, disabled until enabled.
			glow.style = UITweener.Style.PingPong;
			glow.to = new Color(1f, 1f, 0.6f);
			glow.enabled = false;
			GUIButton b = spot.AddComponent<GUIButton>();
			b.target = "Mining";
			b.callback = "Mine";
			b.value = i;
			spot.SetActive(false);
			mining.miningSpots.Add(spot);
		}

		DrawBackground background = Build.Go("Background").AddComponent<DrawBackground>();
		background.fadeSprite = Build.Child<UISprite>(Prefabs, "FadeTile").gameObject;

		// Goodies bought for the room (shown only there and only when owned).
		GameObject room = Build.Go("Room");
		foreach (GoodieType t in new[] { GoodieType.Pet, GoodieType.Rug }) {
			Goodie g = Build.Child<Goodie>(room, "Goodie-" + t);
			g.goodieType = t;
			// A pet costs 120 and a rug 60.
			g.price = t == GoodieType.Pet ? 120 : 60;
			g.gameObject.SetActive(false);
			lib.goodies.Add(g);
		}

		// The UI is built last, after the managers and the table it refers to.
		GameObject ui = Build.Go("UI");
		ui.AddComponent<ScreenHelper>();
		Panels(ui);
	}

	public static void Credits ()
	{
		Begin();
		// Library is called for the world it builds, and its return value is not used here.
		Library();
		CreditsMonsters cm = Build.Go("Credits").AddComponent<CreditsMonsters>();
		cm.gameObject.AddComponent<AudioSource>();
		cm.colors = Build.List(new Color(0.2f, 0.2f, 0.4f), new Color(0.4f, 0.2f, 0.2f), new Color(0.2f, 0.4f, 0.2f));
		GameObject shown = Build.Go("CreditsMonster", Prefabs);
		GameObject sprite = Build.Child<UISprite>(shown, "sprite").gameObject;
		sprite.AddComponent<UISpriteAnimation>();
		cm.monsterPrefab = shown;
		// Fill runs last, so fields already set keep their values.
		Build.Fill(cm);
	}

	// The alert and question windows (Helper's dialogs).
	static void Windows (GameObject ui)
	{
		// Panel-Alert gets one Ok button and Panel-Question gets Yes and No. Each button calls the
		// method named after it on its own panel.
		foreach (string name in new[] { "Panel-Alert", "Panel-Question" }) {
			Window w = Build.Panel<Window>(ui, name);
			w.buttons = Build.Go("buttons", w.gameObject);
			foreach (string answer in name == "Panel-Alert" ? new[] { "Ok" } : new[] { "Yes", "No" })
				Build.Button(w.buttons, answer, name, answer);
			Build.Fill(w, "target");
		}
	}

	static GameObject Balloon ()
	{
		// The fields are set by hand, with no Fill.
		ChatBaloon b = Build.Child<ChatBaloon>(Prefabs, "ChatBalloon");
		b.textLabel = Build.Child<UILabel>(b.gameObject, "text");
		b.textLabel.lineWidth = 200;
		b.background = Build.Child<UISlicedSprite>(b.gameObject, "background").transform;
		b.gameObject.AddComponent<PunchScale>();
		return b.gameObject;
	}

	static GameObject BalloonNPC ()
	{
		// Fill makes textLabel, so it can be widened on the next line.
		ChatBaloonNPC b = Build.Fill(Build.Child<ChatBaloonNPC>(Prefabs, "ChatBalloonNPC"));
		b.textLabel.lineWidth = 200;
		b.gameObject.AddComponent<PunchScale>();
		return b.gameObject;
	}
}
