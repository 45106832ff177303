/*
 * Spins row about the vertical axis, opposite to the compass true heading, every frame.
 */
using UnityEngine;

public class CompassTest : MonoBehaviour {
	public Transform row;

	void Start(){
		Input.location.Start ();
		Input.compass.enabled = true;
	}

	void Update ()
	{
		row.rotation = Quaternion.Euler(0, -Input.compass.trueHeading, 0);
	}
}
