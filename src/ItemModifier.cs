/// <summary>
/// Holds an item's stat bonuses and a lucky count; modifierName passes "Modifier_" plus the
/// object's name and "Items" to Language.Get.
/// </summary>
public class ItemModifier : UnityEngine.MonoBehaviour {
	public float attack, hp, mp, heal, recoverMana, aggro, initiative, critical, hpSteal, mpSteal, resistPhysical, resistMagical, resistNature, resistDivine, extraXP, extraPotionEffect, extraGold, increaseItemFind;
	public int lucky;
	
	public string modifierName { get { return Language.Get("Modifier_" + name, "Items"); } }
}
