using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A party member or a monster: stats from its class, level, equipment, passive skills and buffs.
/// </summary>
public class Character : MonoBehaviour
{
	public const int EquipSlots = 4;

	// While true (a member is choosing a monster) only monsters answer clicks, otherwise only party
	// members: a MessageChoosePlayer index is a monster position or a chair, as the listener asked.
	public static bool choosingMonster;

	public string charName;
	public string spriteName;
	public Vector3 hatOffset;
	public List<string> questPreRequesite = new List<string>();
	public bool isElite;
	public bool isPlayer;
	public CharacterClass characterClass;

	public int level = 1;
	public int experience;
	public int experienceTarget;
	public int skillPoints;
	public bool levelUpNotice;

	public int hp;
	public int mp;
	public int hpTarget;
	public int mpTarget;
	public bool isDead;
	public bool underCover;
	public int position;
	public Character target;

	public List<Skill> skills = new List<Skill>();
	public Skill passiveSkill;
	public List<Buff> buffs = new List<Buff>();
	public Item[] equippedItems = new Item[EquipSlots];

	public int acuDamage;
	public int acuHeal;
	public int acuRecoverMana;

	public float DmgRange { get { return 0.2f; } }

	protected void Awake ()
	{
		// A clone gets its own buff list and equipment array instead of the prefab's.
		buffs = new List<Buff>();
		Item[] items = new Item[Mathf.Max(EquipSlots, equippedItems == null ? 0 : equippedItems.Length)];
		if (equippedItems != null) {
			Array.Copy(equippedItems, items, equippedItems.Length);
		}
		equippedItems = items;
	}

	public int Level {
		get { return isPlayer ? level : level + 30 * (GameManager.Instance != null ? GameManager.Instance.gamePlus : 0); }
	}

	public int maxHP {
		get { return Mathf.Max(1, Mathf.RoundToInt((characterClass.GetMaxHP(Level, isElite, !isPlayer) + ItemStat(m => m.hp)) * (1f + BuffStat(b => b.hpPercentage)))); }
	}

	public int maxMP {
		get { return Mathf.Max(1, Mathf.RoundToInt((characterClass.GetMaxMP(Level, isElite) + ItemStat(m => m.mp)) * (1f + BuffStat(b => b.mpPercentage)))); }
	}

	public int attack {
		get { return Mathf.Max(1, Mathf.RoundToInt(characterClass.GetAttack(Level, isElite, !isPlayer) + ItemStat(m => m.attack) + BuffStat(b => b.attack))); }
	}

	public int aggro {
		get { return Mathf.Max(1, Mathf.RoundToInt(characterClass.aggro + ItemStat(m => m.aggro) + BuffStat(b => b.aggro))); }
	}

	public int initiative {
		get { return Mathf.RoundToInt(characterClass.initiative + ItemStat(m => m.initiative) + BuffStat(b => b.initiative)); }
	}

	public float critical {
		get { return Mathf.Clamp01(characterClass.critical + ItemStat(m => m.critical) + BuffStat(b => b.critical)); }
	}

	public float exposure {
		get { return Helper.Exposure(aggro, false); }
	}

	// Shows the highest weapon of the class whose level requirement the member meets.
	public int weaponIndex {
		get {
			int index = 0;
			for (int i = 0; i < characterClass.listWeapons.Count; i++) {
				if (characterClass.listWeapons[i].levelRequirement <= level) index = i;
			}
			return index;
		}
	}

	public int UsedSkillPoints {
		get {
			int used = 0;
			foreach (Skill s in skills) used += s.level;
			return used;
		}
	}

	/// <summary>
	/// The innate passive counts once, a learned passive class skill once per level.
	/// </summary>
	List<KeyValuePair<Skill, int>> Passives ()
	{
		List<KeyValuePair<Skill, int>> list = new List<KeyValuePair<Skill, int>>();
		if (passiveSkill != null) list.Add(new KeyValuePair<Skill, int>(passiveSkill, 1));
		foreach (Skill s in skills) {
			if (s != null && s.skillType == SkillType.Passive && s.Level > 0) list.Add(new KeyValuePair<Skill, int>(s, s.Level));
		}
		return list;
	}

	public float PassiveLessPlayerCost ()
	{
		float sum = 0;
		foreach (KeyValuePair<Skill, int> p in Passives()) sum += p.Key.lessPlayerCost * p.Value;
		return sum;
	}

	public float PassiveExtraCraftingChance ()
	{
		float sum = 0;
		foreach (KeyValuePair<Skill, int> p in Passives()) sum += p.Key.extraCraftingChance * p.Value;
		return sum;
	}

	/// <summary>
	/// Sum of one ItemModifier value over the equipped items and the passive skills.
	/// </summary>
	public float ItemStat (Func<ItemModifier, float> value)
	{
		float sum = 0;
		foreach (Item item in equippedItems) {
			if (item == null) continue;
			foreach (ItemModifier m in item.GetComponents<ItemModifier>()) sum += value(m);
		}
		foreach (KeyValuePair<Skill, int> p in Passives()) {
			foreach (ItemModifier m in p.Key.GetComponents<ItemModifier>()) sum += value(m) * p.Value;
		}
		return sum;
	}

	public float BuffStat (Func<Buff, float> value)
	{
		float sum = 0;
		foreach (Buff b in buffs) {
			if (b != null) sum += value(b);
		}
		return sum;
	}

	public float Resist (DamageType type)
	{
		switch (type) {
		case DamageType.Magical: return Mathf.Clamp01(ItemStat(m => m.resistMagical) + BuffStat(b => b.resistMagical));
		case DamageType.Nature: return Mathf.Clamp01(ItemStat(m => m.resistNature) + BuffStat(b => b.resistNature));
		case DamageType.Divine: return Mathf.Clamp01(ItemStat(m => m.resistDivine) + BuffStat(b => b.resistDivine));
		default: return Mathf.Clamp01(ItemStat(m => m.resistPhysical) + BuffStat(b => b.resistPhysical));
		}
	}

