/// <summary>
/// NotStarted is 0, so a fresh quest reads as not started.
/// </summary>
public enum QuestState {
	NotStarted,
	Started,
	Completed,
	Delivered,
	Failed,
	Restart
}
