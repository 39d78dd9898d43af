/*
 * Displays the stat sheet of the player chosen in PlayerOptions and lets skill points be spent on
 * that player's skills. UpdateStats rebuilds the whole view from
 * PlayerOptions.Instance.playerSelected, so PlayerOptions must already exist. FixedUpdate
 * refreshes the experience, health and magic bars every physics step and triggers a rebuild when
 * the level changes. Skill slot 0 is the passive skill, and slot n maps to
 * charSelected.skills[n-1], which UpgradeSkill and ConfirmUpgradeSkill rely on.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerSheet : MonoBehaviour {

	Character charSelected;
	int playerSelected = 0;
	
	public UILabel nameLabel;	
	public UILabel levelLabel;
	public UISlider barExperience;
	public UISlider barHealth;
	public UISlider barMagic;
	
	public UILabel attackLabel;
	public UILabel healthLabel;
	public UILabel magicLabel;
	public UILabel aggroLabel;
	public UILabel initiativeLabel;
	public UILabel criticalLabel;
	
	public UILabel availableSkillPointsLabel;
	public GameObject availableSkillBaloon;
	public GameObject upgradeSkillButton;
	public UILabel skillNameLabel;
	public UILabel skillLevelLabel;
	public UILabel skillDescriptionLabel;
	
	public List<GameObject> skillsBtns;
	public Transform selectedSkillArrow;
	int skillSelected = 0;
	
	public UISprite charSprite;
	public UISprite classSprite;
	
	List<Skill> skills;
	
	public GameObject leftArrow;
	public GameObject rightArrow;
	
	/// <summary>
	/// Level seen at the last rebuild; FixedUpdate compares against it to detect a level-up.
	/// </summary>
	int lastLevel;
	
	void OnEnable() {
		UpdateStats(0);
	}
	
	void OnDisable() {
		
	}
	
	void FixedUpdate() {
		// Experience is shown as a fraction of what the current level needs.
		barExperience.sliderValue = (float)charSelected.experience / Helper.ExpToNextLevel(charSelected.level);
		barExperience.ForceUpdate();
		barHealth.sliderValue = (float)charSelected.hp / charSelected.maxHP;
		barHealth.ForceUpdate();
		barMagic.sliderValue = (float)charSelected.mp / charSelected.maxMP;
		barMagic.ForceUpdate();
		
		if (lastLevel != charSelected.Level) {
			// Passing -1 tells UpdateStats to keep the currently selected skill.
			UpdateStats(-1);
		}
	}
	
	void UpdateStats(int skillIndex) {
		if (skillIndex == -1) {
			skillIndex = skillSelected;
		}
		playerSelected = PlayerOptions.Instance.playerSelected;
		
		// Indices from Helper.Chairs upward are tavern players, offset by Chairs, and their sheet
		// hides the player arrows.
		if (playerSelected < Helper.Chairs) {
			charSelected = GameManager.Instance.players[playerSelected];
		} else {
			charSelected = GameManager.Instance.tavernPlayers[playerSelected - Helper.Chairs];
			rightArrow.SetActiveRecursively(false);
			leftArrow.SetActiveRecursively(false);
		}
		lastLevel = charSelected.Level;
		
		skills = new List<Skill>();
		skills.Add(charSelected.passiveSkill);
		skills.AddRange(charSelected.skills);
		
		// Reads five entries, so the passive plus at least four skills must exist.
		for (int i = 0; i < 5; ++i) {
			UISpriteAnimation spriteAnimation = skillsBtns[i].GetComponentInChildren<UISpriteAnimation>();
			spriteAnimation.enabled = false;
			spriteAnimation.namePrefix = skills[i].image;
			spriteAnimation.GetComponent<UISprite>().spriteName = skills[i].image;
			spriteAnimation.GetComponent<UISprite>().MakePixelPerfect();
		}
		SelectSkill(skillIndex);
		
		string charName = charSelected.charName + ", " + charSelected.characterClass.className;
		// Names of 24 characters or more are cut to 21 plus "...", so a 30-character name becomes
		// 24.
		nameLabel.text = charName.Length >= 24 ? charName.Substring(0,21) + "..."  : charName;
		levelLabel.text = "Lv." + charSelected.level;
		barExperience.sliderValue = (float)charSelected.experience / Helper.ExpToNextLevel(charSelected.level);
		barExperience.ForceUpdate();
		barHealth.sliderValue = (float)charSelected.hp / charSelected.maxHP;
		barHealth.ForceUpdate();
		barMagic.sliderValue = (float)charSelected.mp / charSelected.maxMP;
		barMagic.ForceUpdate();

		// Shows the damage spread around attack, with each end at least 1: attack 20 with DmgRange
		// 0.25 gives "15-25".
		attackLabel.text = Mathf.Max(Mathf.RoundToInt(charSelected.attack * (1-charSelected.DmgRange)),1) + "-" + Mathf.Max(Mathf.RoundToInt(charSelected.attack * (1+charSelected.DmgRange)),1);

		healthLabel.text = charSelected.maxHP.ToString();
		magicLabel.text = charSelected.maxMP.ToString();
		// Exposure is always shown here, e.g. 0.5 gives "(50%)".
		aggroLabel.text = charSelected.aggro + " (" + (charSelected.exposure*100).ToString("0") + "%)";
		initiativeLabel.text = charSelected.initiative.ToString();
		criticalLabel.text = (charSelected.critical*100).ToString("0") + "%";
		
		charSprite.spriteName = charSelected.spriteName;
		charSprite.MakePixelPerfect();
		charSprite.transform.localScale = charSprite.transform.localScale * 3;
		
		classSprite.spriteName = charSelected.characterClass.poseSprite+"_front";
		classSprite.transform.position = charSprite.transform.position + charSelected.hatOffset;
		classSprite.MakePixelPerfect();
		classSprite.transform.localScale = classSprite.transform.localScale * 3;
		
		// Scale is reset to one first, so the punch amount is always a tenth of unit size,
		// whatever scale an earlier punch left.
		availableSkillBaloon.transform.localScale = Vector3.one;
		iTween.PunchScale(availableSkillBaloon, availableSkillBaloon.transform.localScale * 0.1f, 0.6f);
	}
	
	void SelectSkill(int index) {
		skillsBtns[skillSelected].GetComponentInChildren<UISpriteAnimation>().enabled = false;
		skillSelected = index;
		skillsBtns[skillSelected].GetComponentInChildren<UISpriteAnimation>().enabled = true;
		
		skillDescriptionLabel.text = skills[skillSelected].Description;
		selectedSkillArrow.position = new Vector3(skillsBtns[skillSelected].transform.position.x, selectedSkillArrow.position.y, selectedSkillArrow.position.z);
		// Slot 0 is the character's own passive, with no level and no upgrade button; other slots
		// show the skill level and show the upgrade button only while points remain.
		if (skillSelected == 0) {
			skillNameLabel.text = skills[skillSelected].SkillName + " (" + Language.Get("Sheet_Passive", "Interface") + ")";
			skillLevelLabel.text = string.Empty;
			upgradeSkillButton.SetActiveRecursively(false);
		} else {
			if (skills[skillSelected].skillType == SkillType.Passive) {
				skillNameLabel.text = skills[skillSelected].SkillName + " (" + Language.Get("Sheet_Passive", "Interface") + ")";
			} else {
				skillNameLabel.text = skills[skillSelected].SkillName;
			}
			skillLevelLabel.text = "Level " + skills[index].Level;
			upgradeSkillButton.SetActiveRecursively(charSelected.skillPoints > 0);
		}
		
		
		// The balloon shows the remaining points with the unit pluralised, e.g. "1 pt" or "2 pts".
		if (charSelected.skillPoints > 0) {
			availableSkillBaloon.SetActiveRecursively(true);
			availableSkillPointsLabel.text = charSelected.skillPoints + (charSelected.skillPoints > 1 ? " pts" : " pt");
		} else {
			availableSkillBaloon.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// A skill at level 0 is learned without a question; a learned skill asks first, showing its
	/// UpgradeDescription, with ConfirmUpgradeSkill given as the name to call.
	/// </summary>
	void UpgradeSkill() {
	
		if (charSelected.skills[skillSelected-1].Level <= 0) {
			ConfirmUpgradeSkill();
		} else {
			Helper.Question(
				Language.Get("Sheet_UpgradeSkillQuestion", "Interface"),
				charSelected.skills[skillSelected-1].UpgradeDescription,
				gameObject, "ConfirmUpgradeSkill", string.Empty
			);
		}
	}
	
	void ConfirmUpgradeSkill() {
		// Points are checked again because the confirmation arrives later; the spent point goes
		// into skills[skillSelected-1], and the characters are saved at once.
		if (charSelected.skillPoints > 0) {
			charSelected.skillPoints -= 1;
			charSelected.skills[skillSelected-1].level += 1;
			MediaLibrary.Instance.PlayAudio("effect_spendgold");
			SaveManager.Instance.SaveCharacters();
			
			// Reports the achievement whenever a skill reaches level 15 or more.
			if (charSelected.skills[skillSelected-1].level >= 15) {
				KoPPAchievement.report("knightspp.achievement.skill15");
			}
		}
		// Rebuilds with the same skill selected, even when no point was spent.
		UpdateStats(skillSelected);
	}
	
	/// <summary>
	/// The arrow buttons defer to PlayerOptions, which changes the index and tells this sheet to
	/// rebuild.
	/// </summary>
	void NextPlayer() {
		PlayerOptions.Instance.NextPlayer();
	}
	
	void PreviousPlayer() {
		PlayerOptions.Instance.PreviousPlayer();
	}
}
