using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Party chatter: a member says a line of a category in a balloon over its head.
/// </summary>
public class ChatManager {
	private static ChatManager instance;
	public static ChatManager Instance { get { if (instance == null) instance = new ChatManager(); return instance; } }

	// Seconds a balloon stays up.
	public float duration = 3f;

	GameObject balloon;

	public void RandomChat(ChatCategory category, float chance) {
		RandomChat(category, chance, -1);
	}

	/// <summary>
	/// With that chance (0 to 1) the member in the chair (or a random living one when the chair is
	/// -1 or empty) says one of the category's lines (sheet Chats, lines split on '|').
	/// </summary>
	public void RandomChat(ChatCategory category, float chance, int chair) {
		if (chance < 1f && Random.value >= chance) return;
		GameManager gm = GameManager.Instance;
		Character speaker = null;
		if (gm.players.ContainsKey(chair)) {
			speaker = gm.players[chair];
		} else {
			List<Character> alive = new List<Character>(gm.players.Values).FindAll(c => !c.isDead);
			if (alive.Count > 0) speaker = alive[Random.Range(0, alive.Count)];
		}
		if (speaker == null || MediaLibrary.Instance == null || MediaLibrary.Instance.panelChatBaloon == null) return;

		string[] lines = Language.Get(category.ToString(), "Chats").Split('|');
		string line = lines[Random.Range(0, lines.Length)];

		if (balloon != null) Object.Destroy(balloon);
		balloon = (GameObject)Object.Instantiate(MediaLibrary.Instance.panelChatBaloon);
		balloon.transform.parent = ScreenHelper.Instance.transform;
		balloon.transform.localScale = Vector3.one;
		ChatBaloon chat = balloon.GetComponent<ChatBaloon>();
		chat.textLabel.text = line;
		chat.showNextButton = false;
		chat.target = speaker.transform.position;
		chat.playerIndex = speaker.position;
		balloon.SetActiveRecursively(true);
		Debug.Log(speaker.name + ": " + line);
		gm.StartCoroutine(Remove(balloon));
	}

	IEnumerator Remove(GameObject go) {
		yield return new WaitForSeconds(duration);
		if (go != null) Object.Destroy(go);
	}
}
