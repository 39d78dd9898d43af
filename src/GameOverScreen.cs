/*
 * Plays a pulsing animation on the game-over banner and offers to continue or to buy gold.
 * Continuing resets each player's experience target, revives and heals them, and saves. It then
 * moves to the campaign's game-over place once the initial quest is done, saves the stats and
 * closes.
 */
using UnityEngine;

public class GameOverScreen : MonoBehaviour
{
	public GameObject gameover;
	
	void OnEnable()
	{		
		// The scale is reset on each enabling, so the punch and the loop start from the same size
		// rather than a leftover enlarged scale.
		gameover.transform.localScale = new Vector3(270,70,1);
		
		iTween.PunchScale(gameover,gameover.transform.localScale/2f,1);		
		// After 0.5s the banner grows to 1.2 times its size and shrinks back, 50 seconds each way,
		// repeating.
		iTween.ScaleTo(gameover,iTween.Hash(
		"scale", gameover.transform.localScale*1.2f, 
		"time", 50f,
		"delay", 0.5f,
		"looptype", iTween.LoopType.pingPong));
	}
	
	void Continue()
	{
		Helper.Question(Language.Get("GameOver_Continue_Title", "Interface"), Language.Get("GameOver_Continue", "Interface"), gameObject, "ConfirmContinue");
	}
	
	void ConfirmContinue()
	{
		foreach (Character c in GameManager.Instance.players.Values)
		{	
			// We don't want to carry over the experience
			c.experienceTarget = 0;
			
			c.isDead = false;
			c.Heal(1);
		}

        SaveManager.Instance.SaveCharacters();
	
		if(!GameManager.Instance.isInitialQuestNotCompleted())
			GameManager.Instance.place = GameManager.Instance.currentCampaign.gameOverPlace;
		
		SaveManager.Instance.SaveGameStats();
        KoPPAchievement.report("knightspp.achievement.gameover");
		Close();
	}
	
	void Close()
	{
		gameObject.SetActiveRecursively(false);
	}
	
	void BuyGold()
	{
		ScreenHelper.Instance.GetScreen("Panel-GetGold").SetActiveRecursively(true);
		Close();
	}
}
