/*
 * Runs a single-level 3D venue explorer driven by touch input. Start looks up scene objects by
 * name, reads the session from the persistent sceneDataComunication object and places a banner
 * sign over each place marker; Update then runs movement, tap handling and sign visibility every
 * frame once sessionDataLoad is set. One finger drags the NavMeshAgent's transform. Two fingers
 * rotate it around Y and pinch-zoom the camera along a path through three anchor transforms, and
 * the camera's position on that path rescales every sign. Tapping a tagged link writes session
 * fields into SceneDataContainer and loads the AR or VR scene, or switches venue through
 * RoleScene.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using System.Linq;
using System;
using CaldaRen;

/// <summary>
/// Start reads RoleScene from this same GameObject before assignComponents caches it, so that
/// component must sit alongside this one.
/// </summary>
public class Explorer3DSingleLevel : MonoBehaviour
{
    /// <summary>
    /// The camera that the pinch gesture moves and tilts. It is looked up by name in
    /// assignComponents.
    /// </summary>
    Camera cameraPrincipal;

    // Prefab for letters
    GameObject bannerPrefab;

    //prefab letras ar
    GameObject bannerArPrefab;
    //End
    //references objet Transforms
    GameObject cm_objet_transform;
    /// <summary>
    /// These three anchors form a two-leg camera path, first to second and second to third. The
    /// pinch zoom moves the camera along it and interpolates the camera's X tilt from the anchors'
    /// local rotations.
    /// </summary>
    GameObject cm_objet_transform_2;
    GameObject cm_objet_transform_3;
    // End

    //View panel messages
    //panel start operation
    GameObject panel_emergente_devolver;
    // End
    //panel ruta GO
    GameObject ui_ruta;
    // End
    GameObject PlanoVisual;

    // References
    public GameObject ui_explorer;
    /// <summary>
    /// Shown while an AR or VR scene loads after a tap, and hidden in Start once the places are
    /// laid out.
    /// </summary>
    public GameObject viewLoader;
    // End

    //refence for level of details
    Vector3 scale_for_cam_ini;
    /// <summary>
    /// These two scales are read from marker objects. Signs scale uniformly between the run scale's
    /// x at zoomDif 0 and the ini scale's x at zoomDif 100; only the x components are used.
    /// </summary>
    Vector3 scale_for_cam_run;
    //End

    // navegado references
    NavMeshAgent user;
    // End

    //reference for UI Toolbar
    Button btn_back_run;
    Image ico_back_run;
    Text lblCurrentBigSurfaceName;
    /// <summary>
    /// Places of the current venue, replaced in initDataSesion by the list held in
    /// SceneDataContainer. If the list is empty, Start shows the error panel instead of the
    /// explorer and never enables the per-frame loop.
    /// </summary>
    List<Locales> placesBigSurface;

    //Click/touch reference
    Coordinate firstCoordinates;

    /// <summary>
    /// Sibling component used to fetch venue data, start scene loads, tint banners and save the
    /// cache on exit.
    /// </summary>
    RoleScene roleScene;

    //datos de sesion
    string sesionToken;
    /// <summary>
    /// These values are copied from SceneDataContainer in initDataSesion and written back into it
    /// before an AR or VR scene is loaded.
    /// </summary>
    string sesionUid;
    string sesionBigSurfaceId;
    string sesionLon;
    string sesionLat;
    string sesionNameBigSurface;

    //detect hardware adapt
    float dpi_variant;
    /// <summary>
    /// Set in Start as 1440 × 0.01 / Screen.width, so a 720-pixel-wide screen gives 0.02. The
    /// height value uses 2560 the same way.
    /// </summary>
    float acuracy_transf_w;
    float acuracy_transf_h;
    //calculo del zoom en run scene
    float screenSize;
    /// <summary>
    /// The user's distance to DetectPlaceReference, measured once at startup. A marker strictly
    /// closer than this to the user has its sign shown.
    /// </summary>
    float radioDetect;
    /// <summary>
    /// Sum of the two path legs. A pinch of N percent moves the camera N percent of this length.
    /// </summary>
    float totalDistanceRoute;

    /// <summary>
    /// The two fingers must start more than 20 pixels apart for a rotation to begin. The check
    /// compares squared lengths against 400.
    /// </summary>
    float rotGestureWidth = 20f;
    /// <summary>
    /// Vector2.Angle returns degrees, so twists of 3 degrees or less leave the rotation unchanged.
    /// </summary>
    float rotAngleMinimum = 3f;
    /// <summary>
    /// The camera's distance along the path as a percentage of the path's length. It scales drag
    /// speed and sign size, and starts at 50 in Start.
    /// </summary>
    float zoomDif;
    //load initial states

    bool sensorCompass;
    /// <summary>
    /// Parsed from "1"/"0" strings in initDataSesion and written back the same way in hunter.
    /// </summary>
    bool sensorGyro;

    /// <summary>
    /// Set only when the venue has places, and it gates all work in Update.
    /// </summary>
    bool sessionDataLoad;

    // gestos multi touch variables
    bool rotatingGesture;
    /// <summary>
    /// The user's rotation when the two-finger gesture began. Each frame applies the full angle
    /// relative to it, so the turn does not accumulate frame by frame.
    /// </summary>
    Vector3 initialRotationEuler;
    /// <summary>
    /// The vector from touch 0 to touch 1 when the rotation gesture began.
    /// </summary>
    Vector2 startVector;

    //Velocidad 
    float factorIncreaseMoveByZoom;

    // End

    void Start()
    {
        // Until the first pinch, drag speed uses half of factorIncreaseMoveByZoom.
        zoomDif = 50;
        GameObject preload = Utilities.findOnScene("Preload");
        rotatingGesture = false;

        PlanoVisual = Utilities.findOnScene("PlanoVisual");
        // Only the renderer is disabled, so PlanoVisual stays in the scene but is not drawn.
        PlanoVisual.GetComponent<Renderer>().enabled = false;
        if (preload)
        {
            preload.SetActive(false);
        }
        //Pedido original 
        float referenceWidth = 1440;
        float referenceHeight = 2560;
        acuracy_transf_w = referenceWidth * 0.01f / Screen.width;
        acuracy_transf_h = referenceHeight * 0.01f / Screen.height;
        //End 
        screenSize = Mathf.Max(Screen.width, Screen.height);
        // Drag speed grows with venue area. For example, an area of 100 gives 60, and at zoomDif
        // 50 that adds 30 per unit of drag.
        factorIncreaseMoveByZoom = GetComponent<RoleScene>().bigSurfaceArea * 0.6f;
        //calculo dpi necesario dia de transformacion logica
        // Ratio of a 240 dpi baseline to this device. Screen.dpi can return 0 when unknown, which
        // would make this infinite.
        dpi_variant = 240 / Screen.dpi;
        //End
        placesBigSurface = new List<Locales>();
        // Must run before initDataSesion, which writes the name label, and before ubicarLetreros,
        // which needs the prefabs, scales and roleScene.
        assignComponents();
        // The persistent object must exist and hold a SceneDataContainer with a dataBigSurface
        // entry for its sesion_big_surface_id.
        initDataSesion(GameObject.Find("sceneDataComunication"));

        if (placesBigSurface.Count == 0)
        {
            //Error
            panel_emergente_devolver.SetActive(true);
            ui_explorer.SetActive(false);
            //End
        }
        else
        {
            // -1 has every bit set, so the agent may use every NavMesh area.
            user.areaMask = -1;
            user.transform.Find("user_nav").gameObject.SetActive(false);
            panel_emergente_devolver.SetActive(false);
            ui_explorer.SetActive(true);
            viewLoader.SetActive(false);
            // Signs are created before sessionDataLoad is set. showNearTooltip then runs once so
            // sign visibility is correct from the first frame.
            ubicarLetreros(placesBigSurface);
            sessionDataLoad = true;
            showNearTooltip();
        }

        


    }

	/// <summary>
	/// The order of calls matters: the user is moved first, then taps are handled, then sign
	/// visibility is refreshed from the new position.
	/// </summary>
	void Update () {
        if(sessionDataLoad){
            motionControls();
            hunter();
            showNearTooltip();
        } 
	}

    /// <summary>
    /// Reacts only to a single touch in its Began phase. RaycastAll returns every collider along
    /// the ray up to 120 units, in no guaranteed order, and each hit is checked against both link
    /// tags.
    /// </summary>
    public void hunter() {
        
        if (Input.touchCount == 1)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                // Throw a Ray at the location we tapped in the world
                Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);

                RaycastHit[] hits = Physics.RaycastAll(ray, 120);

                Debug.Log("Primertouch");
                for (int i = 0; i < hits.Length; i++)
                {
                    Debug.Log("Resibio algo " + hits[i].collider.gameObject.name);
                    // An AR/VR link shows the loader and hides the explorer, then branches on
                    // dataLinkexplorar.type: 0 loads the AR scene, and any other value loads the
                    // VR scene with the link's url_360.
                    if (hits[i].collider.gameObject.tag == "place_link_ar")
                    {
                        Debug.Log("Has ganado un premio");
                        viewLoader.SetActive(true);
                        ui_explorer.SetActive(false);
                        int type = hits[i].collider.gameObject.GetComponent<dataLinkexplorar>().type;
                        Debug.Log("Type captured" + hits[i].collider.gameObject.GetComponent<dataLinkexplorar>().type);

                        if (type == 0)
                        {
                            Debug.Log("Type captured" + hits[i].collider.gameObject.GetComponent<dataLinkexplorar>().classObjectAr);
                            GameObject persistent = GameObject.Find("sceneDataComunication");
                            // The communication object survives the scene load, so the session
                            // fields written below reach the loaded scene.
                            DontDestroyOnLoad(persistent);
                            persistent.AddComponent<SceneDataContainer>();
                            persistent.GetComponent<SceneDataContainer>().premios_de_gransuperficie_class_1 = null;
                            persistent.GetComponent<SceneDataContainer>().sesion_token = sesionToken;
                            // The venue id written here is a fixed string, and the same key is
                            // used for the dataBigSurface entry below.
                            persistent.GetComponent<SceneDataContainer>().sesion_big_surface_id = "352";
                            persistent.GetComponent<SceneDataContainer>().sesion_uid = sesionUid;
                            // The sensor flags are stored as "1"/"0", the same encoding
                            // initDataSesion parses.
                            if (sensorGyro)
                            {
                                persistent.GetComponent<SceneDataContainer>().sensorGyro = "1";
                            }
                            else
                            {
                                persistent.GetComponent<SceneDataContainer>().sensorGyro = "0";
                            }
                            if (sensorCompass)
                            {
                                persistent.GetComponent<SceneDataContainer>().sensorCompass = "1";
                            }
                            else
                            {
                                persistent.GetComponent<SceneDataContainer>().sensorCompass = "0";
                            }

                            // The original coordinates read at startup are passed on unchanged.
                            persistent.GetComponent<SceneDataContainer>().coordenadasOriginales = firstCoordinates;
                            // The entry is set, not added, so a second link on the same ray (or a
                            // later tap) replaces it.
                            persistent.GetComponent<SceneDataContainer>().dataBigSurface["352"] = new DataBigSurface(null, "Tienda Ejemplo", string.Empty, string.Empty, string.Empty, string.Empty);
                            SceneManager.LoadScene("ArScene");

                        }
                        else
                        {
                            GameObject persistent = GameObject.Find("sceneDataComunication");
                            DontDestroyOnLoad(persistent);
                            persistent.AddComponent<SceneDataContainer>();
                            persistent.GetComponent<SceneDataContainer>().premios_de_gransuperficie_class_1 = null;
                            persistent.GetComponent<SceneDataContainer>().sesion_token = sesionToken;
                            persistent.GetComponent<SceneDataContainer>().sesion_big_surface_id = "352";
                            persistent.GetComponent<SceneDataContainer>().sesion_uid = sesionUid;
                            // In the VR branch, the link's 360 URL goes in the last DataBigSurface
                            // argument; the AR branch passes an empty string there.
                            persistent.GetComponent<SceneDataContainer>().dataBigSurface["352"] = new DataBigSurface(null, "Tienda Ejemplo", string.Empty, string.Empty, string.Empty, hits[i].collider.gameObject.GetComponent<dataLinkexplorar>().url_360);
                            if (sensorGyro)
                            {
                                persistent.GetComponent<SceneDataContainer>().sensorGyro = "1";
                            }
                            else
                            {
                                persistent.GetComponent<SceneDataContainer>().sensorGyro = "0";
                            }
                            if (sensorCompass)
                            {
                                persistent.GetComponent<SceneDataContainer>().sensorCompass = "1";
                            }
                            else
                            {
                                persistent.GetComponent<SceneDataContainer>().sensorCompass = "0";
                            }
                            persistent.GetComponent<SceneDataContainer>().coordenadasOriginales = firstCoordinates;

                            SceneManager.LoadScene("VrScene");
                            
                            Debug.Log("Type captured" + hits[i].collider.gameObject.GetComponent<dataLinkexplorar>().url_360);

                            Debug.Log("Donwload 360 " + hits[i].collider.gameObject.GetComponent<dataLinkexplorar>().url_360);


                        }
                    }
                    // A venue link switches venue through the one-argument launchScene, which
                    // leaves the back-navigation entries untouched.
                    if (hits[i].collider.gameObject.tag == "subBigSurfaceLink")
                    {
                        launchScene(hits[i].collider.gameObject.GetComponent<dataLinkexplorar>().idCompanyLink);
                    }
                }
            }

        }
    }

    /// <summary>
    /// Switches to another venue without recording or clearing a back-navigation entry, unlike the
    /// two-argument overload.
    /// </summary>
    public void launchScene(string idCompany) {
        SceneDataContainer sDContainer_ = GameObject.Find("sceneDataComunication").GetComponent<SceneDataContainer>();
        sDContainer_.sesion_big_surface_id = idCompany;
        // The id is stored before the load starts so the loaded scene reads the new venue. The
        // venue's data and bundle version are fetched first; waitForData then loads its scene.
        StartCoroutine(roleScene.waitForData(idCompany));
    }

    /// <summary>
    /// Reads the session fields from the persistent container.
    /// </summary>
    void initDataSesion(GameObject persistent)
    {
        sesionBigSurfaceId = persistent.GetComponent<SceneDataContainer>().sesion_big_surface_id; // id solicitado
        // The venue's places and display name are looked up in dataBigSurface under the requested
        // id read on the line above.
        placesBigSurface = persistent.GetComponent<SceneDataContainer>().dataBigSurface[sesionBigSurfaceId].placesOfThisBigSurface;
        sesionNameBigSurface = persistent.GetComponent<SceneDataContainer>().dataBigSurface[sesionBigSurfaceId].sesion_company_name;
        sesionToken = persistent.GetComponent<SceneDataContainer>().sesion_token;
        sesionUid = persistent.GetComponent<SceneDataContainer>().sesion_uid;
        sesionLon = persistent.GetComponent<SceneDataContainer>().coordenadasOriginales.longitude.ToString();
        sesionLat = persistent.GetComponent<SceneDataContainer>().coordenadasOriginales.latitude.ToString();
        firstCoordinates = persistent.GetComponent<SceneDataContainer>().coordenadasOriginales;

        string compass = persistent.GetComponent<SceneDataContainer>().sensorCompass;
        string gyro = persistent.GetComponent<SceneDataContainer>().sensorGyro;

        lblCurrentBigSurfaceName.text = sesionNameBigSurface;


        // Only the exact string "1" turns a sensor on; "0", null or any other value leaves it off.
        if (compass == "1")
        {
            sensorCompass = true;
        }
        else
        {
            sensorCompass = false;
        }

        if (gyro == "1")
        {
            sensorGyro = true;
        }
        else
        {
            sensorGyro = false;
        }
    }

    /// <summary>
    /// Starts RoleScene's AR data coroutine on this behaviour, so the coroutine runs only while
    /// this component exists.
    /// </summary>
    void lauchArModule(string idCompany) {
        StartCoroutine(roleScene.waitForDataAr(idCompany));
    }


    /// <summary>
    /// Keeps back-navigation entries keyed by the current venue id. From venue A to B with no entry
    /// for A, it registers one. If A's entry already holds B, or isBack is true, A's entry is
    /// removed instead. A different entry with isBack false is registered again with B.
    /// </summary>
    public void launchScene(string idCompany, bool isBack)
    {

        SceneDataContainer sDContainer_ = GameObject.Find("sceneDataComunication").GetComponent<SceneDataContainer>();

        if (!SceneDataContainer.sesionDataPreferences.ContainsKey(sesionBigSurfaceId))
        {
            roleScene.registerLastScene(idCompany, sesionBigSurfaceId);
        }
        else
        {

            // The entry of the current venue names the venue it was entered from.
            if (SceneDataContainer.sesionDataPreferences[sesionBigSurfaceId] != idCompany && !isBack)
            {
                roleScene.registerLastScene(idCompany, sesionBigSurfaceId);
            }
            else
            {
                SceneDataContainer.sesionDataPreferences.Remove(sesionBigSurfaceId);
            }
        }
        // The target id is stored before the coroutine starts, as in the one-argument overload.
        sDContainer_.sesion_big_surface_id = idCompany;
        StartCoroutine(roleScene.waitForData(idCompany));
        Debug.Log("Descargar nueva scene estructura  " + GameObject.Find("sceneDataComunication").GetComponent<SceneDataContainer>().urlEstructure);
    }

    /// <summary>
    /// Caches scene references by object name, so every name listed here must be present in the
    /// scene.
    /// </summary>
    void assignComponents()
    {

        panel_emergente_devolver = Utilities.findOnScene("view_error");
        ui_explorer = Utilities.findOnScene("view_explorer_single_level");
        viewLoader = Utilities.findOnScene("viewLoadScene");
        lblCurrentBigSurfaceName = Utilities.findOnScene("lblBigSurfaceName").GetComponent<Text>();

        cm_objet_transform = Utilities.findOnScene("cm_objet_transform");
        cm_objet_transform_2 = Utilities.findOnScene("cm_objet_transform_2");
        cm_objet_transform_3 = Utilities.findOnScene("cm_objet_transform_3");

        // Two legs of 30 and 20 units give a path of 50.
        totalDistanceRoute = Vector3.Distance(cm_objet_transform.transform.position, cm_objet_transform_2.transform.position) + Vector3.Distance(cm_objet_transform_2.transform.position, cm_objet_transform_3.transform.position);

        user = Utilities.findOnScene("nav_navegante").GetComponent<NavMeshAgent>();
        // Measured from the user's starting position, so moving DetectPlaceReference in the scene
        // changes the sign detection radius.
        radioDetect = Vector3.Distance(Utilities.findOnScene("DetectPlaceReference").transform.position, user.transform.position);

        cameraPrincipal = Utilities.findOnScene("cm_camara_principal").GetComponent<Camera>();

        scale_for_cam_ini = Utilities.findOnScene("scale_for_cam_ini").transform.localScale;
        scale_for_cam_run = Utilities.findOnScene("scale_for_cam_run").transform.localScale;

        // roleScene is cached here and then used by ubicarLetreros, launchScene and exit.
        roleScene = GetComponent<RoleScene>();
        btn_back_run = Utilities.findOnScene("btn_back_explorer").GetComponent<Button>();
        btn_back_run.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/ui_ruta/ico_ovalo_simple");
        ico_back_run = Utilities.findOnScene("ico_back_run").GetComponent<Image>();
        ico_back_run.sprite = Resources.Load<Sprite>("UI/ui_ruta/ico_atras");

        bannerPrefab = Resources.Load<GameObject>("prefabs/prefabBannerColor");

        bannerArPrefab = Resources.Load<GameObject>("prefabs/letreros_logo_ar");

        // The back button saves the cache and returns to the Android host through exit.
        btn_back_run.onClick.AddListener(() =>
        {
            exit();
        });
    }

    void runComponents()
    {
    }

    /// <summary>
    /// For each place, looks for a marker named by place_id and a second one named place_id + "_2".
    /// Each marker that is found gets its own banner, parented to the marker's parent and raised
    /// 12.84 above it in local Y. A place with neither marker gets no banner.
    /// </summary>
    private void ubicarLetreros(List<Locales> placesBigSurface_)
    {

        for (int i = 0; i < placesBigSurface_.Count; i++)
        {

            GameObject puntoGeoreferencial = GameObject.Find(placesBigSurface_[i].datos_lugar.place_id);
            GameObject puntoGeoreferencial2 = GameObject.Find(placesBigSurface_[i].datos_lugar.place_id + "_2");

            if (puntoGeoreferencial != null)
            {
                GameObject sendedPrefab = Instantiate(bannerPrefab);
                sendedPrefab.transform.SetParent(puntoGeoreferencial.transform.parent);
                // The first marker's banner starts at ini minus run scale, while the second
                // marker's banner starts at the ini scale.
                sendedPrefab.transform.localScale = scale_for_cam_ini - scale_for_cam_run;
                sendedPrefab.AddComponent<TooltipData>().url_logo = placesBigSurface_[i].datos_sucursal.companysubsidiary_image_url;
                sendedPrefab.GetComponent<TooltipData>().solicitud_descarga = false;
                sendedPrefab.transform.localPosition = new Vector3(puntoGeoreferencial.transform.localPosition.x, (puntoGeoreferencial.transform.localPosition.y + 12.84f), puntoGeoreferencial.transform.localPosition.z);
                TextMesh TM_lbl_ = (sendedPrefab.transform.Find("lbl")).GetComponent<TextMesh>();
                TM_lbl_.text = placesBigSurface_[i].datos_sucursal.companysubsidiary_name +  "\n" + placesBigSurface_[i].datos_lugar.place_name_id;
                Transform globo_ = (sendedPrefab.transform.Find("globo"));
                // Reading .material gives this sprite its own material instance, so the tint
                // affects only this banner.
                globo_.GetComponent<SpriteRenderer>().material.color = roleScene.bannerColor;
                // The label colour is chosen from the banner colour by
                // Utilities.setColorByBackGround.
                TM_lbl_.color = Utilities.setColorByBackGround(roleScene.bannerColor, TM_lbl_);

                Transform logo_container_ = (sendedPrefab.transform.Find("logo_container"));
                Transform logo_container_2_ = (logo_container_.Find("logo_container_id"));

                // The label and logo are placed at the origin so their bounds are measured from a
                // known layout.
                TM_lbl_.transform.localPosition = Vector3.zero;
                logo_container_.localPosition = Vector3.zero;

                globo_.position = TM_lbl_.GetComponent<Renderer>().bounds.center;
                // Works out to (label extent + 2 × logo extent) / balloon extent. For example,
                // label 3, logo 1 and balloon 2 give 2.5, so the balloon widens to cover the label
                // and logo together.
                float new_x = (TM_lbl_.GetComponent<Renderer>().bounds.extents.x / globo_.GetComponent<SpriteRenderer>().bounds.extents.x) + ((logo_container_.GetComponent<Renderer>().bounds.extents.x * 4) / (globo_.GetComponent<SpriteRenderer>().bounds.extents.x * 2));
                float new_y = logo_container_.GetComponent<Renderer>().bounds.extents.y / globo_.GetComponent<SpriteRenderer>().bounds.extents.y;
                globo_.localScale = new Vector3(globo_.localScale.x * new_x, globo_.localScale.y * (new_y + (new_y / 4)), 1);
                globo_.localPosition = Vector3.zero;

                // Shifts the logo right in world space by half the balloon's width minus
                // two-thirds of the logo's width. A 10-wide balloon and 3-wide logo give 3. It
                // also shifts the logo 0.2 in Z.
                logo_container_.Translate(new Vector3((((globo_.GetComponent<Renderer>().bounds.size.x / 2) - (logo_container_.GetComponent<Renderer>().bounds.size.x / 1.5f))), 0, 0.2f), Space.World);
                TM_lbl_.transform.localPosition = logo_container_.localPosition;
                // The label starts at the logo's spot and moves left by 0.7 logo widths.
                TM_lbl_.transform.Translate(new Vector3((-logo_container_.GetComponent<Renderer>().bounds.size.x * 0.7f), 0, 0), Space.World);
                // The tag lets escalarLetreros find the banner. The "_letrero" name is how
                // showNearTooltip finds it from a marker named place_id.
                sendedPrefab.tag = "letreros";
                sendedPrefab.name = placesBigSurface_[i].datos_lugar.place_id + "_letrero";


                string new_name = placesBigSurface_[i].datos_lugar.place_id + "logo";
                // The logo child is named from the marker name plus "logo", the same two parts
                // showNearTooltip passes to dowloadImgPlaceLogoExterna.
                logo_container_2_.name = new_name;

            }

            // Same layout as the first marker, with the ini scale and "_2" names. showNearTooltip
            // finds this banner when the second marker is tagged "objetivo".
            if (puntoGeoreferencial2 != null)
            {
                GameObject sendedPrefab = Instantiate(bannerPrefab);
                sendedPrefab.transform.SetParent(puntoGeoreferencial2.transform.parent);
                sendedPrefab.transform.localScale = scale_for_cam_ini;
                sendedPrefab.AddComponent<TooltipData>().url_logo = placesBigSurface_[i].datos_sucursal.companysubsidiary_image_url;
                sendedPrefab.GetComponent<TooltipData>().solicitud_descarga = false;
                sendedPrefab.transform.localPosition = new Vector3(puntoGeoreferencial2.transform.localPosition.x, (puntoGeoreferencial2.transform.localPosition.y + 12.84f), puntoGeoreferencial2.transform.localPosition.z);
                TextMesh TM_lbl_ = (sendedPrefab.transform.Find("lbl")).GetComponent<TextMesh>();
                TM_lbl_.text = placesBigSurface_[i].datos_sucursal.companysubsidiary_name + "\n" + placesBigSurface_[i].datos_lugar.place_name_id;
                Transform globo_ = (sendedPrefab.transform.Find("globo"));
                globo_.GetComponent<SpriteRenderer>().material.color = GetComponent<RoleScene>().bannerColor;
                TM_lbl_.color = Utilities.setColorByBackGround(roleScene.bannerColor, TM_lbl_);

                Transform logo_container_ = (sendedPrefab.transform.Find("logo_container"));
                Transform logo_container_2_ = (logo_container_.Find("logo_container_id"));

                TM_lbl_.transform.localPosition = Vector3.zero;
           
                logo_container_.localPosition = Vector3.zero;

                globo_.position = TM_lbl_.GetComponent<Renderer>().bounds.center;
                float new_x = (TM_lbl_.GetComponent<Renderer>().bounds.extents.x / globo_.GetComponent<SpriteRenderer>().bounds.extents.x) + ((logo_container_.GetComponent<Renderer>().bounds.extents.x * 4) / (globo_.GetComponent<SpriteRenderer>().bounds.extents.x * 2));
                float new_y = logo_container_.GetComponent<Renderer>().bounds.extents.y / globo_.GetComponent<SpriteRenderer>().bounds.extents.y;
                globo_.localScale = new Vector3(globo_.localScale.x * new_x, globo_.localScale.y * (new_y + (new_y / 4)), 1);
                globo_.localPosition = Vector3.zero;

                logo_container_.Translate(new Vector3((((globo_.GetComponent<Renderer>().bounds.size.x / 2) - (logo_container_.GetComponent<Renderer>().bounds.size.x / 1.5f))), 0, 0.2f), Space.World);
                TM_lbl_.transform.localPosition = logo_container_.localPosition;
                
                TM_lbl_.transform.Translate(new Vector3((-logo_container_.GetComponent<Renderer>().bounds.size.x * 0.7f), 0, 0), Space.World);
                sendedPrefab.tag = "letreros";
                sendedPrefab.name = placesBigSurface_[i].datos_lugar.place_id + "_2_letrero";
                string new_name = placesBigSurface_[i].datos_lugar.place_id + "_2logo";
                logo_container_2_.name = new_name;
            }
        }

    }

    /// <summary>
    /// Applies one uniform scale to every active object tagged "letreros", so banners from both
    /// markers end up the same size.
    /// </summary>
    private void escalarLetreros(Vector3 new_scale)
    {
        GameObject[] puntoLetrero = GameObject.FindGameObjectsWithTag("letreros");

        if (puntoLetrero.Length != 0)
        {
            for (int p = 0; p < puntoLetrero.Length; p++)
            {
                puntoLetrero[p].transform.localScale = new_scale;
            }
        }
    }


    /// <summary>
    /// One finger drags the user. Two fingers both rotate the user and pinch-zoom the camera in the
    /// same frame. Any other touch count does nothing.
    /// </summary>
    void motionControls() {
        switch (Input.touchCount)
        {
            case 1:
                if (Input.GetTouch(0).phase == TouchPhase.Moved)
                {
                    DelegateManager.setPointToLook(cameraPrincipal.transform.position);
                    // A one-finger drag cancels any rotation gesture, so the next two-finger touch
                    // starts a new one.
                    initialRotationEuler = Vector3.zero;
                    rotatingGesture = false;
                    Vector3 touchDeltaPosition = Input.GetTouch(0).deltaPosition;
                    // Drag is measured in tenths of the screen width. On a 1080-wide screen, a
                    // delta of (54, -108) pixels gives x -0.5 and z 1, so the user moves opposite
                    // to the finger.
                    float scale = Screen.width * 0.1f;
                    float z = -touchDeltaPosition.y / scale;
                    float x = -touchDeltaPosition.x / scale;
                    float z_ = 50f * z;
                    float x_ = 50f * x;
                    // The zoom term adds speed as the camera moves down the path. With factor 60
                    // and zoomDif 50, the example gives z__ -15 and x__ 30. The step per second is
                    // then (-25 - 15, 80) in local X and Z.
                    float z__ = factorIncreaseMoveByZoom * (zoomDif / 100) * x;
                    float x__ = factorIncreaseMoveByZoom * (zoomDif / 100) * z;

                    if (Input.GetTouch(0).phase == TouchPhase.Stationary)
                    {
                        z_ = 0;
                        x_ = 0;
                        x__ = 0;
                        z__ = 0;
                    }
                    // Moves the transform directly along the user's own axes, scaled by frame
                    // time.
                    user.transform.Translate(Time.deltaTime * (x_ + z__), 0, (Time.deltaTime * (z_ + x__)), Space.Self);
                    
                    DelegateManager.setPointToLook(cameraPrincipal.transform.position);
                }
                break;
            case 2:
                if (Input.GetTouch(1).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Stationary)
                {
                    if (!rotatingGesture)
                    {
                        // The gesture begins only if the fingers are more than rotGestureWidth
                        // apart; otherwise the check repeats on the next frame.
                        startVector = Input.GetTouch(1).position - Input.GetTouch(0).position;
                        rotatingGesture = startVector.sqrMagnitude > rotGestureWidth * rotGestureWidth;
                        initialRotationEuler = user.transform.rotation.eulerAngles;
                    }
                    else
                    {
                        Vector2 nowVector = Input.GetTouch(1).position - Input.GetTouch(0).position;
                        float angle = Vector2.Angle(startVector, nowVector);
                        // Vector2 converts to Vector3 with z 0, so cross.z carries the turn
                        // direction. Starting at (100, 0) and ending at (0, 100) gives an angle of
                        // 90 and a cross.z of 10000, so 90 is added to Y.
                        Vector3 cross = Vector3.Cross(startVector, nowVector);
                        if (angle > rotAngleMinimum)
                        {
                            if (cross.z > 0)
                            {
                                user.transform.rotation = Quaternion.Euler(new Vector3(initialRotationEuler.x, initialRotationEuler.y + angle, initialRotationEuler.z));
                            }
                            else if (cross.z < 0)
                            {
                                user.transform.rotation = Quaternion.Euler(new Vector3(initialRotationEuler.x, initialRotationEuler.y - angle, initialRotationEuler.z));
                            }
                            DelegateManager.setPointToLook(cameraPrincipal.transform.position);
                        }

                    }
                }
                
                // Lifting the second finger ends the rotation, so the next two-finger touch
                // captures a fresh start vector.
                if (Input.GetTouch(1).phase == TouchPhase.Ended)
                {
                    rotatingGesture = false;
                    initialRotationEuler = Vector3.zero;
                }
                // Store both touches.
                Touch touchZero = Input.GetTouch(0);
                Touch touchOne = Input.GetTouch(1);

                // Find the position in the previous frame of each touch.
                Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
                Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

                // Find the magnitude of the vector (the distance) between the touches in each frame.
                float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
                float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;
                // Find the difference in the distances between each frame.
                float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

                // The pinch change is a percentage scaled by screen width. Spreading the fingers
                // 36 pixels on a 1080-wide screen gives -10, and on a 50-unit path that is -5
                // units.
                float zoomValueCurrent = deltaMagnitudeDiff * 3 * 100 / Screen.width;

                //Distancia asignada para recorrer. 
                float distanceToRun = totalDistanceRoute * (zoomValueCurrent / 100);
                Vector3 currentCameraPosition = cameraPrincipal.transform.position;
                //Distancia de camara a punto de inicio 
                float distCamToO1 = Vector3.Distance(currentCameraPosition, cm_objet_transform.transform.position);
                float distO1ToO2 = Vector3.Distance(cm_objet_transform.transform.position, cm_objet_transform_2.transform.position);
                float magForDivPercentage = distO1ToO2 + Vector3.Distance(cm_objet_transform_2.transform.position, cm_objet_transform_3.transform.position);
                float distanceCurrentLength = 0;
                // The camera counts as being on the first leg while its distance to the first
                // anchor is no more than that leg's length.
                if (distCamToO1 <= distO1ToO2)
                {
                    float distO1ToO2_ = Vector3.Distance(cm_objet_transform.transform.position, cm_objet_transform_2.transform.position);
                    float distO1ToCurrent = Vector3.Distance(cm_objet_transform.transform.position, currentCameraPosition);
                    distanceCurrentLength = distO1ToCurrent;
                    float o1ToO2_Percentage = (distO1ToCurrent * 100) / distO1ToO2_;

                    float angleRotationLook = cm_objet_transform_2.transform.localRotation.eulerAngles.x - cm_objet_transform.transform.localRotation.eulerAngles.x;
                    // The tilt is interpolated along the leg. With anchor X angles of 10 and 40
                    // and the camera 25% along, the tilt becomes 10 + 30 × 0.25 = 17.5.
                    float newRotationCam = (angleRotationLook * o1ToO2_Percentage) / 100;

                    float rotationX = cm_objet_transform.transform.localRotation.eulerAngles.x;
                    float lookAndGo = newRotationCam + rotationX;

                    Vector3 newLook = new Vector3(lookAndGo, 0, 0);

                    cameraPrincipal.transform.localRotation = Quaternion.Euler(newLook);

                    // Spreading the fingers gives a negative distance, so subtracting it moves the
                    // camera back toward the first anchor. Pinching moves it toward the second
                    // anchor.
                    if (deltaMagnitudeDiff < 0)
                    {
                        // Backward movement stops once the camera is within 1 unit of the first
                        // anchor.
                        if (Vector3.Distance(cm_objet_transform.transform.position, currentCameraPosition) >= 1)
                        {
                            Vector3 directionVector = (cm_objet_transform.transform.localPosition - cameraPrincipal.transform.localPosition).normalized;
                            cameraPrincipal.transform.localPosition -= (directionVector * distanceToRun);
                        }
                    }
                    else
                    {
                        Vector3 directionVector = (cm_objet_transform_2.transform.localPosition - cameraPrincipal.transform.localPosition).normalized;
                        cameraPrincipal.transform.localPosition += (directionVector * distanceToRun);
                    }
                }
                else
                {
                    float distObj2ToObj3 = Vector3.Distance(cm_objet_transform_3.transform.position, cm_objet_transform_2.transform.position);
                    float distO2ToCurrent = Vector3.Distance(cm_objet_transform_2.transform.position, currentCameraPosition);
                    // Position along the whole path is the first leg plus the distance past the
                    // second anchor.
                    distanceCurrentLength = distO1ToO2 + distO2ToCurrent;
                    float o2ToO3_Percentage = (distO2ToCurrent * 100) / distObj2ToObj3;

                    float angleRotationLook = cm_objet_transform_3.transform.localRotation.eulerAngles.x - cm_objet_transform_2.transform.localRotation.eulerAngles.x;
                    float newRotationCam = (angleRotationLook * o2ToO3_Percentage) / 100;

                    float rotationX = cm_objet_transform_2.transform.localRotation.eulerAngles.x;
                    float lookAndGo = newRotationCam + rotationX;

                    Vector3 newLook = new Vector3(lookAndGo, 0, 0);

                    cameraPrincipal.transform.localRotation = Quaternion.Euler(newLook);

                    // On the second leg, spreading the fingers moves the camera back toward the
                    // second anchor. Pinching moves it on toward the third anchor, and stops
                    // within 1 unit of it.
                    if (deltaMagnitudeDiff < 0)
                    {
                        Vector3 directionVector = (cm_objet_transform_2.transform.localPosition - cameraPrincipal.transform.localPosition).normalized;
                        cameraPrincipal.transform.localPosition -= (directionVector * distanceToRun);
                    }
                    else
                    {
                        if (Vector3.Distance(cm_objet_transform_3.transform.position, currentCameraPosition) >= 1)
                        {
                            Vector3 directionVector = (cm_objet_transform_3.transform.localPosition - cameraPrincipal.transform.localPosition).normalized;
                            cameraPrincipal.transform.localPosition += (directionVector * distanceToRun);
                        }
                    }

                }
                // For example, 35 units along a 50-unit path gives a zoomDif of 70.
                zoomDif = (distanceCurrentLength * 100) / magForDivPercentage;

                float mayor = scale_for_cam_ini.x - scale_for_cam_run.x;
                // With ini.x 2, run.x 1 and zoomDif 70, the scale is 1 × 0.7 + 1 = 1.7.
                float scaleIncremental = (mayor * zoomDif / 100) + scale_for_cam_run.x;
                escalarLetreros(new Vector3(scaleIncremental, scaleIncremental, scaleIncremental));
                DelegateManager.setPointToLook(cameraPrincipal.transform.position);

                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Resets the time scale, saves RoleScene's cache, then calls the Android host's static
    /// ReturnToMainActivity, passing the current Unity activity.
    /// </summary>
    public void exit()
    {
        Time.timeScale = 1;
       //Guadar estados anteriores de las Bigsurfaces cargadas. 
        roleScene.saveDataInCache();
        Debug.LogError("saved data in cache");
        

        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaClass customPlayer = new AndroidJavaClass("com.lantedex.unity.UnityPlayerActivity");
        customPlayer.CallStatic("ReturnToMainActivity", activity);
    }

    /// <summary>
    /// Runs every frame. For each object tagged "objetivo", it finds the sign named after it plus
    /// "_letrero" and toggles the sign's renderers by distance.
    /// </summary>
    private void showNearTooltip()
    {

        GameObject[] puntoGeoreferenciado = GameObject.FindGameObjectsWithTag("objetivo");

        for (int i = 0; i < puntoGeoreferenciado.Length; i++)
        {
            // The sign object itself stays active and only its renderers toggle, so tag lookups
            // still find it while it is hidden.
            GameObject obj_letrero = Utilities.findOnScene(puntoGeoreferenciado[i].name + "_letrero");

            float distancia = Vector3.Distance(puntoGeoreferenciado[i].transform.position, user.transform.position);
            // The check is strict, so a marker exactly at radioDetect counts as far.
            bool isNear = (Vector3.Distance(puntoGeoreferenciado[i].transform.position, user.transform.position) < radioDetect);

            if (isNear)
            {
                if (obj_letrero != null)
                {
                    // The first time a sign comes near, its logo download is requested. The flag
                    // is set even when SceneController is missing, so the request is never
                    // retried.
                    if (!obj_letrero.GetComponent<TooltipData>().solicitud_descarga)
                    {
                        GameObject root = Utilities.findOnScene("SceneController");
                        if (root)
                        {
                            root.GetComponent<RoleScene>().dowloadImgPlaceLogoExterna(puntoGeoreferenciado[i].name, "logo", obj_letrero.GetComponent<TooltipData>().url_logo);
                        }
                        else
                        {
                            Debug.LogError("Objeto no encontrado");
                        }
                        obj_letrero.GetComponent<TooltipData>().solicitud_descarga = true;
                    }
                   
                    Transform letreroObjFondo = obj_letrero.transform.Find("globo");
                    Transform letreroObjLbl = obj_letrero.transform.Find("lbl");
                    Transform logo_container_ = obj_letrero.transform.Find("logo_container");

                    // Shows the logo, balloon and label together. The far branch below hides the
                    // same three renderers.
                    logo_container_.GetComponent<MeshRenderer>().enabled = true;
                    letreroObjFondo.GetComponent<SpriteRenderer>().enabled = true;
                    letreroObjLbl.GetComponent<MeshRenderer>().enabled = true;
                }
            }
            else
            {

                if (obj_letrero != null)
                {
                    Transform letreroObjFondo = obj_letrero.transform.Find("globo");
                    Transform letreroObjLbl = obj_letrero.transform.Find("lbl");
                    Transform logo_container_ = obj_letrero.transform.Find("logo_container");

                    logo_container_.GetComponent<MeshRenderer>().enabled = false;
                    letreroObjFondo.GetComponent<SpriteRenderer>().enabled = false;
                    letreroObjLbl.GetComponent<MeshRenderer>().enabled = false;
                }
            }


        }

    }
}//End code block Class
