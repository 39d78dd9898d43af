/*
 * Drives an enemy's battle turn. On start it sets up idle sprites and its own copies of its
 * skills. Each Action then runs numberOfAttacks steps, and each step either uses a skill or makes
 * a plain attack. Targets are drawn at random, weighted by aggro, among living players, skipping
 * those under cover unless nobody else is left. turnCounter raises the chance of using a skill
 * each turn and is reset after a skill is used.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MonsterCharacter : Character
{
	public string minionType;
	public UISpriteAnimation uisa;
	public UISprite uis;
	int turnCounter = 0;

	public float attackTimeBefore = 0.1f;
	public float attackTime = 0.5f;
	public int numberOfAttacks = 1;

	public List<Skill> monsterSkills;
	public bool useSkillsFromClass = false;

	// Use this for initialization
	void Start ()
	{
		hpTarget = maxHP;
		mpTarget = maxMP;
		isDead = false;
		turnCounter = 0;
		
		GameObject spriteObject = transform.FindChild("sprite").gameObject;
		uis = spriteObject.GetComponent<UISprite>();
		uisa = spriteObject.GetComponent<UISpriteAnimation>();
		uisa.namePrefix = spriteName + "-idle";
		
		skills = new List<Skill>();
		// Each skill prefab is instantiated under this object, so the monster owns separate copies
		// with itself as caster at half its level, floored: level 5 gives skill level 2.
		foreach (Skill skill in useSkillsFromClass ? characterClass.skills : monsterSkills)
		{
			GameObject go = (GameObject)Instantiate(skill.gameObject);
			go.transform.parent = transform;
			skills.Add(go.GetComponent<Skill>());
			go.GetComponent<Skill>().caster = this;
			go.GetComponent<Skill>().level = Mathf.FloorToInt(this.Level / 2f);
		}
	}
	
	public int RandomAggro()
	{
		return RandomAggro(true);
	}
	
	/// <summary>
	/// selectedIndex is drawn from [0, total aggro) and reduced by each eligible player's aggro in
	/// turn. With aggros 1 and 3, a draw of 0 picks the first player and draws 1 to 3 pick the
	/// second. Returns the player's position.
	/// </summary>
	public int RandomAggro(bool considerUnderCover)
	{
		int sumOfAggro = 0;
		
		foreach (Character c in GameManager.Instance.players.Values)
		{
			if 
			(	c.isDead 
			||	(c.underCover && considerUnderCover)
				)
			{
				continue;
			}
			
			sumOfAggro += c.aggro;
		}
		
		if (sumOfAggro == 0)
		{
			// Every living player is under cover: pick again ignoring cover.
			return considerUnderCover ? RandomAggro(false) : 0;
		}
		
		if (GameManager.Instance.players.Values.Count == 0)
		{
			return 0;
		}
		
		int selectedIndex = Random.Range(0, sumOfAggro);
		
		int returnIndex = 0;
		
		int passedCount = 0;
		
		foreach (Character c in GameManager.Instance.players.Values)
		{
			if 
			(       c.isDead 
			 	||	(c.underCover && considerUnderCover)
				)
			{
				passedCount++;
				continue;
			}
			
			selectedIndex -= c.aggro;
			
			if (selectedIndex < 0) 
			{
				returnIndex = c.position;
				break;
			}
			passedCount++;
		}
		
		// If the walk selected no eligible player, the draw is retried with cover ignored.
		if (passedCount == GameManager.Instance.players.Count)
		{
			return RandomAggro(false);
		}
		
		
		return returnIndex;
	}
	
	public override IEnumerator Action()
	{
		turnCounter++;
		
		ScreenHelper.Instance.GetScreen("Panel-PlayerBattle").SetActiveRecursively(false);
		ScreenHelper.Instance.GetScreen("Panel-PlayerChooseTarget").SetActiveRecursively(false);
		ScreenHelper.Instance.GetScreen("Panel-PlayerUseItem").SetActiveRecursively(false);
		ScreenHelper.Instance.GetScreen("Panel-PlayerUseSkill").SetActiveRecursively(false);
		
		yield return new WaitForSeconds(0.4f);
		
		int attacksCounter = numberOfAttacks;
		
		while (attacksCounter > 0)
		{
				float rand = Random.Range(0f, 1f);
				
				// The skill chance grows with each turn since the last skill: rand must exceed 1 -
				// 0.2*turnCounter, so the chance is about 20% after one turn and nearly certain
				// after five.
				if (skills.Count > 0 && rand > 1 - turnCounter * 0.2f)
				{
					yield return StartCoroutine(UseSkill());
				}
				else
				{
					yield return StartCoroutine(Attack());
				}
				
				attacksCounter -= 1;

				// Skips the remaining attacks once no player is alive.
				if (GameManager.Instance.PlayersAlive() <= 0)
				{
					break;
				}
			}
	}
	
	IEnumerator Attack()
	{
		int targetIndex = RandomAggro();
		
		// If the drawn position is missing or holds a dead player, it steps through players with
		// Helper.GetNextPlayer until it finds a living one.
		while (!GameManager.Instance.players.ContainsKey(targetIndex) || GameManager.Instance.players[targetIndex].isDead)
		{
			targetIndex = Helper.GetNextPlayer(targetIndex, true);
		}		
		
		uisa.namePrefix = spriteName + "-attack";
		uis.spriteName = spriteName + "-attack";
		uis.MakePixelPerfect();
		
		yield return new WaitForSeconds(attackTimeBefore);
		
		MediaLibrary.Instance.PlayAudio("effect_attack");
		AttackTarget(GameManager.Instance.players[targetIndex], Random.Range(-0.2f, 0.2f), "punch", DamageType.Physical);
		
		yield return new WaitForSeconds(attackTime);
				
		uisa.namePrefix = spriteName + "-idle";
		uis.spriteName = spriteName + "-idle-1";
		uis.MakePixelPerfect();
	}
	
	IEnumerator UseSkill()
	{		
		Skill skill = skills[Random.Range(0, skills.Count)];
		
		if (skill.skillType ==  SkillType.Damage)
		{
			int targetIndex = RandomAggro();
		
			while (!GameManager.Instance.players.ContainsKey(targetIndex) || GameManager.Instance.players[targetIndex].isDead)
			{
				targetIndex = Helper.GetNextPlayer(targetIndex, true);
			}		
			
			target = GameManager.Instance.players[targetIndex];
		}
		
		else if (skill.skillType == SkillType.SelfBuff)
		{
			target = this;
		}
		else if (skill.skillType == SkillType.Buff)
		{
			List<Character> auxMonsters = new List<Character>(GameManager.Instance.monsters.Values);
			// Buff skills target the monster with the lowest hp, found by sorting a copy of the
			// monsters by ascending hp.
			auxMonsters.Sort(delegate(Character x, Character y) {return x.hp-y.hp;} );
			target = auxMonsters[0];
		}
		else
		{
			// Any other skill type falls back to a plain attack without resetting turnCounter.
			yield return StartCoroutine(Attack());
			yield break;
		}
		
		uisa.namePrefix = spriteName + "-attack";
		uis.spriteName = spriteName + "-attack";
		uis.MakePixelPerfect();
		
		yield return StartCoroutine(skill.UseSkill());
		
		
		

		UpdateSprite();
		turnCounter = 0;
	}
	
	public void OnDestroy()
	{
		// Hides this monster's slot object and removes the monster from the monsters map by
		// position.
		if (GameManager.Instance.monsterSlots[position] != null)
		{
			GameManager.Instance.monsterSlots[position].gameObject.SetActiveRecursively(false);
		}
		GameManager.Instance.monsters.Remove(position);
	}
	
	public void UpdateSprite()
	{
		uisa.namePrefix = spriteName + "-idle";
		uis.spriteName = spriteName + "-idle-1";
		uis.MakePixelPerfect();
	}
}
