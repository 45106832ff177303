using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.AI;
using System.IO;
using UnityEngine.EventSystems;
using CaldaRen;
using System;
using System.Globalization;

/// <summary>
/// Clase principal del navegador.
/// </summary>
public class VirtualTourSL : MonoBehaviour
{
	/// <summary>
	/// Found on the SceneController object in assignComponentFromScene; this component relies on it
	/// for speech prompts, the outdoor flag, logo downloads and the logo texture cache.
	/// </summary>
	[HideInInspector]
	public RoleScene roleScene;
	/// <summary>
	/// The session fields below are copied from SceneDataContainer in Start; sesion_token,
	/// sesion_uid and sesion_big_surface_id are also passed to GenerarPath to build the category
	/// request paths.
	/// </summary>
	[HideInInspector]
	public string sesion_token;
	[HideInInspector]
	public string sesion_uid;
	[HideInInspector]
	public string sesion_big_surface_id;
	[HideInInspector]
	public string sesion_name;
	/// <summary>
	/// Logo URL for the venue, downloaded in Start onto the bg_surface_menu object.
	/// </summary>
	[HideInInspector]
	public string urlBigSurfaceLogo;
	/// <summary>
	/// Set when the fly-in camera reaches cm_objet_transform; until then arrival speech, queued
	/// scene loading and the free-look camera in Update stay off. adjustUserPosition clears it
	/// again.
	/// </summary>
	private bool cameraFinish;
    /// <summary>
    /// True makes the touch branch of camara360 run its one-time step; Update sets it again
    /// whenever the camera returns to the follow view.
    /// </summary>
    private bool init;
    /// <summary>
    /// True once two fingers are far enough apart to count as a rotation gesture; cleared by a
    /// one-finger touch or when the second finger lifts.
    /// </summary>
    private bool rotatingGesture;
    /// <summary>
    /// Set in Start when a scene object is named after the target place id; runComponents only
    /// looks up the destination name and aims at it when this is true.
    /// </summary>
    private bool localFound;
    /// <summary>
    /// Guards a one-time setup: the camera feed component is added to PlanoVisual on the first
    /// frame a route exists, then this turns false.
    /// </summary>
    private bool firtsARPV;
    /// <summary>
    /// True while the updateLocation coroutine runs; Update starts the coroutine only when this is
    /// false, and adjustUserPosition and reiniciarRecorrido clear it by hand after StopCoroutine
    /// because a stopped coroutine does not reach its own reset line.
    /// </summary>
    private bool CR_location;
    /// <summary>
    /// While true and a route is computed, Update rebuilds the route line on every frame;
    /// updateLocation turns it off for short spells around each GPS glide.
    /// </summary>
    private bool drawLine;
    /// <summary>
    /// Last raw GPS reading, converted by getXY into scene coordinates in updateLocation.
    /// </summary>
    private double longitudGPS;
    private double latitudGPS;
    public MainLoaderController mainLoaderAnimation;
    /// <summary>
    /// Remembers the category last opened with openMenuList so pullToRefresh can request the same
    /// category again.
    /// </summary>
    private CurrentDataCategory currentDataCategoryOpen;

    /// <summary>
    /// Result of getXY: element 1 becomes the scene x and element 0, negated, becomes the scene z,
    /// the same mapping runComponents uses.
    /// </summary>
    private double[] newPosicion;

    public GameObject ui_ruta;
    public GameObject ui_run;
    public GameObject ui_menu;
    public GameObject ui_menu_list;
    public GameObject speechPanel;
    public GameObject ico_imageMic;
    public GameObject ui_ajuste_us;
    public GameObject ui_explorer;
    public GameObject blurEffect;
    public GameObject uiLoader;
    public GameObject ico_speech;
    public GameObject ui_run_header;
    public GameObject ui_run_bar_controller;
    public GameObject headItemPlcaeCategory;
    public GameObject errorListPanel;
    public GameObject loaderListMenuItem;
    public GameObject loaderListMenu;
    public GameObject viewSerchPlace;
    public GameObject selectionBar;
    public SceneController sceneController;
    public SceneDataContainer sceneDataContainer;
    /// <summary>
    /// Start coordinates handed over through SceneDataContainer; runComponents places the navigator
    /// from them and openMenuList sends them with each category request.
    /// </summary>
    private Coordinate coordenadasOriginales;
    private NavMeshAgent nav_navegante;
    private GameObject compass_reference;
    private GameObject panel_emergente_devolver;
    private GameObject linerender;
    private GameObject prefab_checkPoint;
    private GameObject prefab_letreros;
    private GameObject prefabBannerColor;
    private GameObject obj_flechas_ajuste_usuario;
    private GameObject dinamicPanelSelectionPlace;
    private GameObject dinamicPanelSerchPlaces;
    private GameObject itemSelectionPlace;
    private GameObject paredes;
    private GameObject flotatingPanelUserAdjust;
    private GameObject acceptPosition;
    private GameObject refusePosition;
    private GameObject pin;
    private GameObject PlanoVisual;
    private Button bnt_back_for_error, closeSpeechPanel, btn_back_run, btn_back_to_scene, btn_back_menu, btn_run_xr, btn_menu,
    btn_pause_play, btn_speech, btn_restar_rec, btn_back_ajuste_us, btnCleanInputSerch, btnSerchPlace, btnCloseViewSerchPlace, btn_enable_disable_audio;
    private AnimationClip anim_mic;

    private Services services = new Services();
    
    /// <summary>
    /// Scratch buffers for RectTransform.GetWorldCorners, filled during FixedUpdate; Unity orders
    /// the four corners bottom-left, top-left, top-right, bottom-right, so index 3 is the
    /// bottom-right and index 1 the top-left corner.
    /// </summary>
    private Vector3[] worldCornersRectDinamicSide = new Vector3[4];
    private Vector3[] worldCornersRectStaticSide = new Vector3[4];
    private Vector3[] worldCornersRectDinamicSerch = new Vector3[4];
    private Vector3[] worldCornersRectStaticSerch = new Vector3[4];

    /// <summary>
    /// Cache of the list item objects built for each category id; clearList only unparents items,
    /// so errorManager can re-attach the last good list when a reload fails.
    /// </summary>
    public List<CaldaRen.CategoriesGroupItems> item_group_categories;
    /// <summary>
    /// Category icons looked up by icon id in errorManager; handed to the icon download started in
    /// generarObjetosItemCategory.
    /// </summary>
    public List<CaldaRen.CategoryIcons> group_items_icons;
    /// <summary>
    /// Scratch value for placeToSpeak, emptied again at the end of each call.
    /// </summary>
    private string placeNameToSpeak = string.Empty;
    /// <summary>
    /// One selection item per place id; items are moved between the side panel, the search panel
    /// and no parent instead of being rebuilt, and createSelectionPlaceItem skips ids already
    /// present.
    /// </summary>
    private Dictionary<string, GameObject> goItemSelectionPlace = new Dictionary<string, GameObject>();

    public Sprite sp_pause, sp_reload, sp_oval_dashed, spAudioIsDisable, spAudioIsEnable, sp_run_ar, sp_run_vr, sp_mic, sp_stop;

    public string fullZipToPath = string.Empty;
    public int cant_img_dowload;
    /// <summary>
    /// Temporary marker objects whose local positions feed DibujarCamino, which then destroys all
    /// objects tagged puntos_linea.
    /// </summary>
    GameObject[] coordLineasObj;
    /// <summary>
    /// Objects tagged objetivo, gathered once in runComponents; placeToSpeak and showNearTooltip
    /// measure distances to them.
    /// </summary>
    GameObject[] placeToShow;
    Camera cameraPrincipal;

    /// <summary>
    /// Start point of the GPS glide in updateLocation; also recorded when manual adjustment starts
    /// and ends.
    /// </summary>
    Vector3 v3_posicion_inicial;
    /// <summary>
    /// Scratch vectors for distanceCorner: the first three path corners and the two segments
    /// between them.
    /// </summary>
    Vector3 currentVector;
    Vector3 nextVector;
    Vector3 nextVectorCorner;
    Vector3 heading;
    Vector3 current;

    Vector3[] ruta_coord;
    /// <summary>
    /// Destination transform chosen by Direccionar; Update passes its position to the agent on each
    /// navigating frame.
    /// </summary>
    Transform objetivo_actual;
    /// <summary>
    /// Holds the user's chosen or GPS position; reiniciarRecorrido starts the navigator from its x
    /// and z, and Update copies the arrow pose into it during manual adjustment.
    /// </summary>
    Transform t_gps_loc;

    /// <summary>
    /// Three camera waypoints; pinch zoom moves the camera along cm_objet_transform to
    /// cm_objet_transform_2 to cm_objet_transform_3, and the fly-in ends at the first.
    /// </summary>
    Transform cm_objet_transform;
    Transform cm_objet_transform_2;
    Transform cm_objet_transform_3;

    /// <summary>
    /// Fallback spot used in Start before runComponents overwrites the GPS marker with the
    /// converted start coordinates.
    /// </summary>
    Transform ubicacion_default;
    /// <summary>
    /// Visible avatar under the navigator; Update hides it while the camera sits at its position
    /// for free look and shows it again when walking resumes.
    /// </summary>
    Transform user_nav;
    /// <summary>
    /// Parent the navigator returns to in ajusteTerminadoTrue after being attached to the
    /// adjustment arrows.
    /// </summary>
    Transform lastParentNav;

    /// <summary>
    /// Drag state for the touch rotation in Compass: touch start, offset from it and the
    /// navigator's euler angles at touch start; all reset to zero when no finger is down.
    /// </summary>
    Vector2 startPosition = new Vector2(0, 0);
    Vector2 actualPosition = new Vector2(0, 0);
    Vector3 startPositionNavegant = new Vector3(0, 0, 0);
    /// <summary>
    /// midPositionGPS is the glide target between the last two fixes; lastGPSPosition stays zero
    /// until the first fix has been applied.
    /// </summary>
    Vector3 midPositionGPS = new Vector3(0, 0, 0);
    Vector3 lastGPSPosition = new Vector3(0, 0, 0);

    Material mat_linea;
    InputField inputUserSerchPlace;

    public GridLayoutGroup grid_option_category;
    public VerticalLayoutGroup list_place_category;

    Ubicar_Dalveza ubc;

    string localObjetivo;
    string nombre_local;
    string placePiso;
    /// <summary>
    /// Screen-size scale factors for drags, set in runComponents and used by camara360 and Compass.
    /// </summary>
    float acuracy_transf_w, acuracy_transf_h;

    Text lbl_direccion, lbl_piso_actual, lbl_pause_play, lbl_descript_cat_menu, lblListCategoryErrorType, lblPullToRefresh;


    /// <summary>
    /// Run-state flags: construido enables the navigation block in Update, vistaresuelta false
    /// means the camera is still flying in, runDone lets FINISH be spoken once per run, pathCompute
    /// marks that the route has been announced, launchState stops a second queued scene load, and
    /// refreshList or refreshListSide block repeated list reloads while one is pending.
    /// </summary>
    public bool lineCoordListo, ajusteManualUsuario, pause, datosIniciados, vistaresuelta, launchState, speechDone, construido, estado_principal_recorrido, sensorCompass, sensorGyro
    , refreshList, stateAR, sesion_queue, refreshListSide, menuOpen, menuListIsOpen, serchPanelIsOpen, runDone, runing, pathCompute;
    public GameObject ico_pause_play, ico_estable_list, icoAudioEnableDisable, ico_run_xr;

    public Vector3 scale_for_cam_ini, scale_for_cam_run;
    private Vector3 initialRotationEuler;
    private Vector2 startVector;

    /// <summary>
    /// dpi_variant is 240 divided by the screen dpi, so 480 dpi gives 0.5;
    /// initialHorizontalWidthForItemsSelect keeps the item width so the side panel can restore it
    /// after a search.
    /// </summary>
    public float dpi_variant, screenSize, initialHorizontalWidthForItemsSelect;
    /// <summary>
    /// factorIncreaseMoveByZoom scales one-finger drags by venue size; zoomDif is the camera's
    /// percent along the waypoint path, starting at 50; radioDetect is the fixed radius for showing
    /// signs and naming nearby places.
    /// </summary>
    float factorIncreaseMoveByZoom, radioDetect, zoomDif;
    /// <summary>
    /// Count of places already turned into selection items, in list order; fillListSelection
    /// continues from here.
    /// </summary>
    private int lastPageIndex;

    /// <summary>
    /// Length of the camera waypoint path, the sum of its two segments; pinch distance is scaled by
    /// it.
    /// </summary>
    float totalDistanceRoute;
    Image imgListCategoryErrorType;
    List<Locales> placesOfThisBigSurface;
    /// <summary>
    /// True until the first run of updateLocation finishes its ten-second walk-in;
    /// adjustUserPosition sets it again.
    /// </summary>
    bool initRun = true;
    /// <summary>
    /// Where new selection items go: 1 is the side panel, 2 the search panel;
    /// createSelectionPlaceItem treats 3 like 2 and any other value like 1, and
    /// itemPlaceSelectionEvent ignores clicks in mode 3.
    /// </summary>
    public int modeSelection = 1;

    /// <summary>
    /// dir is the signed turn angle at the next corner in degrees, negative for left and positive
    /// for right, set by distanceCorner.
    /// </summary>
    public float dir;
    /// <summary>
    /// Running minimum for placeToSpeak; reset to 10000 after each scan so the next one starts
    /// fresh.
    /// </summary>
    public float nearDistance = 10000;
    /// <summary>
    /// Length of the current path segment from distanceCorner; it is set to 50 when fewer than
    /// three corners remain.
    /// </summary>
    public float distance = 50;
    /// <summary>
    /// Glide progress from 0 to 1 in updateLocation; any overshoot past 1 carries over to the next
    /// glide.
    /// </summary>
    public float positionTimer;
    public float aspectRatio;
    /// <summary>
    /// A glide takes this many seconds, and updateLocation also waits this long between fixes.
    /// </summary>
    public float updatePositionTime = 1; // Time for update navigator position
    /// <summary>
    /// A rotation gesture starts only with the fingers more than 20 pixels apart and turns the
    /// arrows only after the angle passes 3 degrees, so small jitter is ignored.
    /// </summary>
    private float rotGestureWidth = 20f;
    private float rotAngleMinimum = 3f;

    public bool speechRunning;
    public bool categorySpecial;

    /// <summary>
    /// Pages in more side-panel items when the list is dragged past its right end. overscroll is
    /// the container's right edge minus the panel's right edge, positive once the panel's end has
    /// moved left of the container's; it is taken as a percent of the container width, so with a
    /// 1000-unit container a gap of 60 gives 6 percent and passes the 5 percent threshold.
    /// </summary>
    private void pullToRefreshSide()
    {
        dinamicPanelSelectionPlace.transform.GetComponent<RectTransform>().GetWorldCorners(worldCornersRectDinamicSide);
        dinamicPanelSelectionPlace.transform.parent.GetComponent<RectTransform>().GetWorldCorners(worldCornersRectStaticSide);
        float overscroll = worldCornersRectStaticSide[3].x - worldCornersRectDinamicSide[3].x;
        float overscrollPercent = overscroll / dinamicPanelSelectionPlace.transform.parent.GetComponent<RectTransform>().rect.width * 100f;
        if (overscrollPercent > 5f && !refreshListSide)
        {
            // Only a list at least as wide as its container can page this way, so a short first
            // page that cannot scroll does not keep loading.
            if (Mathf.Abs(dinamicPanelSelectionPlace.GetComponent<RectTransform>().sizeDelta.x) >= Mathf.Abs(dinamicPanelSelectionPlace.transform.parent.GetComponent<RectTransform>().sizeDelta.x))
            {
                // refreshListSide blocks repeated page loads while the finger is still pulled past
                // the threshold. restartRefreshSide clears it one second later.
                refreshListSide = true;
                fillListSelection();
                Invoke("restartRefreshSide", 1);
            }
        }
    }

    /// <summary>
    /// Re-arms paging; called through Invoke one second after a page load.
    /// </summary>
    private void restartRefreshSide()
    {
        refreshListSide = false;
    }

    /// <summary>
    /// Vertical version for the search panel, with a 10 percent threshold measured against the
    /// container's width. When the list is taller than its container it compares bottom edges,
    /// positive once the panel's bottom has risen above the container's; otherwise it compares top
    /// edges.
    /// </summary>
    private void pullToRefreshSerchPanel()
    {
        float panelHeight = dinamicPanelSerchPlaces.transform.GetComponent<RectTransform>().sizeDelta.y;
        float containerHeight = dinamicPanelSerchPlaces.transform.parent.GetComponent<RectTransform>().sizeDelta.y;
        if (panelHeight >= containerHeight)
        {
            dinamicPanelSerchPlaces.transform.GetComponent<RectTransform>().GetWorldCorners(worldCornersRectDinamicSerch);
            dinamicPanelSerchPlaces.transform.parent.GetComponent<RectTransform>().GetWorldCorners(worldCornersRectStaticSerch);
            // Example: panel bottom at y 140 and container bottom at y 80 give 60; with a 500-wide
            // container that is 12 percent and loads a page.
            float overscroll = worldCornersRectDinamicSerch[3].y - worldCornersRectStaticSerch[3].y;
            float overscrollPercent = overscroll / dinamicPanelSerchPlaces.transform.parent.GetComponent<RectTransform>().rect.width * 100f;
            if (overscrollPercent > 10f && !refreshListSide)
            {
                refreshListSide = true;
                fillListSelection();
                Invoke("restartRefreshSide", 1);
            }
        }
        else
        {
            dinamicPanelSerchPlaces.transform.GetComponent<RectTransform>().GetWorldCorners(worldCornersRectDinamicSerch);
            dinamicPanelSerchPlaces.transform.parent.GetComponent<RectTransform>().GetWorldCorners(worldCornersRectStaticSerch);
            float overscroll = worldCornersRectDinamicSerch[1].y - worldCornersRectStaticSerch[1].y;
            float overscrollPercent = overscroll / dinamicPanelSerchPlaces.transform.parent.GetComponent<RectTransform>().rect.width * 100f;
            if (overscrollPercent > 10f && !refreshListSide)
            {
                refreshListSide = true;
                fillListSelection();
                Invoke("restartRefreshSide", 1);
            }
        }
    }

