/*
 * Manages the mining spots in the current place and saves which ones are shown under the current
 * save game. When the place changes, Update waits 1.5 s and then runs UpdateSpots. UpdateSpots
 * loads the saved states and may reveal more spots at random. Mine runs MineRoutine, which plays
 * effects, makes a dice roll, and on success adds a Grindstone to the stash. The spot is then
 * hidden and the states saved again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Mining : MonoBehaviour
{
	string placeName;
	/// <summary>
	/// Place name seen before the latest change, so UpdateSpots can tell where the player came
	/// from.
	/// </summary>
	string lastPlaceName;

	public List<GameObject> miningSpots;
	public List<ParticleSystem> particles;
	
	private void Update()
	{
		if (GameManager.Instance.menuScreen)
		{
			// While the menu screen flag is set, every spot is hidden again each frame.
			miningSpots.ForEach(delegate(GameObject obj) {
				obj.SetActiveRecursively(false);
			});
		}
		
		if (GameManager.Instance.place != placeName)
		{
			lastPlaceName = placeName;
			placeName = GameManager.Instance.place;
			
			// The 1.5 s delay is how long the refresh waits after each place change.
			Invoke("UpdateSpots", 1.5f);
		}
		
		particles.ForEach(delegate(ParticleSystem obj) {
			obj.enableEmission = MasterManager.Instance.isAvailable;
		});
	}
	
	void UpdateSpots()
	{
		miningSpots.ForEach(delegate(GameObject obj) {
			obj.SetActiveRecursively(false);
		});
		
		Place place = GameLibrary.Instance.GetCurrentPlace();
		
		if (place.elements.haveMiningSpots)
		{
			LoadMiningSpots();
			
			// No new spots appear when arriving from Place_Room. Otherwise, if at least 4 spots
			// are hidden, 1 to 4 of them are revealed at random, since the int Range excludes its
			// upper bound.
			if (lastPlaceName != "Place_Room")
			{
				List<GameObject> notActives = miningSpots.FindAll(delegate(GameObject obj) {
					return !obj.active;
				});
				
				
				
				if (notActives.Count >= 4)
				{
					int count = UnityEngine.Random.Range(1, 5);
					for (int i = 0; i < count; i++)
					{				
						int rndIdx = UnityEngine.Random.Range(0, notActives.Count);
						
						notActives[rndIdx].SetActiveRecursively(true);
						notActives[rndIdx].GetComponent<TweenColor>().enabled = true;
						notActives[rndIdx].GetComponent<UISpriteAnimation>().enabled = false;
						// Resets the sprite to the first frame, the animation prefix plus "-1",
						// with the animation turned off.
						notActives[rndIdx].GetComponent<UISprite>().spriteName = notActives[rndIdx].GetComponent<UISpriteAnimation>().namePrefix + "-1";
						notActives[rndIdx].GetComponent<UISprite>().MakePixelPerfect();
						
						notActives.RemoveAt(rndIdx);
					}
				}
			}
		}
		
		SaveSpots();
	}
	
	private void Mine(int index)
	{
		if (MasterManager.Instance.isAvailable)
		{
			StartCoroutine(MineRoutine(index));
		}
	}
	
	IEnumerator MineRoutine(int index)
	{
		StartCoroutine(AnimateSound("effect_blacksmith", miningSpots[index]));
		miningSpots[index].GetComponent<GUIButton>().enabled = false;
		StartCoroutine(Hide(miningSpots[index].GetComponent<UISpriteAnimation>()));
		
		// A base roll from 1 to 20 plus a rounded share of 20 from extraMiningChance. A chance of
		// 0.25 adds 5, so any base roll of 1 or more passes 6 before the SP bonus.
		int roll = UnityEngine.Random.Range(1, 21);
		roll += Mathf.RoundToInt(20 * GameManager.Instance.extraMiningChance);
		
		yield return StartCoroutine(Helper.RollDice(roll, 6, Helper.SPBonus()));
			
		roll += Helper.SPBonus();
		
		miningSpots[index].GetComponent<GUIButton>().enabled = true;
		// The mined spot is hidden and then saved as "0" below, so it stays gone when the place is
		// loaded again.
		miningSpots[index].SetActiveRecursively(false);
		
		if (roll >= 6)
		{
			KoPPAchievement.report("knightspp.achievement.mining1");
			KoPPAchievement.report("knightspp.achievement.mining10");
				
			GameManager.Instance.AddItemToStash(GameLibrary.Instance.GetItem("Grindstone"));
			ChatManager.Instance.RandomChat(ChatCategory.MiningSuccess, 1);
		}
		else
		{
			ChatManager.Instance.RandomChat(ChatCategory.MiningFailure, 1);
		}
		
		SaveSpots();
	}
	
	IEnumerator Hide(UISpriteAnimation uisa)
	{
		yield return new  WaitForSeconds(2);
		
		uisa.enabled = true;
	}
	
	IEnumerator AnimateSound(string name, GameObject go)
	{
		for (int i = 0; i < 3; i++)
		{
			iTween.PunchScale(go, go.transform.localScale * 0.3f, 0.4f);
			MediaLibrary.Instance.PlayAudio(name);
			
			yield return new WaitForSeconds(0.8f);
		}
	}
	
	void SaveSpots()
	{
		int i = 0;
		
		foreach (GameObject obj in miningSpots)
		{
			// Key is save game + "mining_" + place + "_spot_" + list index. The same index order
			// is needed in LoadMiningSpots.
			Crypt.Instance.setPlayerPrefs(GameManager.Instance.currentSavedGame + "mining_" + placeName + "_spot_" + i, (obj.active ? "1" : "0"));
			
			i++;
		}
	}
	
	void LoadMiningSpots()
	{
		int i = 0;
		
		foreach (GameObject obj in miningSpots)
		{
			obj.SetActiveRecursively(Crypt.Instance.getPlayerPrefs(GameManager.Instance.currentSavedGame + "mining_" + placeName + "_spot_" + i) == "1");
			
			i++;
		}
	}
}
