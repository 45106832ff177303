/*
 * Static relay that passes an integer error code to every OnErrorConection subscriber and does
 * nothing when there are none.
 */
using UnityEngine;

public class ErrorManager : MonoBehaviour {
	public delegate void _OnErrorConection (int _errorType);
	public static event _OnErrorConection OnErrorConection;

	public static void errorManager (int errorType)
	{
		if (OnErrorConection != null) {
			OnErrorConection (errorType);
		}
	}
}
