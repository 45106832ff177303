/*
 * Runs a 360° image viewer: Start reads the session and image URL from the SceneDataContainer on
 * sceneDataComunication, downloads the image onto the dome's material and only then shows the
 * explorer UI. Each frame while that UI is active, the view turns by gyroscope or, without it, by
 * one-finger swipes, and the yaw offset from a first reference drives the compass icon. Once that
 * offset passes 60 degrees either way, the 360 hint and its background are hidden. The gyro and
 * compass flags are true only for setting strings equal to "1".
 */
using System.Collections;
using System.Collections.Generic;
using CaldaRen;
using UnityEngine.UI;
using UnityEngine;

public class VrManager : MonoBehaviour {
    private float acuracy_transf_w;
    private float acuracy_transf_h;
    private float angle;
    private float referencia;
    private bool gyro;
    private bool compass;

    private bool referenciaInicial = true;

    public Transform t_us;
    public Button btn_vr_back;
    public Button btn_info;
    public Button btn_info_back;
    public GameObject domo_view;
    public GameObject ui_load;
    public GameObject ico_360;
    public GameObject logo_vr_no_gyro;
    public GameObject logo_vr_gyro;
    public GameObject bg_vr;
    public GameObject ui_vr_explorer;
    public GameObject ui_info;
    public GameObject compassIcon;
    public GameObject pn_compass;
    public GameObject lbl_north;
    public string company_name;
    public string sesion_token;
    public string sesion_uid;
    public string sesion_big_surface_id;
    public string img_logo_url;
    public string img_360_url;
    public Text lbl_desc_vr;

    // Use this for initialization
    void Start () {
        ///*/ Necesitamos tener las medidas definidas en build para crear el rango de transformación del gyro a imagen
        float width_rest = 1440; //Definimos el numero de pix necedario para que la accion tenga un rendimiento optimo
        float height_rest = 2560;
        // Example: on a 1080-pixel-wide screen this is 14.4 / 1080 ≈ 0.0133, and with the ×20 in
        // Update a pixel turns ≈ 0.267°, so a full-width swipe turns 288°, the same as on a
        // 1440-wide screen (0.2° per pixel).
        acuracy_transf_w = ((width_rest * 1) * 0.01f) / Screen.width; // Necesitamos tener en dos medidas para mejorar la accion con diferentes dispositivos
        // Likewise a full-height swipe pitches 2560 × 0.01 × 20 = 512° on any screen height.
        acuracy_transf_h = ((height_rest * 1) * 0.01f) / Screen.height;

        GameObject sceneData = GameObject.Find("sceneDataComunication");
        sesion_token = sceneData.GetComponent<SceneDataContainer>().sesion_token;
        sesion_uid = sceneData.GetComponent<SceneDataContainer>().sesion_uid;
        sesion_big_surface_id = sceneData.GetComponent<SceneDataContainer>().sesion_big_surface_id;
        company_name = sceneData.GetComponent<SceneDataContainer>().dataBigSurface[sesion_big_surface_id].sesion_company_name;

        // BUSCAMOS LA IMAGEN DEL 360
        img_360_url = sceneData.GetComponent<SceneDataContainer>().dataBigSurface[sesion_big_surface_id].url_360;
        if (img_360_url == string.Empty || img_360_url == null)
        {
            img_360_url = "http://caldaren.com/UnityBundles/img_360.jpg";
        }
        // The download runs as a coroutine, so Start goes on to wire buttons and sensors before
        // the image arrives.
        StartCoroutine(dowloadImg360(img_360_url));

        // EVENTOS:
        btn_vr_back.onClick.AddListener(() => { InstruccionesHardware.Exit(GameObject.Find("SceneController")); }); // Regreso
        btn_info.onClick.AddListener(() => { ui_info.SetActive(true); }); // show info
        btn_info_back.onClick.AddListener(() => { ui_info.SetActive(false); }); // hide info

        string tmp_gyro = sceneData.GetComponent<SceneDataContainer>().sensorGyro;
        string tmp_compass = sceneData.GetComponent<SceneDataContainer>().sensorCompass;
        // Any other value, including null, leaves the flag false.
        if(tmp_gyro == "1"){
            gyro = true;
        }else{
            gyro = false;
        }

        if(tmp_compass == "1"){
            compass = true;
        }
        else{
            compass = false;
        }
        if(gyro && compass){
            logo_vr_no_gyro.SetActive(false);
            lbl_desc_vr.text = "Mueve la cámara a tu alrededor para ver la imágen.";
        } else {
            // cuando no tengo compass 
            lbl_north.SetActive(false);
            logo_vr_gyro.SetActive(false);
            lbl_desc_vr.text = "Desliza tu dedo por la pantalla para ver la imágen.";
        }

        // INICIAMOS LOS SENSORES
        Input.location.Start();
        // Starting the location service is what makes compass.trueHeading valid.
        Input.compass.enabled = true;
        Input.gyro.enabled = true;
    }

