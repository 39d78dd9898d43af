using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The game master at the table: the input lock, the battle flag and the master's own actions.
/// </summary>
public class MasterManager : MonoBehaviour {
	public static MasterManager Instance;

	// False while a screen change runs: taps on the table are ignored.
	public bool isAvailable = true;
	public bool battleMode;
	// The master's sprite animation (talking while a quest is shown).
	public UISpriteAnimation masterAnimation;

	void Awake () {
		Instance = this;
	}

	/// <summary>
	/// Only with the five-player upgrade's record in the save; nothing in the game writes it.
	/// </summary>
	public bool canHave5Players {
		get { return Crypt.Instance.hasKey("fivePlayersUpgrade"); }
	}

	public void AnimateMasterSprite(bool animate) {
		if (masterAnimation != null) masterAnimation.enabled = animate;
	}

	/// <summary>
	/// A click on the master (outside a battle) shows the current quest; without one, the first quest
	/// the place offers becomes the current quest and starts.
	/// </summary>
	void OnClick() {
		GameManager gm = GameManager.Instance;
		if (!isAvailable || battleMode || gm.menuScreen) return;
		if (gm.currentQuest != null) {
			GameObject panel = ScreenHelper.Instance.GetScreen("Panel-Quest");
			if (!panel.activeSelf) panel.SetActiveRecursively(true);
			return;
		}
		List<Quest> offered = gm.placeGO.GetQuests();
		if (offered.Count == 0) return;
		gm.StartQuest(offered[0], true);
		SaveManager.Instance.SaveQuests();
	}

	/// <summary>
	/// Ends the current quest without reward and saves.
	/// </summary>
	void AbandonQuest() {
		GameManager gm = GameManager.Instance;
		if (gm.currentQuest != null) {
			Destroy(gm.currentQuest.gameObject);
			gm.currentQuest = null;
		}
		SaveManager.Instance.SaveQuests();
	}
}
