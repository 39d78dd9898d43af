/// <summary>
/// Two item kinds; Equipment is zero, so it is the default.
/// </summary>
public enum ItemType {
	Equipment,
	Usable
}
