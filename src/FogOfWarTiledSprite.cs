using UnityEngine;

/// <summary>
/// The fog over the maze map: one tile per 16-unit cell, _tilemap[x, y] from 0 (clear) to 20
/// (full fog), x from the left edge, y from the bottom edge.
/// </summary>
public class FogOfWarTiledSprite : UITiledSprite
{
	public int[,] _tilemap;
}
