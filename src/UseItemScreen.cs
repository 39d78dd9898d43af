using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Panel-PlayerUseItem: browse the usable items of the stash (Next, Previous) and Use one. In a
/// battle the member whose turn it is (user) chooses who gets it; outside, the member shown on the
/// player options gets it.
/// </summary>
public class UseItemScreen : MonoBehaviour
{
	public UILabel nameLabel;
	public UILabel descriptionLabel;
	public UISprite itemSprite;
	public PlayerCharacter user;

	List<Item> items = new List<Item>();
	int index;

	void OnEnable ()
	{
		index = 0;
		Refresh();
	}

	void Refresh ()
	{
		items.Clear();
		foreach (KeyValuePair<Item, int> pair in GameManager.Instance.itemStash) {
			if (pair.Key.itemType == ItemType.Usable) items.Add(pair.Key);
		}
		if (items.Count == 0) {
			nameLabel.text = string.Empty;
			descriptionLabel.text = string.Empty;
			return;
		}
		index = (int)Mathf.Repeat(index, items.Count);
		Item item = items[index];
		nameLabel.text = item.itemName + " x" + GameManager.Instance.itemStash[item];
		descriptionLabel.text = item.Description;
		itemSprite.spriteName = item.Image;
		itemSprite.MakePixelPerfect();
	}

	void Next ()
	{
		index++;
		Refresh();
	}

	void Previous ()
	{
		index--;
		Refresh();
	}

	void Use ()
	{
		if (items.Count == 0) return;
		Item item = items[index];
		if (user != null && MasterManager.Instance.battleMode) {
			PlayerCharacter member = user;
			user = null;
			gameObject.SetActiveRecursively(false);
			member.SelectItem(item);
		} else if (PlayerOptions.Instance != null && PlayerOptions.Instance.playerSelectedGO != null) {
			ApplyItem(item, PlayerOptions.Instance.playerSelectedGO);
			Refresh();
		}
	}

	void Close ()
	{
		bool backToBattle = user != null && MasterManager.Instance.battleMode;
		user = null;
		gameObject.SetActiveRecursively(false);
		if (backToBattle) ScreenHelper.Instance.GetScreen("Panel-PlayerBattle").SetActiveRecursively(true);
	}

	/// <summary>
	/// One of the item is taken from the stash: its modifiers' heal and recoverMana (points, raised
	/// by the receiver's extraPotionEffect) go to the member.
	/// </summary>
	public static void ApplyItem (Item item, Character member)
	{
		float heal = 0, mana = 0;
		foreach (ItemModifier m in item.GetComponents<ItemModifier>()) {
			heal += m.heal;
			mana += m.recoverMana;
		}
		float bonus = 1f + member.ItemStat(m => m.extraPotionEffect);
		member.Heal(Mathf.RoundToInt(heal * bonus));
		member.RecoverMana(Mathf.RoundToInt(mana * bonus));
		MediaLibrary.Instance.PlayAudio("effect_potion");
		GameManager.Instance.RemoveItemFromStash(item);
		SaveManager.Instance.SaveCharacters();
	}
}
