/*
 * Stores a blacksmith's level and experience and derives a capped chance of crafting success.
 */
using UnityEngine;

[System.Serializable]
public class Blacksmith
{

	public int level;
	public int experience;
	public int experienceTarget;

	public Blacksmith()
	{
	}

	public float successRate( int playerIndex)
	{
		// Level 4 with no bonuses gives 0.3 + 0.2 = 0.5, and the result never exceeds 1.
		return Mathf.Min(0.3f + level * 0.05f + GameManager.Instance.extraCraftingChance + GameManager.Instance.players[playerIndex].PassiveExtraCraftingChance(), 1f);
	}

}
