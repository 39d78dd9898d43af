/*
 * Shows the current dungeon as a scrollable map and moves the party between rooms on it. OnEnable
 * rebuilds everything from the current Maze: it scales the map, sets the scroll limits for the
 * screen shape, and places one icon per room. It also builds or reuses a fog grid and clears fog
 * around visited rooms. Picking an icon starts ChooseRoomCo. That coroutine finds a chain of rooms
 * through FindPathList and FindPath, then animates a horse along the waypoints from HorsePath for
 * each leg. While the horse exists, Update keeps the view on it and clears fog as it goes. The
 * screen closes one second after the trip ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MazeScreen : MonoBehaviour
{
	public UILabel dungeonName;
	
	public Transform nest;
	public Transform currRoomArrow;
	public GameObject foundKeyGo;
	public UISprite dungeonMap;
	
	public GameObject mapIconPrefab;
	/// <summary>
	/// Icon objects keyed by room index. OnEnable clears this before re-adding, since
	/// Dictionary.Add throws on a key that already exists.
	/// </summary>
	private Dictionary<int, GameObject> iconPositions = new Dictionary<int, GameObject>();
	
	public GameObject horsePrefab;
	private GameObject horse;
	
	public GUIButton btnClose;
	public GUIButton btnExit;
	
	public Maze currPlace;
	
	public List<MazeRoomsHelper> mazes = new List<MazeRoomsHelper>();
	
	/// <summary>
	/// Fog cell the horse was last in. The -1 start means the first frame with a horse always
	/// reveals fog.
	/// </summary>
	private int horseCellX = -1;
	private int horseCellY = -1;
	
	private int mapscale = 4;
	
	/// <summary>
	/// Set true on enable and false after the first leg of a trip. ChooseRoomCo and Exit both check
	/// it, so one opening allows one journey.
	/// </summary>
	private bool isAvailable;
	private int id;
	
	private bool travelling;
	
	public GameObject scrollable;
	public GameObject scrollPanel;
	
	public Vector3 fromClamp;
	public Vector3 toClamp;
	
	public Transform topLeft;
	public Transform bottomRight;
	
	/// <summary>
	/// Indexed [x, y] in 16-unit cells, with x counted from the left edge and y from the bottom
	/// edge. A value of 20 is full fog and 0 is clear. Cells only ever decrease, and the grid keeps
	/// its state between openings until ResetFogOfWar sets it to null.
	/// </summary>
	public int[,] fogOfWarList;
	public FogOfWarTiledSprite fogOfWarTiled;
	
	/// <summary>
	/// Working lists shared by FindPathList and FindPath; FindPathList clears them each time it is
	/// called.
	/// </summary>
	public List<int> path = new List<int>();
	public List<int> roomChecked = new List<int>();
	public GameObject scrollableFogOfWarPanel;
	public GameObject dotPathPrefab;
	
	private void OnDrag(Vector2 delta)
	{
		// Dragging is not clamped here; the ClampMap call in Update pulls the view back within
		// limits on the next frame.
		if (travelling)
		{
			return;
		}
		
		scrollable.transform.localPosition += (Vector3)delta;
	}
	
	void ClampMap()
	{
		Vector3 clamppedPosition = scrollable.transform.localPosition;
		
		clamppedPosition.x = Mathf.Clamp(clamppedPosition.x, fromClamp.x, toClamp.x);
		clamppedPosition.y = Mathf.Clamp(clamppedPosition.y, fromClamp.y, toClamp.y);
		
		scrollable.transform.localPosition = clamppedPosition;
		// The fog panel gets the same position so the fog overlay stays lined up with the scrolled
		// map.
		scrollableFogOfWarPanel.transform.localPosition = clamppedPosition;
	}
	
	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && !travelling)
		{
			Close();
		}
		
		if (horse != null)
		{
			// Uses the same cell maths as the fog grid: 16 units per cell, x from topLeft and y
			// from bottomRight, so x and y index fogOfWarList directly.
			int x = Mathf.FloorToInt(
				(horse.transform.localPosition.x - topLeft.localPosition.x) / 16
				);
			int y = Mathf.FloorToInt(
				(horse.transform.localPosition.y - bottomRight.localPosition.y) / 16
				);
			
			Vector3 roomOnMapPos = new Vector3(	horse.transform.localPosition.x,
				horse.transform.localPosition.y,
				0f) ;
			// Negating the horse position puts it at the panel origin; the 35-unit upward shift
			// leaves it drawn 35 units above centre.
			Vector3 correction = - roomOnMapPos + Vector3.up * 35;
			correction.z = 0;
			scrollable.transform.localPosition = correction;
			
			// Fog is only updated when the horse enters a new cell, with a radius of 8 cells.
			if (horseCellX != x || horseCellY != y)
			{
				UpdateFog(x, y, 8);
				horseCellX = x;
				horseCellY = y;
				fogOfWarTiled.MarkAsChanged();
			}
		}
		
		ClampMap();
	}
	
	private void OnEnable()
	{
		iconPositions.Clear();
		isAvailable = true;
		choosingRoom = false;
		btnClose.gameObject.SetActive(true);
		btnExit.gameObject.SetActive(true);
		
		currPlace = GameLibrary.Instance.GetCurrentPlace().GetComponent<Maze>();
		
		dungeonName.text = Language.Get(currPlace.mazePlaceName, "Places");

		dungeonMap.spriteName = currPlace.dungeonMap;
		
		dungeonMap.MakePixelPerfect();
		// The fog sprite takes the map's pixel-perfect size before that size is multiplied by
		// mapscale. The fog panel gets the factor of 4 instead, so this line must come before the
		// multiply.
		fogOfWarTiled.transform.localScale = new Vector3(dungeonMap.transform.localScale.x, dungeonMap.transform.localScale.y, 1);
		dungeonMap.transform.localScale *= mapscale;
		scrollableFogOfWarPanel.transform.localScale = new Vector3(mapscale, mapscale, 1);

		// Corners of the scaled map, centred on the origin. For a scaled map 800 by 600 they are
		// (-400, 300) and (400, -300).
		topLeft.localPosition = new Vector3(-dungeonMap.transform.localScale.x / 2,
			dungeonMap.transform.localScale.y / 2,
			0f);

		bottomRight.localPosition = new Vector3(dungeonMap.transform.localScale.x / 2,
			-dungeonMap.transform.localScale.y / 2,
			0f);
		
		// Half the scaled height minus 203, which is half of the 406-unit clip height. For a
		// scaled height of 1000 this is 297, so y scrolls between -297 and 297.
		int hcorrection =  Mathf.RoundToInt(dungeonMap.transform.localScale.y / 2 - 203);
		
		if (((float)Screen.width / Screen.height) <= 1.2f)
		{
			int wcorrection =
				Mathf.RoundToInt(dungeonMap.transform.localScale.x / 2 - 160);
			
			scrollPanel.GetComponent<UIPanel>().clipRange = new Vector4(0, 0, 300, 406);
			
			transform.FindChild("WindowBackground").localScale = new Vector3(320, 436, 1);
			
			// Max(0, ...) locks an axis at 0 when the map is smaller than the view. For example, a
			// narrow screen with a scaled width of 300 gives 150 - 160 = -10, which becomes 0.
			fromClamp.x = -Mathf.Max(0, wcorrection);
			toClamp.x = Mathf.Max(0, wcorrection);
			
			fromClamp.y = -Mathf.Max(0, hcorrection);
			toClamp.y = Mathf.Max(0, hcorrection);
			
		}
		else
		{
			int wcorrection =
				Mathf.RoundToInt(dungeonMap.transform.localScale.x / 2 - 320);
			
			scrollPanel.GetComponent<UIPanel>().clipRange = new Vector4(0, 0, 620, 406);
			transform.FindChild("WindowBackground").localScale = new Vector3(640, 436, 1);
			
			
			fromClamp.x = -Mathf.Max(0, wcorrection);
			toClamp.x = Mathf.Max(0, wcorrection);
			
			fromClamp.y = -Mathf.Max(0, hcorrection);
			toClamp.y = Mathf.Max(0, hcorrection);
			
		}
		
		// GetComponentsInChildren includes nest itself, so the check keeps the container and
		// destroys only the icons left from the last opening.
		foreach (Transform item in nest.GetComponentsInChildren<Transform>())
		{
			if (item != nest)
			{
				Destroy(item.gameObject);
			}
		}
		
		DungeonRoom curr = currPlace.rooms[currPlace.roomIndex];
		
		for (int i = 0; i < currPlace.rooms.Count; i++)
		{
			DungeonRoom room = currPlace.rooms[i];
			
			GameObject go = (GameObject)GameObject.Instantiate(mapIconPrefab, Vector3.zero, Quaternion.identity);
			go.transform.parent = nest;
			// positionOnMap is in unscaled map pixels from the top-left corner, with y growing
			// down. With topLeft (-400, 300), a room at (10, 20) lands at (-360, 220).
			go.transform.localPosition = new Vector3(	topLeft.localPosition.x + room.positionOnMap.x * mapscale,
				topLeft.localPosition.y - room.positionOnMap.y * mapscale,
				-1f);
			go.transform.localScale = Vector3.one;
			
			GameObject icon = go.transform.FindChild("icon").gameObject;
			// Checked in order: key icon when this is the key room and the key is found, then
			// boss, then store (roomType 5), then known (roomType above 0), else unknown.
			icon.GetComponent<UISprite>().spriteName = (room.isKey && currPlace.foundKey) ? "icon-key" : (room.bossName.Length > 0 ? "icon-boss" : (room.roomType == 5 ? "icon-store" : (room.roomType> 0 ? "icon-known" : "icon-unknown")));
			icon.GetComponent<UISprite>().MakePixelPerfect();
			icon.transform.localScale *= 3f;
			icon.GetComponent<GUIButton>().target = gameObject.name;
			icon.GetComponent<GUIButton>().callback = "ChooseRoom";
			// Points the icon's button at this object's ChooseRoom, with value set to the room
			// index i, which ChooseRoom takes as id.
			icon.GetComponent<GUIButton>().value = i;
			Destroy(go.transform.FindChild("star").gameObject);
			
			iconPositions.Add(i, go);
			// Icons start hidden; only rooms next to the current one or already visited are shown
			// here.
			iconPositions[i].SetActive(false);
			if (curr.nearbyRooms.Contains(i) || currPlace.visitedRooms.Contains(i))
			{
				iconPositions[i].SetActive(true);
			}
		}
		
		// Also shows every neighbour of every visited room, so the frontier around explored rooms
		// stays visible.
		for (int i = 0; i < currPlace.visitedRooms.Count; i++)
		{
			DungeonRoom room = currPlace.rooms[currPlace.visitedRooms[i]];
			for (int j = 0; j < room.nearbyRooms.Count; j++)
			{
				iconPositions[room.nearbyRooms[j]].SetActive(true);
			}
		}
		
		foundKeyGo.SetActiveRecursively(currPlace.foundKey);
		
		UpdateCurrentPosMarker();

		Vector3 roomOnMapPos = new Vector3(	topLeft.localPosition.x + curr.positionOnMap.x * mapscale,
		                                   topLeft.localPosition.y - curr.positionOnMap.y * mapscale,
		                                   -1f) ;
		// Centres the view on the current room in the same way Update centres on the horse.
		Vector3 correction = - roomOnMapPos + Vector3.up * 35;
		correction.z = 0;
		scrollable.transform.localPosition = correction;
		
		if (fogOfWarList == null)
		{
			// One cell per 16 scaled units, rounded up. A scaled map 800 by 600 gives a 50 by 38
			// grid, all set to 20.
			fogOfWarList = new int[Mathf.CeilToInt(dungeonMap.transform.localScale.x / 16),
				Mathf.CeilToInt(dungeonMap.transform.localScale.y / 16)];
			
			for (int i = 0; i <= fogOfWarList.GetUpperBound(0); i++)
			{
				for (int j = 0; j <= fogOfWarList.GetUpperBound(1); j++)
				{
					fogOfWarList[i, j] = 20;
				}
			}
		}

		int lx = -1;
		int ly = -1;
		foreach (int cr in currPlace.visitedRooms)
		{
			lx = Mathf.FloorToInt(
				(iconPositions[cr].transform.localPosition.x - topLeft.localPosition.x) / 16
				);
			ly = Mathf.FloorToInt(
				(iconPositions[cr].transform.localPosition.y - bottomRight.localPosition.y) / 16
				);
			
			// Clears a radius of 11 cells around each visited room, wider than the 8 used for the
			// moving horse.
			UpdateFog(lx, ly, 11);
		}
		
		fogOfWarTiled._tilemap = fogOfWarList;
		ClampMap();
	}
	
	private void UpdateCurrentPosMarker()
	{
		// Places the arrow 22 units above the current room's icon position.
		currRoomArrow.localPosition = Vector3.up * 22f + new Vector3(
			 topLeft.localPosition.x + currPlace.currentRoom.positionOnMap.x * mapscale,
			 topLeft.localPosition.y - currPlace.currentRoom.positionOnMap.y * mapscale,
			-1f);
	}
	
	private void UpdateFog(int lx, int ly, int cellCount)
	{
		// Builds a square window of cellCount cells around the centre, then trims it to the grid
		// bounds.
		int maxX = lx + cellCount;
		int minX = lx - cellCount;
		
		int maxY = ly + cellCount;
		int minY = ly - cellCount;
		

		if (maxX > fogOfWarList.GetUpperBound(0))
		{
			maxX = fogOfWarList.GetUpperBound(0);
		}

		if (minX < 0)
		{
			minX = 0;
		}


		if (maxY > fogOfWarList.GetUpperBound(1))
		{
			maxY = fogOfWarList.GetUpperBound(1);
		}

		if (minY < 0)
		{
			minY = 0;
		}
				
		for (int i = minX; i <= maxX; i++)
		{
			for (int j = minY; j <= maxY; j++)
			{
				// Manhattan distance from the centre, minus 3 and floored at 0. Cells within 3
				// steps become fully clear. A cell 5 steps away gets 2, and one 8 steps away gets
				// 5.
				int distance = Mathf.FloorToInt(
				    Mathf.Abs(Mathf.Abs(j) - ly) + Mathf.Abs(Mathf.Abs(i) - lx)
				    );

				distance = distance - 3;
							
				UpdateFogOfWarList(i, j, Mathf.Max(0, distance));
			}
		}		
	}

	private void UpdateFogOfWarList(int x, int y, int distance)
	{
		if (x < 0 || x > fogOfWarList.GetUpperBound(0))
		{
			return;
		}
		
		if (y < 0 || y > fogOfWarList.GetUpperBound(1))
		{
			return;
		}
		
		// Keeps the lower value, so fog never returns once cleared, and overlapping reveals keep
		// the clearest result.
		if (distance < fogOfWarList[x, y])
		{
			fogOfWarList[x, y] = distance;
		}
	}
	
	public void ResetFogOfWar()
	{
		// A null grid makes the next OnEnable build a fully fogged one.
		fogOfWarList = null;
	}
	
	public void ClearMazeInformations()
	{
		ResetFogOfWar();
		
		mazes.Clear();
	}
	
	private bool choosingRoom = false;
	
	private void ChooseRoom(int id)
	{
		// choosingRoom blocks a second selection while a trip coroutine is running; each early
		// exit in ChooseRoomCo resets it.
		if (!choosingRoom)
		{
			StartCoroutine(ChooseRoomCo(id));
		}
	}
	
	private IEnumerator ChooseRoomCo(int id)
	{
		choosingRoom = true;
		
		if (!isAvailable)
		{
			choosingRoom = false;
			yield break;
		}
		
		if (id == currPlace.roomIndex)
		{
			choosingRoom = false;
			yield break;
		}
		
		// Boss rooms need the key unless CheckCurrentQuestLine allows entry.
		if (currPlace.rooms[id].bossName.Length > 0 && !currPlace.foundKey && !currPlace.CheckCurrentQuestLine())
		{
			Helper.Alert("Key", "You need to find the key, before entering the boss lair.");
			
			choosingRoom = false;
			yield break;
		}
		
		// An unknown room (type 0) with no known neighbour cannot be chosen.
		if (currPlace.rooms[id].roomType == 0 && !currPlace.rooms[id].nearbyRooms.Exists((int i) => {return (currPlace.rooms[i].roomType > 0);}))
		{
			choosingRoom = false;
			yield break;
		}
		
		List<int> paths = new List<int>();
		
		if (!currPlace.rooms[currPlace.roomIndex].nearbyRooms.Contains(id))
		{
			// FindPathList returns [dest, room next to dest, ..., orig]; the origin is removed
			// because the party is already there.
			paths = FindPathList(currPlace.roomIndex, id);
			paths.Remove(currPlace.roomIndex);
			
		}
		else
		{
			paths.Add(id);
		}
		
		// Walks the list from the end so the legs go from the origin outward. Path [D, C, B] is
		// travelled as B, then C, then D.
		int i = paths.Count - 1;
		while (i > -1)
		{
			int destination = paths[i];
			
			travelling = true;
			btnClose.gameObject.SetActive(false);
			btnExit.gameObject.SetActive(false);
			float travelTime = 2f;
			
			horse = (GameObject)GameObject.Instantiate(horsePrefab);
			horse.transform.parent = nest;
			// Each leg starts the horse at the icon of currPlace.roomIndex, and HorsePath also
			// reads roomIndex as its start.
			horse.transform.localPosition = iconPositions[currPlace.roomIndex].transform.localPosition;
			horse.GetComponent<UISprite>().MakePixelPerfect();
			List<float> horsePathDistances;
			List<Vector3> horsepath = HorsePath(destination, out horsePathDistances, out travelTime);
			// Path length in map units times 0.01 gives seconds. A 300-unit path takes 3 s, and a
			// segment with fraction 0.25 gets 0.75 s.
			travelTime = travelTime * 0.1f * 0.1f;
			
			MediaLibrary.Instance.PlayAudio("effect_horse", travelTime);
			
			float timer = 0;
			
			for (int j = 0; j < horsepath.Count; j++)
			{
				timer += Time.deltaTime;
				
				// A yaw of 0 when the next waypoint is to the left, 180 otherwise, which mirrors
				// the sprite to face the direction of travel.
				horse.transform.localRotation = Quaternion.Euler(0, horse.transform.localPosition.x > horsepath[j].x ? 0 : 180, 0);
				
				iTween.MoveTo(horse, iTween.Hash(	"position", horsepath[j],
												 "islocal", true,
												 "time", travelTime * horsePathDistances[j],
												 "easetype", iTween.EaseType.linear));
				
				yield return new WaitForSeconds(travelTime * horsePathDistances[j]);
			}
			Destroy(horse);
			
			currPlace.GoToRoom(destination);
			isAvailable = false;
			UpdateCurrentPosMarker();
			
			i--;
		}
		
		// The one-second delay lets the last arrival show before the screen closes.
		Invoke("Close", 1);
		horse = null;
	}
	
	
	/// <summary>
	/// Returns waypoints from the current room to room to, ending at that room's icon. Each entry
	/// in horsepathDistances is that segment's share of the total length, and the total goes out
	/// through maxdistance. For example, going from (0,0) through (30,40) to (30,100) gives
	/// segments of 50 and 60, shares of 50/110 and 60/110, and a total of 110.
	/// </summary>
	private List<Vector3> HorsePath(int to, out List<float> horsepathDistances, out float maxdistance)
	{
		List<Vector3> ret = new List<Vector3>();
		horsepathDistances = new List<float>();
		
		for (int i = 0; i < currPlace.connections.Count; i++)
		{
			if (currPlace.roomIndex == currPlace.connections[i].from ||
				currPlace.roomIndex == currPlace.connections[i].to)
			{
				if (currPlace.connections[i].from == to ||
					currPlace.connections[i].to == to)
				{
					// A connection's points run from its from room to its to room, so they are
					// added in reverse when the party starts at the to end. Every matching
					// connection adds its points.
					if (currPlace.roomIndex == currPlace.connections[i].from)
					{

						for (int j = 0; j < currPlace.connections[i].connections.Count; j++)
						{

							ret.Add(new Vector3(topLeft.localPosition.x + currPlace.connections[i].connections[j].x * mapscale,
								topLeft.localPosition.y - currPlace.connections[i].connections[j].y * mapscale,
								-1f));
						}
					}
					else if (currPlace.roomIndex == currPlace.connections[i].to)
					{
						for (int j = currPlace.connections[i].connections.Count - 1; j > -1 ; j--)
						{
							ret.Add(new Vector3(topLeft.localPosition.x + currPlace.connections[i].connections[j].x * mapscale,
								topLeft.localPosition.y - currPlace.connections[i].connections[j].y * mapscale,
								-1f));
						}
					}
				}
			}
		}
		
		ret.Add(iconPositions[to].transform.localPosition);

		maxdistance = 0;

		if (ret.Count > 0)
		{
			// The first segment runs from the current room's icon to the first waypoint.
			horsepathDistances.Add(Vector2.Distance(iconPositions[currPlace.roomIndex].transform.localPosition, ret[0]));
			maxdistance += Vector2.Distance(iconPositions[currPlace.roomIndex].transform.localPosition, ret[0]);
		}
		
		for (int i = 0; i < ret.Count - 1; i++)
		{
			horsepathDistances.Add(Vector2.Distance(ret[i], ret[i + 1]));
			maxdistance += Vector2.Distance(ret[i], ret[i + 1]);
		}
		
		for (int i = 0; i < horsepathDistances.Count; i++)
		{
			// Dividing by the total turns lengths into shares that add up to 1, which ChooseRoomCo
			// scales by the leg's travel time.
			horsepathDistances[i] = horsepathDistances[i] / maxdistance;
		}
		
		return ret;
	}
	
	/// <summary>
	/// Builds the path backwards: each round searches for a visited room adjacent to the last room
	/// found, until the origin itself is reached. After more than 10 rounds it gives up and returns
	/// the destination alone (a straight line).
	/// </summary>
	private List<int> FindPathList(int orig, int dest)
	{
		path.Clear();
		roomChecked.Clear();
		int counter = 0;
		while (!path.Contains(orig))
		{
			roomChecked.Clear();
			
			if (counter > 10)
			{
				Debug.Log("No real path found fallback to straight line");
				break;
			}
			
			if (path.Count == 0)
			{
				FindPath(orig, dest);				
			}
			else
			{
				FindPath(orig, path[path.Count - 1]);				
			}
			
			counter++;
		}
		
		List<int> ret = new List<int>();
		ret.Add(dest);
		if (!path.Contains(orig))
		{
			// Gives up: the destination alone, a straight line.
		}
		else
		{
			ret.AddRange(path);
		}
		
		return ret;
	}
	
	/// <summary>
	/// Depth-first search through visited rooms only. It adds just the first room found that
	/// borders destinationID, not the chain that reached it, so each FindPathList round extends
	/// path by at most one room. On chain A-B-C-D from A to D, the rounds add C, then B, then A.
	/// </summary>
	private void FindPath(int originID, int destinationID)
	{
		// The room is marked before the visited check, so unvisited rooms are also skipped later
		// in the same round.
		roomChecked.Add(originID);
		if (!currPlace.visitedRooms.Contains(originID))
		{
			return;
		}
		
		if (currPlace.rooms[originID].nearbyRooms.Contains(destinationID))
		{
			path.Add(originID);
			
			return;
		}
		else
		{
			for (int i = 0; i < currPlace.rooms[originID].nearbyRooms.Count; i++)
			{
				if (roomChecked.Contains(currPlace.rooms[originID].nearbyRooms[i]))
				{
					continue;
				}
				
				int prevLength = path.Count;
				
				FindPath(currPlace.rooms[originID].nearbyRooms[i], destinationID);
				
				//first found path must remain
				if (prevLength != path.Count)
				{
					break;
				}
			}
			
		}
	}
	
	private void OnDisable()
	{
	}
	
	private void Close()
	{
		// Clears both travel flags so the next opening starts ready for input.
		travelling = false;
		choosingRoom = false;
		gameObject.SetActiveRecursively(false);
	}
	
	private void Exit()
	{
		// Leaving the dungeon is only allowed before a trip has been made in this opening.
		if (isAvailable)
		{
			currPlace.Exit();
			gameObject.SetActiveRecursively(false);
		}
	}
}
