using UnityEngine;

/// <summary>
/// An item prefab; its stats are the ItemModifier components on the same object.
/// </summary>
public class Item : MonoBehaviour {
	public ItemType itemType;
	public int levelRequirement;
	public int Price;
	public bool hideOnStore;
	// Sprite name of the item's picture.
	public string Image;
	// Shown in the shop as "random magic properties".
	public bool HasRandomModifiers;

	/// <summary>
	/// Falls back to the object's name when the Items sheet has no entry.
	/// </summary>
	public string itemName {
		get {
			string key = "Item_Name_" + name;
			string s = Language.Get(key, "Items");
			return s == key ? name : s;
		}
	}

	/// <summary>
	/// The Items sheet's text; empty without one.
	/// </summary>
	public string Description {
		get {
			string key = "Item_Description_" + name;
			string s = Language.Get(key, "Items");
			return s == key ? string.Empty : s;
		}
	}
}
