/*
 * On start, moves the NavMeshAgent to ySample's height, then snaps it to the nearest point on the
 * level2 area within 100000 units.
 */
using UnityEngine;
using UnityEngine.AI;

public class testing : MonoBehaviour {
	public NavMeshAgent userNav;
	public Transform ySample;
	// Use this for initialization
	void Start() {
		userNav.enabled = false;
		userNav.transform.position =new Vector3(userNav.transform.position.x,
			ySample.position.y,
		userNav.transform.position.z);
		NavMeshHit closestHit;
		NavMeshQueryFilter filter;
		filter = new NavMeshQueryFilter();
		// Turns the area index into a bit mask so only the level2 area is sampled.
		filter.areaMask = 1 << NavMesh.GetAreaFromName("level2");
		filter.agentTypeID = -1;
		userNav.enabled = true;
		if (NavMesh.SamplePosition(userNav.transform.position, out closestHit, 100000f, filter))
		{
			Debug.Log ("Nav moved");
			// The agent is disabled while its transform is set so the new position takes effect,
			// then re-enabled there.
			userNav.enabled = false;
			userNav.transform.position = closestHit.position;
			userNav.enabled = true;
			Debug.Log("end nav_navegante is over navmesh");
		}else{
			Debug.Log ("Ni mierda");
		}

	}
}
