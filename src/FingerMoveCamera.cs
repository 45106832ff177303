using UnityEngine;
using UnityEngine.UI;

public class FingerMoveCamera : MonoBehaviour
{
    public Camera Camara;
    public GameObject User,camara_descripcion,camara_explorar, luz_obj, camara_ar, ar_shoe;
    private float acuracy_transf_w, acuracy_transf_h;
    public bool explorar_habilitado, descripcion_habilitado, ar_habilitado;
    public Button btn_back;


    void Start()
    {
        Debug.Log("inicio del modulo de explorar");


        // Fixed 1440x2560 reference resolution. On a 1080-wide screen, acuracy_transf_w is 14.4 /
        // 1080, so one pixel of drag is about 0.0133 units.
        float referenceWidth = 1440;
        float referenceHeight = 2560;

        acuracy_transf_w = (referenceWidth * 0.01f) / Screen.width;
        acuracy_transf_h = (referenceHeight * 0.01f) / Screen.height;


        explorar_habilitado = true;
        descripcion_habilitado = false;
        ar_habilitado = false;

        btn_back.onClick.AddListener(delegate { Exit(); });
        camara_descripcion.SetActive(false);
        camara_ar.SetActive(false);
    }

    void Update()
    {
        /*
         * Funcion para mover el zapato en las vistas 
         */
        if( ar_habilitado ) // movimiento del modelo ar
        {
            
            // The one-finger drag rotates the shoe in the opposite direction to the finger: yaw
            // around world up, pitch around the shoe's own x axis.
            if (Input.touchCount == 1)
            {
   
                Vector2 move = Input.GetTouch(0).deltaPosition;

                /*
                 * El movimiento se hara en eje opuesto al movimiento del dedo
                 * Movimiento de izquierda a derecha con el dedo  
                 * Movimiento de derecha a izquierda el zapato
                 */
                ar_shoe.transform.Rotate(0, -move.x * (acuracy_transf_w * 100), 0, Space.World);
                ar_shoe.transform.Rotate(-move.y* (acuracy_transf_h * 100), 0, 0, Space.Self);
            }

        }
        /*
         * Funcion para regresar o cerrar la aplicacion 
         */
        if (Input.GetKeyDown(KeyCode.Escape) )
        {
            // Back steps one view at a time: explore leaves Unity, description returns to explore,
            // and AR returns to description.
            Exit();
        }


        // The stand check runs on a new touch only, before the movement code in the same frame;
        // a hit clears explorar_habilitado, so that touch does not also move the visitor.
        if (explorar_habilitado && Input.touchCount >= 1 && Input.GetTouch(0).phase == TouchPhase.Began) // movimiento del modelo para evitar problemas de seleccion
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, 500) && hit.collider.gameObject.name == "stand_zapatos") // raycast del stand de zapatos
            {
                explorar_habilitado = false;
                cambiarVistaDescripcion();
            }
        }
        // Because cambiarVistaDescripcion sets descripcion_habilitado, this check can run in the
        // same frame that the stand was tapped, if the ray hits zapato_con_ar.
        if (descripcion_habilitado && Input.touchCount >= 1 && Input.GetTouch(0).phase == TouchPhase.Began) // movimiento del modelo, con descripcion
        {
            Debug.Log("descripcion_habilitado ");
            Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, 500) && hit.collider.gameObject.name == "zapato_con_ar") // raycast del botton iniciar con la camara
            {
                descripcion_habilitado = false;
                cambiarVistaAr();
            }
        }



        //move the map
        if (explorar_habilitado)
        {
            /*Translate position and rotation*/
            if (Input.touchCount == 1)
            {

                Vector2 move = Input.GetTouch(0).deltaPosition;
                User.transform.Translate(move.x* (acuracy_transf_w *5), 0, move.y* (acuracy_transf_h * 5), Space.World);
            }

            // With two fingers, only the first touch's horizontal drag turns the visitor around
            // world up; the second touch is ignored.
            if (Input.touchCount == 2)
            {

                Vector2 move = Input.GetTouch(0).deltaPosition;
                User.transform.Rotate(0, -move.x * (acuracy_transf_w * 30), 0, Space.World);
            }

        }

    }


    private void cambiarVistaDescripcion()
    {
        Debug.Log("CAmbio de vista descripcion");
        camara_explorar.SetActive(false);
        camara_descripcion.SetActive(true);
        descripcion_habilitado = true;

    }

    private void cambiarVistaAr()
    {
        Debug.Log("CAmbio de vista llamado");
        camara_descripcion.SetActive(false);
        camara_ar.SetActive(true);
        luz_obj.SetActive(false);
        ar_habilitado = true;
        GameObject.Find("video_ar").GetComponent<VideoTextureExplorer>().iniciarCamara();


    }

    public void Exit()
    {
        if (explorar_habilitado)
        {
            Debug.Log("Detener Unity desde android");
            // Hands control to the host Android activity through a static Java method; this only
            // works when running inside that activity.
            AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = player.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaClass plugin = new AndroidJavaClass("com.lantedex.unity.UnityPlayerActivity");
            plugin.CallStatic("ReturnToMainActivity", activity);
        }
        else if(descripcion_habilitado)
        {
            Debug.Log("CAmbio de vista a explorar");
            camara_explorar.SetActive(true);
            camara_descripcion.SetActive(false);
            descripcion_habilitado = false;
            explorar_habilitado = true;
        }else if (ar_habilitado)
        {
            Debug.Log("Cambio de vista descripcion");
            camara_descripcion.SetActive(true);
            camara_ar.SetActive(false);
            luz_obj.SetActive(true);
            ar_habilitado = false;
            descripcion_habilitado = true;
            // The webcam is stopped when leaving AR, and iniciarCamara creates a new texture on
            // the next entry.
            GameObject.Find("video_ar").GetComponent<VideoTextureExplorer>().detenerCamara();
        }
    }
}
