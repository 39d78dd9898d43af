/// <summary>
/// Passive skills only change values; Damage hits the caster's target; Buff and SelfBuff put the
/// skill's Buff on the target or on the caster.
/// </summary>
public enum SkillType {
	Passive,
	Damage,
	Buff,
	SelfBuff
}
