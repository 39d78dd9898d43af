/// <summary>
/// Kind of a maze event (MazeEvent.mazeEventType); no value is read anywhere.
/// </summary>
public enum MazeEventType {
}
