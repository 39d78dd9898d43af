using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Reward screen of a delivered quest: shows the story's end, experience, gold and prize items, and
/// gives the experience and gold. Closing it after the campaign's end quest opens the campaign end.
/// </summary>
public class QuestDoneScreen : MonoBehaviour {
	public UILabel storyLabel;
	public UILabel experienceLabel;
	public UILabel goldLabel;
	public UILabel itemsLabel;
	public List<UISprite> itemSprites;

	bool campaignEnded;

	/// <summary>
	/// The prize items are already in the stash. Every party member gets the whole experience.
	/// </summary>
	public void SetScreen(string experience, string storyEnd, string gold, List<Item> items) {
		int exp = int.Parse(experience);
		int coins = int.Parse(gold);

		storyLabel.text = storyEnd;
		experienceLabel.text = experience;
		goldLabel.text = "[F0D209]&[000000]" + Helper.NumberToHuman(coins);

		List<Item> prizes = items.FindAll(obj => obj != null);
		itemsLabel.text = string.Empty;
		foreach (Item i in prizes) {
			itemsLabel.text += (itemsLabel.text.Length > 0 ? "\n" : string.Empty) + i.itemName;
		}

		gameObject.SetActiveRecursively(true);
		for (int i = 0; i < itemSprites.Count; ++i) {
			itemSprites[i].gameObject.SetActiveRecursively(i < prizes.Count);
			if (i < prizes.Count) {
				itemSprites[i].spriteName = prizes[i].Image;
				itemSprites[i].MakePixelPerfect();
			}
		}

		foreach (Character c in GameManager.Instance.players.Values) {
			c.experienceTarget += exp;
		}
		GameManager.Instance.GainGold(coins, true);
		SaveManager.Instance.SaveCharacters();

		// The delivered quest is over: it stops being the current one.
		Quest quest = GameManager.Instance.currentQuest;
		Quest endQuest = GameManager.Instance.currentCampaign.endQuest;
		campaignEnded = quest != null && endQuest != null && quest.name == endQuest.name;
		if (quest != null && quest.questState == QuestState.Delivered) {
			GameManager.Instance.currentQuest = null;
			Destroy(quest.gameObject);
		}
	}

	void Close() {
		gameObject.SetActiveRecursively(false);
		if (campaignEnded) {
			campaignEnded = false;
			ScreenHelper.Instance.GetScreen("Panel-CampaignComplete").SetActiveRecursively(true);
		}
	}
}
