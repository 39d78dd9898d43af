/// <summary>
/// Four damage kinds, numbered from zero, with Physical as the default.
/// </summary>
public enum DamageType {
	Physical,
	Magical,
	Nature,
	Divine
}
