using System;

/// <summary>
/// An entry of MazeScreen.mazes, which is only ever cleared; serializable to sit in that list.
/// </summary>
[Serializable]
public class MazeRoomsHelper {
}
