/*
 * Keeps the t_gps_loc marker inside this trigger volume. Trigger callbacks record whether the
 * marker is inside, and Update snaps it back to the default location's x and z every frame it is
 * outside. Nothing happens until detectionIsEnabled is set to true, since Start clears it.
 */
using UnityEngine;

public class DetectOutUser : MonoBehaviour {
	public bool usuario_dentro;
	public bool detectionIsEnabled;
	public Transform t_gps_loc;
	public Transform obj_flechas_ajuste_usuario;
	public Transform ubicacion_default;
	// Use this for initialization
	void Start () {
		usuario_dentro = true;
		t_gps_loc = CaldaRen.Utilities.findOnScene ("t_gps_loc").GetComponent<Transform> ();
		obj_flechas_ajuste_usuario = CaldaRen.Utilities.findOnScene ("flecha").GetComponent<Transform>();
		ubicacion_default = CaldaRen.Utilities.findOnScene ("ubicacion_default").GetComponent<Transform>();
		detectionIsEnabled = false;
	}
	
	// Update is called once per frame
	void Update () {
		if (detectionIsEnabled && !usuario_dentro) 
		{
			// Height is kept from the marker itself, so only the horizontal position is reset.
			t_gps_loc.position =
				new Vector3 (ubicacion_default.position.x, 
					t_gps_loc.position.y, ubicacion_default.position.z);

			Debug.Log("Usuario afuera reposicionando");
		}
	}

	void OnTriggerStay(Collider coll)
	{
		if (coll.name == "t_gps_loc" && detectionIsEnabled) {
			usuario_dentro = true;
		}
	}

	void OnTriggerExit(Collider coll)
	{
		if (coll.name == "t_gps_loc" && detectionIsEnabled) {
			usuario_dentro = false;
		}
	}
}
