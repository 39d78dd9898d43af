/*
 * Applies a timed effect to a Character. Activate registers the buff with its target and grants
 * any hp and mp at once. Each UpdateBuff call plays the sound, adds its damage, heal and mana into
 * the target's accumulators and counts the timer down. When the timer runs out, Deactivate clamps
 * the hp and mp targets back to the maximums, unregisters the buff and destroys its visual effect.
 */
using UnityEngine;

public class Buff : MonoBehaviour
{

	public Character target;

	/// <summary>
	/// Number of ticks left. A value of 1 means the next UpdateBuff call ends the buff.
	/// </summary>
	public int timer;
	public int damage;
	public int attack;
	public int heal;
	public int recoverMana;
	public int hp;
	public int mp;
	public int sp;
	public float hpSteal;
	public float mpSteal;
	public int initiative;
	public int aggro;
	
	public float critical;
	public int damagePerformAttack;
	public float hpPercentage;
	public float mpPercentage;
	public int extraSkillDuration;

	public float resistPhysical;
	public float resistMagical;
	public float resistNature;
	public float resistDivine;

	public bool cancelOnDamage;
	
	public string audioEffect;

	public GameObject effect;

	public void Activate(Character target, GameObject effect)
	{
		this.target = target;
		this.effect = effect;
		this.target.AddBuff(this);
		// Only positive grants apply, so zero or negative values are ignored.
		if (hp > 0) {
			target.Heal(hp);
		}

		if (mp > 0) {
			target.RecoverMana(mp);
		}		
	}

	public void UpdateBuff()
	{
		// An empty string skips playback, but the field must not be null.
		if (audioEffect.Length > 0) {
			MediaLibrary.Instance.PlayAudio(audioEffect);
		}

		if (damage > 0) {
			target.acuDamage += damage;
		}

		if (heal > 0) {
			target.acuHeal += heal;
		}
		
		if (recoverMana > 0) {
			target.acuRecoverMana += recoverMana;
		}
		
		if (damagePerformAttack > 0) {
			target.acuDamage += damagePerformAttack;
		}

		timer--;
		if (timer <= 0) {
			Deactivate();
		}
	}

	public void Deactivate()
	{
		if (hp > 0) {
			// After a positive hp grant lapses, hpTarget is clamped so it does not exceed maxHP.
			target.hpTarget = Mathf.Min(target.hpTarget, target.maxHP);
		}

		if (mp > 0) {
			target.mpTarget = Mathf.Min(target.mpTarget, target.maxMP);
		}
		
		if (target != null && target.buffs != null) {
			target.buffs.Remove(this);
		}

		if (effect != null) {
			Destroy(effect.gameObject);
		}
	}
}
