/*
 * Controls the per-player options panel: it keeps the selected player index, opens one tab at a
 * time, and is reachable through a static Instance set in Awake. Indices below Helper.Chairs
 * address seated players and larger ones the tavern, as PlayerSheet reads them. Close backs out in
 * two steps, first closing an open tab and then the whole panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerOptions : MonoBehaviour {
	
	static PlayerOptions _instance;
	
	public int playerSelected = 0;
	public int tabIndex = 0;
	public List<GameObject> tabs;
	public GameObject mainScreen;
	
	public GameObject stashBtn;
	public GameObject useItemBtn;
	
	/// <summary>
	/// Set in Awake, so it is null until this object has woken.
	/// </summary>
	public static PlayerOptions Instance {
		get {
			return _instance;
		}
	}
	
	void Awake() {
		_instance = this;
	}
	
	/// <summary>
	/// Prefers a seated player under playerSelected; otherwise, while the tavern panel is open, it
	/// takes the tavern player at that panel's curr index; failing both, it returns null.
	/// </summary>
	public Character playerSelectedGO {
		get {
			Character character = null;
			if (GameManager.Instance.players.ContainsKey(playerSelected)) {
				character = GameManager.Instance.players[playerSelected];
			} else if (ScreenHelper.Instance.GetScreen("Panel-Tavern").activeSelf) {
				character = GameManager.Instance.tavernPlayers[ScreenHelper.Instance.GetScreen("Panel-Tavern").GetComponent<TavernScreen>().curr];
			}
			return character;
		}
	}
	
	void OnEnable() {
		tabIndex = -1;
		mainScreen.SetActiveRecursively(true);
		// With no item usable outside battle, the use-item button turns half transparent and its
		// collider is disabled, so it cannot be pressed.
		if (GameManager.Instance.NumberOfUsableItemsOutsideBattle() <= 0) {
			useItemBtn.transform.Find("Sprite").GetComponent<UISprite>().color = new Color(1,1,1,0.5f);
			useItemBtn.GetComponentInChildren<Collider>().enabled = false;
		} else {
			useItemBtn.transform.Find("Sprite").GetComponent<UISprite>().color = new Color(1,1,1,1);
			useItemBtn.GetComponentInChildren<Collider>().enabled = true;
		}
		stashBtn.SetActiveRecursively(!MasterManager.Instance.battleMode);
		useItemBtn.SetActiveRecursively(!MasterManager.Instance.battleMode);
		// Only seated players have their level-up notice cleared on opening.
		if (playerSelected < Helper.Chairs) {
			GameManager.Instance.players[playerSelected].levelUpNotice = false;
		}
	}
	
	void CloseAll() {
		foreach (GameObject screen in tabs) {
			screen.SetActiveRecursively(false); 
		}
	}
	
	void Update() {
		// A tab closed by something else (its own Close): OpenTab on the same index clears tabIndex,
		// so the tab's button opens it again.
		if (tabIndex != -1 && !tabs[tabIndex].active) {
			OpenTab(tabIndex);
		}
	}
	
	/// <summary>
	/// Works as a toggle: opening the tab that is already open closes all tabs and sets tabIndex to
	/// -1.
	/// </summary>
	public void OpenTab(int index) {
		CloseAll();
		if (tabIndex != index) {
			tabIndex = index;
			tabs[tabIndex].SetActiveRecursively(true);
		} else {
			tabIndex = -1;
		}
	}
	
	public void NextPlayer() {
		playerSelected = Helper.GetNextPlayer(playerSelected, true);
		// Passing 0 makes the sheet reselect the passive skill slot for the new player.
		ScreenHelper.Instance.GetScreen("Panel-PlayerSheet").SendMessage("UpdateStats", 0);
		GameManager.Instance.players[playerSelected].levelUpNotice = false;
	}
	
	public void PreviousPlayer() {
		playerSelected = Helper.GetNextPlayer(playerSelected, false);
		ScreenHelper.Instance.GetScreen("Panel-PlayerSheet").SendMessage("UpdateStats", 0);
		GameManager.Instance.players[playerSelected].levelUpNotice = false;
	}
		
	public void Close() {
		CloseAll();
		if (tabIndex == -1) {
			mainScreen.SetActiveRecursively(false);
			gameObject.SetActiveRecursively(false);
		} else {
			tabIndex = -1;
		}
	}
}
