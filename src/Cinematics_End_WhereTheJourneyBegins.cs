/*
 * Plays the boss laugh sound effect four seconds after the object starts.
 */
using UnityEngine;

public class Cinematics_End_WhereTheJourneyBegins : MonoBehaviour {

	// Use this for initialization
	void Start ()
	{
		Invoke("PlayLaugh", 4);
	}
	
	void PlayLaugh()
	{
		MediaLibrary.Instance.PlayAudio("effect-bosslaugh");
	}
}