    void Update()
    {
        // Nothing moves until img_360_done activates this UI after the download.
        if (ui_vr_explorer.activeSelf == true)
        {
            if (gyro)
            {   // rotación de la imagengn
                t_us.rotation = Input.gyro.attitude;
                t_us.Rotate(0f, 0f, 180f, Space.Self);
                t_us.Rotate(90f, 180f, 0f, Space.World);
                // The first gyro frame's yaw becomes the reference; nothing in this class sets
                // referenciaInicial back to true, so it holds for the component's lifetime.
                if (referenciaInicial)
                {
                    referencia = t_us.eulerAngles.y;
                    referenciaInicial = false;
                }

                // DeltaAngle gives the signed shortest difference in -180..180: reference 350 and
                // current yaw 20 give 30, not -330.
                angle = Mathf.DeltaAngle(referencia, t_us.eulerAngles.y);
                Debug.Log("angulos de diferencia: " + angle);

            } else {

                // GESTION DE TOCUES EN PANTALLA
                if (Input.touchCount == 1)
                {
                    var currentTouch = Input.GetTouch(0).deltaPosition; // Dirección del último movimiento
                    if (referenciaInicial)
                    {
                        // As with the gyro, the reference is the yaw before the first swipe.
                        referencia = t_us.eulerAngles.y; //Referencia para tomar los ejes y aumentar o disiminuir la imagen
                        referenciaInicial = false;
                    }

                    // Yaw about world Y and pitch about local X keep the view from rolling as both
                    // accumulate.
                    t_us.Rotate(0f, currentTouch.x * (acuracy_transf_w * 20), 0f, Space.World); // Y - Eje y +-
                    t_us.Rotate(-currentTouch.y * (acuracy_transf_h * 20), 0f, 0f, Space.Self); // X - Eje x +-

                    //Detect angle
                    angle = Mathf.DeltaAngle(referencia, t_us.eulerAngles.y);
                    Debug.Log("angulos de diferencia: " + angle);
                }

            }

            if (gyro && compass)
            {
                if (compassIcon.activeSelf)
                {
                    // With both sensors the icon follows the true heading instead of the offset.
                    compassIcon.transform.rotation = Quaternion.Euler(new Vector3(0, 0, Input.compass.trueHeading));
                }

            } else {
                // Otherwise the icon shows the offset from the gyro or swipe branch above.
                compassIcon.transform.rotation = Quaternion.Euler(new Vector3(0, 0, angle));
            }

            // Nothing here shows the hint and background again once hidden.
            if (Mathf.Abs(angle) > 60f)
            {
                ico_360.SetActive(false);
                bg_vr.SetActive(false);
            }
        }
            
    }

    IEnumerator dowloadImg360(string _url_image)
    {
        // A 1×1 texture is enough, since LoadImageIntoTexture resizes it to the downloaded image.
        Texture2D texture = new Texture2D(1, 1);
        // Http request
        WWW www = new WWW(_url_image);
        // Suspends the coroutine until the request finishes.
        yield return www;
        www.LoadImageIntoTexture(texture);
        www.Dispose();
        // Change texture
        domo_view.GetComponent<Renderer>().material.mainTexture = texture;
        img_360_done();
    }

    /// <summary>
    /// Activating the explorer UI is what lets Update start rotating the view.
    /// </summary>
    public void img_360_done()
    {
        ui_load.SetActive(false);
        ui_vr_explorer.SetActive(true);
    }
}
