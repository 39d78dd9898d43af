using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// The party's stash (slots 0 to 19) and the selected member's equipment (slots 20 and up). Each
/// slot is a StashItemDrag showing its item with a UISprite and its count with a UILabel (on the
/// slot or a child).
/// </summary>
public class PlayerStash : MonoBehaviour {
	public List<StashItemDrag> stashSlots;
	public List<StashItemDrag> equipmentSlots;
	public UILabel itemNameLabel;
	public UILabel itemDescriptionLabel;

	public List<Item> currentStash = new List<Item>();
	public int itemSelected = -1;

	public void OnEnable() {
		DeselectItem();
		UpdateStash();
		UpdatePlayer();
	}

	/// <summary>
	/// Choosing the selected slot again deselects it; an empty slot selects nothing.
	/// </summary>
	public void ChooseItem(int index) {
		Item item = ItemAt(index);
		if (index == itemSelected || item == null) {
			DeselectItem();
			return;
		}
		itemSelected = index;
		itemNameLabel.text = item.itemName;
		itemDescriptionLabel.text = item.Description;
	}

	public void DeselectItem() {
		itemSelected = -1;
		itemNameLabel.text = string.Empty;
		itemDescriptionLabel.text = string.Empty;
	}

	/// <summary>
	/// Throws away one of the dragged item: from the equipment slot it was dragged from, else from
	/// the stash.
	/// </summary>
	public void TrashItem(Item item) {
		if (item == null) return;
		Character c = SelectedPlayer();
		if (itemSelected >= 20 && c != null && ItemAt(itemSelected) == item) {
			c.equippedItems[itemSelected - 20] = null;
			SaveManager.Instance.SaveCharacters();
			UpdatePlayer();
			ScreenHelper.Instance.GetScreen("Panel-PlayerSheet").SendMessage("UpdateStats", 0, SendMessageOptions.DontRequireReceiver);
		} else if (GameManager.Instance.itemStash.ContainsKey(item)) {
			GameManager.Instance.RemoveItemFromStash(item);
		}
	}

	/// <summary>
	/// Lays the stash's items into the stash slots in the stash's order.
	/// </summary>
	public void UpdateStash() {
		currentStash = new List<Item>(GameManager.Instance.itemStash.Keys);
		for (int i = 0; i < stashSlots.Count; ++i) {
			stashSlots[i].playerStash = this;
			stashSlots[i].index = i;
			Item item = i < currentStash.Count ? currentStash[i] : null;
			ShowSlot(stashSlots[i], item, item != null ? GameManager.Instance.itemStash[item] : 0);
		}
	}

	/// <summary>
	/// Shows the selected member's equipment; the slots stay empty when there is none.
	/// </summary>
	public void UpdatePlayer() {
		for (int i = 0; i < equipmentSlots.Count; ++i) {
			equipmentSlots[i].playerStash = this;
			equipmentSlots[i].index = 20 + i;
			ShowSlot(equipmentSlots[i], ItemAt(20 + i), 1);
		}
	}

	void ShowSlot(StashItemDrag slot, Item item, int count) {
		UISprite[] sprites = slot.GetComponentsInChildren<UISprite>(true);
		if (sprites.Length > 0) {
			UISprite sprite = sprites[0];
			sprite.enabled = item != null;
			if (item != null) sprite.spriteName = item.Image;
		}
		UILabel[] labels = slot.GetComponentsInChildren<UILabel>(true);
		if (labels.Length > 0) {
			labels[0].text = count > 1 ? count.ToString() : string.Empty;
		}
	}

	// The party member or the tavern member shown (PlayerOptions resolves both).
	Character SelectedPlayer() {
		return PlayerOptions.Instance != null ? PlayerOptions.Instance.playerSelectedGO : null;
	}

	Item ItemAt(int index) {
		if (index < 0) return null;
		if (index < 20) return index < currentStash.Count ? currentStash[index] : null;
		Character c = SelectedPlayer();
		if (c == null || c.equippedItems == null || index - 20 >= Enumerable.Count(c.equippedItems)) return null;
		return c.equippedItems[index - 20];
	}
}
