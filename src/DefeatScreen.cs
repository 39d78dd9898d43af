/*
 * Replays the defeat banner animation from a fixed base scale each time the screen is enabled, and
 * returns to the place's music when the screen is disabled.
 */
using UnityEngine;

public class DefeatScreen : MonoBehaviour {
	public GameObject defeat;
	
	void OnEnable() {
		iTween.Stop(defeat);
		defeat.transform.localScale = new Vector3(260, 70, 1);
		iTween.PunchScale(defeat, iTween.Hash("amount", defeat.transform.localScale * 0.5f, "time", 1f, "ignoretimescale", true));
		// After the 1-second punch, the banner slowly grows to 1.2 times its size and back,
		// repeating.
		iTween.ScaleTo(defeat, iTween.Hash("scale", defeat.transform.localScale * 1.2f, "time", 50f, "delay", 1f, "looptype", iTween.LoopType.pingPong));
	}
	
	void OnDisable() {
		MediaLibrary.Instance.PlayMusicFromPlace(true);
	}

	void Close () {
		gameObject.SetActiveRecursively(false);
	}
}
