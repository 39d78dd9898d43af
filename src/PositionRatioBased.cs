/*
 * Each frame, places the object by screen aspect ratio, blending between its 5:4 and 16:9
 * positions.
 */
using UnityEngine;

public class PositionRatioBased : MonoBehaviour {
	
	public Vector3 position;
	public Vector3 position_5_4;
	public Vector3 position_16_9;
	
	public bool deactivateAfterRepositioning;
	
	void Start () {
		Reposition();
		Deactivate();
	}
	
	void Update () {
		Reposition();
	}
	
	void Deactivate(){
		if(deactivateAfterRepositioning){
			gameObject.SetActiveRecursively(false);
		}
	}
	
	void Reposition(){
		float ratio_5_4 = 1.25f;
		float ratio_16_9 = 1.77777778f;
		float maxRatio = 1.5f;
		
		float currentRatio = Mathf.Clamp((float)Screen.width/Screen.height, 0, maxRatio);
		// The ratio is capped at 1.5, so a 16:9 screen gives t ≈ 0.53, and below 1.1875 the plain
		// position is used.
		if(currentRatio >= ratio_5_4 * 0.95f){
			transform.localPosition = Vector3.Lerp(position_16_9, position_5_4, (ratio_16_9 - currentRatio)/(ratio_16_9 - ratio_5_4));
		}else{
			transform.localPosition = position;
		}
	}
}
