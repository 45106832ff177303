/*
 * Runs a map-based tour scene: it reads the session left by the previous scene, lets the user set
 * a start point, then moves a NavMeshAgent to the chosen place while it draws the route and shows
 * signboards near the user. Start reads SceneDataContainer, assignComponentFromScene wires the UI,
 * and runComponents places the agent from the original coordinates and opens manual adjustment by
 * drag, pinch or a paged, searchable list of places. ajusteTerminadoTrue ends adjustment and picks
 * foot, car or Chiva-station mode. It sets construido so that Update follows the path each frame.
 * Shared flags (ajusteManualUsuario, construido, pause, menuOpen, menuListIsOpen,
 * serchPanelIsOpen, refreshList, refreshListSide) decide what Update and FixedUpdate do in each
 * frame. The category menu loads lists over WWW with a 15-second polling limit and keeps the built
 * rows per category, so errorManager can put them back when a later request fails.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AI;
using CaldaRen;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;
using UnityEngine.SceneManagement;

public class VirtualTourMiverioSample : MonoBehaviour
{

    //comportamiento
    private NavMeshAgent nav_navegante;
    private GameObject compass_reference;
    private GameObject bg_surface_menu;
    //panel emurgecnia
    private GameObject panel_emergente_devolver;
    //RendererLine
    private GameObject linerender;
    //prefabs checkPoint
    private GameObject prefab_checkPoint;
    //prefabs letreros
    private GameObject prefab_letreros;
    //prefabs banner logo
    private GameObject prefabBannerColor;
    //objeto Hijo quien sigue ruta con ajuste
    private GameObject obj_flechas_ajuste_usuario;
    //prefabs item selection place
    private GameObject dinamicPanelSelectionPlace;
    private GameObject dinamicPanelSerchPlaces;
    private GameObject itemSelectionPlace;
    private GameObject flotatingPanelUserAdjust;
    private GameObject icoFlotatingUserInfo;
    private GameObject icoFlotatingUserAccept;
    /// <summary>
    /// One list item per place, keyed by place_id. createSelectionPlaceItem skips ids already
    /// present, so items are built once and afterwards only moved between the side panel, the
    /// search panel and no parent by setParenToAllItemsSelection and onUSerInputSerch.
    /// </summary>
    private Dictionary<string, GameObject> goItemSelectionPlace = new Dictionary<string, GameObject>();
    /// <summary>
    /// Assigned at the end of Start, after runComponents. Its textToSpeech is first used in
    /// ajusteTerminadoTrue and in Update's station stages, and both only run after the user
    /// finishes adjustment.
    /// </summary>
    SceneController sceneController;


    //comunication
    private string local;
    private string nombre_local;
    /// <summary>
    /// Rebuilt on every frame by obtenerVectoresDeCamino with one new GameObject per path corner.
    /// DibujarCamino destroys every object tagged puntos_linea once their positions are copied into
    /// the LineRenderer, so these references are short-lived.
    /// </summary>
    private GameObject[] coordLineasObj;
    /// <summary>
    /// Set in runComponents to 14.4 divided by the screen size, taken from a 1440x2560 reference. A
    /// 1440-wide screen gives 0.01, which camara360 and Compass multiply by 20 or 7 to turn touch
    /// pixels into degrees.
    /// </summary>
    private float acuracy_transf_w;
    private float acuracy_transf_h;

    //comun
    private Camera cameraPrincipal;
    private Vector3 v3_posicion_inicial;
    private Vector3[] ruta_coord;
    /// <summary>
    /// Transform the agent is sent to every frame in Update. In Chiva mode it steps from est1 to
    /// est2 and then to objetiveAbsolute. Otherwise it is the nearer of the place's two entrances
    /// chosen by Direccionar.
    /// </summary>
    private Transform objetivo_actual;
    /// <summary>
    /// Holds the user's chosen start point. During adjustment Update copies the arrow pose into it
    /// each frame. reiniciarRecorrido puts the agent back on its x and z.
    /// </summary>
    private Transform t_gps_loc;
    //punto de encuentro 1 tres puntos
    private Transform cm_objet_transform;
    //punto final del recorrido 1
    private Transform cm_objet_transform_2;
    //punto final del recorrido 2
    private Transform cm_objet_transform_3;
    /// <summary>
    /// Scene distance from DetectPlaceReference to the agent at the time assignComponentFromScene
    /// runs. showNearTooltip uses it as the radius inside which a signboard is shown.
    /// </summary>
    private float radioDetect;
    //punto de ubicacion por defecto
    private Transform ubicacion_default;
    /// <summary>
    /// Percentage, from 0 to 100, of how far the camera has travelled along the cm_objet_transform
    /// → _2 → _3 path. It starts at 50 and is recomputed on each pinch. It scales both the
    /// one-finger pan speed and the signboard scale.
    /// </summary>
    private float zoomDif;
    /// <summary>
    /// Sum of the two camera segment lengths, computed once in assignComponentFromScene. A pinch
    /// moves the camera by a percentage of this length, so zoom speed follows the size of the
    /// scene.
    /// </summary>
    private float totalDistanceRoute;
    [HideInInspector]
    public bool lineCoordListo;
    [HideInInspector]
    public bool ajusteManualUsuario;
    /// <summary>
    /// When true the agent's speed is 0. PausePlay flips it, and on resume it restores currentSpeed
    /// and resets the camera to the start pose.
    /// </summary>
    public bool pause;
    public bool datosIniciados = false;
    public bool vistaresuelta;
    /// <summary>
    /// Set by ajusteTerminadoTrue. While true, Update follows the route; while false and data is
    /// loaded, Update pins the agent to t_gps_loc instead.
    /// </summary>
    public bool construido = false;// todo el recorrido
    public bool estado_principal_recorrido = false;
    public bool sensorCompass;
    public bool sensorGyro;
    /// <summary>
    /// Guard for the category list's pull-to-refresh. It goes true when a reload starts and back to
    /// false when errorManager, the empty-result branch or generarObjetosItemCategory finishes, so
    /// one pull starts at most one request.
    /// </summary>
    public bool refreshList;
    /// <summary>
    /// Set by launchScene so Update's arrival branch starts the next queued scene once, not on
    /// every later frame in which the path still counts as complete.
    /// </summary>
    public bool launchState;
    /// <summary>
    /// Guard for paging the selection list. restartRefreshSide clears it one second after a page
    /// loads. It also stays true while the search box holds any text, which keeps scrolling in the
    /// search results from loading more pages.
    /// </summary>
    public bool refreshListSide;
    public bool menuOpen;
    public bool menuListIsOpen;
    public bool serchPanelIsOpen;
    private Material mat_linea;
    private Transform user_nav;
    private Transform userCar;
    private Transform userChiva;
    private Transform ds;
    /// <summary>
    /// 1 means the side selection panel and 2 the search panel. createSelectionPlaceItem uses it to
    /// choose where a new item is placed, and itemPlaceSelectionEvent uses it to decide whether to
    /// close search after a pick.
    /// </summary>
    public int modeSelection = 1;
    private InputField inputUserSerchPlace;

    /// <summary>
    /// Parent of the agent before startUserManualAdjustment nests it under the arrows.
    /// ajusteTerminadoTrue puts it back so the agent moves on its own again.
    /// </summary>
    private Transform lastParentNav;

    /// <summary>
    /// Buffers filled by RectTransform.GetWorldCorners in the order bottom-left, top-left,
    /// top-right, bottom-right. The pull-to-refresh methods read index 3 (bottom-right) and index 1
    /// (top-left).
    /// </summary>
    private Vector3[] worldCornersRectDinamicSide = new Vector3[4];
    private Vector3[] worldCornersRectStaticSide = new Vector3[4];
    private Vector3[] worldCornersRectDinamicSerch = new Vector3[4];
    private Vector3[] worldCornersRectStaticSerch = new Vector3[4];

    /// <summary>
    /// Places of the current surface, read in Start. Their order sets the paging order of the
    /// selection list, and onUSerInputSerch uses it as the search source.
    /// </summary>
    private List<Locales> placesOfThisBigSurface;
    private Text lbl_direccion;
    private Text lbl_piso_actual;
    private Text lbl_pause_play;
    private Text lbl_descript_cat_menu;
    private Text lblListCategoryErrorType;
    private Text lblPullToRefresh;
    private Coordinate coordenadasOriginales;
    private Image imgListCategoryErrorType;
    public RoleScene roleScene;
    public string sesion_token;
    public string sesion_uid;
    public string sesion_big_surface_id;
    public string sesion_lon;
    public string sesion_lat;
    public string sesion_name;
    public string urlBigSurfaceLogo;
    /// <summary>
    /// Becomes true once the intro camera glide reaches cm_objet_transform. Until then Update
    /// neither hands over to the free-look camera nor starts a queued scene.
    /// </summary>
    private bool cameraFinish;
    /// <summary>
    /// When true, the next camara360 call without sensors first pitches the camera 90 degrees, then
    /// clears the flag. PausePlay and adjustUserPosition set it again.
    /// </summary>
    private bool init;
    /// <summary>
    /// True while a two-finger gesture has started wider than rotGestureWidth, which means later
    /// frames rotate the arrows instead of measuring a new start vector.
    /// </summary>
    private bool rotatingGesture;
    /// <summary>
    /// Lets Compass turn the agent outside adjustment. setUserAvatar clears it while the car or
    /// Chiva avatar is shown, so the vehicle keeps the heading the NavMeshAgent gives it.
    /// </summary>
    private bool enabledCompass;
    /// <summary>
    /// Mode chosen by the three adjustment buttons: 0 is on foot, 1 switches between walker and car
    /// by NavMesh area, and 2 travels by Chiva between the nearest stations.
    /// </summary>
    private int typeMovilTour;
    public SceneDataContainer sceneDataContainer;
    public MainLoaderController mainLoaderAnimation;
    public GameObject ui_ruta;
    public GameObject ui_run;
    public GameObject ui_menu;
    public GameObject ui_menu_list;
    public GameObject ui_ajuste_us;
    public GameObject ui_explorer;
    public GameObject blurEffect;
    public GameObject uiLoader;
    public GameObject headItemPlcaeCategory;
    public GameObject errorListPanel;
    public GameObject loaderListMenuItem;
    public GameObject loaderListMenu;
    public GameObject viewSerchPlace;
    public GameObject selectionBar;
    /// <summary>
    /// est1 and est2 are the stations nearest the user and nearest the final target, filled in
    /// Chiva mode by getNearStationOfUser and getNearStationOfFinalObjetive.
    /// </summary>
    public GameObject est1;
    public GameObject est2;
    public GameObject objetiveAbsolute;
    /// <summary>
    /// True while a Chiva trip still has stages left. Update's arrival branch advances
    /// stateChiveTravel instead of treating the arrival as the end of the trip.
    /// </summary>
    private bool havePendingObjetive;
    /// <summary>
    /// Stage of a Chiva trip: 0 is walking to est1, 1 is riding to est2 and 2 is walking to
    /// objetiveAbsolute. Arriving in stage 2 ends the trip.
    /// </summary>
    private int stateChiveTravel;
    private Button bnt_back_for_error;
    private Button btn_back_run;
    private Button btn_back_to_scene;
    private Button btn_back_menu;
    private Button btn_menu;
    private Button btn_pause_play;
    private Button btn_restar_rec;
    private Button btn_back_ajuste_us;
    private Button btnCleanInputSerch;
    private Button btnSerchPlace;
    private Button btnCloseViewSerchPlace;
    private Button btnUseNav;
    private Button btnUseCar;
    private Button btnUseChiva;
    /// <summary>
    /// Cache of built category rows, one CategoriesGroupItems per category id.
    /// generarObjetosItemCategory replaces an existing entry, and errorManager reparents the cached
    /// rows when a reload fails.
    /// </summary>
    public List<CategoriesGroupItems> item_group_categories;
    public List<CategoryIcons> group_items_icons;
    public Sprite sp_pause;
    public Sprite sp_reload;
    public Sprite sp_oval_dashed;
    public int cant_img_dowload;
    public GridLayoutGroup grid_option_category;
    public VerticalLayoutGroup list_place_category;
    public GameObject ico_pause_play;
    public GameObject ico_estable_list;
    /// <summary>
    /// Signboard scales read from the localScale of two marker objects. motionControls interpolates
    /// between them by zoomDif, and ajusteTerminadoTrue applies scale_for_cam_run.
    /// </summary>
    public Vector3 scale_for_cam_ini;
    public Vector3 scale_for_cam_run;
    public float dpi_variant;
    public float screenSize;
    /// <summary>
    /// Width of a freshly built selection item, kept so setParenToAllItemsSelection can restore the
    /// width when items return to the side panel.
    /// </summary>
    public float initialHorizontalWidthForItemsSelect;
    /// <summary>
    /// bigSurfaceArea × 0.6, set in Start. motionControls adds it to the pan speed in proportion to
    /// zoomDif, so the arrows move faster when the camera is zoomed further out.
    /// </summary>
    private float factorIncreaseMoveByZoom;
    /// <summary>
    /// False while the user walks toward est1; true from stage 1 of a Chiva trip, when
    /// setUserAvatar shows the Chiva and raises the level1 area cost.
    /// </summary>
    public bool isLeaveStation;
    public bool sesion_queue;
    /// <summary>
    /// Speed PausePlay gives back on resume. It is 0.8 when walking, 6 in the car and 4 on the
    /// Chiva, set by setUserAvatar and the Chiva stages in Update.
    /// </summary>
    private float currentSpeed;
    /// <summary>
    /// Number of places already turned into selection items by fillListSelection, so the next page
    /// starts from here.
    /// </summary>
    private int lastPageIndex;
    /// <summary>
    /// Candidate Chiva stations, filled in Start from scene objects found by name.
    /// getMostNearTransform searches this list.
    /// </summary>
    private List<Transform> stations = new List<Transform>();



    /// <summary>
    /// Loads another page of places when the horizontal side list is dragged past its right end. It
    /// compares the bottom-right corners of the content and the viewport. For example, if the
    /// content's corner sits 60 units left of the viewport's and the viewport is 1000 wide, the
    /// pull is 6%, which is above the 5% threshold.
    /// </summary>
    private void pullToRefreshSide()
    {

        dinamicPanelSelectionPlace.transform.GetComponent<RectTransform>().GetWorldCorners(worldCornersRectDinamicSide);
        dinamicPanelSelectionPlace.transform.parent.GetComponent<RectTransform>().GetWorldCorners(worldCornersRectStaticSide);


        float distanceLengthRectBottom = worldCornersRectStaticSide[3].x - worldCornersRectDinamicSide[3].x;
        float percentDistanceLengthRectBottom = distanceLengthRectBottom / dinamicPanelSelectionPlace.transform.parent.GetComponent<RectTransform>().rect.width * 100;


        if (percentDistanceLengthRectBottom > 5 && !refreshListSide)
        {
            // Pages only when the content is at least as wide as the viewport, so a list shorter
            // than the view never triggers a load just by resting inside it.
            if (Mathf.Abs(dinamicPanelSelectionPlace.GetComponent<RectTransform>().sizeDelta.x) >= Mathf.Abs(dinamicPanelSelectionPlace.transform.parent.GetComponent<RectTransform>().sizeDelta.x))
            {
                refreshListSide = true;
                fillListSelection();
                // Invoke calls the method by name, so renaming restartRefreshSide would silently
                // stop the guard from being cleared and paging would never run again.
                Invoke("restartRefreshSide", 1);
            }
        }
    }

    /// <summary>
    /// Vertical version of the page trigger for the search panel. When the content is taller than
    /// the viewport, it measures how far the content's bottom has risen above the viewport's
    /// bottom. Otherwise it measures how far the content's top is above the viewport's top. Both
    /// are compared as a percentage of the viewport width against 10.
    /// </summary>
    private void pullToRefreshSerchPanel()
    {

        float height_cont_item_places = dinamicPanelSerchPlaces.transform.GetComponent<RectTransform>().sizeDelta.y;
        float height_views = dinamicPanelSerchPlaces.transform.parent.GetComponent<RectTransform>().sizeDelta.y;

        if (dinamicPanelSerchPlaces.transform.GetComponent<RectTransform>().sizeDelta.y >= dinamicPanelSerchPlaces.transform.parent.GetComponent<RectTransform>().sizeDelta.y)
        {
            dinamicPanelSerchPlaces.transform.GetComponent<RectTransform>().GetWorldCorners(worldCornersRectDinamicSerch);
            dinamicPanelSerchPlaces.transform.parent.GetComponent<RectTransform>().GetWorldCorners(worldCornersRectStaticSerch);
            // A positive value means the content's bottom edge has been pulled above the
            // viewport's bottom, so the user has scrolled past the end of the results.
            float distanceLengthRectBottom = worldCornersRectDinamicSerch[3].y - worldCornersRectStaticSerch[3].y;
            float percentDistanceLengthRectBottom = distanceLengthRectBottom / dinamicPanelSerchPlaces.transform.parent.GetComponent<RectTransform>().rect.width * 100;
            if (percentDistanceLengthRectBottom > 10 && !refreshListSide)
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
            // For a short list the top edge is used instead, since the bottom edge never passes
            // the viewport and could not trigger a load.
            float distanceLengthRectUp = worldCornersRectDinamicSerch[1].y - worldCornersRectStaticSerch[1].y;
            float pDistanceLengthRectUp = distanceLengthRectUp / dinamicPanelSerchPlaces.transform.parent.GetComponent<RectTransform>().rect.width * 100;
            if (pDistanceLengthRectUp > 10 && !refreshListSide)
            {
                refreshListSide = true;
                fillListSelection();
                Invoke("restartRefreshSide", 1);
            }
        }
    }

    /// <summary>
    /// Called by Invoke one second after a page loads. It lets the next pull load another page, so
    /// pages arrive at most once per second.
    /// </summary>
    private void restartRefreshSide()
    {
        refreshListSide = false;
    }

    /// <summary>
    /// Pull-down refresh for the category place list. The content's anchored y is expressed as a
    /// percentage of the viewport height, and a negative value means the content has been pulled
    /// down. With y = -60 and a 400-high viewport the pull is 15%, which shows the hint label.
    /// Lifting every finger at that point reloads the category.
    /// </summary>
    private void pullToRefresh()
    {

        float percentPositionY = ((list_place_category.transform.GetComponent<RectTransform>().anchoredPosition.y / list_place_category.transform.parent.GetComponent<RectTransform>().sizeDelta.y) * 100);

        if (-percentPositionY > 0 && -percentPositionY <= 10 && !refreshList)
        {
            lblPullToRefresh.gameObject.SetActive(false);
        }
        else if (-percentPositionY > 10 && !refreshList)
        {
            lblPullToRefresh.gameObject.SetActive(true);
            // Places the hint label just above the list content, a quarter of its own height
            // higher, so it follows the pull.
            lblPullToRefresh.transform.position = new Vector2(lblPullToRefresh.transform.position.x, list_place_category.transform.position.y + (lblPullToRefresh.GetComponent<RectTransform>().sizeDelta.y / 4));
            // The reload starts on release, when no touch remains, not while the finger is still
            // dragging. This avoids starting a request on every frame of the pull.
            if (Input.touchCount == 0)
            {
                //reset view main
                headItemPlcaeCategory.SetActive(true);
                errorListPanel.SetActive(false);
                imgListCategoryErrorType.sprite = null;
                lblListCategoryErrorType.text = string.Empty;
                refreshList = true;
                loaderListMenuItem.SetActive(true);
                loaderListMenu.SetActive(true);
                // The state flag is set only by openMenuList, so a refresh happens only after a
                // category has been opened and its id, icon and name saved.
                if (currentDataCategoryOpen.state)
                {
                    // Passes false so the rows already shown stay in place until the new response
                    // arrives; obtenerLugaresEspecialesPorCategoria clears them only on success.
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
    /// Handles failures from obtenerLugaresEspecialesPorCategoria. Code 1 means no connection, 3 a
    /// timeout, 4 an empty body and 5 a null body. It always stops the loaders and clears
    /// refreshList. For those four codes it either shows the full error panel, or puts back the
    /// rows cached for the category and shows a toast.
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
                // With nothing cached, no rows exist to put back, so the panel with the error
                // image and a pull-down hint takes the list's place.
                if (item_group_categories.Count == 0)
                {
                    loaderListMenuItem.SetActive(false);
                    loaderListMenu.SetActive(false);
                    headItemPlcaeCategory.SetActive(false);
                    errorListPanel.SetActive(true);
                    Sprite loadedErrorImg = Resources.Load<Sprite>("UI/utils/img_internet_error");
                    imgListCategoryErrorType.sprite = loadedErrorImg;
                    lblListCategoryErrorType.text = errorTypes.getError(errorCode) + ". Desliza hacia abajo para refrescar";
                }
                else
                {
                    //overwrite main item category icon
                    CategoriesGroupItems row_visible = item_group_categories.Find(categoriTemp => categoriTemp.id_category == idCurrentCategory);
                    // Rows cached for this category are moved back under the list. clearList only
                    // detached them, so they are still alive.
                    if (row_visible != null)
                    {

                        foreach (var items_ in row_visible.prf_item)
                        {
                            items_.transform.SetParent(list_place_category.transform);
                        }
                        // Find returns null when the icon was never downloaded; the icon then
                        // is not restored.
                        Sprite ico_categoty_current = group_items_icons.Find(iconIdLogo => iconIdLogo.id_icon == idLogoCurrenCategory)?.img_conteiner;

                        Utilities.makeToast("Error de conexion. " + errorTypes.getError(errorCode), Utilities.findOnScene("SceneController"));
                        // overwrite image category file error
                        if (ico_categoty_current != null)
                        {
                            // Restores the category icon at full opacity, since openMenuList had
                            // made it transparent and removed its sprite.
                            ico_estable_list.GetComponent<Image>().sprite = ico_categoty_current;
                            ico_estable_list.GetComponent<Image>().color = ManejoDeDatos.setColorTransparency(1, ico_estable_list);

                            foreach (var items_ in row_visible.prf_item)
                            {

                                items_.transform.SetParent(list_place_category.transform);
                            }

                        }
                    }
                    else
                    {
                        // Other categories are cached but this one is not, so the error panel is
                        // shown as in the empty-cache case.
                        loaderListMenuItem.SetActive(false);
                        loaderListMenu.SetActive(false);
                        headItemPlcaeCategory.SetActive(false);
                        errorListPanel.SetActive(true);
                        Sprite loadedErrorImg = Resources.Load<Sprite>("UI/utils/img_internet_error");
                        imgListCategoryErrorType.sprite = loadedErrorImg;
                        lblListCategoryErrorType.text = errorTypes.getError(errorCode) + ". Desliza hacia abajo para refrescar";
                    }
                }
                break;
        }
    }


    /// <summary>
    /// Order matters: stations, session data and sensor flags are read first, then
    /// assignComponentFromScene finds every UI object, and only then are listeners and the tour set
    /// up. Each station name must match an active scene object, because GameObject.Find returns
    /// null otherwise and reading .transform then throws.
    /// </summary>
    void Start()
    {
        // StationsPosition Fake UserMap
        stations.Add(GameObject.Find("10919").transform);
        stations.Add(GameObject.Find("10920").transform);
        stations.Add(GameObject.Find("10921").transform);
        stations.Add(GameObject.Find("10922").transform);
        stations.Add(GameObject.Find("10923").transform);
        stations.Add(GameObject.Find("10924").transform);
        stations.Add(GameObject.Find("fake_almirante").transform);
        stations.Add(GameObject.Find("fake_concha").transform);
        stations.Add(GameObject.Find("fake_zonaf").transform);
        stations.Add(GameObject.Find("fake_zonae").transform);
        stations.Add(GameObject.Find("fake_golf").transform);
        stations.Add(GameObject.Find("fake_kualamana").transform);
        stations.Add(GameObject.Find("fake_bolera").transform);
        stations.Add(GameObject.Find("fake_zoo").transform);

        isLeaveStation = false;
        // Walking speed; it matches the 0.8 that setUserAvatar and the Chiva stages use for
        // walking.
        currentSpeed = 0.8f;
        zoomDif = 50;
        enabledCompass = true;
        GameObject PreloadScene = Utilities.findOnScene("Preload");
        rotatingGesture = false;
        init = true;
        if (PreloadScene)
        {
            PreloadScene.SetActive(false);
        }


        float _dpi = Screen.dpi;
        // Ratio of a 240 dpi reference to the device dpi; a 480 dpi screen gives 0.5.
        dpi_variant = 240 / _dpi;
        screenSize = Mathf.Max(Screen.width, Screen.height);
        // Requires a RoleScene component on this same GameObject, because GetComponent is called
        // on it.
        factorIncreaseMoveByZoom = GetComponent<RoleScene>().bigSurfaceArea * 0.6f;
        estado_principal_recorrido = false;
        GameObject sceneDataComunication = GameObject.Find("sceneDataComunication");
        // local is the id of the target place; runComponents and Direccionar look it up as a scene
        // object name.
        local = sceneDataComunication.GetComponent<SceneDataContainer>().local_objetivo_dalveza;
        string sensorCompass_t = sceneDataComunication.GetComponent<SceneDataContainer>().sensorCompass;
        string sensorGyro_t = sceneDataComunication.GetComponent<SceneDataContainer>().sensorGyro;

        sesion_big_surface_id = sceneDataComunication.GetComponent<SceneDataContainer>().sesion_big_surface_id;
        sesion_queue = sceneDataComunication.GetComponent<SceneDataContainer>().queue;
        // All of the surface's data is read through sesion_big_surface_id, so that id must be set
        // in the container before this scene starts.
        placesOfThisBigSurface = sceneDataComunication.GetComponent<SceneDataContainer>().dataBigSurface[sesion_big_surface_id].placesOfThisBigSurface;
        sesion_name = sceneDataComunication.GetComponent<SceneDataContainer>().dataBigSurface[sesion_big_surface_id].sesion_company_name;
        urlBigSurfaceLogo = sceneDataComunication.GetComponent<SceneDataContainer>().dataBigSurface[sesion_big_surface_id].company_logo_url;
        sesion_token = sceneDataComunication.GetComponent<SceneDataContainer>().sesion_token;
        sesion_uid = sceneDataComunication.GetComponent<SceneDataContainer>().sesion_uid;
        sesion_lon = sceneDataComunication.GetComponent<SceneDataContainer>().coordenadasOriginales.longitude.ToString();
        sesion_lat = sceneDataComunication.GetComponent<SceneDataContainer>().coordenadasOriginales.latitude.ToString();

        coordenadasOriginales = sceneDataComunication.GetComponent<SceneDataContainer>().coordenadasOriginales;

        // The flags arrive as strings; only "1" enables a sensor, and any other value, including
        // null, leaves it off. camara360 and Compass use the sensors only when both are on.
        if (sensorCompass_t == "1")
        {
            sensorCompass = true;
        }
        else
        {
            sensorCompass = false;
        }

        if (sensorGyro_t == "1")
        {
            sensorGyro = true;
        }
        else
        {
            sensorGyro = false;
        }
        Input.location.Start();

        Input.gyro.enabled = true;
        launchState = false;
        /// SceneDataContainer
        sceneDataContainer = GameObject.Find("sceneDataComunication").GetComponent<SceneDataContainer>();
        item_group_categories = new List<CategoriesGroupItems>();
        group_items_icons = new List<CategoryIcons>();
        cant_img_dowload = 0;
        // Must run before the following lines, which use fields it assigns, such as
        // lbl_piso_actual, bg_surface_menu, btn_back_run, t_gps_loc, ubicacion_default and
        // panel_emergente_devolver.
        assignComponentFromScene();
        StartCoroutine(imagenes.dowloadImg(urlBigSurfaceLogo, bg_surface_menu));
        if (sesion_name != null && sesion_name != string.Empty)
        {
            lbl_piso_actual.text = sesion_name;
        }
        // Assign Click reiniciar recorrido
        btn_pause_play = Utilities.findOnScene("btn_pause_play").GetComponent<Button>();
        btn_restar_rec = Utilities.findOnScene("btn_reiniciar").GetComponent<Button>();

        // ACTIONS FOR BUTTON


        btn_back_run.onClick.AddListener(() => { adjustUserPosition(); });

        // END ACTIONS FOR BUTTON

        t_gps_loc.position = new Vector3(0, t_gps_loc.position.y, 0);
        // Moves t_gps_loc to the default spot. When the target exists, runComponents later
        // overwrites it with the position from the original coordinates.
        t_gps_loc.position = new Vector3(ubicacion_default.position.x, t_gps_loc.position.y, ubicacion_default.position.z);
        vistaresuelta = true;

        //inicializar en el ui ruta icono resume
        GameObject btn_inf = Utilities.findOnScene("btn_inf");

        if (btn_inf != null)
        {
            Sprite sp_info = Resources.Load<Sprite>("UI/ui_ruta/ico_info");
            btn_inf.GetComponent<Image>().sprite = sp_info;
        }

        //deshabilitar objetivo requerido no existe
        GameObject localObjetivoGo = GameObject.Find("" + local);
        // If no scene object carries the target id, the error panel appears and the route UI is
        // destroyed. runComponents never runs, so datosIniciados stays false and Update does no
        // tour work.
        if (localObjetivoGo == null)
        {
            panel_emergente_devolver.SetActive(true);
            Destroy(ui_ruta);

        }
        else
        {
            panel_emergente_devolver.SetActive(false);
            ui_menu.SetActive(false);
            ui_menu_list.SetActive(false);
            btn_menu.gameObject.SetActive(false);
            // The category menu loads in the background; the menu button stays hidden until
            // loadMenuCategoryItems receives at least one category.
            StartCoroutine(obtenerCategoriasEspeciales(GenerarPath.pathToEspecialCategories(sesion_token, sesion_uid, sesion_big_surface_id)));
            runComponents();

        }
        sceneController = Utilities.findOnScene("SceneController").GetComponent<SceneController>();
        roleScene.talk("ADJUST_POSITION_MIVERIO");

    }

    //assigndelgameobject
    public void assignComponentFromScene()
    {
        // Finds every UI and scene object by name, loads sprites from Resources, and attaches all
        // button and input listeners. Start calls it before anything else reads these fields, and
        // most later methods assume each lookup succeeded.
        flotatingPanelUserAdjust = Utilities.findOnScene("flotatingPanelUserAdjust");
        icoFlotatingUserInfo = Utilities.findOnScene("icoFlotatingUserInfo");
        icoFlotatingUserAccept = Utilities.findOnScene("icoFlotatingUserAccept");
        ui_ruta = Utilities.findOnScene("view_run_single_level");
        panel_emergente_devolver = Utilities.findOnScene("view_error");
        bg_surface_menu = Utilities.findOnScene("bg_surface_menu");
        uiLoader = Utilities.findOnScene("viewLoadScene");
        // GameObject.Find only returns active objects, so the loader view is briefly activated to
        // reach mainLoader and then hidden again.
        uiLoader.SetActive(true);
        mainLoaderAnimation = GameObject.Find("mainLoader").GetComponent<MainLoaderController>();
        uiLoader.SetActive(false);
        roleScene = Utilities.findOnScene("SceneController").GetComponent<RoleScene>();
        roleScene.enabledDetectOutUser();
        // Reset so pullToRefresh does not reopen anything until openMenuList records a category.
        currentDataCategoryOpen = default;
        currentDataCategoryOpen.state = false;
        headItemPlcaeCategory = Utilities.findOnScene("headItemPlcaeCategory");
        imgListCategoryErrorType = Utilities.findOnScene("imgListCategoryErrorType").GetComponent<Image>();
        lblListCategoryErrorType = Utilities.findOnScene("lblListCategoryErrorType").GetComponent<Text>();
        lblPullToRefresh = Utilities.findOnScene("lblPullToRefresh").GetComponent<Text>();
        lblPullToRefresh.gameObject.SetActive(false);
        errorListPanel = Utilities.findOnScene("errorListPanel");
        errorListPanel.SetActive(false);


        viewSerchPlace = Utilities.findOnScene("viewSerchPlace");

        dinamicPanelSerchPlaces = Utilities.findOnScene("dinamicPanelSerchPlaces");

        inputUserSerchPlace = Utilities.findOnScene("inputUserSerchPlace").GetComponent<InputField>();
        // Every keystroke reruns the search filter, so onUSerInputSerch has to cope with each step
        // of typing and deleting.
        inputUserSerchPlace.onValueChanged.AddListener(delegate { onUSerInputSerch(inputUserSerchPlace); });
        btnCleanInputSerch = Utilities.findOnScene("btnCleanInputSerch").GetComponent<Button>();


        selectionBar = Utilities.findOnScene("selectionBar");

        btnUseNav = Utilities.findOnScene("btnUseNav").GetComponent<Button>();
        btnUseCar = Utilities.findOnScene("btnIUseCar").GetComponent<Button>();

        btnUseChiva = Utilities.findOnScene("btnUseChiva").GetComponent<Button>();

        // The three buttons finish adjustment with typeMovilTour 0 (foot), 1 (foot or car by area)
        // or 2 (Chiva via stations).
        btnUseNav.onClick.AddListener(() =>
        {
            ajusteTerminadoTrue(0);
        });

        btnUseCar.onClick.AddListener(() =>
        {
            ajusteTerminadoTrue(1);
        });

        btnUseChiva.onClick.AddListener(() =>
        {
            ajusteTerminadoTrue(2);
        });

        loaderListMenuItem = Utilities.findOnScene("loaderListMenuItem");
        loaderListMenu = Utilities.findOnScene("loaderListMenu");
        refreshList = false;

        blurEffect = Utilities.findOnScene("blurEffect");
        blurEffect.SetActive(false);
        Sprite ico_atras = Resources.Load<Sprite>("UI/ui_ruta/ico_atras");
        Sprite ico_direccion = Resources.Load<Sprite>("UI/ui_ruta/ico_direccion");
        sp_reload = Resources.Load<Sprite>("UI/ui_ruta/ico_reiniciar");
        sp_pause = Resources.Load<Sprite>("UI/ui_ruta/ico_detener");
        Sprite ico_aceptar = Resources.Load<Sprite>("UI/ui_ruta/ico_aceptar_blanco");
        Sprite ico_border_rect = Resources.Load<Sprite>("UI/ui_ruta/ico_border_rect");
        Sprite ico_menu = Resources.Load<Sprite>("UI/ui_ruta/ico_menu");
        Sprite ico_ovalo_simple = Resources.Load<Sprite>("UI/ui_ruta/ico_ovalo_simple");
        Sprite icobtn_restart = Resources.Load<Sprite>("UI/ui_ruta/ico_reiniciar_border");
        sp_oval_dashed = Resources.Load<Sprite>("UI/ui_ruta/ico_oval_dashed");
        Sprite ico_border_segment = Resources.Load<Sprite>("UI/ui_ruta/ico_border_segment");

        // Only the localScale of these marker objects is used; it sets the two ends of the
        // signboard scale range.
        scale_for_cam_ini = Utilities.findOnScene("scale_for_cam_ini").transform.localScale;
        scale_for_cam_run = Utilities.findOnScene("scale_for_cam_run").transform.localScale;
        GameObject grid_option_category_ = Utilities.findOnScene("grid_option_category");
        grid_option_category = Utilities.findOnScene("grid_option_category").GetComponent<GridLayoutGroup>();
        list_place_category = Utilities.findOnScene("list_place_category").GetComponent<VerticalLayoutGroup>();
        lbl_descript_cat_menu = Utilities.findOnScene("lbl_descript_cat_menu").GetComponent<Text>();
        ico_estable_list = Utilities.findOnScene("ico_estable_list");




        compass_reference = Utilities.findOnScene("compass_reference");

        Utilities.findOnScene("ico_back_ajuste_us").GetComponent<Image>().sprite = ico_atras;
        Utilities.findOnScene("ico_back_run").GetComponent<Image>().sprite = ico_atras;
        Utilities.findOnScene("ico_back_to_scene").GetComponent<Image>().sprite = ico_atras;
        Utilities.findOnScene("ico_back_menu").GetComponent<Image>().sprite = ico_atras;
        Utilities.findOnScene("ico_menu").GetComponent<Image>().sprite = ico_menu;
        Utilities.findOnScene("btn_pause_play").GetComponent<Image>().sprite = ico_border_segment;
        Utilities.findOnScene("btn_reiniciar").GetComponent<Image>().sprite = icobtn_restart;
        Utilities.findOnScene("btn_back_ajuste_us").GetComponent<Image>().sprite = ico_ovalo_simple;
        Utilities.findOnScene("btn_back_run").GetComponent<Image>().sprite = ico_ovalo_simple;
        Utilities.findOnScene("btn_back_to_scene").GetComponent<Image>().sprite = ico_ovalo_simple;
        Utilities.findOnScene("btn_back_menu").GetComponent<Image>().sprite = ico_ovalo_simple;
        Utilities.findOnScene("btn_menu").GetComponent<Image>().sprite = ico_ovalo_simple;
        Utilities.findOnScene("ico_border_rect_1").GetComponent<Image>().sprite = ico_border_rect;
        Utilities.findOnScene("ico_border_rect_2").GetComponent<Image>().sprite = ico_border_rect;
        Utilities.findOnScene("ico_border_rect_5").GetComponent<Image>().sprite = ico_border_rect;
        Utilities.findOnScene("ico_border_rect_6").GetComponent<Image>().sprite = ico_border_rect;
        lbl_pause_play = Utilities.findOnScene("lbl_pause_play").GetComponent<Text>();
        lbl_pause_play.text = "Detener";
        Utilities.findOnScene("ico_destino").GetComponent<Image>().sprite = ico_direccion;
        Utilities.findOnScene("ico_pause_play").GetComponent<Image>().sprite = sp_pause;
        ico_pause_play = Utilities.findOnScene("ico_pause_play");

        bnt_back_for_error = Utilities.findOnScene("bnt_back_for_error").GetComponent<Button>();
        btn_back_run = Utilities.findOnScene("btn_back_run").GetComponent<Button>();
        btn_back_to_scene = Utilities.findOnScene("btn_back_to_scene").GetComponent<Button>();
        btn_back_menu = Utilities.findOnScene("btn_back_menu").GetComponent<Button>();
        btn_menu = Utilities.findOnScene("btn_menu").GetComponent<Button>();
        btn_back_ajuste_us = Utilities.findOnScene("btn_back_ajuste_us").GetComponent<Button>();


        //actions for button by listener
        bnt_back_for_error.onClick.AddListener(() => { Exit(); });
        btn_menu.onClick.AddListener(() => { openMenu(); });
        btn_back_to_scene.onClick.AddListener(() => { closeMenu(); });
        btn_back_menu.onClick.AddListener(() => { closeMenuList(); });
        // Backing out during adjustment leaves the scene through Exit instead of going back to the
        // run view.
        btn_back_ajuste_us.onClick.AddListener(() => { Exit(); });

        //asingn UI_run
        ui_run = Utilities.findOnScene("ui_run");
        ui_menu = Utilities.findOnScene("ui_menu");
        ui_menu_list = Utilities.findOnScene("ui_menu_list");
        ui_ajuste_us = Utilities.findOnScene("ui_ajuste_us");

        linerender = Utilities.findOnScene("linerender");
        cm_objet_transform = Utilities.findOnScene("cm_objet_transform").GetComponent<Transform>();
        cm_objet_transform_2 = Utilities.findOnScene("cm_objet_transform_2").GetComponent<Transform>();
        cm_objet_transform_3 = Utilities.findOnScene("cm_objet_transform_3").GetComponent<Transform>();

        // Measured once, so moving the camera marker objects later does not change the zoom step
        // size.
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
        // The three avatars are children of the agent; only the walker starts visible.
        user_nav = nav_navegante.transform.Find("user_nav");
        userCar = nav_navegante.transform.Find("userCar");
        userChiva = nav_navegante.transform.Find("userChiva");
        userCar.gameObject.SetActive(false);
        userChiva.gameObject.SetActive(false);
        // Saved before startUserManualAdjustment nests the agent under the arrows, so
        // ajusteTerminadoTrue can restore it.
        lastParentNav = nav_navegante.transform.parent;

        // Taken while the agent is still in its scene position, so the radius depends on how the
        // two objects are placed in the scene.
        radioDetect = Vector3.Distance(Utilities.findOnScene("DetectPlaceReference").transform.position, nav_navegante.transform.position);

        ubicacion_default = Utilities.findOnScene("ubicacion_default").GetComponent<Transform>();
        lbl_direccion = Utilities.findOnScene("lbl_direccion").GetComponent<Text>();
        lbl_piso_actual = Utilities.findOnScene("lbl_piso_actual").GetComponent<Text>();
        btnCloseViewSerchPlace = Utilities.findOnScene("btnCloseVIewSerchPlace").GetComponent<Button>();
        btnSerchPlace = Utilities.findOnScene("btnSerchPlace").GetComponent<Button>();
        btnCloseViewSerchPlace.onClick.AddListener(() => { closeMenuSerchPlace(); });
        btnSerchPlace.onClick.AddListener(() => { openMenuSerchPlace(); });
        // The search view is hidden only after its buttons and input have been found and wired;
        // hiding it earlier would make GameObject.Find lookups under it fail.
        viewSerchPlace.SetActive(false);
    }

    /// <summary>
    /// Opens the search panel. modeSelection is set to 2 first, so that any item created while
    /// searching goes into the search panel. Refreshing the canvases around the scroll change lets
    /// the layout settle before and after the jump to the bottom (0 is the bottom in ScrollRect).
    /// Then every existing item is moved in.
    /// </summary>
    private void openMenuSerchPlace()
    {
        modeSelection = 2;//serch mode
        viewSerchPlace.SetActive(true);
        Canvas.ForceUpdateCanvases();
        dinamicPanelSerchPlaces.transform.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 0f;
        Canvas.ForceUpdateCanvases();
        setParenToAllItemsSelection(2);//serch mode
        serchPanelIsOpen = true;
    }
    /// <summary>
    /// Places the agent, the GPS anchor and the arrows at the original coordinates, builds the
    /// signboards, sets the touch scale factors, opens manual adjustment, and then sets up the
    /// route to the target if the target's name can be found.
    /// </summary>
    private void runComponents()
    {

        panel_emergente_devolver.SetActive(false);

        double[] posicion_org = GetComponent<Ubicar_Dalveza>().getXY(coordenadasOriginales.longitude, coordenadasOriginales.latitude);
        // getXY returns two values; index 1 becomes x and the negated index 0 becomes z, so [5, 3]
        // gives (3, y, -5). Each object keeps its own height.
        nav_navegante.transform.position = new Vector3((float)posicion_org[1], nav_navegante.transform.position.y, (float)-posicion_org[0]);
        t_gps_loc.position = new Vector3((float)posicion_org[1], t_gps_loc.position.y, (float)-posicion_org[0]);
        obj_flechas_ajuste_usuario.transform.position = new Vector3((float)posicion_org[1], t_gps_loc.position.y, (float)-posicion_org[0]);
        datosIniciados = true;
        nav_navegante.speed = 0.8f;
        lineCoordListo = false;
        UbicarLetreros(placesOfThisBigSurface);
        Input.location.Start();

        Input.compass.enabled = true;

        float acuracyWidth = 1440;
        float acuracyHeight = 2560;

        acuracy_transf_w = (acuracyWidth * .01f) / Screen.width;
        acuracy_transf_h = (acuracyHeight * .01f) / Screen.height;
        ajusteManualUsuario = false;

        ui_ruta.SetActive(true);
        ui_run.SetActive(false);
        ui_ajuste_us.SetActive(true);
        StartCoroutine(startUserManualAdjustment());
        bnt_back_for_error.onClick.AddListener(() => { Exit(); });
        btn_restar_rec.onClick.AddListener(() => { reiniciarRecorrido(); });
        btn_pause_play.onClick.AddListener(() => { PausePlay(); });


        // Linear scan for the place's display name; the first place whose id matches wins.
        List<Locales> places = placesOfThisBigSurface;
        nombre_local = string.Empty;
        for (int i = 0; i < places.Count; i++)
        {
            if (places[i].datos_lugar.place_id == local)
            {
                nombre_local = places[i].datos_sucursal.companysubsidiary_name;
                break;
            }
        }
        // No matching place data means no name to show, so the error panel replaces the route UI
        // even though the scene object exists.
        if (nombre_local == string.Empty)
        {
            panel_emergente_devolver.SetActive(true);
            ui_ruta.SetActive(false);
        }
        else
        {
            lbl_direccion.text = string.Empty + "" + nombre_local;
            // Hides every signboard before showNearTooltip, at the end of this block, shows only
            // those within radioDetect of the agent.
            OcultarLetreroFP();
            estado_principal_recorrido = true;
            construido = false;
            // Direccionar picks the target entrance and reiniciarRecorrido then snaps the agent
            // and camera, so the target has to exist before the restart reads it.
            Direccionar(local);
            reiniciarRecorrido();
            showNearTooltip();
        }
    }

    /// <summary>
    /// Adds places to the selection list in pages of six. With 14 places the first call builds 0–5
    /// (index 6), the second 6–11 (12), and the third builds the remaining 12–13 (14) and shows a
    /// toast. Any later call only shows the toast.
    /// </summary>
    private void fillListSelection()
    {
        if (lastPageIndex < placesOfThisBigSurface.Count)
        {
            if (lastPageIndex == 0)
            {
                // The extra check keeps a surface with fewer than six places from indexing past
                // the end.
                for (int i = 0; i < 6 && i < placesOfThisBigSurface.Count; i++)
                {
                    lastPageIndex = lastPageIndex + 1;
                    createSelectionPlaceItem(i);
                }
            }
            else
            {
                if (lastPageIndex + 6 <= placesOfThisBigSurface.Count)
                {
                    // The loop limit i is fixed before the loop, so exactly six items are built
                    // even though lastPageIndex grows inside it.
                    for (int i = lastPageIndex + 6, j = lastPageIndex; j < i; j++)
                    {
                        createSelectionPlaceItem(j);
                        lastPageIndex = lastPageIndex + 1;
                    }
                }
                else
                {
                    for (int i = placesOfThisBigSurface.Count, j = lastPageIndex; j < i; j++)
                    {
                        createSelectionPlaceItem(j);
                        lastPageIndex = lastPageIndex + 1;
                    }
                    Utilities.makeToast("No hay mas lugares", GameObject.Find("SceneController"));
                }
            }
        }
        else
        {
            Utilities.makeToast("No hay mas lugares", GameObject.Find("SceneController"));
        }
    }


    /// <summary>
    /// Moves every item built so far. Type 1 puts it in the side panel with its background and
    /// restores its width. Type 2 puts it in the search panel with a separator line. Type 3 takes
    /// it out of both panels with SetParent(null), hiding it while it stays in goItemSelectionPlace
    /// for reuse. Each item must have a lineInterval child.
    /// </summary>
    private void setParenToAllItemsSelection(int type)
    {

        /*
              the modeSelection values are type: [1 selection panel default,panel búsqueda,panel búsqueda filtros]
          */
        switch (type)
        {
            case 1:
                foreach (var selectioItem in goItemSelectionPlace.Values)
                {
                    selectioItem.GetComponent<Image>().enabled = true;
                    (selectioItem.transform.Find("lineInterval")).gameObject.GetComponent<Image>().enabled = false;
                    selectioItem.GetComponent<RectTransform>().sizeDelta = new Vector2(initialHorizontalWidthForItemsSelect, dinamicPanelSelectionPlace.GetComponent<RectTransform>().rect.height);
                    selectioItem.transform.SetParent(dinamicPanelSelectionPlace.transform);
                }
                break;
            case 2:
                foreach (var selectioItem in goItemSelectionPlace.Values)
                {
                    selectioItem.GetComponent<Image>().enabled = false;
                    (selectioItem.transform.Find("lineInterval")).gameObject.GetComponent<Image>().enabled = true;
                    selectioItem.transform.SetParent(dinamicPanelSerchPlaces.transform);
                }
                break;
            case 3:

                foreach (var selectioItem in goItemSelectionPlace.Values)
                {
                    selectioItem.GetComponent<Image>().enabled = true;
                    (selectioItem.transform.Find("lineInterval")).gameObject.GetComponent<Image>().enabled = true;
                    selectioItem.transform.SetParent(null);
                }
                break;
        }
    }

    /// <summary>
    /// Filters the places as the user types. Any text sets refreshListSide, which stops paging
    /// during a search. One or two characters change nothing else. Three or more detach all items
    /// and show the places whose name contains the query, ignoring case and accents. An empty box
    /// puts every item back in the search panel and lets paging run again.
    /// </summary>
    private void onUSerInputSerch(InputField input)
    {
        if (input.text.Length > 0)
        {
            refreshListSide = true;
            if (input.text.Length > 2)
            {
                setParenToAllItemsSelection(3);
                // Both sides are uppercased and stripped of diacritics before the substring test,
                // so "cafe" matches a place named "Café Central".
                List<Locales> filtraListLocales = placesOfThisBigSurface.FindAll(x => Utilities.removeDiacritics(x.datos_sucursal.companysubsidiary_name.ToUpperInvariant()).Contains(Utilities.removeDiacritics(input.text.ToUpperInvariant())));
                if (filtraListLocales.Count > 0)
                {
                    foreach (var locale in filtraListLocales)
                    {
                        // Places already built are reused; the rest are built now. Since
                        // modeSelection is 2 while the search panel is open, the new items land in
                        // the search panel.
                        if (goItemSelectionPlace.ContainsKey(locale.datos_lugar.place_id))
                        {
                            goItemSelectionPlace[locale.datos_lugar.place_id].GetComponent<Image>().enabled = false;
                            (goItemSelectionPlace[locale.datos_lugar.place_id].transform.Find("lineInterval")).gameObject.GetComponent<Image>().enabled = true;
                            goItemSelectionPlace[locale.datos_lugar.place_id].transform.SetParent(dinamicPanelSerchPlaces.transform);
                        }
                        else
                        {
                            createSelectionPlaceItem(placesOfThisBigSurface.IndexOf(locale));
                        }
                    }
                }
                else
                {
                    // With no match every item stays detached, so the search panel is empty.
                    setParenToAllItemsSelection(3);
                }
            }
        }
        else
        {
            setParenToAllItemsSelection(2);
            refreshListSide = false;
        }
    }

    /// <summary>
    /// Builds the list item for one place unless its place_id already has one. The item takes the
    /// side panel's height, shows name and place id, and is parented according to modeSelection.
    /// Its click moves the user only if the scene holds an object named by the id; otherwise it
    /// shows a toast. Its logo comes from RoleScene's texture cache.
    /// </summary>
    private void createSelectionPlaceItem(int indexPlaceItem)
    {
        /*
          the modeSelection values are type: [1 selection panel default,panel búsqueda,panel búsqueda filtros]
          */
        if (goItemSelectionPlace.ContainsKey(placesOfThisBigSurface[indexPlaceItem].datos_lugar.place_id))
        {
        }
        else
        {
            GameObject _itemSelectionPlace = Instantiate(itemSelectionPlace);
            _itemSelectionPlace.GetComponent<RectTransform>().sizeDelta = new Vector2(_itemSelectionPlace.GetComponent<RectTransform>().sizeDelta.x, dinamicPanelSelectionPlace.GetComponent<RectTransform>().rect.height);
            // Records the prefab's own width, so setParenToAllItemsSelection can reset items to it
            // when they go back to the side panel.
            initialHorizontalWidthForItemsSelect = _itemSelectionPlace.GetComponent<RectTransform>().sizeDelta.x;
            (_itemSelectionPlace.transform.Find("lineInterval")).gameObject.GetComponent<Image>().enabled = false;
            _itemSelectionPlace.transform.Find("textContainer/nameSelection").GetComponent<Text>().text = placesOfThisBigSurface[indexPlaceItem].datos_sucursal.companysubsidiary_name;
            _itemSelectionPlace.transform.Find("textContainer/localSelection").GetComponent<Text>().text = placesOfThisBigSurface[indexPlaceItem].datos_lugar.place_name_id;

            switch (modeSelection)
            {
                case 1:
                    _itemSelectionPlace.GetComponent<Image>().enabled = true;
                    (_itemSelectionPlace.transform.Find("lineInterval")).gameObject.GetComponent<Image>().enabled = false;
                    _itemSelectionPlace.transform.SetParent(dinamicPanelSelectionPlace.transform);
                    break;
                case 2:
                    _itemSelectionPlace.GetComponent<Image>().enabled = false;
                    (_itemSelectionPlace.transform.Find("lineInterval")).gameObject.GetComponent<Image>().enabled = true;
                    _itemSelectionPlace.transform.SetParent(dinamicPanelSerchPlaces.transform);
                    break;
                case 3:
                    _itemSelectionPlace.GetComponent<Image>().enabled = false;
                    (_itemSelectionPlace.transform.Find("lineInterval")).gameObject.GetComponent<Image>().enabled = true;
                    _itemSelectionPlace.transform.SetParent(dinamicPanelSerchPlaces.transform);
                    break;
                default:
                    _itemSelectionPlace.GetComponent<Image>().enabled = true;
                    (_itemSelectionPlace.transform.Find("lineInterval")).gameObject.GetComponent<Image>().enabled = false;
                    _itemSelectionPlace.transform.SetParent(dinamicPanelSelectionPlace.transform);
                    break;
            }
            // SetParent keeps world scale by default, so the local scale is reset to 1 to undo any
            // scale the canvas applies.
            _itemSelectionPlace.transform.localScale = new Vector3(1, 1, 1);
            string tempsIdSelection = placesOfThisBigSurface[indexPlaceItem].datos_lugar.place_id;
            Transform imgLogoSelection = _itemSelectionPlace.transform.Find("imgLogoSelectionContainer/imgLogoSelectionBorder/imgLogoSelection");
            var tempBtnSelection = _itemSelectionPlace.GetComponent<Button>();
            string imgLogoFileName;
            GameObject placeObject = Utilities.findOnScene(tempsIdSelection);
            if (placeObject != null)
            {
                // The logo comes from RoleScene in three ways. If the download is already listed
                // and finished, the cached texture is used at once. If it is listed but
                // unfinished, a coroutine waits for it. If it is not listed, a download is
                // requested and the coroutine waits on the file name taken from the last part of
                // the image URL.
                RoleScene.DataForLoad dataForLoad = roleScene.executionList.Find(x => x.nameObjectContainer == placesOfThisBigSurface[indexPlaceItem].datos_lugar.place_id);
                tempBtnSelection.onClick.AddListener(() => { itemPlaceSelectionEvent(tempsIdSelection); });
                if (dataForLoad != null)
                {
                    imgLogoFileName = dataForLoad.fileName;
                    if (dataForLoad.isReady)
                    {
                        Texture2D tempTxt2d_ = roleScene.imgLogos[dataForLoad.fileName];
                        Image tempImgLogoSelection = imgLogoSelection.gameObject.GetComponent<Image>();
                        // Builds a sprite over the whole texture with its pivot at the bottom-left
                        // corner.
                        tempImgLogoSelection.sprite = Sprite.Create(tempTxt2d_, new Rect(0, 0, tempTxt2d_.width, tempTxt2d_.height), new Vector2(0, 0));
                    }
                    else
                    {
                        StartCoroutine(onImageLogoIsDowloaded(imgLogoFileName, imgLogoSelection));
                    }

                }
                else
                {
                    dowloadImgPlaceLogoExterna(tempsIdSelection, "logo", placesOfThisBigSurface[indexPlaceItem].datos_sucursal.companysubsidiary_image_url);
                    imgLogoFileName = Path.GetFileName(placesOfThisBigSurface[indexPlaceItem].datos_sucursal.companysubsidiary_image_url);
                    StartCoroutine(onImageLogoIsDowloaded(imgLogoFileName, imgLogoSelection));
                }

            }
            else
            {
                tempBtnSelection.onClick.AddListener(() => { Utilities.makeToast("Lo sentimos, este lugar no esta disponible", gameObject); });
            }
            goItemSelectionPlace.Add(tempsIdSelection, _itemSelectionPlace);
        }

    }

    /// <summary>
    /// Click handler for a list item. Mode 1 only moves the user. Mode 2 also closes search, which
    /// puts the items back in the side panel. Mode 3 does nothing.
    /// </summary>
    private void itemPlaceSelectionEvent(string idPlace)
    {

        /*
        the modeSelection values are type: [1 selection panel default,2 panel búsqueda,3 panel búsqueda filtros]
        */
        switch (modeSelection)
        {
            case 1:
                moveUserBySelection(idPlace);
                break;
            case 2:
                moveUserBySelection(idPlace);
                closeMenuSerchPlace();
                break;
            case 3:
                break;
        }

    }

    //coroutines
    public IEnumerator startUserManualAdjustment()
    {
        //starting to adjust

        selectionBar.SetActive(true);
        // Starts manual positioning. It shows the selection bar and a floating hint over the
        // walker, loads the first page if none exists, and after 0.1 s stops external coordinate
        // updates. It then places the arrows at the agent, disables the agent and nests it under
        // the arrows with zero offset, so dragging the arrows carries the avatar.
        flotatingPanelUserAdjust.SetActive(true);
        // GameObject.Find needs user_nav to be active; adjustUserPosition reactivates it before
        // calling this coroutine.
        flotatingPanelUserAdjust.transform.position = cameraPrincipal.WorldToScreenPoint(GameObject.Find("user_nav").transform.position);
        icoFlotatingUserAccept.SetActive(false);
        icoFlotatingUserInfo.SetActive(true);

        if (lastPageIndex < 1)
        {
            fillListSelection();
        }
        yield return new WaitForSeconds(.1f);
        GetComponent<ObtenerCoordenadasDalveza>().deshabilitar_coordenadas = true;
        v3_posicion_inicial = t_gps_loc.localPosition;
        situarFlechasAjuste();
        ajusteManualUsuario = true;

        // The agent is disabled before reparenting, because an enabled NavMeshAgent would keep
        // driving its own position and fight the parent's movement.
        nav_navegante.enabled = false;

        obj_flechas_ajuste_usuario.GetComponent<NavMeshAgent>().enabled = true;
        Vector3 tempPos = obj_flechas_ajuste_usuario.transform.position;
        nav_navegante.transform.SetParent(obj_flechas_ajuste_usuario.transform);
        // Only the local yaw is zeroed, so the avatar points where the arrows point but keeps its
        // tilt.
        nav_navegante.transform.localRotation = Quaternion.Euler(nav_navegante.transform.localRotation.eulerAngles.x, 0, nav_navegante.transform.localRotation.eulerAngles.z);
        nav_navegante.transform.localPosition = Vector3.zero;

        StartCoroutine(detectUserMove(tempPos));
    }
    /// <summary>
    /// Checks every frame, since yielding a plain value waits one frame, until the arrows are 2 or
    /// more units from where they started. It then swaps the info icon for the accept icon.
    /// </summary>
    IEnumerator detectUserMove(Vector3 arrowsStartPosition)
    {
        while (Vector3.Distance(arrowsStartPosition, obj_flechas_ajuste_usuario.transform.position) < 2)
        {
            yield return false;
        }

        //cuando el usuario pasa cierta distancia de su posición inicial cambiar icono btn confirmar
        icoFlotatingUserInfo.SetActive(false);
        icoFlotatingUserAccept.SetActive(true);

        yield return 0;
    }
    /// <summary>
    /// Waits frame by frame until RoleScene's texture cache holds the file, then turns it into the
    /// item's sprite. If that file never arrives, the coroutine keeps waiting.
    /// </summary>
    IEnumerator onImageLogoIsDowloaded(string fileName, Transform imgLogoSelection)
    {

        while (!roleScene.imgLogos.ContainsKey(fileName))
        {
            yield return false;
        }
        Texture2D tempText = roleScene.imgLogos[fileName];
        Image tempImgLogo = imgLogoSelection.gameObject.GetComponent<Image>();
        tempImgLogo.sprite = Sprite.Create(tempText, new Rect(0, 0, tempText.width, tempText.height), new Vector2(0, 0));

    }

    private void dowloadImgPlaceLogoExterna(string _id_logo_letrero, string _extention, string _id_logo_url)
    {
        roleScene.dowloadImgPlaceLogoExterna(_id_logo_letrero, _extention, _id_logo_url);
    }

    //================>>>>>>>AJUSTAR POSICION DE USUARIO
    private void moveUserBySelection(string idSelectionPlace)
    {
        // The arrows' agent is disabled so the transform can be moved onto the place, then
        // re-enabled so it attaches to the NavMesh at the new spot. createSelectionPlaceItem wires
        // this call only when the place object exists.
        GameObject tempPlace = Utilities.findOnScene(idSelectionPlace);
        obj_flechas_ajuste_usuario.GetComponent<NavMeshAgent>().enabled = false;
        obj_flechas_ajuste_usuario.transform.position = Utilities.findOnScene(idSelectionPlace).transform.position;
        obj_flechas_ajuste_usuario.GetComponent<NavMeshAgent>().enabled = true;
    }
    private void openMenu()
    {

        // Opening the menu pauses the walk if it is running; closeMenu resumes it if it is paused.
        if (!pause)
        {

            PausePlay();
        }
        blurEffect.SetActive(true);
        ui_run.SetActive(false);
        ui_menu.SetActive(true);

    }

    private void closeMenu()
    {
        //vaciar lista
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
    /// Returns from the run view to manual positioning. It clears every Chiva stage and station
    /// reference and shows the walker. Setting pause and then calling PausePlay resets the pause
    /// button to "Detener" with the agent speed restored. It also moves the camera to the
    /// adjustment pose cm_objet_transform_3 and removes the route line before restarting
    /// adjustment.
    /// </summary>
    private void adjustUserPosition()
    {
        user_nav.gameObject.SetActive(true);
        userChiva.gameObject.SetActive(false);
        userCar.gameObject.SetActive(false);
        stateChiveTravel = 0;
        isLeaveStation = false;
        havePendingObjetive = false;
        est1 = null;
        est2 = null;
        objetiveAbsolute = null;
        pause = true;
        init = true;
        PausePlay();
        cameraFinish = false;
        // This branch runs only when not already adjusting; it swaps the UI, marks the route as
        // not built, and puts the agent back on t_gps_loc with the agent disabled.
        if (ajusteManualUsuario == false)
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
        // The LineRenderer is destroyed here; DibujarCamino adds a new one the next time a route
        // is drawn.
        Destroy(linerender.GetComponent<LineRenderer>());
        GameObject lbl_piso_actual = GameObject.Find("lbl_piso_actual");
        FlushLineCoord();
        StartCoroutine(startUserManualAdjustment());
    }

    /// <summary>
    /// Loads one category's places. It waits 0.5 s, fails with code 1 if the device has no
    /// connection, and then polls once per second up to 15 times before failing with code 3. An
    /// empty or null body gives code 4 or 5. On success old rows are destroyed and new ones built,
    /// or a "no places" panel is shown for an empty list.
    /// </summary>
    private IEnumerator obtenerLugaresEspecialesPorCategoria(string path, string current_category, string ico_cat_id)
    {
        WWW Datos_coo = new WWW(path);
        yield return new WaitForSeconds(.5f);
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            errorManager(1, path, current_category, ico_cat_id);
            yield break;
        }
        int tiempoMaximoDeEspera = 15;
        // For example, a reply that is ready after 7 s passes on the eighth check, while one still
        // pending after 15 checks ends with code 3.
        while (!Datos_coo.isDone && tiempoMaximoDeEspera > 0)
        {
            yield return new WaitForSeconds(1f);
            tiempoMaximoDeEspera--;
        }
        if (!Datos_coo.isDone)
        {
            errorManager(3, path, current_category, ico_cat_id);
            yield break;
        }
        // The request is already done here, so this yield only resumes on the next frame.
        yield return Datos_coo;

        if (Datos_coo.text == string.Empty)
        {
            errorManager(4, path, current_category, ico_cat_id);
            yield break;
        }
        if (Datos_coo.text == null)
        {
            errorManager(5, path, current_category, ico_cat_id);
            yield break;
        }
        destryAllItemPlaceList();
        List<Locales> categorias_especiales = JsonConsultas.obtenerLocalesDeCategoriaEspecial(Datos_coo.text);

        if (categorias_especiales.Count == 0)
        {
            loaderListMenuItem.SetActive(false);
            loaderListMenu.SetActive(false);
            headItemPlcaeCategory.SetActive(false);
            errorListPanel.SetActive(true);
            Sprite notPlaceDataAvalible = Resources.Load<Sprite>("UI/utils/img_empy_place");
            imgListCategoryErrorType.sprite = notPlaceDataAvalible;
            lblListCategoryErrorType.text = "No hay lugares disponibles. Desliza hacia abajo para refrescar";
            refreshList = false;
        }
        else
        {
            loaderListMenuItem.SetActive(false);
            loaderListMenu.SetActive(false);
            generarObjetosItemCategory(categorias_especiales, current_category, ico_cat_id);
        }
    }

    /// <summary>
    /// Builds the visible rows for one category's places and adds a signboard to any place that has
    /// a scene object but no "&lt;id&gt;_letrero" sign yet. It then stores the rows in
    /// item_group_categories for errorManager to reuse and starts the download of the category
    /// icon.
    /// </summary>
    public void generarObjetosItemCategory(List<Locales> categorias_especiales, string current_category_id, string ico_cat_id)
    {
        // Detaches the previous category's rows without destroying them, so they stay in their own
        // cache entry.
        clearList();
        List<GameObject> itemList = new List<GameObject>();

        for (int i = 0; i < categorias_especiales.Count; i++)
        {
            GameObject placeObject = GameObject.Find(categorias_especiales[i].datos_lugar.place_id);

            if (!Utilities.findOnScene(categorias_especiales[i].datos_lugar.place_id + "_letrero") && placeObject != null)
            {
                GameObject letrero_id_logo_ = Instantiate(prefabBannerColor);

                letrero_id_logo_.transform.SetParent(placeObject.transform.parent);
                letrero_id_logo_.transform.localScale = scale_for_cam_ini;
                letrero_id_logo_.AddComponent<TooltipData>().url_logo = categorias_especiales[i].datos_sucursal.companysubsidiary_image_url;
                letrero_id_logo_.GetComponent<TooltipData>().solicitud_descarga = false;
                // The sign sits a fixed 12.84 local units above its place object, under the same
                // parent.
                letrero_id_logo_.transform.localPosition = new Vector3(placeObject.transform.localPosition.x, placeObject.transform.localPosition.y + 12.84f, placeObject.transform.localPosition.z);

                //letrero
                TextMesh letrero_lbl = letrero_id_logo_.transform.Find("lbl").GetComponent<TextMesh>();
                letrero_lbl.text = categorias_especiales[i].datos_sucursal.companysubsidiary_name + "\n" + categorias_especiales[i].datos_lugar.place_name_id;
                Transform globo = letrero_id_logo_.transform.Find("globo");
                globo.GetComponent<SpriteRenderer>().material.color = roleScene.bannerColor;
                letrero_lbl.color = Utilities.setColorByBackGround(roleScene.bannerColor, letrero_lbl);//WHITE OR BLACK BACKGROUND LABEL

                //logocontainer
                Transform logo_container = letrero_id_logo_.transform.Find("logo_container");
                Transform logo_container_id = logo_container.Find("logo_container_id");

                letrero_lbl.transform.localPosition = Vector3.zero;
                logo_container.localPosition = Vector3.zero;
                globo.position = letrero_lbl.GetComponent<Renderer>().bounds.center;

                // The balloon is stretched to fit the text plus the logo. With text half-width 2,
                // balloon half-width 1 and logo half-width 0.5, dvScalaX = 2/1 + (0.5×4)/(1×2) =
                // 3. With logo half-height 0.5 against balloon half-height 1, the y scale grows by
                // 0.5 × 1.25 = 0.625.
                float dvScalaX = letrero_lbl.GetComponent<Renderer>().bounds.extents.x / globo.GetComponent<SpriteRenderer>().bounds.extents.x + (logo_container.GetComponent<Renderer>().bounds.extents.x * 4) / (globo.GetComponent<SpriteRenderer>().bounds.extents.x * 2);
                float dvScalaY = logo_container.GetComponent<Renderer>().bounds.extents.y / globo.GetComponent<SpriteRenderer>().bounds.extents.y;     //aditor for children text side.    
                globo.localScale = new Vector3(globo.localScale.x * dvScalaX, globo.localScale.y * (dvScalaY + (dvScalaY / 4)), 1);
                globo.localPosition = Vector3.zero;
                // Translate uses the logo's local axes. The logo moves to the balloon's right
                // side, inset by two thirds of its own width and 0.2 along z, and the text then
                // shifts left by 0.7 logo widths so the two sit side by side.
                logo_container.Translate(new Vector3((globo.GetComponent<Renderer>().bounds.size.x / 2) - (logo_container.GetComponent<Renderer>().bounds.size.x / 1.5f), 0, 0.2f));
                letrero_lbl.transform.localPosition = logo_container.localPosition;
                letrero_lbl.transform.Translate(new Vector3(-logo_container.GetComponent<Renderer>().bounds.size.x * 0.7f, 0, 0));

                letrero_id_logo_.tag = "letreros";
                // The "<id>_letrero" name is how showNearTooltip and the check above find this
                // sign.
                letrero_id_logo_.name = categorias_especiales[i].datos_lugar.place_id + "_letrero";
                string tempLogo = categorias_especiales[i].datos_lugar.place_id + "logo";
                // Renamed to "<id>logo" so that dowloadImgPlaceLogo can find this object by name
                // and texture its parent, the logo container.
                logo_container_id.name = tempLogo;//web managment
            }

            //llenar lista visual
            GameObject item_place_category_ = Resources.Load<GameObject>("prefabs/item_place_menu");
            GameObject ins_item_place = Instantiate(item_place_category_);
            Text lbl_descript_item = ins_item_place.transform.Find("lbl_descript_item").GetComponent<Text>();
            lbl_descript_item.text = categorias_especiales[i].datos_sucursal.companysubsidiary_name + " " + categorias_especiales[i].datos_lugar.place_name_id;
            ins_item_place.transform.SetParent(list_place_category.transform);
            ins_item_place.transform.localScale = new Vector3(1, 1, 1);
            Button btn_item_list = ins_item_place.GetComponent<Button>();
            // The values are copied into locals inside the loop body, so each click handler keeps
            // its own place instead of sharing the loop counter.
            string id_especial_place = categorias_especiales[i].datos_lugar.place_id;
            string nombre_objetivo = categorias_especiales[i].datos_sucursal.companysubsidiary_name;

            btn_item_list.onClick.AddListener(() =>
            {
                redireccionarALugarEspecial(id_especial_place, nombre_objetivo);
            });

            itemList.Add(ins_item_place);
        }

        CategoriesGroupItems tempItemGroupItemCurrent = new CategoriesGroupItems();
        tempItemGroupItemCurrent.prf_item = itemList;
        tempItemGroupItemCurrent.id_category = current_category_id;

        StartCoroutine(imagenes.downloadImgEspecialPlaceCategory(ico_cat_id, group_items_icons, ico_estable_list));
        // An existing cache entry for the category is replaced, so errorManager always puts back
        // the latest rows built.
        if (item_group_categories.Exists(listCategoryTemp => listCategoryTemp.id_category == current_category_id))
        {
            item_group_categories[item_group_categories.FindIndex(idexLastCategoryItemList => idexLastCategoryItemList.id_category == current_category_id)] = tempItemGroupItemCurrent;
        }
        else
        {
            item_group_categories.Add(tempItemGroupItemCurrent);
        }

        // Runs at once so the new signboards get the right visibility without waiting for the next
        // frame.
        showNearTooltip();
        refreshList = false;
    }

    /// <summary>
    /// Free-look camera once the walk is paused or finished. With both sensors, the camera takes
    /// the gyro attitude and the fixed rotations turn it into the camera's frame. Otherwise a
    /// one-finger drag pitches around the camera's own x axis and yaws around world y. On a
    /// 2560-high screen each pixel gives 0.2 degrees, so a 50-pixel drag pitches 10 degrees.
    /// </summary>
    private void camara360()
    {
        if (sensorGyro && sensorCompass)
        {
            LookToCamTurn();
            cameraPrincipal.transform.rotation = Input.gyro.attitude;
            cameraPrincipal.transform.Rotate(0, 0, 180, Space.Self);
            cameraPrincipal.transform.Rotate(90, 180, 0, Space.World);
        }
        else
        {
            if (init)
            {
                // Tilts the view 90 degrees on the first call after init is set, so free look
                // starts from a fixed pitch instead of wherever the route camera stopped.
                cameraPrincipal.transform.Rotate(90, 0, 0);
                init = false;
            }
            if (Input.touchCount > 0)
            {
                Vector3 delta = Input.GetTouch(0).deltaPosition;
                cameraPrincipal.transform.Rotate(new Vector3(delta.y * (acuracy_transf_h * 20), 0, 0), Space.Self);
                cameraPrincipal.transform.Rotate(new Vector3(0, -delta.x * (acuracy_transf_w * 20), 0), Space.World);
            }
        }

    }
    /// <summary>
    /// Destroys every object tagged item_category_menu anywhere in the scene. Destroy takes effect
    /// at the end of the frame, so the objects still exist for the rest of this frame.
    /// </summary>
    private void destryAllItemPlaceList()
    {//limpiar la lista de los lugares antes de volve a welences
        GameObject[] prfb_itemPlaceList_temp = GameObject.FindGameObjectsWithTag("item_category_menu");
        if (prfb_itemPlaceList_temp.Length > 0)
        {
            for (int i = 0; i < prfb_itemPlaceList_temp.Length; i++)
            {
                Destroy(prfb_itemPlaceList_temp[i]);
            }
        }
    }
    /// <summary>
    /// Switches the tour to a place picked from a category. If the place object exists, the menus
    /// close, the target and label change, and t_gps_loc moves to the agent's current spot.
    /// reiniciarRecorrido then restarts the route from where the agent stands instead of from the
    /// first start point.
    /// </summary>
    public void redireccionarALugarEspecial(string id_especial_place, string nombre_objetivo)
    {

        if (Utilities.findOnScene(id_especial_place))
        {
            menuOpen = false;
            ui_menu_list.SetActive(false);
            ui_run.SetActive(true);
            blurEffect.SetActive(false);
            nombre_local = nombre_objetivo;
            lbl_direccion.text = nombre_objetivo;
            local = id_especial_place;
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
    /// Loads the category list for the menu with the same 15-poll wait as the place requests. Any
    /// failure ends it without a message, which leaves the menu button hidden.
    /// </summary>
    private IEnumerator obtenerCategoriasEspeciales(string path)
    {
        WWW Datos_coo = new WWW(path);
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            yield break;
        }
        int tiempoMaximoDeEspera = 15;
        while (!Datos_coo.isDone && tiempoMaximoDeEspera > 0)
        {
            yield return new WaitForSeconds(1f);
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
        List<data_categories> categorias_especiales = JsonConsultas.obtenerCategoriasEspeciales(Datos_coo.text);
        loadMenuCategoryItems(categorias_especiales);



    }

    /// <summary>
    /// Builds one grid button per category and starts its icon download. Each button opens that
    /// category with a cleared list. The menu button becomes visible only if at least one category
    /// was returned.
    /// </summary>
    private void loadMenuCategoryItems(List<data_categories> categorias_especiales_)
    {

        for (int i = 0; i < categorias_especiales_.Count; i++)
        {
            /// INSTACIANDO ITEM CATEGORY
            GameObject item_category_menu_ = Resources.Load<GameObject>("prefabs/item_category_menu");
            GameObject ins_item_category = Instantiate(item_category_menu_);
            Text lbl_descript_item = ins_item_category.transform.Find("lbl_descript_item").GetComponent<Text>();
            GameObject ico_item = ins_item_category.transform.Find("ico_item").gameObject;
            ico_item.GetComponent<Image>().sprite = sp_oval_dashed;
            GameObject ico_item_category = ico_item.transform.Find("ico_item_category").gameObject;
            StartCoroutine(imagenes.downloadImgEspecialPlace(categorias_especiales_[i].companycategory_iconografia_id,
            ico_item_category));
            lbl_descript_item.text = categorias_especiales_[i].companycategory_name;

            ins_item_category.transform.SetParent(grid_option_category.transform);
            ins_item_category.transform.localScale = new Vector3(1, 1, 1);
            Button btn_item_list = ins_item_category.GetComponent<Button>();
            // Copied into locals so each click handler keeps the values of its own category.
            string id_category = categorias_especiales_[i].companycategory_id;
            string id_category_ico = categorias_especiales_[i].companycategory_iconografia_id;
            string name_category = categorias_especiales_[i].companycategory_name;
            btn_item_list.onClick.AddListener(() =>
            {
                openMenuList(id_category, id_category_ico, name_category, true);
            });
        }
        if (categorias_especiales_.Count != 0)
        {
            btn_menu.gameObject.SetActive(true);
        }

    }
    /// <summary>
    /// Detaches every child of the list except the first (index 0). Each detach lowers childCount,
    /// so the loop ends. Detached rows are not destroyed; they stay in item_group_categories.
    /// </summary>
    public void clearList()
    {
        while (list_place_category.transform.childCount > 1)
        {
            Transform item = list_place_category.transform.GetChild(1);
            item.SetParent(null);
        }


    }

    /// <summary>
    /// Closes the search panel. Clearing the text fires onValueChanged if there was text, which
    /// moves all items into the search panel and lets paging run again.
    /// setParenToAllItemsSelection(1) then moves them back to the side panel, so this call has to
    /// come after the text is cleared.
    /// </summary>
    private void closeMenuSerchPlace()
    {

        modeSelection = 1;// modo selección de ubicación manual
        viewSerchPlace.SetActive(false);
        inputUserSerchPlace.text = String.Empty;
        setParenToAllItemsSelection(1);//modo selección de ubicación manual
        serchPanelIsOpen = false;
    }
    /// <summary>
    /// Opens a category's place list. It saves the id, icon and name for pull-to-refresh, makes the
    /// header icon transparent until the new icon loads, and starts the request. The category id is
    /// sent Base64-encoded, and the coordinates are formatted with the invariant culture so the
    /// decimal separator is always a point.
    /// </summary>
    private void openMenuList(string id_category, string ico_cat_imagen, string name_category, bool clearListView)
    {
        destryAllItemPlaceList();
        loaderListMenuItem.SetActive(true);
        loaderListMenu.SetActive(true);

        //save current data
        currentDataCategoryOpen.state = true;
        currentDataCategoryOpen.categoryId = id_category;
        currentDataCategoryOpen.categoryIconId = ico_cat_imagen;
        currentDataCategoryOpen.categoryName = name_category;

        string img_category_imagen_id = ManejoDeDatos.stringToBase64(id_category);
        lbl_descript_cat_menu.text = string.Empty + name_category;
        if (clearListView)
        {
            clearList();
        }
        //clean ico current
        ico_estable_list.GetComponent<Image>().color = ManejoDeDatos.setColorTransparency(0, ico_estable_list);
        ico_estable_list.GetComponent<Image>().sprite = null;
        StartCoroutine(obtenerLugaresEspecialesPorCategoria(GenerarPath.pathToEspecialPlacesByCategory(sesion_token, sesion_uid, sesion_big_surface_id, coordenadasOriginales.longitude.ToString(CultureInfo.InvariantCulture), coordenadasOriginales.latitude.ToString(CultureInfo.InvariantCulture), img_category_imagen_id), id_category, ico_cat_imagen));


        ui_menu_list.SetActive(true);
        ui_menu.SetActive(false);
        menuListIsOpen = true;


    }
    /// <summary>
    /// Clears any error state from the list view and returns to the category grid.
    /// </summary>
    private void closeMenuList()
    {
        headItemPlcaeCategory.SetActive(true);
        errorListPanel.SetActive(false);
        imgListCategoryErrorType.sprite = null;
        lblListCategoryErrorType.text = string.Empty;
        ui_menu_list.SetActive(false);
        ui_menu.SetActive(true);
        menuListIsOpen = false;
        menuOpen = false;
    }
    void PausePlay()
    {
        // Resuming restores the speed of the current mode and moves the camera back to the start
        // pose. It also sets init, so the next free-look call re-applies its starting pitch.
        // Pausing only sets the agent's speed to 0 and leaves the agent enabled.
        if (pause)
        {
            nav_navegante.speed = currentSpeed;
            pause = false;
            ico_pause_play.GetComponent<Image>().sprite = sp_pause;
            lbl_pause_play.text = "Detener";
            cameraPrincipal.transform.localPosition = new Vector3(cm_objet_transform.localPosition.x, cm_objet_transform.localPosition.y, cm_objet_transform.localPosition.z);
            cameraPrincipal.transform.localRotation = Quaternion.Euler(cm_objet_transform.localRotation.eulerAngles);
            init = true;
        }
        else
        {
            nav_navegante.speed = 0;
            pause = true;
            ico_pause_play.GetComponent<Image>().sprite = sp_reload;
            lbl_pause_play.text = "Caminar";
        }
    }

    /// <summary>
    /// Checks the page triggers only during manual adjustment, and only for the list on screen: the
    /// search panel if it is open, otherwise the side panel.
    /// </summary>
    void FixedUpdate()
    {
        if (ajusteManualUsuario)
        {
            if (serchPanelIsOpen)
            {
                pullToRefreshSerchPanel();
            }
            else
            {
                pullToRefreshSide();
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Each frame runs in this order: signboards and tooltips, compass and gestures when no
        // menu is open, list refresh, arrow tracking during adjustment, the back key, route
        // following once construido is set, and finally free look when paused or arrived.
        if (datosIniciados)
        {
            LookToCamTurn();
            showNearTooltip();
        }

        // Compass and touch gestures are suspended while a menu is open, so touches on the menu do
        // not move or turn the user.
        if (menuListIsOpen == false && menuOpen == false)
        {
            Compass();

            motionControls();
        }

        if (menuListIsOpen)
        {
            pullToRefresh();
        }


        if (ajusteManualUsuario)
        {
            // Keeps the arrows' agent on the NavMesh while the user drags it, and copies its pose
            // into t_gps_loc so the chosen start point is up to date when adjustment ends.
            if (!obj_flechas_ajuste_usuario.GetComponent<NavMeshAgent>().isOnNavMesh)
            {

                Utilities.moveAgentToNavmesh(obj_flechas_ajuste_usuario.GetComponent<NavMeshAgent>(), "-1", GetComponent<RoleScene>().bigSurfaceArea);
            }

            LookToCamTurn();
            t_gps_loc.localPosition = obj_flechas_ajuste_usuario.transform.localPosition;
            t_gps_loc.localRotation = obj_flechas_ajuste_usuario.transform.localRotation;

        }
        // On Android, the system back button is reported as Escape.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Exit();
        }
        if (construido == true)
        {

            // Brings the agent back onto the NavMesh if it has left it; the check on enabled
            // avoids doing this while the agent is deliberately switched off.
            if (!nav_navegante.isOnNavMesh && nav_navegante.enabled != false)
            {
                Utilities.moveAgentToNavmesh(nav_navegante, "virtualTour", GetComponent<RoleScene>().bigSurfaceArea);
            }

            if (estado_principal_recorrido && nav_navegante.isOnNavMesh)
            {

                rotarLetreros();
                LookToCamTurn();
                if (vistaresuelta == false)
                {
                    // The intro glide moves at 16 units and 16 degrees per second. MoveTowards
                    // lands exactly on the target, so the equality test becomes true on arrival.
                    // The agent then starts moving and the camera gets a fixed pitch.
                    float dvStep = 16f * Time.deltaTime;
                    cameraPrincipal.transform.position = Vector3.MoveTowards(cameraPrincipal.transform.position, cm_objet_transform.position, dvStep);
                    cameraPrincipal.transform.rotation = Quaternion.RotateTowards(cameraPrincipal.transform.rotation, cm_objet_transform.rotation, dvStep);
                    if (cameraPrincipal.transform.position == cm_objet_transform.position)
                    {
                        nav_navegante.isStopped = false;
                        cameraFinish = true;
                        cameraPrincipal.transform.localRotation = Quaternion.Euler(33.22f, 0f, 0f);//after de animation set fix position for the rotation : value fixed by fisical test
                        vistaresuelta = true;
                    }
                }

                // The route line is redrawn and the destination set again on every frame.
                // AsignarObjetivo therefore also re-evaluates the avatar from the NavMesh area
                // under the agent.
                obtenerVectoresDeCamino();
                AsignarObjetivo(objetivo_actual.position);

                // Arrival means within 0.5 units of the destination. In a Chiva trip each arrival
                // moves to the next stage, with a new target, speed and spoken message.
                if (pathComplete() && pathComplete())
                {
                    if (havePendingObjetive)
                    {
                        switch (stateChiveTravel)
                        {
                            case 0:
                                stateChiveTravel = 1;
                                objetivo_actual = est2.transform;//punto destino objetivo
                                isLeaveStation = true;
                                currentSpeed = 4f;
                                nav_navegante.speed = currentSpeed;
                                sceneController.textToSpeech("Ahora te irás en la chiva hasta tu destino");
                                break;
                            case 1:
                                stateChiveTravel = 2;
                                objetivo_actual = objetiveAbsolute.transform;
                                isLeaveStation = false;
                                currentSpeed = 0.8f;
                                nav_navegante.speed = currentSpeed;
                                sceneController.textToSpeech("Debes seguir tu recorrido a pie.");
                                break;
                            case 2:
                                havePendingObjetive = false;
                                sceneController.textToSpeech("Has llegado a tu destino.");
                                break;
                        }
                    }
                    else
                    {
                        // With no Chiva stage left, a queued session loads the next tour once the
                        // intro glide has finished; launchState keeps this to one call.
                        if (cameraFinish)
                        {//queue mode
                            if (sesion_queue)
                            {//if is queue process next travel
                                if (!launchState)
                                {//prevent multiples call from other frame

                                    launchScene(false);
                                }

                            }
                        }
                    }
                }


            }
        }
        else if (datosIniciados && !ajusteManualUsuario)
        {
            // Before the route is built, the agent simply follows the GPS anchor.
            nav_navegante.transform.position = new Vector3(t_gps_loc.position.x, t_gps_loc.position.y, t_gps_loc.position.z);
        }
        // When paused, or when arrived with nothing pending, after the intro glide ends, the
        // avatars are hidden and the camera moves to the walker's position. Since user_nav is then
        // inactive, this handover runs once, and the following frames only run free look.
        if (pause || (pathComplete() && (!havePendingObjetive)))
        {

            if (cameraFinish == true)
            {
                if (user_nav.gameObject.activeInHierarchy)
                {
                    user_nav.gameObject.SetActive(false);
                    //transform planes with trace
                    userChiva.gameObject.SetActive(false);
                    userCar.gameObject.SetActive(false);
                    cameraPrincipal.transform.position = new Vector3(user_nav.position.x, user_nav.position.y, user_nav.position.z);
                    cameraPrincipal.transform.localRotation = Quaternion.Euler(user_nav.localRotation.eulerAngles);
                }

                if (menuListIsOpen == false && menuOpen == false)
                {
                    camara360();
                }

            }

        }
    }

    public void Direccionar(string _id_obj)
    {
        // Picks the nearer of a place's two possible entrances: the object named by the id and an
        // optional one named "<id>_2". If the second one is missing, the lookup throws and the
        // empty catch leaves it null. With distances 4 and 9 the first wins; on a tie the second
        // is chosen because the test is strict.
        Transform local_nearest;
        Transform _t_local_1 = GameObject.Find("" + _id_obj).GetComponent<Transform>();
        Transform _t_local_2 = null;
        try
        {
            _t_local_2 = GameObject.Find("" + _id_obj + "_2").GetComponent<Transform>();
        }
        catch
        {
        }
        if (_t_local_1 != null && _t_local_2 != null)
        {
            Vector3 dist_1 = _t_local_1.position - nav_navegante.transform.position;
            Vector3 dist_2 = _t_local_2.position - nav_navegante.transform.position;
            float dist1 = dist_1.magnitude;
            float dist2 = dist_2.magnitude;
            if (dist1 < dist2)
            {
                local_nearest = _t_local_1;
            }
            else
            {
                local_nearest = _t_local_2;
            }
        }
        else if (_t_local_1 == null && _t_local_2 != null)
        {
            local_nearest = _t_local_2;
        }
        else if (_t_local_2 == null && _t_local_1 != null)
        {
            local_nearest = _t_local_1;
        }
        else
        {
            local_nearest = _t_local_1;
        }

        if (local_nearest != null)
        {
            objetivo_actual = local_nearest;
        }
        else
        {
            objetivo_actual = null;
        }
    }
    //trigger biew type travel
    //avatarIdentifier  0 is foot user,1 is car
    private void setUserAvatar(int avatarIdentifier)
    {

        // Sets the avatar, speed and NavMesh area costs for the mode. NavMesh.SetAreaCost is
        // global, so these costs apply to every agent. Mode 0 always walks. Mode 1 makes
        // virtualTour cheap (1) against level1 (5) and shows the car at speed 6 on virtualTour, or
        // the walker at 0.8. Mode 2 shows the walker before leaving the station and the Chiva
        // after it. The method does nothing while paused.
        if (!pause)
        {
            switch (typeMovilTour)
            {
                case 0://foot user
                    user_nav.gameObject.SetActive(true);
                    userCar.gameObject.SetActive(false);
                    userChiva.gameObject.SetActive(false);
                    if (!pause)
                    {
                        currentSpeed = 0.8f;
                        nav_navegante.speed = currentSpeed;
                    }
                    // Equal costs of 3 mean walking does not prefer either area.
                    NavMesh.SetAreaCost(NavMesh.GetAreaFromName("virtualTour"), 3);
                    NavMesh.SetAreaCost(NavMesh.GetAreaFromName("level1"), 3);
                    break;
                case 1://automatic user
                    NavMesh.SetAreaCost(NavMesh.GetAreaFromName("virtualTour"), 1);
                    NavMesh.SetAreaCost(NavMesh.GetAreaFromName("level1"), 5);
                    switch (avatarIdentifier)
                    {
                        case 0:
                            enabledCompass = true;
                            user_nav.gameObject.SetActive(true);
                            userCar.gameObject.SetActive(false);
                            userChiva.gameObject.SetActive(false);
                            if (!pause)
                            {
                                currentSpeed = 0.8f;
                                nav_navegante.speed = currentSpeed;
                            }


                            break;
                        case 1:
                            enabledCompass = false;
                            user_nav.gameObject.SetActive(false);
                            userCar.gameObject.SetActive(true);
                            userChiva.gameObject.SetActive(false);
                            if (!pause)
                            {
                                currentSpeed = 6f;
                                nav_navegante.speed = currentSpeed;
                            }
                            break;
                    }
                    break;

                case 2:
                    if (!isLeaveStation)
                    {
                        NavMesh.SetAreaCost(NavMesh.GetAreaFromName("virtualTour"), 1);
                        NavMesh.SetAreaCost(NavMesh.GetAreaFromName("level1"), 1);
                        if (!pause)
                        {
                            currentSpeed = 0.8f;
                            nav_navegante.speed = currentSpeed;
                        }
                        enabledCompass = true;
                        user_nav.gameObject.SetActive(true);
                        userCar.gameObject.SetActive(false);
                        userChiva.gameObject.SetActive(false);

                    }
                    else
                    {
                        // The Chiva's speed is not set here; it comes from the stage switch in
                        // Update, which sets 4.
                        NavMesh.SetAreaCost(NavMesh.GetAreaFromName("virtualTour"), 1);
                        NavMesh.SetAreaCost(NavMesh.GetAreaFromName("level1"), 4);
                        enabledCompass = false;
                        user_nav.gameObject.SetActive(false);
                        userCar.gameObject.SetActive(false);
                        userChiva.gameObject.SetActive(true);

                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Sets the destination and then finds the nearest NavMesh point within 100 units of the agent.
    /// That point's area mask is compared with the single bit of each named area; an area at index
    /// 3 has mask 8. virtualTour selects the car avatar and level1 the walker. A point in neither
    /// area, or a failed sample, leaves the avatar unchanged.
    /// </summary>
    private void AsignarObjetivo(Vector3 _obj)
    {
        nav_navegante.SetDestination(_obj);
        NavMeshHit navMeshHit;
        NavMesh.SamplePosition(nav_navegante.transform.position, out navMeshHit, 100, NavMesh.AllAreas);
        int walkableMask = navMeshHit.mask;
        if (walkableMask == 1 << NavMesh.GetAreaFromName("virtualTour"))
        {//car
            setUserAvatar(1);//set car

        }
        else if (walkableMask == 1 << NavMesh.GetAreaFromName("level1"))
        {//city map
            setUserAvatar(0);//set person
        }

    }

    /// <summary>
    /// Draws the route from point objects. The LineRenderer is created on first use, with the
    /// shared material, 0.3 width and local space to match the points' localPosition under
    /// linerender. The two checkpoint markers are rebuilt at the first and last point. Finally
    /// every puntos_linea object is destroyed, since the line already holds copies of their
    /// positions.
    /// </summary>
    private void DibujarCamino(GameObject[] puntosL)
    {
        LineRenderer line = linerender.GetComponent<LineRenderer>();
        if (line == null)
        {
            line = linerender.AddComponent<LineRenderer>();
            line.material = mat_linea;
            line.SetWidth(.3f, .3f);
            line.useWorldSpace = false;
        }
        line.SetVertexCount(puntosL.Length);
        for (int i = 0; i < puntosL.Length; i++)
        {
            line.SetPosition(i, puntosL[i].transform.localPosition);
        }
        GameObject chp_1 = GameObject.Find("chp_1");
        GameObject chp_2 = GameObject.Find("chp_2");
        if (chp_1 != null || chp_2 != null)
        {
            Destroy(chp_1);
            Destroy(chp_2);
        }
        GameObject chp_1_ = Instantiate(prefab_checkPoint);
        GameObject chp_2_ = Instantiate(prefab_checkPoint);
        chp_1_.name = "chp_1";
        chp_2_.name = "chp_2";
        // Collected before the new checkpoints are made; it includes the points just passed in,
        // which are destroyed after their positions are copied.
        GameObject[] puntosl__ = GameObject.FindGameObjectsWithTag("puntos_linea");
        chp_1_.transform.SetParent(linerender.transform, false);
        chp_2_.transform.SetParent(linerender.transform, false);
        chp_1_.transform.localScale = new Vector3(.02f, .02f, .02f);
        chp_2_.transform.localScale = new Vector3(.02f, .02f, .02f);
        // The checkpoints are placed at the first and last points of the path.
        chp_1_.transform.localPosition = puntosL[0].transform.localPosition;
        chp_2_.transform.localPosition = puntosL[puntosL.Length - 1].transform.localPosition;

        if (puntosl__.Length > 0)
        {
            for (int i = 0; i < puntosl__.Length; i++)
            {
                Destroy(puntosl__[i]);
            }
        }
    }
    /// <summary>
    /// Converts the agent's current path into point objects under linerender. SetParent keeps world
    /// position, so their localPosition is relative to linerender. A path with 3 or more corners is
    /// drawn as is. With fewer corners, any existing line is first collapsed to zero length and
    /// then a straight two-point line from the agent to the target is drawn.
    /// </summary>
    public void obtenerVectoresDeCamino()
    {
        if (nav_navegante.path.corners.Length >= 3)
        {
            coordLineasObj = new GameObject[nav_navegante.path.corners.Length];
            ruta_coord = new Vector3[nav_navegante.path.corners.Length];
            for (int i = 0; i < nav_navegante.path.corners.Length; i++)
            {
                ruta_coord[i] = nav_navegante.path.corners[i];
                coordLineasObj[i] = new GameObject();
                coordLineasObj[i].transform.position = ruta_coord[i];
                coordLineasObj[i].transform.SetParent(linerender.transform);
                coordLineasObj[i].tag = "puntos_linea";
            }
            DibujarCamino(coordLineasObj);
            lineCoordListo = true;
        }
        else
        {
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
    /// <summary>
    /// Drops the references only; DibujarCamino has already destroyed the point objects.
    /// </summary>
    public void FlushLineCoord()
    {
        ruta_coord = null;
        coordLineasObj = null;
    }
    private void reiniciarRecorrido()
    {
        // Restarts the route from t_gps_loc. The agent is disabled while it is moved, because an
        // enabled NavMeshAgent would not accept the new position. The camera returns to the start
        // pose and the target is chosen again before the agent is re-enabled and snapped onto the
        // NavMesh. In Chiva mode the stations are planned again from the new position.
        Time.timeScale = 1;
        estado_principal_recorrido = false;
        nav_navegante.enabled = false;
        // Only x and z come from the anchor; the agent keeps its own height.
        nav_navegante.transform.position = new Vector3(t_gps_loc.position.x, nav_navegante.transform.position.y, t_gps_loc.position.z);
        cameraPrincipal.transform.position = cm_objet_transform.position;
        cameraPrincipal.transform.rotation = cm_objet_transform.rotation;
        Direccionar(local);
        estado_principal_recorrido = true;
        nav_navegante.enabled = true;
        if (!nav_navegante.isOnNavMesh)
        {
            Utilities.moveAgentToNavmesh(nav_navegante, "virtualTour", GetComponent<RoleScene>().bigSurfaceArea);
        }

        lineCoordListo = false;
        FlushLineCoord();
        if (pause)
        {
            PausePlay();
        }

        if (typeMovilTour == 2)
        {
            stateChiveTravel = 0;
            isLeaveStation = false;
            havePendingObjetive = true;
            est1 = getNearStationOfUser(nav_navegante.gameObject, est1);
            est2 = getNearStationOfFinalObjetive(objetivo_actual.gameObject, est2);
            objetiveAbsolute = objetivo_actual.gameObject;
            objetivo_actual = est1.transform;
        }

    }
    /// <summary>
    /// Creates up to two signboards for each place: one for the object named by the id and one for
    /// "&lt;id&gt;_2", named "&lt;id&gt;_letrero" and "&lt;id&gt;_2_letrero". Their logo holders
    /// are named "&lt;id&gt;logo" and "&lt;id&gt;_2logo". The layout math matches
    /// generarObjetosItemCategory.
    /// </summary>
    public void UbicarLetreros(List<Locales> locales_incializacion_)
    {
        for (int i = 0; i < locales_incializacion_.Count; i++)
        {
            GameObject placeObject = GameObject.Find(locales_incializacion_[i].datos_lugar.place_id);
            GameObject secondPlaceObject = GameObject.Find(locales_incializacion_[i].datos_lugar.place_id + "_2");
            if (placeObject != null)
            {
                GameObject letrero_id_logo_ = Instantiate(prefabBannerColor);
                letrero_id_logo_.transform.SetParent(placeObject.transform.parent);
                // The scale is the component-wise difference; with ini 3 and run 1 the sign starts
                // at 2. escalarLetreros overwrites it when adjustment ends and on each pinch.
                letrero_id_logo_.transform.localScale = scale_for_cam_ini - scale_for_cam_run;
                letrero_id_logo_.AddComponent<TooltipData>().url_logo = locales_incializacion_[i].datos_sucursal.companysubsidiary_image_url;
                letrero_id_logo_.GetComponent<TooltipData>().solicitud_descarga = false;
                letrero_id_logo_.transform.localPosition = new Vector3(placeObject.transform.localPosition.x, placeObject.transform.localPosition.y + 12.84f, placeObject.transform.localPosition.z);
                //letrero
                TextMesh letrero_lbl = letrero_id_logo_.transform.Find("lbl").GetComponent<TextMesh>();

                letrero_lbl.text = locales_incializacion_[i].datos_sucursal.companysubsidiary_name + "\n" + locales_incializacion_[i].datos_lugar.place_name_id;


                Transform globo = letrero_id_logo_.transform.Find("globo");
                globo.GetComponent<SpriteRenderer>().material.color = roleScene.bannerColor;
                letrero_lbl.color = Utilities.setColorByBackGround(roleScene.bannerColor, letrero_lbl);
                //logocontainer
                Transform logo_container = letrero_id_logo_.transform.Find("logo_container");
                Transform logo_container_id = logo_container.Find("logo_container_id");


                letrero_lbl.transform.localPosition = Vector3.zero;
                logo_container.localPosition = Vector3.zero;
                globo.position = letrero_lbl.GetComponent<Renderer>().bounds.center;

                float dvScalaX = letrero_lbl.GetComponent<Renderer>().bounds.extents.x / globo.GetComponent<SpriteRenderer>().bounds.extents.x + (logo_container.GetComponent<Renderer>().bounds.extents.x * 4) / (globo.GetComponent<SpriteRenderer>().bounds.extents.x * 2);
                float dvScalaY = logo_container.GetComponent<Renderer>().bounds.extents.y / globo.GetComponent<SpriteRenderer>().bounds.extents.y;     //aditor for children text side.    
                globo.localScale = new Vector3(globo.localScale.x * dvScalaX, globo.localScale.y * (dvScalaY + (dvScalaY / 4)), 1);

                globo.localPosition = Vector3.zero;
                logo_container.Translate(new Vector3((globo.GetComponent<Renderer>().bounds.size.x / 2) - (logo_container.GetComponent<Renderer>().bounds.size.x / 1.5f), 0, 0.2f));
                letrero_lbl.transform.localPosition = logo_container.localPosition;
                letrero_lbl.transform.Translate(new Vector3(-logo_container.GetComponent<Renderer>().bounds.size.x * 0.7f, 0, 0));

                letrero_id_logo_.tag = "letreros";
                letrero_id_logo_.name = locales_incializacion_[i].datos_lugar.place_id + "_letrero";
                string tempLogo = locales_incializacion_[i].datos_lugar.place_id + "logo";
                logo_container_id.name = tempLogo;//web managment
            }
            if (secondPlaceObject != null)
            {
                GameObject letrero_id_logo_2 = Instantiate(prefabBannerColor);
                letrero_id_logo_2.transform.SetParent(secondPlaceObject.transform.parent);
                letrero_id_logo_2.transform.localScale = scale_for_cam_ini;
                letrero_id_logo_2.AddComponent<TooltipData>().url_logo = locales_incializacion_[i].datos_sucursal.companysubsidiary_image_url;
                letrero_id_logo_2.GetComponent<TooltipData>().solicitud_descarga = false;
                letrero_id_logo_2.transform.localPosition = new Vector3(secondPlaceObject.transform.localPosition.x, secondPlaceObject.transform.localPosition.y + 12.84f, secondPlaceObject.transform.localPosition.z);
                //letrero
                TextMesh letrero_lbl = letrero_id_logo_2.transform.Find("lbl").GetComponent<TextMesh>();
                letrero_lbl.text = locales_incializacion_[i].datos_sucursal.companysubsidiary_name + "\n" + locales_incializacion_[i].datos_lugar.place_name_id;
                Transform globo = letrero_id_logo_2.transform.Find("globo");
                globo.GetComponent<SpriteRenderer>().material.color = roleScene.bannerColor;
                letrero_lbl.color = Utilities.setColorByBackGround(roleScene.bannerColor, letrero_lbl);
                //logocontainer
                Transform logo_container = letrero_id_logo_2.transform.Find("logo_container");
                Transform logo_container_id = logo_container.Find("logo_container_id");


                letrero_lbl.transform.localPosition = Vector3.zero;
                logo_container.localPosition = Vector3.zero;
                globo.position = letrero_lbl.GetComponent<Renderer>().bounds.center;

                float dvScalaX = letrero_lbl.GetComponent<Renderer>().bounds.extents.x / globo.GetComponent<SpriteRenderer>().bounds.extents.x + (logo_container.GetComponent<Renderer>().bounds.extents.x * 4) / (globo.GetComponent<SpriteRenderer>().bounds.extents.x * 2);
                float dvScalaY = logo_container.GetComponent<Renderer>().bounds.extents.y / globo.GetComponent<SpriteRenderer>().bounds.extents.y;     //aditor for children text side.    
                globo.localScale = new Vector3(globo.localScale.x * dvScalaX, globo.localScale.y * (dvScalaY + (dvScalaY / 4)), 1);

                globo.localPosition = Vector3.zero;
                logo_container.Translate(new Vector3((globo.GetComponent<Renderer>().bounds.size.x / 2) - (logo_container.GetComponent<Renderer>().bounds.size.x / 1.5f), 0, 0.2f));
                letrero_lbl.transform.localPosition = logo_container.localPosition;
                letrero_lbl.transform.Translate(new Vector3(-logo_container.GetComponent<Renderer>().bounds.size.x * 0.7f, 0, 0));

                letrero_id_logo_2.tag = "letreros";
                letrero_id_logo_2.name = locales_incializacion_[i].datos_lugar.place_id + "_2_letrero";
                string tempLogo_2 = locales_incializacion_[i].datos_lugar.place_id + "_2logo";
                logo_container_id.name = tempLogo_2;//web managment
            }

        }
    }

    /// <summary>
    /// Downloads an image into a texture. LoadImageIntoTexture replaces the 1×1 placeholder's size
    /// and format. It then sets that texture on the renderer of the parent of the object named by
    /// the id, which is the logo container when the id is a "&lt;id&gt;logo" name.
    /// </summary>
    public IEnumerator dowloadImgPlaceLogo(string _id_logo_letrero, string _id_logo_url)
    {//obtener la imagen para decorar la categoria especial
        Texture2D texture = new Texture2D(1, 1, TextureFormat.DXT1, false);
        WWW www = new WWW(_id_logo_url);
        yield return www;
        www.LoadImageIntoTexture(texture);
        Transform current_logo_conteiner = GameObject.Find("" + _id_logo_letrero).transform.parent;
        Transform current_logo_conteiner_2 = GameObject.Find("" + _id_logo_letrero).transform.parent;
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
    /// Turns off the balloon, text and logo renderers of every signboard; showNearTooltip later
    /// turns on the ones close to the user.
    /// </summary>
    public void OcultarLetreroFP()
    {

        GameObject[] letreros = GameObject.FindGameObjectsWithTag("letreros");
        if (letreros.Length != 0)
        {
            for (int i = 0; i < letreros.Length; i++)
            {
                Transform globo = letreros[i].transform.Find("globo");
                Transform lbl = letreros[i].transform.Find("lbl");
                Transform logo_container = letreros[i].transform.Find("logo_container");
                globo.GetComponent<SpriteRenderer>().enabled = false;
                lbl.GetComponent<MeshRenderer>().enabled = false;
                logo_container.GetComponent<MeshRenderer>().enabled = false;
            }
        }
    }
    private void LookToCamTurn()
    {
        // Only signs whose first child MeshRenderer is visible to some camera are turned to face
        // the main camera, so signs off screen are skipped.
        GameObject[] letreros = GameObject.FindGameObjectsWithTag("letreros");
        if (letreros.Length != 0)
        {
            int visible = 0;
            for (int i = 0; i < letreros.Length; i++)
            {

                if (letreros[i].GetComponentInChildren<MeshRenderer>().isVisible)
                {
                    visible++;
                    letreros[i].transform.LookAt(cameraPrincipal.transform.position);
                }

            }
        }
    }
    public void Exit()
    {
        // Restores the time scale, saves RoleScene's cache and hands control back to the Android
        // activity through a static Java call. AndroidJavaClass needs an Android runtime.
        Time.timeScale = 1;
        bnt_back_for_error.onClick.RemoveAllListeners();
        roleScene.saveDataInCache();
        Debug.LogError("saved data in cache");
        AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        var playerActivityClass = new AndroidJavaClass("com.lantedex.unity.UnityPlayerActivity");
        playerActivityClass.CallStatic("ReturnToMainActivity", activity);
    }
    //ROTATE AND SCALA LETREROS
    private void rotarLetreros()
    {
        // Gives the text and balloon a fixed 180-degree local yaw. After LookToCamTurn points the
        // parent's forward axis at the camera, their front faces the camera rather than being
        // shown mirrored. Update calls this before LookToCamTurn.
        GameObject[] letreros = GameObject.FindGameObjectsWithTag("letreros");
        if (letreros.Length != 0)
        {
            for (int i = 0; i < letreros.Length; i++)
            {
                Transform lbl = letreros[i].transform.Find("lbl");
                Transform globo = letreros[i].transform.Find("globo");
                lbl.localRotation = Quaternion.Euler(new Vector3(0, -180, 0));
                globo.localRotation = Quaternion.Euler(new Vector3(0, -180, 0));
            }
        }
    }

    private void escalarLetreros(Vector3 new_scale)
    {
        // Applies one uniform scale to every signboard; motionControls passes values between
        // scale_for_cam_run and scale_for_cam_ini.
        GameObject[] letreros = GameObject.FindGameObjectsWithTag("letreros");
        if (letreros.Length != 0)
        {
            for (int i = 0; i < letreros.Length; i++)
            {
                letreros[i].transform.localScale = new_scale;
            }
        }
    }
    private bool pathComplete()
    {
        // Counts the path as complete within 0.5 units of the destination; for example 0.4 gives
        // true and 0.6 gives false.
        float distance = Vector3.Distance(nav_navegante.destination, nav_navegante.transform.position);

        if (distance >= 0 && distance <= 0.5f)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    //rotacion de flecha segun gpss
    private void Compass()
    {
        //ajuste manual
        if (ajusteManualUsuario)
        {

            // Turns the user by heading. During adjustment, with both sensors, compass_reference
            // eases toward magnetic heading + 90 degrees of yaw (a heading of 0 gives 90), and the
            // arrows ease toward it. Outside adjustment, and only when enabledCompass is set, the
            // agent follows the same way. Without sensors a one-finger drag turns the agent
            // instead: 100 pixels on a 1440-wide screen add 7 degrees. Lifting the finger resets
            // the drag.
            if (sensorCompass && sensorGyro)
            {
                compass_reference.transform.rotation = Quaternion.Slerp(compass_reference.transform.rotation, Quaternion.Euler(0, Input.compass.magneticHeading + 90, 0), 3.0f * Time.deltaTime);
                if (compass_reference.transform.rotation != obj_flechas_ajuste_usuario.transform.rotation)
                {
                    obj_flechas_ajuste_usuario.transform.rotation = Quaternion.Slerp(obj_flechas_ajuste_usuario.transform.rotation, compass_reference.transform.rotation, 3.0f * Time.deltaTime);
                }
            }
        }
        else
        {
            //recorrido completo
            if (enabledCompass)
            {
                if (sensorCompass && sensorGyro)
                {
                    compass_reference.transform.rotation = Quaternion.Slerp(compass_reference.transform.rotation, Quaternion.Euler(0, Input.compass.magneticHeading + 90, 0), 3.0f * Time.deltaTime);
                    if (compass_reference.transform.rotation != nav_navegante.transform.rotation)
                    {
                        nav_navegante.transform.rotation = Quaternion.Slerp(nav_navegante.transform.rotation, compass_reference.transform.rotation, 3.0f * Time.deltaTime);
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
                        // The yaw is measured from the heading at touch start, not added to each
                        // frame, so the rotation follows the total drag distance.
                        nav_navegante.transform.rotation = Quaternion.Euler(nav_navegante.transform.rotation.eulerAngles.x, startPositionNavegant.y + (actualPosition.x) * (acuracy_transf_w * 7), nav_navegante.transform.rotation.eulerAngles.z);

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
    }

    //gestures
    private float rotGestureWidth = 20.0f;
    /// <summary>
    /// Rotation needs the two fingers more than 20 pixels apart at the start (compared as squared
    /// lengths), and an angle change above 3 degrees before it turns anything.
    /// </summary>
    private float rotAngleMinimum = 3.0f;
    private Vector2 startPosition = new Vector2(0, 0);
    private Vector2 actualPosition = new Vector2(0, 0);
    private Vector3 startPositionNavegant = new Vector3(0, 0, 0);

    Vector3 initialRotationEuler = Vector3.zero;
    Vector2 startVector = new Vector2();


    /// <summary>
    /// Touch control of the arrows and camera, ignored when the first finger is over UI. One finger
    /// pans the arrows in their own local axes; while adjusting, the agent is nested under them and
    /// follows. Two fingers rotate the arrows and slide the camera along the cm_objet_transform →
    /// _2 → _3 path, re-pitching it and rescaling the signboards.
    /// </summary>
    void motionControls()
    {
        if (Input.touchCount > 0)
        {
            if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
            { }
            else
            {
                switch (Input.touchCount)
                {
                    // one touch to move from here on *************************************************
                    case 1:
                        //reset rotation values
                        initialRotationEuler = Vector3.zero;
                        rotatingGesture = false;
                        //code to handle move on grids surfaces
                        Vector3 delta = Input.GetTouch(0).deltaPosition;
                        // One tenth of the screen width is one unit of drag. On a 1080-wide screen
                        // a 54-pixel horizontal drag gives y = 0.5 and inchMovementY = 25. With
                        // factorIncreaseMoveByZoom 6 and zoomDif 50, another 6 × 0.5 × 0.5 = 1.5
                        // is added, and the total 26.5 is scaled by deltaTime. The signs reverse
                        // the drag direction.
                        float dpiFactor = Screen.width * .1f; //20 pixels 1/10 in inch
                        float x = -delta.y / dpiFactor;
                        float y = -delta.x / dpiFactor;
                        ///meters for inch
                        float inchMovementX = (50 * x);
                        float inchMovementY = (50 * y);                //diameter of panel universe
                        float distanceMoveCenterCamZoom = (factorIncreaseMoveByZoom * (zoomDif / 100) * y);
                        float distanceMoveLeftCamZoom = (factorIncreaseMoveByZoom * (zoomDif / 100) * x);

                        // A finger that is held still moves nothing, even if deltaPosition is not
                        // exactly zero.
                        if (Input.GetTouch(0).phase == TouchPhase.Stationary)
                        {
                            inchMovementX = 0;
                            inchMovementY = 0;
                            distanceMoveLeftCamZoom = 0;
                            distanceMoveCenterCamZoom = 0;
                        }

                        obj_flechas_ajuste_usuario.transform.Translate(Time.deltaTime * (inchMovementY + distanceMoveCenterCamZoom), 0, Time.deltaTime * (inchMovementX + distanceMoveLeftCamZoom), Space.Self);
                        break;

                    // two touch rotate and zoom ==================================================================================================================================
                    case 2:
                        if (Input.GetTouch(1).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Stationary)
                        {
                            // The first frame records the vector between the fingers and the
                            // arrows' rotation. Later frames set the yaw to that start rotation
                            // plus or minus the angle between the start and current vectors, with
                            // the sign taken from the cross product's z. The rotation is set
                            // absolutely, not added each frame, so a 30-degree turn gives start
                            // yaw ± 30.
                            if (!rotatingGesture)
                            {
                                startVector = Input.GetTouch(1).position - Input.GetTouch(0).position;
                                rotatingGesture = startVector.sqrMagnitude > rotGestureWidth * rotGestureWidth;
                                initialRotationEuler = obj_flechas_ajuste_usuario.transform.rotation.eulerAngles;
                            }
                            else
                            {
                                Vector2 currentVector = Input.GetTouch(1).position - Input.GetTouch(0).position;
                                float angleOffset = Vector2.Angle(startVector, currentVector);
                                Vector3 crossVector = Vector3.Cross(startVector, currentVector);
                                if (angleOffset > rotAngleMinimum)
                                {
                                    if (crossVector.z > 0)
                                    {
                                        obj_flechas_ajuste_usuario.transform.rotation = Quaternion.Euler(new Vector3(initialRotationEuler.x, initialRotationEuler.y + angleOffset, initialRotationEuler.z));
                                    }
                                    else if (crossVector.z < 0)
                                    {
                                        obj_flechas_ajuste_usuario.transform.rotation = Quaternion.Euler(new Vector3(initialRotationEuler.x, initialRotationEuler.y - angleOffset, initialRotationEuler.z));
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
                        float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
                        float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;
                        float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;
                        // Pinching the fingers closer gives a positive diff. On a 1000-wide
                        // screen, 20 pixels closer is a 6% step, so the camera moves 6% of
                        // totalDistanceRoute. Spreading gives a negative step.
                        float percentZoomStep = deltaMagnitudeDiff * 3 * 100 / Screen.width;
                        float zoomStep = totalDistanceRoute * (percentZoomStep / 100);
                        Vector3 camPosition = cameraPrincipal.transform.position;
                        float distanceCamToStart = Vector3.Distance(camPosition, cm_objet_transform.position);
                        float firstSegment = Vector3.Distance(cm_objet_transform.position, cm_objet_transform_2.position);
                        float totalSegments = firstSegment + Vector3.Distance(cm_objet_transform_2.position, cm_objet_transform_3.position);
                        float travelledDistance = 0;
                        // The camera is on the first segment while it is no farther from the start
                        // than that segment's length. Its pitch is interpolated between the two
                        // markers' x angles by how far along the segment it is.
                        if (distanceCamToStart <= firstSegment)
                        {
                            float segmentLength = Vector3.Distance(cm_objet_transform.position, cm_objet_transform_2.position);
                            float distanceOnSegment = Vector3.Distance(cm_objet_transform.position, camPosition);
                            travelledDistance = distanceOnSegment;
                            float percentOnSegment = distanceOnSegment * 100 / segmentLength;
                            float rotationRange = cm_objet_transform_2.localRotation.eulerAngles.x - cm_objet_transform.localRotation.eulerAngles.x;
                            float rotationStep = rotationRange * percentOnSegment / 100;
                            float rotationBase = cm_objet_transform.localRotation.eulerAngles.x;
                            float rotationX = rotationStep + rotationBase;
                            cameraPrincipal.transform.localRotation = Quaternion.Euler(new Vector3(rotationX, 0, 0));
                            // zoomStep is negative here, so subtracting it moves the camera toward
                            // cm_objet_transform; it stops once within 1 unit. A positive step
                            // moves it toward cm_objet_transform_2.
                            if (deltaMagnitudeDiff < 0)
                            {
                                if (Vector3.Distance(cm_objet_transform.position, camPosition) >= 1)
                                {
                                    Vector3 direction = (cm_objet_transform.localPosition - cameraPrincipal.transform.localPosition).normalized;
                                    cameraPrincipal.transform.localPosition -= direction * zoomStep;
                                }
                            }
                            else
                            {
                                Vector3 direction = (cm_objet_transform_2.localPosition - cameraPrincipal.transform.localPosition).normalized;
                                cameraPrincipal.transform.localPosition += direction * zoomStep;
                            }
                        }
                        else
                        {
                            float segmentLength = Vector3.Distance(cm_objet_transform_3.position, cm_objet_transform_2.position);
                            float distanceOnSegment = Vector3.Distance(cm_objet_transform_2.position, camPosition);
                            travelledDistance = firstSegment + distanceOnSegment;
                            float percentOnSegment = distanceOnSegment * 100 / segmentLength;
                            float rotationRange = cm_objet_transform_3.localRotation.eulerAngles.x - cm_objet_transform_2.localRotation.eulerAngles.x;
                            float rotationStep = rotationRange * percentOnSegment / 100;
                            float rotationBase = cm_objet_transform_2.localRotation.eulerAngles.x;
                            float rotationX = rotationStep + rotationBase;
                            cameraPrincipal.transform.localRotation = Quaternion.Euler(new Vector3(rotationX, 0, 0));
                            // On the second segment a spread (negative step) moves the camera back
                            // toward cm_objet_transform_2. A pinch moves it toward
                            // cm_objet_transform_3 until within 1 unit of it.
                            if (deltaMagnitudeDiff < 0)
                            {
                                Vector3 direction = (cm_objet_transform_2.localPosition - cameraPrincipal.transform.localPosition).normalized;
                                cameraPrincipal.transform.localPosition -= direction * zoomStep;
                            }
                            else if (Vector3.Distance(cm_objet_transform_3.position, camPosition) >= 1)
                            {
                                Vector3 direction = (cm_objet_transform_3.localPosition - cameraPrincipal.transform.localPosition).normalized;
                                cameraPrincipal.transform.localPosition += direction * zoomStep;
                            }
                        }
                        // zoomDif is the camera's position along the whole path as a percentage.
                        // With total 40 and 10 travelled it is 25; with ini 3 and run 1 the signs
                        // scale to 1 + 2 × 0.25 = 1.5, reaching run scale at the start end and ini
                        // scale at the far end.
                        zoomDif = travelledDistance * 100 / totalSegments;
                        float scaleRange = scale_for_cam_ini.x - scale_for_cam_run.x;
                        float scaleLetreros = scaleRange * zoomDif / 100 + scale_for_cam_run.x;
                        escalarLetreros(new Vector3(scaleLetreros, scaleLetreros, scaleLetreros));
                        break;

                }
            }
        }
    }

    private void showNearTooltip()
    {
        // For every object tagged objetivo, shows its "<name>_letrero" sign within radioDetect of
        // the agent and hides it otherwise. The first time a sign is shown, its logo download is
        // requested once through RoleScene, and TooltipData.solicitud_descarga records that.
        GameObject[] objetivos = GameObject.FindGameObjectsWithTag("objetivo");
        for (int i = 0; i < objetivos.Length; i++)
        {
            GameObject letrero = Utilities.findOnScene(objetivos[i].name + "_letrero");
            float distanceToUser = Vector3.Distance(objetivos[i].transform.position, nav_navegante.transform.position);
            bool isNear = distanceToUser < radioDetect;
            if (isNear)
            {
                if (letrero != null)
                {
                    if (!letrero.GetComponent<TooltipData>().solicitud_descarga)
                    {
                        GameObject sceneControllerObject = Utilities.findOnScene("SceneController");
                        if (sceneControllerObject)
                        {
                            roleScene.dowloadImgPlaceLogoExterna(objetivos[i].name, "logo", letrero.GetComponent<TooltipData>().url_logo);
                        }
                        letrero.GetComponent<TooltipData>().solicitud_descarga = true;
                    }
                    Transform globo = letrero.transform.Find("globo");
                    Transform lbl = letrero.transform.Find("lbl");
                    Transform logo_container = letrero.transform.Find("logo_container");
                    logo_container.GetComponent<MeshRenderer>().enabled = true;
                    globo.GetComponent<SpriteRenderer>().enabled = true;
                    lbl.GetComponent<MeshRenderer>().enabled = true;
                }
            }
            else if (letrero != null)
            {
                Transform globo = letrero.transform.Find("globo");
                Transform lbl = letrero.transform.Find("lbl");
                Transform logo_container = letrero.transform.Find("logo_container");
                logo_container.GetComponent<MeshRenderer>().enabled = false;
                globo.GetComponent<SpriteRenderer>().enabled = false;
                lbl.GetComponent<MeshRenderer>().enabled = false;
            }
        }
    }

    private GameObject getNearStationOfUser(GameObject user, GameObject target)
    {
        // Returns the station nearest the user; the target value passed in is replaced, so only
        // the user's position matters.
        target = Utilities.getMostNearTransform(stations, user.transform).gameObject;
        return target;
    }

    private GameObject getNearStationOfFinalObjetive(GameObject objetiveFinal, GameObject target)
    {
        // Returns the station nearest the final target; the target value passed in is replaced.
        target = Utilities.getMostNearTransform(stations, objetiveFinal.transform).gameObject;
        return target;
    }

    private bool avalibleBusTravel(GameObject origin, GameObject destination)
    {
        // A Chiva trip only makes sense between two different stations; when the user and the
        // destination share the same nearest station, this returns false and the trip falls back
        // to walking.
        if (Utilities.getMostNearTransform(stations, origin.transform) == Utilities.getMostNearTransform(stations, destination.transform))
        {
            return false;
        }
        return true;
    }

    public void situarFlechasAjuste()
    {
        // Shows the arrow sprite and places the arrows at the agent's local position, a fixed
        // 0.056 lower.
        obj_flechas_ajuste_usuario.GetComponentInChildren<SpriteRenderer>().enabled = true;
        obj_flechas_ajuste_usuario.transform.localPosition = new Vector3(nav_navegante.transform.localPosition.x, nav_navegante.transform.localPosition.y - 0.056f, nav_navegante.transform.localPosition.z);
    }

    public void ajusteTerminadoTrue(int typeTour)
    {
        // Ends manual adjustment in the chosen mode. Mode 2 first checks that the nearest stations
        // differ; if so it plans est1 → est2 → final target, otherwise it falls back to mode 0
        // with a spoken message. Any other mode clears the Chiva state. It then swaps to the run
        // UI, sets construido so Update follows the route, and starts the intro glide by clearing
        // vistaresuelta. Last, it returns the agent to its saved parent and re-enables it.
        typeMovilTour = typeTour;
        if (typeTour == 2)
        {
            // objetivo_actual must already be set, which runComponents ensures through Direccionar
            // before adjustment begins.
            if (avalibleBusTravel(nav_navegante.gameObject, objetivo_actual.gameObject))
            {
                stateChiveTravel = 0;
                isLeaveStation = false;
                havePendingObjetive = true;
                est1 = getNearStationOfUser(nav_navegante.gameObject, est1);
                est2 = getNearStationOfFinalObjetive(objetivo_actual.gameObject, est2);
                objetiveAbsolute = objetivo_actual.gameObject;
                objetivo_actual = est1.transform;
                sceneController.textToSpeech("Primero te llevaré hasta la estacion de Chiva mas cercana");
            }
            else
            {
                typeMovilTour = 0;
                sceneController.textToSpeech("Ups, no puedes llegar en chiva a tu destino, pues esta muy cerca de ti.");
            }
        }
        else
        {
            stateChiveTravel = 0;
            isLeaveStation = false;
            havePendingObjetive = false;
            est1 = null;
            est2 = null;
            objetiveAbsolute = null;
        }
        ui_ajuste_us.SetActive(false);
        ajusteManualUsuario = false;
        obj_flechas_ajuste_usuario.GetComponentInChildren<SpriteRenderer>().enabled = false;
        v3_posicion_inicial = t_gps_loc.localPosition;
        ui_run.SetActive(true);
        construido = true;
        vistaresuelta = false;
        GetComponent<ObtenerCoordenadasDalveza>().deshabilitar_coordenadas = true;
        lbl_direccion.text = nombre_local;
        escalarLetreros(scale_for_cam_run);
        // Removing the agent from the arrows is done before enabling it, so the agent moves freely
        // on the NavMesh rather than following the arrows.
        nav_navegante.transform.SetParent(lastParentNav);
        nav_navegante.enabled = true;
    }

    /// <summary>
    /// Loads the next tour in the queue. The last-scene preference for this surface is registered
    /// when missing, or when it differs from the next company and isBack is false; otherwise it is
    /// removed. For example, an entry equal to the next company id is removed. The next place and
    /// company are written into the shared container, the queue flag is cleared, and RoleScene
    /// waits for the new data.
    /// </summary>
    public void launchScene(bool isBack)
    {
        Utilities.makeToast("Cargando tu nueva ubicación", Utilities.findOnScene("SceneController"));
        launchState = true;
        uiLoader.SetActive(true);
        mainLoaderAnimation.startAnimation();
        string nextCompanyId = sceneDataContainer.colaRecorridos.companyId2;
        if (!SceneDataContainer.sesionDataPreferences.ContainsKey(roleScene.bigSurface.ToString()))
        {
            roleScene.registerLastScene(nextCompanyId, roleScene.bigSurface.ToString());
        }
        else if (SceneDataContainer.sesionDataPreferences[roleScene.bigSurface.ToString()] != nextCompanyId && !isBack)
        {
            roleScene.registerLastScene(nextCompanyId, roleScene.bigSurface.ToString());
        }
        else
        {
            SceneDataContainer.sesionDataPreferences.Remove(roleScene.bigSurface.ToString());
        }
        sceneDataContainer.local_objetivo_dalveza = sceneDataContainer.colaRecorridos.idPlace2;
        sceneDataContainer.sesion_big_surface_id = nextCompanyId;
        sceneDataContainer.queue = false;
        sceneDataContainer.sesionServType = "1";
        StartCoroutine(roleScene.waitForData(nextCompanyId));
    }

    /// <summary>
    /// Category last opened by openMenuList. pullToRefresh reads its id, icon and name to reload
    /// the same list, and only when state is true.
    /// </summary>
    private CurrentDataCategory currentDataCategoryOpen;
}
