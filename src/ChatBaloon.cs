/*
 * Places and sizes a speech bubble once, in Start. It moves to the target point, shows or hides
 * the go-to-next-chat panel, sizes the background to the label's printed text, and then aligns the
 * bubble and text by screen shape and playerIndex.
 */
using UnityEngine;

public class ChatBaloon : MonoBehaviour {
	
	public UILabel textLabel;
	public Vector3 target;
	public Transform background;
	public bool showNextButton;
	public int playerIndex;
	
	void Start () {
		transform.position = target;
		transform.Translate(Vector3.back * 0.01f);
		background.position = new Vector3(0, background.position.y, background.position.z);
		textLabel.transform.position = new Vector3(0, textLabel.transform.position.y, textLabel.transform.position.z);
		ScreenHelper.Instance.GetScreen("Panel-GoToNextChat").SetActiveRecursively(showNextButton);
		
        // Width is capped at the label's line width plus a 15 margin, and height allows 10 per
        // wrapped line plus 25. Example: text 500 wide with lineWidth 200 gives width 215, and
        // ceil(2.5) = 3 lines gives height 55.
        Vector2 virtualSize = textLabel.font.CalculatePrintedSize(textLabel.text, false) * textLabel.font.size;
        float width = Mathf.Min(virtualSize.x, textLabel.lineWidth) + 15f;
        float height = 10 * (Mathf.CeilToInt(virtualSize.x / textLabel.lineWidth)) + 25;
		
		background.localScale = new Vector3(width, height, 1);
		textLabel.pivot = UIWidget.Pivot.Center;
		textLabel.transform.localPosition = background.gameObject.transform.localPosition + new Vector3(0, height / 2, 0);
		
		// On screens no wider than 1.2 times their height, player 0 is anchored at the left, 4 at
		// the right, and 1 and 3 stay centred but at least 260 wide. Any other index keeps the
		// centred layout set above.
		if (((float)Screen.width / Screen.height) <= 1.2f) {
			// screen pequeña
			if (playerIndex == 0) {
				background.GetComponent<UISlicedSprite>().pivot = UIWidget.Pivot.BottomLeft;
				background.transform.position = new Vector3(-1.42f, background.position.y, background.position.z);
				textLabel.pivot = UIWidget.Pivot.Left;
				textLabel.transform.position = new Vector3(-1.3f, textLabel.transform.position.y, textLabel.transform.position.z);
			} else if (playerIndex == 1 || playerIndex == 3) {
				textLabel.pivot = UIWidget.Pivot.Center;
				background.localScale = new Vector3(Mathf.Max(width, 260), height, 1);
			} else if (playerIndex == 4) {
				background.GetComponent<UISlicedSprite>().pivot = UIWidget.Pivot.BottomRight;
				background.transform.position = new Vector3(1.42f, background.position.y, background.position.z);
				textLabel.pivot = UIWidget.Pivot.Right;
				textLabel.transform.position = new Vector3(1.3f, textLabel.transform.position.y, textLabel.transform.position.z);
			}
		} else {
			// Wider screens centre both bubble and text on local x.
			background.transform.localPosition = new Vector3(0, background.transform.localPosition.y, background.transform.localPosition.z);
			textLabel.pivot = UIWidget.Pivot.Center;
			textLabel.transform.localPosition = new Vector3(0, textLabel.transform.localPosition.y, textLabel.transform.localPosition.z);
		}
	}
}
