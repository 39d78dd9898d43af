/*
 * Spins the object each frame, where axis holds degrees per second around each axis.
 */
using UnityEngine;

public class Rotate : MonoBehaviour {
	
	public Vector3 axis;
	
	void Update () {
		transform.Rotate(axis * Time.deltaTime);
	}
}
