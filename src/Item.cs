using UnityEngine;
using System.Reflection;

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
	/// The Items sheet's text; without one, the non-zero stats of the modifiers, one a line.
	/// </summary>
	public string Description {
		get {
			string key = "Item_Description_" + name;
			string s = Language.Get(key, "Items");
			if (s != key) return s;
			s = string.Empty;
			foreach (ItemModifier m in GetComponents<ItemModifier>()) {
				foreach (FieldInfo f in typeof(ItemModifier).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)) {
					if (f.FieldType != typeof(float) && f.FieldType != typeof(int)) continue;
					float v = System.Convert.ToSingle(f.GetValue(m));
					if (v != 0) s += (s.Length > 0 ? "\n" : string.Empty) + f.Name + (v > 0 ? " +" : " ") + v;
				}
			}
			return s;
		}
	}
}
