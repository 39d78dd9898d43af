/*
 * Builds the quest dialog from GameManager's current quest each time the object is enabled. A few
 * states are settled at once and the screen hides. Otherwise a speech balloon with the quest story
 * is spawned, every action button is hidden, and the branch for the quest's state turns back on
 * only the buttons that fit. The button handlers below each end by deactivating the object. That
 * runs OnDisable, which destroys the balloon and stops the master sprite animation that OnEnable
 * starts, so hiding the screen also removes its balloon.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuestScreen : MonoBehaviour
{
	/// <summary>
	/// Balloon instance spawned in OnEnable and destroyed in OnDisable; its prefab and component
	/// type depend on who tells the story.
	/// </summary>
	GameObject chatBaloon;

	public UILabel dynamicDescriptionLabel;
	public UILabel titleLabel;

	public GameObject closeBtn;
	public GameObject completedBtn;
	public GameObject travelBtn;
	public GameObject battleBtn;
	public GameObject dungeonBtn;
	public GameObject abandonBtn;
	public GameObject restartBtn;

	void OnEnable()
	{
		Quest quest = GameManager.Instance.currentQuest;

		// A pending alert is left to the quest's own UpdateQuestState instead of this dialog,
		// except in Restart state, which has to reach the restart branch further down.
		if(quest.questAlert && quest.questState != QuestState.Restart)
		{
			this.gameObject.SetActiveRecursively(false);
			quest.UpdateQuestState();
			return;
		}

		// A completed quest whose delivery place is the current place is handed in here without
		// the dialog ever showing.
		if(quest.questState == QuestState.Completed && quest.deliveryPlace.placeName == GameLibrary.Instance.GetCurrentPlace().placeName)
		{
			this.gameObject.SetActiveRecursively(false);
			quest.QuestCompleteAndDelivered();
			quest.UpdateQuestState();
			return;
		}

		// The master speaks through the plain balloon with no target or player index; any other
		// speaker name is also used as the sprite name for the NPC portrait.
		if(quest.StorySpeaker == "Master")
		{
			chatBaloon = (GameObject)Instantiate(MediaLibrary.Instance.panelChatBaloon);
			ChatBaloon balloon = chatBaloon.GetComponent<ChatBaloon>();
			balloon.textLabel.text = quest.Story;
			balloon.showNextButton = false;
			balloon.target = Vector3.zero;
			balloon.playerIndex = -1;
		}
		else
		{
			chatBaloon = (GameObject)Instantiate(MediaLibrary.Instance.panelChatBaloonNPCLeft);
			ChatBaloonNPC balloon = chatBaloon.GetComponent<ChatBaloonNPC>();
			balloon.textLabel.text = quest.Story;
			balloon.sprite.spriteName = quest.StorySpeaker;
			balloon.sprite.MakePixelPerfect();
			balloon.showNextButton = false;
		}
		// Parented under the screen root with its local position reset and unit scale, so the
		// prefab's own transform does not shift it.
		chatBaloon.transform.parent = ScreenHelper.Instance.transform;
		chatBaloon.transform.localPosition = Vector3.zero;
		chatBaloon.transform.localScale = Vector3.one;

		titleLabel.text = quest.questName;

		// All buttons start hidden; each state branch below turns on just its own set.
		travelBtn.SetActiveRecursively(false);
		battleBtn.SetActiveRecursively(false);
		completedBtn.SetActiveRecursively(false);
		closeBtn.SetActiveRecursively(false);
		abandonBtn.SetActiveRecursively(false);
		restartBtn.SetActiveRecursively(false);
		dungeonBtn.SetActiveRecursively(false);

		// Delivered: completion is recorded, then either the follow-up takes over or the rewards
		// are shown; both end with the quests saved and a return that skips the abandon checks and
		// sprite animation.
		if (quest.questState == QuestState.Delivered)
		{	
			GameManager.Instance.AddQuestCompleted(quest.name);
			if(quest.followUp != null)
			{
				GameManager.Instance.currentQuest = null;

				// The follow-up is a prefab reference, so a fresh copy is instantiated and given
				// the prefab's name, since Instantiate appends a clone suffix and quests are
				// matched by name (AddQuestCompleted, the initial-quest check).
				Quest followUp = ((GameObject)Instantiate(quest.followUp.gameObject)).GetComponent<Quest>();
				followUp.name = quest.followUp.name;
				GameManager.Instance.currentQuest = followUp;
				Destroy(quest.gameObject);
				
				gameObject.SetActiveRecursively(false);
				// Startup is called only after currentQuest points at the copy and the old quest
				// object is destroyed.
				followUp.Startup();
			}
			else
			{
				List<Item> items = new List<Item>();

				// A fixed prize item skips the random drops entirely.
				if(quest.prizeItem)
				{
					GameManager.Instance.AddItemToStash(quest.prizeItem);
					items.Add(quest.prizeItem);
				}
				else
				{
					// One roll serves both chances, so the drops are nested: with
					// increaseChanceEquip 0.3 and increaseChanceItem 0.6, a roll of 0.4 gives only
					// a usable item, 0.2 gives both and 0.7 gives none.
					float rnd = UnityEngine.Random.Range(0.0f, 1.0f);

					DLC_Campaign dlcEnables = GameManager.Instance.GetCurrentPlaceDlcId();

					if(rnd < quest.increaseChanceEquip)
					{
						items.Add(GameManager.Instance.RandomPrizeItem(ItemType.Equipment, dlcEnables));					
					}

					if(rnd < quest.increaseChanceItem)
					{
						items.Add(GameManager.Instance.RandomPrizeItem(ItemType.Usable, dlcEnables));
					}
				}

				int questExp = quest.experienceGained;
				int questGold = quest.goldGained;

				// A follow-up pays out the whole chain: 100 exp here plus 50 and 20 from two
				// earlier quests shows 170, and gold is summed the same way.
				if(quest.isFollowUp)
				{
					//PEGA OS PREVIOUS E ACUMULA NO AUX
					Quest aux = quest.previousQuest;
					while(aux != null)
					{
						questExp += aux.experienceGained;
						questGold += aux.goldGained;
						aux = aux.previousQuest;
					}
				}

				ScreenHelper.Instance.GetScreen("Panel-QuestDone").GetComponent<QuestDoneScreen>().SetScreen(questExp.ToString(), quest.storyEnd, questGold.ToString(), items);
				// An empty teleportWin keeps the player where they are; otherwise the place is
				// switched only if it differs.
				if(quest.teleportWin.Length > 0 && quest.teleportWin != GameManager.Instance.place)
				{
					GameManager.Instance.place = quest.teleportWin;
				}
				gameObject.SetActiveRecursively(false);
			}

				
			SaveManager.Instance.SaveQuests();			
			return;
		}
		else if (quest.questState == QuestState.Failed)
		{
			// The completed button is relabelled Close here, so its Complete handler is what deals
			// with the failed quest.
			dynamicDescriptionLabel.text = Language.Get("Quest_Description_Failed", "Interface");
			completedBtn.SetActiveRecursively(true);
			completedBtn.GetComponentInChildren<UILabel>().text = "Close";
		}
		else if (quest.questState == QuestState.Completed && quest.deliveryPlace.placeName != GameLibrary.Instance.GetCurrentPlace().placeName)
		{
			// Completed away from the delivery place (the at-place case returned earlier): only
			// close, abandon and travel are offered.
			dynamicDescriptionLabel.text = Language.Get("Quest_Description_Deliver", "Interface").Replace("[place]", "[00CC00]" + quest.deliveryPlace.placeName + "[000000]");
			closeBtn.SetActiveRecursively(true);	
			abandonBtn.SetActiveRecursively(true);
			travelBtn.SetActiveRecursively(true);
			GameManager.Instance.AddPlaceVisited(quest.deliveryPlace.name);
		}
		else if (quest.questState == QuestState.Started && quest.where.placeName != GameLibrary.Instance.GetCurrentPlace().placeName)
		{
			dynamicDescriptionLabel.text = Language.Get("Quest_Description_Travel", "Interface").Replace("[place]", "[00CC00]" + quest.where.placeName + "[000000]");
			
			closeBtn.SetActiveRecursively(true);			
			abandonBtn.SetActiveRecursively(true);
			travelBtn.SetActiveRecursively(true);
			GameManager.Instance.AddPlaceVisited(quest.where.name);
		}
		else if (quest.hasMonster && quest.questState == QuestState.Started)
		{
			// Remaining kills are howMany minus currentHowMany, e.g. 5 and 2 show 3; the count and
			// name are wrapped in bracketed tags before replacing the placeholders.
			string text = Language.Get("Quest_Description_Battle", "Interface").Replace("[X]", "[00CC00]" + (quest.howMany - quest.currentHowMany) + "[000000]");
			text = text.Replace("[monster]", "[00CC00]" + quest.monster.charName + "[000000]");
			dynamicDescriptionLabel.text = text;
			
			closeBtn.SetActiveRecursively(true);			
			abandonBtn.SetActiveRecursively(true);

			// The dungeon button appears only when the place object is a Maze or a Dungeon, the
			// two types Dungeon() can open a panel for.
			if(GameManager.Instance.placeGO as Maze != null)
			{
				dungeonBtn.SetActiveRecursively(true);
			}	
			else if(GameManager.Instance.placeGO as Dungeon != null)
			{
				dungeonBtn.SetActiveRecursively(true);
			}	

			if(GameLibrary.Instance.GetCurrentPlace().elements.canBattle)
			{
				battleBtn.SetActiveRecursively(true);
			}		
		}
		else if (quest.hasItem && quest.questState == QuestState.Started)
		{
			int value = (quest.howMany - quest.currentHowMany);
			string text = Language.Get("Quest_Description_Collect", "Interface").Replace("[X]", "[00CC00]" + value + "[000000]");
			text = text.Replace("[item]", "[00CC00]" + quest.item.itemName + "[000000]");
			dynamicDescriptionLabel.text = text;
			
			// Nothing left to collect: the screen closes right away even though the text was
			// already set.
			if(value < 1)
			{
				gameObject.SetActiveRecursively(false);
				return;
			}

			closeBtn.SetActiveRecursively(true);			
			abandonBtn.SetActiveRecursively(true);

			if(GameManager.Instance.placeGO as Maze != null)
			{
				dungeonBtn.SetActiveRecursively(true);
			}	
			else if(GameManager.Instance.placeGO as Dungeon != null)
			{
				dungeonBtn.SetActiveRecursively(true);
			}	

			if(GameLibrary.Instance.GetCurrentPlace().elements.canBattle)
			{
				battleBtn.SetActiveRecursively(true);
			}						
		}
		else if (quest.questState == QuestState.Restart)
		{
			dynamicDescriptionLabel.text = Language.Get("Quest_Description_Restart", "Interface");
			
			closeBtn.SetActiveRecursively(true);			
			abandonBtn.SetActiveRecursively(true);
			restartBtn.SetActiveRecursively(true);
		}
		else
		{
			// Any other state, such as Started at the quest's place with neither monster nor item,
			// is passed to the quest as an arrival at the current place instead of showing the
			// dialog.
			quest.ArrivingAt(GameManager.Instance.place);
			Close();
			return;
		}

		// Abandon is withheld for the campaign's first quest and wherever travel is forbidden;
		// these checks run after the branches so they override them.
		if(GameManager.Instance.currentCampaign.initialQuest.name == quest.name)
		{
			abandonBtn.SetActiveRecursively(false);
		}

		if(!GameLibrary.Instance.GetCurrentPlace().elements.canTravel)
		{
			abandonBtn.SetActiveRecursively(false);
		}		

		MasterManager.Instance.AnimateMasterSprite(true);
	}

	void Close()
	{
		gameObject.SetActiveRecursively(false);
	}
	
	void Complete()
	{
		// Delivered quests are left as they are; otherwise a standalone quest is discarded, while
		// a follow-up moves to Restart so the next OnEnable reaches the restart branch.
		Quest quest = GameManager.Instance.currentQuest;
		
		if(quest.questState != QuestState.Delivered)
		{
			if(!quest.isFollowUp)
			{
				GameManager.Instance.currentQuest = null;
				Destroy(quest.gameObject);
			}
			else
			{
				quest.questState = QuestState.Restart;
			}
		}	
		
		SaveManager.Instance.SaveQuests();
		gameObject.SetActiveRecursively(false);
	}

	void Travel()
	{
		// A quest place hidden from the map is jumped to directly by name; otherwise, including
		// when there is no current quest, the map panel opens.
		if(GameManager.Instance.currentQuest != null && !GameManager.Instance.currentQuest.where.showOnMap)
		{
			GameManager.Instance.place = GameManager.Instance.currentQuest.wherePlaceName;
			gameObject.SetActiveRecursively(false);
		}
		else
		{
			ScreenHelper.Instance.GetScreen("Panel-Map").SetActiveRecursively(true);
			gameObject.SetActiveRecursively(false);
		}	
	}

	void Battle()
	{
		ScreenHelper.Instance.GetScreen("Panel-Battle").SetActiveRecursively(true);
		gameObject.SetActiveRecursively(false);
	}

	void Dungeon()
	{
		if(GameManager.Instance.placeGO as Maze != null)
		{
			ScreenHelper.Instance.GetScreen("Panel-Maze").SetActiveRecursively(true);
		}
		else if(GameManager.Instance.placeGO as Dungeon != null)
		{
			ScreenHelper.Instance.GetScreen("Panel-Dungeon").SetActiveRecursively(true);
		}		
		gameObject.SetActiveRecursively(false);
	}
	
	void Restart()
	{
		// Reuses the current quest object rather than instantiating a new one.
		GameManager.Instance.currentQuest.Startup();
		gameObject.SetActiveRecursively(false);
	}
	
	void Abandon()
	{
		// The question names MasterManager's object and its AbandonQuest method as the target,
		// with an empty cancel name, and this screen hides at once instead of waiting for the
		// answer.
		Helper.Question(
			Language.Get("QuestDone_Abandon_Confirm_Title", "Interface"), 
			Language.Get("QuestDone_Abandon_Confirm", "Interface") + " [11AA00]" + GameManager.Instance.currentQuest.questName + " [000000]?",
			MasterManager.Instance.gameObject, 
			"AbandonQuest",
			string.Empty);
		gameObject.SetActiveRecursively(false);
	}

	void OnDisable()
	{
		MasterManager.Instance.AnimateMasterSprite(false);

		if(chatBaloon != null)
		{
			Destroy(chatBaloon);
		}
	}
}
