using System;

/// <summary>
/// A line of a maze event's dialogue (MazeEvent.chats); serializable to sit in that list.
/// </summary>
[Serializable]
public class Chat {
}
