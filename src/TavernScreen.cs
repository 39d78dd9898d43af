using UnityEngine;

/// <summary>
/// The tavern shows its members one at a time (curr); Options opens the shown member's sheet,
/// which PlayerOptions and PlayerSheet reach as player index 5 + curr.
/// </summary>
public class TavernScreen : MonoBehaviour {
	public UILabel nameLabel;
	public UILabel levelLabel;
	public UISprite charSprite;
	public UISprite classSprite;
	public GameObject memberView;
	public GameObject emptyView;
	public GameObject leftArrow;
	public GameObject rightArrow;

	public int curr = 0;

	void OnEnable() {
		PopulateTavern(true);
	}

	/// <summary>
	/// Shows the tavern's members; first goes back to the first member, else the shown one stays.
	/// </summary>
	public void PopulateTavern(bool first) {
		int count = GameManager.Instance.tavernPlayers.Count;
		curr = first ? 0 : Mathf.Clamp(curr, 0, Mathf.Max(count - 1, 0));
		memberView.SetActiveRecursively(count > 0);
		emptyView.SetActiveRecursively(count == 0);
		leftArrow.SetActiveRecursively(count > 1);
		rightArrow.SetActiveRecursively(count > 1);
		if (count == 0) return;

		Character c = GameManager.Instance.tavernPlayers[curr];
		nameLabel.text = c.charName + ", " + c.characterClass.className;
		levelLabel.text = "Lv." + c.level;
		charSprite.spriteName = c.spriteName;
		charSprite.MakePixelPerfect();
		charSprite.transform.localScale = charSprite.transform.localScale * 3;
		classSprite.spriteName = c.characterClass.poseSprite + "_front";
		classSprite.transform.position = charSprite.transform.position + c.hatOffset;
		classSprite.MakePixelPerfect();
		classSprite.transform.localScale = classSprite.transform.localScale * 3;
	}

	void NextMember() {
		Move(1);
	}

	void PreviousMember() {
		Move(-1);
	}

	void Move(int step) {
		int count = GameManager.Instance.tavernPlayers.Count;
		if (count == 0) return;
		curr = (curr + step + count) % count;
		PopulateTavern(false);
	}

	void Options() {
		if (GameManager.Instance.tavernPlayers.Count == 0) return;
		GameObject options = ScreenHelper.Instance.GetScreen("Panel-PlayerOptions");
		options.GetComponent<PlayerOptions>().playerSelected = Helper.Chairs + curr;
		options.SetActiveRecursively(true);
	}

	void Close() {
		gameObject.SetActiveRecursively(false);
	}
}
