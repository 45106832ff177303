/*
 * Value type pairing a scene Transform target with a string name.
 */
using UnityEngine;

public struct stationsMiverio{
	public Transform target;
	public string name;
}
