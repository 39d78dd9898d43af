/*
 * Shows the end-of-campaign screen. On enable it writes the campaign length in days into the first
 * label, hides both labels and runs a timed animation that punches the title and then reveals each
 * label in turn. Update counts the seconds since the last enable, and Close acts only once that
 * count passes 2.35. Any disable, including the one Close performs, saves the game and loads the
 * Credits level.
 */
using UnityEngine;
using System.Collections;

public class CampaignComplete : MonoBehaviour {
	public GameObject titleSprite;
	public UILabel congratulationsLabel;
	public UILabel descriptionLabel;

	private float timerToClose = 0;
	
	void Update () {
		timerToClose += Time.deltaTime;
	}
	
	public void OnEnable() {
		timerToClose = 0;
		StartCoroutine(AnimateScreen());
		congratulationsLabel.text = GameManager.Instance.campaignDuration + " days";
		congratulationsLabel.gameObject.SetActiveRecursively(false);
		descriptionLabel.gameObject.SetActiveRecursively(false);
	}
	
	IEnumerator AnimateScreen() {
		iTween.Stop(titleSprite);
		// The title is reset to a fixed scale on every run, because the 1.1 growth and the 0.2
		// punch below are both taken from the current scale.
		titleSprite.transform.localScale = new Vector3(270, 60, 1);
		iTween.ScaleTo(titleSprite, iTween.Hash("scale", titleSprite.transform.localScale * 1.1f, "time", 25f, "looptype", iTween.LoopType.none, "delay", 0.6f, "ignoretimescale", true));
		iTween.PunchScale(titleSprite, iTween.Hash("amount", titleSprite.transform.localScale * 0.2f, "time", 0.5f, "ignoretimescale", true));
		
		yield return new WaitForSeconds(1f);
		
		congratulationsLabel.gameObject.SetActiveRecursively(true);
		iTween.PunchScale(congratulationsLabel.gameObject, iTween.Hash("amount", congratulationsLabel.transform.localScale * 0.3f, "time", 0.5f, "ignoretimescale", true));
		
		yield return new WaitForSeconds(1.1f);
		
		descriptionLabel.gameObject.SetActiveRecursively(true);
		iTween.PunchScale(descriptionLabel.gameObject, iTween.Hash("amount", descriptionLabel.transform.localScale * 0.3f, "time", 0.5f, "ignoretimescale", true));
	}
	
	void Close () {
		// The labels appear at about 1 and 2.1 seconds, so a Close before 2.35 seconds is ignored
		// and the screen stays up.
		if (timerToClose > 2.35f) {
			Crypt.Instance.setPlayerPrefs(GameManager.Instance.currentSavedGame + "gamePlusAvailable", "1");
			MetricsManager.Instance.SendData("Campaign", "End");
			MetricsManager.Instance.SendData("CampaignDuration", GameManager.Instance.campaignDuration.ToString());
			// A campaign of 465 days or fewer also reports the fast-campaign achievement.
			if (GameManager.Instance.campaignDuration <= 465) {
				KoPPAchievement.report("knightspp.achievement.fastcampaign");
			}
			Helper.Alert(Language.Get("GamePlus_Available_Title", "Interface"),
						 Language.Get("GamePlus_Available", "Interface"));
			gameObject.SetActiveRecursively(false);
		}
	}

	void OnDisable() {
		SaveManager.Instance.SaveGame();
		UnityEngine.Application.LoadLevel("Credits");
	}
}
