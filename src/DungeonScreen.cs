/*
 * Shows the current dungeon's map and lets the player move between rooms. OnEnable rebuilds one
 * clickable icon per room, each wired to ChooseRoom with its index, and places the arrow on the
 * current room. ChooseRoom checks the move, calls GoToRoom and closes the screen after a second.
 * After a move, isAvailable blocks further moves and Exit until the next enable.
 */
using UnityEngine;

public class DungeonScreen : MonoBehaviour {
	public UILabel dungeonName;

	public Transform topLeft;
	public Transform bottomRight;
	public Transform nest;
	public Transform currRoomArrow;
	public GameObject foundKeyGo;
	
	public UISprite dungeonMap;
	public GameObject mapIconPrefab;
	
	private Dungeon currPlace;
	private bool isAvailable;
	
	void OnEnable() {
		isAvailable = true;
		currPlace = GameLibrary.Instance.GetCurrentPlace().GetComponent<Dungeon>();
		dungeonName.text = currPlace.placeName;
		dungeonMap.spriteName = currPlace.dungeonMap;
		
		// iterar sobre todos los hijos del nest y destruir todos los iconos de mapa
		foreach (Transform t in nest.GetComponentsInChildren<Transform>()) {
			// GetComponentsInChildren also returns the nest itself, which must stay. Destroy takes
			// effect at frame end, so the loop is not disturbed.
			if (t != nest) {
				GameObject.Destroy(t.gameObject);
			}
		}
		
		int index = 0;
		foreach (DungeonRoom dRoom in currPlace.rooms) {
			GameObject mapIcon = (GameObject)GameObject.Instantiate(mapIconPrefab, Vector3.zero, Quaternion.identity);
			mapIcon.transform.parent = nest;
			// positionOnMap runs from 0 to 1 between the topLeft and bottomRight markers. With
			// those at (-100, 100) and (100, -100), (0.5, 0.25) gives (0, 50).
			mapIcon.transform.localPosition = new Vector3(
				Mathf.Lerp(topLeft.localPosition.x, bottomRight.localPosition.x, dRoom.positionOnMap.x),
				Mathf.Lerp(topLeft.localPosition.y, bottomRight.localPosition.y, dRoom.positionOnMap.y),
				-1
			);
			mapIcon.transform.localScale = Vector3.one;
			
			GameObject mapIconSprite = mapIcon.transform.FindChild("icon").gameObject;
			// Icon priority: the key room once the key is found, then boss, store (roomType 5),
			// known (roomType above 0), and unknown.
			mapIconSprite.GetComponent<UISprite>().spriteName = 
				(dRoom.isKey && currPlace.foundKey) ? "icon-key" : 
				(dRoom.bossName.Length > 0) ? "icon-boss" : 
				(dRoom.roomType == 5) ? "icon-store" :
				(dRoom.roomType > 0) ? "icon-known" : "icon-unknown";
			mapIconSprite.GetComponent<UISprite>().MakePixelPerfect();
			mapIconSprite.transform.localScale *= 3;
			mapIconSprite.GetComponent<GUIButton>().target = this.gameObject.name;
			mapIconSprite.GetComponent<GUIButton>().callback = "ChooseRoom";
			mapIconSprite.GetComponent<GUIButton>().value = index;
			
			GameObject.Destroy(mapIcon.transform.FindChild("star").gameObject);
			
			// Rooms that are known or have a known neighbour are drawn opaque; the rest are half
			// transparent.
			if (dRoom.roomType > 0 || dRoom.nearbyRooms.Exists((i => currPlace.rooms[i].roomType > 0))) {
				mapIconSprite.GetComponent<UISprite>().color = Color.white;
			} else {
				Color c = mapIconSprite.GetComponent<UISprite>().color;
				c.a = 0.5f;
				mapIconSprite.GetComponent<UISprite>().color = c;
			}
			
			index++;
		}
		
		foundKeyGo.SetActiveRecursively(currPlace.foundKey);
		UpdateCurrentPosMarker();
	}
	
	void UpdateCurrentPosMarker() {
		// The arrow sits 22 units above the current room's icon position.
		currRoomArrow.localPosition = Vector3.up * 22 + new Vector3(
			Mathf.Lerp(topLeft.localPosition.x, bottomRight.localPosition.x, currPlace.currentRoom.positionOnMap.x),
			Mathf.Lerp(topLeft.localPosition.y, bottomRight.localPosition.y, currPlace.currentRoom.positionOnMap.y),
			-1
		);
	}
	
	void ChooseRoom(int id) {
		if (!isAvailable) return;
		if (id == currPlace.roomIndex) return;
		// Boss rooms refuse entry until the key is found.
		if (currPlace.rooms[id].bossName.Length > 0 && !currPlace.foundKey) {
			Helper.Alert("Key", "You need to find the key, before entering the boss lair.");
			return;
		}
		
		// no avanza a otro cuarto no conocido o que no pueda ver desde el actual
		if (currPlace.rooms[id].roomType == 0 && !(currPlace.rooms[id].nearbyRooms.Exists((i => currPlace.rooms[i].roomType > 0)))) return;
		
		currPlace.GoToRoom(id);
		isAvailable = false;
		UpdateCurrentPosMarker();
		Invoke("Close", 1);
	}
	
	void OnDisable() {
	}
	
	void Close () {
		gameObject.SetActiveRecursively(false);
	}
	
	void Exit() {
		if (isAvailable) {
			currPlace.Exit();
			gameObject.SetActiveRecursively(false);
		}
	}
}
