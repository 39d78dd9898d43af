/*
 * Plays a cinematics prefab as a child of this screen; once it is gone, hides the screen and
 * returns to the place's music. Enabling resets both black bar tweens.
 */
using UnityEngine;
using System.Collections;

public class CinematicsScreen : MonoBehaviour {
	
	public TweenPosition blackTop;
	public TweenPosition blackBottom;
	
	void OnEnable() {
		blackTop.Reset();
		blackBottom.Reset();
	}
	
	public IEnumerator StartCinematics(GameObject cinematicsPrefab) {
		MediaLibrary.Instance.PlayMusic("music_boss");
		GameObject go = (GameObject)Instantiate(cinematicsPrefab);
		go.transform.parent = transform;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		
		// Polls once per frame; Unity reports a destroyed object as null, so the loop ends once
		// the instance is destroyed.
		while (go != null) {
			yield return 1;
		}
		
		this.gameObject.SetActiveRecursively(false);
		MediaLibrary.Instance.PlayMusicFromPlace(true);
	}
}
