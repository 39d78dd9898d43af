/*
 * Serializable maze event with a type, an optional reward, two string attributes each, chats and
 * monsters.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class MazeEvent {
	public int id;
	public MazeEventType mazeEventType;
	public MazeRewardType mazeRewardType;
	public string eventAttribute1, eventAttribute2;

	public bool hasReward;
	public string rewardAttribute1, rewardAttribute2;

	/// <summary>
	/// The field stays serialized but is hidden from Unity's inspector.
	/// </summary>
	[UnityEngine.HideInInspector]
	public List<Chat> chats;
	public List<MonsterCharacter> monsters;
}