    /// <summary>
    /// Handles pull-down refresh of the category list. A negative anchored y means the list is
    /// pulled down, and it is taken as a percent of the container height.
    /// </summary>
    private void pullToRefresh()
    {
        // Example: container height 800 and anchored y -100 give pullPercent -12.5, so the second
        // branch runs.
        float pullPercent = list_place_category.transform.GetComponent<RectTransform>().anchoredPosition.y / list_place_category.transform.parent.GetComponent<RectTransform>().sizeDelta.y * 100f;
        // Pulls up to 10 percent keep the hint hidden; while refreshList is set, both conditions
        // fail and the final else hides the label.
        if (-pullPercent > 0f && -pullPercent <= 10f && !refreshList)
        {
            lblPullToRefresh.gameObject.SetActive(false);
        }
        else if (-pullPercent > 10f && !refreshList)
        {
            lblPullToRefresh.gameObject.SetActive(true);
            lblPullToRefresh.transform.position = new Vector2(lblPullToRefresh.transform.position.x, list_place_category.transform.position.y + lblPullToRefresh.rectTransform.sizeDelta.y / 4f);
            // The reload fires only once the finger is lifted, and reuses the stored category with
            // clearListView false so the current items stay until the answer arrives.
            if (Input.touchCount == 0)
            {
                headItemPlcaeCategory.SetActive(true);
                errorListPanel.SetActive(false);
                imgListCategoryErrorType.sprite = null;
                lblListCategoryErrorType.text = string.Empty;
                refreshList = true;
                loaderListMenuItem.SetActive(true);
                loaderListMenu.SetActive(true);
                if (currentDataCategoryOpen.state)
                {
                    openMenuList(currentDataCategoryOpen.categoryId, currentDataCategoryOpen.categoryIconId, currentDataCategoryOpen.categoryName, false);
                }
            }
        }
        else
        {
            lblPullToRefresh.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Handles a failed category request. Codes 1, 3, 4 and 5 come from
    /// obtenerLugaresEspecialesPorCategoria for no network, timeout, empty text and null text; any
    /// other code only clears the loaders and refreshList. The message text comes from
    /// errorTypes.getError.
    /// </summary>
    private void errorManager(int errorCode, string urlImageCategory, string idCurrentCategory, string idLogoCurrenCategory)
    {
        refreshList = false;
        loaderListMenuItem.SetActive(false);
        loaderListMenu.SetActive(false);
        switch (errorCode)
        {
            case 1:
            case 3:
            case 4:
            case 5:
                // No category has ever loaded, so there is nothing to fall back to and the error
                // panel asks the user to pull down to retry.
                if (item_group_categories.Count == 0)
                {
                    loaderListMenuItem.SetActive(false);
                    loaderListMenu.SetActive(false);
                    headItemPlcaeCategory.SetActive(false);
                    errorListPanel.SetActive(true);
                    Sprite sp_img_internet_error = Resources.Load<Sprite>("UI/utils/img_internet_error");
                    imgListCategoryErrorType.sprite = sp_img_internet_error;
                    lblListCategoryErrorType.text = errorTypes.getError(errorCode) + ". Desliza hacia abajo para refrescar";
                }
                else
                {
                    // A cached list for the failed category is re-attached to the list view so the
                    // user keeps the last good result, and a toast shows the error.
                    CategoriesGroupItems lastCategoryItems = item_group_categories.Find(catTemp => catTemp.id_category == idCurrentCategory);
                    if (lastCategoryItems != null)
                    {
                        Sprite lastCategoryIcon;
                        for (int i = 0; i < lastCategoryItems.prf_item.Count; i++)
                        {
                            lastCategoryItems.prf_item[i].transform.SetParent(list_place_category.transform);
                        }
                        // The null-conditional gives null when the icon id was never cached, which
                        // skips restoring the icon.
                        lastCategoryIcon = group_items_icons.Find(iconIdLogo => iconIdLogo.id_icon == idLogoCurrenCategory)?.img_conteiner;
                        Utilities.makeToast("Error de conexion. " + errorTypes.getError(errorCode), Utilities.findOnScene("SceneController"));
                        if (lastCategoryIcon != null)
                        {
                            ico_estable_list.GetComponent<Image>().sprite = lastCategoryIcon;
                            // openMenuList made the icon fully transparent; alpha 1 shows it
                            // again.
                            ico_estable_list.GetComponent<Image>().color = ManejoDeDatos.setColorTransparency(1f, ico_estable_list);
                            for (int i = 0; i < lastCategoryItems.prf_item.Count; i++)
                            {
                                lastCategoryItems.prf_item[i].transform.SetParent(list_place_category.transform);
                            }
                        }
                    }
                    else
                    {
                        // No cache for this category: the same error panel is shown as when
                        // nothing has loaded.
                        loaderListMenuItem.SetActive(false);
                        loaderListMenu.SetActive(false);
                        headItemPlcaeCategory.SetActive(false);
                        errorListPanel.SetActive(true);
                        Sprite sp_img_internet_error = Resources.Load<Sprite>("UI/utils/img_internet_error");
                        imgListCategoryErrorType.sprite = sp_img_internet_error;
                        lblListCategoryErrorType.text = errorTypes.getError(errorCode) + ". Desliza hacia abajo para refrescar";
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Order matters here: the shared SceneDataContainer is read first, then
    /// assignComponentFromScene binds the UI that checkAudioConfiguration, the label text and the
    /// button listeners below depend on, and the run itself starts only when the target place
    /// object exists.
    /// </summary>
    void Start()
    {
        PlanoVisual = Utilities.findOnScene("PlanoVisual");
        // The camera feed plane stays hidden until AR is switched on in switchAR.
        PlanoVisual.GetComponent<MeshRenderer>().enabled = false;
        firtsARPV = true;
        zoomDif = 50;
        sceneDataContainer = GameObject.Find("sceneDataComunication").GetComponent<SceneDataContainer>();
        GameObject preload = Utilities.findOnScene("Preload");
        launchState=false;
        rotatingGesture=false;
        init = true;
        if (preload)
        {
            preload.SetActive(false);
        }
        runDone = true;
        pathCompute = false;
        runing = false;
        paredes = Utilities.findOnScene("paredes");
        float dpi = UnityEngine.Screen.dpi;
        // Example: 480 dpi gives 0.5. Screen.dpi is a float, so a device that reports 0 gives
        // infinity rather than an exception.
        dpi_variant = 240/dpi;
        screenSize = Mathf.Max(Screen.width, Screen.height);
        // Drag speed grows with venue size: a bigSurfaceArea of 100 gives 60.
        factorIncreaseMoveByZoom = GetComponent<RoleScene>().bigSurfaceArea * 0.6f;
        Debug.Log("Start");
        estado_principal_recorrido = false;
        GameObject sceneDataComunication = GameObject.Find("sceneDataComunication");
        // Place id of the destination; Start, Direccionar and runComponents look scene objects up
        // by this name.
        localObjetivo = sceneDataComunication.GetComponent<SceneDataContainer>().local_objetivo_dalveza;
        string sensCompass = sceneDataComunication.GetComponent<SceneDataContainer>().sensorCompass;
        string sensGyro = sceneDataComunication.GetComponent<SceneDataContainer>().sensorGyro;
        sesion_token = sceneDataComunication.GetComponent<SceneDataContainer>().sesion_token;
        sesion_uid = sceneDataComunication.GetComponent<SceneDataContainer>().sesion_uid;
        sesion_big_surface_id = sceneDataComunication.GetComponent<SceneDataContainer>().sesion_big_surface_id;
        sesion_queue = sceneDataComunication.GetComponent<SceneDataContainer>().queue;
        // The venue's place list, used for signs, the selection list, search and nearby-place
        // speech.
        placesOfThisBigSurface = sceneDataComunication.GetComponent<SceneDataContainer>().dataBigSurface[sesion_big_surface_id].placesOfThisBigSurface;
        sesion_name = sceneDataComunication.GetComponent<SceneDataContainer>().dataBigSurface[sesion_big_surface_id].sesion_company_name;
        urlBigSurfaceLogo = sceneDataComunication.GetComponent<SceneDataContainer>().dataBigSurface[sesion_big_surface_id].company_logo_url;
        coordenadasOriginales = sceneDataComunication.GetComponent<SceneDataContainer>().coordenadasOriginales;
        // Sensor flags arrive as strings; only "1" turns a sensor on, and any other value, null
        // included, leaves it off and switches to touch controls.
        if (sensCompass == "1")
        {
            sensorCompass = true;
        }
        else
        {
            sensorCompass = false;
        }

        if (sensGyro == "1")
        {
            sensorGyro = true;
        }
        else
        {
            sensorGyro = false;
        }
        // Both category caches start empty, which errorManager reads as nothing loaded yet.
        item_group_categories = new List<CategoriesGroupItems>();
        group_items_icons = new List<CategoryIcons>();
        cant_img_dowload = 0;
        assignComponentFromScene();
        checkAudioConfiguration();
        // Starts the venue logo download as a coroutine, so the rest of Start does not wait for
        // it.
        StartCoroutine(imagenes.dowloadImg(urlBigSurfaceLogo, Utilities.findOnScene("bg_surface_menu")));
        if (sesion_name != null && sesion_name != string.Empty)
        {
            lbl_piso_actual.text = sesion_name;
        }
        btn_pause_play = Utilities.findOnScene("btn_pause_play").GetComponent<Button>();
        btn_restar_rec = Utilities.findOnScene("btn_reiniciar").GetComponent<Button>();
        // The back button during a run returns to manual position adjustment instead of leaving
        // the scene.
        btn_back_run.onClick.AddListener(() => { adjustUserPosition(); });
        t_gps_loc.position = new Vector3(0, t_gps_loc.position.y, 0);
        // Puts the GPS marker on the default spot while keeping its height; runComponents later
        // replaces x and z with the converted start coordinates.
        t_gps_loc.position = new Vector3(ubicacion_default.position.x, t_gps_loc.position.y, ubicacion_default.position.z);
        vistaresuelta = true;
        sceneController = Utilities.findOnScene("SceneController").GetComponent<SceneController>();
        ubc = GetComponent<Ubicar_Dalveza>();
        GameObject btn_inf = Utilities.findOnScene("btn_inf");
        if (btn_inf != null)
        {
            Sprite sp_info = Resources.Load<Sprite>("UI/ui_ruta/ico_info");
            btn_inf.GetComponent<Image>().sprite = sp_info;
        }
        // Without a scene object named after the target, the run cannot start: the run view is
        // hidden and the error panel's back button leaves the scene.
        GameObject localObjetivoGo = GameObject.Find(string.Empty + localObjetivo);
        if (localObjetivoGo == null)
        {
            ui_run.SetActive(false);
            panel_emergente_devolver.SetActive(true);
            bnt_back_for_error.onClick.AddListener(() => { Exit(); });
        }
        else
        {
            localFound = true;
            newRedirect();
        }
    }

    /**assingnar componentes a objeto Escene */
    public void assignComponentFromScene()
    {
        // Binds the scene's UI objects by name, loads sprites from Resources and wires button
        // listeners; it runs once from Start before anything reads these fields, so the scene
        // object names used here must match the hierarchy.
        ui_ruta = Utilities.findOnScene("view_run_single_level");
        panel_emergente_devolver = Utilities.findOnScene("view_error");
        uiLoader = Utilities.findOnScene("viewLoadScene");
        mainLoaderAnimation=GameObject.Find("mainLoader").GetComponent<MainLoaderController>();
        uiLoader.SetActive(false);
        roleScene = Utilities.findOnScene("SceneController").GetComponent<RoleScene>();
        // Outdoor venues switch off out-of-area detection; indoor venues switch it on.
        if(roleScene.outdoor){
            roleScene.disabledDetectOutUser();
        }else{
            roleScene.enabledDetectOutUser();
        }
        // state false tells pullToRefresh that no category has been opened yet.
        currentDataCategoryOpen = new CurrentDataCategory ();
        currentDataCategoryOpen.state = false;
        headItemPlcaeCategory=Utilities.findOnScene("headItemPlcaeCategory");
        imgListCategoryErrorType=Utilities.findOnScene("imgListCategoryErrorType").GetComponent<Image>();
        lblListCategoryErrorType=Utilities.findOnScene("lblListCategoryErrorType").GetComponent<Text>();
        lblPullToRefresh=Utilities.findOnScene("lblPullToRefresh").GetComponent<Text>();
        lblPullToRefresh.gameObject.SetActive(false);
        errorListPanel=Utilities.findOnScene("errorListPanel");
        errorListPanel.SetActive(false);
        viewSerchPlace=Utilities.findOnScene("viewSerchPlace");
        dinamicPanelSerchPlaces=Utilities.findOnScene("dinamicPanelSerchPlaces");
        inputUserSerchPlace=Utilities.findOnScene("inputUserSerchPlace").GetComponent<InputField>();
        // The listener fires on any text change, including the assignments in closeMenuSerchPlace
        // and setSearchPlaceFromSpeech, so setting the text from code also runs the search.
        inputUserSerchPlace.onValueChanged.AddListener((string a) => { onUSerInputSerch(inputUserSerchPlace); });
        btnCleanInputSerch = Utilities.findOnScene("btnCleanInputSerch").GetComponent<Button>();
        selectionBar = Utilities.findOnScene("selectionBar");
        flotatingPanelUserAdjust = Utilities.findOnScene("flotatingPanelUserAdjust");
        acceptPosition = Utilities.findOnScene("acceptPosition");
        refusePosition = Utilities.findOnScene("refusePosition");
        pin = Utilities.findOnScene("pin");
        loaderListMenuItem = Utilities.findOnScene("loaderListMenuItem");
        loaderListMenu = Utilities.findOnScene("loaderListMenu");
        refreshList = false;
        blurEffect = Utilities.findOnScene("blurEffect");
        blurEffect.SetActive(false);
        //SPRITE
        Sprite sp_back = Resources.Load<Sprite>("UI/ui_ruta/ico_atras");
        sp_reload = Resources.Load<Sprite>("UI/ui_ruta/ico_reiniciar");
        sp_pause = Resources.Load<Sprite>("UI/ui_ruta/ico_detener");
        spAudioIsDisable = Resources.Load<Sprite>("UI/icon/configuration/ico_is_disable_speech");
        spAudioIsEnable = Resources.Load<Sprite>("UI/icon/configuration/ico_is_enable_speech");
        Sprite sp_check = Resources.Load<Sprite>("UI/ui_ruta/ico_aceptar_blanco");
        Sprite sp_rect_border = Resources.Load<Sprite>("UI/ui_ruta/ico_border_rect");
        Sprite sp_menu = Resources.Load<Sprite>("UI/ui_ruta/ico_menu");
        Sprite sp_oval = Resources.Load<Sprite>("UI/ui_ruta/ico_ovalo_simple");
        sp_mic = Resources.Load<Sprite>("UI/ui_ruta/ico_mic");
        Sprite sp_oval_def = Resources.Load<Sprite>("UI/ui_ruta/ico_oval_button");
        Sprite sp_reload_def = Resources.Load<Sprite>("UI/ui_ruta/ico_reiniciar_border");
        sp_oval_dashed = Resources.Load<Sprite>("UI/ui_ruta/ico_oval_dashed");
        Sprite sp_segment_def = Resources.Load<Sprite>("UI/ui_ruta/ico_border_segment");
        sp_run_ar = Resources.Load<Sprite>("UI/ui_ruta/ico_run_ar");
        sp_run_vr = Resources.Load<Sprite>("UI/ui_ruta/ico_run_vr");

        // The two scales bound sign sizes: signs grow toward scale_for_cam_ini as the camera zooms
        // out and shrink to scale_for_cam_run for the walk.
        scale_for_cam_ini = Utilities.findOnScene("scale_for_cam_ini").transform.localScale;
        scale_for_cam_run = Utilities.findOnScene("scale_for_cam_run").transform.localScale;

        sp_stop = Resources.Load<Sprite>("UI/ui_ruta/ico_stop");
        //animation mic
        anim_mic = Resources.Load<AnimationClip>("Animation/ScaleCircleMic");
        //para list categories of place in menu
        GameObject alertDefaultLayout = Utilities.findOnScene("grid_option_category");
        grid_option_category = Utilities.findOnScene("grid_option_category").GetComponent<GridLayoutGroup>();
        list_place_category = Utilities.findOnScene("list_place_category").GetComponent<VerticalLayoutGroup>();
        lbl_descript_cat_menu = Utilities.findOnScene("lbl_descript_cat_menu").GetComponent<Text>();
        ico_estable_list = Utilities.findOnScene("ico_estable_list");
        //compass and magnetic
        compass_reference = Utilities.findOnScene("compass_reference");
        Utilities.findOnScene("ico_back_ajuste_us").GetComponent<Image>().sprite = sp_back;
        Utilities.findOnScene("ico_back_run").GetComponent<Image>().sprite = sp_back;
        Utilities.findOnScene("ico_back_to_scene").GetComponent<Image>().sprite = sp_back;
        Utilities.findOnScene("ico_back_menu").GetComponent<Image>().sprite = sp_back;
        Utilities.findOnScene("ico_menu").GetComponent<Image>().sprite = sp_menu;
        Utilities.findOnScene("btn_pause_play").GetComponent<Image>().sprite = sp_segment_def;
        Utilities.findOnScene("btn_reiniciar").GetComponent<Image>().sprite = sp_reload_def;
        Utilities.findOnScene("btn_run_xr").GetComponent<Image>().sprite = sp_oval;
        Utilities.findOnScene("speech").GetComponent<Image>().sprite = sp_oval_def;
        Utilities.findOnScene("imageMic").GetComponent<Image>().sprite = sp_mic;
        Utilities.findOnScene("btn_back_ajuste_us").GetComponent<Image>().sprite = sp_oval;Utilities.findOnScene("btn_back_run").GetComponent<Image>().sprite = sp_oval;
        Utilities.findOnScene("btn_back_to_scene").GetComponent<Image>().sprite = sp_oval;
        Utilities.findOnScene("btn_back_menu").GetComponent<Image>().sprite = sp_oval;
        Utilities.findOnScene("btn_menu").GetComponent<Image>().sprite = sp_oval;
        Utilities.findOnScene("ico_border_rect_1").GetComponent<Image>().sprite = sp_rect_border;
        Utilities.findOnScene("ico_border_rect_5").GetComponent<Image>().sprite = sp_rect_border;
        Utilities.findOnScene("ico_border_rect_6").GetComponent<Image>().sprite = sp_rect_border;
        ico_speech = Utilities.findOnScene("speech");
        // Gives the mic button a looping pulse animation, disabled until speechRecognitionOn
        // enables it.
        ico_speech.AddComponent<Animation>().clip = anim_mic;
        ico_speech.GetComponent<Animation>().AddClip(anim_mic, "ScaleCircleMic");
        ico_speech.GetComponent<Animation>().clip.wrapMode = WrapMode.Loop;
        ico_speech.GetComponent<Animation>().enabled = false;
        ico_imageMic = Utilities.findOnScene("imageMic");
        lbl_pause_play = Utilities.findOnScene("lbl_pause_play").GetComponent<Text>();
        lbl_pause_play.text = "Detener";
        Utilities.findOnScene("ico_pause_play").GetComponent<Image>().sprite = sp_pause;
        ico_pause_play = Utilities.findOnScene("ico_pause_play");
        icoAudioEnableDisable = Utilities.findOnScene("ico_audio");
        ico_run_xr = Utilities.findOnScene("ico_run_xr");
        ico_run_xr.GetComponent<Image>().sprite = sp_run_ar;
        btn_run_xr = Utilities.findOnScene("btn_run_xr").GetComponent<Button>();
        bnt_back_for_error = Utilities.findOnScene("bnt_back_for_error").GetComponent<Button>();
        btn_back_run = Utilities.findOnScene("btn_back_run").GetComponent<Button>();
        btn_back_to_scene = Utilities.findOnScene("btn_back_to_scene").GetComponent<Button>();
        btn_back_menu = Utilities.findOnScene("btn_back_menu").GetComponent<Button>();
        btn_menu = Utilities.findOnScene("btn_menu").GetComponent<Button>();
        btn_enable_disable_audio = Utilities.findOnScene("btn_enable_disable_audio").GetComponent<Button>();
        btn_back_ajuste_us= Utilities.findOnScene("btn_back_ajuste_us").GetComponent<Button>();
        Utilities.findOnScene("btn_enable_disable_audio").GetComponent<Image>().sprite = sp_oval;
        btn_run_xr.gameObject.SetActive(false);
        btn_speech = Utilities.findOnScene("speech").GetComponent<Button>();
        closeSpeechPanel = Utilities.findOnScene("closeSpeechPanel").GetComponent<Button>();
        // Accept ends manual adjustment and starts the walk; refuse opens the voice search panel
        // instead.
        acceptPosition.GetComponent<Button>().onClick.AddListener(() =>
        {
            ajusteTerminadoTrue();
        });
        refusePosition.GetComponent<Button>().onClick.AddListener(() =>
        {
            openMicPanel();
        });
        /*ui_ruta*/
        btn_run_xr.onClick.AddListener(() => { switchAR(); });
        btn_speech.onClick.AddListener(() => { toogleSpeechRecognition(); });
        closeSpeechPanel.onClick.AddListener(() => { closeMicPanel(); });
        btn_menu.onClick.AddListener(() => { openMenu(); });
        btn_back_to_scene.onClick.AddListener(() => { closeMenu(); });
        btn_back_menu.onClick.AddListener(() => { closeMenuList(); });
        btn_back_ajuste_us.onClick.AddListener(() => { Exit(); });
        btn_enable_disable_audio.onClick.AddListener(() => { audioEnableDisable(); });
        ui_run = Utilities.findOnScene("ui_run");
        ui_menu = Utilities.findOnScene("ui_menu");
        ui_menu_list = Utilities.findOnScene("ui_menu_list");
        ui_ajuste_us = Utilities.findOnScene("ui_ajuste_us");
        speechPanel = Utilities.findOnScene("speechPanel");
        ui_run_bar_controller = Utilities.findOnScene("ui_run_bar_controller");
        ui_run_header = Utilities.findOnScene("ui_run_header");
        linerender = Utilities.findOnScene("linerender");
        cm_objet_transform = Utilities.findOnScene("cm_objet_transform").GetComponent<Transform>();
        cm_objet_transform_2 = Utilities.findOnScene("cm_objet_transform_2").GetComponent<Transform>();
        cm_objet_transform_3 = Utilities.findOnScene("cm_objet_transform_3").GetComponent<Transform>();
        // Example: waypoints 6 apart and then 4 apart give 10; pinch movement is measured against
        // this length.
        totalDistanceRoute = Vector3.Distance(cm_objet_transform.position, cm_objet_transform_2.position) + Vector3.Distance(cm_objet_transform_2.position, cm_objet_transform_3.position);
        prefab_checkPoint = Resources.Load<GameObject>("prefabs/checkPoint");
        itemSelectionPlace = Resources.Load<GameObject>("prefabs/userManualPosition/itemSelectionPlace");
        dinamicPanelSelectionPlace = Utilities.findOnScene("dinamicPanelSelectionPlace");
        prefab_letreros = Resources.Load<GameObject>("prefabs/letrero_logo");
        prefabBannerColor = Resources.Load<GameObject>("prefabs/prefabBannerColor");
        obj_flechas_ajuste_usuario = Utilities.findOnScene("flecha");
        cameraPrincipal = Utilities.findOnScene("cm_camara_principal").GetComponent<Camera>();
        t_gps_loc = Utilities.findOnScene("t_gps_loc").GetComponent<Transform>();
        mat_linea = Resources.Load<Material>("lineRender");
        nav_navegante = Utilities.findOnScene("nav_navegante").GetComponent<NavMeshAgent>();
        // The avatar is looked up by name under the navigator, so it moves with it.
        user_nav = nav_navegante.transform.Find("user_nav");
        lastParentNav = nav_navegante.transform.parent;
        // The radius is taken once from the scene layout: the distance from DetectPlaceReference
        // to the navigator at setup.
        radioDetect = Vector3.Distance(Utilities.findOnScene("DetectPlaceReference").transform.position, nav_navegante.transform.position);
        ubicacion_default = Utilities.findOnScene("ubicacion_default").GetComponent<Transform>();
        lbl_direccion = Utilities.findOnScene("lbl_direccion").GetComponent<Text>();
        lbl_piso_actual = Utilities.findOnScene("lbl_piso_actual").GetComponent<Text>();
        btnCloseViewSerchPlace = Utilities.findOnScene("btnCloseVIewSerchPlace").GetComponent<Button>();
        btnSerchPlace = Utilities.findOnScene("btnSerchPlace").GetComponent<Button>();
        btnCloseViewSerchPlace.onClick.AddListener(() => { closeMenuSerchPlace(); });
        btnSerchPlace.onClick.AddListener(() => { openMenuSerchPlace(); });
        // The search view starts hidden; typing or voice input opens it.
        viewSerchPlace.SetActive(false);
    }

    /// <summary>
    /// Starts voice capture through SceneController and switches the button to its animated stop
    /// state.
    /// </summary>
    public void speechRecognitionOn()
    {
        ico_speech.GetComponent<Animation>().enabled = true;
        ico_imageMic.GetComponent<RectTransform>().localScale = new Vector2(0.6f, 0.6f);
        ico_imageMic.GetComponent<Image>().sprite = sp_stop;
        sceneController.speechRecognition();
    }

    /// <summary>
    /// Stops capture and restores the idle mic button only when both microphone and speech
    /// permission are granted; otherwise only the prompt text is reset.
    /// </summary>
    public void speechrecognitionOff()
    {
        if (sceneController.authMic && sceneController.authSpeech) {
            sceneController.stopRecordingSpeechUnity();
            ico_speech.GetComponent<Animation>().enabled = false;
            ico_speech.GetComponent<RectTransform>().sizeDelta = new Vector2(150, 150);
            ico_speech.GetComponent<Image>().color = Color.white;
            ico_imageMic.GetComponent<RectTransform>().localScale = new Vector2(1, 1);
            ico_imageMic.GetComponent<Image>().sprite = sp_mic;
        }
        else
        {
            Utilities.findOnScene("textMic").GetComponent<Text>().text = "Menciona un lugar cercano";
        }
    }

    /// <summary>
    /// Only asks SceneController to start recognition; the button visuals are changed by
    /// speechRecognitionOn and speechrecognitionOff.
    /// </summary>
    public void toogleSpeechRecognition(){
        sceneController.speechRecognition();
    }

    /// <summary>
    /// Starts the tour once the target exists: hides the menu pieces, requests the venue's special
    /// categories, runs the setup and asks the user to adjust their position. The menu button is
    /// shown only if categories arrive.
    /// </summary>
    private void newRedirect()
    {
        //inicializar valores para que no aparezcan los iconos
        panel_emergente_devolver.SetActive(false);
        ui_menu.SetActive(false);
        ui_menu_list.SetActive(false);
        btn_menu.gameObject.SetActive(false);
        StartCoroutine(obtenerCategoriasEspeciales(GenerarPath.pathToEspecialCategories(sesion_token, sesion_uid, sesion_big_surface_id)));
        runComponents();
        roleScene.talk("ADJUST_POSITION");
    }
    /// <summary>
    /// Closes the voice panel, clears menuOpen so Update resumes touch controls, and stops capture
    /// if it is still running.
    /// </summary>
    private void closeMicPanel(){
        speechPanel.SetActive(false);
        blurEffect.SetActive(false);
        menuOpen = false;
        if(speechRunning){
            speechrecognitionOff();
            speechRunning=false;
        }
    }

    /// <summary>
    /// Flips the spoken-guidance preference between 1 and 0. PlayerPrefs.GetInt returns 0 for a
    /// missing key, which would count as off, but checkAudioConfiguration creates the key with 1 at
    /// start.
    /// </summary>
    private void audioEnableDisable(){
        int audioState = PlayerPrefs.GetInt("audio_speech");
        if(audioState == 1){
            icoAudioEnableDisable.GetComponent<Image>().sprite=spAudioIsDisable;
            PlayerPrefs.SetInt("audio_speech", 0);
        }else{
            icoAudioEnableDisable.GetComponent<Image>().sprite=spAudioIsEnable;
            PlayerPrefs.SetInt("audio_speech", 1);
        }
    }

    /// <summary>
    /// Reads the spoken-guidance preference, creating it as enabled on first launch, and sets the
    /// matching icon.
    /// </summary>
    private void checkAudioConfiguration(){
        int audioState = 1;
        if (PlayerPrefs.HasKey("audio_speech"))
        {
           audioState = PlayerPrefs.GetInt("audio_speech");
        }else{
            PlayerPrefs.SetInt("audio_speech", 1);
        }

        if(audioState == 1){
            icoAudioEnableDisable.GetComponent<Image>().sprite=spAudioIsEnable;
        }else{
            icoAudioEnableDisable.GetComponent<Image>().sprite=spAudioIsDisable;
        }
    }

    /// <summary>
    /// Opens the search panel in mode 2 and moves all existing selection items into it. The canvas
    /// is rebuilt before and after setting the scroll, so the jump to the bottom (normalized
    /// position 0) uses a current layout.
    /// </summary>
    private void openMenuSerchPlace()
    {
        modeSelection = 2;
        viewSerchPlace.SetActive(true);
        Canvas.ForceUpdateCanvases();
        dinamicPanelSerchPlaces.transform.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 0f;
        Canvas.ForceUpdateCanvases();
        setParenToAllItemsSelection(2);
        serchPanelIsOpen = true;
    }

    /// <summary>
    /// Sets up the run: puts the navigator, GPS marker and arrows at the converted start
    /// coordinates, builds signs, starts sensors, opens manual adjustment and prepares the route to
    /// the target. It is called once, from newRedirect.
    /// </summary>
    private void runComponents()
    {
        panel_emergente_devolver.SetActive(false);
        // getXY returns two values; element 1 becomes scene x and element 0, negated, becomes
        // scene z. Each object keeps its own height.
        double[] coor_ajustada = ubc.getXY(coordenadasOriginales.longitude, coordenadasOriginales.latitude);
        nav_navegante.transform.position = new Vector3((float)coor_ajustada[1], nav_navegante.transform.position.y, (float)-coor_ajustada[0]);
        t_gps_loc.position = new Vector3((float)coor_ajustada[1], t_gps_loc.position.y, (float)-coor_ajustada[0]);
        obj_flechas_ajuste_usuario.transform.position = new Vector3((float)coor_ajustada[1], t_gps_loc.position.y, (float)-coor_ajustada[0]);
        if(!roleScene.outdoor){
            drawLine=true;
        }
        datosIniciados = true;
        Debug.Log("Local 2 "+ localObjetivo);
        if(!roleScene.outdoor){
            // Indoor walking speed; outdoor speed is set by updateLocation.
            nav_navegante.speed = 0.8f;
        }
        lineCoordListo = false;
        UbicarLetreros(placesOfThisBigSurface);
        // Location service with 1 m desired accuracy and 0.5 m update distance, the two arguments
        // Input.location.Start takes.
        Input.location.Start(1,0.5f);
        Input.compass.enabled = true;
        Input.gyro.enabled = true;

        float acuracyWidth = 1440; float acuracyHeight = 2560;
        // Drag factors: for a 1080 by 1920 screen, 14.4 / 1080 and 25.6 / 1920 both give about
        // 0.0133.
        acuracy_transf_w = (acuracyWidth * 0.01f) / Screen.width; acuracy_transf_h = (acuracyHeight * 0.01f) / Screen.height;

        ajusteManualUsuario = false;

        // Only objects tagged objetivo at this moment are tracked; ones created later are not
        // added.
        placeToShow = GameObject.FindGameObjectsWithTag("objetivo");
        ui_ruta.SetActive(true);
        ui_run.SetActive(false);
        speechPanel.SetActive(false);
        ui_ajuste_us.SetActive(true);
        StartCoroutine(startUserManualAdjustment());

        // These listeners are added here, and runComponents runs once per scene start, so each
        // button gets one listener.
        btn_restar_rec.onClick.AddListener(() =>
        {
            reiniciarRecorrido();
        });
        btn_pause_play.onClick.AddListener(() =>
        {
            PausePlay();
        });

        // Finds the destination's display name and floor by place id; if none matches, the name
        // stays empty.
        if (localFound)
        {
            List<Locales> listLocales = placesOfThisBigSurface;
            nombre_local = string.Empty;
            for (int a = 0; a < listLocales.Count; a++)
            {
                if (listLocales[a].datos_lugar.place_id == localObjetivo)
                {
                    nombre_local = listLocales[a].datos_sucursal.companysubsidiary_name;
                    placePiso = listLocales[a].datos_lugar.place_area_name;
                    break;
                }

            }

            lbl_direccion.text = string.Empty + nombre_local;
            Direccionar(localObjetivo);
        }

        // Signs start hidden, and showNearTooltip turns on those within radioDetect of the
        // navigator.
        OcultarLetreroFP();
        estado_principal_recorrido = true;
        construido = false;
        // Positions the navigator, picks the destination and enables the agent before the first
        // nearby-sign pass.
        reiniciarRecorrido();
        showNearTooltip();
    }

    /// <summary>
    /// Adds the next page of up to six selection items. Example with 15 places: the first call
    /// creates items 0 to 5, the second 6 to 11, the third creates 12 to 14 and shows a toast, and
    /// later calls do nothing because lastPageIndex equals the count.
    /// </summary>
    private void fillListSelection(){
        if(lastPageIndex < placesOfThisBigSurface.Count){
            if(lastPageIndex == 0){
                // The extra bound stops the first page at the list size when there are fewer than
                // six places.
                for(int i=0;i<6 && i < placesOfThisBigSurface.Count;i++){
                    lastPageIndex++;
                    createSelectionPlaceItem(i);
                }
            }else{
                if(lastPageIndex + 6 <= placesOfThisBigSurface.Count){
                    // i is the fixed end index, and j walks from the current index up to it.
                    for(int i = lastPageIndex+6, j = lastPageIndex; j < i; j++){
                        createSelectionPlaceItem(j);
                        lastPageIndex++;
                    }
                }else{
                    for(int i = placesOfThisBigSurface.Count,j = lastPageIndex; j< i; j++){
                        createSelectionPlaceItem(j);
                        lastPageIndex++;
                    }
                    Utilities.makeToast("No hay mas lugares", GameObject.Find("SceneController"));
                }
            }
        }
    }

    /// <summary>
    /// Moves every existing selection item: 1 into the side panel with a background and the stored
    /// width, 2 into the search panel as lined rows, 3 out of both panels with no parent, so a
    /// search can re-attach only its matches.
    /// </summary>
    private void setParenToAllItemsSelection(int type){
        switch (type){
            case 1: 
                foreach(GameObject item in goItemSelectionPlace.Values){
                    item.GetComponent<Image>().enabled = true;
                    item.transform.Find("lineInterval").gameObject.GetComponent<Image>().enabled = false;
                    item.GetComponent<RectTransform>().sizeDelta = new Vector2(initialHorizontalWidthForItemsSelect,dinamicPanelSelectionPlace.GetComponent<RectTransform>().rect.height);
                    item.transform.SetParent(dinamicPanelSelectionPlace.transform);
                }
            break;
            case 2:
                foreach(GameObject item in goItemSelectionPlace.Values){
                    item.GetComponent<Image>().enabled = false;
                    item.transform.Find("lineInterval").gameObject.GetComponent<Image>().enabled = true;
                    item.transform.SetParent(dinamicPanelSerchPlaces.transform);
                }
            break;
            case 3:
                foreach(GameObject item in goItemSelectionPlace.Values){
                    item.GetComponent<Image>().enabled = true;
                    item.transform.Find("lineInterval").gameObject.GetComponent<Image>().enabled = true;
                    item.transform.SetParent(null);
                }
            break;
        }
    }

    /**
        Regola la busqueda de categorias de lugares por texto escrito en input
    */
    private void onUSerInputSerch(InputField input)
    {
        // Filters places by name as the user types. One character only blocks side paging; two or
        // more detach every item and re-attach the matches to the search panel; clearing the text
        // puts all items back in the search panel. Names and input are upper-cased with the
        // invariant culture, stripped of spaces and passed through Utilities.removeDiacritics, so
        // "Sol Market" becomes SOLMARKET and matches the input "sol m".
        viewSerchPlace.SetActive(true);
        modeSelection = 2;
        if (input.text.Length > 0)
        {
            // refreshListSide stays set while text is present, so search-panel paging in
            // FixedUpdate waits until the text is cleared.
            refreshListSide = true;
            if (input.text.Length > 1)
            {
                setParenToAllItemsSelection(3);
                List<Locales> placesFilterByName = placesOfThisBigSurface.FindAll(x => Utilities.removeDiacritics(x.datos_sucursal.companysubsidiary_name.ToUpperInvariant().Replace(" ", "")).Contains(Utilities.removeDiacritics(input.text.ToUpperInvariant().Replace(" ","")))
                );
                if (placesFilterByName.Count > 0)
                {
                    foreach(Locales place in placesFilterByName){
                        if(goItemSelectionPlace.ContainsKey(place.datos_lugar.place_id)){
                            goItemSelectionPlace[place.datos_lugar.place_id].GetComponent<Image>().enabled = false;
                            goItemSelectionPlace[place.datos_lugar.place_id].transform.Find("lineInterval").gameObject.GetComponent<Image>().enabled = true;
                            goItemSelectionPlace[place.datos_lugar.place_id].transform.SetParent(dinamicPanelSerchPlaces.transform);
                        }else{
                            // Places not yet paged in get an item now; with modeSelection at 2 it
                            // goes straight into the search panel.
                            createSelectionPlaceItem(placesOfThisBigSurface.IndexOf(place));
                        }
                    }
                }else{
                    // No match: all items stay detached, so the search panel shows nothing.
                    setParenToAllItemsSelection(3);
                }
            }
        } else {
            setParenToAllItemsSelection(2);
            refreshListSide = false;
        }
    }

    /// <summary>
    /// Toggles between the rendered venue and the camera feed: in AR the walls are hidden and the
    /// feed plane is shown and played; back in the model view the feed stops. It relies on the
    /// texturaParaAr component that Update adds to PlanoVisual on the first computed route.
    /// </summary>
    private void switchAR()
    {
        if (stateAR)
        {
            stateAR = false;
            paredes.SetActive(true);
            PlanoVisual.GetComponent<MeshRenderer>().enabled = false;
            ico_run_xr.GetComponent<Image>().sprite = sp_run_ar;
            if (PlanoVisual.GetComponent<texturaParaAr>().webCamTexture.isPlaying)
            {
                PlanoVisual.GetComponent<texturaParaAr>().webCamTexture.Stop();
            }
        }
        else
        {
            stateAR = true;
            paredes.SetActive(false);
            PlanoVisual.GetComponent<MeshRenderer>().enabled = true;
            ico_run_xr.GetComponent<Image>().sprite = sp_run_vr;
            if (!PlanoVisual.GetComponent<texturaParaAr>().webCamTexture.isPlaying)
            {
                PlanoVisual.GetComponent<texturaParaAr>().webCamTexture.Play();
            }
        }
    }

    /// <summary>
    /// Speaks the nearest known place within radioDetect of the navigator. Example: places at 4 and
    /// 7 inside a radius of 10 give the one at 4; a place at 3 that is not in the venue list is
    /// skipped.
    /// </summary>
    private void placeToSpeak()
    {
        for (int i = 0; i < placeToShow.Length; i++)
        {
            if (nearDistance > Vector3.Distance(placeToShow[i].transform.position, nav_navegante.transform.position) && Vector3.Distance(placeToShow[i].transform.position, nav_navegante.transform.position) < radioDetect && placesOfThisBigSurface.Exists(x => x.datos_lugar.place_id == placeToShow[i].name))
            {
                nearDistance = Vector3.Distance(placeToShow[i].transform.position, nav_navegante.transform.position);
                placeNameToSpeak = placesOfThisBigSurface.Find(x => x.datos_lugar.place_id == placeToShow[i].name).datos_sucursal.companysubsidiary_name;
            }
        }
        nearDistance = 10000;
        // Sign names hold the place name and number on two lines; only the first line is spoken.
        if (placeNameToSpeak.Contains("\n"))
        {
            string[] nameFilter = placeNameToSpeak.Split('\n');
            placeNameToSpeak = nameFilter[0];
        }
        // No place in range leaves the name empty, and nothing is spoken.
        if (!placeNameToSpeak.Equals(string.Empty))
        {
            roleScene.talk("PLACE_REFERENCE",placeNameToSpeak);
            Debug.LogError("letrero cercano "+placeNameToSpeak);
        }
        placeNameToSpeak = string.Empty;
    }

    /// <summary>
    /// Opens the voice panel; menuOpen stops touch movement in Update while it is open.
    /// </summary>
    private void openMicPanel()
    {
        menuOpen = true;
        blurEffect.SetActive(true);
        speechPanel.SetActive(true);
        Utilities.findOnScene("textMic").GetComponent<Text>().text = "Menciona un lugar cercano";
        roleScene.talk("OPEN_MIC");
    }

    /// <summary>
    /// Handles a recognition result from SceneController. "ERROR" means no microphone access and an
    /// empty result means nothing was heard; both keep the panel open with a message. Any other
    /// text closes the panel and goes into the search field, whose change listener runs the search.
    /// </summary>
    public void setSearchPlaceFromSpeech(string resultSpeech)
    {
        if (resultSpeech.Equals("ERROR"))
        {
            Utilities.findOnScene("textMic").GetComponent<Text>().text = "Micrófono deshabilitado o permisos insuficientes";
            speechrecognitionOff();
        }
        else if (resultSpeech.Equals(string.Empty))
        {
            Utilities.findOnScene("textMic").GetComponent<Text>().text = "No pude escuchar nada";
            speechrecognitionOff();
        }
        else
        {
            viewSerchPlace.SetActive(true);
            closeMicPanel();
            inputUserSerchPlace.text = resultSpeech;
        }
    }

    /*create Items for list Selection on left or serch panel*/
    private void createSelectionPlaceItem(int indexPlaceItem)
    {
        // Builds one selection item for a place unless its id already has one. The item's logo
        // comes from the roleScene cache when ready, otherwise the item waits for the download; a
        // place with no scene object gets an item whose click only shows a toast.
        if (goItemSelectionPlace.ContainsKey(placesOfThisBigSurface[indexPlaceItem].datos_lugar.place_id))
        {
        }
        else
        {
            GameObject itemSelectionPlaceInstantiate = GameObject.Instantiate(itemSelectionPlace);
            // Item height matches the side panel; its width is stored so
            // setParenToAllItemsSelection can restore it.
            itemSelectionPlaceInstantiate.GetComponent<RectTransform>().sizeDelta = new Vector2(itemSelectionPlaceInstantiate.GetComponent<RectTransform>().sizeDelta.x,dinamicPanelSelectionPlace.GetComponent<RectTransform>().rect.height);
            initialHorizontalWidthForItemsSelect = itemSelectionPlaceInstantiate.GetComponent<RectTransform>().sizeDelta.x;
            itemSelectionPlaceInstantiate.transform.Find("lineInterval").gameObject.GetComponent<Image>().enabled = false;
            itemSelectionPlaceInstantiate.transform.Find("textContainer/nameSelection").GetComponent<Text>().text = placesOfThisBigSurface[indexPlaceItem].datos_sucursal.companysubsidiary_name;
            itemSelectionPlaceInstantiate.transform.Find("textContainer/localSelection").GetComponent<Text>().text = placesOfThisBigSurface[indexPlaceItem].datos_lugar.place_name_id;
            switch (modeSelection){
                case 1:
                    itemSelectionPlaceInstantiate.GetComponent<Image>().enabled = true;
                    itemSelectionPlaceInstantiate.transform.Find("lineInterval").gameObject.GetComponent<Image>().enabled = false;
                    itemSelectionPlaceInstantiate.transform.SetParent(dinamicPanelSelectionPlace.transform);
                break;
                case 2:
                    itemSelectionPlaceInstantiate.GetComponent<Image>().enabled = false;
                    itemSelectionPlaceInstantiate.transform.Find("lineInterval").gameObject.GetComponent<Image>().enabled = true;
                    itemSelectionPlaceInstantiate.transform.SetParent(dinamicPanelSerchPlaces.transform);
                break;
                case 3:
                    itemSelectionPlaceInstantiate.GetComponent<Image>().enabled = false;
                    itemSelectionPlaceInstantiate.transform.Find("lineInterval").gameObject.GetComponent<Image>().enabled = true;
                    itemSelectionPlaceInstantiate.transform.SetParent(dinamicPanelSerchPlaces.transform);
                break;
                default:
                    itemSelectionPlaceInstantiate.GetComponent<Image>().enabled = true;
                    itemSelectionPlaceInstantiate.transform.Find("lineInterval").gameObject.GetComponent<Image>().enabled = false;
                    itemSelectionPlaceInstantiate.transform.SetParent(dinamicPanelSelectionPlace.transform);
                break;
            }
            itemSelectionPlaceInstantiate.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            string tempsIdSelection = placesOfThisBigSurface[indexPlaceItem].datos_lugar.place_id;
            Transform imgLogoSelection = itemSelectionPlaceInstantiate.transform.Find("imgLogoSelectionContainer/imgLogoSelectionBorder/imgLogoSelection");
            Button btn = itemSelectionPlaceInstantiate.GetComponent<Button>();
            // Clicks can move the user only to places that exist in the scene.
            if (Utilities.findOnScene(tempsIdSelection) != null)
            {
                string fileName;
                // Looks for a pending or finished logo load for this place in roleScene's
                // execution list.
                RoleScene.DataForLoad temDataInfo = roleScene.executionList.Find(x => x.nameObjectContainer == placesOfThisBigSurface[indexPlaceItem].datos_lugar.place_id);
                btn.onClick.AddListener(() =>
                {
                    itemPlaceSelectionEvent(tempsIdSelection);
                });
                if (temDataInfo != null)
                {
                    fileName = temDataInfo.fileName;
                    if (temDataInfo.isReady)
                    {
                        Texture2D textImg = roleScene.imgLogos[temDataInfo.fileName];
                        UnityEngine.UI.Image logoImg = imgLogoSelection.gameObject.GetComponent<Image>();
                        // new Vector2() puts the sprite pivot at its bottom-left corner.
                        logoImg.sprite = Sprite.Create(textImg, new Rect(0, 0, textImg.width, textImg.height), new Vector2());
                    }
                    else
                    {
                        StartCoroutine(onImageLogoIsDowloaded(fileName, imgLogoSelection));
                    }
                }
                else
                {
                    // No load entry: requests the download through roleScene and waits for it
                    // under the URL's file name, the key used in imgLogos; for a URL ending in
                    // /a/b.png the key is b.png.
                    dowloadImgPlaceLogoExterna(tempsIdSelection, "logo", placesOfThisBigSurface[indexPlaceItem].datos_sucursal.companysubsidiary_image_url);
                    fileName = Path.GetFileName(placesOfThisBigSurface[indexPlaceItem].datos_sucursal.companysubsidiary_image_url);
                    StartCoroutine(onImageLogoIsDowloaded(fileName, imgLogoSelection));
                }
            }
            else
            {
                btn.onClick.AddListener(() =>
                {
                    Utilities.makeToast("Lo sentimos, este lugar no esta disponible", this.gameObject);
                });
            }
            // Registered after creation so later calls and searches reuse this item; the
            // ContainsKey check above keeps Dictionary.Add from meeting a duplicate key.
            goItemSelectionPlace.Add(tempsIdSelection, itemSelectionPlaceInstantiate);
        }
    }

    /// <summary>
    /// Modes 1 and 2 both move the arrows to the chosen place and close the search view; mode 3
    /// ignores the click.
    /// </summary>
    private void itemPlaceSelectionEvent(string idPlace)
    {
        switch (modeSelection){
            case 1:
                moveUserBySelection(idPlace);
                closeMenuSerchPlace();
            break;
            case 2:
                moveUserBySelection(idPlace);
                closeMenuSerchPlace();
            break;
            case 3:

            break;
        }
    }

    /// <summary>
    /// Enters manual position adjustment. After a short wait it switches off GPS coordinate
    /// updates, places the arrows at the navigator, disables the navigator's agent and parents the
    /// navigator under the arrows, so dragging or rotating the arrows carries it along.
    /// </summary>
    public IEnumerator startUserManualAdjustment()
    {
        
        selectionBar.SetActive(true);
        flotatingPanelUserAdjust.SetActive(true);
        flotatingPanelUserAdjust.transform.position=cameraPrincipal.WorldToScreenPoint(GameObject.Find("user_nav").transform.position);
        user_nav.gameObject.SetActive(false);
        acceptPosition.SetActive(true);
        // The first page of places is loaded only once; later adjustments reuse the existing
        // items.
        if(lastPageIndex < 1){
           fillListSelection();
        }
        // The steps below run 0.1 s after the panels above are shown.
        yield return new WaitForSeconds(0.1f);
        GetComponent<ObtenerCoordenadasDalveza>().deshabilitar_coordenadas = true;
        v3_posicion_inicial = t_gps_loc.localPosition;
        situarFlechasAjuste();
        ajusteManualUsuario = true;
        // An enabled NavMeshAgent drives its own transform, so it is turned off while the
        // navigator rides on the arrows.
        nav_navegante.enabled = false;
        obj_flechas_ajuste_usuario.GetComponent<NavMeshAgent>().enabled = true;
        Vector3 tempPos = obj_flechas_ajuste_usuario.transform.position;
        // Local position zero puts the navigator exactly on the arrows, and zero local yaw makes
        // it face where they face.
        nav_navegante.transform.SetParent(obj_flechas_ajuste_usuario.transform);
        nav_navegante.transform.localRotation = Quaternion.Euler(nav_navegante.transform.localRotation.eulerAngles.x, 0, nav_navegante.transform.localRotation.eulerAngles.z);
        nav_navegante.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Waits one frame at a time until the logo's file name appears in roleScene.imgLogos, then
    /// sets it as the item's sprite. There is no time limit, so it ends only when the key appears
    /// or its coroutines are stopped.
    /// </summary>
    private IEnumerator onImageLogoIsDowloaded(string fileName, Transform imgLogoSelection)
    {
        while (!roleScene.imgLogos.ContainsKey(fileName))
        {
            yield return false;
        }
        Texture2D tempText = roleScene.imgLogos[fileName];
        UnityEngine.UI.Image tempImgLogo = imgLogoSelection.gameObject.GetComponent<Image>();
        tempImgLogo.sprite = Sprite.Create(tempText, new Rect(0, 0, tempText.width, tempText.height), new Vector2());
    }

    private void dowloadImgPlaceLogoExterna(string _id_logo_letrero, string _extention, string _id_logo_url)
    {
        roleScene.dowloadImgPlaceLogoExterna(_id_logo_letrero,_extention,_id_logo_url);
    }

    /// <summary>
    /// Teleports the adjustment arrows to the chosen place. Their agent is disabled for the move
    /// and re-enabled so it binds to the navmesh at the new spot; Update moves it onto the mesh if
    /// it lands off it.
    /// </summary>
    private void moveUserBySelection(string idSelectionPlace)
    {
        GameObject selectedPlace = Utilities.findOnScene(idSelectionPlace);
            obj_flechas_ajuste_usuario.GetComponent<NavMeshAgent>().enabled = false;
            obj_flechas_ajuste_usuario.transform.position = Utilities.findOnScene(idSelectionPlace).transform.position;
            obj_flechas_ajuste_usuario.GetComponent<NavMeshAgent>().enabled = true;
    }

    /// <summary>
    /// Opening the menu pauses the walk; closeMenu resumes it.
    /// </summary>
    private void openMenu()
    {
        if (!pause)
        {
            PausePlay();
        }
        blurEffect.SetActive(true);
        ui_run.SetActive(false);
        ui_menu.SetActive(true);
    }

    /// <summary>
    /// Closes the menu, destroying category list items, and resumes a paused walk.
    /// </summary>
    private void closeMenu()
    {
        destryAllItemPlaceList();
        if (pause)
        {
            PausePlay();
        }
        blurEffect.SetActive(false);
        ui_run.SetActive(true);
        ui_menu.SetActive(false);
    }

    /// <summary>
    /// Returns from a run to manual adjustment: leaves AR, restores the walls and avatar, stops the
    /// GPS glide, sends the camera to the farthest waypoint, removes the route line and the
    /// repeating speech, then restarts the adjustment coroutine.
    /// </summary>
    private void adjustUserPosition()
    {
        PlanoVisual.GetComponent<MeshRenderer>().enabled = false;
        stateAR = false;
        btn_run_xr.gameObject.SetActive(false);
        paredes.SetActive(true);
        user_nav.gameObject.SetActive(true);
        // pause is forced to true so that the PausePlay call below lands in the unpaused state
        // with normal indoor speed.
        pause = true;
        init = true;

        PausePlay();
        cameraFinish = false;
        initRun = true;
        // The GPS updates end here, also when the destination stopped them, so the next run starts
        // them again.
        StopCoroutine("updateLocation");
        CR_location = false;

        // Skipped when adjustment is already active; otherwise the run view is swapped for the
        // adjustment view, and the navigator returns to the GPS marker with its agent off.
        if (!ajusteManualUsuario)
        {
            ui_run.SetActive(false);
            ui_ajuste_us.SetActive(true);
            estado_principal_recorrido = true;
            construido = false;
            nav_navegante.transform.position = t_gps_loc.position;
            nav_navegante.enabled = false;
        }
        cameraPrincipal.transform.position = cm_objet_transform_3.position;
        cameraPrincipal.transform.rotation = cm_objet_transform_3.rotation;

        // DibujarCamino adds a fresh LineRenderer the next time a route is drawn.
        Destroy(linerender.GetComponent<LineRenderer>());

        GameObject info_ubicacion_browser = GameObject.Find("lbl_piso_actual");

        FlushLineCoord();

        StartCoroutine(startUserManualAdjustment());
        
        runing=false;
        runDone=true;
        CancelInvoke("placeToSpeak");
        CancelInvoke("speakDirection");
        CancelInvoke("distanceCorner");
        roleScene.talk("ADJUST_POSITION");
    }
	/// <summary>
	/// Fetches the places of one special category and turns them into list items. Each failure ends
	/// the coroutine through errorManager with a code: 1 when offline after a 0.5 s wait, 3 when
	/// the request is not done after the polling limit, 4 on empty text, 5 on null text.
	/// </summary>
	private IEnumerator obtenerLugaresEspecialesPorCategoria(string path,string current_category,string ico_cat_id)
	{
		WWW Datos_coo = new WWW(path);
		yield return new WaitForSeconds(0.5f);
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
            errorManager(1,path,current_category,ico_cat_id);
			yield break;
		}
		// Polls once per second for up to 15 seconds, so with the 0.5 s head start the limit is
		// about 15.5 s.
		int tiempoMaximoDeEspera = 15;
		while (!Datos_coo.isDone && tiempoMaximoDeEspera > 0)
		{
			yield return new WaitForSeconds(1.0f);
			tiempoMaximoDeEspera--;
		}
		if (!Datos_coo.isDone)
		{
            errorManager(3,path,current_category,ico_cat_id);
			yield break;
		}
		yield return Datos_coo;
		
		if (Datos_coo.text == string.Empty)
		{
            errorManager(4,path,current_category,ico_cat_id);
			yield break;
		}
		if (Datos_coo.text == null)
		{
            errorManager(5,path,current_category,ico_cat_id);
			yield break;
		}
        //destroy las list
        destryAllItemPlaceList();
        List<Locales> locales_especiales_from_api = CaldaRen.JsonConsultas.obtenerLocalesDeCategoriaEspecial(Datos_coo.text);
        // An empty place list shows the empty-place panel and clears refreshList so a pull can
        // retry; otherwise the loaders hide and the list is built.
        if(locales_especiales_from_api.Count == 0){
            loaderListMenuItem.SetActive(false);
            loaderListMenu.SetActive(false);
            headItemPlcaeCategory.SetActive(false);
            errorListPanel.SetActive(true);
            Sprite sp_img_ubic_planos_error = Resources.Load<Sprite>("UI/utils/img_empy_place");
            imgListCategoryErrorType.sprite=sp_img_ubic_planos_error;
            lblListCategoryErrorType.text="No hay lugares disponibles. Desliza hacia abajo para refrescar";
            refreshList = false;
        }else{
            loaderListMenuItem.SetActive(false);
            loaderListMenu.SetActive(false);
            generarObjetosItemCategory(locales_especiales_from_api, current_category,ico_cat_id);
        }
	}

    /// <summary>
    /// Genera los letreros y los elementos de la lista para los lugares de una categoría especial.
    /// </summary>
    /// <param name="categorias_especiales">Lugares de la categoría seleccionada</param>
    public void generarObjetosItemCategory(List<Locales> categorias_especiales, string current_category_id,string ico_cat_id)
    {
        // Clears the list view, then for each place adds a coloured sign above its scene object
        // when none exists yet, and a list item whose click redirects there. The item list is
        // cached per category id, replacing any earlier one.
        clearList();
        List<GameObject> bufferListItemPlace = new List<GameObject>();
                    for (int i = 0; i < categorias_especiales.Count; i++){
                        GameObject tempARPlaceObj = GameObject.Find(categorias_especiales[i].datos_lugar.place_id);
                        // A sign named place id plus _letrero that is already present is left as
                        // is; places with no scene object get no sign but still get a list item.
                        if(!Utilities.findOnScene(categorias_especiales[i].datos_lugar.place_id+"_letrero") && tempARPlaceObj!=null){

                            GameObject letrerobase = GameObject.Instantiate(prefabBannerColor);
                            letrerobase.transform.SetParent(tempARPlaceObj.transform.parent);
                            letrerobase.transform.localScale = scale_for_cam_ini;
                            letrerobase.AddComponent<TooltipData>().url_logo = categorias_especiales[i].datos_sucursal.companysubsidiary_image_url;
                            letrerobase.GetComponent<TooltipData>().solicitud_descarga = false;
                            // The sign sits 12.84 local units above the place object, in the same
                            // parent.
                            letrerobase.transform.localPosition = new Vector3(tempARPlaceObj.transform.localPosition.x, tempARPlaceObj.transform.localPosition.y + 12.84f, tempARPlaceObj.transform.localPosition.z);
                            TextMesh lbl_tienda = letrerobase.transform.Find("lbl").GetComponent<TextMesh>();
                            lbl_tienda.text = categorias_especiales[i].datos_sucursal.companysubsidiary_name + "\n" + categorias_especiales[i].datos_lugar.place_name_id;
                            Transform globo_tienda = letrerobase.transform.Find("globo");
                            globo_tienda.GetComponent<SpriteRenderer>().material.color = roleScene.bannerColor;
                            lbl_tienda.color = Utilities.setColorByBackGround(roleScene.bannerColor,lbl_tienda);
                            Transform logo_conteiner_prfb = letrerobase.transform.Find("logo_container");
                            Transform logo_conteiner = logo_conteiner_prfb.Find("logo_container_id");

                            lbl_tienda.transform.localPosition = Vector3.zero;
                            logo_conteiner_prfb.localPosition = Vector3.zero;
                            // Sign layout: the balloon is centred on the text, then scaled to fit
                            // the text plus two logo widths across and a quarter more than the
                            // logo's height.
                            globo_tienda.position = lbl_tienda.GetComponent<Renderer>().bounds.center;

                            
                            // Example: text half-width 2, balloon half-width 1 and logo half-width
                            // 0.5 give 2/1 + 2/2 = 3, so the balloon becomes three times as wide.
                            float scale_x = lbl_tienda.GetComponent<Renderer>().bounds.extents.x / globo_tienda.GetComponent<SpriteRenderer>().bounds.extents.x + ((logo_conteiner_prfb.GetComponent<Renderer>().bounds.extents.x * 4) / (globo_tienda.GetComponent<SpriteRenderer>().bounds.extents.x * 2));
                            float scale_y = logo_conteiner_prfb.GetComponent<Renderer>().bounds.extents.y / globo_tienda.GetComponent<SpriteRenderer>().bounds.extents.y;

                            // With logo half-height 1.5 and balloon half-height 1, scale_y is 1.5
                            // and the height factor is 1.875.
                            globo_tienda.localScale = new Vector3(globo_tienda.localScale.x * scale_x, globo_tienda.localScale.y * (scale_y + (scale_y / 4)), 1);
                            globo_tienda.localPosition = Vector3.zero;
                            // The logo moves to the balloon's right side and slightly forward, and
                            // the label is then shifted left of it by 0.7 logo widths.
                            logo_conteiner_prfb.Translate(new Vector3((globo_tienda.GetComponent<Renderer>().bounds.size.x / 2) - (logo_conteiner_prfb.GetComponent<Renderer>().bounds.size.x / 1.5f), 0, 0.2f), Space.World);
                            lbl_tienda.transform.localPosition = logo_conteiner_prfb.localPosition;
                            lbl_tienda.transform.Translate(new Vector3(-(logo_conteiner_prfb.GetComponent<Renderer>().bounds.size.x * 0.7f), 0, 0), Space.World);
                            letrerobase.tag = "letreros";
                            letrerobase.name = categorias_especiales[i].datos_lugar.place_id + "_letrero";
                            string _id_logo_letrero = categorias_especiales[i].datos_lugar.place_id + "logo";
                            logo_conteiner.name = _id_logo_letrero;
                        }
                        GameObject item_place_menu_container = Resources.Load<GameObject>("prefabs/item_place_menu");
                        GameObject item_place_menu = GameObject.Instantiate(item_place_menu_container);
                            Text lbl_descript_item = item_place_menu.transform.Find("lbl_descript_item").GetComponent<Text>();
                            lbl_descript_item.text = categorias_especiales[i].datos_sucursal.companysubsidiary_name + " " + categorias_especiales[i].datos_lugar.place_name_id;
                            item_place_menu.transform.SetParent(list_place_category.transform);
                            item_place_menu.transform.localScale = new Vector3(1f, 1f, 1f);
                            Button btn_item_menu = item_place_menu.GetComponent<Button>();
                            // Copied into locals so each click handler keeps its own place rather
                            // than the loop index.
                            string id_especial_place = categorias_especiales[i].datos_lugar.place_id;
                            string place_piso = categorias_especiales[i].datos_lugar.place_area_name;
                            string nombre_objetivo = categorias_especiales[i].datos_sucursal.companysubsidiary_name;
                            btn_item_menu.onClick.AddListener(() =>
                            {
                                redireccionarALugarEspecial(id_especial_place, nombre_objetivo);
                            });
                            bufferListItemPlace.Add(item_place_menu);
                    }
        CategoriesGroupItems temp_prf_list = new CategoriesGroupItems();
        temp_prf_list.prf_item = bufferListItemPlace;
        temp_prf_list.id_category = current_category_id;
        StartCoroutine(imagenes.downloadImgEspecialPlaceCategory(ico_cat_id,group_items_icons,ico_estable_list));
        // Each category id keeps one cache entry: an existing one is replaced, otherwise the new
        // list is added.
        if (item_group_categories.Exists(listCategoryTemp => listCategoryTemp.id_category == current_category_id))
        {
            item_group_categories[item_group_categories.FindIndex(idexLastCategoryItemList=>idexLastCategoryItemList.id_category ==  current_category_id)] = temp_prf_list;
        }else{
            item_group_categories.Add(temp_prf_list);
        }
        // Refreshes sign visibility so new signs within radius appear at once.
        showNearTooltip();
        refreshList = false;
    }

    /// <summary>
    /// Free-look camera. With both gyro and compass the camera follows the device attitude, turned
    /// to line up with the scene and the compass heading; without them a one-finger drag pitches it
    /// with vertical movement and yaws it with horizontal movement.
    /// </summary>
    private void camara360()
    {
        if (sensorGyro && sensorCompass)
        {
            DelegateManager.setPointToLook(cameraPrincipal.transform.position);
            cameraPrincipal.transform.rotation = Input.gyro.attitude;
            cameraPrincipal.transform.Rotate(0, 0, 180, Space.Self);
            // The gyro attitude is rolled 180 degrees, tilted 90 about the world x axis and yawed
            // by the compass reference heading minus 90.
            cameraPrincipal.transform.Rotate(90, compass_reference.transform.rotation.eulerAngles.y - 90, 0, Space.World);
        }
        else
        {
            if (init)
            {
                // The zero rotation leaves the camera as it is; the step only clears init.
                cameraPrincipal.transform.Rotate(0f, 0f, 0f);
                init = false;
            }
            if (Input.touchCount > 0)
            {
                DelegateManager.setPointToLook(cameraPrincipal.transform.position);
                Vector3 delta=(Vector3)Input.GetTouch(0).deltaPosition;
                // Example: on a 1920-high screen acuracy_transf_h is about 0.0133, times 20 is
                // 0.267, so a 30-pixel vertical drag pitches about 8 degrees.
                cameraPrincipal.transform.Rotate(delta.y * (acuracy_transf_h*20), 0, 0, Space.Self);
                cameraPrincipal.transform.Rotate(0, -delta.x * (acuracy_transf_w*20), 0, Space.World);
            }
        }
    }

    /// <summary>
    /// Destroys every object tagged item_category_menu in the scene.
    /// </summary>
    private void destryAllItemPlaceList(){
        GameObject[] allItemCategory = GameObject.FindGameObjectsWithTag("item_category_menu");
        if(allItemCategory.Length > 0){
            for(int i = 0; i < allItemCategory.Length;i++){
                Destroy(allItemCategory[i]);
            }
        }
    }

    /// <summary>
    /// <see cref="redireccionarALugarEspecial(string, string)" /> 
    /// Opción desplegada de ubicación por medio de la cual puede el `` usuario `` ubicarse en la lista expandida de tiendas o locales pertenecientes a la propiedad GRANDE
    /// </summary>
    public void redireccionarALugarEspecial(string id_especial_place, string nombre_objetivo){
        // Re-targets the run to a place picked in a category list, if its scene object exists. The
        // GPS marker is moved to the navigator first, so the new route starts from where the user
        // is now.
        if (Utilities.findOnScene(id_especial_place))
        {
            menuOpen=false;
            ui_menu_list.SetActive(false);
            ui_run.SetActive(true);
            blurEffect.SetActive(false);
            nombre_local = nombre_objetivo;
            lbl_direccion.text = nombre_objetivo;
            localObjetivo = id_especial_place;
            t_gps_loc.position = nav_navegante.transform.position;
            reiniciarRecorrido();
            menuListIsOpen = false;
        }
        else
        {
            Utilities.makeToast("¡Ups Lugar no disponible!", Utilities.findOnScene("SceneController"));
        }
    }
	/// <summary>
	/// Fetches the venue's special categories and builds the menu grid. Offline, timeout, empty or
	/// null answers end the coroutine with no message, leaving the menu button hidden.
	/// </summary>
	private System.Collections.IEnumerator obtenerCategoriasEspeciales(string path)
	{
		WWW Datos_coo = new WWW(path);
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			yield break;
		}
		int tiempoMaximoDeEspera = 15;
		while (!Datos_coo.isDone && tiempoMaximoDeEspera > 0)
		{
			yield return new WaitForSeconds(1.0f);
			tiempoMaximoDeEspera--;
		}
		if (!Datos_coo.isDone)
		{
			yield break;
		}
		yield return Datos_coo;
		
		if (Datos_coo.text == string.Empty)
		{
			yield break;
		}
		if (Datos_coo.text == null)
		{
			yield break;
		}
        List<data_categories> lista_categorias_especiales = CaldaRen.JsonConsultas.obtenerCategoriasEspeciales(Datos_coo.text);
        loadMenuCategoryItems(lista_categorias_especiales);
	}

    /// <summary>
    /// Carga las categorias GRANDES no modificar el proceso
    /// </summary>
    private void loadMenuCategoryItems(List<data_categories> categorias_especiales_)
    {
        // Builds one grid button per category and starts its icon download; a click opens that
        // category's list with a cleared view.
        for (int i = 0; i < categorias_especiales_.Count; i++)
        {
            GameObject item_category_menu_container = Resources.Load<GameObject>("prefabs/item_category_menu");
            GameObject item_category_menu = GameObject.Instantiate(item_category_menu_container);
            Text lbl_descript_item = item_category_menu.transform.Find("lbl_descript_item").GetComponent<Text>();
            GameObject ico_item = item_category_menu.transform.Find("ico_item").gameObject;
            ico_item.GetComponent<Image>().sprite=sp_oval_dashed;
            GameObject ico_item_category = ico_item.transform.Find("ico_item_category").gameObject;
            StartCoroutine(imagenes.downloadImgEspecialPlace(categorias_especiales_[i].companycategory_iconografia_id, ico_item_category));
            lbl_descript_item.text = categorias_especiales_[i].companycategory_name;
            item_category_menu.transform.SetParent(grid_option_category.transform);
            item_category_menu.transform.localScale = new Vector3(1f, 1f, 1f);
            Button btn_item_menu = item_category_menu.GetComponent<Button>();
            // Copied per iteration so each listener captures its own category.
            string id_category = categorias_especiales_[i].companycategory_id;
            string id_category_ico = categorias_especiales_[i].companycategory_iconografia_id;
            string name_category = categorias_especiales_[i].companycategory_name;
            btn_item_menu.onClick.AddListener(() =>
            {
                openMenuList(id_category,id_category_ico,name_category,true);
            });
        }
        // The menu button appears only when categories exist; with none, the audio button moves
        // into the menu button's place.
        if (categorias_especiales_.Count != 0)
        {
            btn_menu.gameObject.SetActive(true);
            categorySpecial = true;
        }
        else
        {
            btn_enable_disable_audio.transform.localPosition = btn_menu.transform.localPosition;
        }
    }

    /**clean list categoriae type begin, obmly not data*/
    public void clearList(){
        // Detaches every list child except the first; the loop keeps reading index 1 because each
        // SetParent(null) removes that child. Detached items are not destroyed, so the category
        // cache can re-attach them.
        while(list_place_category.transform.childCount > 1){
            Transform item = list_place_category.transform.GetChild(1);
            item.SetParent(null);
        }
    }

    /// <summary>
    /// Closes the search view and returns all selection items to the side panel in mode 1.
    /// </summary>
    private void closeMenuSerchPlace(){
        // The emptied text runs onUSerInputSerch, which sets modeSelection to 2, so mode 1 is set
        // after it.
        inputUserSerchPlace.text=string.Empty;
        modeSelection=1;
        viewSerchPlace.SetActive(false);
        setParenToAllItemsSelection(1);
        serchPanelIsOpen = false;
        menuOpen = false;
    }

    /** abrir menu lateral de lisatado de categorias especiales */
    private void openMenuList(string id_category,string ico_cat_imagen,string name_category,bool clearListView)
    {
        // Opens the place list for one category: stores it for pull-to-refresh, shows loaders,
        // hides the old icon and starts the request. The id is Base64-encoded for the path, and
        // the coordinates use the invariant culture so the decimal mark is a point on any device
        // locale, for example -74.05 rather than -74,05.
        destryAllItemPlaceList();
        loaderListMenuItem.SetActive(true);
        loaderListMenu.SetActive(true);
        currentDataCategoryOpen.state = true;
        currentDataCategoryOpen.categoryId=id_category;
        currentDataCategoryOpen.categoryIconId=ico_cat_imagen;
        currentDataCategoryOpen.categoryName=name_category;

        string id_cat = ManejoDeDatos.stringToBase64(id_category);
        lbl_descript_cat_menu.text = string.Empty+name_category;
        if(clearListView){
            clearList();
        }
        
        ico_estable_list.GetComponent<Image>().color = ManejoDeDatos.setColorTransparency(0f, ico_estable_list);
        ico_estable_list.GetComponent<Image>().sprite = null;
        StartCoroutine(obtenerLugaresEspecialesPorCategoria(GenerarPath.pathToEspecialPlacesByCategory(sesion_token, sesion_uid, sesion_big_surface_id, coordenadasOriginales.longitude.ToString(CultureInfo.InvariantCulture), coordenadasOriginales.latitude.ToString(CultureInfo.InvariantCulture), id_cat),id_category,ico_cat_imagen));
        ui_menu_list.SetActive(true);
        ui_menu.SetActive(false);
        menuListIsOpen=true;
    }

    /// <summary>
    /// Goes back from a category list to the category grid, resetting the error panel.
    /// </summary>
    private void closeMenuList(){
        headItemPlcaeCategory.SetActive(true);
        errorListPanel.SetActive(false);
        imgListCategoryErrorType.sprite=null;
        lblListCategoryErrorType.text=string.Empty;
        ui_menu_list.SetActive(false);
        ui_menu.SetActive(true);
        menuListIsOpen=false;
        menuOpen = false;
    }

    /// <summary>
    /// Toggles walking. Indoors the agent speed switches between 0.8 and 0; outdoors speed is left
    /// to updateLocation, and only the button icon and label change.
    /// </summary>
    private void PausePlay()
    {
        if (pause)
        {
            if (!roleScene.outdoor)
            {
                nav_navegante.speed = 0.8f;
            }
            pause = false;
            ico_pause_play.GetComponent<Image>().sprite = sp_pause;
            lbl_pause_play.text = "Detener";
        }
        else
        {
            if (!roleScene.outdoor)
            {
                nav_navegante.speed = 0f;
            }
            pause = true;
            ico_pause_play.GetComponent<Image>().sprite = sp_reload;
            lbl_pause_play.text = "Caminar";
        }
    }
    /// <summary>
    /// Paging checks run only during manual adjustment, for whichever selection panel is open.
    /// </summary>
    private void FixedUpdate()
    {
        if(ajusteManualUsuario){
            if(serchPanelIsOpen){
                pullToRefreshSerchPanel();
            }else{
                pullToRefreshSide();
            }
        }
    }

    /// <summary>
    /// Per-frame driver, in this order: sign visibility, touch and compass control when no menu is
    /// open, pull-to-refresh in a category list, arrow tracking during adjustment, the navigation
    /// block once construido is set, then the AR and free-look camera choice.
    /// </summary>
    private void Update()
    {
    	if(nav_navegante != null){
            if(datosIniciados){
                DelegateManager.setPointToLook(cameraPrincipal.transform.position);
                showNearTooltip();
            }
            if (!menuListIsOpen && !menuOpen)
            {
                Compass();
                motionControls();
            }
            //refreshListMethod
            if (menuListIsOpen)
            {
                pullToRefresh();
            }
            if (ajusteManualUsuario)
            {
                // Keeps the arrows on the navmesh while dragging, then copies their local pose
                // into the GPS marker so the chosen spot is ready when adjustment ends.
                if (!obj_flechas_ajuste_usuario.GetComponent<NavMeshAgent>().isOnNavMesh)
                {
                    Utilities.moveAgentToNavmesh(obj_flechas_ajuste_usuario.GetComponent<NavMeshAgent>(), "-1", GetComponent<RoleScene>().bigSurfaceArea);
                }
                DelegateManager.setPointToLook(cameraPrincipal.transform.position);
                t_gps_loc.localPosition = obj_flechas_ajuste_usuario.transform.localPosition;
                t_gps_loc.localRotation = obj_flechas_ajuste_usuario.transform.localRotation;
            }
            if (construido)
            {
                // An agent off the mesh is moved back before any path checks.
                if (!nav_navegante.isOnNavMesh)
                {
                    Utilities.moveAgentToNavmesh(nav_navegante, "virtualTour", GetComponent<RoleScene>().bigSurfaceArea);
                }else if (nav_navegante.hasPath && !pathCompute)
                {
                    if (firtsARPV)
                    {
                        PlanoVisual.AddComponent<texturaParaAr>();
                        PlanoVisual.GetComponent<texturaParaAr>().WebMat = Resources.Load<Material>("SampleMaterial");
                        PlanoVisual.GetComponent<MeshRenderer>().material = Resources.Load<Material>("SampleMaterial");
                        firtsARPV = false;
                    }
                    pathCompute = true;
                    // Truncated to whole units, so 37.8 becomes 37.
                    int distance = (int)getDistancePath();
                    String[] speakParams=new String[2];
                    speakParams.SetValue(distance.ToString(),0);
                    speakParams.SetValue(sceneDataContainer.dataBigSurface[sceneDataContainer.sesion_big_surface_id].sesion_company_name,1);
                    roleScene.talk("DESTINATION_SINGLE",speakParams);
                }
                if(pathCompute){
                    // distanceCorner then runs once a second until it is cancelled on arrival or
                    // on a return to adjustment.
                    if (!IsInvoking("distanceCorner"))
                    {
                        InvokeRepeating("distanceCorner", 1f, 1f);
                    }
                    // Near a corner, with a segment shorter than 3, a turn of at least 25 degrees
                    // either way is spoken once; speechDone blocks repeats until distanceCorner
                    // sees a segment longer than 3 again.
                    if (distance < 3f && !speechDone) {       
                         if (dir <= -25)
                         {
                            roleScene.talk("TURN_LEFT_GUIE");
                             speechDone = true;
                         }
                         if (dir >= 25)
                         {
                             roleScene.talk("TURN_RIGTH_GUIE");
                             speechDone = true;
                         }
                     }
                    // GPS following runs only for outdoor venues and starts again whenever it is
                    // not running.
                    if (!CR_location && GetComponent<RoleScene>().outdoor)
                    {
                        StartCoroutine("updateLocation");
                    }
                    if (drawLine)
                    {
                        obtenerVectoresDeCamino();
                    }
                }
                if (estado_principal_recorrido && nav_navegante.isOnNavMesh)
                {
                    rotarLetreros();
                    DelegateManager.setPointToLook(cameraPrincipal.transform.position);
                        if (!vistaresuelta)
                        {
                            // Fly-in step: 4 times the frame time when roleScene.cameraSpeed is 0,
                            // otherwise cameraSpeed per frame, used as distance for the move and
                            // as degrees for the turn.
                            float speed;
                            if(roleScene.cameraSpeed == 0){
                                speed = 4f * Time.deltaTime;
                            }else{
                                speed = roleScene.cameraSpeed;
                            }
                            cameraPrincipal.transform.position = Vector3.MoveTowards(cameraPrincipal.transform.position, cm_objet_transform.position, speed);
                            cameraPrincipal.transform.rotation = Quaternion.RotateTowards(cameraPrincipal.transform.rotation, cm_objet_transform.rotation, speed);
                            // MoveTowards lands exactly on the target once the remaining distance
                            // is within one step, so exact equality ends the fly-in.
                            if (cameraPrincipal.transform.position == cm_objet_transform.position)
                            {
                                nav_navegante.isStopped = false;
                                cameraFinish = true;
                                // The camera then settles at a fixed 33.22 degree pitch, and the
                                // AR button appears.
                                cameraPrincipal.transform.localRotation = Quaternion.Euler(33.22f, 0, 0);
                                vistaresuelta = true;
                                btn_run_xr.gameObject.SetActive(true);
                            }
                        }

                        // The destination is set again on every navigating frame, so a new
                        // objetivo_actual takes effect at once.
                        AsignarObjetivo(objetivo_actual.position);
                }
                // Arrival means within 0.5 units, as tested by pathComplete. FINISH is spoken once
                // per run, guarded by runDone, after which the repeating speech stops.
                if (pathComplete())
                {
                    if (cameraFinish)
                    {
                        if(runDone){
                            //run way
                            roleScene.talk("FINISH");
                            CancelInvoke("placeToSpeak");
                            CancelInvoke("speakDirection");
                            CancelInvoke("distanceCorner");
                            runDone = false;
                        }
                        // For a queued tour the next scene is loaded once, guarded by launchState.
                        if(sesion_queue){
                            if(!launchState){
                                launchScene(false);
                            }
                        }
                    }
                    if (CR_location)
                    {
                        StopCoroutine("updateLocation");
                    }
                }
            }
            //Con AR y sin AR
            if (stateAR)
            {
                if (user_nav.gameObject.activeInHierarchy)
                {
                    user_nav.gameObject.SetActive(false);
                    cameraPrincipal.transform.position = new Vector3(user_nav.position.x, user_nav.position.y, user_nav.position.z);
                }
                camara360();
            }

            // && binds tighter than ||, so this reads pause || (pathComplete() && !stateAR): free
            // look can run while paused, or after arrival outside AR.
            if (pause || pathComplete() && !stateAR)
            {

                if (cameraFinish)
                {
                    if (user_nav.gameObject.activeInHierarchy)
                    {
                        user_nav.gameObject.SetActive(false);
                        cameraPrincipal.transform.position = new Vector3(user_nav.position.x, user_nav.position.y, user_nav.position.z);
                    }
                    if (!menuListIsOpen && !menuOpen)
                    {
                        camara360();
                    }
                }

            }
            else
            {
                // Walking again without AR or adjustment: the avatar is shown, the walk resumed
                // through PausePlay with pause forced true, and the camera returned to the first
                // waypoint.
                if (!stateAR && !user_nav.gameObject.activeInHierarchy && !ajusteManualUsuario)
                {
                    pause = true;
                    PausePlay();
                    user_nav.gameObject.SetActive(true);
                    cameraPrincipal.transform.localPosition = new Vector3(cm_objet_transform.localPosition.x, cm_objet_transform.localPosition.y, cm_objet_transform.localPosition.z);
                    cameraPrincipal.transform.localRotation = Quaternion.Euler(cm_objet_transform.localRotation.eulerAngles);
                    init = true;
                }
            }
    	}
        
    }
    /// <summary>
    /// Método usado para la dirección hacia un `destino`
    /// </summary>
    public void Direccionar(string _id_obj)
    {
        // Chooses the destination transform: the object named after the place id, or its _2
        // counterpart when that one is closer to the navigator. Example: distances 5 and 8 pick
        // the main object; equal distances pick the _2 object.
        Transform nearer;
        Transform centerObject = GameObject.Find(_id_obj).GetComponent<Transform>();
        Transform secondCenterObject = null;
        // The _2 lookup sits in a try block, so a missing counterpart only logs and leaves it
        // null.
        try
        {
            secondCenterObject = GameObject.Find(_id_obj + "_2").GetComponent<Transform>();
        }
        catch
        {
            Debug.Log("No hay asignados pasillos de frente");
        }
        if (centerObject != null && secondCenterObject != null)
        {
            Vector3 distCenter = centerObject.position - nav_navegante.transform.position;
            Vector3 distSecond = secondCenterObject.position - nav_navegante.transform.position;
            float ds = distCenter.magnitude;
            float ds2 = distSecond.magnitude;
            if (ds < ds2)
            {
                nearer = centerObject;
            }
            else
            {
                nearer = secondCenterObject;
            }
        }
        else if (centerObject == null && secondCenterObject != null)
        {
            nearer = secondCenterObject;
        }
        else if (secondCenterObject == null && centerObject != null)
        {
            nearer = centerObject;
        }
        else
        {
            nearer = centerObject;
        }

        if (nearer == null)
        {
            objetivo_actual = null;
        }
        else
        {
            objetivo_actual = nearer;
        }
    }
    private void AsignarObjetivo(Vector3 _obj)
    {
            nav_navegante.SetDestination(_obj);
    }

    /// <summary>
    /// This method draws the route line through the given points.
    /// </summary>
    private void DibujarCamino(GameObject[] puntosL)
    {
        // Draws the route through the given markers' local positions, reusing one LineRenderer in
        // local space, adds a checkpoint at each end and then destroys every object tagged
        // puntos_linea, which includes the markers just used.
        LineRenderer linea = linerender.GetComponent<LineRenderer>();
        if (linea == null)
        {
            linea = linerender.AddComponent<LineRenderer>();
            linea.material = mat_linea;
            linea.startWidth = 0.3f;
            linea.endWidth = 0.3f;
            linea.textureMode = LineTextureMode.Tile;
            linea.useWorldSpace = false;
        }
            // positionCount is set to the marker count before the positions are written.
            linea.positionCount=puntosL.Length;
            for (int i = 0; i < puntosL.Length; i++)
            {
                linea.SetPosition(i, puntosL[i].transform.localPosition);
            }

            GameObject chp_1 = GameObject.Find("chp_1");
            GameObject chp_2 = GameObject.Find("chp_2");

            // Old checkpoints go first, so there is one pair per drawing.
            if (chp_1 != null || chp_2 != null)
            {
                Destroy(chp_1);
                Destroy(chp_2);
            }
            GameObject chp_1Go = Instantiate(prefab_checkPoint);
            GameObject chp_2Go = Instantiate(prefab_checkPoint);

            chp_1Go.name = "chp_1";
            chp_2Go.name = "chp_2";
            GameObject[] puntos_del_camino = GameObject.FindGameObjectsWithTag("puntos_linea");
            chp_1Go.transform.SetParent(linerender.transform, false);
            chp_2Go.transform.SetParent(linerender.transform, false);

            chp_1Go.transform.localScale = new Vector3(0.02f, 0.02f, 0.02f);
            chp_2Go.transform.localScale = new Vector3(0.02f, 0.02f, 0.02f);

            chp_1Go.transform.localPosition = puntosL[0].transform.localPosition;
            chp_2Go.transform.localPosition = puntosL[puntosL.Length - 1].transform.localPosition;

            if (puntos_del_camino.Length > 0)
            {
                for (int i = 0; i < puntos_del_camino.Length; i++)
                {
                    Destroy(puntos_del_camino[i]);
                }
            }
    }
    /// <summary>
    /// This method obtains the required vector to draw the positions of the points through the track
    /// </summary>
    public void obtenerVectoresDeCamino()
    {
        // Builds markers for the current route while a run is active. With three or more path
        // corners each corner gets a marker; with fewer, the line is reset and drawn straight from
        // the navigator to the destination.
        if (runing)
        {
            if (nav_navegante.path.corners.Length >= 3)
            {
                coordLineasObj = new GameObject[nav_navegante.path.corners.Length];
                ruta_coord = new Vector3[nav_navegante.path.corners.Length];

                for (int i = 0; i < nav_navegante.path.corners.Length; i++)
                {

                    ruta_coord[i] = nav_navegante.path.corners[i];
                    coordLineasObj[i] = new GameObject();
                    // Markers are placed in world space and then parented, so DibujarCamino reads
                    // their positions relative to linerender.
                    coordLineasObj[i].transform.position = ruta_coord[i];
                    coordLineasObj[i].transform.SetParent(linerender.transform);
                    coordLineasObj[i].tag = "puntos_linea";

                }
                DibujarCamino(coordLineasObj);
                lineCoordListo = true;
            }else{
                if (linerender.GetComponent<LineRenderer>())
                {
                    linerender.GetComponent<LineRenderer>().SetVertexCount(2);
                    linerender.GetComponent<LineRenderer>().SetPosition(0, Vector3.zero);
                    linerender.GetComponent<LineRenderer>().SetPosition(1, Vector3.zero);
                }

                coordLineasObj = new GameObject[2];
                coordLineasObj[0] = new GameObject();
                coordLineasObj[1] = new GameObject();
                coordLineasObj[0].transform.position = nav_navegante.transform.position;
                coordLineasObj[1].transform.position = objetivo_actual.position;
                coordLineasObj[0].transform.SetParent(linerender.transform);
                coordLineasObj[1].transform.SetParent(linerender.transform);
                coordLineasObj[0].tag = "puntos_linea";
                coordLineasObj[1].tag = "puntos_linea";
                DibujarCamino(coordLineasObj);
            }
        }
    }

    /// <summary>
    /// Limpia los `puntos` del trazo directivo entregados por el sistema.
    /// </summary>
    public void FlushLineCoord()
    {
        // Drops the marker references; the objects themselves are destroyed in DibujarCamino.
        ruta_coord = null;
        coordLineasObj = null;
    }
    /// <summary>
    /// Restarts the route from the GPS marker: resets time scale and GPS following, moves the
    /// disabled navigator to the marker's x and z, picks the destination, re-enables the agent and
    /// resumes a paused walk.
    /// </summary>
    private void reiniciarRecorrido()
    {
        Time.timeScale = 1;
        // The GPS updates start again for the new route, also when the destination stopped them.
        StopCoroutine("updateLocation");
        CR_location = false;
        estado_principal_recorrido = false;
        // The agent is off while its transform moves and is re-enabled after, so it starts from
        // the new spot.
        nav_navegante.enabled = false;
        nav_navegante.transform.position = new Vector3(t_gps_loc.position.x, nav_navegante.transform.position.y, t_gps_loc.position.z);
        Direccionar(localObjetivo);


        estado_principal_recorrido = true;
        nav_navegante.enabled = true;

        if (!nav_navegante.isOnNavMesh)
        {
            Utilities.moveAgentToNavmesh(nav_navegante, "virtualTour", GetComponent<RoleScene>().bigSurfaceArea);
        }

        lineCoordListo = false;
        FlushLineCoord();
        if (pause) {
            PausePlay();
        }
    }

    /// <summary>
    /// Route length as the sum of the straight segments between path corners. Example: corners
    /// (0,0,0), (3,0,4) and (3,0,10) give 5 + 6 = 11. With no corners it falls back to
    /// remainingDistance; a single corner gives 0.
    /// </summary>
    private float getDistancePath()
    {
        if(nav_navegante.path.corners.Length < 1){
            return nav_navegante.remainingDistance;
        }
        Vector3 previous = nav_navegante.path.corners[0];
        float distance = 0.0f;
        for(int i = 1; i < nav_navegante.path.corners.Length; ++i) {
            Vector3 current =nav_navegante.path.corners[i];
            distance += Vector3.Distance(previous, current);
            previous = current;
        }
        return distance;
    }

    /// <summary>
    /// <see cref="UbicarLetreros(List{Locales})"/>
    /// 
    /// Metodo para crear los letreros de los lugares de la escena junto a sus objetos de referencia.
    /// </summary>
    public void UbicarLetreros(List<Locales> locales_incializacion_)
    {
        // Creates the venue's signs at start: one above each place object and one above its _2
        // counterpart when present, named place id plus _letrero and _2_letrero, so a lookup by a
        // place object's name plus _letrero matches either sign. Layout uses the same balloon
        // sizing as generarObjetosItemCategory.
        for (int i = 0; i < locales_incializacion_.Count; i++)
        {
            GameObject placeObject = GameObject.Find(locales_incializacion_[i].datos_lugar.place_id);
            //segundo letrero
            GameObject secondPlaceObject = GameObject.Find(locales_incializacion_[i].datos_lugar.place_id + "_2");

            //primer letrero
            if (placeObject != null)
            {
                GameObject letrerobase = GameObject.Instantiate(prefabBannerColor);
                letrerobase.transform.SetParent(placeObject.transform.parent);
                // The first sign starts at the difference of the two camera scales, the second at
                // scale_for_cam_ini; ajusteTerminadoTrue and pinch zoom later set one scale on all
                // signs.
                letrerobase.transform.localScale = scale_for_cam_ini-scale_for_cam_run;
                letrerobase.AddComponent<TooltipData>().url_logo = locales_incializacion_[i].datos_sucursal.companysubsidiary_image_url;
                letrerobase.GetComponent<TooltipData>().solicitud_descarga = false;
                letrerobase.transform.localPosition = new Vector3(placeObject.transform.localPosition.x, placeObject.transform.localPosition.y + 12.84f, placeObject.transform.localPosition.z);
                TextMesh lbl_tienda = letrerobase.transform.Find("lbl").GetComponent<TextMesh>();
                lbl_tienda.text = locales_incializacion_[i].datos_sucursal.companysubsidiary_name + "\n" + locales_incializacion_[i].datos_lugar.place_name_id;
                Transform globo_tienda = letrerobase.transform.Find("globo");
                globo_tienda.GetComponent<SpriteRenderer>().material.color = roleScene.bannerColor;
                lbl_tienda.color = Utilities.setColorByBackGround(roleScene.bannerColor,lbl_tienda);
                Transform logo_conteiner_prfb = letrerobase.transform.Find("logo_container");
                Transform logo_conteiner = logo_conteiner_prfb.Find("logo_container_id");

                lbl_tienda.transform.localPosition = Vector3.zero;
                logo_conteiner_prfb.localPosition = Vector3.zero;
                globo_tienda.position = lbl_tienda.GetComponent<Renderer>().bounds.center;

                
                float scale_x = lbl_tienda.GetComponent<Renderer>().bounds.extents.x / globo_tienda.GetComponent<SpriteRenderer>().bounds.extents.x + ((logo_conteiner_prfb.GetComponent<Renderer>().bounds.extents.x * 4) / (globo_tienda.GetComponent<SpriteRenderer>().bounds.extents.x * 2));
                float scale_y = logo_conteiner_prfb.GetComponent<Renderer>().bounds.extents.y / globo_tienda.GetComponent<SpriteRenderer>().bounds.extents.y;

                globo_tienda.localScale = new Vector3(globo_tienda.localScale.x * scale_x, globo_tienda.localScale.y * (scale_y + (scale_y / 4)), 1);
                globo_tienda.localPosition = Vector3.zero;
                logo_conteiner_prfb.Translate(new Vector3((globo_tienda.GetComponent<Renderer>().bounds.size.x / 2) - (logo_conteiner_prfb.GetComponent<Renderer>().bounds.size.x / 1.5f), 0, 0.2f), Space.World);
                lbl_tienda.transform.localPosition = logo_conteiner_prfb.localPosition;
                lbl_tienda.transform.Translate(new Vector3(-(logo_conteiner_prfb.GetComponent<Renderer>().bounds.size.x * 0.7f), 0, 0), Space.World);
                letrerobase.tag = "letreros";
                letrerobase.name = locales_incializacion_[i].datos_lugar.place_id + "_letrero";
                string _id_logo_letrero = locales_incializacion_[i].datos_lugar.place_id + "logo";
                logo_conteiner.name = _id_logo_letrero;
            }
            //segundo letrero
            if (secondPlaceObject != null)
            {
                GameObject letrerobase = GameObject.Instantiate(prefabBannerColor);
                letrerobase.transform.SetParent(secondPlaceObject.transform.parent);
                letrerobase.transform.localScale = scale_for_cam_ini;
                letrerobase.AddComponent<TooltipData>().url_logo = locales_incializacion_[i].datos_sucursal.companysubsidiary_image_url;
                letrerobase.GetComponent<TooltipData>().solicitud_descarga = false;
                letrerobase.transform.localPosition = new Vector3(secondPlaceObject.transform.localPosition.x, secondPlaceObject.transform.localPosition.y + 12.84f, secondPlaceObject.transform.localPosition.z);
                TextMesh lbl_tienda = letrerobase.transform.Find("lbl").GetComponent<TextMesh>();
                lbl_tienda.text = locales_incializacion_[i].datos_sucursal.companysubsidiary_name + "\n" + locales_incializacion_[i].datos_lugar.place_name_id;
                Transform globo_tienda = letrerobase.transform.Find("globo");
                globo_tienda.GetComponent<SpriteRenderer>().material.color = roleScene.bannerColor;
                lbl_tienda.color = Utilities.setColorByBackGround(roleScene.bannerColor,lbl_tienda);
                Transform logo_conteiner_prfb = letrerobase.transform.Find("logo_container");
                Transform logo_conteiner = logo_conteiner_prfb.Find("logo_container_id");

                lbl_tienda.transform.localPosition = Vector3.zero;
                logo_conteiner_prfb.localPosition = Vector3.zero;
                globo_tienda.position = lbl_tienda.GetComponent<Renderer>().bounds.center;

                float scale_x = lbl_tienda.GetComponent<Renderer>().bounds.extents.x / globo_tienda.GetComponent<SpriteRenderer>().bounds.extents.x + ((logo_conteiner_prfb.GetComponent<Renderer>().bounds.extents.x * 4) / (globo_tienda.GetComponent<SpriteRenderer>().bounds.extents.x * 2));
                float scale_y = logo_conteiner_prfb.GetComponent<Renderer>().bounds.extents.y / globo_tienda.GetComponent<SpriteRenderer>().bounds.extents.y;

                globo_tienda.localScale = new Vector3(globo_tienda.localScale.x * scale_x, globo_tienda.localScale.y * (scale_y + (scale_y / 4)), 1);
                globo_tienda.localPosition = Vector3.zero;
                logo_conteiner_prfb.Translate(new Vector3((globo_tienda.GetComponent<Renderer>().bounds.size.x / 2) - (logo_conteiner_prfb.GetComponent<Renderer>().bounds.size.x / 1.5f), 0, 0.2f), Space.World);
                lbl_tienda.transform.localPosition = logo_conteiner_prfb.localPosition;
                lbl_tienda.transform.Translate(new Vector3(-(logo_conteiner_prfb.GetComponent<Renderer>().bounds.size.x * 0.7f), 0, 0), Space.World);
                letrerobase.tag = "letreros";
                letrerobase.name = locales_incializacion_[i].datos_lugar.place_id + "_2_letrero";
                string _id_logo_letrero = locales_incializacion_[i].datos_lugar.place_id + "_2logo";
                logo_conteiner.name = _id_logo_letrero;
            }
        }
    }
    /// <summary>
    /// <see cref="dowloadImgPlaceLogo(string, string)"/>
    /// 
    /// Metodo usado para descargar asincronamente una `imagen` a traves de su ruta.
    /// <param name="_id_logo_letrero">Id del objeto a rellenar con la imagen</param>
    /// <param name="_id_logo_url">URL Path de recurso`imagen`</param>
    /// </summary>
    public IEnumerator dowloadImgPlaceLogo(string _id_logo_letrero, string _id_logo_url)
    {
        // Downloads a logo and applies it to the renderer on the parent of the object named by the
        // id, which is a sign's logo_container. The 1x1 texture is only a starting point;
        // LoadImageIntoTexture resizes it to the image.
        var texture = new Texture2D(1, 1, TextureFormat.DXT1, false);
        WWW www = new WWW(_id_logo_url);
        yield return www;
        www.LoadImageIntoTexture(texture);
        Transform current_logo_conteiner = GameObject.Find(string.Empty + _id_logo_letrero).transform.parent;
        Transform current_logo_conteiner_2 = GameObject.Find(string.Empty + _id_logo_letrero).transform.parent;
        if (current_logo_conteiner)
        {
            current_logo_conteiner.GetComponent<Renderer>().material.mainTexture = texture;
        }

        if (current_logo_conteiner_2)
        {
            current_logo_conteiner_2.GetComponent<Renderer>().material.mainTexture = texture;
        }
    }
    /// <summary>
    /// Oculta los letreros de la escena (tag "letreros"): su globo, su texto y su logo.
    /// </summary>
    public void OcultarLetreroFP()
    {
        // Hides the balloon, text and logo of every sign; the objects stay so showNearTooltip can
        // show them again.
        GameObject[] _letreros = GameObject.FindGameObjectsWithTag("letreros");
        if (_letreros.Length != 0)
        {
            for (int i = 0; i < _letreros.Length; i++)
            {
                Transform tempGlobo = _letreros[i].transform.Find("globo");
                Transform tempTxt = _letreros[i].transform.Find("lbl");
                Transform tempLogo = _letreros[i].transform.Find("logo_container");

                tempGlobo.GetComponent<SpriteRenderer>().enabled = false;
                tempTxt.GetComponent<MeshRenderer>().enabled = false;
                tempLogo.GetComponent<MeshRenderer>().enabled = false;
            }
        }
    }
    /// <summary>
    /// Leaves the scene on Android: restores time scale, saves roleScene's cache, then calls the
    /// host activity class's static ReturnToMainActivity through the Java bridge with the current
    /// Unity activity.
    /// </summary>
    public void Exit()
    {
        Time.timeScale = 1;
        bnt_back_for_error.onClick.RemoveAllListeners();
        roleScene.saveDataInCache();
        Debug.LogError("saved data in cache");

        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
 
        // Instancia la clase de AndroidPlugin
        AndroidJavaClass customClass = new AndroidJavaClass("com.lantedex.unity.UnityPlayerActivity");
 
        // Ejecuta la función con parámetros
        customClass.CallStatic("ReturnToMainActivity", currentActivity);
    }

    /// <summary>
    /// Keeps each sign's text and balloon turned 180 degrees about y in local space; Update calls
    /// this on each navigating frame.
    /// </summary>
    private void rotarLetreros()
    {
        GameObject[] _globoArray = GameObject.FindGameObjectsWithTag("letreros");
        if (_globoArray.Length != 0)
        {
            for (int a = 0; a < _globoArray.Length; a++)
            {
                Transform _t_txt = _globoArray[a].transform.Find("lbl");
                Transform _t_globo = _globoArray[a].transform.Find("globo");
                _t_txt.localRotation = Quaternion.Euler(new Vector3(0, -180f, 0));
                _t_globo.localRotation = Quaternion.Euler(new Vector3(0, -180f, 0));
            }
        }
    }
    /// <summary>
    /// Sets one uniform scale on every sign.
    /// </summary>
    private void escalarLetreros(Vector3 new_scale)
    {
        GameObject[] _globoArray = GameObject.FindGameObjectsWithTag("letreros");
        if (_globoArray.Length != 0)
        {
            for (int a = 0; a < _globoArray.Length; a++)
            {
                _globoArray[a].transform.localScale = new_scale;
            }
        }
    }
    /// <summary>
    /// Metodo para verificar si la posición es igual a la posición de destino final
    /// </summary>
    private bool pathComplete()
    {
        // True when the agent's destination is within 0.5 units of its position; a gap of 0.4
        // counts as arrived.
        float distanceDest = Vector3.Distance(nav_navegante.destination, nav_navegante.transform.position);
        if (distanceDest >= 0 && distanceDest <= 0.5f)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Metodo de compass
    /// </summary>
    private void Compass()
    {
        // Turns the controlled object toward the device heading. During adjustment with both
        // sensors a compass reference eases toward magnetic heading plus 90 and the arrows follow
        // it; outside adjustment the navigator follows it instead, or, without sensors, a
        // one-finger drag turns the navigator. Slerp by 3 times frame time moves about 5 percent
        // of the way per frame at 60 fps.
        if (ajusteManualUsuario)
        {
            if (sensorCompass && sensorGyro)
            {
                compass_reference.transform.rotation = Quaternion.Slerp(compass_reference.transform.rotation, Quaternion.Euler(0, Input.compass.magneticHeading + 90, 0), 3 * Time.deltaTime);
                if (compass_reference.transform.rotation != obj_flechas_ajuste_usuario.transform.rotation)
                {
                    obj_flechas_ajuste_usuario.transform.rotation = Quaternion.Slerp(obj_flechas_ajuste_usuario.transform.rotation, compass_reference.transform.rotation, 3 * Time.deltaTime);
                }
            }
        }
        else
        {
            if (sensorCompass && sensorGyro)
            {
                compass_reference.transform.rotation = Quaternion.Slerp(compass_reference.transform.rotation, Quaternion.Euler(0, Input.compass.magneticHeading + 90, 0), 3 * Time.deltaTime);

                if (compass_reference.transform.rotation != nav_navegante.transform.rotation)
                {
                    nav_navegante.transform.rotation = Quaternion.Slerp(nav_navegante.transform.rotation, compass_reference.transform.rotation, 3 * Time.deltaTime);
                }
            }
            else
            {
                if (Input.touchCount > 0)
                {
                    Touch touch = Input.GetTouch(0);
                    switch (touch.phase)
                    {
                        case TouchPhase.Began:
                            startPosition = touch.position;
                            startPositionNavegant = nav_navegante.transform.rotation.eulerAngles;
                            break;
                        case TouchPhase.Moved:
                            actualPosition = touch.position - startPosition;
                            break;
                    }
                    // Yaw is the yaw at touch start plus the horizontal drag times
                    // acuracy_transf_w times 7; on a 1080-wide screen a 300-pixel drag turns about
                    // 28 degrees.
                    nav_navegante.transform.rotation = Quaternion.Euler(nav_navegante.transform.rotation.eulerAngles.x, startPositionNavegant.y + actualPosition.x * (acuracy_transf_w * 7), nav_navegante.transform.rotation.eulerAngles.z);
                }
                else
                {
                    startPosition = new Vector2(0, 0);
                    actualPosition = new Vector2(0, 0);
                    startPositionNavegant = new Vector3(0, 0, 0);
                }
            }
        }
    }
    /// <summary>
    /// Touch control for the arrows and camera, ignored when the first touch is over UI. One finger
    /// moves the arrows in their own frame; two fingers rotate them and move the camera along its
    /// waypoint path, scaling the signs with the zoom.
    /// </summary>
    private void motionControls()
    {
        if (Input.touchCount > 0 && !EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
        {
            switch (Input.touchCount)
            {
                case 1:
                    initialRotationEuler = Vector3.zero;
                    rotatingGesture = false;

                    Vector3 delta = (Vector3)Input.GetTouch(0).deltaPosition;

                    // Example on a 1080-wide screen: m_delta is 108; a 54-pixel upward drag gives
                    // deltaMoveY -0.5, a fixed part of -25 and, with factor 60 and zoomDif 50, a
                    // zoom part of -15, so the arrows move by -40 times the frame time along local
                    // z.
                    float m_delta = (Screen.width * 0.1f);
                    float deltaMoveY = -delta.y / m_delta;
                    float deltaMoveX = -delta.x / m_delta;

                    float traslateNormalX = 50 * deltaMoveY;
                    float traslateNormalY = 50 * deltaMoveX;

                    float traslateAutomaticX = factorIncreaseMoveByZoom * (zoomDif/100) * deltaMoveX;
                    float traslateAutomaticY = factorIncreaseMoveByZoom * (zoomDif/100) * deltaMoveY;

                    // A finger resting still moves nothing.
                    if(Input.GetTouch(0).phase == TouchPhase.Stationary)
                    {
                        traslateNormalY = 0.0f;
                        traslateNormalX = 0.0f;
                        traslateAutomaticY = 0.0f;
                        traslateAutomaticX = 0.0f;
                    }

                    // Horizontal drag drives local x and vertical drag drives local z, both
                    // opposite to the finger's direction.
                    obj_flechas_ajuste_usuario.transform.Translate(Time.deltaTime * (traslateNormalY + traslateAutomaticX), 0, Time.deltaTime * (traslateNormalX + traslateAutomaticY), Space.Self);

                    break;
                case 2:
                    if (Input.GetTouch(1).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Stationary)
                    {
                        if (!rotatingGesture)
                        {
                            // The gesture starts from the vector between the fingers and counts
                            // only when they are more than rotGestureWidth apart, a squared
                            // distance over 400.
                            startVector = Input.GetTouch(1).position - Input.GetTouch(0).position;
                            rotatingGesture = startVector.sqrMagnitude > (rotGestureWidth * rotGestureWidth);
                            initialRotationEuler = obj_flechas_ajuste_usuario.transform.rotation.eulerAngles;
                        }
                        else
                        {
                            Vector2 currentVector = Input.GetTouch(1).position - Input.GetTouch(0).position;
                            // Vector2.Angle is unsigned, so the z of the cross product gives the
                            // direction: positive adds the angle to the start yaw, negative
                            // subtracts it. Example: the fingers turning 10 degrees
                            // counterclockwise on screen give the start yaw plus 10.
                            float currentAngle = Vector2.Angle(startVector, currentVector);
                            Vector3 cross = Vector3.Cross(startVector, currentVector);
                            if (currentAngle > rotAngleMinimum)
                            {
                                if (cross.z > 0)
                                {
                                    obj_flechas_ajuste_usuario.transform.rotation = Quaternion.Euler(new Vector3(initialRotationEuler.x, initialRotationEuler.y + currentAngle, initialRotationEuler.z));
                                }
                                else if (cross.z < 0)
                                {
                                    obj_flechas_ajuste_usuario.transform.rotation = Quaternion.Euler(new Vector3(initialRotationEuler.x, initialRotationEuler.y - currentAngle, initialRotationEuler.z));
                                }
                            }
                        }
                    }
                    if (Input.GetTouch(1).phase == TouchPhase.Ended)
                    {
                        rotatingGesture = false;
                        initialRotationEuler = Vector3.zero;
                    }
                    Touch touchZero = Input.GetTouch(0);
                    Touch touchOne = Input.GetTouch(1);
                    Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
                    Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;
                    float PrevPosmagni = (touchZeroPrevPos - touchOnePrevPos).magnitude;
                    float currectDis = (touchZero.position - touchOne.position).magnitude;
                    // input is positive when the fingers move together. relativamente turns it
                    // into a percent of screen width times 3, and Moving into that share of
                    // totalDistanceRoute: fingers 20 pixels closer on a 1080-wide screen give
                    // about 5.56 percent, so with a path of 10 the camera moves about 0.56.
                    float input = PrevPosmagni - currectDis;
                    float relativamente = input * 3 * 100 / Screen.width;
                    float Moving = totalDistanceRoute * (relativamente / 100);

                    Vector3 cameraPos = cameraPrincipal.transform.position;
                    float distance1 = Vector3.Distance(cameraPos, cm_objet_transform.position);
                    float distance2 = Vector3.Distance(cm_objet_transform.position, cm_objet_transform_2.position);
                    float distance3 = distance2 + Vector3.Distance(cm_objet_transform_2.position, cm_objet_transform_3.position);
                    float newLevelDis = 0;
                    // The camera is on the first segment while its distance to the first waypoint
                    // is within that segment's length, and its pitch is blended between the two
                    // waypoints' pitches by how far along it is. Example: segment 6, camera 3 from
                    // the start, pitches 30 and 50 give 40.
                    if (distance1 <= distance2)
                    {
                        float lastLevelDistance = Vector3.Distance(cm_objet_transform.position, cm_objet_transform_2.position);
                        float currentDis = Vector3.Distance(cm_objet_transform.position, cameraPos);
                        newLevelDis = currentDis;
                        float currentRet01 = (currentDis * 100) / lastLevelDistance;
                        float retLevel = cm_objet_transform_2.localRotation.eulerAngles.x - cm_objet_transform.localRotation.eulerAngles.x;
                        float retActual = (retLevel * currentRet01) / 100;
                        float initialRet = cm_objet_transform.localRotation.eulerAngles.x;
                        float rotationXcm_objet_transform = retActual + initialRet;
                        Vector3 newRotCm = new Vector3(rotationXcm_objet_transform, 0, 0);
                        cameraPrincipal.transform.localRotation = Quaternion.Euler(newRotCm);
                        // Spreading the fingers makes input and Moving negative, so subtracting
                        // moves the camera toward the first waypoint, stopping within 1 unit of
                        // it; pinching moves it toward the second.
                        if (input < 0)
                        {
                            if (Vector3.Distance(cm_objet_transform.position, cameraPos) >= 1)
                            {
                                Vector3 direction = (cm_objet_transform.localPosition - cameraPrincipal.transform.localPosition).normalized;
                                cameraPrincipal.transform.localPosition -= direction * Moving;
                            }
                        }
                        else
                        {
                            Vector3 direction = (cm_objet_transform_2.localPosition - cameraPrincipal.transform.localPosition).normalized;
                            cameraPrincipal.transform.localPosition += direction * Moving;
                        }
                    }
                    else
                    {
                        float lastLevelDistance = Vector3.Distance(cm_objet_transform_3.position, cm_objet_transform_2.position);
                        float currentDis = Vector3.Distance(cm_objet_transform_2.position, cameraPos);
                        newLevelDis =  distance2 + currentDis;
                        float currentRet01 = (currentDis * 100) / lastLevelDistance;
                        float retLevel = cm_objet_transform_3.localRotation.eulerAngles.x - cm_objet_transform_2.localRotation.eulerAngles.x;
                        float retActual = (retLevel * currentRet01) / 100;
                        float initialRet = cm_objet_transform_2.localRotation.eulerAngles.x;
                        float rotationXcm_objet_transform = retActual + initialRet;
                        Vector3 newRotCm = new Vector3(rotationXcm_objet_transform, 0, 0);
                        cameraPrincipal.transform.localRotation = Quaternion.Euler(newRotCm);
                        // On the second segment, spreading moves back toward the middle waypoint,
                        // and pinching moves toward the last, stopping within 1 unit of it.
                        if (input < 0)
                        {
                            Vector3 direction = (cm_objet_transform_2.localPosition - cameraPrincipal.transform.localPosition).normalized;
                            cameraPrincipal.transform.localPosition -= direction * Moving;
                        }
                        else
                        {
                            if (Vector3.Distance(cm_objet_transform_3.position, cameraPos) >= 1)
                            {
                                Vector3 direction = (cm_objet_transform_3.localPosition - cameraPrincipal.transform.localPosition).normalized;
                                cameraPrincipal.transform.localPosition += direction * Moving;
                            }
                        }
                    }

                    // zoomDif is the camera's percent along the whole waypoint path, and sign
                    // scale is blended from scale_for_cam_run at 0 to scale_for_cam_ini at 100.
                    // Example: 5 along a path of 10 gives 50, halfway between the two x scales;
                    // the same percent also scales one-finger drags.
                    zoomDif =  newLevelDis * 100/distance3;
                    float maxScale = scale_for_cam_ini.x - scale_for_cam_run.x;
                    float newScale = maxScale * zoomDif / 100 + scale_for_cam_run.x;
                    escalarLetreros(new Vector3(newScale,newScale,newScale));

                    break;
            }
        }
    }
    /// <summary>
    /// En caso de estar cerca el usuario a un objetivo mostrar su tooltip.
    /// </summary>
    private void showNearTooltip()
    {
        // Shows the sign of each tracked place within radioDetect of the navigator and hides the
        // rest. The first time a sign comes into range its logo download is requested and
        // solicitud_descarga is set, so it is not requested again.
        for (int a = 0; a < placeToShow.Length; a++)
        {
            GameObject temp_globo = Utilities.findOnScene(placeToShow[a].name + "_letrero");
            float distanceToPlace = Vector3.Distance(placeToShow[a].transform.position, nav_navegante.transform.position);
            bool inPlaceRadio = Vector3.Distance(placeToShow[a].transform.position, nav_navegante.transform.position) < radioDetect;
            if (inPlaceRadio)
            {
                if (temp_globo != null)
                {
                    
                    if (temp_globo.GetComponent<TooltipData>().solicitud_descarga == false)
                    {
                        GameObject sceneControllerTemp = Utilities.findOnScene("SceneController");
                        if(sceneControllerTemp){
                            roleScene.dowloadImgPlaceLogoExterna(placeToShow[a].name,"logo",temp_globo.GetComponent<TooltipData>().url_logo);
                        }
                        
                        temp_globo.GetComponent<TooltipData>().solicitud_descarga = true;
                    }

                    Transform tempGloboRenderer = temp_globo.transform.Find("globo");
                    Transform tempTxtRenderer = temp_globo.transform.Find("lbl");
                    Transform tempLogoRenderer = temp_globo.transform.Find("logo_container");

                    tempLogoRenderer.GetComponent<MeshRenderer>().enabled = true;
                    tempGloboRenderer.GetComponent<SpriteRenderer>().enabled = true;
                    tempTxtRenderer.GetComponent<MeshRenderer>().enabled = true;
                }
            }
            else
            {
                if (temp_globo != null)
                {
                    Transform tempGloboRenderer = temp_globo.transform.Find("globo");
                    Transform tempTxtRenderer = temp_globo.transform.Find("lbl");
                    Transform tempLogoRenderer = temp_globo.transform.Find("logo_container");

                    tempLogoRenderer.GetComponent<MeshRenderer>().enabled = false;
                    tempGloboRenderer.GetComponent<SpriteRenderer>().enabled = false;
                    tempTxtRenderer.GetComponent<MeshRenderer>().enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Situar Flechas para el "`usuario`" ajuste manual de la posición ingresada por el GPS
    /// </summary>
    public void situarFlechasAjuste()
    {
        // Places the arrows under the navigator, 0.056 lower, and swaps the avatar for the pin.
        pin.SetActive(true);
        user_nav.gameObject.SetActive(false);
        obj_flechas_ajuste_usuario.transform.localPosition = new Vector3(nav_navegante.transform.localPosition.x, nav_navegante.transform.localPosition.y - 0.056f, nav_navegante.transform.localPosition.z);
    }

    /// <summary>
    /// Finalizar el ajuste de movimiento del <see cref="obj_flechas_ajuste_usuario"/>` Para acto seguido ` podor indicar el <see cref="ajusteManualUsuario"/> igual a `false`
    /// </summary>
    public void ajusteTerminadoTrue()
    {
        // Ends manual adjustment and starts the walk: construido enables navigation in Update,
        // vistaresuelta false starts the camera fly-in, signs shrink to the walking scale, and the
        // navigator returns to its own parent with its agent on. Nearby-place speech repeats every
        // 12 s from 12 s and direction speech every 12 s from 6 s, so the two alternate every 6 s.
        user_nav.gameObject.SetActive(true);
        pin.SetActive(false);
        ui_ajuste_us.SetActive(false);
        ajusteManualUsuario = false;
        v3_posicion_inicial = t_gps_loc.localPosition;
        ui_run.SetActive(true);
        construido = true;
        vistaresuelta = false;
        runing=true;
        lbl_direccion.text = nombre_local;
        escalarLetreros(scale_for_cam_run);
        nav_navegante.transform.SetParent(lastParentNav);
        nav_navegante.enabled = true;
        // pathCompute false lets Update announce the new route once.
        pathCompute=false;

        InvokeRepeating("placeToSpeak", 12f, 12f);
        InvokeRepeating("speakDirection", 6f, 12f);
    }

    /// <summary>
    /// Reads the first three path corners: the agent's position, the next corner and the one after.
    /// distance is the length to the next corner, and dir is the signed angle between this segment
    /// and the next about the up axis. Example: a segment along +z followed by one along +x gives
    /// +90, a right turn. Fewer than three corners give distance 50 and dir 0.
    /// </summary>
    private void distanceCorner(){
        if (nav_navegante.path.corners.Length > 2)
        {
            currentVector = nav_navegante.path.corners[0];
            nextVector = nav_navegante.path.corners[1];
            nextVectorCorner = nav_navegante.path.corners[2];
            heading = nextVectorCorner - nextVector;
            current = nextVector - currentVector;
            distance = Vector3.Distance(nextVector, currentVector);
            dir = Vector3.SignedAngle(current, heading, Vector3.up);
            // A segment longer than 3 re-arms the near-corner turn prompt in Update.
            if (distance > 3f)
            {
                speechDone = false;
            }
        }else{
            distance = 50;
            dir=0;
        }
    }

    /// <summary>
    /// Spoken every 12 s. Over 50 it says go straight with the distance; between 3 and 50 it says
    /// turn left, right or straight by dir, with the distance; 3 or less is left to the turn prompt
    /// in Update. Exactly 50, the value distanceCorner uses when no turn lies ahead, says nothing.
    /// </summary>
    private void speakDirection(){
        distanceCorner();
        int roundDistance = (int)distance;
            if (distance > 50)
            {
                roleScene.talk("FRONT_GUIE_DISTANCE", roundDistance.ToString());
            }
            if (distance > 3f && distance < 50f) {       
                speechDone = false;
                if (dir <= -25)
                {
                    roleScene.talk("TURN_LEFT_GUIE_DISTANCE", roundDistance.ToString());
                }else if (dir >= 25)
                {
                    roleScene.talk("TURN_RIGTH_GUIE_DISTANCE", roundDistance.ToString());
                }else{
                    roleScene.talk("FRONT_GUIE_DISTANCE", roundDistance.ToString());
                }
            }
    }

    /// <summary>
    /// Loads the next scene of a queued tour: shows the loader, updates the per-venue last-scene
    /// preference, points the shared container at the next place and scene, and waits for its data
    /// in roleScene.
    /// </summary>
    public void launchScene(bool isBack){
        Utilities.makeToast("Cargando tu nueva ubicación",Utilities.findOnScene("SceneController"));
        launchState = true;
        uiLoader.SetActive(true);
        mainLoaderAnimation.startAnimation();
        string _scene_id = sceneDataContainer.colaRecorridos.companyId2;
        // With no entry for this venue the next scene is recorded; an entry for a different scene
        // is replaced unless going back; an entry for the same scene, or any entry when going
        // back, is removed.
        if(!SceneDataContainer.sesionDataPreferences.ContainsKey(roleScene.bigSurface.ToString())){
            roleScene.registerLastScene(_scene_id, roleScene.bigSurface.ToString());    
        }else{
            if(SceneDataContainer.sesionDataPreferences[roleScene.bigSurface.ToString()] != _scene_id && !isBack)
            {
                roleScene.registerLastScene(_scene_id, roleScene.bigSurface.ToString());
            }else{
                SceneDataContainer.sesionDataPreferences.Remove(roleScene.bigSurface.ToString());
            }
        }
        sceneDataContainer.local_objetivo_dalveza = sceneDataContainer.colaRecorridos.idPlace2;
        sceneDataContainer.sesion_big_surface_id = _scene_id;
        sceneDataContainer.queue=false;
        sceneDataContainer.sesionServType="1";
        StartCoroutine(roleScene.waitForData(_scene_id));
    }

    /// <summary>
    /// Actualiza la posición del navegante con la ubicación GPS del dispositivo mientras no haya ajuste manual.
    /// </summary>
    private IEnumerator updateLocation()
    {
        // Makes the navigator follow GPS outdoors. The first run walks at 0.8 for 10 s with the
        // line drawn, then stops the agent. After that, until manual adjustment starts, each fix
        // is converted to scene coordinates, the target is the midpoint with the previous fix, and
        // the navigator glides there over updatePositionTime seconds, is warped onto it, and the
        // loop waits again.
        CR_location = true;
        if (initRun)
        {
            nav_navegante.speed = 0.8f;
            drawLine=true;
            yield return new WaitForSeconds(10);
            nav_navegante.speed = 0f;
            drawLine=false;
            initRun = false;
        }
        while (!ajusteManualUsuario)
        {
            longitudGPS = Input.location.lastData.longitude;
            latitudGPS = Input.location.lastData.latitude;
            newPosicion = ubc.getXY(longitudGPS,latitudGPS);
            t_gps_loc.position = new Vector3((float)newPosicion[1], t_gps_loc.position.y, (float)-newPosicion[0]);
            // Example: a previous fix at x 10 and a new fix at x 14 give a glide target at x 12,
            // half the jump.
            if (!lastGPSPosition.Equals(Vector3.zero))
            {
                //calculate mid point between last gps position and current gps position
                midPositionGPS = (t_gps_loc.position + lastGPSPosition) / 2f;
            }
            else
            {
                // The first fix has no last one, so the glide goes to the fix itself.
                midPositionGPS = t_gps_loc.position;
            }
            v3_posicion_inicial = nav_navegante.transform.position;
            while (positionTimer < 1)
            {
                // With updatePositionTime 1 and 60 fps each frame adds about 0.017, so the glide
                // lasts about 60 frames.
                positionTimer += Time.deltaTime/updatePositionTime;
                nav_navegante.transform.position = Vector3.Lerp(v3_posicion_inicial, new Vector3(midPositionGPS.x, nav_navegante.transform.position.y, midPositionGPS.z),positionTimer);
                yield return new WaitForEndOfFrame();
            }
            // The overshoot carries over: 1.012 leaves 0.012, so the next glide starts that far
            // along.
            positionTimer = positionTimer - 1;
            // Warp puts the agent exactly on the target, removing any gap the lerp left.
            nav_navegante.Warp(new Vector3(midPositionGPS.x,nav_navegante.transform.position.y,midPositionGPS.z));
            // The route line pauses for 0.2 s after each glide and is then redrawn from the new
            // position.
            drawLine=false;
            yield return new WaitForSeconds(0.2f);
            drawLine=true;
            lastGPSPosition = t_gps_loc.position;
            yield return new WaitForSeconds(updatePositionTime);
        }
        // Reached only when manual adjustment starts; a stop through StopCoroutine skips this
        // line.
        CR_location = false;
    }
}
