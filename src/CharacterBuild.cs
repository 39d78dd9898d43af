/// <summary>
/// Six builds: Attack, Defense and Magic alone, plus their three pairings.
/// </summary>
public enum CharacterBuild {
	Attack,
	AttackMagic,
	AttackDefense,
	Defense,
	DefenseMagic,
	Magic
}
