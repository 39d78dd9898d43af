/*
 * Lists three save slots read through Crypt from prefs keyed by slot index. Each shows the day
 * count with one "+" per game-plus level and the place, or an empty label. Choosing a slot
 * continues it, creates a new game in an empty slot, or in override mode asks before overwriting.
 * GamePlus upgrades a slot by raising its gamePlus count and resetting quest progress and place,
 * then loads it through ChooseButton. ignoreInput blocks clicks while a question is open, and
 * currentSelectedGame carries the slot from GamePlus to ConfirmGamePlus.
 */
using UnityEngine;
using System.Collections.Generic;

public class LoadGameScreen : MonoBehaviour
{
	public bool isOverride = false;
	public List<UILabel> labels;
	public List<UILabel> labelsPlace;
	public GameObject lastplayedGameIcon;
	public List<GameObject> gamePlusBtns;
	
	int currentSelectedGame;
	bool ignoreInput = false;
	
	
	void OnEnable()
	{
		ignoreInput = false;
		// The loop covers slots 0 to 2, so labels, labelsPlace and gamePlusBtns each need at least
		// three entries.
		for(int i = 0; i < 3; i++)
		{
			if (Crypt.Instance.hasKey("SavedGame_"+i))
			{
				int days = Crypt.Instance.getPlayerPrefsInt(i+"campaignDuration");
				string placeStr = Crypt.Instance.getPlayerPrefs(i+"place");
				string place = GameLibrary.Instance.GetPlaceFromAllCampaigns(placeStr).placeName;
				int gamePlus = Crypt.Instance.getPlayerPrefsInt(i+"gamePlus");				
				// 12 days with gamePlus 2 gives "12 days ++"; exactly 1 day uses the singular
				// "day".
				labels[i].text = days + (days > 1 ? " days" : " day") + " ";
				for(int k=0;k< gamePlus;k++)
				{
					labels[i].text += "+";	
				}
				
                labelsPlace[i].text = place;				
				
				labels[i].color = Color.black;
				
				gamePlusBtns[i].SetActiveRecursively(Crypt.Instance.hasKey(i+"gamePlusAvailable"));
			}
			else
			{
				labels[i].text = Language.Get("LoadGame_Empty","Interface");
                labelsPlace[i].text = string.Empty;
				labels[i].color = Color.black * 0.3f;
				gamePlusBtns[i].SetActiveRecursively(false);
			}
			
			if(!isOverride)
			{
				// The marker moves just below the last played slot's label and is hidden if that
				// slot has game plus available.
				if(i == Crypt.Instance.getPlayerPrefsInt("LastPlayedGame","0"))
				{
					lastplayedGameIcon.transform.position = new Vector3(lastplayedGameIcon.transform.position.x,labels[i].transform.position.y-0.09f,lastplayedGameIcon.transform.position.z);
					if(Crypt.Instance.hasKey(i+"gamePlusAvailable"))
						lastplayedGameIcon.SetActiveRecursively(false);
				}
			}
		}
	}
	
	void ChooseButton(int index)
	{	
		if(ignoreInput)
			return;
		
		// The slot is recorded before branching, so continuing, a new game and an override all use
		// it.
		GameManager.Instance.currentSavedGame = index;
		
		if (Crypt.Instance.hasKey("SavedGame_"+index))
		{
			if(!isOverride)
			{
				SaveManager.Instance.ContinueSavedGame();
				Close();
			}
			else
			{
				// Input stays blocked while the question is open. Declining calls Close, and
				// OnEnable unblocks input on the next opening.
				ignoreInput = true;
				Helper.Question(Language.Get("GameManager_Override_Title", "Interface"), Language.Get("GameManager_Override", "Interface"), gameObject, "ConfirmOverride","Close");
			}
		}
		else
		{
			GameManager.Instance.CreateNewGame();
			Close();
		}
	}
	
	void ConfirmOverride()
	{
		GameManager.Instance.CreateNewGame();
		Close();
	}
	
	void GamePlus(int index)
	{
		if(ignoreInput)
			return;
		currentSelectedGame = index;
		ignoreInput = true;
		Helper.Question(Language.Get("GamePlus_Upgrade_Title", "Interface"), Language.Get("GamePlus_Upgrade", "Interface"), gameObject, "ConfirmGamePlus","CancelGamePlus");
		
	}
	
	void CancelGamePlus()
	{
		currentSelectedGame = -1;
		ignoreInput = false;
	}
	
	void ConfirmGamePlus()
	{
        // This ignores a confirmation that arrives after CancelGamePlus has reset the slot to -1.
        if ( currentSelectedGame < 0 )
            return ;
		// Get all keys ready
		int key = currentSelectedGame;
		
		// The upgrade only happens while the availability flag exists; deleting the flag keeps it
		// from being applied twice.
		if (Crypt.Instance.hasKey(key+"gamePlusAvailable"))
		{
			Crypt.Instance.deleteKey(key+"gamePlusAvailable");
			Crypt.Instance.setPlayerPrefs(key+"gamePlus",(Crypt.Instance.getPlayerPrefsInt(key+"gamePlus")+1).ToString());
			//Reset Progress
			Crypt.Instance.deleteKey(key+"QuestsCompleted");
			Crypt.Instance.deleteKey(key+"Quest");
			Crypt.Instance.setPlayerPrefs(key+"InitialQuestNotCompleted","1");

			// The place resets to the first campaign's initial place.
			Crypt.Instance.setPlayerPrefs(key+"place",GameLibrary.Instance.campaigns[0].initialPlace);
			
			gamePlusBtns[key].SetActiveRecursively(false);
			
			MetricsManager.Instance.SendData("NewGamePlus",Crypt.Instance.getPlayerPrefs(key+"gamePlus"));
		}
		
		// Input is unblocked before ChooseButton, which would otherwise return at once.
		// ChooseButton then continues the slot, or in override mode asks first.
		ignoreInput = false;
		currentSelectedGame = -1;
		ChooseButton(key);
	}
	
	void Close()
	{
		gameObject.SetActiveRecursively(false);
	}
}
