using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A button: a click sends callback to the GameObject named target, with stringValue when one is
/// set, else with value.
/// </summary>
public class GUIButton : MonoBehaviour {
	public string target;
	public string callback;
	public int value;
	public string stringValue;

	void OnClick () {
		if (!enabled || string.IsNullOrEmpty(callback)) return;
		GameObject go = Target();
		if (go == null) {
			Debug.LogWarning("GUIButton " + name + ": no object named " + target);
		} else if (!string.IsNullOrEmpty(stringValue)) {
			go.SendMessage(callback, stringValue);
		} else {
			go.SendMessage(callback, value);
		}
	}

	/// <summary>
	/// The active object of that name, else the panel of that name; no target means this button.
	/// </summary>
	GameObject Target () {
		if (string.IsNullOrEmpty(target)) return gameObject;
		GameObject go = GameObject.Find(target);
		if (go == null && ScreenHelper.Instance != null) {
			try {
				go = ScreenHelper.Instance.GetScreen(target);
			} catch (KeyNotFoundException) {
			}
		}
		return go;
	}
}
