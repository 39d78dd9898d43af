using UnityEngine;
using System.Collections;

/// <summary>
/// The labels and sprites of one enchanter list row; TweenBgColor flashes its background after a
/// purchase.
/// </summary>
public class ItemEnchanterList : MonoBehaviour {
	public UILabel itemName;
	public UILabel itemDescription;
	public UILabel itemLevel;
	public UILabel itemPrice;
	public UISprite itemSprite;
	public UISprite background;

	public Color flashColor = new Color(0.6f, 1f, 0.4f);
	public float flashTime = 0.6f;

	Color baseColor;
	bool flashing;

	void TweenBgColor() {
		StopAllCoroutines();
		StartCoroutine(Flash());
	}

	/// <summary>
	/// Starts at flashColor and fades back to the row's own colour over flashTime seconds.
	/// </summary>
	IEnumerator Flash() {
		if (!flashing) baseColor = background.color;
		flashing = true;
		for (float t = 0; t < flashTime; t += Time.deltaTime) {
			background.color = Color.Lerp(flashColor, baseColor, t / flashTime);
			yield return null;
		}
		background.color = baseColor;
		flashing = false;
	}
}
