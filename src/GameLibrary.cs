/*
 * Resolves names to game content: items, monsters, places, player types, classes, quests and
 * skills. Awake stores the instance and sorts items and goodies by price and monsters by level. It
 * also builds name-keyed dictionaries for items and monsters. Lookups for items, monsters, places,
 * player types and classes log an error and return a default or random entry instead of null.
 * Place, quest and achievement lookups read GameManager's current campaign.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

/*
 * BRAIN OF THE GAME
 * Contains all core methods, lists and references
 */
 public class GameLibrary : MonoBehaviour {

	/*
	 * OBJECTS LISTS
	 */
	public List<Campaign> campaigns;
	// list of monsters than can spawn
	public List<Character> monstersTypes;
	/// <summary>
	/// Filled in Awake, keyed by each monster's name, in level order.
	/// </summary>
	public Dictionary<string, Character> dicMonster;
	// list of playable characters
	public List<Character> playersTypes;
	// list of classes
	public List<CharacterClass> playersClass;
	// list of items than can be in store inventory 
	[SerializeField]
	private List<Item> items;
	[SerializeField]
	private List<Item> halloweenItems;
	// list of goodies (ingame purchases)
	public List<Goodie> goodies;
	public Dictionary<string, Place> dicPlace;
	public Dictionary<string, Item> dicItem;

	/*
	 * LISTS
	 */
	Dictionary<string, string> questTexts;

	/*
	 * UTILITIES
	 */
	public bool isLoadingQuestsTexts;

	/*
	 * CONSTRUCTOR
	 */
	private static GameLibrary instance;

	/// <summary>
	/// Stays null until this component's Awake has run.
	/// </summary>
	public static GameLibrary Instance
	{
		get
		{
			return instance;
		}
	}


	public Place GetCurrentPlace(){
		return GameManager.Instance.placeGO;
	}


	void Awake () {
		instance = this;
		// Subtracting prices sorts ascending: a 50 item against a 20 item gives 30, so the 20 item
		// comes first.
		Comparison<Item> sortByPriceComparison = delegate(Item x, Item y){
			return x.Price - y.Price;
		};
		items.Sort(sortByPriceComparison);
		halloweenItems.Sort(sortByPriceComparison);

		// convert items to dictionary for faster access via GetItem
		dicItem = new Dictionary<string, Item>();

		foreach(Item item in items)
		{
			// Dictionary.Add throws on a repeated name, so base and Halloween item names must all
			// differ.
			dicItem.Add(item.name, item);
		}

		foreach(Item halloweenItem in halloweenItems)
		{
			dicItem.Add(halloweenItem.name, halloweenItem);
		}

		// do the same for mosnters
		dicMonster = new Dictionary<string, Character>();
		// Ascending level, so lower-level monsters come first in monstersTypes.
		monstersTypes.Sort((m1, m2) => m1.level - m2.level );

		foreach (Character ch in monstersTypes) {
			dicMonster.Add(ch.name, ch);
		}

		// sort goodies based on price
		Comparison<Goodie> sortByGoodiePriceComparison = delegate(Goodie x, Goodie y){
			return x.Price - y.Price;
		};
		goodies.Sort(sortByGoodiePriceComparison);
	}


	/*
	 * METHODS
	 */
	public List<Item> GetItems(DLC_Campaign campaign, bool alwaysIncludeBasic){
		var items = new List<Item>();
		// Always builds a new list, so callers can change it without touching the stored lists.
		// Any adds Halloween items only when that DLC is owned. Halloween adds base items only
		// when alwaysIncludeBasic is set.
		switch(campaign)
		{
		case DLC_Campaign.Any:
			items.AddRange(this.items);
			if(DLCManager.IsOwned(DLC_Campaign.Halloween))
			{
				items.AddRange(this.halloweenItems);
			}
			return items;
		case DLC_Campaign.BaseGame:
			items.AddRange(this.items);
			return items;
		case DLC_Campaign.Halloween:
			if(alwaysIncludeBasic)
			{
				items.AddRange(this.items);
			}
			items.AddRange(this.halloweenItems);
			return items;

		default:
			Debug.LogError("Unknown DLC_Campaign " + campaign);
			return new List<Item>();
		}
	}

	public Place GetPlace(string name){
		Campaign campaign = GameManager.Instance.currentCampaign;
		// With no current campaign, the first configured campaign is searched.
		if(campaign == null)
		{
			campaign = campaigns[0];
		}
		Place place = campaign.GetPlaces(DLC_Campaign.Any).Find(obj => obj.name == name);
		if(place!=null) {
			return place;
		}

		Debug.LogError("PLACE NOT FOUND! " +name);
		// Falls back to the initial place of the campaign that was searched.
		return GetPlace(campaign.initialPlace);
	}

	public bool PlaceIsValid(string name){
		return GameManager.Instance.currentCampaign.PlaceExists(DLC_Campaign.Any, name);
	}

	public Place GetPlaceFromAllCampaigns(string name)
	{
		foreach(var campaign in campaigns)
		{
			Place place = campaign.GetPlaces(DLC_Campaign.Any).Find(obj => obj.name == name);
			if(place!=null) {
				return place;
			}
		}
		Debug.LogError("PLACE NOT FOUND! " +name);
		// The fallback goes through GetPlace, so it is looked up in the current campaign, or the
		// first one when none is set.
		return GetPlace(campaigns[0].initialPlace);
	}

	public Item GetItem(string name){
		if(dicItem.ContainsKey(name)) {
			return dicItem[name];
		}
		
		Debug.LogError("ITEM NOT FOUND! " +name);
		// Unknown names resolve to the HealthPotion entry.
		return dicItem["HealthPotion"];
	}

	public Character GetMonster(string name){
		if(dicMonster.ContainsKey(name)) {
			return dicMonster[name];
		}

		Debug.LogError("MONSTER NOT FOUND! " +name);
		// Unknown names resolve to the MonsterRat entry.
		return dicMonster["MonsterRat"];
	}

	public Character GetPlayerByName(string name){
		Character pl = playersTypes.Find(obj => obj.name == name);
		// Random.Range with ints excludes the upper bound, so any index in the list can be picked.
		return pl != null ? pl : playersTypes[UnityEngine.Random.Range(0, playersTypes.Count)];
	}

	public CharacterClass GetClassByName(string name){
		CharacterClass cl = playersClass.Find(c => c.name == name);
		return cl != null ? cl : playersClass[UnityEngine.Random.Range(0, playersClass.Count)];
	}

	public Quest GetQuest(string name){
		return GameManager.Instance.currentCampaign.Quests.Find(obj => obj.name == name);
	}

	/// <summary>
	/// Gathers every class's skills and returns the first with that name, or null.
	/// </summary>
	public Skill GetSkill(string name){
		List<Skill> skills = new List<Skill>();
		foreach (var cls in playersClass) {
			foreach (Skill skill in cls.skills) {
				skills.Add(skill);
			}
		}
		return skills.Find(obj => obj.name == name);
	}

	/*
	 * ACHIEVEMENT RELATED
	 */
	public List<string> PlacesAlreadyVisitedByQuestsCompleted(){
		List<string> places = new List<string>();

		// Quests not found in the current campaign are skipped. The where, origin and delivery
		// place names are added once each.
		foreach (var questName in GameManager.Instance.questsCompleted) {
			var q = GetQuest(questName);
			if (q == null)
				continue;
			if (!places.Contains(q.wherePlaceName))
				places.Add(q.wherePlaceName);
			if (!places.Contains(q.originPlaceName))
				places.Add(q.originPlaceName);
			if (!places.Contains(q.deliveryPlaceName))
				places.Add(q.deliveryPlaceName);
		}
		return places;
	}
}
