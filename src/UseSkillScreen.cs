using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Panel-PlayerUseSkill: browse the learned active skills of the member whose turn it is (Next,
/// Previous) and Use one it has the mana for; Close goes back to the battle menu.
/// </summary>
public class UseSkillScreen : MonoBehaviour
{
	public UILabel nameLabel;
	public UILabel descriptionLabel;
	public UILabel manaLabel;
	public UISprite skillSprite;
	public PlayerCharacter user;

	List<Skill> skills = new List<Skill>();
	int index;

	void OnEnable ()
	{
		index = 0;
		skills = user == null ? new List<Skill>() : user.skills.FindAll(s => s.skillType != SkillType.Passive && s.Level > 0);
		Refresh();
	}

	void Refresh ()
	{
		if (skills.Count == 0) {
			nameLabel.text = string.Empty;
			descriptionLabel.text = string.Empty;
			manaLabel.text = string.Empty;
			return;
		}
		index = (int)Mathf.Repeat(index, skills.Count);
		Skill skill = skills[index];
		nameLabel.text = skill.SkillName + " Lv." + skill.Level;
		descriptionLabel.text = skill.Description;
		manaLabel.text = skill.ManaCost + " MP";
		manaLabel.color = user.mp >= skill.ManaCost ? Color.white : new Color(1, 0.3f, 0.3f);
		skillSprite.spriteName = skill.image;
		skillSprite.MakePixelPerfect();
	}

	void Next ()
	{
		index++;
		Refresh();
	}

	void Previous ()
	{
		index--;
		Refresh();
	}

	void Use ()
	{
		if (skills.Count == 0 || user.mp < skills[index].ManaCost) return;
		PlayerCharacter member = user;
		user = null;
		gameObject.SetActiveRecursively(false);
		member.SelectSkill(skills[index]);
	}

	void Close ()
	{
		bool backToBattle = user != null;
		user = null;
		gameObject.SetActiveRecursively(false);
		if (backToBattle) ScreenHelper.Instance.GetScreen("Panel-PlayerBattle").SetActiveRecursively(true);
	}
}
