/*
 * Shows the battle action menu for one party member and hands the chosen action to that member's
 * PlayerCharacter. On enable it points the balloon tail at the member, dims the skill and item
 * buttons to half alpha when they cannot be used, and shows the current weapon on the attack
 * button. Each action starts on the character and then hides the menu.
 */
using UnityEngine;

public class PlayerBattleScreen : MonoBehaviour
{	
	public int playerIndex = 0;
	public Transform baloonTail;
	public UISprite skillBtnSprite;
	bool haveSkills = true;
	bool haveMana = true;
	public UISprite itemBtnSprite;
	bool haveItems = true;
		
	public UISprite attackSprite;
	
	void OnEnable() {
		baloonTail.position = new Vector3(GameManager.Instance.players[playerIndex].transform.position.x, baloonTail.position.y, baloonTail.position.z);
		
		// Only active skills with a level above 0 count; the mana check also needs one of them to
		// be affordable with the current mp.
		haveSkills = GameManager.Instance.players[playerIndex].skills.Exists(s => s.skillType != SkillType.Passive && s.Level > 0);
		haveMana = GameManager.Instance.players[playerIndex].skills.Exists(s => s.skillType != SkillType.Passive && s.Level > 0 && GameManager.Instance.players[playerIndex].mp >= s.ManaCost);
		skillBtnSprite.color = !haveSkills || !haveMana ? new Color(1,1,1,0.5f) : new Color(1,1,1,1);
		
		haveItems = GameManager.Instance.NumberOfUsableItems() > 0;
		itemBtnSprite.color = !haveItems ? new Color(1,1,1,0.5f) : new Color(1,1,1,1);
		
		attackSprite.spriteName = GameManager.Instance.players[playerIndex].characterClass.listWeapons[GameManager.Instance.players[playerIndex].weaponIndex].Image;
        attackSprite.MakePixelPerfect();
	}
	
	/// <summary>
	/// Mana can change while the menu is open, so the skill button's dimming is recomputed every
	/// physics step; the item button's dimming is not.
	/// </summary>
	void FixedUpdate() {
		haveSkills = GameManager.Instance.players[playerIndex].skills.Exists(s => s.skillType != SkillType.Passive && s.Level > 0);
		haveMana = GameManager.Instance.players[playerIndex].skills.Exists(s => s.skillType != SkillType.Passive && s.Level > 0 && GameManager.Instance.players[playerIndex].mp >= s.ManaCost);
		skillBtnSprite.color = !haveSkills || !haveMana ? new Color(1,1,1,0.5f) : new Color(1,1,1,1);
	}
	
	void Attack() {
		GameManager.Instance.players[playerIndex].GetComponent<PlayerCharacter>().StartAttack();
		gameObject.SetActiveRecursively(false);
	}
	
	void Cover() {
		GameManager.Instance.players[playerIndex].GetComponent<PlayerCharacter>().StartCover();
		gameObject.SetActiveRecursively(false);
	}
	
	void UseItem() {
		if (haveItems) {
			GameManager.Instance.players[playerIndex].GetComponent<PlayerCharacter>().StartUseItem();
			gameObject.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// Checks haveSkills only; haveMana affects just the button's dimming.
	/// </summary>
	void UseSkill() {
		if (haveSkills) {
			GameManager.Instance.players[playerIndex].GetComponent<PlayerCharacter>().StartUseSkill();
			gameObject.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// Running needs confirmation; Helper.Question receives this object and the name ConfirmRun.
	/// </summary>
	void Run() {
		Helper.Question(Language.Get("Character_Run_Title", "Interface"), Language.Get("Character_Run", "Interface"), gameObject, "ConfirmRun", string.Empty);
	}
	
	void ConfirmRun() {
		GameManager.Instance.players[playerIndex].GetComponent<PlayerCharacter>().StartRun();
		gameObject.SetActiveRecursively(false);
	}
}
