using UnityEngine;

/// <summary>
/// On an enchanter list row: dragging the row scrolls the list through its slider.
/// </summary>
public class ScrollEnchanterList : MonoBehaviour {
	public UISlider scrollBar;
	public Transform nest;

	/// <summary>
	/// The slider spans the rows past the first three (as EnchanterScreen.OnSliderChange), so a
	/// drag of one row's height moves it by 1 / (rows - 3).
	/// </summary>
	void OnDrag(Vector2 delta) {
		int count = nest.childCount - 3;
		if (count <= 0) return;
		float rowHeight = Mathf.Abs(nest.GetChild(1).localPosition.y - nest.GetChild(0).localPosition.y);
		if (rowHeight <= 0) return;
		scrollBar.sliderValue += delta.y / (rowHeight * count);
	}
}
