/*
 * Shows a d20 roll. SetNumber clamps the rolled value to 1..20, stores it with the success
 * threshold and luck bonus, and restarts the Roll coroutine. Roll animates the die for a second,
 * then raises the value one step per bonus point up to 20. It lights the shine if the final value
 * meets the threshold, then punches the window and hides the screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RollDiceScreen : MonoBehaviour
{	
	public UILabel label;
	public UILabel labelChance;
	public UISprite dice;
	public GameObject shine;
	public GameObject window;
	public UILabel spbonusLabel;

	private int value;
	private int success;
	private int spBonus;

	public void SetNumber(int value, int success, int spBonus)
	{
		StopAllCoroutines();
		
		transform.localScale = Vector3.one;
		window.transform.localScale = Vector3.one;
		iTween.PunchScale(window.gameObject, window.transform.localScale * 0.5f, 0.5f);

		// Clamping means a 0 shows as 1 and a 25 as 20.
		value = Mathf.Clamp(value, 1, 20);
		label.text = value.ToString();
		this.value = value;
		this.success = success;
		this.spBonus = spBonus;

		if(spBonus == 0)
		{
			spbonusLabel.text = string.Empty;
		}
		else
		{
			spbonusLabel.text = "+" + spBonus + " " + Language.Get("DiceRoll_Lucky", "Interface");
		}

		// The chance label shows the winning range, e.g. a threshold of 15 reads 15-20.
		labelChance.text = success + "-20";

		StopAllCoroutines();
		StartCoroutine( Roll() );
	}
	
	private IEnumerator Roll()
	{		
		label.gameObject.SetActiveRecursively(false);
		shine.SetActiveRecursively(false);
		dice.GetComponent<UISpriteAnimation>().enabled = true;
		dice.GetComponent<UISpriteAnimation>().namePrefix = "dice-";
		yield return new WaitForSeconds(1.0f);
		// The sound compares the roll before any bonus: 12 against 15 plays the weakening effect
		// even if a bonus of 3 later lifts it to 15 and lights the shine.
		MediaLibrary.Instance.PlayAudio(value >= success ? "effect_spendgold" : "effect-weakening");
		dice.GetComponent<UISpriteAnimation>().enabled = false;
		dice.spriteName = "dice";
		dice.MakePixelPerfect();
		label.gameObject.SetActiveRecursively(true);

		// Achievements use the natural roll, before the bonus is added.
		if(value == 1)
		{
			KoPPAchievement.report("knightspp.achievement.die1");
		}
		if(value == 20)
		{
			KoPPAchievement.report("knightspp.achievement.die20");
		}

		if(spBonus != 0)
		{		
			yield return new WaitForSeconds(0.2f);

			for(int i = 1; i <= spBonus; i++)
			{
				// Each step is capped at 20; the pitch rises by 0.05 per step (1.05, 1.10, ...),
				// and the remaining bonus in the label counts down to zero.
				value = Mathf.Min(value + 1, 20);
				label.text = value.ToString();
				spbonusLabel.text = "+" + (spBonus - i) + " " + Language.Get("DiceRoll_Lucky", "Interface");
				MediaLibrary.Instance.PlayAudioPitch("effect_spendgold", 1.0f + (0.05f * i));		
				yield return new WaitForSeconds(0.2f);
			}

			spbonusLabel.text = string.Empty;
			shine.SetActiveRecursively(value >= success);
			yield return new WaitForSeconds(1.5f);
		}
		else
		{
			shine.SetActiveRecursively(value >= success);		
			yield return new WaitForSeconds(1.5f);
		}
		iTween.PunchScale(window.gameObject, window.transform.localScale * 0.5f, 0.5f);
		yield return new WaitForSeconds(0.3f);
		gameObject.SetActiveRecursively(false);
	}
}
