/*
 * On start, plays a 0.6-second iTween scale punch proportional to the current scale.
 */
using UnityEngine;

public class PunchScale : MonoBehaviour{
	public float scale = 0.6f;

	void Start () {
		iTween.PunchScale(gameObject, transform.localScale * scale, 0.6f);
	}
}
