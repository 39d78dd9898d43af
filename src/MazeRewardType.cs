/// <summary>
/// Kind of a maze event's reward (MazeEvent.mazeRewardType); no value is read anywhere.
/// </summary>
public enum MazeRewardType {
}
