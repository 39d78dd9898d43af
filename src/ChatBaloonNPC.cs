/*
 * Shows or hides the next-chat panel and sizes a 242-wide bubble whose height runs from 80 to 225
 * over 150 characters; for example, 75 characters give 152.5.
 */
using UnityEngine;

public class ChatBaloonNPC : MonoBehaviour {
	
	public UILabel textLabel;
	public UISprite sprite;
	public Transform background;
	public bool showNextButton;
	
	void Start () {
		ScreenHelper.Instance.GetScreen("Panel-GoToNextChat").SetActiveRecursively(showNextButton);
		background.localScale = new Vector3(242, Mathf.Lerp(80, 225, textLabel.text.Length / 25f / 6f), 1);
	}
}
