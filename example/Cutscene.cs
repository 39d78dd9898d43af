// Stands in for an authored cutscene's animation: its last frame destroys the cutscene object,
// which is how CinematicsScreen.StartCinematics knows it is over.
using UnityEngine;

public class Cutscene : MonoBehaviour
{
	public float seconds = 6;

	void Start ()
	{
		Invoke("End", seconds);
	}

	void End ()
	{
		Destroy(gameObject);
	}
}
