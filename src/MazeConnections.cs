/*
 * Serializable link between indices from and to through a list of Vector2 points.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class MazeConnections {
	public int from, to;
	public List<Vector2> connections;
}
