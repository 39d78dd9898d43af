/*
 * Shows dungeon treasure. Enabling hides the gold and item widgets and plays the victory intro,
 * Show reveals only the parts it is given, and Close hides the screen and returns to the place's
 * music.
 */
using UnityEngine;

public class DungeonTreasureScreen : MonoBehaviour {

	public UILabel goldLabel;
	public UILabel itemName;
	public UILabel itemDescription;
	public UISprite itemSprite;
	
	void OnEnable() {
		goldLabel.gameObject.SetActiveRecursively(false);
		itemName.gameObject.SetActiveRecursively(false);
		itemDescription.gameObject.SetActiveRecursively(false);
		itemSprite.gameObject.SetActiveRecursively(false);
		
		MediaLibrary.Instance.PlayMusic("music_victory-intro", false);
	}
	
	public void Show(int gold, Item item) {
		// Gold of zero or less, or a null item, leaves the matching widgets hidden.
		if (gold > 0) {
			goldLabel.gameObject.SetActiveRecursively(true);
			goldLabel.text = "& " + Helper.NumberToHuman(gold);
		}
		
		if (item != null) {
			itemName.gameObject.SetActiveRecursively(true);
			itemDescription.gameObject.SetActiveRecursively(true);
			itemSprite.gameObject.SetActiveRecursively(true);
			
			itemName.text = item.itemName;
			itemDescription.text = item.Description;
			itemSprite.spriteName = item.Image;
			itemSprite.MakePixelPerfect();
		}
	}
	
	void Close () {
		gameObject.SetActiveRecursively(false);
		MediaLibrary.Instance.PlayMusicFromPlace(true);
	}
}
