/// <summary>
/// A party member (or monster) was chosen at this position; -1 means the choice was cancelled.
/// Creating the message sends it to the listeners of "choosePlayer".
/// </summary>
public class MessageChoosePlayer {
	public int index;

	public MessageChoosePlayer(int index) {
		this.index = index;
		Messenger.Send("choosePlayer", this);
	}
}
