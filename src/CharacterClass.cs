/*
 * Holds per-class data as a Unity component and derives a character's maximum HP, maximum MP and
 * attack from level, build and the elite, monster and boss flags. Each stat method picks a
 * per-level rate by build, applies the flag multipliers, then clamps the result to at least 1
 * before rounding.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterClass : MonoBehaviour
{
	public int initiative = 1;
	public int aggro = 1;
	public CharacterBuild build;
	public float critical = 0.01f;
	public bool isBoss;
	public string poseSprite;
	
	public List<Skill> skills;
	public List<Item> listWeapons;
	public List<Item> listArmors;
	
	public List<string> questPreRequesite;
	public DLC_Campaign dlcPreRequisite;
	
	
	public string className { get { return Language.Get(name, "Characters"); } }
	public float exposure { get { return Helper.Exposure(aggro, true); } }

	public int GetMaxHP(int level, bool isElite)
	{
		return GetMaxHP (level, isElite, false);
	}
	
	public int GetMaxHP(int level, bool isElite, bool isMonster)
	{
		float result = 0f;
		
		switch (this.build)
		{
		case CharacterBuild.Attack:
		case CharacterBuild.AttackMagic:
		case CharacterBuild.Magic:
			result = 3 + 4 * level;
			break;
			
		case CharacterBuild.AttackDefense:
		case CharacterBuild.DefenseMagic:
			result = 3 + 5 * level;
			break;
			
		case CharacterBuild.Defense:
			result = 3 + 6 * level;
			break;
		}
		
		// Monster HP also grows 10% per level on top of the build rate: a level 10 Defense monster
		// gets (3+60)*2 = 126, elite makes it 189, and boss makes it 378.
		if
		(isMonster)
		{
			result *= (1f + level * 0.1f);
		}
		
		if (isElite)
		{
			result *= 1.5f;
		}
		
		if (isBoss)
		{
			result *= 2f;
		}
		
		// A build not covered by the switch leaves result at 0, which the clamp lifts to 1.
		return Mathf.RoundToInt(Mathf.Max(result, 1));
	}
	
	public int GetMaxMP(int level, bool isElite)
	{
		float result = 0f;
		
		switch (this.build)
		{
		case CharacterBuild.Attack:
		case CharacterBuild.AttackDefense:
		case CharacterBuild.Defense:
			result = 2 * level;
			break;
			
		case CharacterBuild.AttackMagic:
		case CharacterBuild.DefenseMagic:
			result = 4 * level;
			break;
			
		case CharacterBuild.Magic:
			result = 6 * level;
			break;
		}
		
		if (isElite)
		{
			result *= 1.5f;
		}
		
		return Mathf.RoundToInt(Mathf.Max(result, 1));
	}
	
	public int GetAttack(int level, bool isElite, bool isMonster)
	{
		float result = 0f;
		
		switch (this.build)
		{
		case CharacterBuild.Defense:
		case CharacterBuild.DefenseMagic:
		case CharacterBuild.Magic:
			result = 0.5f * level;
			break;
			
		case CharacterBuild.AttackMagic:
		case CharacterBuild.AttackDefense:
			result = 1f * level;
			break;
			
		case CharacterBuild.Attack:
			result = 1.3f * level;
			break;
		}
		
		if (isElite)
		{
			result *= 1.5f;
		}
		
		// Non-monsters get a flat +1 after the elite multiplier, and CeilToInt rounds up, so a
		// level 3 Magic character gets 1.5+1 = 2.5, giving 3.
		if (!isMonster)
		{
			result += 1;
		}
		
		return Mathf.CeilToInt(Mathf.Max(result, 1));
	}
}
