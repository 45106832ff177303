/*
 * When a collider named nav_detect_level enters this trigger, calls RoleScene.talk with this
 * object's name, provided modeScene is 1, type is 0 and VirtualTourSL.construido is true.
 */
using UnityEngine;

public class TalkGUIE : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	void OnTriggerEnter (Collider other) {
		if(other.name == "nav_detect_level"){
			
			var role = GameObject.Find ("SceneController").GetComponent<RoleScene> ();
			if(role.modeScene == 1 && role.type==0){
				if(GameObject.Find ("SceneController").GetComponent<VirtualTourSL>().construido == true){
					role.talk (name);
				}else{
					Debug.LogError("todo bien");
				}
			}
		}
	}

}
