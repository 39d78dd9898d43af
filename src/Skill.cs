using UnityEngine;
using System.Collections;

public class Skill : MonoBehaviour
{
	public SkillType skillType;
	public int level;
	public string image;
	public string audioEffect;

	// Mana at level 1; each further level costs one more.
	public int manaCost = 2;
	// Damage skills hit for attack * (power + powerPerLevel per level above 1).
	public float power = 1.5f;
	public float powerPerLevel = 0.1f;
	public DamageType damageType = DamageType.Magical;
	// Buff prefab for Buff and SelfBuff skills; it lasts one more turn per level above 1.
	public Buff buff;

	// Passive values; a passive skill may also carry ItemModifiers that count as stats.
	public float lessPlayerCost;
	public float extraCraftingChance;

	public Character caster;

	public int Level { get { return level; } }

	int EffectiveLevel { get { return Mathf.Max(level, 1); } }

	public int ManaCost { get { return skillType == SkillType.Passive ? 0 : manaCost + EffectiveLevel - 1; } }

	string Key { get { return name.Replace("(Clone)", string.Empty); } }

	public string SkillName { get { return Language.Get(Key, "Skills"); } }

	public string Description { get { return Text("_Description"); } }

	public string UpgradeDescription { get { return Text("_Upgrade"); } }

	// A text missing from the Skills sheet reads as empty.
	string Text (string suffix)
	{
		string s = Language.Get(Key + suffix, "Skills");
		return s == Key + suffix ? string.Empty : s;
	}

	/// <summary>
	/// Spends the mana, then hits caster.target (Damage) or puts the buff on caster.target (Buff)
	/// or on the caster (SelfBuff).
	/// </summary>
	public IEnumerator UseSkill()
	{
		Character target = skillType == SkillType.SelfBuff ? caster : caster.target;
		caster.mpTarget = Mathf.Max(0, caster.mpTarget - ManaCost);
		if (!string.IsNullOrEmpty(audioEffect)) {
			MediaLibrary.Instance.PlayAudio(audioEffect);
		}
		yield return new WaitForSeconds(0.3f);

		if (target != null && !target.isDead) {
			if (skillType == SkillType.Damage) {
				float variation = power + powerPerLevel * (EffectiveLevel - 1) - 1f + Random.Range(-caster.DmgRange, caster.DmgRange);
				caster.AttackTarget(target, variation, Key, damageType);
			} else if ((skillType == SkillType.Buff || skillType == SkillType.SelfBuff) && buff != null) {
				GameObject go = (GameObject)Instantiate(buff.gameObject);
				go.transform.parent = target.transform;
				go.transform.localPosition = Vector3.zero;
				Buff b = go.GetComponent<Buff>();
				b.timer += EffectiveLevel - 1 + Mathf.RoundToInt(caster.BuffStat(x => x.extraSkillDuration));
				b.Activate(target, go);
			}
		}
		yield return new WaitForSeconds(0.3f);
	}
}
