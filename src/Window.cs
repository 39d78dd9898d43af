using UnityEngine;

/// <summary>
/// The alert and question windows (Panel-Alert, Panel-Question): a title, a message and the
/// callbacks that its buttons send to a target.
/// </summary>
public class Window : MonoBehaviour {
	public UILabel titleLabel;
	public UILabel messageLabel;
	// The buttons' row, left out of the copies that AlertWithoutButton makes.
	public GameObject buttons;

	public GameObject target;
	public string yesCallback;
	public string noCallback;
	// A panel that Yes opens (the get-gold alert's), empty for none.
	public string yesScreen;

	public void Show(string title, string message, GameObject target, string yesCallback, string noCallback) {
		this.target = target;
		this.yesCallback = yesCallback;
		this.noCallback = noCallback;
		yesScreen = string.Empty;
		gameObject.SetActiveRecursively(true);
		if (titleLabel != null) titleLabel.text = title;
		if (messageLabel != null) messageLabel.text = message;
	}

	public void Yes() {
		string screen = yesScreen;
		Answer(yesCallback);
		if (!string.IsNullOrEmpty(screen)) ScreenHelper.Instance.GetScreen(screen).SetActiveRecursively(true);
	}

	public void No() {
		Answer(noCallback);
	}

	public void Ok() {
		Answer(yesCallback);
	}

	/// <summary>
	/// Closes first, so that the callback may open this window again.
	/// </summary>
	void Answer(string callback) {
		GameObject to = target;
		target = null;
		gameObject.SetActiveRecursively(false);
		if (to != null && !string.IsNullOrEmpty(callback)) to.SendMessage(callback);
	}
}
