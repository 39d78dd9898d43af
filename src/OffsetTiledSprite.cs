/*
 * Scrolls a sprite endlessly along one axis by pairing it with a clone set one scale-length
 * behind. A coroutine moves both a step on each pass and resets once a full length is covered.
 */
using UnityEngine;
using System.Collections;

public class OffsetTiledSprite : MonoBehaviour {
	
	public float speed = 0.03f;
	public float speedBoost = 1f;
	
	GameObject other;
	
	public bool vertical;
	
	float timer = 0f;
	Vector3 initialPos;
	Vector3 offset;
	
	void Start(){
		initialPos = transform.localPosition;
		
		if(vertical){
			offset = new Vector3(0, transform.localScale.y, 0);
		}else{
			offset = new Vector3(transform.localScale.x,0,0);
		}
		
		other = (GameObject)Instantiate(this.gameObject);
		other.transform.parent = transform.parent;
		other.transform.localScale = transform.localScale;
		other.transform.localPosition = speed > 0 ? initialPos - offset: initialPos + offset;
		// Removing the script from the clone stops the clone from cloning itself in its own Start.
		DestroyImmediate(other.GetComponent<OffsetTiledSprite>());
		
		StartCoroutine(UpdateAnimation());
	}
	
	IEnumerator UpdateAnimation () {
		yield return new WaitForSeconds(Mathf.Abs(speed));
		timer += Mathf.Abs(speed*speedBoost);
		
		// With speed 0.03 and boost 1, t grows by 0.0003 per pass, so one tile takes about 3334
		// passes.
		Vector3 newPosition = Vector3.Lerp(initialPos, speed > 0 ? initialPos + offset : initialPos - offset, timer/100f);
		
		other.transform.localPosition = speed > 0 ? newPosition - offset: newPosition + offset;
		transform.localPosition = newPosition;
		
		if(newPosition == (speed > 0 ? initialPos + offset : initialPos - offset)){
			timer = 0f;
		}
		
		StartCoroutine(UpdateAnimation());
		
		yield break;
	}
}
