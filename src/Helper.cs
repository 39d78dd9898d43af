using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Dialogs, the dice, and the party's shared numbers.
/// </summary>
public static class Helper {

	public const int Chairs = 5;

	static Window GetWindow(string panel) {
		return ScreenHelper.Instance.GetScreen(panel).GetComponent<Window>();
	}

	public static void Alert(string title, string message) {
		GetWindow("Panel-Alert").Show(title, message, null, string.Empty, string.Empty);
	}

	public static void Question(string title, string message, GameObject target, string yesCallback) {
		Question(title, message, target, yesCallback, string.Empty);
	}

	/// <summary>
	/// An empty callback name sends nothing for that answer.
	/// </summary>
	public static void Question(string title, string message, GameObject target, string yesCallback, string noCallback) {
		GetWindow("Panel-Question").Show(title, message, target, yesCallback, noCallback);
	}

	/// <summary>
	/// Out of gold: yes opens Panel-GetGold.
	/// </summary>
	public static void AlertGetMoreGold(string title, string message) {
		Window window = GetWindow("Panel-Question");
		window.Show(title, message, null, string.Empty, string.Empty);
		window.yesScreen = "Panel-GetGold";
	}

	/// <summary>
	/// A copy of the alert window without its buttons; the caller destroys it.
	/// </summary>
	public static GameObject AlertWithoutButton(string title, string message) {
		Window original = GetWindow("Panel-Alert");
		GameObject go = (GameObject)GameObject.Instantiate(original.gameObject);
		go.transform.parent = original.transform.parent;
		go.transform.localPosition = original.transform.localPosition;
		go.transform.localScale = original.transform.localScale;
		Window window = go.GetComponent<Window>();
		window.Show(title, message, null, string.Empty, string.Empty);
		if (window.buttons != null) window.buttons.SetActiveRecursively(false);
		return go;
	}

	/// <summary>
	/// Shows the roll on Panel-RollDice and waits until the panel closes itself.
	/// </summary>
	public static IEnumerator RollDice(int value, int success, int bonus) {
		GameObject panel = ScreenHelper.Instance.GetScreen("Panel-RollDice");
		panel.SetActiveRecursively(true);
		panel.GetComponent<RollDiceScreen>().SetNumber(value, success, bonus);
		while (panel.activeSelf) {
			yield return null;
		}
	}

	/// <summary>
	/// The dice bonus: the party's lucky points (Character.ItemStat: equipped items and passive skills).
	/// </summary>
	public static int SPBonus() {
		float lucky = 0;
		foreach (Character c in GameManager.Instance.players.Values) lucky += c.ItemStat(m => m.lucky);
		return Mathf.RoundToInt(lucky);
	}

	/// <summary>
	/// The share of the party's aggro that this aggro holds; with adding, it is counted as one
	/// more member of the party.
	/// </summary>
	public static float Exposure(int aggro, bool adding) {
		int total = adding ? aggro : 0;
		foreach (Character c in GameManager.Instance.players.Values) total += c.aggro;
		return total > 0 ? Mathf.Clamp01((float)aggro / total) : 1f;
	}

	/// <summary>
	/// Experience for the next level: 100 for each level already reached.
	/// </summary>
	public static int ExpToNextLevel(int level) {
		return 100 * Mathf.Max(level, 1);
	}

	/// <summary>
	/// The next occupied chair after this one (forward or back), wrapping; the same chair when no
	/// other is occupied.
	/// </summary>
	public static int GetNextPlayer(int chair, bool forward) {
		for (int i = 1; i <= Chairs; i++) {
			int next = (((chair + (forward ? i : -i)) % Chairs) + Chairs) % Chairs;
			if (GameManager.Instance.players.ContainsKey(next)) return next;
		}
		return chair;
	}

	/// <summary>
	/// 950 stays "950", 1500 is "1.5k", 2000000 is "2m".
	/// </summary>
	public static string NumberToHuman(int number) {
		if (Mathf.Abs(number) >= 1000000) return (number / 1000000f).ToString("0.#", CultureInfo.InvariantCulture) + "m";
		if (Mathf.Abs(number) >= 1000) return (number / 1000f).ToString("0.#", CultureInfo.InvariantCulture) + "k";
		return number.ToString();
	}

	/// <summary>
	/// The scroll made since the last frame (the mouse wheel stands in for a touch drag).
	/// </summary>
	public static float TouchScroll() {
		return Input.GetAxis("Mouse ScrollWheel");
	}
}
