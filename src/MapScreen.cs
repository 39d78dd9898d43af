using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The travel map: the places near the current one that the map shows, each with its level and
/// travel price; Travel(i) pays and moves the party there.
/// </summary>
public class MapScreen : MonoBehaviour {
	public UILabel currentPlaceLabel;
	public Transform nest;
	// One place icon: a GUIButton, a UISprite for the icon and a UILabel (on it or its children).
	public GameObject placePrefab;
	// Days one trip adds to the campaign's duration.
	public int travelDays = 1;

	List<Place> shownPlaces = new List<Place>();

	void OnEnable() {
		foreach (Transform t in nest.GetComponentsInChildren<Transform>()) {
			if (t != nest) Destroy(t.gameObject);
		}

		Place here = GameLibrary.Instance.GetCurrentPlace();
		currentPlaceLabel.text = here.placeName;
		shownPlaces = here.GetNearbyPlaces().FindAll(IsShown);

		for (int i = 0; i < shownPlaces.Count; ++i) {
			Place p = shownPlaces[i];
			GameObject icon = (GameObject)Instantiate(placePrefab);
			icon.transform.parent = nest;
			icon.transform.localPosition = new Vector3(p.position.x, p.position.y, -1);
			icon.transform.localScale = Vector3.one;
			icon.SetActiveRecursively(true);
			icon.GetComponentInChildren<UISprite>().spriteName = p.icon;
			icon.GetComponentInChildren<UILabel>().text = p.placeName + "\nLv." + p.Level + " [F0D209]&[000000]" + Helper.NumberToHuman(p.TravelPrice);
			GUIButton button = icon.GetComponentInChildren<GUIButton>();
			button.target = gameObject.name;
			button.callback = "Travel";
			button.value = i;
		}
	}

	/// <summary>
	/// Shown: marked for the map, its DLC owned, visited when it asks for a visit, and its quest
	/// completed when it asks for one.
	/// </summary>
	bool IsShown(Place p) {
		return p.showOnMap
			&& DLCManager.IsOwned(p.dlcRequiredToAccess)
			&& (!p.showOnlyAfterVisit || GameManager.Instance.IsPlaceVisited(p.name))
			&& (p.showOnlyAfterQuestDone == null || GameManager.Instance.IsQuestCompleted(p.showOnlyAfterQuestDone.name));
	}

	void Travel(int index) {
		if (index < 0 || index >= shownPlaces.Count) return;
		Place p = shownPlaces[index];
		if (!GameManager.Instance.SpendGold(p.TravelPrice)) {
			Helper.AlertGetMoreGold(Language.Get("OutOfGold", "Interface"), Language.Get("Map_OutOfGold", "Interface"));
			return;
		}
		GameManager.Instance.campaignDuration += travelDays;
		gameObject.SetActiveRecursively(false);
		GameManager.Instance.place = (p.actuallyMoveTo != null ? p.actuallyMoveTo : p).name;
	}

	void Close() {
		gameObject.SetActiveRecursively(false);
	}
}
