using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Messages by name to listening GameObjects: a message "choosePlayer" reaches each listener's
/// method "_ChoosePlayer" with the message object.
/// </summary>
public static class Messenger {
	static Dictionary<string, List<GameObject>> listeners = new Dictionary<string, List<GameObject>>();

	public static void Listen(string message, GameObject listener) {
		List<GameObject> list;
		if (!listeners.TryGetValue(message, out list)) {
			list = new List<GameObject>();
			listeners.Add(message, list);
		}
		if (!list.Contains(listener)) list.Add(listener);
	}

	public static void StopListen(string message, GameObject listener) {
		List<GameObject> list;
		if (listeners.TryGetValue(message, out list)) list.Remove(listener);
	}

	public static bool IsListened(string message) {
		List<GameObject> list;
		return listeners.TryGetValue(message, out list) && list.Exists(go => go != null);
	}

	public static void Send(string message, object msg) {
		List<GameObject> list;
		if (!listeners.TryGetValue(message, out list)) return;
		string method = "_" + char.ToUpper(message[0]) + message.Substring(1);
		list.RemoveAll(go => go == null);
		// A copy: a listener may stop listening while it handles the message.
		foreach (GameObject go in list.ToArray()) {
			go.SendMessage(method, msg, SendMessageOptions.DontRequireReceiver);
		}
	}
}
