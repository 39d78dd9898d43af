/*
 * Offers two party edits: resetting one character's skills for 150 gold, or removing a character.
 * Choosing either sets the mode flag, leaves only the cancel button and subscribes to choosePlayer
 * messages. A chosen index is stored and confirmed through a question whose answer calls
 * ConfirmRemovePlayer or ConfirmResetSkills, and each of these unsubscribes before acting. Cancel
 * restores the intro state and unsubscribes.
 */
using UnityEngine;

public class ResetPlayersScreen : MonoBehaviour
{
	public UILabel label;
	public GameObject skillsBtn;
	public GameObject removeBtn;
	public GameObject cancelBtn;
	public GameObject closeBtn;

	private bool isRemovingPlayer = false;
	/// <summary>
	/// Key into GameManager.players for the character picked in _ChoosePlayer, read by both confirm
	/// methods.
	/// </summary>
	int position;
		
	private void OnEnable()
	{
		label.text = Language.Get("ResetPlayer_Intro", "Interface");
		cancelBtn.SetActiveRecursively(false);
	}

	private void ResetSkills()
	{
		isRemovingPlayer = false;
		label.text = Language.Get("ResetPlayer_Skills", "Interface") + " [F0D209]&[000000]150.";
		
		removeBtn.SetActiveRecursively(false);
		skillsBtn.SetActiveRecursively(false);
		closeBtn.SetActiveRecursively(false);
		cancelBtn.SetActiveRecursively(true);
		
		Messenger.Listen("choosePlayer", gameObject);	
	}
	
	private void RemovePlayer()
	{
		// Removal is refused while two or fewer characters remain, so this screen never leaves
		// fewer than two.
		if(GameManager.Instance.players.Count <= 2)
		{
			Helper.Alert(Language.Get("ResetPlayer_ErrorRemoving_Title", "Interface"), Language.Get("ResetPlayer_ErrorRemoving", "Interface"));
			return;
		}
		
		isRemovingPlayer = true;
		label.text = Language.Get("ResetPlayer_Delete", "Interface");
		
		removeBtn.SetActiveRecursively(false);
		skillsBtn.SetActiveRecursively(false);
		closeBtn.SetActiveRecursively(false);
		cancelBtn.SetActiveRecursively(true);
		
		Messenger.Listen("choosePlayer", gameObject);	
	}
	
	private void _ChoosePlayer(MessageChoosePlayer msg)
	{
		// Negative indexes are ignored, and the screen keeps waiting for a choice.
		if (msg.index >= 0)
		{
			position = msg.index;

			if(isRemovingPlayer)
			{
				Helper.Question(Language.Get("ResetPlayer_ConfirmRemoving_Title", "Interface"), Language.Get("ResetPlayer_ConfirmRemoving", "Interface") + " [339933]" + GameManager.Instance.players[position].charName + ", " + GameManager.Instance.players[position].characterClass.className + " [000000]?", gameObject, "ConfirmRemovePlayer", "Cancel");
			}
			else
			{
				Helper.Question(Language.Get("ResetPlayer_ConfirmReseting_Title", "Interface"), Language.Get("ResetPlayer_ConfirmReseting", "Interface") + " [339933]" + GameManager.Instance.players[position].charName + ", " + GameManager.Instance.players[position].characterClass.className + " [000000]?", gameObject, "ConfirmResetSkills", "Cancel");				
			}
		}
	}
	
	private void ConfirmRemovePlayer()
	{
		Messenger.StopListen("choosePlayer", gameObject);
		
		// The character's object is destroyed before its entry is removed from players and the
		// party is saved.
		Destroy(GameManager.Instance.players[position].gameObject);
		GameManager.Instance.players.Remove(position);
		SaveManager.Instance.SaveCharacters();
		
		gameObject.SetActiveRecursively(false);		
	}
	
	private void ConfirmResetSkills()
	{
		Messenger.StopListen("choosePlayer", gameObject);
		
		// Listening has already stopped by this point, so with too little gold the alert shows and
		// the screen stays open with nothing changed.
		if(!GameManager.Instance.SpendGold(150))
		{
			Helper.AlertGetMoreGold(Language.Get("OutOfGold", "Interface"), Language.Get("ResetPlayer_NotEnoughGold", "Interface"));
			return;
		}
		
		Character character = GameManager.Instance.players[position];
		int removedPoints = 0;
		// Every skill level goes back into unspent points, e.g. levels 3, 2 and 0 return 5.
		foreach(Skill skill in character.skills)
		{
			removedPoints += skill.level;
			skill.level = 0;
		}
		character.skillPoints += removedPoints;
		
		SaveManager.Instance.SaveCharacters();
		
		gameObject.SetActiveRecursively(false);		
	}

	private void Cancel()
	{
		label.text = Language.Get("ResetPlayer_Intro", "Interface");
		
		removeBtn.SetActiveRecursively(true);
		skillsBtn.SetActiveRecursively(true);
		closeBtn.SetActiveRecursively(true);
		cancelBtn.SetActiveRecursively(false);
		
		Messenger.StopListen("choosePlayer", gameObject);
	}
		
	private void Close()
	{
		this.gameObject.SetActiveRecursively(false);
	}
}
