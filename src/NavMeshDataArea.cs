using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Logs the name of the NavMeshData component on this object at startup; Start throws if the object
/// has no such component.
/// </summary>
public class NavMeshDataArea : MonoBehaviour {

	// Use this for initialization
	void Start () {
		Debug.LogError("NavmeshData"+GetComponent<NavMeshData>().name);
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