	protected void Update ()
	{
		// A buff's hp and mp may raise the values past the maximum until it ends.
		hpTarget = Mathf.Min(hpTarget, maxHP + Mathf.RoundToInt(BuffStat(b => b.hp)));
		mpTarget = Mathf.Min(mpTarget, maxMP + Mathf.RoundToInt(BuffStat(b => b.mp)));
		hp = Step(hp, hpTarget);
		mp = Step(mp, mpTarget);
		experience = Step(experience, experienceTarget);
		if (isPlayer && experience >= Helper.ExpToNextLevel(level)) {
			LevelUp();
		}
	}

	// A tenth of the distance a frame, at least one point.
	static int Step (int value, int target)
	{
		return Mathf.RoundToInt(Mathf.MoveTowards(value, target, Mathf.Max(1, Mathf.Abs(target - value) / 10)));
	}

	void LevelUp ()
	{
		int need = Helper.ExpToNextLevel(level);
		experience -= need;
		experienceTarget -= need;
		level++;
		skillPoints++;
		levelUpNotice = true;
		ChatManager.Instance.RandomChat(ChatCategory.LevelUp, 1f, position);
		SaveManager.Instance.SaveCharacters();
	}

	public void Heal (int amount)
	{
		if (isDead || amount <= 0) return;
		hpTarget = Mathf.Max(hpTarget, Mathf.Min(hpTarget + amount, maxHP + Mathf.RoundToInt(BuffStat(b => b.hp))));
	}

	public void RecoverMana (int amount)
	{
		if (isDead || amount <= 0) return;
		mpTarget = Mathf.Max(mpTarget, Mathf.Min(mpTarget + amount, maxMP + Mathf.RoundToInt(BuffStat(b => b.mp))));
	}

	public void AddBuff (Buff buff)
	{
		buffs.Add(buff);
	}

	/// <summary>
	/// A battle turn's buff tick: each buff's UpdateBuff, then the accumulated damage, heal and mana.
	/// </summary>
	public void TickBuffs ()
	{
		foreach (Buff b in buffs.ToArray()) {
			if (b != null) b.UpdateBuff();
		}
		int damage = acuDamage, heal = acuHeal, mana = acuRecoverMana;
		acuDamage = acuHeal = acuRecoverMana = 0;
		Heal(heal);
		RecoverMana(mana);
		if (damage > 0) TakeDamage(damage);
	}

	/// <summary>
	/// Damage = attack * (1 + variation), doubled on a critical, less the target's resistance to
	/// the type; at least 1. Part of it returns as hp and mp when the attacker steals them.
	/// </summary>
	public void AttackTarget (Character target, float damageVariation, string effect, DamageType damageType)
	{
		if (target == null || target.isDead) return;
		float damage = attack * (1f + damageVariation);
		if (UnityEngine.Random.value < critical) {
			damage *= 2f;
			if (isPlayer) ChatManager.Instance.RandomChat(ChatCategory.Critical, 0.5f, position);
		}
		int dmg = Mathf.Max(1, Mathf.RoundToInt(damage * (1f - target.Resist(damageType))));
		iTween.PunchScale(target.gameObject, target.transform.localScale * 0.2f, 0.3f);
		target.TakeDamage(dmg);
		Heal(Mathf.RoundToInt(dmg * (ItemStat(m => m.hpSteal) + BuffStat(b => b.hpSteal))));
		RecoverMana(Mathf.RoundToInt(dmg * (ItemStat(m => m.mpSteal) + BuffStat(b => b.mpSteal))));
	}

	public void TakeDamage (int amount)
	{
		if (isDead) return;
		hpTarget = Mathf.Max(0, hpTarget - amount);
		foreach (Buff b in buffs.ToArray()) {
			if (b != null && b.cancelOnDamage) b.Deactivate();
		}
		if (hpTarget <= 0) Die();
	}

	/// <summary>
	/// A dead member stays in its chair; a dead monster is destroyed (its OnDestroy frees the slot).
	/// </summary>
	void Die ()
	{
		isDead = true;
		underCover = false;
		foreach (Buff b in buffs.ToArray()) {
			if (b != null) b.Deactivate();
		}
		if (!isPlayer) Destroy(gameObject);
	}

	public void Equip (Item item, int slot)
	{
		equippedItems[slot] = item;
		GameManager.Instance.RemoveItemFromStash(item);
		SaveManager.Instance.SaveCharacters();
	}

	public void Unequip (Item item, int slot)
	{
		equippedItems[slot] = null;
		GameManager.Instance.AddItemToStash(item);
		SaveManager.Instance.SaveCharacters();
	}

	public void MoveEquipment (int fromSlot, int toSlot)
	{
		Item moved = equippedItems[fromSlot];
		equippedItems[fromSlot] = equippedItems[toSlot];
		equippedItems[toSlot] = moved;
		SaveManager.Instance.SaveCharacters();
	}

	protected void OnClick ()
	{
		if (isPlayer != choosingMonster) {
			if (isPlayer && !Messenger.IsListened("choosePlayer")) {
				// No screen is choosing: a party member's click opens its options.
				GameObject options = ScreenHelper.Instance.GetScreen("Panel-PlayerOptions");
				options.GetComponent<PlayerOptions>().playerSelected = position;
				options.SetActiveRecursively(true);
			} else {
				new MessageChoosePlayer(position);
			}
		}
	}

	public virtual IEnumerator Action ()
	{
		yield break;
	}
}
