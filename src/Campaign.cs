/*
 * Describes a campaign: its start and end places and quests, plus the base game's quests and
 * places, with DLC additions merged in on request. Quests returns a new list with the base quests
 * first and then each addition's quests. GetPlaces returns all places, only the base-game places,
 * or one addition's places. PlaceExists and GetPlaceDlcId are built on GetPlaces.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class Campaign : MonoBehaviour
{
	#region Static

	public const string HalloweenID = "kopp.dlc.halloween";

	public const string HalloweenID_ios = "EXP_PACK_100";

	public static int halloweenDlcId = 324250;

	#endregion

	public string campaignName;

	public string description;

	public string sprite;
	
	public int price;

	public string initialPlace;

	public Quest initialQuest;
	
	public Quest endQuest;
	
	public string gameOverPlace;
	
	
	[SerializeField]
	List<Quest> quests;
	[SerializeField]
	List<Place> places;

	public List<DLCAddition> dlcContent;

	public List<Quest> Quests
	{
		get
		{
			List<Quest> retVal = new List<Quest>(  );
			retVal.AddRange( quests );
			dlcContent.ForEach( X => retVal.AddRange( X.quests ) );
			return retVal;
		}
	}

	public List<Place> GetPlaces( DLC_Campaign campaign )
	{
		switch ( campaign )
		{
			case DLC_Campaign.Any:
				List<Place> retVal = new List<Place>();
				retVal.AddRange( places );
				dlcContent.ForEach( X => retVal.AddRange( X.places ) );
				return retVal;
			
			case DLC_Campaign.BaseGame:
				// Returns the serialized list itself rather than a copy, so changes made by a
				// caller change the campaign.
				return places;

			default:
				foreach ( var dlcAddition in dlcContent )
				{
					if ( dlcAddition.campaignId == campaign )
					{
						return dlcAddition.places;
					}
				}
				
				// Null when no addition carries this campaign id.
				return null;
		}
	}

	public bool PlaceExists( DLC_Campaign campaign, string placeName )
	{
		// Places are compared by name only.
		return GetPlaces( campaign ).Exists( p => p.name == placeName );
	}

	public DLC_Campaign GetPlaceDlcId( Place place )
	{
		var sameInBase = PlaceExists( DLC_Campaign.BaseGame, place.name );
		if ( sameInBase )
		{
			return DLC_Campaign.BaseGame;
		}
		// Any place whose name is not found among the base-game places is reported as Halloween.
		return DLC_Campaign.Halloween;
	}
	
	[Serializable]
	public class DLCAddition
	{
		public DLC_Campaign campaignId;
		public List<Quest> quests;
		public List<Place> places;
	}
}
