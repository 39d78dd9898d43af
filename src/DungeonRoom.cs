/*
 * Serializable data for one dungeon room: background, entrance, key and boss markers, type, map
 * position and neighbours.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[ System.Serializable ]
public class DungeonRoom 
{
	public string background;

	public bool isEntrance;

	public string bossName;

	public bool isKey;

	public int roomType;
	
	public Vector2 positionOnMap;
	
	public System.Collections.Generic.List< int > nearbyRooms;
}
