using UnityEngine;
using System.Collections;

/// <summary>
/// A party member's battle turn: the battle menu opens for its chair and the turn ends once it
/// attacked, covered, used an item or a skill, or tried to run.
/// </summary>
public class PlayerCharacter : Character
{
	// A run succeeds when the d20 plus the lucky bonus reaches this.
	public const int RunSuccess = 10;

	bool acted;
	Item chosenItem;
	Skill chosenSkill;

	public override IEnumerator Action ()
	{
		acted = false;
		underCover = false;
		OpenBattleMenu();
		while (!acted) {
			yield return null;
		}
	}

	void OpenBattleMenu ()
	{
		GameObject panel = ScreenHelper.Instance.GetScreen("Panel-PlayerBattle");
		panel.GetComponent<PlayerBattleScreen>().playerIndex = position;
		panel.SetActiveRecursively(true);
	}

	public void StartAttack ()
	{
		chosenItem = null;
		chosenSkill = null;
		ChooseTarget(true, Mathf.Max(Mathf.RoundToInt(attack * (1 - DmgRange)), 1) + "-" + Mathf.Max(Mathf.RoundToInt(attack * (1 + DmgRange)), 1));
	}

	public void StartCover ()
	{
		underCover = true;
		acted = true;
	}

	public void StartUseItem ()
	{
		GameObject panel = ScreenHelper.Instance.GetScreen("Panel-PlayerUseItem");
		panel.GetComponent<UseItemScreen>().user = this;
		panel.SetActiveRecursively(true);
	}

	public void StartUseSkill ()
	{
		GameObject panel = ScreenHelper.Instance.GetScreen("Panel-PlayerUseSkill");
		panel.GetComponent<UseSkillScreen>().user = this;
		panel.SetActiveRecursively(true);
	}

	public void StartRun ()
	{
		StartCoroutine(Run());
	}

	/// <summary>
	/// The item picked on Panel-PlayerUseItem; a party member is chosen next.
	/// </summary>
	public void SelectItem (Item item)
	{
		chosenItem = item;
		chosenSkill = null;
		ChooseTarget(false, item.itemName);
	}

	/// <summary>
	/// The skill picked on Panel-PlayerUseSkill: a Damage skill asks for a monster, a Buff for a
	/// party member, a SelfBuff is used at once.
	/// </summary>
	public void SelectSkill (Skill skill)
	{
		chosenItem = null;
		chosenSkill = skill;
		if (skill.skillType == SkillType.SelfBuff) {
			StartCoroutine(CastSkill(this));
		} else {
			ChooseTarget(skill.skillType == SkillType.Damage, skill.SkillName);
		}
	}

	void ChooseTarget (bool monster, string detail)
	{
		choosingMonster = monster;
		Messenger.Listen("choosePlayer", gameObject);
		GameObject panel = ScreenHelper.Instance.GetScreen("Panel-PlayerChooseTarget");
		panel.SetActiveRecursively(true);
		PlayerChooseTarget chooser = panel.GetComponent<PlayerChooseTarget>();
		chooser.label.text = Language.Get(monster ? "Battle_ChooseMonster" : "Battle_ChoosePlayer", "Interface");
		chooser.labelDmg.text = detail;
	}

	void _ChoosePlayer (MessageChoosePlayer msg)
	{
		Character chosen = null;
		if (msg.index >= 0) {
			if (choosingMonster) {
				GameManager.Instance.monsters.TryGetValue(msg.index, out chosen);
			} else {
				GameManager.Instance.players.TryGetValue(msg.index, out chosen);
			}
			if (chosen == null || chosen.isDead) return;
		}
		Messenger.StopListen("choosePlayer", gameObject);
		choosingMonster = false;
		ScreenHelper.Instance.GetScreen("Panel-PlayerChooseTarget").SetActiveRecursively(false);

		if (chosen == null) {
			OpenBattleMenu();
		} else if (chosenSkill != null) {
			StartCoroutine(CastSkill(chosen));
		} else if (chosenItem != null) {
			UseItemScreen.ApplyItem(chosenItem, chosen);
			acted = true;
		} else {
			StartCoroutine(Attack(chosen));
		}
	}

	IEnumerator Attack (Character monster)
	{
		target = monster;
		MediaLibrary.Instance.PlayAudio("effect_attack");
		AttackTarget(monster, Random.Range(-DmgRange, DmgRange), "punch", DamageType.Physical);
		yield return new WaitForSeconds(0.5f);
		acted = true;
	}

	IEnumerator CastSkill (Character chosen)
	{
		target = chosen;
		chosenSkill.caster = this;
		yield return StartCoroutine(chosenSkill.UseSkill());
		acted = true;
	}

	IEnumerator Run ()
	{
		int roll = Random.Range(1, 21);
		int bonus = Helper.SPBonus();
		yield return StartCoroutine(Helper.RollDice(roll, RunSuccess, bonus));
		bool success = roll + bonus >= RunSuccess;
		ChatManager.Instance.RandomChat(success ? ChatCategory.RunFromBattleSuccess : ChatCategory.RunFromBattleFailure, 1f, position);
		if (success) {
			ScreenHelper.Instance.GetScreen("Panel-Battle").GetComponent<BattleScreen>().fled = true;
		}
		acted = true;
	}
}
