/*
 * Swaps the scene background when the current place changes. FixedUpdate compares the place's
 * background name (the room while the menu screen is up) with the static lastPlace. On a change it
 * records a first visit and starts ChangeBackground, which covers the screen with fade tiles,
 * replaces the background from Resources and then removes the tiles. MasterManager.isAvailable is
 * false for the whole swap.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class DrawBackground : MonoBehaviour {
	public GameObject currBackground;
	public GameObject fadeSprite;
	
	private float timer;
	
	public static string lastPlace;
	
	// Use this for initialization
	void Start () {
		// Start treats the room as already shown, so while the menu is up no swap is triggered.
		lastPlace = "place_room";
		
		currBackground = ScreenHelper.Instance.GetScreen("Panel-Background").transform.FindChild("Background_Room").gameObject;
		
		Transform bg = currBackground.transform.FindChild("bg");
		if (bg != null) {
			UISprite uis = bg.GetComponent<UISprite>();
			uis.MakePixelPerfect();
			bg.localScale = currBackground.transform.FindChild("bg").transform.localScale * 3;
			uis.material.mainTexture.filterMode = FilterMode.Point;
		}
	}
	
	void FixedUpdate () {
		string place = (GameManager.Instance.menuScreen) ? "place_room" : GameLibrary.Instance.GetPlace(GameManager.Instance.place).backgroundImage;
		if (lastPlace != place) {
			lastPlace = place;
			
			// A PlayerPrefs key per place marks it as visited, and the achievement is reported on
			// each first visit.
			if (!PlayerPrefs.HasKey(place)) {
				PlayerPrefs.SetInt(place, 1);
				KoPPAchievement.report("knightspp.achievement.allmaps");
			}
			
			StartCoroutine(ChangeBackground());
		}
	}
	
	IEnumerator ChangeBackground() {
		MasterManager.Instance.isAvailable = false;

		if (!GameManager.Instance.menuScreen) {
			MediaLibrary.Instance.PlayMusicFromPlace();
		}

		Queue<GameObject> fadeSprites = new Queue<GameObject>();
		
		Vector3 offset = new Vector3(-384,  325f, 0);
		// Wide screens use 10 columns of 96 pixel tiles, 70 tiles in all; narrow screens use 5
		// columns and 35 tiles.
		int amount = 70;
		if (((float)Screen.width / Screen.height) <= 1.2f) {
			// screen pequeña
			offset = new Vector3(-192,  325f, 0);
			amount = 35;
		}
		for (int i = 0; i < amount; ++i) {
			// Tile i goes to column i % 10 and row i / 10 on a 96 grid, and the 101 scale makes
			// neighbours overlap by 5. Example: i = 23 gives (288, -192), which becomes (-96, 133)
			// after adding the offset.
			Vector3 position = new Vector3(96 * (i % 10), -96 * Mathf.FloorToInt(i / 10.0f), -6.8f) + offset;
			
			if (((float)Screen.width / Screen.height) <= 1.2f) {
				position = new Vector3(96 * (i % 5), -96 * Mathf.FloorToInt(i / 5.0f), -6.8f) + offset;
			}
			
			GameObject go = (GameObject)GameObject.Instantiate(fadeSprite, Vector3.zero, transform.rotation);
			go.transform.parent = transform;
			go.transform.localPosition = position;
			go.transform.localScale = new Vector3(101, 101, 1);
			
			fadeSprites.Enqueue(go);
			
			// WaitForSeconds waits at least one frame, so tiles appear about one per frame.
			yield return new WaitForSeconds(0.009f);
		}
		
		GameManager.Instance.SendMessage("ShowHideRoomGoodies");
		
		GameObject.Destroy(currBackground);
		// The new background comes from the current place and is set up like the one in Start: its
		// bg child is scaled by 3 with point filtering.
		currBackground = (GameObject)Instantiate(Resources.Load("Backgrounds/" + GameLibrary.Instance.GetCurrentPlace().backgroundImage, typeof(GameObject)));
		currBackground.transform.parent = ScreenHelper.Instance.GetScreen("Panel-Background").transform;
		currBackground.transform.localScale = Vector3.one;
		currBackground.transform.localPosition = new Vector3(0f, -35f, 10);
		Transform bg = currBackground.transform.FindChild("bg");
		if (bg != null) {
			UISprite uis = bg.GetComponent<UISprite>();
			uis.MakePixelPerfect();
			bg.localScale = currBackground.transform.FindChild("bg").transform.localScale * 3;
			uis.material.mainTexture.filterMode = FilterMode.Point;
		}
		
		Resources.UnloadUnusedAssets();
		
		// Tiles are removed in the order they were added.
		for (int i = 0; i < amount; ++i) {
			Destroy(fadeSprites.Dequeue());
			yield return new WaitForSeconds(0.009f);
		}
		
		MasterManager.Instance.isAvailable = true;
	}
}
