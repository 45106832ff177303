using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Entry screen handler: the back button and Android back key both return to the host activity.
/// </summary>
public class Explorar3D : MonoBehaviour
{
	public GameObject camara_descripcion;
	public GameObject camara_explorar;
	public Button btn_back;

	public bool buscador;
	public string company;
	public string company_name;


	// Use this for initialization
	void Start ()
	{
		//Llamando el gameobject que inserte mi data
		GameObject loadSceneData = GameObject.Find ("sceneDataComunication");
		btn_back.onClick.AddListener (
			() => {
				Exit();
			}
		);

	}

	public void Exit(){
		Debug.Log ("Detener Unity desde android");
		// Takes the current Unity Android activity and hands it to the host static method, which
		// performs the return; only works on an Android device.
		AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject> ("currentActivity");

		AndroidJavaClass jlc = new AndroidJavaClass ("com.lantedex.unity.UnityPlayerActivity");

		jlc.CallStatic ("ReturnToMainActivity", jo);
	}

	// Update is called once per frame
	void Update ()
	{
		//Capturar evento del boton back de android
		//Devuelve al activity principal de android
		if (Input.GetKeyDown (KeyCode.Escape)) {
			Exit();
		}    

		//Probar que el teléfono esté tocando la pantalla
		if (buscador && Input.touchCount >= 1) {
			Ray ray = Camera.main.ScreenPointToRay (Input.GetTouch(0).position);
			RaycastHit hit;

			if (Physics.Raycast (ray,out hit,120.0f) && hit.collider.gameObject.name == "zapato") {
				Debug.Log ("Has tocado el menu");
				buscador = false;
			}
		}
	}
}
