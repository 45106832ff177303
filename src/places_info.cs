/*
 * Holds a level number and target name for each scene object.
 */
using UnityEngine;

public class places_info : MonoBehaviour {
	public int level;
	public string nameTarget;
}
