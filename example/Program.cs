// The start: does the engine's part. It registers the scenes, runs frames of 1/50 s and turns
// input lines into clicks, drags, typing and keys (the mouse and keyboard stand-in):
//   <object> <Method> [arg]   open <panel>   click <object>   drag <from> <to>|<dx dy>
//   type <object> <text>   key <KeyCode>   set <object> <field> <value>   wait <s>   screen   quit
// An object is an active object's name, "A/B" (child B of the active object A) or a panel's name.
// Options: --data DIR (save folder), --server URL (stubs/PublisherServer), --size WxH, --fast (no
// pacing), --debug (a debug build: redeem-code cheats).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;

public static class Program
{
	// Game time run after each action so the game can react.
	public static float ActionTime = 1f;
	// Sleeps a little each frame so background web requests can finish within game time.
	public static bool Paced = true;

	public static int Main (string[] args)
	{
		string data = Path.Combine(Path.GetTempPath(), "game-example");
		// The servers' settings point at this machine: the stand-in server's default port.
		Scenes.ServerUrl = "http://127.0.0.1:8080";
		for (int i = 0; i < args.Length; i++) {
			string next = i + 1 < args.Length ? args[i + 1] : null;
			if (args[i] == "--data" && next != null) { data = next; i++; }
			else if (args[i] == "--server" && next != null) { Scenes.ServerUrl = next.TrimEnd('/'); i++; }
			else if (args[i] == "--size" && next != null) { Screen.width = int.Parse(next.Split('x')[0]); Screen.height = int.Parse(next.Split('x')[1]); i++; }
			else if (args[i] == "--fast") Paced = false;
			else if (args[i] == "--debug") Debug.isDebugBuild = true;
			else { Console.Error.WriteLine("usage: Example [--data DIR] [--server URL] [--size WxH] [--fast] [--debug]"); return 2; }
		}
		Directory.CreateDirectory(data);
		Application.persistentDataPath = data;
		Scenes.RegisterAll();
		Engine.LoadScene("Loading");
		RunFor(2f);

		string line;
		while ((line = Console.ReadLine()) != null) {
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			if (line == "quit") break;
			try { Do(line); }
			catch (Exception e) { Console.WriteLine("error: " + (e.InnerException ?? e).Message); }
			// The game asked to quit (the menu's Exit): the host stops, as a player would close.
			if (Application.isQuitting) break;
		}
		Console.WriteLine("bye");
		return 0;
	}

