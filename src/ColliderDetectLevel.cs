/*
 * Treats this GameObject's own name as a floor number. While the collider named nav_detect_level
 * stays inside this trigger, that floor is pushed to the scene controller's level_act and
 * RoleScene, but only when the floor differs from level_act's current one. Stairs that enter the
 * trigger are stamped with the same floor.
 */
using UnityEngine;

public class ColliderDetectLevel : MonoBehaviour {
	public string level_collider;
	public bool level;
	// Use this for initialization
	void Start () {
		level = false;
		// The name must parse as an integer, or every int.Parse below throws.
		level_collider = gameObject.name;
	}
	void OnTriggerStay(Collider coll){
		level_act level_act = CaldaRen.Utilities.findOnScene(
			"SceneController").GetComponent<level_act> ();

		RoleScene roleScene = CaldaRen.Utilities
			.findOnScene ("SceneController").GetComponent<RoleScene>();

		//Level accordiing the phone oriented
		if (level_act != null && coll.name == "nav_detect_level" 
			&& level_act.get_lvl_act () != int.Parse (level_collider)) {

			roleScene.setCurrentLevel (int.Parse (level_collider));
			level_act.setCurrentLevel (int.Parse (level_collider));
		}	
	}

	void OnTriggerEnter(Collider coll){
		switch (coll.tag) {
		case "objetivo":
			break;
		case "StairUp":
			coll.GetComponent<StairData> ().LevelStair = int.Parse(level_collider);
			break;
		case "StairDown":
			coll.GetComponent<StairData> ().LevelStair = int.Parse(level_collider);
			break;
		default:
			break;
		}
	}
}
