/// <summary>
/// Unity component holding a master's bonus values and a sprite name as public fields, mostly
/// floats with an integer initiative bonus, and no logic of its own.
/// </summary>
public class Master : UnityEngine.MonoBehaviour {
	//Bonus Modifiers
	public string sprite;
	public float extraXP, extraGold, extraGoldInApp, extraHP, extraMP;
	public int extraInitiative;
	public float extraChanceDrop, extraBlacksmithChance, extraXPQuestSlay, extraGoldQuestCollect, extraGoodieDuration;
	public float lessTravellingTime, lessEnchanterCost, lessBlacksmithCost, lessCraftingTime, lessMonstersHP, lessResurectCost, lessPlayerCost;
	public float automaticRegen;
}