	// Runs frames for that much game time.
	public static void RunFor (float seconds)
	{
		int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / Engine.FrameTime));
		for (int i = 0; i < frames; i++) {
			try { Engine.Step(); }
			catch (Exception e) { Console.WriteLine("error in frame: " + (e.InnerException ?? e).Message); }
			if (Paced) Thread.Sleep(1);
		}
	}

	// One input line: an action, then ActionTime of frames (wait and screen run none).
	public static void Do (string line)
	{
		string[] w = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		string a1 = w.Length > 1 ? w[1] : null, a2 = w.Length > 2 ? w[2] : null;
		switch (w[0]) {
		case "wait":
			RunFor(float.Parse(a1, CultureInfo.InvariantCulture));
			return;
		case "screen":
			Console.Write(Render());
			return;
		case "open":
			ScreenHelper.Instance.GetScreen(a1).SetActiveRecursively(true);
			break;
		case "click":
			Find(a1).SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			break;
		case "drag": {
			GameObject from = Find(a1);
			from.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			string[] d = (a2 ?? "").Split(' ');
			float dx = 0, dy = 0;
			bool move = d.Length == 2 && float.TryParse(d[0], out dx) & float.TryParse(d[1], out dy);
			// drag <object> <dx> <dy> drags without a drop (scrolls a map)
			from.SendMessage("OnDrag", move ? new Vector2(dx, dy) : new Vector2(0, 10), SendMessageOptions.DontRequireReceiver);
			from.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			if (!move) Find(a2).SendMessage("OnDrop", from, SendMessageOptions.DontRequireReceiver);
			break;
		}
		case "type": {
			UIInput input = Find(a1).GetComponent<UIInput>();
			input.selected = true;
			input.text = a2 ?? "";
			break;
		}
		case "set": {
			// set <object> <field> <value>: the inspector's part (e.g. the chair a recruit takes; a
			// property too, e.g. set slider sliderValue 0.5 as a drag of the slider's thumb)
			string[] fv = (a2 ?? "").Split(new[] { ' ' }, 2);
			Component target = null;
			foreach (Component c in Find(a1).GetComponents<Component>())
				if (c.GetType().GetField(fv[0]) != null || c.GetType().GetProperty(fv[0]) != null) { target = c; break; }
			if (target == null) throw new Exception(a1 + " has no field " + fv[0]);
			FieldInfo f = target.GetType().GetField(fv[0]);
			PropertyInfo pi = f == null ? target.GetType().GetProperty(fv[0]) : null;
			Type ft = f != null ? f.FieldType : pi.PropertyType;
			object v = ft.IsEnum ? Enum.Parse(ft, fv[1], true) : Convert.ChangeType(fv[1], ft, CultureInfo.InvariantCulture);
			if (f != null) f.SetValue(target, v); else pi.SetValue(target, v);
			break;
		}
		case "key":
			Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), a1, true));
			break;
		default: {
			GameObject go = Find(w[0]);
			int n;
			float x;
			if (a2 == null) go.SendMessage(a1);
			else if (int.TryParse(a2, out n)) go.SendMessage(a1, n);
			else if (float.TryParse(a2, NumberStyles.Float, CultureInfo.InvariantCulture, out x)) go.SendMessage(a1, x);
			else go.SendMessage(a1, a2);
			break;
		}
		}
		RunFor(ActionTime);
	}

	// An active object by name ("A/B/C" walks children from the active object A), else a panel.
	public static GameObject Find (string name)
	{
		GameObject go = GameObject.Find(name);
		int slash = name.IndexOf('/');
		if (go == null && slash > 0 && (go = GameObject.Find(name.Substring(0, slash))) != null) {
			Transform t = go.transform.Find(name.Substring(slash + 1));
			go = t != null ? t.gameObject : null;
		}
		if (go == null && ScreenHelper.Instance != null) {
			try { go = ScreenHelper.Instance.GetScreen(name); } catch (KeyNotFoundException) { }
		}
		if (go == null) throw new Exception("no active object or panel named " + name);
		return go;
	}

	// The renderer's stand-in: the place, gold, day, party and monsters, then each open panel (and
	// balloon) with the text of its labels and inputs, the stash slots' items and its buttons.
	public static string Render ()
	{
		StringBuilder sb = new StringBuilder();
		GameManager gm = GameManager.Instance;
		if (gm != null && ScreenHelper.Instance != null && !gm.menuScreen) {
			sb.AppendLine("[" + gm.place + "] gold " + gm.gold + ", day " + gm.campaignDuration + (gm.currentQuest != null ? ", quest " + gm.currentQuest.name + " (" + gm.currentQuest.questState + ")" : ""));
			foreach (KeyValuePair<int, Character> p in gm.players) sb.AppendLine("  chair " + p.Key + ": " + Describe(p.Value));
			foreach (Character c in gm.tavernPlayers) sb.AppendLine("  tavern: " + Describe(c));
			foreach (KeyValuePair<int, Character> m in gm.monsters) if (m.Value != null) sb.AppendLine("  monster " + m.Key + ": " + Describe(m.Value));
			Mining mining = UnityEngine.Object.FindObjectOfType<Mining>();
			if (mining != null && mining.miningSpots.Exists(s => s.activeInHierarchy))
				sb.AppendLine("  mining spots: " + string.Join(" ", mining.miningSpots.FindAll(s => s.activeInHierarchy).ConvertAll(s => s.name)));
		}
		List<GameObject> shown = new List<GameObject>();
		if (ScreenHelper.Instance != null)
			for (int i = 0; i < ScreenHelper.Instance.transform.childCount; i++)
				shown.Add(ScreenHelper.Instance.transform.GetChild(i).gameObject);
		LoadingScreen ls = UnityEngine.Object.FindObjectOfType<LoadingScreen>();
		if (ls != null) shown.Add(ls.gameObject);
		CreditsMonsters cm = UnityEngine.Object.FindObjectOfType<CreditsMonsters>();
		if (cm != null) shown.Add(cm.monsterListObj);
		foreach (GameObject go in shown) {
			if (!go.activeInHierarchy || go.name == "Panel-Background") continue;
			StringBuilder body = new StringBuilder();
			List<string> buttons = new List<string>();
			foreach (UILabel l in go.GetComponentsInChildren<UILabel>()) {
				Transform p = l.transform.parent;
				if (l.text.Length == 0 || (l.name == "label" && p != null && (p.GetComponent<GUIButton>() != null || p.GetComponent<UIButtonActivate>() != null))) continue;
				body.AppendLine("  " + l.name + ": " + Clean(l.text));
			}
			foreach (UISprite s in go == cm?.monsterListObj ? go.GetComponentsInChildren<UISprite>() : new UISprite[0])
				body.AppendLine("  " + s.spriteName);
			foreach (UIInput i in go.GetComponentsInChildren<UIInput>())
				body.AppendLine("  " + i.name + " = \"" + i.text + "\"" + (i.selected ? " (selected)" : ""));
			foreach (StashItemDrag s in go.GetComponentsInChildren<StashItemDrag>())
				if (s.index >= 0 && (s.index < 20 || PlayerOptions.Instance != null && PlayerOptions.Instance.playerSelectedGO != null) && s.item != null)
					body.AppendLine("  " + s.name + ": " + s.item.name);
			List<GameObject> listed = new List<GameObject>();
			foreach (Component b in go.GetComponentsInChildren<MonoBehaviour>()) {
				if (!(b is UIButtonActivate) && !(b is GUIButton && ((GUIButton)b).enabled) || listed.Contains(b.gameObject)) continue;
				listed.Add(b.gameObject);
				Transform t = b.transform.Find("label");
				string text = t != null ? Clean(t.GetComponent<UILabel>().text) : "";
				buttons.Add(b.name + (text.Length > 0 && text != b.name ? "(" + text + ")" : ""));
			}
			if (body.Length == 0 && buttons.Count == 0 && go.GetComponent<UIPanel>() == null) continue;
			sb.AppendLine(go.name);
			sb.Append(body);
			if (buttons.Count > 0) sb.AppendLine("  buttons: " + string.Join(" ", buttons));
		}
		return sb.ToString();
	}

	static string Describe (Character c)
	{
		return c.name + " " + c.characterClass.name + " Lv" + c.level + " hp " + c.hp + "/" + c.maxHP + " mp " + c.mp + "/" + c.maxMP
			+ (c.isDead ? " dead" : "") + (c.skillPoints > 0 ? " (" + c.skillPoints + " skill points)" : "");
	}

	static string Clean (string text)
	{
		return Regex.Replace(text, @"\[[0-9a-fA-F]{6}\]|\[-\]", "").Replace("\n", " / ");
	}
}
