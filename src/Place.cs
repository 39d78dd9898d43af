/*
 * Models a map location as a Unity component. It holds serialized settings for what the place
 * offers, its neighbours and its monster names, plus values scaled by game-wide modifiers in
 * GameManager. The display name and description are looked up by the object's name in the "Places"
 * language table. Quests come from the current campaign, filtered by origin place. GetQuests
 * narrows them to open, unlocked ones, and that list drives the completion percentage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class PlaceElements
{
    public bool haveInn;
    public bool haveBlacksmith;
    public bool haveEnchanter;
    public bool haveMiningSpots;
    public bool haveGatheringSpots;
    public bool haveStrangeGuy;
    public bool isDungeon;
    public bool isMaze;
    public bool canBattle = true;
    public bool canRest = true;
    public bool canTravel = true;
}

public class Place : MonoBehaviour
{
    public bool showOnMap = true;
    public bool showOnlyAfterVisit;
    public Quest showOnlyAfterQuestDone;
    public Place actuallyMoveTo;
    public PlaceMusic placeMusic;
    public PlaceElements elements;
    public string icon;
    public int level;
    public int travelPrice;
    public Vector2 position;
    public List<string> nearbyPlaces;
    public List<string> monsters;
    public string backgroundImage;
    public string frontImage;

    public bool isSurroundedByWater = false;
    public DLC_Campaign dlcRequiredToAccess;

    public string placeName
    {
        get { return Language.Get(base.name, "Places"); }
    }

    public string description
    {
        get { return Language.Get(base.name + "_Description", "Places"); }
    }

    public int Level
    {
        // Each gamePlus step adds 30 levels, so a level 5 place at gamePlus 2 reports 65.
        get { return level + 30 * (GameManager.Instance.gamePlus); }
    }

    public int TravelPrice
    {
        // lessTravelCost is added to 1, so a base price of 100 with -0.25 rounds to 75, and a
        // positive value raises the price.
        get { return Mathf.RoundToInt(travelPrice * (1f + GameManager.Instance.lessTravelCost)); }
    }

    public List<Quest> quests
    {
        get
        {
            List<Quest> list = new List<Quest>();
            var campaign = GameManager.Instance.currentCampaign;
            // A quest is kept only if both its delivery place and its target place exist in the
            // campaign under any DLC.
            list.AddRange(campaign.Quests.FindAll(obj => obj.originPlaceName == base.name && campaign.PlaceExists(DLC_Campaign.Any, obj.deliveryPlaceName) && campaign.PlaceExists(DLC_Campaign.Any, obj.wherePlaceName)));
            return list;
        }
    }

    public float QuestCompletedPercentage
    {
        get
        {
            if (quests.Count > 0)
            {
                // This is the share of quests not currently offered, so 10 quests with 3 available
                // gives 0.7. Quests still locked by prerequisites count the same as completed
                // ones.
                return 1f - (float)GetQuests().Count/quests.Count;
            }
            else
            {
                // A place with no quests counts as fully done.
                return 1f;
            }
        }
    }

    public List<Character> GetMonsters()
    {
        List<Character> list = new List<Character>();
        foreach (string s in monsters)
        {
            // Monster names missing from dicMonster are dropped.
            if (GameLibrary.Instance.dicMonster.ContainsKey(s))
            {
                list.Add(GameLibrary.Instance.GetMonster(s));
            }
        }
        return list;
    }

    public List<Quest> GetQuests()
    {
        List<Quest> list = new List<Quest>();
        // A null prerequisite list means no prerequisites, and null entries inside the list are
        // ignored.
        list.AddRange(quests.FindAll(obj => !GameManager.Instance.IsQuestCompleted(obj.name) && (obj.preRequisites == null || !obj.preRequisites.Exists(obj1 => obj1 != null ? !GameManager.Instance.IsQuestCompleted(obj1.name) : false))));
        list.Sort(delegate(Quest X, Quest Y)
        {
            // Comparing Y to X puts campaign quests (true) before the others.
            return Y.isCampaignQuest.CompareTo(X.isCampaignQuest);
        });
        return list;
    }

    public int GetHigherLevelOfMonster()
    {
        var monList = GetMonsters();
        monList.Sort((x, y) => y.Level - x.Level);
        // Falls back to the place's own scaled Level when no monster name resolves.
        return monList.Count > 0 ? monList[0].Level : Level;
    }

    public List<Place> GetNearbyPlaces()
    {
        List<Place> list = new List<Place>();
        foreach (string s in nearbyPlaces)
        {
            Place place = GameLibrary.Instance.GetPlace(s);
            // Neighbour names that GetPlace cannot resolve are skipped.
            if (place != null) list.Add(place);
        }
        return list;
    }
}
