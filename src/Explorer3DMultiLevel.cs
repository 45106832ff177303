/*
 * Runs a touch-driven explorer for a venue split into stacked levels: Start looks up scene objects
 * by name, copies session data from the persistent sceneDataComunication object and opens the
 * level selector. Choosing a level through assingLevelDone drops the NavMeshAgent user to that
 * level's height, builds a banner over each listed place and files every tagged place under a
 * level by its height. From then on, dataStarted lets Update keep only the current level active,
 * turn one-finger drags into movement and two-finger gestures into yaw and a zoom along a
 * three-marker camera path, and show banners only near the user.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.Networking;

using CaldaRen;

 
/// <summary>
/// Reads RoleScene, ElegirPiso and level_act through GetComponent on its own GameObject, so those
/// components must sit beside it.
/// </summary>
public class Explorer3DMultiLevel : MonoBehaviour
{  
    /// <summary>
    /// Moved and tilted by the pinch zoom in motionControls; its position is also the point handed
    /// to DelegateManager.setPointToLook.
    /// </summary>
    private Camera cameraPrincipal;
    /// <summary>
    /// Its depth is -2 while exploring and 0 while the level selector is open, which decides
    /// whether it draws over the main camera.
    /// </summary>
    private Camera cameraPreView;
    
    #region params generales

        /// <summary>
        /// Replaced in assignComponents by createListLevels with the objects piso1..pisoN, so index
        /// i holds level i + 1 and level numbers are 1-based.
        /// </summary>
        public List<GameObject> levelList;
      
        public GameObject bannerPrefab;     
        public GameObject bannerArPrefab;


        /// <summary>
        /// Three markers that form the zoom path: the camera runs from the first to the second,
        /// then from the second to the third, and its X tilt is blended between the markers' local
        /// X rotations.
        /// </summary>
        public GameObject cm_objet_transform;
        public GameObject cm_objet_transform_2;
        public GameObject cm_objet_transform_3; 

        public GameObject panel_emergente_devolver;        
        public GameObject ui_explorer;
        public GameObject ui_ruta;
        public GameObject ui_select_piso;

        public GameObject levelsConteiner;  
        
        public GameObject bg_surface_select_level;

        public GameObject viewLoader;


        public GameObject PlanoVisual;

    #endregion   

      
    #region params Objects it could be

      
        /// <summary>
        /// Local scales copied from two scene objects: banners are created at the ini scale, and
        /// zooming blends banner scale between the run scale (zoomDif 0) and the ini scale (zoomDif
        /// 100).
        /// </summary>
        private Vector3 scale_for_cam_ini;  
        private Vector3 scale_for_cam_run;
      
        private NavMeshAgent user;

        private Button btn_back_explorer;
        private Button btn_back_select_level;

        private Image ico_back_run;

        private Text labelCurrentLevel;
        private Text lblCurrentBigSurfaceName;

        /// <summary>
        /// Every child of cnt_levels, passed to Utilities.getLevelName to label the current level.
        /// </summary>
        private List<Transform> infoLevel;
        private List<Locales> placesBigSurface;


        private Coordinate firstCoordinates;

        private RoleScene roleScene;

        private string urlBigSurfaceLogo;
        private string sesionToken;
        private string sesionUid;
        private string sesionBigSurfaceId;
        private string sesionLon;
        private string sesionLat;
        private string sesionNameBigSurface;
        private float dpi_variant;
        private float acuracy_transf_w;
        private float acuracy_transf_h ; 
        /// <summary>
        /// Length of the marker path first-to-second plus second-to-third, measured once in
        /// assignComponents; a pinch is turned into a share of this length.
        /// </summary>
        private float totalDistanceRoute;


        private bool sensorCompass;
        private bool sensorGyro;
        private bool sessionDataLoad;
        private bool rotatingGesture = false;

        /// <summary>
        /// Distance, measured once at startup, from DetectPlaceReference to the user; places on the
        /// current level closer than this show their banner.
        /// </summary>
        private float radioDetect;

    #endregion



    #region Params has been changed by other scripts
       
        /// <summary>
        /// Written by showCurrentLevel from level_act and compared with each place's
        /// places_info.level in showNearTooltip.
        /// </summary>
        public int pisoActual = 0;
        public int levelsCount = 0;
        /// <summary>
        /// False until assingLevelDone runs; it gates all per-frame work in Update and the refresh
        /// in setPisoActual.
        /// </summary>
        public bool dataStarted = false;

    #endregion  

    #region Gestures variables
        
        private float screenSize;  
        /// <summary>
        /// Camera progress along the marker path as a percentage (0 at the first marker, 100 at the
        /// third); starts at 50 and is recomputed on every two-finger frame.
        /// </summary>
        private float zoomDif = 50; 
        /// <summary>
        /// 1-based level number; showCurrentLevel treats 0 from level_act as no level and leaves
        /// the scene unchanged.
        /// </summary>
        private int level;
        
        /// <summary>
        /// Fingers must start more than 20 pixels apart (compared squared, against 400) before a
        /// rotation begins, and the twist must pass 3 degrees before the user turns.
        /// </summary>
        private float rotGestureWidth = 20f;
        private float rotAngleMinimum = 3f;        
        /// <summary>
        /// Rotation captured when the two-finger gesture began; each frame sets yaw from it plus
        /// the whole twist angle, so turns do not accumulate frame by frame.
        /// </summary>
        private Vector3 initialRotationEuler;
        private Vector2 startVector;                

        /// <summary>
        /// 60% of RoleScene.bigSurfaceArea, set in Start; for an area of 1000 it is 600, and it
        /// scales the zoom-dependent part of the drag speed.
        /// </summary>
        private float factorIncreaseMoveByZoom;
    #endregion

    // Use this for initialization
    void Start()
    {
        // The inspector value is replaced by the scene object of that name, so the field must
        // point to an object with a Renderer.
        PlanoVisual = Utilities.findOnScene("PlanoVisual");
        //Desactivar Plano que cubre sismulacion 3d
        PlanoVisual.GetComponent<Renderer>().enabled = false;
       

        zoomDif = 50;
        rotatingGesture = false;

        GameObject preload = Utilities.findOnScene("Preload");
        if (preload)  
        {
            preload.SetActive(false);
        }
        dataStarted = false;
       
        
        // Ratios of a 1440x2560 reference screen to the real one: on a screen 720 wide,
        // acuracy_transf_w is 1440 * 0.01 / 720 = 0.02.
        var referenceWidth = 1440f;
        var referenceHeight = 2560f;
        
        acuracy_transf_w = ((referenceWidth) * 0.01f) / Screen.width; //( old_w*0.01)/ new_size 
        acuracy_transf_h = ((referenceHeight) * 0.01f) / Screen.height; //( old_h*0.01)/ new_size


        screenSize = Mathf.Max(Screen.width, Screen.height);

        // For a 480 dpi screen this is 240 / 480 = 0.5.
        dpi_variant = 240 / Screen.dpi;

        factorIncreaseMoveByZoom = GetComponent<RoleScene>().bigSurfaceArea * 0.60f;
           

        // Placeholder only; initDataSesion replaces it with the list held by the session
        // container.
        placesBigSurface = new List<Locales>();
        // assignComponents must run first: initDataSesion writes to lblCurrentBigSurfaceName, and
        // later lines use user, the cameras and the UI panels it finds.
        assignComponents(); //Load componentes escenas
        initDataSesion(GameObject.Find("sceneDataComunication"));

        // Runs as a coroutine, so the background image appears after Start returns;
        // urlBigSurfaceLogo is only set once initDataSesion has run.
        StartCoroutine(imagenes.dowloadImg(urlBigSurfaceLogo, bg_surface_select_level));
       

        // Start state: only the level selector is visible; the explorer UI waits for
        // assingLevelDone.
        panel_emergente_devolver.SetActive(false);
        ui_explorer.SetActive(false);  
      
        viewLoader.SetActive(false);
        ui_select_piso.SetActive(true);     

        // An area mask of -1 sets every bit, letting the agent use every NavMesh area.
        user.areaMask = -1;
        user.transform.Find("user_nav").gameObject.SetActive(false);
    }

    /// <summary>
    /// Called when a level is first chosen. Setting dataStarted before the check means Update keeps
    /// running even when the venue has no places and the error panel is shown instead of the
    /// explorer. Banners are built before calculateLevelOfPlaces, and showNearTooltip(false) leaves
    /// banners on other levels untouched; the next Update call, with true, applies the computed
    /// levels.
    /// </summary>
    public void assingLevelDone(int levelSelected)
    {
        //Activando comprobaiones
        setLevelForUser(levelSelected);
        ui_explorer.SetActive(true);
        cameraPreView.depth = -2;

        dataStarted = true;

        if (placesBigSurface.Count == 0)
        {
            panel_emergente_devolver.SetActive(true);
            ui_explorer.SetActive(false);
        }
        else
        {
                  
            ubicarLetreros(placesBigSurface);
            showNearTooltip(false);
            sessionDataLoad = true;
            calculateLevelOfPlaces();  
        }
      
    }

    /// <summary>
    /// Used when a level is picked again during a run: moves the user and restores the explorer
    /// view without rebuilding banners or touching dataStarted.
    /// </summary>
    public void assingLevelDoneInRun(int levelSelected)
    {
        setLevelForUser(levelSelected);
        ui_explorer.SetActive(true);
        cameraPreView.depth = -2;        
    }

    /// <summary>
    /// The agent is disabled during the jump so it does not hold the old position, then re-enabled
    /// to settle on the new level's NavMesh. levelSelected is 1-based: choosing 2 uses
    /// levelList[1]'s height and keeps the user's X and Z.
    /// </summary>
    public void setLevelForUser(int levelSelected) 
    {       
        user.enabled = false;
        user.transform.position = new Vector3(user.transform.position.x , levelList[levelSelected - 1].transform.position.y, user.transform.position.z);   
        user.enabled = true;
        level = levelSelected;     
    }    

    /// <summary>
    /// Copies session values from the SceneDataContainer on the given object; the venue entry is
    /// looked up in dataBigSurface by sesion_big_surface_id, so that id must be present there.
    /// </summary>
    private void initDataSesion(GameObject persistent)
    {
        sesionToken = persistent.GetComponent<SceneDataContainer>().sesion_token;
        sesionUid = persistent.GetComponent<SceneDataContainer>().sesion_uid;
        sesionBigSurfaceId = persistent.GetComponent<SceneDataContainer>().sesion_big_surface_id;
        sesionLon = persistent.GetComponent<SceneDataContainer>().coordenadasOriginales.longitude.ToString();
        sesionLat = persistent.GetComponent<SceneDataContainer>().coordenadasOriginales.latitude.ToString();
       
        placesBigSurface = persistent.GetComponent<SceneDataContainer>().dataBigSurface[sesionBigSurfaceId].placesOfThisBigSurface;
        
        sesionNameBigSurface = persistent.GetComponent<SceneDataContainer>().dataBigSurface[sesionBigSurfaceId].sesion_company_name;
        urlBigSurfaceLogo = persistent.GetComponent<SceneDataContainer>().dataBigSurface[sesionBigSurfaceId].company_logo_url;
        firstCoordinates = persistent.GetComponent<SceneDataContainer>().coordenadasOriginales;

        string compass = persistent.GetComponent<SceneDataContainer>().sensorCompass;
        string gyro = persistent.GetComponent<SceneDataContainer>().sensorGyro;
        lblCurrentBigSurfaceName.text = sesionNameBigSurface;


        // Only the exact string "1" turns a sensor flag on; any other value, null included, leaves
        // it off.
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

    void Update()
    {
        if (dataStarted)
        {
        // While the selector is open, levels are not switched, so toCorrectLevel can keep every
        // level visible.
        if (!ui_select_piso.activeSelf)
            {
                showCurrentLevel();
            }

        // Gestures and banner visibility run every frame once a level has been chosen.
        motionControls();
        showNearTooltip(true);
       
        }       
    }


    /// <summary>
    /// Hands the AR data wait to RoleScene as a coroutine on this component.
    /// </summary>
    private void lauchArModule(string idCompany)
    {      
      StartCoroutine(roleScene.waitForDataAr(idCompany));
    }
    
    /// <summary>
    /// Keeps one remembered entry per venue in the static sesionDataPreferences, keyed by the
    /// current venue id: with no entry, or when heading somewhere other than the remembered venue
    /// and not going back, RoleScene registers the target; going to the remembered venue or going
    /// back removes the entry. The persistent id then switches to the target before its structure
    /// download starts.
    /// </summary>
    private void launchScene(string idCompany,bool isBack) 
    {
        SceneDataContainer persistent = GameObject.Find("sceneDataComunication").GetComponent<SceneDataContainer>();

        //Guarda la escena actual (al hacer foco en un lugar despues en el general en la mismo Gran superficie) 

        bool search = SceneDataContainer.sesionDataPreferences.ContainsKey(sesionBigSurfaceId);

        if (!search)
        {
            roleScene.registerLastScene(idCompany, sesionBigSurfaceId);
        }
        else
        {
            // The venue the current one was entered from: going there, or back, clears the entry.
            string sceneRegisterd = SceneDataContainer.sesionDataPreferences[sesionBigSurfaceId];
            if (sceneRegisterd != idCompany && !isBack)
            {
                roleScene.registerLastScene(idCompany, sesionBigSurfaceId);
            }
            else {
                    SceneDataContainer.sesionDataPreferences.Remove(sesionBigSurfaceId);          
            }
        }
       
        
        persistent.sesion_big_surface_id = idCompany;
        //Descargar estructura primero              
        StartCoroutine(roleScene.waitForData(idCompany));
        // Reads the container again by name to log the structure URL after the id switch.
        Debug.Log("Descargar nueva scene estructura  " + GameObject.Find("sceneDataComunication").GetComponent<SceneDataContainer>().urlEstructure);

    }


    /// <summary>
    /// Binds fields to scene objects found by name and wires the two back buttons. Order matters:
    /// the markers come before totalDistanceRoute, user before radioDetect, and levelsConteiner
    /// before createListLevels.
    /// </summary>
    void assignComponents()
    {      
        GameObject canvas = Utilities.findOnScene("Ui");

        Debug.Log("Asignando iterfaz ");
        viewLoader = Utilities.findOnScene("viewLoadScene");

        
        ui_select_piso = Utilities.findOnScene("view_select_level");
        ui_explorer = Utilities.findOnScene("view_explorer_multi_level");

        panel_emergente_devolver = Utilities.findOnScene("view_error");
        Debug.Log("Iterfaz asignada ");
        // The level selector is started here, before the remaining objects are looked up.
        GetComponent<ElegirPiso>().startLevelSelection();
      
        lblCurrentBigSurfaceName = Utilities.findOnScene("lblBigSurfaceName").GetComponent<Text>();                  

        btn_back_select_level = Utilities.findOnScene("btn_back_select_level").GetComponent<Button>();

        bg_surface_select_level = Utilities.findOnScene("bg_surface_select_level");

        // cnt_levels is read twice: its children fill infoLevel here, and its child count becomes
        // levelsCount below.
        infoLevel = new List<Transform>();

        Transform parentInfoLevels = Utilities.findOnScene("cnt_levels").transform;
        for (int i = 0; i < parentInfoLevels.childCount; i++)
        {
            infoLevel.Add(parentInfoLevels.GetChild(i));
        }

        cm_objet_transform = Utilities.findOnScene("cm_objet_transform");
        cm_objet_transform_2 = Utilities.findOnScene("cm_objet_transform_2");
        cm_objet_transform_3 = Utilities.findOnScene("cm_objet_transform_3");

       
        // Example: markers 80 apart and then 120 apart give a route of 200.
        totalDistanceRoute = Vector3.Distance(cm_objet_transform.transform.position, cm_objet_transform_2.transform.position) + Vector3.Distance(cm_objet_transform_2.transform.position, cm_objet_transform_3.transform.position);

        user = Utilities.findOnScene("nav_navegante").GetComponent<NavMeshAgent>();
        // The user's position at this moment fixes the detection radius for the rest of the
        // session.
        radioDetect =  Vector3.Distance(Utilities.findOnScene("DetectPlaceReference").transform.position, user.transform.position);

        cameraPrincipal = Utilities.findOnScene("cm_camara_principal").GetComponent<Camera>();
        cameraPreView = Utilities.findOnScene("cam_preview").GetComponent<Camera>();

        scale_for_cam_ini = Utilities.findOnScene("scale_for_cam_ini").transform.localScale;
        scale_for_cam_run = Utilities.findOnScene("scale_for_cam_run").transform.localScale;

        roleScene = GetComponent<RoleScene>();

       
        btn_back_explorer = Utilities.findOnScene("btn_back_explorer").GetComponent<Button>();
        btn_back_explorer.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/ui_ruta/ico_ovalo_simple");
        ico_back_run = Utilities.findOnScene("ico_back_run").GetComponent<Image>();
        ico_back_run.sprite = Resources.Load<Sprite>("UI/ui_ruta/ico_atras");

        labelCurrentLevel = Utilities.findOnScene("lblCurrentLevel").GetComponent<Text>();

        bannerPrefab = Resources.Load<GameObject>("prefabs/prefabBannerColor");
        bannerArPrefab = Resources.Load<GameObject>("prefabs/letreros_logo_ar");

        // The explorer back button reopens the level selector; the selector's back button leaves
        // through exit.
        btn_back_explorer.onClick.AddListener(() =>
        {
            toCorrectLevel();
        });

        btn_back_select_level.onClick.AddListener(() =>
        {            
            exit();
        });

        levelsConteiner = Utilities.findOnScene("cnt_levels");
        // levelsCount equals the child count of cnt_levels, and createListLevels expects one
        // object named piso1..pisoN for each.
        levelsCount = levelsConteiner.transform.childCount;
        createListLevels(levelList, levelsCount);       
    }

    /// <summary>
    /// Restores normal time, removes the back listener so it cannot fire twice, saves data through
    /// RoleScene, then through Android's Java bridge calls the static ReturnToMainActivity method
    /// with the current Unity activity; this path relies on the Android runtime.
    /// </summary>
    public void exit() {

        Time.timeScale = 1;
        btn_back_select_level.onClick.RemoveAllListeners();
        ui_select_piso.SetActive(false);

        roleScene.saveDataInCache();
        Debug.LogError("saved data in cache");
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaClass activityWithVuforia = new AndroidJavaClass("com.lantedex.unity.UnityPlayerActivity");
        activityWithVuforia.CallStatic("ReturnToMainActivity", currentActivity);
    }
       

    /// <summary>
    /// Any exception while reaching RadioDetectMultiNivel on nav_navegante, such as the component
    /// being absent, is caught and only logged.
    /// </summary>
    public void enabledRadioDetectMultiLevel()
    {   
        try
        {
            Utilities.findOnScene("nav_navegante").GetComponent<RadioDetectMultiNivel>().UseRadioDetect = true;           
        }catch(Exception error) {
            Debug.Log("Cant acces to component "+ error);
        }
    }

    /// <summary>
    /// Each object tagged objetivo is paired with the banner named after it plus "_letrero". On the
    /// current level a banner shows within radioDetect of the user and hides beyond it; on other
    /// levels it hides only when hideOthersLevels is true. With radioDetect 10, a place 6 away
    /// shows and one 12 away hides.
    /// </summary>
    void showNearTooltip(bool hideOthersLevels)
    {
        GameObject[] objetivos = GameObject.FindGameObjectsWithTag("objetivo");
        string LvlActual;

        for (int i = 0; i < objetivos.Length; i++)
        {
            LvlActual = objetivos[i].GetComponent<places_info>().level.ToString();
            var idLetrero = objetivos[i].name;

            var sameLevel = objetivos[i].GetComponent<places_info>().level == pisoActual;            
         
            GameObject letrero = Utilities.findOnScene(objetivos[i].name + "_letrero");
            if (sameLevel)
            {
                //Destructor comprobaciones
                float distanceShowTooltip = Vector3.Distance(objetivos[i].transform.position, user.transform.position);

                bool nearnArea = Vector3.Distance(objetivos[i].transform.position, user.transform.position) < radioDetect;

                if (nearnArea)
                {                                      
                    if (letrero != null)
                    {                     
                        
                        // solicitud_descarga makes the logo request happen once per banner: it
                        // starts false in ubicarLetreros and is set true here even when
                        // SceneController is missing.
                        if (!letrero.GetComponent<TooltipData>().solicitud_descarga)
                        {
                            //Solicitando descarga Logo
                            GameObject instanceSceneControllerObject = Utilities.findOnScene("SceneController");
                            if (instanceSceneControllerObject)
                            {
                                instanceSceneControllerObject.GetComponent<RoleScene>().dowloadImgPlaceLogoExterna(objetivos[i].name, "logo",
                                letrero.GetComponent<TooltipData>().url_logo);
                            }
                            else {
                                Debug.LogError("Objeto no encontrado");
                            }
                            
                            letrero.GetComponent<TooltipData>().solicitud_descarga = true;
                        }

                        

                        // A banner is shown or hidden by switching the renderers of its balloon,
                        // label and logo container; the GameObject itself stays active.
                        Transform ball = letrero.transform.Find("globo");
                        Transform lbl = letrero.transform.Find("lbl");
                        Transform container_logo = letrero.transform.Find("logo_container");




                        container_logo.GetComponent<MeshRenderer>().enabled = true;
                        ball.GetComponent<SpriteRenderer>().enabled = true;
                        lbl.GetComponent<MeshRenderer>().enabled = true;
                    }
                }
                else
                {
                    if (letrero != null)
                    {                      

                        Transform ball = letrero.transform.Find("globo");
                        Transform lbl = letrero.transform.Find("lbl");
                        Transform container_logo = letrero.transform.Find("logo_container");
                        container_logo.GetComponent<MeshRenderer>().enabled = false;
                        ball.GetComponent<SpriteRenderer>().enabled = false;
                        lbl.GetComponent<MeshRenderer>().enabled = false;
                    }
                }


            }
            else
            {
                if (hideOthersLevels)
                {

                    if (letrero != null)
                    {
                      
                        Transform ball = letrero.transform.Find("globo");
                        Transform lbl = letrero.transform.Find("lbl");
                        Transform container_logo = letrero.transform.Find("logo_container");
                        container_logo.GetComponent<MeshRenderer>().enabled = false;
                        ball.GetComponent<SpriteRenderer>().enabled = false;
                        lbl.GetComponent<MeshRenderer>().enabled = false;
                    }
                }
            }
        }
    }

   


    /// <summary>
    /// Polls level_act each call; for a level of 2 among 3, only levelList[1] is active and the
    /// others are turned off. A 0 result changes nothing.
    /// </summary>
    public void showCurrentLevel()
    {
       

        level = 0;
        level = GetComponent<level_act>().get_lvl_act();

        if (level != 0)
        {
            for (int value = 0; value < levelsCount; value++)
            {
                if ((level - 1) == value)
                {
                    levelList[value].SetActive(true);

                }
                else {
                    levelList[value].SetActive(false);
                }
                   
            }
            labelCurrentLevel.text = Utilities.getLevelName(level, infoLevel);
            pisoActual = level;
           
        }
    }
    /// <summary>
    /// The list argument is not read; the field is rebuilt from piso1 to piso{count}, in order.
    /// </summary>
    private void createListLevels(List<GameObject> list, int _levelsCount)
    {
        levelList = new List<GameObject>();
        for (int i = 1; i <= _levelsCount; i++)
        {
            levelList.Add(Utilities.findOnScene("piso" + i));
        }

    }
    //Gira letreros hacia la camara
    private void LookToCamTurn()
    {
        // Only banners whose first child MeshRenderer is visible to some camera are turned toward
        // the main camera.
        GameObject[] letreros = GameObject.FindGameObjectsWithTag("letreros");
        if (letreros.Length != 0)
        {

            for (int i = 0; i < letreros.Length; i++)
            {
                if (letreros[i].GetComponentInChildren<MeshRenderer>().isVisible)
                {
                    letreros[i].transform.LookAt(cameraPrincipal.transform.position);
                }

            }
        }
    }

    /// <summary>
    /// Shows every level at once for choosing and brings the preview camera back in front with
    /// depth 0; Update stops switching levels while the selector is active.
    /// </summary>
    private void toCorrectLevel(){

       
        foreach (GameObject item in levelList)
        {
            item.SetActive(true);
        }

        ui_explorer.SetActive(false);
        ui_select_piso.SetActive(true);

        cameraPreView.depth = 0;

        GetComponent<ElegirPiso>().toCorrectLevel();
        GetComponent<ElegirPiso>().estado_selector_de_pisos = true;
      }

    /// <summary>
    /// Refreshes banners and the level label for newLevel but does not write pisoActual, so banner
    /// filtering still uses the level last read by showCurrentLevel.
    /// </summary>
    public void setPisoActual(int newLevel)
    {               
        if (dataStarted)
        {
            showNearTooltip(true);
            labelCurrentLevel.text = Utilities.getLevelName(newLevel, infoLevel);
        }
      
    }
    /// <summary>
    /// One touch moves the user; two touches rotate and zoom in the same frame, and the zoom part
    /// runs on every two-finger frame whatever the touch phases are. Touch counts other than 1 or 2
    /// do nothing.
    /// </summary>
    void motionControls()
    {
        switch (Input.touchCount)
        {
            case 1:

                if (Input.GetTouch(0).phase == TouchPhase.Moved) {
                    initialRotationEuler = Vector3.zero;
                    rotatingGesture = false;

                    Vector3 touchDeltaPosition = Input.GetTouch(0).deltaPosition;

                    // Speeds are relative to a tenth of the screen width: on a 1000-pixel screen a
                    // drag of -20 pixels in X gives 0.2, and moves 50 * 0.2 = 10 units per second.
                    float touchInflu = Screen.width * 0.1f;
                    Debug.Log("Diagolan " + Screen.width + " TouchInflu " + touchInflu);

                    float percentTouchOfVerticalMove = -touchDeltaPosition.y / touchInflu;
                    float percentTouchOfHorizontalMove = -touchDeltaPosition.x / touchInflu;
                    Debug.Log("percentTouchOfVerticalMove " + percentTouchOfVerticalMove + " -PosAnterior.x " + -touchDeltaPosition.x);


                    float verticalMove60_ = 50 * percentTouchOfVerticalMove;
                    float horizontalMove60_ = 50 * percentTouchOfHorizontalMove;


                    // Each axis adds a zoom-dependent speed taken from the same finger axis: with
                    // factor 600 and zoomDif 50, that X drag adds 600 * 0.5 * 0.2 = 60, for 70
                    // units per second in all.
                    float verticalMoveByZoom60 = factorIncreaseMoveByZoom * (zoomDif / 100) * percentTouchOfHorizontalMove;
                    float horizontalMoveByZoom60 = factorIncreaseMoveByZoom * (zoomDif / 100) * percentTouchOfVerticalMove;

                    if (Input.GetTouch(0).phase == TouchPhase.Stationary)
                    {
                        verticalMove60_ = 0;
                        horizontalMove60_ = 0;

                        verticalMoveByZoom60 = 0;
                        horizontalMoveByZoom60 = 0;
                    }

                    // Movement is in the user's own frame and scaled by frame time, so speed does
                    // not depend on frame rate.
                    user.transform.Translate(Time.deltaTime * (horizontalMove60_ + verticalMoveByZoom60), 0, Time.deltaTime * (verticalMove60_ + horizontalMoveByZoom60), Space.Self);

                    DelegateManager.setPointToLook(cameraPrincipal.transform.position);
                }

                break;
            case 2:

                #region Rotacion calculo angular
                if (Input.GetTouch(1).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Stationary)
                {
                    
                    if (!rotatingGesture)
                    {
                        //Punto de inicio del gesto
                        startVector = Input.GetTouch(1).position - Input.GetTouch(0).position;
                        rotatingGesture = (startVector.sqrMagnitude > (rotGestureWidth * rotGestureWidth));

                        initialRotationEuler = user.transform.rotation.eulerAngles;
                    }
                    else
                    {
                        Vector2 nextVector = Input.GetTouch(1).position - Input.GetTouch(0).position;
                        // Vector2.Angle is unsigned (0 to 180), so the Z of the cross product, the
                        // only non-zero part for flat vectors, supplies the direction: positive, a
                        // counterclockwise twist on screen, adds yaw and negative subtracts it.
                        float angle = Vector2.Angle(startVector, nextVector);
                        Vector3 cross = Vector3.Cross(startVector, nextVector);
                       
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
                #endregion

                //Reinicio si terminamos los dos dedos
                if (Input.GetTouch(1).phase == TouchPhase.Ended)
                {                  
                        rotatingGesture = false;                   
                        initialRotationEuler = Vector3.zero;                   
                }

                #region Zoom calculos
                Touch touchZero_ = Input.GetTouch(0);
                Touch touchOne_ = Input.GetTouch(1);

                Vector2 touchZeroPrevPos_ = touchZero_.position - touchZero_.deltaPosition;
                Vector2 touchOnePrevPos_ = touchOne_.position - touchOne_.deltaPosition;

                float prevTouchDeltaMag_ = (touchZeroPrevPos_ - touchOnePrevPos_).magnitude;
                float touchDeltaMag_ = (touchZero_.position - touchOne_.position).magnitude;

                // Positive when the fingers move closer. On a 1000-pixel screen, 10 pixels closer
                // gives 3%, which on a 200-unit route is 6 units; spreading the fingers gives a
                // negative distance.
                float difZoom_ = prevTouchDeltaMag_ - touchDeltaMag_;
                float percentTouch_ = difZoom_ * 3 * 100 / Screen.width;

                float distanceByZoom_ = totalDistanceRoute * (percentTouch_ / 100);

                #region Zoom logico (Se ejecutara en cada parte del recorido)
                // The speed of adjust camara/marker to translation or moving over the curve route.    

                // Transformando posicion de camara principal
                Vector3 posCamara = cameraPrincipal.transform.position;


                // Camera progress is measured from the first marker; while that distance is within
                // the first segment's length, the camera is treated as on the first segment.
                float distCamaraObj1_ = Vector3.Distance(posCamara, cm_objet_transform.transform.position);
                float distObj1_Obj2_ = Vector3.Distance(cm_objet_transform.transform.position, cm_objet_transform_2.transform.position);
                float distObj1_Obj2_Obj3_ = distObj1_Obj2_ + Vector3.Distance(cm_objet_transform_2.transform.position, cm_objet_transform_3.transform.position);
                float distFalsa = 0;
                //Primera parte de la curva
                if (distCamaraObj1_ <= distObj1_Obj2_)
                {
                    float distObj1_Obj2_Solo = Vector3.Distance(cm_objet_transform.transform.position, cm_objet_transform_2.transform.position);
                    float distCamara_Obj1_Solo = Vector3.Distance(cm_objet_transform.transform.position, posCamara);

                    distFalsa = distCamara_Obj1_Solo;

                    // The X tilt is blended by progress: 25% of the way between markers tilted 10
                    // and 50 degrees gives 10 + 40 * 0.25 = 20.
                    float percentAdvace = distCamara_Obj1_Solo * 100 / distObj1_Obj2_Solo;

                    float fixRotAngle = (cm_objet_transform_2.transform.localRotation.eulerAngles.x - cm_objet_transform.transform.localRotation.eulerAngles.x);

                    float partRotByPercentAdvace = fixRotAngle * percentAdvace / 100;

                    float baseRotationX = cm_objet_transform.transform.localRotation.eulerAngles.x;

                    float addRotations = (partRotByPercentAdvace + baseRotationX);


                    //Gira y se desplaza de posicion camara

                    Vector3 newRotationBoard = new Vector3(addRotations, 0, 0);

                    cameraPrincipal.transform.localRotation = Quaternion.Euler(newRotationBoard);

                    //Direccional

                    if (difZoom_ < 0)
                    {
                        //zoom in
                        if (Vector3.Distance(cm_objet_transform.transform.position, posCamara) >= 1)
                        {
                            // With a negative distance, subtracting the direction moves the camera
                            // toward the first marker; it stops once within 1 unit of it.
                            Vector3 direccionTranslate = (cm_objet_transform.transform.localPosition - cameraPrincipal.transform.localPosition).normalized;
                            cameraPrincipal.transform.localPosition -= direccionTranslate * distanceByZoom_;
                        }
                    }
                    else
                    {
                        //zoom out
                        Vector3 direccionTranslate = (cm_objet_transform_2.transform.localPosition - cameraPrincipal.transform.localPosition).normalized;
                        // Pinching moves the camera toward the second marker by the positive
                        // distance; a zero change moves nothing.
                        cameraPrincipal.transform.localPosition += direccionTranslate * distanceByZoom_;
                    }
                }
                else
                {

                    //Segunda seccion de curva


                    float distObj2_Obj3 = Vector3.Distance(cm_objet_transform_3.transform.position, cm_objet_transform_2.transform.position);
                    float distCamara_Obj2 = Vector3.Distance(cm_objet_transform_2.transform.position, posCamara);

                    distFalsa = distObj1_Obj2_ + distCamara_Obj2;

                    // Second segment: progress is measured from the second marker, and the tilt
                    // blends between the second and third markers.
                    float percentAdvace = distCamara_Obj2 * 100 / distObj2_Obj3;

                    float fixRotAngle = (cm_objet_transform_3.transform.localRotation.eulerAngles.x - cm_objet_transform_2.transform.localRotation.eulerAngles.x);

                    float partRotByPercentAdvace = fixRotAngle * percentAdvace / 100;

                    float baseRotationX = cm_objet_transform_2.transform.localRotation.eulerAngles.x;

                    float addRotations = (partRotByPercentAdvace + baseRotationX);


                    //Gira y se desplaza de posicion camara

                    Vector3 newRotationBoard = new Vector3(addRotations, 0, 0);

                    cameraPrincipal.transform.localRotation = Quaternion.Euler(newRotationBoard);

                    //Direccional

                    if (difZoom_ < 0)
                    {
                        //zoom in
                        Vector3 direccionTranslate = (cm_objet_transform_2.transform.localPosition - cameraPrincipal.transform.localPosition).normalized;
                        // Spreading the fingers (negative distance) moves the camera back toward
                        // the second marker.
                        cameraPrincipal.transform.localPosition -= direccionTranslate * distanceByZoom_;
                    }
                    else
                    {
                        // zoom out
                        if (Vector3.Distance(cm_objet_transform_3.transform.position, posCamara) >= 1)
                        {
                            Vector3 direccionTranslate = (cm_objet_transform_3.transform.localPosition - cameraPrincipal.transform.localPosition).normalized;
                            // Pinching moves the camera on toward the third marker, stopping
                            // within 1 unit of it.
                            cameraPrincipal.transform.localPosition += direccionTranslate * distanceByZoom_;
                        }
                    }

                }
                #endregion            


                // Progress uses the camera position read before this frame's move. With segments
                // of 80 and 120 and the camera 40 past the second marker, zoomDif is (80 + 40) *
                // 100 / 200 = 60.
                zoomDif = (distFalsa * 100 / distObj1_Obj2_Obj3_);

                Debug.Log("Por recorrido " + zoomDif);

                float dif_scale_tooltip = scale_for_cam_ini.x - scale_for_cam_run.x;
                Debug.Log("Por dif_scale_tooltip " + dif_scale_tooltip);



                // Only the X components are used and applied to all three axes: with ini 2, run 1
                // and zoomDif 60 the scale is 1 * 60 / 100 + 1 = 1.6.
                float scalaXY = dif_scale_tooltip * zoomDif / 100 + scale_for_cam_run.x;
                Debug.Log("Nueva scala para letrero " + scalaXY);

                escalarLetreros(new Vector3(scalaXY, scalaXY, scalaXY));
                #endregion

                DelegateManager.setPointToLook(cameraPrincipal.transform.position);
                break;
        }
    }

   

    /// <summary>
    /// Applies one scale to every object tagged letreros, which includes every banner made by
    /// ubicarLetreros.
    /// </summary>
    private void escalarLetreros(Vector3 new_scale)
    {
        GameObject[] letreros = GameObject.FindGameObjectsWithTag("letreros");
        if (letreros.Length != 0)
        {

            for (int i = 0; i < letreros.Length; i++)
            {
                letreros[i].transform.localScale = new_scale;
            }
        }
    }

    /// <summary>
    /// Each place gets the first level N whose marker pos_N lies strictly below it and pos_{N+1}
    /// strictly above it; when no band matches, the last pass sets levelsCount. With pos_1 at 0,
    /// pos_2 at 10 and pos_3 at 20: height 5 gives 1, 15 gives 2, 25 or -3 give 3. Markers
    /// pos_1..pos_{levelsCount} must exist under levelsConteiner; with levelsCount 0 every place
    /// gets 0.
    /// </summary>
    private void calculateLevelOfPlaces()
    {
        GameObject[] objetivos = GameObject.FindGameObjectsWithTag("objetivo");
        int levelByPlace = 0;
        for (int i = 0; i < objetivos.Length; i++)
        {
            levelByPlace = 0;
            for (int infolevel = 1; infolevel <= levelsCount; infolevel++)
            {
                if (infolevel < levelsCount)
                {
                  
                    GameObject posLevelReferenceFirstV = levelsConteiner.transform.Find("pos_" + infolevel).gameObject;
                    GameObject posLevelReferenceSecondV = levelsConteiner.transform.Find("pos_" + (infolevel + 1)).gameObject;
         
                    var outlevelFirstV = objetivos[i].transform.position.y > posLevelReferenceFirstV.transform.position.y;
               
                    var outlevelSecondV = objetivos[i].transform.position.y < posLevelReferenceSecondV.transform.position.y;
                   
                    bool outlevel = (outlevelFirstV && outlevelSecondV);
                
                    if (outlevel)
                    {
                        levelByPlace = infolevel;                        
                        break;
                    }
                }
                else
                {                  
                    levelByPlace = infolevel;
                }

            }
            objetivos[i].GetComponent<places_info>().level = levelByPlace;

        }
    }


  

    /// <summary>
    /// For each place, a banner is built over the object named by its place_id and another over the
    /// one named place_id plus "_2", when those are found. The banner is parented beside its
    /// reference object, raised 12.84 in local Y, filled with the branch name and place name, and
    /// given a TooltipData holding the logo URL for showNearTooltip.
    /// </summary>
    public void ubicarLetreros(List<Locales> locales_incializacion_)
    {      
        for (int i = 0; i < locales_incializacion_.Count; i++)
        {           

            GameObject puntoDeReferencia = GameObject.Find(locales_incializacion_[i].datos_lugar.place_id);
            GameObject puntoDeReferenciaSecondary = GameObject.Find(locales_incializacion_[i].datos_lugar.place_id + "_2");

            if (puntoDeReferencia != null)
            {


                GameObject letreroInstance = GameObject.Instantiate(bannerPrefab);
                // The banner shares the reference object's parent, so the local offset below is in
                // the same space as the reference's local position.
                letreroInstance.transform.SetParent(puntoDeReferencia.transform.parent);
                letreroInstance.transform.localScale = scale_for_cam_ini;

                letreroInstance.AddComponent<TooltipData>().url_logo = locales_incializacion_[i].datos_sucursal.companysubsidiary_image_url;
                letreroInstance.GetComponent<TooltipData>().solicitud_descarga = false;
              
                letreroInstance.transform.localPosition = new Vector3(puntoDeReferencia.transform.localPosition.x, puntoDeReferencia.transform.localPosition.y + 12.84f, puntoDeReferencia.transform.localPosition.z);

                TextMesh texto = letreroInstance.transform.Find("lbl").GetComponent<TextMesh>();

                texto.text = locales_incializacion_[i].datos_sucursal.companysubsidiary_name + "\n" + locales_incializacion_[i].datos_lugar.place_name_id;
                Transform bocina = letreroInstance.transform.Find("globo");
                bocina.GetComponent<SpriteRenderer>().material.color = roleScene.bannerColor;

                // The balloon colour comes from RoleScene, and Utilities picks a text colour that
                // reads against it.
                texto.color = Utilities.setColorByBackGround(roleScene.bannerColor, texto);


                Transform placeLogoParent = letreroInstance.transform.Find("logo_container");
                Transform placeLogo = placeLogoParent.Find("logo_container_id");

                // Text and logo are reset to the banner origin so their bounds can be measured
                // from a common point before the balloon is sized.
                texto.transform.localPosition = Vector3.zero;
                placeLogoParent.localPosition = Vector3.zero;

                bocina.position = texto.GetComponent<Renderer>().bounds.center;


                //Ajustando escala de bocina


                var totalEscalaSizeX = texto.GetComponent<Renderer>().bounds.extents.x / bocina.GetComponent<SpriteRenderer>().bounds.extents.x;


                // The balloon is widened to cover the text plus a logo term: text half-width 3,
                // balloon half-width 1 and logo half-width 0.5 give 3 + 0.5 * 4 / 2 = 4 times its
                // width.
                var newXOfLogoContainer = placeLogoParent.GetComponent<Renderer>().bounds.extents.x * 4 / ((bocina.GetComponent<SpriteRenderer>().bounds.extents.x) * 2);


                totalEscalaSizeX = totalEscalaSizeX + newXOfLogoContainer;



                // The height follows the logo with a quarter extra: logo half-height 0.8 against a
                // balloon half-height of 0.4 gives 2 * 1.25 = 2.5 times.
                var totalEscalaSizeY = ((placeLogoParent.GetComponent<Renderer>().bounds.extents.y) / (bocina.GetComponent<SpriteRenderer>().bounds.extents.y));

                var newYOfLogoContainer = (totalEscalaSizeY / 4);

                totalEscalaSizeY = totalEscalaSizeY + newYOfLogoContainer;

                bocina.localScale = new Vector3(
                    (bocina.localScale.x * totalEscalaSizeX),
                    (bocina.localScale.y * totalEscalaSizeY),
                    1);
                bocina.localPosition = Vector3.zero;


                // The logo moves right by half the balloon width minus two thirds of its own width
                // and 0.2 along world Z; the text then starts at the logo and moves left by 0.7
                // logo widths.
                placeLogoParent.Translate(new Vector3((bocina.GetComponent<Renderer>().bounds.size.x / 2) - (placeLogoParent.GetComponent<Renderer>().bounds.size.x / 1.5f), 0, 0.2f), Space.World);
                texto.transform.localPosition = placeLogoParent.localPosition;
              
                texto.transform.Translate(new Vector3(-(placeLogoParent.GetComponent<Renderer>().bounds.size.x) * 0.7f, 0, 0), Space.World);
     

                // The tag lets escalarLetreros and LookToCamTurn find the banner, and the name
                // place_id plus "_letrero" is what showNearTooltip looks up for the matching
                // objetivo.
                letreroInstance.tag = "letreros";
                letreroInstance.name = locales_incializacion_[i].datos_lugar.place_id + "_letrero";

                string placeIdLogo = locales_incializacion_[i].datos_lugar.place_id + "logo";
                placeLogo.name = placeIdLogo;

            }

            // The secondary reference repeats the same layout, with "_2" in the banner and logo
            // names so each copy has its own name.
            if (puntoDeReferenciaSecondary != null)
            {

                GameObject letreroInstance = GameObject.Instantiate(bannerPrefab);
                letreroInstance.transform.SetParent(puntoDeReferenciaSecondary.transform.parent);
                letreroInstance.transform.localScale = scale_for_cam_ini;

                letreroInstance.AddComponent<TooltipData>().url_logo = locales_incializacion_[i].datos_sucursal.companysubsidiary_image_url;
                letreroInstance.GetComponent<TooltipData>().solicitud_descarga = false;

                letreroInstance.transform.localPosition = new Vector3(puntoDeReferenciaSecondary.transform.localPosition.x, puntoDeReferenciaSecondary.transform.localPosition.y + 12.84f, puntoDeReferenciaSecondary.transform.localPosition.z);

                TextMesh texto = letreroInstance.transform.Find("lbl").GetComponent<TextMesh>();

                texto.text = locales_incializacion_[i].datos_sucursal.companysubsidiary_name + "\n" + locales_incializacion_[i].datos_lugar.place_name_id;
                Transform bocina = letreroInstance.transform.Find("globo");
                bocina.GetComponent<SpriteRenderer>().material.color = roleScene.bannerColor;

                texto.color = Utilities.setColorByBackGround(roleScene.bannerColor, texto);


                Transform placeLogoParent = letreroInstance.transform.Find("logo_container");
                Transform placeLogo = placeLogoParent.Find("logo_container_id");

                texto.transform.localPosition = Vector3.zero;
                placeLogoParent.localPosition = Vector3.zero;

                bocina.position = texto.GetComponent<Renderer>().bounds.center;


                //Ajustando escala de bocina


                var totalEscalaSizeX = texto.GetComponent<Renderer>().bounds.extents.x / bocina.GetComponent<SpriteRenderer>().bounds.extents.x;


                var newXOfLogoContainer = placeLogoParent.GetComponent<Renderer>().bounds.extents.x * 4 / ((bocina.GetComponent<SpriteRenderer>().bounds.extents.x) * 2);


                totalEscalaSizeX = totalEscalaSizeX + newXOfLogoContainer;



                var totalEscalaSizeY = ((placeLogoParent.GetComponent<Renderer>().bounds.extents.y) / (bocina.GetComponent<SpriteRenderer>().bounds.extents.y));

                var newYOfLogoContainer = (totalEscalaSizeY / 4);

                totalEscalaSizeY = totalEscalaSizeY + newYOfLogoContainer;

                bocina.localScale = new Vector3(
                    (bocina.localScale.x * totalEscalaSizeX),
                    (bocina.localScale.y * totalEscalaSizeY),
                    1);
                bocina.localPosition = Vector3.zero;


                placeLogoParent.Translate(new Vector3((bocina.GetComponent<Renderer>().bounds.size.x / 2) - (placeLogoParent.GetComponent<Renderer>().bounds.size.x / 1.5f), 0, 0.2f), Space.World);
                texto.transform.localPosition = placeLogoParent.localPosition;

                texto.transform.Translate(new Vector3(-(placeLogoParent.GetComponent<Renderer>().bounds.size.x) * 0.7f, 0, 0), Space.World);


                letreroInstance.tag = "letreros";
                letreroInstance.name = locales_incializacion_[i].datos_lugar.place_id + "_2_letrero";

                string placeIdLogo = locales_incializacion_[i].datos_lugar.place_id + "_2logo";
                placeLogo.name = placeIdLogo;
            }

        }
    }
}
