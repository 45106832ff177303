using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Logs the name of the NavMeshData asset given in the inspector at startup; Start throws if none
/// is given.
/// </summary>
public class NavMeshDataArea : MonoBehaviour {

	public NavMeshData navMeshData;

	// Use this for initialization
	void Start () {
		Debug.LogError("NavmeshData"+navMeshData.name);
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
