using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AI;
using System;
using System.Globalization;
using CaldaRen;
using System.IO;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class VirtualTourML : MonoBehaviour
{
	/// <summary>
	/// One selection button per place, keyed by place_id. createSelectionPlaceItem checks this key
	/// before building a button, so a place gets at most one button, and
	/// setParenToAllItemsSelection moves every stored button between the side strip, the search
	/// list and the scene root.
	/// </summary>
	Dictionary<string,GameObject> goItemSelectionPlace = new Dictionary<string, GameObject>();

	/// <summary>
	/// The agent that stands for the user. It is assigned in newRedirect, and Update does nothing
	/// while it is null, so no routing, compass or camera work happens before newRedirect has run.
	/// </summary>
	private UnityEngine.AI.NavMeshAgent nav_navegante;

	/// <summary>
	/// Rotated by Compass toward the magnetic heading plus 90 degrees with smoothing; camara360
	/// reads its yaw back to turn the camera when both sensors are enabled.
	/// </summary>
	private GameObject compass_reference;
	public RoleScene roleScene;
	private GameObject user_nav;
    public SceneDataContainer sceneDataContainer;

	//UI GAMEOBJECTS
	public GameObject ui_run_bar_controller;
	public GameObject ui_run_header;
	public GameObject ui_ruta;
	public GameObject ui_run;
	public GameObject ui_menu;
	public GameObject ui_menu_list;
	private GameObject panel_emergente_devolver;
	public GameObject ui_select_piso;
	public GameObject ui_ajuste_us;
	//GameObjects for select any place
	public GameObject viewSerchPlace;
	private GameObject prefab_checkPoint;
	private GameObject prefab_letreros;
	private GameObject prefabBannerColor;
	public GameObject blurEffect;
	public GameObject uiLoader;
	public GameObject speechPanel;

	/** Main Loader Menus **/
	public GameObject loaderListMenuItem;
	public GameObject loaderListMenu;
	public GameObject errorListPanel;

	// principal objects
	public GameObject selectionBar;
	public GameObject sceneController;
	public MainLoaderController mainLoaderAnimation;

	private GameObject itemSelectionPlace;
	private GameObject dinamicPanelSelectionPlace;
	private GameObject dinamicPanelSerchPlaces;
	private GameObject obj_flechas_ajuste_usuario;
	private GameObject cnt_levels;
	private GameObject linerender;
	private GameObject chk1;
	private GameObject chk2;
	private GameObject headItemPlcaeCategory;
    private GameObject flotatingPanelUserAdjust;
    private GameObject acceptPosition;
    private GameObject refusePosition;
    private GameObject pin;
    private GameObject PlanoVisual;
    private AnimationClip anim_mic;

	//UI resources
	public Sprite sp_pause;
	public Sprite sp_reload;
	public Sprite sp_oval_dashed;
	public Sprite spAudioIsDisable;
	public Sprite spAudioIsEnable;
	public Sprite sp_run_ar;
	public Sprite sp_run_vr;
	public Sprite sp_mic;
	public Sprite sp_stop;

	public GameObject ico_pause_play;
	public GameObject ico_estable_list;
	public GameObject icoAudioEnableDisable;
	public GameObject ico_run_xr;
	public GameObject ico_imageMic;
	public GameObject ico_speech;
    /// <summary>
    /// Temporary GameObjects, one per path corner, rebuilt by getVectorsPath on each call; they are
    /// tagged "puntos_linea" so DibujarCamino can find and destroy them after the line is drawn.
    /// </summary>
    private GameObject[] coordLineasObj;		//coordenadas_ruta
	/// <summary>
	/// Every object tagged "objetivo", filled in runComponents; placeToSpeak and showNearTooltip
	/// loop over it, so both must not run before runComponents.
	/// </summary>
	private GameObject[] placeToShow;

	public Camera cameraPrincipal;
	public Camera cam_preview;

	// Validaction Pull To Refresh
	private CurrentDataCategory currentDataCategoryOpen;

	/// <summary>
	/// Larger of the screen's width and height, set in runComponents and used as a divisor for drag
	/// and pinch gestures; it is zero before runComponents runs.
	/// </summary>
	private float screenSize;
	/// <summary>
	/// Width of a freshly built selection button, captured in createSelectionPlaceItem and restored
	/// by setParenToAllItemsSelection(1) when buttons return to the side strip.
	/// </summary>
	private float initialHorizontalWidthForItemsSelect;
	/// <summary>
	/// Percentage (0 to 100) of how far the camera sits along the waypoint path from
	/// cm_objet_transform toward cm_objet_transform_3. Start sets it to 50, a pinch recomputes it,
	/// and one-finger drags scale with it, so moves grow as the camera pulls back.
	/// </summary>
	private float zoomDif;
	/// <summary>
	/// Length of the camera path cm_objet_transform to _2 to _3, computed in newRedirect; a pinch
	/// turns a percentage of screen width into a distance along this length.
	/// </summary>
	private float totalDistanceRoute;
	private float aspectRatio;
	private Vector3 v3_posicion_inicial;
	private Vector3 sigCornerDraw;

	private Vector3 currentVector;
	private Vector3 nextVector;
	private Vector3 nextVectorCorner;
	private Vector3 heading;
	private Vector3 current;
	/// <summary>
	/// Copies of the agent path corners made by getVectorsPath when the path has three or more
	/// corners; FlushLineCoord drops the reference.
	/// </summary>
	private Vector3[] ruta_coord;

	/// <summary>
	/// Transform the agent is sent to each routing frame. Direccionar sets it to the place or, for
	/// another floor, to the nearest stair; Update swaps in the pending real target once the stair
	/// is reached; it is null when the place object is not found.
	/// </summary>
	private Transform objetivo_actual;
	/// <summary>
	/// The user's location marker. runComponents sets it from coordinates, manual adjustment copies
	/// the arrows' pose into it, and the agent is jumped here before a route is computed.
	/// </summary>
	private Transform t_gps_loc;
	private Transform cm_objet_transform;
	private Transform cm_objet_transform_2;
	private Transform cm_objet_transform_3;
	/// <summary>
	/// Scene point whose x and z place the user in setPosForLevel before any coordinates are
	/// applied.
	/// </summary>
	private Transform ubicacion_default;
	/// <summary>
	/// The agent's parent before manual adjustment; startUserManualAdjustment reparents the agent
	/// under the arrows and ajusteTerminadoTrue puts it back here.
	/// </summary>
	private Transform lastParentNav;

	/// <summary>
	/// Children of cnt_levels in hierarchy order, passed to Utilities.getLevelName with pisoActual
	/// to label floors.
	/// </summary>
	private List<Transform> infoLevel;

	/// <summary>
	/// True while the user drags their position. FixedUpdate handles gestures only in this state,
	/// Compass rotates the arrows instead of the agent, and Update stops snapping the agent to
	/// t_gps_loc.
	/// </summary>
	public bool ajusteManualUsuario = false;
	/// <summary>
	/// PausePlay toggles it together with the agent speed; Update reads it to stop the compass and
	/// to switch to the 360 view.
	/// </summary>
	public bool pause;
	public bool datosIniciados = false;
	public bool vistaresuelta = false;
	public bool pathCompare = false;
	public bool launchState = false;
	public bool stateAR = false;
	/// <summary>
	/// False until the first path after a route build has been announced; once true, Update starts
	/// the one-second distanceCorner repeat and checks for turn prompts.
	/// </summary>
	public bool pathCompute = false;
	/// <summary>
	/// Allows the FINISH prompt once per arrival: Update speaks it and clears this flag,
	/// toCorrectLevel sets it again.
	/// </summary>
	public bool runDone;
	public bool runing = false;
	public bool refreshList = false;
	public bool estado_principal_recorrido = false;
	/// <summary>
	/// Guards the stairs prompt in DibujarCamino to once per floor; showCurrentLevel,
	/// primeraCorrida and redireccionarALugarEspecial clear it.
	/// </summary>
	public bool sayStairs = false;
	/// <summary>
	/// True once the user has accepted their position in ajusteTerminadoTrue; Update runs its
	/// routing branch only while this is true and otherwise keeps the agent on t_gps_loc.
	/// </summary>
	public bool construido = false;
	public bool refreshListSide = false;
	// validacion menu
	public bool menuOpen = false;
	public bool menuListIsOpen = false;
	public bool serchPanelIsOpen = false;
	public bool speechDone = false;
	public bool sesion_queue = false;
	public bool speechRunning = false;
	public bool categorySpecial = false;

	public List<CaldaRen.CategoriesGroupItems> item_group_categories;
	public List<CaldaRen.CategoryIcons> group_items_icons;
	private List<Locales> placesOfThisBigSurface;
	private List<Locales> categorias_especiales;
	private List<GameObject> pisos;
	private List<string> areasNavMeshCurrentScene;

	private Material mat_linea;
    private string local;
    private string nombre_local;
    private string urlBigSurfaceLogo;
    private string placePiso;
	private string placeNameToSpeak = string.Empty;
	private string fullZipToPath = string.Empty;
	private Services services = new Services();

	//UI TEXTOS
	private Text lbl_direccion;
	private Text lbl_pause_play;
	private Text lbl_descript_cat_menu;
	private Text lblListCategoryErrorType;
	private Text lblPullToRefresh;
	public Text lbl_piso_actual_run;

    //UI INPUT
    private InputField inputUserSerchPlace;

	//UI SPRITE
	private Image imgListCategoryErrorType;

    //DATOS DE INICIALIZACION
    public int pisoActual;
    /// <summary>
    /// Floor last used to redraw the route line; showCurrentLevel redraws only when pisoActual
    /// differs from it. pisoActual above is 1-based: floor n maps to pisos[n - 1], the child
    /// "pos_n" of cnt_levels and the NavMesh area "level" + n.
    /// </summary>
    public int control_linea_piso;
    public int n_levels;
    /// <summary>
    /// Holds the real destination while the agent heads for a stair: estado marks a pending target,
    /// id is its object name and piso its floor.
    /// </summary>
    public DireccionPendiente estDirecionPendiente;

    // compass Movement Scale
    private float acuracy_transf_w = 0f, acuracy_transf_h = 0f;

    public GridLayoutGroup grid_option_category;
    public VerticalLayoutGroup list_place_category;
    public Vector3 scale_for_cam_ini, scale_for_cam_run;

    //Button of Actions
    private Button bnt_back_for_error, btn_back_select_level, btn_back_ajuste_us, btn_back_run, btn_back_to_scene, btn_back_menu, btn_run_xr, btn_menu, btn_pause_play, btn_speech, closeSpeechPanel, btn_restar_rec, btnSerchPlace, btnCleanInputSerch, btnCloseViewSerchPlace, btn_enable_disable_audio;

    /** Public propieties related with Virtual_Tour Compute **/
    public float dpi_variant;
	// Distance From where user can use the indications from 3D tool Gui
	private float nearDistance = 10000f;

	// Distance from where user starts giving the indications from 3D tool GUI
	public float radioDetect;
	/// <summary>
	/// Signed angle in degrees between the current leg and the next leg of the path, from
	/// distanceCorner; 25 or more means a right turn, -25 or less a left turn.
	/// </summary>
	public float dir;
	/// <summary>
	/// Distance to the next path corner, set by distanceCorner; 50 stands for "no corner ahead"
	/// when the path has two corners or fewer.
	/// </summary>
	public float distance = 50f;
	// diferent of 0 when user is in search place mode from search text place
	public int modeSelection = 1;
	//Valor de piso en el que se encuentra el local deseado
	public int pisoLocal = 1;

	/// <summary>
	/// Set from the scene data string "1"; only when both this and sensorGyro are true do the
	/// compass and gyroscope drive rotation, otherwise touch gestures do.
	/// </summary>
	public bool sensorCompass;
	public bool sensorGyro;
	public bool rotatingGesture;
	public bool localFound;
	/// <summary>
	/// Set when Update's intro camera move reaches its target; camara360 and the arrival handling
	/// wait for it, and toCorrectLevel and startUserManualAdjustment clear it.
	/// </summary>
	private bool cameraFinish;
	/// <summary>
	/// Set when Update restores the overview camera, cleared by camara360 and Compass.
	/// </summary>
	private bool init;
	/// <summary>
	/// Euler rotation of the arrows when a two-finger rotation starts; the gesture adds or
	/// subtracts its angle from this value instead of accumulating per frame.
	/// </summary>
	private Vector3 initialRotationEuler;
	/// <summary>
	/// Count of places already turned into selection buttons by fillListSelection; paging continues
	/// from this index.
	/// </summary>
	private int lastPageIndex;

    /// <summary>
    /// assignComponentFromScene must run before the audio check and the listeners below, since it
    /// fills the icons, buttons, sceneDataContainer and urlBigSurfaceLogo they use; sceneController
    /// is set just above because assignComponentFromScene reads roleScene from it.
    /// </summary>
    public void Start () {
		PlanoVisual = CaldaRen.Utilities.findOnScene("PlanoVisual");
		PlanoVisual.GetComponent<MeshRenderer>().enabled = false;
		zoomDif = 50f;

        // The preload object, if present in this scene, is hidden as soon as the tour starts.
        GameObject objectPreload = CaldaRen.Utilities.findOnScene("Preload");
		sceneController = CaldaRen.Utilities.findOnScene("SceneController");
		sigCornerDraw.Set(0f, 0f, 0f);
		launchState = false;

		if (objectPreload)
            objectPreload.SetActive(false);
		runing = false;
		pathCompute = false;
		runDone = true;
		// Location and compass services are started here so readings are ready by the time Compass
		// runs in Update.
		Input.location.Start();
		Input.compass.enabled = true;
		pathCompare = false;
		float _dpi = Screen.dpi;
		// Scale relative to a 240 dpi screen; for example a 480 dpi screen gives 0.5.
		dpi_variant = 240f / _dpi;

		//Objetos UI parent Category Items
		item_group_categories = new List<CategoriesGroupItems>();
		//Objetos UI sprites own parent Category Items
		group_items_icons = new List<CategoryIcons>();


        //---> instance GameObjects from Scene by tag or name <--//
        assignComponentFromScene();

        // enabled or disabled speech initialization
        checkAudioConfiguration();

		// Both logo images use urlBigSurfaceLogo, which assignComponentFromScene has just read
		// from the scene data.
		StartCoroutine(imagenes.dowloadImg(urlBigSurfaceLogo, Utilities.findOnScene("bg_surface_menu")));
		StartCoroutine(imagenes.dowloadImg(urlBigSurfaceLogo, Utilities.findOnScene("bg_surface_select_level")));
        // finish
        btn_back_select_level.onClick.AddListener(delegate {
			Exit();
		});
        // finish
        btn_menu.onClick.AddListener(delegate {
			openMenu();
		});

        btn_enable_disable_audio.onClick.AddListener(delegate
           {
			   audioEnableDisable();
		   });

        // finish
        btn_back_to_scene.onClick.AddListener(delegate {
			closeMenu();
		});

        // finish
        btn_back_menu.onClick.AddListener(delegate {
			closeMenuList();
		});
        // finish
        btn_run_xr.onClick.AddListener(delegate {
			switchAR();
		});


        // The AR button stays hidden until Update finishes the camera's intro move and shows it
        // again.
        btn_run_xr.gameObject.SetActive(false);

        btn_speech.onClick.AddListener(delegate {
			toogleSpeechRecognition();
		});



        btnCloseViewSerchPlace.onClick.AddListener(delegate
        {
            closeMenuSerchPlace();
        });
        
        // This button is looked up here rather than in assignComponentFromScene, so
        // closeSpeechPanel is null until Start reaches this point.
        closeSpeechPanel = Utilities.findOnScene("closeSpeechPanel").GetComponent<Button>();
        closeSpeechPanel.onClick.AddListener(delegate {
			closeMicPanel();
		});

		ui_ruta.SetActive(false); // se habilita cuando el usuario destino ha sido detectado
		panel_emergente_devolver.SetActive(false); // se habilita cuando el qr no fue detectado con exito

		// createListAreasNavMesh in newRedirect appends to this list, so Start must run before
		// newRedirect.
		areasNavMeshCurrentScene = new List<string>();

		/** INICIOS GYROSCOPIO **/
		Input.gyro.enabled = true;
	}

    /// <summary>
    /// Puts the mic button in its recording look (looping animation, smaller icon, stop sprite) and
    /// then asks SceneController to start recognition.
    /// </summary>
    public void speechRecognitionOn()
    {
		Debug.LogError("activando animacion");
		ico_speech.GetComponent<Animation>().enabled = true;
		ico_imageMic.GetComponent<RectTransform>().localScale = new Vector2(0.6f,0.6f);
		ico_imageMic.GetComponent<Image>().sprite = sp_stop;
		sceneController.GetComponent<SceneController>().speechRecognition();
    }

	/// <summary>
	/// Restores the mic button only when both microphone and speech permissions are granted on
	/// SceneController; without them it just resets the prompt text.
	/// </summary>
	public void speechrecognitionOff(){

		if (sceneController.GetComponent<SceneController>().authMic && sceneController.GetComponent<SceneController>().authSpeech)
		{
			sceneController.GetComponent<SceneController>().stopRecordingSpeechUnity();
			ico_speech.GetComponent<Animation>().enabled = false;
			ico_speech.GetComponent<RectTransform>().sizeDelta = new Vector2(150f,150f);
			ico_speech.GetComponent<Image>().color = Color.white;
			ico_imageMic.GetComponent<RectTransform>().localScale = new Vector2(1f,1f);
			ico_imageMic.GetComponent<Image>().sprite = sp_mic;
		}		else		{
			Utilities.findOnScene("textMic").GetComponent<Text>().text = "Menciona un lugar cercano";
			}
	}
    /// <summary>
    /// Leaves the icon state untouched; the visible switch is made by speechRecognitionOn and
    /// speechrecognitionOff.
    /// </summary>
    public void toogleSpeechRecognition()
    {
		sceneController.GetComponent<SceneController>().speechRecognition();
    }
    /// <summary>
    /// Flips the stored speech preference between 1 and 0 and swaps the icon. PlayerPrefs.GetInt
    /// returns 0 for a missing key, so a missing key turns speech on, though
    /// checkAudioConfiguration writes the key at Start.
    /// </summary>
    private void audioEnableDisable()
    {

		// get state of user speech config
		int audiosettingpreferences = PlayerPrefs.GetInt("audio_speech");
		if (audiosettingpreferences == 1){
			icoAudioEnableDisable.GetComponent<Image>().sprite = spAudioIsDisable;
			PlayerPrefs.SetInt("audio_speech", 0);
		}else
        {
			icoAudioEnableDisable.GetComponent<Image>().sprite = spAudioIsEnable;
			PlayerPrefs.SetInt("audio_speech", 1);
		}
    }
	/// <summary>
	/// Treats a first run as speech enabled and stores 1, so later reads in audioEnableDisable find
	/// the key.
	/// </summary>
	private void checkAudioConfiguration()
	{
		// get state of user speech config
		int audiosettingpreferences = 1;
		if (PlayerPrefs.HasKey("audio_speech")){
			audiosettingpreferences = PlayerPrefs.GetInt("audio_speech");
		}else
        {
			PlayerPrefs.SetInt("audio_speech", 1);
        }
		if (audiosettingpreferences == 1){
			icoAudioEnableDisable.GetComponent<Image>().sprite = spAudioIsEnable;
		}else
        {
			icoAudioEnableDisable.GetComponent<Image>().sprite = spAudioIsDisable;
		}
    }

	/// <summary>
	/// Entry point after a floor is chosen: it prepares the AR plane material, starts loading the
	/// special categories, and either shows the error view when the target place object is missing
	/// or builds the route through newRedirect.
	/// </summary>
	public void levelAsingSelected(){
		PlanoVisual.AddComponent<texturaParaAr>();
		PlanoVisual.GetComponent<texturaParaAr>().WebMat = Resources.Load<Material>("SampleMaterial");
		PlanoVisual.GetComponent<MeshRenderer>().material = Resources.Load<Material>("SampleMaterial");
		ui_ruta.SetActive(true);
		panel_emergente_devolver.SetActive(false);
		estado_principal_recorrido = false;

		GameObject lbl_piso_actual = GameObject.Find("lbl_piso_actual");
		if (lbl_piso_actual)
		{
			lbl_piso_actual.GetComponent<Text>().text = Utilities.getLevelName(pisoActual, infoLevel);
		}
		// GameObject.Find only returns active objects, so an inactive target place is treated the
		// same as a missing one.
		GameObject tagget = GameObject.Find("" + local);
		btn_menu.gameObject.SetActive(false);

		// The category request starts before the target check, so the menu can still fill in even
		// when the error view is shown.
		StartCoroutine(obtenerCategoriasEspeciales(GenerarPath.pathToEspecialCategories(sceneDataContainer.sesion_token, sceneDataContainer.sesion_uid, sceneDataContainer.sesion_big_surface_id)));
		if (tagget == null)
		{
			ui_run.SetActive(false);
			ui_select_piso.SetActive(false);
			panel_emergente_devolver.SetActive(true);
			// Exit removes every listener from this button, so the back action is wired fresh on
			// the next error.
			bnt_back_for_error.onClick.AddListener(() =>
			{
				Exit();
			});
			return;
		}
		localFound = true;
		newRedirect();
	}

	private void closeMenuSerchPlace(){
		// The emptied text runs onUSerInputSerch, which sets modeSelection to 2, so mode 1 is set
		// after it.
		inputUserSerchPlace.text = string.Empty;
		modeSelection = 1;
		viewSerchPlace.SetActive(false);
        // Buttons return to the side strip with full background and restored width;
        // showCurrentLevel then brings back the floor that openMenuSerchPlace hid.
        setParenToAllItemsSelection(1);
		serchPanelIsOpen = false;
		menuOpen = false;
		showCurrentLevel();
    }

	/// <summary>
	/// Type 1 puts every button in the side strip (background on, separator off, width and height
	/// reset); type 2 puts them in the search list (background off, separator on); type 3 moves
	/// them to the scene root so neither list shows them. Other values do nothing.
	/// </summary>
	private void setParenToAllItemsSelection(int type)
	{
		switch (type)
		{
			case 1:
				foreach (GameObject item in goItemSelectionPlace.Values)
				{
					item.GetComponent<Image>().enabled = true;
					item.transform.Find("lineInterval").gameObject.GetComponent<Image>().enabled = false;
					item.GetComponent<RectTransform>().sizeDelta = new Vector2(initialHorizontalWidthForItemsSelect, dinamicPanelSelectionPlace.GetComponent<RectTransform>().rect.height);
					item.transform.SetParent(dinamicPanelSelectionPlace.transform);
				}
				break;
			case 2:
				foreach (GameObject item in goItemSelectionPlace.Values)
				{
					item.GetComponent<Image>().enabled = false;
					item.transform.Find("lineInterval").gameObject.GetComponent<Image>().enabled = true;
					item.transform.SetParent(dinamicPanelSerchPlaces.transform);
				}
				break;
			case 3:
				foreach (GameObject item in goItemSelectionPlace.Values)
				{
					item.GetComponent<Image>().enabled = true;
					item.transform.Find("lineInterval").gameObject.GetComponent<Image>().enabled = true;
					item.transform.SetParent(null);
				}
				break;
		}
	}

	/// <summary>
	/// Modes 1 and 2 both move the adjustment arrows to the chosen place and close the search view;
	/// mode 3 and any other value ignore the click.
	/// </summary>
	private void itemPlaceSelectionEvent(string idPlace)
	{
		switch (modeSelection)
		{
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
	/// Método selecciona un lugar en base a un texto escrito por el usuario 
	/// </summary>  
	private void onUSerInputSerch(InputField input)
    {
		// Runs on every text change of the search field, including text set in code by
		// clearInputSerch and setSearchPlaceFromSpeech, and switches creation of new buttons to
		// the search list.
		viewSerchPlace.SetActive(true);
		modeSelection = 2;
        if (input.text.Length > 0)
        {
			refreshListSide = true;
			// A single character changes nothing in the list; filtering starts at two characters,
			// and every button is first moved out of both lists so only matches come back.
			if(input.text.Length > 1)
			{
				setParenToAllItemsSelection(3);
				// Matching ignores case, spaces and accents and looks for the typed text anywhere
				// in the name: a place "Café Sol" becomes "CAFESOL", which contains "CAFES" typed
				// as "cafe s".
				List<Locales> placeTemp = placesOfThisBigSurface.FindAll(x => Utilities.removeDiacritics(x.datos_sucursal.companysubsidiary_name.ToUpperInvariant().Replace(" ", string.Empty)).Contains(Utilities.removeDiacritics(input.text.ToUpperInvariant().Replace(" ", string.Empty))));
				if (placeTemp.Count > 0)
				{
					foreach (Locales place in placeTemp)
					{
						if (goItemSelectionPlace.ContainsKey(place.datos_lugar.place_id))
						{
							goItemSelectionPlace[place.datos_lugar.place_id].GetComponent<Image>().enabled = false;
							goItemSelectionPlace[place.datos_lugar.place_id].transform.Find("lineInterval").gameObject.GetComponent<Image>().enabled = true;
							goItemSelectionPlace[place.datos_lugar.place_id].transform.SetParent(dinamicPanelSerchPlaces.transform);
						}
						else
						{
							// A match with no button yet gets one now; with modeSelection at 2 it
							// lands in the search list. This does not advance lastPageIndex, and
							// paging later skips it because its id is already stored.
							createSelectionPlaceItem(placesOfThisBigSurface.IndexOf(place));
						}
					}
				}
				else
				{
					// No match leaves every button out of both lists, so the search list shows
					// empty.
					setParenToAllItemsSelection(3);
				}
			}	
        }
		else
		{
			// Empty text shows all created buttons in the search list and re-enables
			// pull-to-refresh.
			setParenToAllItemsSelection(2);
			refreshListSide = false;
		}
    }

	/// <summary>
	/// Loads another page of places when the horizontal strip is dragged past its end. Index 3 of
	/// GetWorldCorners is the bottom-right corner, so a positive gap means the content's right edge
	/// sits left of the container's right edge.
	/// </summary>
	private void pullToRefreshSide()
    {
		dinamicPanelSelectionPlace.transform.GetComponent<RectTransform>().GetWorldCorners(worldCornersRectDinamicSide);
		dinamicPanelSelectionPlace.transform.parent.GetComponent<RectTransform>().GetWorldCorners(worldCornersRectStaticSide);

		// Difference in height between the left coordinates of the card and the lateral of the main component container for side selector
		float widthDif = worldCornersRectStaticSide[3].x - worldCornersRectDinamicSide[3].x;

		// Percentage this difference on the total width of the list container
		float pullPercentageY = widthDif / dinamicPanelSelectionPlace.transform.parent.GetComponent<RectTransform>().rect.width * 100;
		
		// The gap is taken as a percentage of the container's width: a 1000-wide container with
		// the content's edge 60 inside gives 6, above the 5 threshold. refreshListSide blocks
		// repeats, and the content must be at least as wide as its container.
		if (pullPercentageY > 5f && !refreshListSide)
		{
			if (Mathf.Abs(dinamicPanelSelectionPlace.GetComponent<RectTransform>().sizeDelta.x) >= Mathf.Abs(dinamicPanelSelectionPlace.transform.parent.GetComponent<RectTransform>().sizeDelta.x))
			{
				refreshListSide = true;
				fillListSelection();
				// restartRefreshSide clears the lock after one second, so at most one page loads
				// per second.
				Invoke("restartRefreshSide", 1);
			}
		}
    }

	private void restartRefreshSide()
    {
		refreshListSide = false;
    }

	/// <summary>
	/// Vertical version of pullToRefreshSide for the search list, with a 10 percent threshold and
	/// the same one-second lock.
	/// </summary>
	private void pullToRefreshSerchPanel()
    {
        float panelHeight = dinamicPanelSerchPlaces.transform.GetComponent<RectTransform>().sizeDelta.y;
		float containerHeight = dinamicPanelSerchPlaces.transform.parent.GetComponent<RectTransform>().sizeDelta.y;
        // When the content is taller than the viewport, it compares bottom edges (corner 3):
        // content whose bottom sits above the viewport's bottom has been pulled past the end.
        if (dinamicPanelSerchPlaces.transform.GetComponent<RectTransform>().sizeDelta.y >= dinamicPanelSerchPlaces.transform.parent.GetComponent<RectTransform>().sizeDelta.y)
        {
			dinamicPanelSerchPlaces.transform.GetComponent<RectTransform>().GetWorldCorners(worldCornersRectDinamicSerch);
			dinamicPanelSerchPlaces.transform.parent.GetComponent<RectTransform>().GetWorldCorners(worldCornersRectStaticSerch);

			// Difference in height between the left coordinates of the card and the lateral of the main component container for side selector
			float heightDif = worldCornersRectDinamicSerch[3].y - worldCornersRectStaticSerch[3].y ;  
			// Percentage this difference on the total width of the list container
			float pullPercentageY = heightDif / dinamicPanelSerchPlaces.transform.parent.GetComponent<RectTransform>().rect.width * 100;
			if (pullPercentageY > 10f && !refreshListSide)
            {
				refreshListSide = true;
				fillListSelection();
				Invoke("restartRefreshSide", 1f);
			}
		}
        else
        {
			// When the content is shorter than the viewport, it compares top edges (corner 1)
			// instead.
			dinamicPanelSerchPlaces.transform.GetComponent<RectTransform>().GetWorldCorners(worldCornersRectDinamicSerch);
			dinamicPanelSerchPlaces.transform.parent.GetComponent<RectTransform>().GetWorldCorners(worldCornersRectStaticSerch);

			// Difference in height between the left coordinates of the card and the lateral of the main component container for side selector
			float heightDif = worldCornersRectDinamicSerch[1].y - worldCornersRectStaticSerch[1].y;
			// Percentage this difference on the total width of the list container
			float pullPercentageY = heightDif / dinamicPanelSerchPlaces.transform.parent.GetComponent<RectTransform>().rect.width * 100;
			if (pullPercentageY > 10f && !refreshListSide)
            {
				refreshListSide = true;
				fillListSelection();
				Invoke("restartRefreshSide", 1f);
			}
		}
    }

	/// <summary>
	/// anchoredPosition.y over the viewport height gives the pull as a percentage; a downward drag
	/// makes it negative. With an 800-high viewport, y = -100 gives 12.5, past the 10 threshold.
	/// </summary>
	private void pullToRefresh()
    {
		float pullPercentage = (list_place_category.transform.GetComponent<RectTransform>().anchoredPosition.y / list_place_category.transform.parent.GetComponent<RectTransform>().sizeDelta.y * 100);
		// A small pull (above 0, up to 10 percent) only hides the hint label.
		if (-pullPercentage > 0 && -pullPercentage <= 10 && !refreshList)
		{
			lblPullToRefresh.gameObject.SetActive(false);
		}
		else if (-pullPercentage > 10 && !refreshList) // true si se hace pull more than 100px from the list vertical container
		{
			lblPullToRefresh.gameObject.SetActive(true);
			lblPullToRefresh.transform.position = new Vector2(lblPullToRefresh.transform.position.x, list_place_category.transform.position.y + (lblPullToRefresh.rectTransform.sizeDelta.y /4));
			// The reload starts only once the finger is lifted; refreshList then stays true until
			// the list is rebuilt, shown empty or fails, which blocks another reload meanwhile.
			if (Input.touchCount == 0)
			{
				headItemPlcaeCategory.SetActive(true);
				errorListPanel.SetActive(false);
				imgListCategoryErrorType.sprite = null;
				lblListCategoryErrorType.text = string.Empty;
				refreshList = true;
				loaderListMenuItem.SetActive(true);
				loaderListMenu.SetActive(true);

				// The open category is reloaded without clearing, so the old items stay visible
				// until the new ones arrive.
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
    /// Gestures and pull-to-refresh of the selection lists run only during manual position
    /// adjustment.
    /// </summary>
    void FixedUpdate() {

		// Only the list that is on screen is checked: the search list while its panel is open, the
		// side strip otherwise.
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

			// Dragging the position is ignored while the floor selector is visible.
			if (!ui_select_piso.activeSelf) { 	

				userManualAdjustment();

			}
		}
    }

	/// <summary>
	/// Per-frame driver. Order matters: tooltips and compass first, then route building and arrival
	/// handling while construido is set, then the choice between the AR view, the 360 view and the
	/// overview camera.
	/// </summary>
	void Update() {

		// Nothing runs until newRedirect has assigned the agent.
		if (nav_navegante != null){
			if (datosIniciados && !pause){
				DelegateManager.setPointToLook(this.cameraPrincipal.transform.position);
				showNearTooltip(false);
            }
			// The compass stops while a menu is open, while paused or once the destination is
			// reached.
			if (!menuOpen && !pause && !pathComplete())	{
				Compass ();
			}
			if (menuListIsOpen) {
                pullToRefresh();
            }

			if (construido) // Cuando el local ya esta seleccionado y el navegante se esta desplazando.
			{

				// An agent that has slipped off the NavMesh is moved back onto the current floor's
				// area before any path is read.
				if (!nav_navegante.isOnNavMesh)
				{
					Utilities.moveAgentToNavmesh(nav_navegante, "level" + pisoActual.ToString(), this.GetComponent<RoleScene>().bigSurfaceArea);
				}
				else if (this.nav_navegante.hasPath && !pathCompute)
				{
					// The first frame with a path announces it once: distance truncated to whole
					// units, the target's area name and the company name.
					pathCompute = true;
					string dynamicData = ((int)getDistancePath()).ToString();
					string staticData2 = this.placePiso;
					string staticData = sceneDataContainer.dataBigSurface[sceneDataContainer.sesion_big_surface_id].sesion_company_name;
					roleScene.talk("DESTINATION_MULTI", new string[] { dynamicData, staticData2, staticData }); // path generado
				}
				if (pathCompute)
				{
					// distanceCorner is started once and repeats every second while this route is
					// active; toCorrectLevel and arrival cancel it.
					if (!IsInvoking("distanceCorner"))
					{
						InvokeRepeating("distanceCorner", 1f, 1f);
					}

					// Near-corner prompt: within 3 units of the next corner and a turn of 25
					// degrees or more. speechDone keeps it to one prompt per corner until
					// distanceCorner sees the next corner more than 3 units away.
					if (distance < 3 && speechDone == false)
					{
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
				}

				// In AR the floors stay hidden, so the floor display is refreshed only outside AR.
				if (stateAR == false)
				{
					showCurrentLevel();
				}

				if (estado_principal_recorrido == true && nav_navegante.isOnNavMesh)
				{

					if (pause == false)
					{
						rotarLetreros();
						DelegateManager.setPointToLook(cameraPrincipal.transform.position);
					}

					// Intro move of the camera toward cm_objet_transform, shown once after each
					// route build.
					if (vistaresuelta == false) // muestra el recorrido del método Run() cuando el local ya fue seleccionado
					{
						float velCam;
						// With no cameraSpeed set the step is 4 units per second; a set
						// cameraSpeed is used per frame as it is, so it is not scaled by frame
						// time. The same value is also used as degrees for the rotation.
						if (roleScene.cameraSpeed == 0f)
						{
							velCam = 4f * Time.deltaTime;
						}
						else
						{
							velCam = roleScene.cameraSpeed;
						}
						cameraPrincipal.transform.position = Vector3.MoveTowards(cameraPrincipal.transform.position, cm_objet_transform.position, velCam);
						cameraPrincipal.transform.rotation = Quaternion.RotateTowards(cameraPrincipal.transform.rotation, cm_objet_transform.rotation, velCam);

						// MoveTowards lands exactly on the target once within one step, so this
						// exact comparison is reached.
						if (cameraPrincipal.transform.position == cm_objet_transform.position)
						{
							nav_navegante.isStopped = false; // validación para que une vez llegue el default de la cámara empieze a computar el camino del usuario
							cameraFinish = true;
							cameraPrincipal.transform.localRotation = Quaternion.Euler(33.220f, 0, 0); // Posicion default de la camara, cuando termina la animación
							vistaresuelta = true;
							btn_run_xr.gameObject.SetActive(true);
						}
					}

					// The line is redrawn and the destination re-sent every frame while routing,
					// so route changes show up right away.
					getVectorsPath(); // Realiza el recorrido del usuario hasta un lugar determinado.
					AsignarObjetivo(objetivo_actual.position);
				}

				// On arrival at a stair with a pending target, the real target is swapped in and
				// the next frame routes to it; otherwise, once the intro camera move has ended,
				// the finish prompt runs.
				if (pathComplete())
				{

					// The pending target is found by object name, the id stored by
					// generateTargetPending.
					if (estDirecionPendiente.estado) // cambia el modo de direccionar
					{
						objetivo_actual = Utilities.findOnScene(estDirecionPendiente.id).transform;
						estDirecionPendiente.estado = false;
						estDirecionPendiente.piso = 0;
						estDirecionPendiente.id = null;
					}
					else if (cameraFinish)// Cuando el destino ha sido alcanzado.
					{
						// FINISH is spoken once, and the repeating prompts stop.
						if (runDone == true)
						{
							roleScene.talk("FINISH");
							CancelInvoke("placeToSpeak");
							CancelInvoke("speakDirection");
							CancelInvoke("distanceCorner");
							runDone = false;
						}
						// With a queued next destination, launchScene runs once; launchState stops
						// it from running again.
						if (sesion_queue && !launchState)
						{
							launchScene(false);
						}

					}
				}

			}
			else // cuando el local no ha sido seleccionado
			{

				// Before the route is built the agent follows the location marker each frame,
				// except while the user is dragging their position.
				if (datosIniciados && !ajusteManualUsuario )
				{
					nav_navegante.transform.position = new Vector3(t_gps_loc.position.x, t_gps_loc.position.y, t_gps_loc.position.z);
				}
			}

			// In AR the avatar is hidden and the camera jumps to its position once, then the gyro
			// or touch drives the view over the camera feed.
			if(stateAR == true) // se activa la seccion para hacer realidad aumentada con el layer (ar_layer)
			{
				if (user_nav.activeInHierarchy)
				{
					user_nav.SetActive(false);
					cameraPrincipal.transform.position = new Vector3(user_nav.transform.position.x, user_nav.transform.position.y, user_nav.transform.position.z);
				}
				camara360(); // Rendering del agugero donde se ve la cámara Background
			}

			// Paused, or arrived outside AR: after the intro move the camera switches once to the
			// avatar's position and then renders the 360 view, unless a menu is open.
			if (pause || (pathComplete() && !stateAR)) // Pausa el navegante y habilita la cámara 360 cuando la pathCompleted y la cámara cumplio su anumación inicial de desplazamiento
			{
				// The 360 view waits for the intro move so it does not interrupt it.
				if (cameraFinish)
				{
					if (user_nav.activeInHierarchy)
					{
						user_nav.SetActive(false);
						cameraPrincipal.transform.position = new Vector3(user_nav.transform.position.x, user_nav.transform.position.y, user_nav.transform.position.z);
					}
					if (!menuListIsOpen && !menuOpen)
					{
						camara360(); // rendering camara 360
					}
				}
			}
			else if (!stateAR && !user_nav.activeInHierarchy && !ajusteManualUsuario)
			{
				// Leaving the 360 view: pause is set to true first so PausePlay takes its resume
				// branch (speed 0.8, pause false). The avatar comes back, the camera returns to
				// the end pose of the intro move, and init tells camara360 to reset.
				pause = true;
				PausePlay();
				user_nav.SetActive(true);

				cameraPrincipal.transform.localPosition = new Vector3(cm_objet_transform.localPosition.x, cm_objet_transform.localPosition.y, cm_objet_transform.localPosition.z);
				cameraPrincipal.transform.localRotation = Quaternion.Euler(cm_objet_transform.localRotation.eulerAngles);
				init = true;
			}

		}

	}
	/// <summary>  
	/// This  is used for get all vectors from navmesh patch  
	/// and draw the line renderer on that.  
	/// </summary>  
	public void getVectorsPath()
	{
		// Rebuilds the route line from the agent's current path, only while a route is running.
		if (runing == true)
		{
			// Three or more corners: one temporary point per corner under linerender, drawn by
			// DibujarCamino, which then destroys every tagged point.
			if (nav_navegante.path.corners.Length >= 3) // 3 vertices = camino extenso
			{

				// Create gameobjects with path vectors 3D
				coordLineasObj = new GameObject[nav_navegante.path.corners.Length];
				ruta_coord = new Vector3[nav_navegante.path.corners.Length];
				// Each point is parented to linerender so its localPosition matches the line's
				// local space.
				for (int i = 0; i < nav_navegante.path.corners.Length; i++)
				{
					ruta_coord[i] = nav_navegante.path.corners[i];
					coordLineasObj[i] = new GameObject();
					coordLineasObj[i].transform.position = ruta_coord[i];
					coordLineasObj[i].transform.SetParent(linerender.transform);
					coordLineasObj[i].tag = "puntos_linea";
					coordLineasObj[i].name = "puntos_linea";
				}

				DibujarCamino(coordLineasObj);

			}
			else if (nav_navegante.path.corners.Length >= 1) // 1 vertice = cercania al camino, gameobjects con vectores pares 3d
			{
				// One or two corners: the line is first collapsed to a zero segment, then replaced
				// by a straight segment from the agent, at the target's height, to the target.
				if (linerender.GetComponent<LineRenderer>())
				{
					linerender.GetComponent<LineRenderer>().positionCount = 2;
					linerender.GetComponent<LineRenderer>().SetPosition(0, Vector3.zero);
					linerender.GetComponent<LineRenderer>().SetPosition(1, Vector3.zero);
				}

				coordLineasObj = new GameObject[2];
				coordLineasObj[0] = new GameObject();
				coordLineasObj[1] = new GameObject();
				// The agent's x and z are paired with the target's y so the segment stays level at
				// the target's height.
				coordLineasObj[0].transform.position = new Vector3(nav_navegante.transform.position.x, objetivo_actual.position.y, nav_navegante.transform.position.z); // recibe el pathnav out of navmesh, se deja asignado el mismo tanto para el x,y,z
				coordLineasObj[1].transform.position = objetivo_actual.position;

				coordLineasObj[0].transform.SetParent(linerender.transform);
				coordLineasObj[1].transform.SetParent(linerender.transform);
				coordLineasObj[0].tag = "puntos_linea";
				coordLineasObj[1].tag = "puntos_linea";

				DibujarCamino(coordLineasObj);
			}
			else
			{
				if (linerender.GetComponent<LineRenderer>())
				{
					linerender.GetComponent<LineRenderer>().positionCount = 2;
					linerender.GetComponent<LineRenderer>().SetPosition(0, Vector3.zero);
					linerender.GetComponent<LineRenderer>().SetPosition(1, Vector3.zero);
				}
			}
		}
	}
	/// <summary>  
	/// This  is used for set our current target and where to direccion  
	/// </summary>  
	/// <param name="_id_obj">it's for get current object id</param> 
	/// <param name="piso_ac">it's for get current level id</param> 
	public void Direccionar(string _id_obj, int piso_ac)
	{
		// Resolves the place id to a destination. When the place has a second entrance named id +
		// "_2", the one nearer the agent in straight distance wins; for example entrances 4 and 7
		// units away pick the first.
		Transform target = null; //Transform where the user must go

		Transform placeObject = Utilities.findOnScene(_id_obj).GetComponent<Transform>();

		Transform secondPlaceObject = null;

		// Lookup of the optional second entrance is expected to fail for places without one. The
		// exception is swallowed and secondPlaceObject stays null.
		try {
			// Hits the catch when the "_2" lookup fails; secondPlaceObject then stays null and the
			// single entrance is used.
			secondPlaceObject = Utilities.findOnScene (_id_obj + "_2").GetComponent<Transform> (); 

		} catch {

			Debug.Log ("No hay asignados pasillos de frente");
		}

		// The floor comes from places_info on places and StairData on stairs; a target with
		// neither leaves objetivo_actual as it was.
		if (placeObject != null) {


			if (secondPlaceObject != null) {

				//Verifica Vectores
				Vector3 DifVectorA = placeObject.position - nav_navegante.transform.position;
				Vector3 DifVectorB = secondPlaceObject.position - nav_navegante.transform.position;
				//Hayar la magnitud

				float magnitudVectorA = DifVectorA.magnitude;
				float magnitudVectorB = DifVectorB.magnitude;

				if (magnitudVectorA < magnitudVectorB) target = placeObject;
				else								   target = secondPlaceObject;

			} else {

				target = placeObject;
			}


			if (target.GetComponent<places_info> ()) {
				int target_lvl = target.GetComponent<places_info> ().level;
				objetivo_actual = solvedPathForTarget(piso_ac, target_lvl, target);


			} else if (target.GetComponent<StairData>()) { // si el objetivo es de tipo PacthStairDown o Up

				int target_lvl = target.GetComponent<StairData>().levelStair;
				objetivo_actual = solvedPathForTarget(piso_ac, target_lvl, target);

			}



		} else {
			
			// No place object: objetivo_actual becomes null, and AsignarObjetivo reads it in
			// Update and reiniciarRecorrido.
			objetivo_actual = null; // el camino no puede ser resuelto
		}



	}


	/// <summary>
	/// Same floor: the target itself. Higher floor: the nearest up stair on the current floor.
	/// Lower floor: the nearest down stair. In both cross-floor cases the real target is stored as
	/// pending first.
	/// </summary>
	private Transform solvedPathForTarget(int currentLevel, int targetLevel, Transform currentTarget)
    {
		if (currentLevel == targetLevel)
		{
			// A target on this floor needs no stairs, so a target pending from an earlier route is dropped.
			estDirecionPendiente.estado = false;
			return currentTarget;
		}
        else
        {
            // When no matching stair exists on the current floor, the helper returns the target
            // itself, while the pending target stays set.
            if (currentLevel < targetLevel)
            {
                generateTargetPending(currentTarget);
                return getNearUpStairs(currentLevel, currentTarget);
            }
            else
            {
                generateTargetPending(currentTarget);
                return getNearDownStairs(currentLevel, currentTarget);
            }
        }
    }


    /// <summary>
    /// Marks the target as pending under its object name, which Update later uses to find it again.
    /// </summary>
    public void generateTargetPending(Transform currentTarget)
    {
		estDirecionPendiente.estado = true;
		estDirecionPendiente.id = currentTarget.name;
		// Floor is read from places_info, else from StairData; with neither component piso keeps
		// its previous value.
		if (currentTarget.GetComponent<places_info>())
		{
			estDirecionPendiente.piso = currentTarget.GetComponent<places_info>().level;
		}
        else if (currentTarget.GetComponent<StairData>())
        {
			estDirecionPendiente.piso = currentTarget.GetComponent<StairData>().levelStair;
		}
    }

	/// <summary>
    /// Find for lift or stair, hinto the nearest up or down of the current level
    /// </summary>
	private Transform getNearUpStairs(int currentLevel, Transform currentTarget)
    {
		// Collects up stairs on the given floor and returns the one nearest the agent via
		// Utilities.getMostNearTransform; with none found it returns the target it was given.
		GameObject[] OUTDoorPatches = GameObject.FindGameObjectsWithTag("StairUp");
		List<Transform> transformStairs = new List<Transform>();
		for (int j = 0; j < OUTDoorPatches.Length; j++)
		{
			if (OUTDoorPatches[j].GetComponent<StairData>().LevelStair == currentLevel)
			{
				transformStairs.Add(OUTDoorPatches[j].transform);
			}
		}
		if(transformStairs.Count > 0)
		{
			return Utilities.getMostNearTransform(transformStairs, nav_navegante.transform);
		}
		return currentTarget;
	}

    /// <summary>
    /// Same search with the "StairDown" tag, for routes to a lower floor.
    /// </summary>
    private Transform getNearDownStairs(int currentLevel, Transform currentTarget)
    {
		GameObject[] OUTDoorPatches = GameObject.FindGameObjectsWithTag("StairDown");
		List<Transform> transformStairs = new List<Transform>();
		for (int j = 0; j < OUTDoorPatches.Length; j++)
		{
			if (OUTDoorPatches[j].GetComponent<StairData>().LevelStair == currentLevel)
			{
				transformStairs.Add(OUTDoorPatches[j].transform);
			}
		}
		if (transformStairs.Count > 0)
		{
			return Utilities.getMostNearTransform(transformStairs, nav_navegante.transform);
		}
		return currentTarget;
	}

	/// <summary>
	/// Called every 12 seconds during a route. Picks the nearest place on the current floor within
	/// radioDetect that is also a known place, and speaks its name.
	/// </summary>
	private void placeToSpeak()
	{
		for (int k = 0; k < placeToShow.Length; k++)
		{
			// nearDistance starts at 10000, so the first place inside the radius always qualifies;
			// each later one must be nearer. With places at 3 and 5 units and a radius of 6, the
			// one at 3 is spoken.
			if (nearDistance > Vector3.Distance(placeToShow[k].transform.position, nav_navegante.transform.position) && placeToShow[k].GetComponent<places_info>().level == pisoActual && Vector3.Distance(placeToShow[k].transform.position, nav_navegante.transform.position) < radioDetect)
			{
				if (placesOfThisBigSurface.Exists(x => x.datos_lugar.place_id == placeToShow[k].name))
				{
					nearDistance = Vector3.Distance(placeToShow[k].transform.position, nav_navegante.transform.position);
					placeNameToSpeak = placesOfThisBigSurface.Find(x => x.datos_lugar.place_id == placeToShow[k].name).datos_sucursal.companysubsidiary_name;
				}
			}
		}
		// Reset so the next call starts a fresh search.
		nearDistance = 10000f;

		// remover partes que pueden estar llegando, uno es el lugar y el otro es el codigo en modo nodo que es mas como una cadena de control dentro del sistema
		if (placeNameToSpeak.Contains("\n"))
		{
			// Only the text before the first line break is spoken.
			string[] nameFilter = placeNameToSpeak.Split('\n');
			placeNameToSpeak = nameFilter[0];
		}

		if (!placeNameToSpeak.Equals(string.Empty))
		{
			roleScene.talk("PLACE_REFERENCE", placeNameToSpeak);
			Debug.LogError("letrero cercano " + placeNameToSpeak);
		}

		placeNameToSpeak = string.Empty;

	}
	/// <summary>  
	/// This  is used for set our current target and where to direccion  
	/// </summary>  
	/// <param name="_obj">this is needed for navmeshagent if the user needs to go to another place</param>  
	private void AsignarObjetivo(Vector3 _obj)
	{
		// Setting pathCompare enables pathComplete; before the first call pathComplete returns
		// false.
		this.nav_navegante.SetDestination(_obj);
		pathCompare = true;
	}
	/// <summary>  
	/// This  is used for get all points in navmesh path and draw the line on that.  
	/// </summary>  
	/// <param name="puntosL">a array of gameobject</param> 
	private void DibujarCamino(GameObject[] puntosL)
	{
		// Draws only the corners on the current floor: height at least the floor's "pos_" object
		// and below the next floor's. With floors at heights 0 and 5, a point at 2 is drawn and
		// one at 6 is not.
		LineRenderer myLine = linerender.GetComponent<LineRenderer>();
		int length = 0; //Cantidad de vectores del camino
		List<int> puntosNav = null; //indices de los vectores en el array

		//traer el objeto padre del piso actual
		GameObject levelAct = cnt_levels.transform.Find("pos_" + pisoActual).gameObject;
		GameObject levelNext;
		// Transform.Find returns null for the top floor, and reading .gameObject from it throws;
		// the catch turns that into "no next floor", and only the lower bound applies.
		try
		{
			levelNext = cnt_levels.transform.Find("pos_" + (pisoActual + 1)).gameObject;
		}
		catch (Exception)
		{
			levelNext = null;
		}

		puntosNav = new List<int>();

		if (levelNext != null)
		{
			//Mirar si estos puntos estan en ese piso actual y en el próximo
			for (int j = 0; j < puntosL.Length; j++)
			{
				bool isHighLevelAct = puntosL[j].transform.position.y >= levelAct.transform.position.y;
				if (isHighLevelAct == true)
				{
					bool isHighLevelNext = puntosL[j].transform.position.y < levelNext.transform.position.y;
					if (isHighLevelNext == true)
						puntosNav.Add(j);
				}
			}
		}
		else
		{
			//Mirar si estos puntos estan en ese piso actual
			for (int j = 0; j < puntosL.Length; j++)
			{
				bool isHighLevelAct = puntosL[j].transform.position.y >= levelAct.transform.position.y;
				if (isHighLevelAct == true)
				{
					puntosNav.Add( j);
				}
			}
		}

		length = puntosNav.Count;
		// The tagged points are gathered before drawing and destroyed at the end. Destroy takes
		// effect after the frame, so their positions are still readable here.
		GameObject[] puntosLineas = GameObject.FindGameObjectsWithTag("puntos_linea");
		if (length >= 1)
		{
			// The LineRenderer is created on first use and after cambiarPisoNav destroys it, set
			// to local space so the children's localPosition values line up.
			if (myLine == null)
			{
				myLine = linerender.AddComponent<LineRenderer>();
				myLine.material = mat_linea;
				myLine.startWidth = 0.3f;
				myLine.endWidth = 0.3f;
				myLine.textureMode = LineTextureMode.Tile;
				myLine.useWorldSpace = false;
			}
			myLine.positionCount = length;

			for (int j = 0; j < length; j++)
			{
					myLine.SetPosition(j, puntosL[puntosNav[j]].transform.localPosition);
			}

			chk1.transform.localScale = new Vector3(0.02f, 0.02f, 0.02f);
			chk2.transform.localScale = new Vector3(0.02f, 0.02f, 0.02f);

			// The checkpoint markers are read from puntosL, in path order. The tag search may hold
			// other markers still pending destruction, in any order.
			chk1.transform.localPosition = puntosL[puntosNav[0]].transform.localPosition;
			chk2.transform.localPosition = puntosL[puntosNav[puntosNav.Count - 1]].transform.localPosition;
		}

		/** Here we can identify if the next around of the last point is the indicator to know if have to speak stairs or lift  **/
		if (pathComplete() == false && puntosNav.Count == 1 && !sayStairs && pathCompute && pisoActual != pisoLocal)
		{
			// Stairs prompt: with only one point on this floor and the destination on another
			// floor, the next corner's height against that point decides between up and down, once
			// per floor via sayStairs.
			sigCornerDraw = puntosL[puntosNav[puntosNav.Count - 1] + 1].transform.localPosition;
			if (sigCornerDraw.y > puntosL[puntosNav[puntosNav.Count - 1]].transform.localPosition.y)
			{
				roleScene.talk("STAIRS_UP");
				Debug.LogError("stairs up");
				sayStairs = true;
			}
			else
			{
				roleScene.talk("STAIRS_DOWN");
				Debug.LogError("stairs down");
				sayStairs = true;
			}
		}

		// Every tagged point, including ones left from earlier frames, is destroyed here.
		if (puntosLineas.Length > 0)
		{
			for (int i = 0; i < puntosLineas.Length; i++)
			{
				Destroy(puntosLineas[i]);	
			}
		}
	}

	/// <summary>
	/// Only the references are dropped; the point objects themselves are destroyed by
	/// DibujarCamino.
	/// </summary>
	public void FlushLineCoord()
    {
		ruta_coord = null;
		coordLineasObj = null;
	}

	//calculate the distance of all corners of navmeshPath
	private float getDistancePath()
	{
		// Sum of straight segments between path corners, falling back to remainingDistance when
		// there are none. Corners (0,0,0), (3,0,4), (3,0,10) give 5 + 6 = 11.
		if (nav_navegante.path.corners.Length < 1)
		{
			return nav_navegante.remainingDistance;
		}
		Vector3 prevVertex = nav_navegante.path.corners[0];
		float distanc = 0f;
		for (int i = 1; i < nav_navegante.path.corners.Length; i++)
		{
			Vector3 currentVertex = nav_navegante.path.corners[i];
			distanc += Vector3.Distance(prevVertex, currentVertex);
			prevVertex = currentVertex;
		}

		return distanc;
	}

	/// <summary>  
	///Este método reinicia el recorrido del usuario, generando un nuevo navmeshPath desde la posición del navegante y y la siguiente esquina que este delante de su posición.
	/// </summary>  

	private void reiniciarRecorrido()
	{
		// Restarts the route from the marker position. The agent is disabled around the move so
		// the transform change takes effect as a jump.
		estado_principal_recorrido = false;
		nav_navegante.enabled = false;
		nav_navegante.transform.position = t_gps_loc.position;
		nav_navegante.enabled = true;
		// Re-resolves the target from the current floor, which may pick a stair and set a pending
		// target.
		Direccionar(local, pisoActual);
		estado_principal_recorrido = true;
		Utilities.moveAgentToNavmesh(nav_navegante, "level" + pisoActual.ToString(), this.GetComponent<RoleScene>().bigSurfaceArea);
		// The agent is snapped onto the floor's NavMesh before SetDestination.
		nav_navegante.SetDestination(objetivo_actual.position);
		FlushLineCoord();
		ico_pause_play.GetComponent<Image>().sprite = sp_pause;
		nav_navegante.isStopped = false;
		// A paused tour is resumed with the new route.
		if (pause == true)
			PausePlay(); // Reanudar recorrido una vez se alcanzo la pausa
	}
	/// <summary>  
	/// Creation a first case, this method is called when all resources have wanted for show the virtual tour 
	/// </summary>  
	public void primeraCorrida()
	{
		// First route setup, using the same jump-then-route steps as reiniciarRecorrido; pisoLocal
		// records the target's floor so DibujarCamino can tell when a stairs prompt applies.
		estado_principal_recorrido = false;
		nav_navegante.enabled = false;
		nav_navegante.transform.position = t_gps_loc.position;
		nav_navegante.enabled = true;
		Direccionar(local, pisoActual);
		estado_principal_recorrido = true;
		sayStairs = false;
		pisoLocal = Utilities.findOnScene(local).GetComponent<places_info>().level;
	}
	/// <summary>  
	/// Activa el renderer de cámara de 360 grados 
	/// </summary> 
	private void camara360()
    {
		// With both sensors the camera copies the gyroscope attitude, is flipped 180 degrees about
		// its own z, then tipped 90 degrees about world x and turned by the smoothed compass yaw
		// about world y.
		if (sensorGyro && sensorCompass)
        {
			DelegateManager.setPointToLook(cameraPrincipal.transform.position);
			cameraPrincipal.transform.rotation = Input.gyro.attitude;
			cameraPrincipal.transform.Rotate(0f, 0f, 180f, Space.Self);
			// The yaw is the compass reference's heading in degrees, less the 90 the compass adds.
			cameraPrincipal.transform.Rotate(90f, compass_reference.transform.rotation.eulerAngles.y - 90, 0f, Space.World);
		}
        else
        {
			if (init == true){
				cameraPrincipal.transform.Rotate(0f,0f,0f);
				init = false;
            }
			// Without sensors a drag rotates the view: vertical drag pitches about the camera's
			// own x, horizontal drag yaws about world y. On a 1440-wide screen the factor is 0.01
			// times 20, so a 50-pixel drag turns 10 degrees.
			if (Input.touchCount > 0){// rotar camara por medio de puming del mouse or virtual joystick rotation
				DelegateManager.setPointToLook(cameraPrincipal.transform.position);
				Vector3 delta = Input.GetTouch(0).deltaPosition;
				cameraPrincipal.transform.Rotate(delta.y * (acuracy_transf_h*20) , 0f, 0f, Space.Self);
				cameraPrincipal.transform.Rotate(0f, -delta.x * (acuracy_transf_w * 20), 0f, Space.World);
			}
		}
	}

	/// <summary>  
	/// Este método aplica las imagenes de los letreros del punto destino y el outDoor de la ruta en una región concreta del mapa (supermercado) 
	/// </summary>  
	public void UbicarLetreros(List<Locales> locales_incializacion_)
	{

		// Builds a banner above each entrance of each place; a place with a "_2" entrance gets a
		// second banner. GameObject.Find skips inactive objects, so inactive places get none.
		for (int i = 0; i < locales_incializacion_.Count; i++) {

			GameObject placeObject = GameObject.Find (locales_incializacion_ [i].datos_lugar.place_id);
			GameObject secondPlaceObject = GameObject.Find (locales_incializacion_ [i].datos_lugar.place_id + "_2");

			if (placeObject != null) {
				GameObject banner = GameObject.Instantiate (prefabBannerColor);
				banner.transform.SetParent (placeObject.transform.parent);
				// Banners start at the overview scale; ajusteTerminadoTrue and the pinch gesture
				// rescale them later.
				banner.transform.localScale = scale_for_cam_ini;
				// The logo URL is stored with solicitud_descarga false, so showNearTooltip
				// requests the download only when the user first comes near.
				banner.AddComponent<TooltipData>().url_logo = locales_incializacion_ [i].datos_sucursal.companysubsidiary_image_url;
				banner.GetComponent<TooltipData>().solicitud_descarga = false;
				// 12.84 units above the place in its parent's space.
				banner.transform.localPosition = new Vector3 (placeObject.transform.localPosition.x, placeObject.transform.localPosition.y + 12.84f, placeObject.transform.localPosition.z);

				//Aplica cambios y actualización al texto		
				TextMesh tempTextMeshBanner = banner.transform.Find ("lbl").GetComponent<TextMesh> ();

				tempTextMeshBanner.text = locales_incializacion_ [i].datos_sucursal.companysubsidiary_name + "\n" + locales_incializacion_ [i].datos_lugar.place_name_id;
				Transform tempGlobo = banner.transform.Find ("globo");
				tempGlobo.GetComponent<SpriteRenderer> ().material.color = roleScene.bannerColor; //Color del banner
				tempTextMeshBanner.color = Utilities.setColorByBackGround(roleScene.bannerColor, tempTextMeshBanner);
				Transform tempLogoContainer = banner.transform.Find ("logo_container");
				Transform tempLogoContainerId = tempLogoContainer.Find ("logo_container_id");

				tempTextMeshBanner.transform.localPosition = Vector3.zero;
				tempLogoContainer.localPosition = Vector3.zero;

				tempGlobo.position = tempTextMeshBanner.GetComponent<Renderer> ().bounds.center;
				// Bubble width is set to fit the text plus a logo on the right: the factor equals
				// (text half-width + 2 × logo half-width) / bubble half-width. Text 2, logo 0.5
				// and bubble 1 give 3. Height is the logo's, plus a quarter.
				float tempStimeX = ((tempTextMeshBanner.GetComponent<Renderer> ().bounds.extents.x / tempGlobo.GetComponent<SpriteRenderer>().bounds.extents.x) + (((tempLogoContainer.GetComponent<Renderer> ().bounds.extents.x * 4) / (tempGlobo.GetComponent<SpriteRenderer>().bounds.extents.x * 2))));
				float tempStimeY = tempLogoContainer.GetComponent<Renderer> ().bounds.extents.y / tempGlobo.GetComponent<SpriteRenderer>().bounds.extents.y;
				tempGlobo.localScale = new Vector3 (tempGlobo.localScale.x * tempStimeX, tempGlobo.localScale.y * (tempStimeY + (tempStimeY/4)), 1);

				tempGlobo.localPosition = Vector3.zero;

				// The logo moves to the bubble's right end and slightly forward on z; the text
				// then moves left by 0.7 logo widths so they do not overlap.
				tempLogoContainer.Translate(new Vector3((tempGlobo.GetComponent<Renderer> ().bounds.size.x / 2) - (tempLogoContainer.GetComponent<Renderer> ().bounds.size.x / 1.5f), 0f, 0.2f), Space.Self);

				tempTextMeshBanner.transform.localPosition = tempLogoContainer.localPosition;

				tempTextMeshBanner.transform.Translate(new Vector3(-tempLogoContainer.GetComponent<Renderer>().bounds.size.x * 0.7f, 0f, 0), Space.Self);

				banner.tag = "letreros";
				// showNearTooltip finds banners by this "<id>_letrero" name.
				banner.name = locales_incializacion_ [i].datos_lugar.place_id + "_letrero";
				string tempLogoImageName = locales_incializacion_ [i].datos_lugar.place_id + "logo";
				tempLogoContainerId.name = tempLogoImageName;

			}

			if (secondPlaceObject != null) {
				GameObject banner = GameObject.Instantiate (prefabBannerColor);
				banner.transform.SetParent (secondPlaceObject.transform.parent);
				banner.transform.localScale = scale_for_cam_ini;
				banner.AddComponent<TooltipData>().url_logo = locales_incializacion_ [i].datos_sucursal.companysubsidiary_image_url;
				banner.GetComponent<TooltipData>().solicitud_descarga = false;
				banner.transform.localPosition = new Vector3 (secondPlaceObject.transform.localPosition.x, secondPlaceObject.transform.localPosition.y + 12.84f, secondPlaceObject.transform.localPosition.z);

				//Aplica cambios y actualización al texto		
				TextMesh tempTextMeshBanner = banner.transform.Find ("lbl").GetComponent<TextMesh> ();

				tempTextMeshBanner.text = locales_incializacion_ [i].datos_sucursal.companysubsidiary_name + "\n" + locales_incializacion_ [i].datos_lugar.place_name_id;
				Transform tempGlobo = banner.transform.Find ("globo");
				tempGlobo.GetComponent<SpriteRenderer> ().material.color = roleScene.bannerColor; //Color del banner
				tempTextMeshBanner.color = Utilities.setColorByBackGround(roleScene.bannerColor, tempTextMeshBanner);
				Transform tempLogoContainer = banner.transform.Find ("logo_container");
				Transform tempLogoContainerId = tempLogoContainer.Find ("logo_container_id");

				tempTextMeshBanner.transform.localPosition = Vector3.zero;
				tempLogoContainer.localPosition = Vector3.zero;

				tempGlobo.position = tempTextMeshBanner.GetComponent<Renderer> ().bounds.center;
				float tempStimeX = ((tempTextMeshBanner.GetComponent<Renderer> ().bounds.extents.x / tempGlobo.GetComponent<SpriteRenderer>().bounds.extents.x) + (((tempLogoContainer.GetComponent<Renderer> ().bounds.extents.x * 4) / (tempGlobo.GetComponent<SpriteRenderer>().bounds.extents.x * 2))));
				float tempStimeY = tempLogoContainer.GetComponent<Renderer> ().bounds.extents.y / tempGlobo.GetComponent<SpriteRenderer>().bounds.extents.y;
				tempGlobo.localScale = new Vector3 (tempGlobo.localScale.x * tempStimeX, tempGlobo.localScale.y * (tempStimeY + (tempStimeY/4)), 1);

				tempGlobo.localPosition = Vector3.zero;

				tempLogoContainer.Translate(new Vector3((tempGlobo.GetComponent<Renderer> ().bounds.size.x / 2) - (tempLogoContainer.GetComponent<Renderer> ().bounds.size.x / 1.5f), 0f, 0.2f), Space.Self);

				tempTextMeshBanner.transform.localPosition = tempLogoContainer.localPosition;

				tempTextMeshBanner.transform.Translate(new Vector3(-tempLogoContainer.GetComponent<Renderer>().bounds.size.x * 0.7f, 0f, 0), Space.Self);

				banner.tag = "letreros";
				// The second entrance's banner uses "_2_letrero", so showNearTooltip, which looks
				// up "<id>_letrero", does not toggle it.
				banner.name = locales_incializacion_ [i].datos_lugar.place_id + "_2_letrero";

				string tempLogoImageName = locales_incializacion_ [i].datos_lugar.place_id + "_2logo";
				tempLogoContainerId.name = tempLogoImageName;
			}
		}
	}

	/// <summary>
	/// Este método oculta las imagenes de los letreros del punto destino y el outDoor de la ruta en una región concreta del mapa (supermercado)
	/// </summary>
	public void OcultarLetreroFP()
    {
		// Hides each banner by disabling its three renderers; the objects stay active, so the
		// "letreros" tag search still finds them and showNearTooltip can turn them back on.
		GameObject[] OUTDoorPatches = GameObject.FindGameObjectsWithTag ("letreros");
		if (OUTDoorPatches.Length != 0) {
			for (int i = 0; i < OUTDoorPatches.Length; i++) {
				Transform tempGlobo = OUTDoorPatches [i].transform.Find ("globo");
				Transform tempTextMeshBanner = OUTDoorPatches [i].transform.Find ("lbl");
				Transform tempLogoContainer = OUTDoorPatches [i].transform.Find ("logo_container");

				//Oculta letreros
				tempLogoContainer.GetComponent<MeshRenderer> ().enabled = false;
				tempGlobo.GetComponent<SpriteRenderer> ().enabled = false;
				tempTextMeshBanner.GetComponent<MeshRenderer> ().enabled = false;
			}
		}
	}
	/// <summary>
	/// Este método cierra el tour virtual y regresa a la pantalla scene Selector de Superficies
	/// </summary>
	public void Exit()
	{
		// Time scale is restored to 1 before leaving, and both back buttons lose their listeners.
		Time.timeScale = 1;

		bnt_back_for_error.onClick.RemoveAllListeners();
		btn_back_select_level.onClick.RemoveAllListeners();

		ui_select_piso.SetActive(false);

		// Data is saved to cache before control passes to the Android side.
		roleScene.saveDataInCache();
		Debug.LogError("saved data in cache");
		// Calls a static Java method through AndroidJavaClass, passing the current activity; this
		// works only on an Android player.
		AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaClass playerActivityClass = new AndroidJavaClass("com.lantedex.unity.UnityPlayerActivity");
		playerActivityClass.CallStatic("ReturnToMainActivity", currentActivity);

	}

	void rotarLetreros()
	{
		// Obtenemos todos los letreros del la clase
		GameObject[] OUTDoorPatches = GameObject.FindGameObjectsWithTag ("letreros");

		if (OUTDoorPatches.Length != 0) {
			for (int i = 0; i < OUTDoorPatches.Length; i++) {
				Transform tempTextMeshBanner = OUTDoorPatches [i].transform.Find ("lbl");
				Transform tempSprite = OUTDoorPatches [i].transform.Find ("globo");
				// Every banner's text and bubble are set each frame to a fixed half-turn about y
				// in their local space.
				tempTextMeshBanner.localRotation = Quaternion.Euler (new Vector3 (0, -180f, 0));
				tempSprite.localRotation = Quaternion.Euler (new Vector3 (0, -180f, 0));
			}
		}
	}

	//recive to CALL PATH COMPLETE AND EXECUTE ACT TO PATHCOMPLETE IN ANOTHER COMPONENTS
	private bool pathComplete(){
		// Arrival is the agent within 0.5 units of its destination, and only after AsignarObjetivo
		// has set pathCompare.
		if(pathCompare)
        {
            float distFinal = Vector3.Distance(nav_navegante.destination, nav_navegante.transform.position);
			if (distFinal >= 0  && distFinal <= 0.5f)
			{
				return true;
			}
			return false;
		} else {
			return false;
		}
	}

	
	/// <summary>
	/// Smoothing uses Slerp with t = 3 × frame time: at 60 fps each frame covers 5 percent of the
	/// remaining angle. The target yaw is the magnetic heading plus 90 degrees.
	/// </summary>
	private void Compass()
	{
		// During manual adjustment the heading turns the arrows instead of the agent.
		if (ajusteManualUsuario)
		{
			init = false;
			/** Compass **/
			if (sensorCompass && sensorGyro)
			{
				compass_reference.transform.rotation = Quaternion.Slerp(compass_reference.transform.rotation, Quaternion.Euler(0, Input.compass.magneticHeading + 90f, 0), 3f * Time.deltaTime);
				
				if (compass_reference.transform.rotation != obj_flechas_ajuste_usuario.transform.rotation)
				{
					obj_flechas_ajuste_usuario.transform.rotation = Quaternion.Slerp(obj_flechas_ajuste_usuario.transform.rotation, compass_reference.transform.rotation, 3f * Time.deltaTime);
				}

			}

		}
		else
		{
			/** Compass **/
			if (sensorCompass && sensorGyro)
			{
				compass_reference.transform.rotation = Quaternion.Slerp(compass_reference.transform.rotation, Quaternion.Euler(0, Input.compass.magneticHeading + 90f, 0), 3f * Time.deltaTime);
				
				if (compass_reference.transform.rotation != nav_navegante.transform.rotation)
				{
					nav_navegante.transform.rotation = Quaternion.Slerp(nav_navegante.transform.rotation, compass_reference.transform.rotation, 3f * Time.deltaTime);
				}
			}
			else
			{
				//Rotar con el pulgar
				if (Input.touchCount > 0)
				{
					// Without sensors the thumb turns the agent: yaw is the rotation at touch
					// start plus horizontal drag ÷ (screenSize / 30). On a 1920 screen that is 64
					// pixels per degree, so 640 pixels turn 10 degrees.
					Touch touch = Input.GetTouch(0);

					switch (touch.phase)
					{
						// The starting yaw and finger position are stored once per touch, so the
						// angle is measured from the touch start rather than added up each frame.
						case TouchPhase.Began:
							// Store the position of where our 'press' started.
							startPosition = touch.position;

							// Store the initial rotation of the object.
							startPositionNavegant = nav_navegante.transform.rotation.eulerAngles;

							break;
						case TouchPhase.Moved:

							// Store the current position.
							actualPosition = touch.position - startPosition;
							break;
					}

					nav_navegante.transform.rotation = Quaternion.Euler(nav_navegante.transform.rotation.eulerAngles.x, startPositionNavegant.y + actualPosition.x / (screenSize/30), nav_navegante.transform.rotation.eulerAngles.z);
				}
				else
				{
					//Tomar valores originales
					startPosition = new Vector2(0f, 0f);
					// With no touch the stored drag state returns to zero.
					actualPosition = new Vector2(0f, 0f);
					startPositionNavegant = new Vector3(0f, 0f, 0f);
				}
			}
		}
	}

    /// <summary>
    /// Coroutine that switches to manual position adjustment. If the tour is paused it first calls
    /// PausePlay, which resumes walking.
    /// </summary>
    public IEnumerator startUserManualAdjustment(){

		//pausa el recorrido del usuario cuando activa los iconos de rotacion y movimiento
		if (pause)
			PausePlay();
		// The intro camera move has to finish again after adjustment, so this is cleared.
		cameraFinish = false;

		selectionBar.SetActive(true);

        // activate flotating head to dragging
        flotatingPanelUserAdjust.SetActive(true);
        // The lookup uses GameObject.Find, which only sees active objects, so it has to run before
        // user_nav is hidden below.
        Vector3 tempPosScreen = cameraPrincipal.WorldToScreenPoint(GameObject.Find("user_nav").transform.position);
        flotatingPanelUserAdjust.transform.position = tempPosScreen;

		user_nav.SetActive(false);

        acceptPosition.SetActive(true);
		// Builds the first page of buttons only when none exist yet.
		if(lastPageIndex < 1)
        {
			fillListSelection();
		}
		// One-frame-scale wait before coordinates are frozen and the arrows take over.
		yield return new WaitForSeconds(0.1f);
		/* Deshabilita la obtencion de ubicación del usuario mientras se ejecuta el ajuste manual del usuario */
		this.GetComponent<ObtenerCoordenadasDalveza>().deshabilitar_coordenadas = true;

		/* Asigna posiciones para los elementos de ajuste manual del usuario */
		v3_posicion_inicial = t_gps_loc.localPosition;

		// The arrows are placed just under the agent and the pin is shown.
		situarFlechasAjuste();
		ajusteManualUsuario = true;
		// Only one agent is enabled at a time: the user agent is disabled and the arrows' agent
		// enabled, then snapped to the current floor's NavMesh area.
		nav_navegante.enabled = false;
		obj_flechas_ajuste_usuario.GetComponent<NavMeshAgent>().enabled = true;
		
		//Mueve al navmesh mas cercano el objeto de ajuste de usuario y lo reordena en la jerarquia mientras se realiza el ajuste de usuario

		Utilities.moveAgentToNavmesh(obj_flechas_ajuste_usuario.GetComponent<NavMeshAgent>(), "level" + pisoActual.ToString(), this.GetComponent<RoleScene>().bigSurfaceArea);
		// The user agent sits under the arrows at zero offset with its local yaw zeroed, so it
		// follows every drag and turn of the arrows.
		nav_navegante.transform.SetParent(obj_flechas_ajuste_usuario.transform);
		nav_navegante.transform.localPosition = Vector3.zero;

		nav_navegante.transform.localRotation = Quaternion.Euler(nav_navegante.transform.localRotation.eulerAngles.x,0f,nav_navegante.transform.localRotation.eulerAngles.z);

		Vector3 tempPos = obj_flechas_ajuste_usuario.transform.position;
	}


	/// <summary>
	/// Sets every banner to the given local scale.
	/// </summary>
	private void escalarLetreros(Vector3 new_scale)
	{ // escala los letreros de la ruta
		GameObject[] OUTDoorPatches = GameObject.FindGameObjectsWithTag ("letreros");
		if (OUTDoorPatches.Length != 0) {
			for (int i = 0; i < OUTDoorPatches.Length; i++) {
				OUTDoorPatches [i].transform.localScale = new_scale;
			} 
		}
	}

	public void situarFlechasAjuste()
	{
		pin.SetActive (true);
		user_nav.SetActive (false);
		// The arrows sit 0.056 units below the agent in local space.
		obj_flechas_ajuste_usuario.transform.localPosition = new Vector3(nav_navegante.transform.localPosition.x, nav_navegante.transform.localPosition.y - 0.056f, nav_navegante.transform.localPosition.z);
	}

    /// <summary>
    /// Commits the adjusted position and starts the route: the marker and snapshot take the arrows'
    /// local pose, and construido with vistaresuelta false makes Update build the route and replay
    /// the intro camera move.
    /// </summary>
    public void ajusteTerminadoTrue()
    {
		user_nav.SetActive(true);
        pin.SetActive(false);
        flotatingPanelUserAdjust.SetActive(false);
        ajusteManualUsuario = false;
		roleScene.disabledDetectOutUser();
        ui_ajuste_us.SetActive(false);

		t_gps_loc.localPosition = obj_flechas_ajuste_usuario.transform.localPosition;
		v3_posicion_inicial = obj_flechas_ajuste_usuario.transform.localPosition;
		ui_run.SetActive(true);

		construido = true;
		vistaresuelta = false;
		lbl_direccion.text = nombre_local;
		// Call nav_Target
		nav_navegante.enabled = true;

		// The arrows' agent is turned off again now that the user agent has been re-enabled.
		obj_flechas_ajuste_usuario.GetComponent<NavMeshAgent> ().enabled = false;
		/* variables de escala para reducir los elementos durante el recorrido */

		escalarLetreros(scale_for_cam_run);

		// Computes the route from the current floor; a target on another floor leaves a pending
		// target.
		Direccionar(local, pisoActual); // call for getting the corresponding path with null data

		runing = true;

		// The agent goes back to its original parent after routing, keeping its world position.
		nav_navegante.transform.SetParent(lastParentNav);

		// Cleared so Update announces the new path once it exists.
		pathCompute = false;

		// Place prompts every 12 seconds starting at 12, direction prompts every 12 seconds
		// starting at 6, so the two alternate six seconds apart.
		InvokeRepeating("placeToSpeak", 12f, 12f); // entre letreros
		InvokeRepeating("speakDirection", 6f, 12f); // entre esquinas de navmesh
	}

	private void distanceCorner()
	{
		// Corner 0 is where the path starts, near the agent. Both vectors point backward along
		// their legs, which gives the same angle as the forward legs.
		if (nav_navegante.path.corners.Length > 2)
		{
			currentVector = nav_navegante.path.corners[0];
			nextVector = nav_navegante.path.corners[1];
			nextVectorCorner = nav_navegante.path.corners[2];

			heading = nextVector - nextVectorCorner;
			current = currentVector - nextVector;
			distance = Vector3.Distance(currentVector, nextVector);
			// Angle is signed about world up. Walking along +z and then turning toward +x gives
			// current (0,0,-1) and heading (-1,0,0), a result of +90, which speakDirection and
			// Update treat as a right turn.
			dir = Vector3.SignedAngle(current, heading, Vector3.up);
			// Once the next corner is more than 3 units away, a near-corner prompt may be spoken
			// again.
			if (distance > 3f)
			{
				speechDone = false;
			}
		}
		else
		{
			// With two corners or fewer there is no turn ahead: distance becomes 50 and dir 0.
			distance = 50;
			dir = 0;
		}
	}

	private void speakDirection()
	{
        distanceCorner();

		// Distance is truncated to whole units for speech.
		int distan = (int)distance;

		// More than 50 units: straight-ahead prompt with the distance.
		if (distance > 50)
		{
			roleScene.talk("FRONT_GUIE_DISTANCE", distan.ToString());
		}

		// Between 3 and 50 units, a left, right or straight prompt with distance; within 3 units
		// Update gives the near-corner prompt. Exactly 50, the value when no corner is ahead, says
		// nothing.
		if (distance > 3 && distance < 50)
		{
			speechDone = false;
			if (dir <= -25)
			{
				roleScene.talk("TURN_LEFT_GUIE_DISTANCE", distan.ToString());
			}
			else if (dir >= 25)
			{
				roleScene.talk("TURN_RIGTH_GUIE_DISTANCE", distan.ToString());
			}
			else
			{
				roleScene.talk("FRONT_GUIE_DISTANCE", distan.ToString());
			}
		}
	}

	/// <summary>  
	/// Método que actualiza el piso al cual el navegante quiere llegar
	/// </summary>
	/// <param name="piso">Piso hace referenica se actualiza en el método NavBtnPisoPos</param> 
	public void cambiarPisoNav(int piso) {

		// Outside manual adjustment, a floor change returns to the adjustment screen and clears
		// construido, which stops routing in Update.
		if (!ajusteManualUsuario) {
			ui_run.SetActive (false);
			ui_ajuste_us.SetActive (true);
			selectionBar.SetActive (true);
			estado_principal_recorrido = true; // Animacion de desplazamiento inicial de la cámara
			construido = false;
		}

		// The camera jumps to the third waypoint, the far end of the intro path.
		cameraPrincipal.transform.position = cm_objet_transform_3.position;
		cameraPrincipal.transform.rotation = cm_objet_transform_3.rotation;

		// The line component is removed; DibujarCamino creates it again on the next draw.
		Destroy(linerender.GetComponent<LineRenderer>());

		GameObject lbl_piso_actual = GameObject.Find("lbl_piso_actual");
		if (lbl_piso_actual)
		{
			lbl_piso_actual.GetComponent<Text>().text = Utilities.getLevelName(pisoActual, infoLevel);
		}
		// Labels are set from pisoActual, which this method does not change; level_act receives
		// the new floor.
		lbl_piso_actual_run.text = Utilities.getLevelName(pisoActual, infoLevel);

		// The marker and arrows move to the floor height, the agent is snapped to that floor's
		// NavMesh area, and the floor display is refreshed.
		this.GetComponent<level_act>().setCurrentLevel(piso);
		setPosForLevelTGPS(piso);
		Utilities.moveAgentToNavmesh(nav_navegante, "level" + piso.ToString(), this.GetComponent<RoleScene>().bigSurfaceArea);
		showCurrentLevel();
		FlushLineCoord();
		showNearTooltip(true);

		// During adjustment the user agent stays disabled so only the arrows move.
		if (ajusteManualUsuario) {

			nav_navegante.enabled = false;
		}
	}

	/// <summary>  
	/// Calculate the level that the user is in using his Y position.
	/// </summary>  
	private void calculateLevelOfPlaces()
	{
		// Gives each place object a floor by height: floor j when it lies strictly between the
		// "pos_j" and "pos_(j+1)" heights.
		GameObject[] list_puntos = GameObject.FindGameObjectsWithTag("objetivo");
		for (int i = 0; i < list_puntos.Length; i++)
		{
			
			int currentLevel = 0;
			for (int j = 1; j <= n_levels; j++)
			{
				bool isHighLevelAct = false;
				bool isHighLevelNext = false;
				// Floors below the top are tested against the next floor's height; if none
				// matches, the loop ends on j = n_levels. With floors at 0, 5 and 10, a place at 7
				// gets 2, one at 12 gets 3, and one at -1 or exactly at 5 also gets 3.
				if (j < n_levels)
				{
					GameObject levelAct = cnt_levels.transform.Find("pos_" + j).gameObject;
					GameObject levelNext = cnt_levels.transform.Find("pos_" + (j + 1)).gameObject;
					isHighLevelAct = list_puntos[i].transform.position.y > levelAct.transform.position.y;
					isHighLevelNext = list_puntos[i].transform.position.y < levelNext.transform.position.y;

					if ((isHighLevelAct && isHighLevelNext) == true)
					{
						currentLevel = j;
						break;
					}
				}
				else
				{
					currentLevel = j;
				}
			}
			list_puntos[i].GetComponent<places_info>().level = currentLevel;
		}
	}
	/// <summary>  
	/// Start the virtual Tour using the coordinates of qr,  
	/// Detect Camera, Initial Position for Rottation and starts pieces of code beside  
	/// </summary>  
	private void runComponents()
	{
		// Ubicar_Dalveza.getXY converts longitude and latitude; its second value is used as x and
		// its first, negated, as z, with y taken from the starting floor's "pos_" height.
		double[] returnedData = GetComponent<Ubicar_Dalveza>().getXY(sceneDataContainer.coordenadasOriginales.longitude, sceneDataContainer.coordenadasOriginales.latitude);
		placeToShow = GameObject.FindGameObjectsWithTag("objetivo");


		Vector3 lvlHeightForRunUser = cnt_levels.transform.Find("pos_" + pisoActual).position; // nivel en que empieza inicialmente
		Debug.Log("gps antes de la asignacion  " + t_gps_loc.position);
		// Agent, location marker and adjustment arrows all start at the same converted point.
		nav_navegante.transform.position = new Vector3((float)returnedData[1], lvlHeightForRunUser.y,
			(float)(-returnedData[0]));
		t_gps_loc.position = new Vector3((float)returnedData[1], lvlHeightForRunUser.y, (float)(-returnedData[0]));
		obj_flechas_ajuste_usuario.transform.position = new Vector3((float)returnedData[1], lvlHeightForRunUser.y, (float)(-returnedData[0]));

		Debug.Log("gps luego de la asignacion  " + t_gps_loc.position);
		Debug.Log("Nav luego de la asignacion  " + nav_navegante.transform.position);
		/** posicionar cámara **/
		cam_preview.depth = -2f;
		/*variable empleada para almacenar el id del objeto pendiente*/
		estDirecionPendiente.estado = false;
		// No target is pending at start.
		estDirecionPendiente.id = null;
		estDirecionPendiente.piso = 0;
		/*verificacion de variables completas*/
		datosIniciados = true;
		// 0.8 is the walking speed that PausePlay also restores on resume.
		nav_navegante.speed = 0.8f; // velocidad de recorrido.

		// Banners are built, then hidden further down by OcultarLetreroFP until showNearTooltip
		// reveals nearby ones.
		UbicarLetreros(placesOfThisBigSurface); //Ubicando cada Letrero en su posición, sea al frente o en su espalda

		float acuracyWidth = 1440f;
		float acuracyHeight = 2560f;
		// Touch rotation factor for camara360, scaled to a 1440 × 2560 reference: on a 1080-wide
		// screen this is 14.4 / 1080 ≈ 0.0133.
		acuracy_transf_w = (acuracyWidth * 0.01f / Screen.width);
		acuracy_transf_h = (acuracyHeight * 0.01f / Screen.height);




		screenSize = Mathf.Max(Screen.width,Screen.height);// esta variable controla parte de redndimiento de camara del joystick
		
		// One-finger drag gain, proportional to the surface area read from RoleScene.
		factorIncreaseMoveByZoom = (this.GetComponent<RoleScene>().bigSurfaceArea * 0.6f);
		

		ajusteManualUsuario = false;

		ui_run.SetActive(false);
		ui_menu.SetActive(false);
		ui_menu_list.SetActive(false);
		speechPanel.SetActive(false);
		// recentralizar usuario en el centro de los pasillos ok
		ui_ajuste_us.SetActive(true);

		// eventos de controles de botones de aplicación

		btn_restar_rec.onClick.AddListener(delegate { reiniciarRecorrido(); });
		// These listeners are added on every call of runComponents.
		btn_pause_play.onClick.AddListener(delegate { PausePlay(); });

		// With the target found, its company name and area name are read for the label and the
		// path announcement, and the route is resolved.
		if (localFound)
		{
			List<Locales> t_placeList = placesOfThisBigSurface;
			if (t_placeList.Exists(x => x.datos_lugar.place_id == local))
			{
				nombre_local = t_placeList.Find(x => x.datos_lugar.place_id == local).datos_sucursal.companysubsidiary_name;

				placePiso = t_placeList.Find(x => x.datos_lugar.place_id == local).datos_lugar.place_area_name;
			}
			lbl_direccion.text = "" + nombre_local;
			Direccionar(local, pisoActual); //Hallar Ruta a donde me tengo que dirigir primero
		}

		// All banners start hidden.
		OcultarLetreroFP(); // Se ocullatan todos los letreros outdoor del area

		estado_principal_recorrido = true; // Animacion de desplazamiento inicial de la cámara

		construido = false;
		nav_navegante.enabled = true;
		// The agent starts stopped; Update releases it when the intro camera move ends.
		nav_navegante.isStopped = true;
		// primeraCorrida also records the target's floor in pisoLocal.
		primeraCorrida();

		lbl_piso_actual_run.text = Utilities.getLevelName(pisoActual, infoLevel);

		roleScene.enabledDetectOutUser();

		showNearTooltip(false);
	}

	private void PausePlay()
	{
		if (pause)
		{
			// Pause is done through speed (0.8 walking, 0 stopped), not isStopped, so the agent
			// keeps its path.
			nav_navegante.speed = 0.8f;
			pause = false;
			ico_pause_play.GetComponent<Image>().sprite = sp_pause;
			lbl_pause_play.text = "Detener";
		}
		else
		{
			nav_navegante.speed = 0.0f;
			pause = true;
			ico_pause_play.GetComponent<Image>().sprite = sp_reload;
			lbl_pause_play.text = "Caminar";
		}
	}

	/// <summary>  
	/// Method that show near places with tooltip word 
	/// </summary>  
	private void showNearTooltip(bool hideOthersLevels)
    {
		// On the current floor, banners within radioDetect of the agent are shown and others
		// hidden; on other floors they are hidden only when hideOthersLevels is true.
		for (int i = 0; i < placeToShow.Length; i++)
		{
			// se añade informacion del lugar
			string placeShowLevel = placeToShow[i].GetComponent<places_info>().level.ToString();

			string placeShowName = placeToShow[i].name;
			bool placeShowIsSameLevelWid = placeToShow[i].GetComponent<places_info>().level == pisoActual;

			// Banners are found by the "<id>_letrero" name given when they were built.
			GameObject tooltip = Utilities.findOnScene(placeToShow[i].name + "_letrero");

			if (placeShowIsSameLevelWid == true)
			{
				float distanceUserToPlace = Vector3.Distance(placeToShow[i].transform.position, nav_navegante.transform.position);
				bool isNearDistance = Vector3.Distance(placeToShow[i].transform.position, nav_navegante.transform.position) < radioDetect;

				if (isNearDistance == true)
				{
					if (tooltip != null)
					{
						// The logo download is requested once per banner, on the first frame it
						// comes into range.
						if (!tooltip.GetComponent<TooltipData>().solicitud_descarga)
                        {
							dowloadImgPlaceLogoExterna(placeToShow[i].name, "logo", tooltip.GetComponent<TooltipData>().url_logo);
							tooltip.GetComponent<TooltipData>().solicitud_descarga = true;
						}
						Transform tempGlobo = tooltip.transform.Find("globo");
						Transform tempTextMeshBanner = tooltip.transform.Find("lbl");
						Transform tempLogoContainer = tooltip.transform.Find("logo_container");

						//Oculta o Muestra letreros
						tempLogoContainer.GetComponent<MeshRenderer>().enabled = true;
						tempGlobo.GetComponent<SpriteRenderer>().enabled = true;
						tempTextMeshBanner.GetComponent<MeshRenderer>().enabled = true;

					}
				}
				else
				{
					if (tooltip != null)
					{
						Transform tempGlobo = tooltip.transform.Find("globo");
						Transform tempTextMeshBanner = tooltip.transform.Find("lbl");
						Transform tempLogoContainer = tooltip.transform.Find("logo_container");

						//Oculta o Muestra letreros
						tempLogoContainer.GetComponent<MeshRenderer>().enabled = false;
						tempGlobo.GetComponent<SpriteRenderer>().enabled = false;
						tempTextMeshBanner.GetComponent<MeshRenderer>().enabled = false;

					}
				}
			}
            else
            {
				// ocultar los demas tooltips, para buscar performance
				if (hideOthersLevels && tooltip != null)
                {
					// Hiding other floors' banners uses the same three renderers as the in-range
					// case.
					Transform tempGlobo = tooltip.transform.Find("globo");
					Transform tempTextMeshBanner = tooltip.transform.Find("lbl");
					Transform tempLogoContainer = tooltip.transform.Find("logo_container");

					//Oculta o Muestra letreros
					tempLogoContainer.GetComponent<MeshRenderer>().enabled = false;
					tempGlobo.GetComponent<SpriteRenderer>().enabled = false;
					tempTextMeshBanner.GetComponent<MeshRenderer>().enabled = false;
				}
            }


		}
	}

	public void showCurrentLevel()
	{
		// Reads the floor level_act currently detects; 0 means none detected.
		int detectedLevel = 0;

		//Marcar el siguiente piso en el compass
		detectedLevel = this.GetComponent<level_act>().get_lvl_act();


		// Only the current floor's model stays visible, and outside AR it is turned on.
		for (int i = 0; i < n_levels; i++)
		{

			//Ocultar parcialmente los pisos
			if (pisoActual == (i + 1))
			{
				if (!stateAR) pisos[i].SetActive(true);

				// The route line is redrawn once per floor change, and the stairs prompt is
				// re-armed for the new floor.
				if (control_linea_piso != pisoActual && nav_navegante != null)
				{
					getVectorsPath();
					control_linea_piso = pisoActual;
					sayStairs = false;
				}
			}
			else {
				pisos[i].SetActive(false);
			}

			lbl_piso_actual_run.text = Utilities.getLevelName(pisoActual, infoLevel);

		}
		//Assign Level to LocationGps
		if (detectedLevel != 0)
		{
			// The label is written before the detected floor replaces pisoActual, so it shows the
			// old floor until the next call.
			lbl_piso_actual_run.text = Utilities.getLevelName(pisoActual, infoLevel);
			pisoActual = detectedLevel;
		}
	}

	/// <summary>
	/// Finger-to-finger vector captured when a two-finger rotation starts; later frames measure
	/// their angle against it.
	/// </summary>
	private Vector2 startVector;

    /// <summary>
    /// Set in runComponents to 0.6 × the surface area; one-finger drags scale by it and by zoomDif.
    /// </summary>
    private float factorIncreaseMoveByZoom;

	// animat component child of side Selection Places
	Vector3[] worldCornersRectDinamicSide = new Vector3[4];
	/// <summary>
	/// Reused four-corner buffers that GetWorldCorners fills in the pull-to-refresh checks, ordered
	/// bottom-left, top-left, top-right, bottom-right.
	/// </summary>
	Vector3[] worldCornersRectStaticSide = new Vector3[4];
    Vector3[] worldCornersRectDinamicSerch = new Vector3[4];
    Vector3[] worldCornersRectStaticSerch = new Vector3[4];

	/// <summary>
	/// Fingers must start more than 20 pixels apart, compared by squared length, for two touches to
	/// count as a rotation.
	/// </summary>
	private float rotGestureWidth = 20f;
	/// <summary>
	/// Rotations of 3 degrees or less are ignored, which absorbs jitter.
	/// </summary>
	private float rotAngleMinimum = 3f;

	// user position obtein from dragging hand in camera of mobile user
	Vector2 startPosition = new Vector2(0f, 0f);
	/// <summary>
	/// Drag offset from the touch start, used by Compass without sensors.
	/// </summary>
	Vector2 actualPosition = new Vector2(0f, 0f);

	//navegante rotation in rotation container gyroscopic
	Vector3 startPositionNavegant = new Vector3(0f, 0f, 0f);

    public void userManualAdjustment()
    {
		// Called from FixedUpdate during manual adjustment; the floor display is kept in sync
		// first.
		showCurrentLevel();
		// move commands
		if (Input.touchCount > 0)
		{
			// Touches that begin over UI are ignored, so buttons and lists do not move the arrows.
			if (!EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
			{
				switch (Input.touchCount)
				{
					// One finger moves the arrows in their own space, with no rotation gesture
					// active.
					case 1:

						initialRotationEuler = Vector3.zero;
						rotatingGesture = false;
						Vector3 fingerPosition = Input.GetTouch(0).deltaPosition;
						// Drag is measured against a tenth of the screen width: on a 1080-wide
						// screen, a vertical drag of -54 pixels gives 0.5, so 25 forward plus the
						// zoom term (area × 0.6 × zoomDif / 100 × 0.5), times frame time.
						float adjustMove = Screen.width * 0.1f;
						float gradeAngleMobile = -fingerPosition.y / adjustMove;
						float gradeAngleMobileDeltaX = -fingerPosition.x / adjustMove;

						float moveX = 50 * gradeAngleMobile;
						float moveZ = 50 * gradeAngleMobileDeltaX;

						float moveXByZoom = factorIncreaseMoveByZoom * (zoomDif / 100) * gradeAngleMobileDeltaX;
						float moveZByZoom = factorIncreaseMoveByZoom * (zoomDif / 100) * gradeAngleMobile;

                        // A finger held still moves nothing.
                        if (Input.GetTouch(0).phase == TouchPhase.Stationary)
                        {
							moveX = 0;
							moveZ = 0;
							moveZByZoom = 0;
							moveXByZoom = 0;
						}

						obj_flechas_ajuste_usuario.transform.Translate(
								Time.deltaTime * (moveZ + moveXByZoom),
								  0,
								  Time.deltaTime * (moveX + moveZByZoom), Space.Self);					
						break;

					// Two fingers rotate the arrows, and the same frame's pinch also moves the
					// camera along its waypoint path.
					case 2:

						if (Input.GetTouch(1).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Stationary)
						{
							if (!rotatingGesture)
							{
								startVector = Input.GetTouch(1).position - Input.GetTouch(0).position;
								// A rotation starts only when the fingers are more than 20 pixels
								// apart, and the arrows' rotation at that moment is kept as the
								// base.
								rotatingGesture = startVector.sqrMagnitude > rotGestureWidth * rotGestureWidth;
								initialRotationEuler = obj_flechas_ajuste_usuario.transform.rotation.eulerAngles;
							}
							else
							{
								Vector2 vectorCorrection = Input.GetTouch(1).position - Input.GetTouch(0).position;
								float angleGrades = Vector2.Angle(startVector, vectorCorrection);
								// Vector2.Angle has no sign; the z of the cross product supplies
								// it. Turning the fingers 10 degrees counterclockwise on screen
								// gives a positive z, so the yaw becomes base + 10.
								Vector3 cross = Vector3.Cross(startVector, vectorCorrection);

								if (angleGrades > rotAngleMinimum)
								{
									if (cross.z > 0)
									{
										obj_flechas_ajuste_usuario.transform.rotation = Quaternion.Euler(new Vector3(initialRotationEuler.x, initialRotationEuler.y + angleGrades, initialRotationEuler.z));
									}
									else if (cross.z < 0)
									{
										obj_flechas_ajuste_usuario.transform.rotation = Quaternion.Euler(new Vector3(initialRotationEuler.x, initialRotationEuler.y - angleGrades, initialRotationEuler.z));
									}
								}
							}
						}
						// Lifting the second finger ends the rotation, so the next one starts from
						// a fresh base.
						if (Input.GetTouch(1).phase == TouchPhase.Ended)
						{
							rotatingGesture = false;
							initialRotationEuler = Vector3.zero;
						}


						// Pinch distance change: positive when the fingers move together, negative
						// when they spread.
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

                        // The change becomes a percentage of the camera path: 10 pixels on a
                        // 1000-wide screen gives 3 percent, so a 40-unit path moves 1.2 units.
                        float movePorcentageByScreenCamera = (((deltaMagnitudeDiff * 3) * 100) / Screen.width);
						float distanceRunTotalToMove = ((totalDistanceRoute) * (movePorcentageByScreenCamera / 100)); // se busca saber la longitud total del camino que se recorre y se coloca en el desplazamiento percentaje dado al scroll.

						Vector3 cameraPos = cameraPrincipal.gameObject.transform.position;
						float distanceCameraToFirstMiddlePoint = Vector3.Distance(cameraPos, cm_objet_transform.position);
						float distanceFirstMiddlePointToSecondMiddlePoint = Vector3.Distance(cm_objet_transform.position, cm_objet_transform_2.position);
						float distanceAnimationTotalRun = (Vector3.Distance(cm_objet_transform.position, cm_objet_transform_2.position)) + (Vector3.Distance(cm_objet_transform_2.position, cm_objet_transform_3.position));
						float distanceFaltante = 0;
						// On the first leg the camera pitch is blended by how far along the leg it
						// is: a quarter of the way from 30 to 60 degrees gives 37.5.
						if (distanceCameraToFirstMiddlePoint <= distanceFirstMiddlePointToSecondMiddlePoint)
						{
							float totalDistance = Vector3.Distance(cm_objet_transform.position, cm_objet_transform_2.position);
							float distance = Vector3.Distance(cm_objet_transform.position, cameraPos);
							distanceFaltante = distance;
							float percentageMove = (distance * 100) / totalDistance;
							float sumRotate = cm_objet_transform_2.localRotation.eulerAngles.x - cm_objet_transform.localRotation.eulerAngles.x;
							float sumRotatePercentage = (sumRotate * percentageMove) / 100;
							float sumPreviusRotation = cm_objet_transform.localRotation.eulerAngles.x;
							float rotationFinalToCameraEuler = sumRotatePercentage + sumPreviusRotation;
							Vector3 rotationToMoveCamera = new Vector3(rotationFinalToCameraEuler, 0f, 0f);
							cameraPrincipal.gameObject.transform.localRotation = Quaternion.Euler(rotationToMoveCamera);

							// Spreading moves toward the first waypoint, stopping within 1 unit of
							// it; pinching moves toward the second.
							if (deltaMagnitudeDiff < 0)
							{

								if (Vector3.Distance(cm_objet_transform.position, cameraPos) >= 1.0f)
								{
									Vector3 dir = (cm_objet_transform.localPosition - cameraPrincipal.gameObject.transform.localPosition).normalized;
									cameraPrincipal.gameObject.transform.localPosition -= dir * distanceRunTotalToMove;
								}
							}
							else
							{
								Vector3 dir = (cm_objet_transform_2.localPosition - cameraPrincipal.gameObject.transform.localPosition).normalized;
								cameraPrincipal.gameObject.transform.localPosition += dir * distanceRunTotalToMove;
							}

						}
						else
						{
							float totalDistance = Vector3.Distance(cm_objet_transform_3.position, cm_objet_transform_2.position);
							float distance = Vector3.Distance(cm_objet_transform_2.position, cameraPos);
							distanceFaltante = distanceFirstMiddlePointToSecondMiddlePoint + distance;
							float percentageMove = (distance * 100) / totalDistance;
							float sumRotate = cm_objet_transform_3.localRotation.eulerAngles.x - cm_objet_transform_2.localRotation.eulerAngles.x;
							float sumRotatePercentage = (sumRotate * percentageMove) / 100;
							float sumPreviusRotation = cm_objet_transform_2.localRotation.eulerAngles.x;
							float rotationFinalToCameraEuler = sumRotatePercentage + sumPreviusRotation;
							Vector3 rotationToMoveCamera = new Vector3(rotationFinalToCameraEuler, 0f, 0f);
							cameraPrincipal.gameObject.transform.localRotation = Quaternion.Euler(rotationToMoveCamera);

							// On the second leg spreading moves back toward the second waypoint,
							// and pinching moves toward the third, stopping within 1 unit of it.
							if (deltaMagnitudeDiff < 0)
							{
								Vector3 dir = (cm_objet_transform_2.localPosition - cameraPrincipal.gameObject.transform.localPosition).normalized;
								cameraPrincipal.gameObject.transform.localPosition -= dir * distanceRunTotalToMove;
							}
							else
							{
								if (Vector3.Distance(cm_objet_transform_3.position, cameraPos) >= 1.0f)
								{
									Vector3 dir = (cm_objet_transform_3.localPosition - cameraPrincipal.gameObject.transform.localPosition).normalized;
									cameraPrincipal.gameObject.transform.localPosition += dir * distanceRunTotalToMove;

								}
							}
						}

						// zoomDif is the camera's progress along the whole path as a percentage,
						// and the banner scale is blended linearly from the run scale (0) to the
						// overview scale (100): with scales 0.5 and 1.5, 30 percent gives 0.8.
						zoomDif = (distanceFaltante * 100) / distanceAnimationTotalRun;
						float dif_zoom = scale_for_cam_ini.x - scale_for_cam_run.x;
						float new_valueScale = (dif_zoom * zoomDif / 100) + scale_for_cam_run.x;
						Vector3 scaleZoom = new Vector3(new_valueScale, new_valueScale, new_valueScale);
						escalarLetreros(scaleZoom);

                        break;
				}

				// A second movement step in the same frame: with sensors one finger translates
				// again by delta ÷ (screenSize / 20); without them one finger moves forward only
				// and two fingers turn.
				if (Input.touchCount > 0)
                {
					if (!EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
					{
						if (Input.touchCount > 0)
						{
							Vector3 fingerDelta = (Vector3)Input.GetTouch(0).deltaPosition;
							if (sensorCompass && sensorGyro)
							{
								if (Input.touchCount == 1)
									obj_flechas_ajuste_usuario.transform.Translate(-fingerDelta.x / (screenSize / 20), 0f, -fingerDelta.y / (screenSize / 20), Space.Self);
							}
							else
							{
								if (Input.touchCount == 1)
									obj_flechas_ajuste_usuario.transform.Translate(0f, 0f, -fingerDelta.y / (screenSize/30), Space.Self);
								if (Input.touchCount == 2)
									obj_flechas_ajuste_usuario.transform.Rotate(0f, fingerDelta.x / (screenSize/9), 0f, Space.Self);
							}
						}

						DelegateManager.setPointToLook(cameraPrincipal.gameObject.transform.position);


						// The location marker copies the arrows' local pose each frame, so
						// ajusteTerminadoTrue and the GPS-follow logic see the adjusted spot.
						Vector3 obj_transform_position = obj_flechas_ajuste_usuario.transform.localPosition;
						Quaternion obj_transform_rotation = obj_flechas_ajuste_usuario.transform.localRotation;
						t_gps_loc.localPosition = obj_transform_position;
						t_gps_loc.localRotation = obj_transform_rotation;
					}
				}

				// Another pinch step when two fingers are down, moving the camera by pixel change
				// ÷ (screenSize / 60), which is 32 pixels per unit on a 1920 screen, and rescaling
				// the banners again with the same blend.
				if (Input.touchCount == 2 && !EventSystem.current.IsPointerOverGameObject())
                {
					// Control Zoom and rotation

					Touch touchZero2 = Input.GetTouch(0);
					Touch touchOne2 = Input.GetTouch(1);
					Vector2 touchZeroPrevPos2 = touchZero2.position - touchZero2.deltaPosition;
					Vector2 touchOnePrevPos2 = touchOne2.position - touchOne2.deltaPosition;
					float prevTouchDeltaMag2 = (touchZeroPrevPos2 - touchOnePrevPos2).magnitude;
					float touchDeltaMag2 = (touchZero2.position - touchOne2.position).magnitude;
					float deltaMagnitudeDiff2 = prevTouchDeltaMag2 - touchDeltaMag2;
					Vector3 cameraPos2 = cameraPrincipal.gameObject.transform.position;
					Vector3 rotateCamera = cameraPrincipal.gameObject.transform.localRotation.eulerAngles;
					
					Vector3 rotateYObj = cm_objet_transform.rotation.eulerAngles;
					
					Vector3 rotateYObj_2 = cm_objet_transform_2.rotation.eulerAngles;
					
					Vector3 rotateYObj_3 = cm_objet_transform_3.rotation.eulerAngles;
					
					float distanceCameraToFirstMiddlePoint = Vector3.Distance(cameraPos2, cm_objet_transform.position);
					float distanceFirstMiddlePointToSecondMiddlePoint = Vector3.Distance(cm_objet_transform.position, cm_objet_transform_2.position);
					float distanceFaltante = 0;
					float distanceAnimationTotalRun = distanceFirstMiddlePointToSecondMiddlePoint + (Vector3.Distance(cm_objet_transform_2.position, cm_objet_transform_3.position));
					if (distanceCameraToFirstMiddlePoint <= distanceFirstMiddlePointToSecondMiddlePoint)
					{
						float totalDistance = Vector3.Distance(cm_objet_transform.position, cm_objet_transform_2.position);
						float distance = Vector3.Distance(cm_objet_transform.position, cameraPos2);
						distanceFaltante = distance;
						float percentageMove = (distance * 100) / totalDistance;
						float sumRotate = cm_objet_transform_2.localRotation.eulerAngles.x - cm_objet_transform.localRotation.eulerAngles.x;
						float sumRotatePercentage = (sumRotate * percentageMove) / 100;
						float sumPreviusRotation = cm_objet_transform.localRotation.eulerAngles.x;
						float rotationFinalToCameraEuler = sumRotatePercentage + sumPreviusRotation;
						Vector3 rotationToMoveCamera = new Vector3(rotationFinalToCameraEuler, 0f, 0f);
						cameraPrincipal.gameObject.transform.localRotation = Quaternion.Euler(rotationToMoveCamera);

						if (deltaMagnitudeDiff2 < 0)
						{

							if (Vector3.Distance(cm_objet_transform.position, cameraPos2) >= 1.0f)
							{
								Vector3 dir = (cm_objet_transform.localPosition - cameraPrincipal.gameObject.transform.localPosition).normalized;
								cameraPrincipal.gameObject.transform.localPosition -= dir * (deltaMagnitudeDiff2 / (screenSize /60));
							}
						}
						else
						{
							Vector3 dir = (cm_objet_transform_2.localPosition - cameraPrincipal.gameObject.transform.localPosition).normalized;
							cameraPrincipal.gameObject.transform.localPosition += dir * (deltaMagnitudeDiff2 / (screenSize / 60));
						}

					}
					else
					{
						float totalDistance = Vector3.Distance(cm_objet_transform_3.position, cm_objet_transform_2.position);
						float distance = Vector3.Distance(cm_objet_transform_2.position, cameraPos2);
						distanceFaltante = distanceFirstMiddlePointToSecondMiddlePoint + distance;
						float percentageMove = (distance * 100) / totalDistance;
						float sumRotate = cm_objet_transform_3.localRotation.eulerAngles.x - cm_objet_transform_2.localRotation.eulerAngles.x;
						float sumRotatePercentage = (sumRotate * percentageMove) / 100;
						float sumPreviusRotation = cm_objet_transform_2.localRotation.eulerAngles.x;
						float rotationFinalToCameraEuler = sumRotatePercentage + sumPreviusRotation;
						Vector3 rotationToMoveCamera = new Vector3(rotationFinalToCameraEuler, 0f, 0f);
						cameraPrincipal.gameObject.transform.localRotation = Quaternion.Euler(rotationToMoveCamera);

						if (deltaMagnitudeDiff2 < 0)
						{
							Vector3 dir = (cm_objet_transform_2.localPosition - cameraPrincipal.gameObject.transform.localPosition).normalized;
							cameraPrincipal.gameObject.transform.localPosition -= dir * (deltaMagnitudeDiff2 / (screenSize / 60));
						}
						else
						{
							if (Vector3.Distance(cm_objet_transform_3.position, cameraPos2) >= 1.0f)
							{
								Vector3 dir = (cm_objet_transform_3.localPosition - cameraPrincipal.gameObject.transform.localPosition).normalized;
								cameraPrincipal.gameObject.transform.localPosition += dir * (deltaMagnitudeDiff2 / (screenSize / 60));

							}
						}
					}

					// Same zoom-to-scale blend as the first pinch step, recomputed after this
					// move.
					float new_zoom = (distanceFaltante * 100) / distanceAnimationTotalRun;
					float dif_zoom2 = scale_for_cam_ini.x - scale_for_cam_run.x;
					float new_valueScale2 = (dif_zoom2 * new_zoom / 100) + scale_for_cam_run.x;
					Vector3 scaleZoom2 = new Vector3(new_valueScale2, new_valueScale2, new_valueScale2);
					escalarLetreros(scaleZoom2);
				}
			}

		}
	}

	/// <summary>
	/// Loads places as buttons in pages of six. With 14 places: 0–5, then 6–11, then 12–13 with a
	/// "no more places" toast; after that nothing happens.
	/// </summary>
	private void fillListSelection()
	{
		if (lastPageIndex < placesOfThisBigSurface.Count)
		{
			// First page, capped by the list size so fewer than six places also work.
			if (lastPageIndex == 0)
			{
				for (int i = 0; i < 6 && i < placesOfThisBigSurface.Count; i++)
				{
					lastPageIndex++;
					createSelectionPlaceItem(i);
				}
			}
			else if (lastPageIndex + 6 <= placesOfThisBigSurface.Count)
			{
				// A full page of six continues from lastPageIndex.
				int endIndex = lastPageIndex + 6;
				for (int i = lastPageIndex; i < endIndex; i++)
				{
					createSelectionPlaceItem(i);
					lastPageIndex++;
				}
			}
			else
			{
				// The final partial page, then the toast.
				int endIndex = placesOfThisBigSurface.Count;
				for (int i = lastPageIndex; i < endIndex; i++)
				{
					createSelectionPlaceItem(i);
					lastPageIndex++;
				}
				Utilities.makeToast("No hay mas lugares", sceneController);
			}
		}
	}

    private void createSelectionPlaceItem(int indexPlaceItem)
    {
		// A place that already has a button, for example one created by search, is skipped, so
		// paging never duplicates it.
		if (goItemSelectionPlace.ContainsKey(placesOfThisBigSurface[indexPlaceItem].datos_lugar.place_id))
		{
		}
		else {
			GameObject prefabItemSelectionPlace = GameObject.Instantiate(itemSelectionPlace);
			prefabItemSelectionPlace.GetComponent<RectTransform>().sizeDelta = new Vector2(prefabItemSelectionPlace.GetComponent<RectTransform>().sizeDelta.x, dinamicPanelSelectionPlace.GetComponent<RectTransform>().rect.height);
			// Each new button overwrites the stored width with the prefab's width, later used to
			// restore widths in the side strip.
			initialHorizontalWidthForItemsSelect = prefabItemSelectionPlace.GetComponent<RectTransform>().sizeDelta.x;
			prefabItemSelectionPlace.transform.Find("lineInterval").gameObject.GetComponent<Image>().enabled = false;
			// Aplica cambios y actualiza Nombre de Sucursal
			prefabItemSelectionPlace.transform.Find("textContainer/nameSelection").GetComponent<Text>().text = placesOfThisBigSurface[indexPlaceItem].datos_sucursal.companysubsidiary_name;
			prefabItemSelectionPlace.transform.Find("textContainer/localSelection").GetComponent<Text>().text = placesOfThisBigSurface[indexPlaceItem].datos_lugar.place_name_id;
			// Where the button goes depends on the current mode: 2 and 3 put it in the search
			// list, 1 and any other value in the side strip.
			switch (modeSelection)
			{
				case 1 :
					// add parent to principal show with animation
					prefabItemSelectionPlace.GetComponent<Image>().enabled = true;
					prefabItemSelectionPlace.transform.Find("lineInterval").gameObject.GetComponent<Image>().enabled = false;
					prefabItemSelectionPlace.transform.SetParent(dinamicPanelSelectionPlace.transform);
					break;
				case 2:
					// add parent to principal show with animation
					prefabItemSelectionPlace.GetComponent<Image>().enabled = false;
					prefabItemSelectionPlace.transform.Find("lineInterval").gameObject.GetComponent<Image>().enabled = true;
					prefabItemSelectionPlace.transform.SetParent(dinamicPanelSerchPlaces.transform);
					break;
				case 3:
					prefabItemSelectionPlace.GetComponent<Image>().enabled = false;
					prefabItemSelectionPlace.transform.Find("lineInterval").gameObject.GetComponent<Image>().enabled = true;
					prefabItemSelectionPlace.transform.SetParent(dinamicPanelSerchPlaces.transform);
					break;
				default:
					// add parent to principal show with animation
					prefabItemSelectionPlace.GetComponent<Image>().enabled = true;
					prefabItemSelectionPlace.transform.Find("lineInterval").gameObject.GetComponent<Image>().enabled = false;
					prefabItemSelectionPlace.transform.SetParent(dinamicPanelSelectionPlace.transform);
					break;
			}
			prefabItemSelectionPlace.transform.localScale = new Vector3(1f, 1f, 1f);
			string tempsIdSelection = placesOfThisBigSurface[indexPlaceItem].datos_lugar.place_id;
			Transform browseImageLogo = prefabItemSelectionPlace.transform.Find("imgLogoSelectionContainer/imgLogoSelectionBorder/imgLogoSelection");
			Button btnPrefabItemSelectionPlace = prefabItemSelectionPlace.GetComponent<Button>();
			string fileLogo;
			// A button whose place object is missing only shows an "unavailable" toast when
			// clicked.
			GameObject placeSelected = Utilities.findOnScene(tempsIdSelection);
			// comprueba que el objeto para mover al usuario exista
			if (placeSelected != null)
			{
				// Looks for this place's logo in RoleScene's download list; List.Find returns null
				// when absent.
				RoleScene.DataForLoad dataForLoadTempImgLogo = roleScene.executionList.Find(x => x.nameObjectContainer == placesOfThisBigSurface[indexPlaceItem].datos_lugar.place_id);
				btnPrefabItemSelectionPlace.onClick.AddListener(delegate {
					itemPlaceSelectionEvent(tempsIdSelection);
				});
				//comprobar que la imagen fue agregada a la lista de datos a descargar
				if (dataForLoadTempImgLogo != null)
				{
					// Logo already downloaded: the sprite is set now; otherwise a coroutine waits
					// for it.
					fileLogo = dataForLoadTempImgLogo.fileName;

					//comprobar que la imagen fue completamente descargada de internet
					if (dataForLoadTempImgLogo.isReady)
					{
						Texture2D tempText = roleScene.imgLogos[dataForLoadTempImgLogo.fileName];
						Image tempImgLogo = browseImageLogo.gameObject.GetComponent<Image>();
						tempImgLogo.sprite = Sprite.Create(tempText, new Rect(0f, 0f, tempText.width, tempText.height), new Vector2(0f, 0f));
					}
					else
					{
						StartCoroutine(onImageLogoIsDowloaded(fileLogo, browseImageLogo));

					}
				}
				else
				{
					// Not in the list: the download is requested, and the wait uses the file name
					// taken from the URL's last path segment.
					dowloadImgPlaceLogoExterna(tempsIdSelection, "logo", placesOfThisBigSurface[indexPlaceItem].datos_sucursal.companysubsidiary_image_url);
					fileLogo = Path.GetFileName(placesOfThisBigSurface[indexPlaceItem].datos_sucursal.companysubsidiary_image_url);
					StartCoroutine(onImageLogoIsDowloaded(fileLogo, browseImageLogo));
				}
			}
			else
			{
				btnPrefabItemSelectionPlace.onClick.AddListener(delegate {
					Utilities.makeToast("Lo sentimos, este lugar no esta disponible", this.gameObject);
				});
			}
			// Recording the id here is what makes the duplicate check above work.
			goItemSelectionPlace.Add(tempsIdSelection, prefabItemSelectionPlace);
        }


	}

    private IEnumerator onImageLogoIsDowloaded(string fileName, Transform imgLogoSelection)
    {
		// Yielding a plain value waits one frame, so this checks once per frame and keeps waiting
		// while the file name is absent from imgLogos.
		while (!roleScene.imgLogos.ContainsKey(fileName))
		{
			yield return false;
		}
		// The sprite covers the whole texture with its pivot at the bottom-left.
		Texture2D tempText = roleScene.imgLogos[fileName];
		Image tempImgLogo = imgLogoSelection.gameObject.GetComponent<Image>();
		tempImgLogo.sprite = Sprite.Create(tempText, new Rect(0f, 0f, tempText.width, tempText.height), new Vector2(0f, 0f));
	}

	private void newRedirect()
    {
		// Setup for a found target: route camera waypoints, prefabs, adjustment controls, the
		// agent, floors, then runComponents and the manual adjustment coroutine, in that order.
		linerender = Utilities.findOnScene("linerender");
		cm_objet_transform = Utilities.findOnScene("cm_objet_transform").GetComponent<Transform>();
		cm_objet_transform_2 = Utilities.findOnScene("cm_objet_transform_2").GetComponent<Transform>();
		cm_objet_transform_3 = Utilities.findOnScene("cm_objet_transform_3").GetComponent<Transform>();

		//total distance of transform Begin starTransform to end transform
		totalDistanceRoute = Vector3.Distance(cm_objet_transform.position, cm_objet_transform_2.position) + Vector3.Distance(cm_objet_transform_2.position, cm_objet_transform_3.position);

		// The two checkpoint markers built below mark the first and last drawn points of the
		// route.
		prefab_checkPoint = Resources.Load<GameObject>("prefabs/checkPoint");

		itemSelectionPlace = Resources.Load<GameObject>("prefabs/userManualPosition/itemSelectionPlace");
		dinamicPanelSelectionPlace = Utilities.findOnScene("dinamicPanelSelectionPlace");

		flotatingPanelUserAdjust = Utilities.findOnScene("flotatingPanelUserAdjust");
		acceptPosition = Utilities.findOnScene("acceptPosition");
		// The accept and refuse listeners are added on each call of this method.
		acceptPosition.GetComponent<Button>().onClick.AddListener(delegate ()
		{
			ajusteTerminadoTrue();
		});
		refusePosition = Utilities.findOnScene("refusePosition");
		refusePosition.GetComponent<Button>().onClick.AddListener(delegate ()
		{
			openMicPanel();
		});

		pin = Utilities.findOnScene("pin");


        // this two objects are made to control display start path because isStopped var in navigation agent to the begining
        chk1 = GameObject.Instantiate(prefab_checkPoint);
		// Markers are parented to linerender without keeping world position, so they share the
		// line's local space.
		chk2 = GameObject.Instantiate(prefab_checkPoint);
		chk1.transform.SetParent(linerender.transform, false);
		chk2.transform.SetParent(linerender.transform, false);

		prefab_letreros = Resources.Load<GameObject>("prefabs/letrero_logo");
		prefabBannerColor = Resources.Load<GameObject>("prefabs/prefabBannerColor");
		obj_flechas_ajuste_usuario = Utilities.findOnScene("flecha");
		cameraPrincipal = Utilities.findOnScene("cm_camara_principal").GetComponent<Camera>();
		t_gps_loc = Utilities.findOnScene ("t_gps_loc").GetComponent<Transform> ();

		mat_linea = Resources.Load<Material>("lineRender");
		// The user agent, its avatar child and its original parent are captured before manual
		// adjustment reparents it.
		nav_navegante = Utilities.findOnScene("nav_navegante").GetComponent<NavMeshAgent>();
		user_nav = nav_navegante.transform.Find("user_nav").gameObject;
		lastParentNav = nav_navegante.transform.parent;
		// Detection radius is the distance, at this moment, from the agent to the
		// DetectPlaceReference object.
		radioDetect = Vector3.Distance(Utilities.findOnScene("DetectPlaceReference").transform.position, nav_navegante.transform.position); //radio de deteccion del usuario detectando placas globo letrero

		ubicacion_default = Utilities.findOnScene("ubicacion_default").GetComponent<Transform>();
		cnt_levels = Utilities.findOnScene("cnt_levels");
		selectionBar = Utilities.findOnScene ("selectionBar");


		lbl_direccion = Utilities.findOnScene("lbl_direccion").GetComponent<Text>();

		btn_pause_play = Utilities.findOnScene("btn_pause_play").GetComponent<Button>();
		btn_restar_rec = Utilities.findOnScene("btn_reiniciar").GetComponent<Button>();

		user_nav.SetActive(true);

		btn_back_ajuste_us.onClick.AddListener(delegate {
			toCorrectLevel();
		});

		btn_back_run.onClick.AddListener(delegate {
			toCorrectLevel();
		});

		// Calcula los pisos existentes segun los objetos cargados en la escena
		n_levels = cnt_levels.transform.childCount;
		// Floor count is the number of cnt_levels children, which must be named "pos_1" to
		// "pos_n"; places get their floors now, floor area names are listed, and the "piso1" to
		// "pisoN" models are gathered.
		calculateLevelOfPlaces();
		createListAreasNavMesh(n_levels, areasNavMeshCurrentScene);
		pisos = new List<GameObject>();

		for (int i = 1; i <= n_levels; i++)
		{
			pisos.Add(Utilities.findOnScene("piso" + i));
		}



		cam_preview = Utilities.findOnScene ("cam_preview").GetComponent<Camera> ();

		// Places the marker and arrows at the default spot on the current floor and hides the
		// other floors.
		setPosForLevel(pisoActual);
		control_linea_piso = pisoActual;

		// True here so Update skips the intro move until ajusteTerminadoTrue clears it.
		vistaresuelta = true;

		//Asigna todos los objetos de la escena
		runComponents();
		// Manual adjustment starts once runComponents has placed everything.
		StartCoroutine(startUserManualAdjustment());
	}

	private void clearInputSerch()
    {
		// Setting InputField.text fires onValueChanged, so onUSerInputSerch runs with empty text
		// and shows every button in the search list.
		inputUserSerchPlace.text = string.Empty;
	}

    /// <summary>  
	/// muestra los mensajes de error y como resolver el error
	/// </summary>  
	private void errorManager(int errorCode, string urlImageCategory, string idCurrentCategory, string idLogoCurrenCategory)
    {
		// The reload lock is released first, so the user can pull to retry.
		refreshList = false;
        // stop progress bar immediate and delegates until cleanning and initializzation containers and components again
		loaderListMenuItem.SetActive(false);
		loaderListMenu.SetActive(false);
        // Codes 1, 3, 4 and 5 share one handler; other codes only hide the loaders and release the
        // lock.
        switch (errorCode)
        {
            //sin internet
            case 1:
            case 3:
            case 4:
            case 5:

                // With no category loaded yet, the full error panel shows with a retry hint.
                if (item_group_categories.Count == 0)
                {
                    loaderListMenuItem.SetActive(false);
					loaderListMenu.SetActive(false);
					headItemPlcaeCategory.SetActive(false);
					errorListPanel.SetActive(true);
					Sprite loaderInternetProblem = Resources.Load<Sprite>("UI/utils/img_internet_error");
					imgListCategoryErrorType.sprite = loaderInternetProblem;
					lblListCategoryErrorType.text = errorTypes.getError(errorCode) + ". Desliza hacia abajo para refrescar";
                }
                else
                {
                    // Items kept from the last successful load of this category go back into the
                    // list, and its cached icon is restored if one exists.
                    CategoriesGroupItems utilCategoryTemp = item_group_categories.Find(catTemp => catTemp.id_category == idCurrentCategory);
                    if (utilCategoryTemp != null)
                    {
                        for (int i = 0; i < utilCategoryTemp.prf_item.Count; i++)
                        {
                            utilCategoryTemp.prf_item[i].transform.SetParent(list_place_category.transform);

                        }

						// The null-conditional gives a null sprite when no icon with this id is
						// cached.
						Sprite spriteIcoStable = group_items_icons.Find(iconIdLogo => iconIdLogo.id_icon == idLogoCurrenCategory)?.img_conteiner;
                        Utilities.makeToast("Error de conexion. " + "" + errorTypes.getError(errorCode), sceneController);
						if (spriteIcoStable != null)
						{							
							ico_estable_list.GetComponent<Image>().sprite = spriteIcoStable;
                            ico_estable_list.GetComponent<Image>().color = ManejoDeDatos.setColorTransparency(1, ico_estable_list);
                            for (int i = 0; i < utilCategoryTemp.prf_item.Count; i++)
                            {
                                utilCategoryTemp.prf_item[i].transform.SetParent(list_place_category.transform);
                            }
                        }
					}
                    else
                    {
						loaderListMenuItem.SetActive(false);
						loaderListMenu.SetActive(false);
						headItemPlcaeCategory.SetActive(false);
						errorListPanel.SetActive(true);
						Sprite loaderInternetProblem = Resources.Load<Sprite>("UI/utils/img_internet_error");
						imgListCategoryErrorType.sprite = loaderInternetProblem;
						lblListCategoryErrorType.text = errorTypes.getError(errorCode) + ". Desliza hacia abajo para refrescar";
					}

                }

                break;

        }
    }

	private void openMenuSerchPlace()
    {
		// Switches to search mode so new buttons go to the search list.
		modeSelection = 2;
		viewSerchPlace.SetActive(true);
		//Ensures everything visible updated 
		Canvas.ForceUpdateCanvases();
		// Layout is forced before and after setting the scroll position, so the position applies
		// to the current content size; 0 is the bottom.
		dinamicPanelSerchPlaces.transform.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 0;
		Canvas.ForceUpdateCanvases();
		setParenToAllItemsSelection(2);
		serchPanelIsOpen = true;
		// Floors are hidden while the search view is open; closeMenuSerchPlace shows the current
		// one again.
		foreach (GameObject piso in pisos)
		{
			piso.SetActive(false);
		}
    }

    private void closeMenu()
    {
		// Closing the menu resumes a paused tour.
		if (pause)
			PausePlay();


		blurEffect.SetActive (false);
		ui_run.SetActive(true);
		ui_menu.SetActive(false);
		menuOpen = false;
		menuListIsOpen = false;

	}

	private void openMenu()
	{
		// Opening the menu pauses the tour.
		if (!pause)
			PausePlay();
		blurEffect.SetActive (true);
		ui_run.SetActive(false);
		ui_menu.SetActive(true);

		menuOpen = true;
	}

	private void closeMenuList(){
		// permite destruir la lista si esta generando un evento de error 
		headItemPlcaeCategory.SetActive(true);
		errorListPanel.SetActive(false);
		imgListCategoryErrorType.sprite = null;
		lblListCategoryErrorType.text = string.Empty;
		// Forgetting the open category stops pull-to-refresh from reloading it.
		currentDataCategoryOpen.state = false;
		ui_menu_list.SetActive(false);
		ui_menu.SetActive(true);
	}

	private void openMenuList(string id_category, string ico_cat_imagen, string name_category, bool clearListView){
		// Records the category so pullToRefresh can reload it with the same arguments.
		menuListIsOpen = true;
		loaderListMenuItem.SetActive(true);
		loaderListMenu.SetActive(true);
		currentDataCategoryOpen.state = true;
		currentDataCategoryOpen.categoryId = id_category;
		currentDataCategoryOpen.categoryIconId = ico_cat_imagen;
		currentDataCategoryOpen.categoryName = name_category;
		// The category id is sent in a form ManejoDeDatos.stringToBase64 produces.
		string translateCategory = ManejoDeDatos.stringToBase64 (id_category);

		lbl_descript_cat_menu.text = "" + name_category;

		// A fresh open clears the list; a refresh passes false and keeps old items until the new
		// ones arrive.
		if (clearListView)
        {
			clearList();
        }

		
        // The header icon goes transparent until a new one loads.
        ico_estable_list.GetComponent<Image>().color = ManejoDeDatos.setColorTransparency(0, ico_estable_list);
        ico_estable_list.GetComponent<Image>().sprite = null;

        //---> Getting List <--//
        StartCoroutine (obtenerLugaresEspecialesPorCategoria (GenerarPath.pathToEspecialPlacesByCategory (sceneDataContainer.sesion_token, sceneDataContainer.sesion_uid, sceneDataContainer.sesion_big_surface_id, sceneDataContainer.coordenadasOriginales.longitude.ToString(CultureInfo.InvariantCulture), sceneDataContainer.coordenadasOriginales.latitude.ToString(CultureInfo.InvariantCulture), translateCategory), id_category, ico_cat_imagen));

		// The coordinates in the request use the invariant culture, so the decimal separator is a
		// point whatever the device locale.
		ui_menu_list.SetActive(true);
		ui_menu.SetActive(false);

	}

	/// <summary>
	/// Request states map to error codes: offline after half a second is 1, no answer within about
	/// 15 seconds is 3, empty text is 4 and null text is 5.
	/// </summary>
	private IEnumerator obtenerLugaresEspecialesPorCategoria (string path, string current_category, string ico_cat_id) {
		/** Send url **/
		WWW Datos_coo = new WWW (path);

		/** Esperar resultados **/
		yield return new WaitForSeconds (0.5f);

		/* Valida si Internet se cae debido a un corte, esto genera un problema */
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			// Reachability is checked once, half a second after the request starts.
			errorManager(1, path, current_category, ico_cat_id);
			yield break;
		}

        //Gestionar mensaje de respuesta
        int tiempoMaximoDeEspera = 15;

		//Handle the message after wait maximum time 15 seconds
		while (!Datos_coo.isDone && tiempoMaximoDeEspera > 0) {
            // Polls once per second, up to 15 times.
            yield return new WaitForSeconds(1);
            tiempoMaximoDeEspera--;
        }
        if (!Datos_coo.isDone) {
			errorManager(3, path, current_category, ico_cat_id);
			yield break;
		}
		// Yielding the finished WWW object adds no further wait.
		yield return Datos_coo;
		// The empty-string check comes first, so null text reaches the second branch.
		if (Datos_coo.text == "")
		{
			errorManager(4, path, current_category, ico_cat_id);
			yield break;
		}
		else if (Datos_coo.text == null)
		{
			errorManager(5, path, current_category, ico_cat_id);
			yield break;
		}
		// An empty result shows the "no places" panel and releases the reload lock.
		categorias_especiales = JsonConsultas.obtenerLocalesDeCategoriaEspecial(Datos_coo.text);
		// A non-empty result hides the loaders and builds the items.
		if (categorias_especiales.Count == 0) {
			loaderListMenuItem.SetActive(false);
			loaderListMenu.SetActive(false);
			headItemPlcaeCategory.SetActive(false);
			errorListPanel.SetActive(true);
            Sprite emptyPlaceImage = Resources.Load<Sprite>("UI/utils/img_empy_place");
			imgListCategoryErrorType.sprite = emptyPlaceImage;
			lblListCategoryErrorType.text = "No hay lugares disponibles. Desliza hacia abajo para refrescar";
			refreshList = false;
		} else {
			loaderListMenuItem.SetActive(false);
			loaderListMenu.SetActive(false);
			generarObjetosItemCategory(categorias_especiales, current_category, ico_cat_id);
		}
	}

	public void clearList()
    {
        
		// Child 0 holds the loader, so every child from index 1 is detached. The items are not
		// destroyed, and item_group_categories still holds them for errorManager to reattach.
		while (list_place_category.transform.childCount > 1)
		{
			Transform item = list_place_category.transform.GetChild(1);
			item.SetParent(null); //First item is till have Loader when complete the call of all items this items will destroyed
		}
	}


	/// <summary>  
	/// Add all items of places with compatible category and get distance
	/// </summary>  
	/// <param name="categorias_especiales">a List of Locales</param>
	/// <param name="current_category_id">Current Category ID Selected </param>
	public void generarObjetosItemCategory (List<Locales> categorias_especiales, string current_category_id, string ico_cat_id)
    {
		// Rebuilds the category list, with a banner for each place that has a scene object and no
		// banner yet.
		clearList();

		List<GameObject> listPlaceCategories = new List<GameObject>();
		for (int i = 0; i < categorias_especiales.Count; i++)
		{
			// A banner already built by UbicarLetreros or an earlier load is reused, so each place
			// has at most one "_letrero".
			bool letreroHasBeenCreated = Utilities.findOnScene(categorias_especiales[i].datos_lugar.place_id + "_letrero") != null;
			GameObject placeObject = GameObject.Find (categorias_especiales [i].datos_lugar.place_id);
			// Same banner layout as UbicarLetreros.
			if (!letreroHasBeenCreated && placeObject != null) {
				GameObject banner = GameObject.Instantiate (prefabBannerColor);
				banner.transform.SetParent (placeObject.transform.parent);
				banner.transform.localScale = scale_for_cam_ini;

				banner.AddComponent<TooltipData>().url_logo = categorias_especiales[i].datos_sucursal.companysubsidiary_image_url;
				banner.GetComponent<TooltipData>().solicitud_descarga = false;
                banner.transform.localPosition = new Vector3 (placeObject.transform.localPosition.x, placeObject.transform.localPosition.y + 12.84f, placeObject.transform.localPosition.z);

                //Aplica cambios y actualiza texto		
                TextMesh tempTextMeshBanner = banner.transform.Find ("lbl").GetComponent<TextMesh> ();

				tempTextMeshBanner.text = categorias_especiales [i].datos_sucursal.companysubsidiary_name + "\n" + categorias_especiales [i].datos_lugar.place_name_id;
				Transform tempGlobo = banner.transform.Find ("globo");
				tempGlobo.GetComponent<SpriteRenderer> ().material.color = roleScene.bannerColor; //Color del banner
				tempTextMeshBanner.color = Utilities.setColorByBackGround(roleScene.bannerColor, tempTextMeshBanner);
				Transform tempLogoContainer = banner.transform.Find ("logo_container");
				Transform tempLogoContainerId = tempLogoContainer.Find ("logo_container_id");

				tempTextMeshBanner.transform.localPosition = Vector3.zero;
				tempLogoContainer.localPosition = Vector3.zero;

				tempGlobo.position = tempTextMeshBanner.GetComponent<Renderer> ().bounds.center;
				float tempStimeX = ((tempTextMeshBanner.GetComponent<Renderer> ().bounds.extents.x / tempGlobo.GetComponent<SpriteRenderer> ().bounds.extents.x) + (((tempLogoContainer.GetComponent<Renderer> ().bounds.extents.x * 4) / (tempGlobo.GetComponent<SpriteRenderer> ().bounds.extents.x * 2))));
				float tempStimeY = tempLogoContainer.GetComponent<Renderer> ().bounds.extents.y / tempGlobo.GetComponent<SpriteRenderer> ().bounds.extents.y;
				tempGlobo.localScale = new Vector3 (tempGlobo.localScale.x * tempStimeX, tempGlobo.localScale.y * (tempStimeY + (tempStimeY/4)), 1);

				tempGlobo.localPosition = Vector3.zero;

				tempLogoContainer.Translate (new Vector3 ((tempGlobo.GetComponent<Renderer> ().bounds.size.x / 2) - (tempLogoContainer.GetComponent<Renderer> ().bounds.size.x / 1.5f), 0f, 0.2f), Space.Self);

				tempTextMeshBanner.transform.localPosition = tempLogoContainer.localPosition;

				tempTextMeshBanner.transform.Translate (new Vector3 (-tempLogoContainer.GetComponent<Renderer> ().bounds.size.x*0.7f, 0f, 0), Space.Self);

				banner.tag = "letreros";
				banner.name = categorias_especiales [i].datos_lugar.place_id + "_letrero";
				string tempLogoImageName = categorias_especiales [i].datos_lugar.place_id + "logo";
				tempLogoContainerId.name = tempLogoImageName;
			}

			// Prefab is loaded from Resources on every item.
			GameObject item_place_m = Resources.Load<GameObject>("prefabs/item_place_menu");
			GameObject itemPlaceMenu = GameObject.Instantiate(item_place_m);

			Text txt_place_name = itemPlaceMenu.transform.Find ("lbl_descript_item").GetComponent<Text> ();

			txt_place_name.text =  categorias_especiales[i].datos_sucursal.companysubsidiary_name + " " + categorias_especiales[i].datos_lugar.place_name_id;

			itemPlaceMenu.transform.SetParent (list_place_category.transform);

			//Asign scale to clon because prevents error in scale while running animation effect
			itemPlaceMenu.transform.localScale = new Vector3 (1f, 1f, 1f);

			Button btn_place = itemPlaceMenu.GetComponent<Button> ();

			// Copied into locals inside the loop so each button's delegate keeps its own place
			// rather than the loop variable.
			string id_especial_place = categorias_especiales [i].datos_lugar.place_id;
			string area_nav_mesh_especial_place = categorias_especiales[i].datos_lugar.place_area_name;
			string nombre_objetivo = categorias_especiales[i].datos_sucursal.companysubsidiary_name;
			btn_place.onClick.AddListener (delegate {
					redireccionarALugarEspecial (id_especial_place, nombre_objetivo);
			});

			listPlaceCategories.Add(itemPlaceMenu);
		}

		// The category icon is downloaded into group_items_icons and shown on the header icon.
		StartCoroutine(imagenes.downloadImgEspecialPlaceCategory(ico_cat_id, this.group_items_icons, ico_estable_list));

		// An existing group for this category has its old items destroyed and replaced; otherwise
		// a new group is added.
		if (item_group_categories.Exists(listCategoryTemp => listCategoryTemp.id_category == current_category_id))
		{
			item_group_categories[item_group_categories.FindIndex(idexLastCategoryItemList => idexLastCategoryItemList.id_category == current_category_id)].destryAllObjects();
			item_group_categories[item_group_categories.FindIndex(idexLastCategoryItemList => idexLastCategoryItemList.id_category == current_category_id)].prf_item = listPlaceCategories;
		}
		else {
			CategoriesGroupItems utilItemCategory = new CategoriesGroupItems(current_category_id, listPlaceCategories);
			this.item_group_categories.Add(utilItemCategory);
		}
		// Banners near the user show up, other floors' banners are hidden, and the reload lock is
		// released.
		showNearTooltip(true);
		refreshList = false;
	}

	private void destroyAllItemPlaceList()
    {
		// Destroys every object tagged "item_category_menu".
		GameObject[] allItemCategory = GameObject.FindGameObjectsWithTag("item_category_menu");
		if (allItemCategory.Length > 0)
		{
			for (int i = 0; i < allItemCategory.Length; i++)
			{
				Destroy(allItemCategory[i]);
			}
		}
	}

	/// <summary>  
	/// Assign id and camera to start a new recording in virtual tour 
	/// </summary>  
	public void redireccionarALugarEspecial(string id_especial_place, string nombre_objetivo)
    {
		// Only a place present in the scene is routed to; otherwise a toast.
		if (Utilities.findOnScene(id_especial_place))
		{
			//Cerrar menu
			menuOpen = false;
			menuListIsOpen = false; // mientras se redirrecciona ahora.
			ui_menu_list.SetActive(false);

			//Abrir run
			ui_run.SetActive(true);
			blurEffect.SetActive(false);

			// The new target replaces local, and the stairs prompt is re-armed against its floor
			// as in primeraCorrida.
			nombre_local = nombre_objetivo;
			lbl_direccion.text = "" + nombre_objetivo;
			local = id_especial_place; // aqui viene el id especial
			// As in primeraCorrida, the stairs prompt is re-armed against the new place's floor.
			sayStairs = false;
			pisoLocal = Utilities.findOnScene(local).GetComponent<places_info>().level;
			//Mover el destino a la ubicación del usuario
			t_gps_loc.position = nav_navegante.transform.position;
			// The marker moves to the agent's position first, so the restart routes from where the
			// user is now.
			reiniciarRecorrido();
            menuListIsOpen = false; // reestablecer al dar accept al nuevo camino
        }
        else
        {
			Utilities.makeToast("¡Ups Lugar no disponible!", sceneController);
        }

	}

	/// <summary> get all names of categories in menu, this function is activated when initialice load method </summary>
	private IEnumerator obtenerCategoriasEspeciales(string path)
	{
		/** Send url **/
		WWW Datos_coo = new WWW(path);

		/** Validate Internet***/
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			// Every failure path ends quietly, leaving the menu button hidden as
			// levelAsingSelected left it.
			yield break;
		}
		//Gestionar mensaje de respuesta
		int tiempoMaximoDeEspera = 15;
		// Waits up to 15 seconds, one poll per second.
		while (!Datos_coo.isDone && tiempoMaximoDeEspera > 0)
		{
			yield return new WaitForSeconds(1);
			tiempoMaximoDeEspera--;
		}

		if (!Datos_coo.isDone)
		{
			yield break;
		}
		yield return Datos_coo;
		if (Datos_coo.text == "")
		{
			yield break;
		}
		else if (Datos_coo.text == null)
		{
			yield break;
		}
		else
		{
			// Parsed categories become menu items.
			List<data_categories> categorias_especiales = JsonConsultas.obtenerCategoriasEspeciales(Datos_coo.text);
			loadMenuCategoryItems(categorias_especiales);
		}
	}

	/// <summary> uses a predeterminated style to create items for menu and assign event on action press</summary>
	private void loadMenuCategoryItems(List<data_categories> categorias_especiales_)
	{
		// One menu item per category, with a dashed-oval placeholder until its icon downloads.
		for (int i = 0; i < categorias_especiales_.Count; i++)
		{
			GameObject item_category_m = Resources.Load<GameObject>("prefabs/item_category_menu");
			GameObject item_category_menu = GameObject.Instantiate(item_category_m);

			Text txt_category_name = item_category_menu.transform.Find("lbl_descript_item").GetComponent<Text>();
			GameObject ico_categoria = item_category_menu.transform.Find("ico_item").gameObject;
			// The placeholder sprite is set before the icon download starts.
			ico_categoria.GetComponent<Image>().sprite = sp_oval_dashed;


			GameObject ico_cat_again = ico_categoria.transform.Find("ico_item_category").gameObject;

			StartCoroutine(imagenes.downloadImgEspecialPlace(categorias_especiales_[i].companycategory_iconografia_id, ico_cat_again));

			txt_category_name.text = "" + categorias_especiales_[i].companycategory_name;

            // evento del boton para abrir las categorias
            item_category_menu.transform.SetParent(grid_option_category.transform);
			item_category_menu.transform.localScale = new Vector3(1f, 1f, 1f);
			Button btn_category = item_category_menu.GetComponent<Button>();
			// Copied into locals so each button opens its own category.
			string id_category = categorias_especiales_ [i].companycategory_id;
			string id_category_ico = categorias_especiales_ [i].companycategory_iconografia_id;
			string name_category = categorias_especiales_ [i].companycategory_name;
			btn_category.onClick.AddListener(delegate {
				openMenuList(id_category, id_category_ico, name_category, true);
			});
		}
        // With no categories the audio button takes the menu button's place; otherwise the menu
        // button shows and categorySpecial is set.
        if(categorias_especiales_.Count == 0)
        {
            btn_enable_disable_audio.transform.localPosition = btn_menu.transform.localPosition;
		}
        else
        {
			btn_menu.gameObject.SetActive(true);
			categorySpecial = true;
		}
	}

	/// <summary>  
	/// Assign a position to the elevator player in raw level
	/// </summary>  
	/// <param name="piso">the floor that stays shown; the other floors are hidden</param> 
	public void setPosForLevel(int piso)
	{
		// Height comes from the "pos_" object of pisoActual, not of piso; piso only decides which
		// floor models are hidden, and piso's own model is left as it is.
		Vector3 lvlHeightForRunUser = cnt_levels.transform.Find ("pos_" + pisoActual).position;
		t_gps_loc.position = new Vector3(ubicacion_default.position.x, lvlHeightForRunUser.y, ubicacion_default.position.z);
		obj_flechas_ajuste_usuario.transform.position = new Vector3(ubicacion_default.position.x, lvlHeightForRunUser.y, ubicacion_default.position.z);

		// Every floor other than piso is hidden.
		for (int i = 0; i < n_levels; i++)
		{
			if (piso != (i + 1))
				pisos[i].SetActive(false);
		}
	}

	/// <summary>  
	/// Assign a position and direction to the elevator player in raw level
	/// </summary>  
	/// <param name="piso">the floor that stays shown; the other floors are hidden</param> 
	public void setPosForLevelTGPS(int piso)
	{
		// Keeps the marker's x and z and moves it to pisoActual's floor height.
		Vector3 lvlHeightForRunUser = cnt_levels.transform.Find("pos_" + pisoActual).position;

		t_gps_loc.position = new Vector3(t_gps_loc.position.x, lvlHeightForRunUser.y, t_gps_loc.position.z);
		// The arrows' agent is disabled around the move so the arrows jump rather than being held
		// by their agent.
		obj_flechas_ajuste_usuario.GetComponent<NavMeshAgent>().enabled = false;
		obj_flechas_ajuste_usuario.transform.position = new Vector3(t_gps_loc.position.x, lvlHeightForRunUser.y, t_gps_loc.position.z);
		obj_flechas_ajuste_usuario.GetComponent<NavMeshAgent>().enabled = true;
		// Before a route is built the user agent jumps along and the floor display updates.
		if (!construido)
		{
			nav_navegante.enabled = false;
			nav_navegante.transform.position = t_gps_loc.position;
			nav_navegante.enabled = true;
			showCurrentLevel();
		}

		for (int i = 0; i < n_levels; i++)
		{
			if (piso != (i + 1))
				pisos[i].SetActive(false);
		}

	}
	/// <summary>  
	/// Method to get correct level in elevator to run
	/// </summary>  
	public void toCorrectLevel()
    {
		// All floors show for the selector; AR and routing end, the back prompt is spoken and the
		// repeating prompts stop.
		foreach (GameObject piso in pisos)
		{
			piso.SetActive(true);
		}


		btn_run_xr.gameObject.SetActive(false);

		cameraFinish = false;

		PlanoVisual.GetComponent<MeshRenderer>().enabled = false;
		stateAR = false;

		// Clearing construido stops Update's routing branch.
		construido = false;

		//ocultar runing
		ui_ruta.SetActive(false);
		//Visible Select Piso
		ui_select_piso.SetActive(true);
		//Ocultar camara en plano
		cam_preview.depth = 0f;
		//Elegir Piso
		this.GetComponent<ElegirPiso>().toCorrectLevel();
		this.GetComponent<ElegirPiso>().estado_selector_de_pisos = true;
		runing = false;
		user_nav.SetActive(true);
		roleScene.talk("SELECT_LEVEL");
		// Re-arms the arrival prompt for the next route.
		runDone = true;
		CancelInvoke("placeToSpeak");
		CancelInvoke("speakDirection");
		CancelInvoke("distanceCorner");
	}

	/// <summary>  
	/// Method that only has responsibility to determine the correct level of current Place
	///This method is executed to validate if the updated plaves was in good state
	/// </summary>  
	public void setPisoActual(int newLevel)
	{
		// Ignored while the floor selector is open.
		if (!ui_select_piso.activeSelf)
		{	
			if (datosIniciados == true)
			{
				// After data is ready the route is re-resolved from the new floor, which may
				// switch between a stair and the real target.
				pisoActual = newLevel;
				Direccionar(local, newLevel);
				//Actualiza el valor del label
				GameObject lbl_piso_actual = GameObject.Find("lbl_piso_actual");
				if (lbl_piso_actual)
				{
					lbl_piso_actual.GetComponent<Text>().text = Utilities.getLevelName(pisoActual, infoLevel);
				}
				lbl_piso_actual_run.text = Utilities.getLevelName(pisoActual, infoLevel);
				//Actualiza el navmesh
				showCurrentLevel();
				// showCurrentLevel may replace pisoActual with level_act's detected floor, so the
				// argument is assigned again afterward.
				pisoActual = newLevel;
				showNearTooltip(true);
			}
			else
			{
				pisoActual = newLevel;
			}
		}

	}

    private void switchAR()
	{
		// AR on: floor models hidden, camera feed plane shown and the webcam started. AR off does
		// the reverse and stops the webcam.
		if (stateAR)
		{
			foreach (GameObject item in pisos)
			{
				item.SetActive(true);
			}

			PlanoVisual.GetComponent<MeshRenderer>().enabled = false;

			stateAR = false;
			ico_run_xr.GetComponent<Image>().sprite = sp_run_ar;
			// The isPlaying checks avoid starting or stopping a webcam that is already in that
			// state.
			if (PlanoVisual.GetComponent<texturaParaAr>().webCamTexture.isPlaying)
			{
				PlanoVisual.GetComponent<texturaParaAr>().webCamTexture.Stop();
			}
		}
		else
		{
			foreach (GameObject item in pisos)
			{
				item.SetActive(false);
			}

			PlanoVisual.GetComponent<MeshRenderer>().enabled = true;

			stateAR = true;
			ico_run_xr.GetComponent<Image>().sprite = sp_run_vr;
			if (!PlanoVisual.GetComponent<texturaParaAr>().webCamTexture.isPlaying)
			{
				PlanoVisual.GetComponent<texturaParaAr>().webCamTexture.Play();
			}
		}
	}

    /// <summary>  
    /// Method when the speech recognition panell is close MIC
    /// </summary>  
    private void closeMicPanel()
    {
        // Closing the panel clears menuOpen, so compass updates resume; recognition is stopped
        // only if it was marked running.
        speechPanel.SetActive(false);
        blurEffect.SetActive(false);
		menuOpen = false;
		if (speechRunning)
        {
			speechrecognitionOff();
			speechRunning = false;
		}
    }
	/// <summary>  
	/// Method when the speech recognition panell is open MIC
	/// </summary>  
	private void openMicPanel()
	{
		// menuOpen pauses compass updates while the panel is open.
		menuOpen = true;
		blurEffect.SetActive(true);
		speechPanel.SetActive(true);
		Utilities.findOnScene("textMic").GetComponent<Text>().text = "Menciona un lugar cercano";
		roleScene.talk("OPEN_MIC");

	}
    /// <summary>  
    /// Method return the speech recognition text to themain GUI that contains the searching place string
    /// </summary>  
    public void setSearchPlaceFromSpeech(string resultSpeech)
    {
		// "ERROR" and an empty result reset the mic button with a message; any other text closes
		// the panel and goes into the search field.
		Debug.LogError("resultado de speech: " + resultSpeech);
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
			Debug.LogError("off-eando desde setSearchPlace");
			closeMicPanel();
			// Setting the text fires onValueChanged, so the spoken words filter the list just as
			// typing does.
			inputUserSerchPlace.text = resultSpeech;
		}
    }
    /// <summary>  
    /// Method forward to services in roleScene
    /// </summary>  
    private void dowloadImgPlaceLogoExterna(string _id_logo_letrero, string _extention, string _id_logo_url)
	{
		// Forwards to RoleScene, which owns the logo downloads that createSelectionPlaceItem later
		// reads from imgLogos.
		roleScene.dowloadImgPlaceLogoExterna(_id_logo_letrero, _extention, _id_logo_url);
	}

	/// <summary>  
	/// Method forward to place user in place
	/// </summary>  
	/// <param name="idSelectionPlace"> place id</param>  
	private void moveUserBySelection(string idSelectionPlace)
    {
		GameObject place = Utilities.findOnScene(idSelectionPlace);
		// The arrows' agent is disabled around the move so they jump to the place's position.
		obj_flechas_ajuste_usuario.GetComponent<NavMeshAgent>().enabled = false;
		obj_flechas_ajuste_usuario.transform.position = Utilities.findOnScene(idSelectionPlace).transform.position;
		obj_flechas_ajuste_usuario.GetComponent<NavMeshAgent>().enabled = true;

	}

	/// <summary>  
	/// Method to create a compasivle list for the Navmesh information of the scence
	/// </summary>  
	public void createListAreasNavMesh(int nLevels, List<string> _areasNavMeshCurrentScene)
    {
		// Appends "level1" to "levelN" without clearing, so a second call adds the names again.
		for (int i = 1; i <= nLevels; i++)
		{
			_areasNavMeshCurrentScene.Add("level" + i.ToString());
		}
	}
	/// <summary>  
	/// This component is for to initialice all scene nedded components and assign components to VirtualTourML componentn ids
	/// </summary>  
	public void assignComponentFromScene()
	{
		// Looks up scene objects by name and loads resources. Start sets sceneController before
		// this runs, since roleScene is read from it below.
		ui_select_piso = Utilities.findOnScene("view_select_level");
		ui_ruta = Utilities.findOnScene("view_run_multi_level");
		panel_emergente_devolver = Utilities.findOnScene("view_error"); // error respecto a la devolución del tool ya que no encontró ningún match de la propiedad qr con algún local definido;

		uiLoader = Utilities.findOnScene("viewLoadScene");

        mainLoaderAnimation = GameObject.Find("mainLoader").GetComponent<MainLoaderController>();

        uiLoader.SetActive(false);
		// Floor selection starts here, before the rest of the lookups.
		GetComponent<ElegirPiso>().startLevelSelection();

		// No category list is open at start.
		currentDataCategoryOpen = default;
		currentDataCategoryOpen.state = false;
        headItemPlcaeCategory = Utilities.findOnScene("headItemPlcaeCategory");

        imgListCategoryErrorType = Utilities.findOnScene("imgListCategoryErrorType").GetComponent<Image>();
        lblListCategoryErrorType = Utilities.findOnScene("lblListCategoryErrorType").GetComponent<Text>();
		lblPullToRefresh = Utilities.findOnScene("lblPullToRefresh").GetComponent<Text>();
		lblPullToRefresh.gameObject.SetActive(false);

		errorListPanel = Utilities.findOnScene("errorListPanel");
		viewSerchPlace = Utilities.findOnScene("viewSerchPlace");
		dinamicPanelSerchPlaces = Utilities.findOnScene("dinamicPanelSerchPlaces");
		inputUserSerchPlace = Utilities.findOnScene("inputUserSerchPlace").GetComponent<InputField>();
		// The search field reacts on every change, including text set in code.
		inputUserSerchPlace.onValueChanged.AddListener(delegate (string value) {
			onUSerInputSerch(inputUserSerchPlace);
		});

		btnCleanInputSerch = Utilities.findOnScene("btnCleanInputSerch").GetComponent<Button>();

		errorListPanel.SetActive(false);
		btnCleanInputSerch.onClick.AddListener(delegate
		{
			clearInputSerch();
		});

		// controles panel loader menu items
		loaderListMenuItem = Utilities.findOnScene("loaderListMenuItem");
		loaderListMenu = Utilities.findOnScene("loaderListMenu");

		refreshList = false;

		blurEffect = Utilities.findOnScene("blurEffect");
		blurEffect.SetActive(false);

		// Floor transforms are kept in hierarchy order for level names.
		infoLevel = new List<Transform>();
		Transform cnt_levels = Utilities.findOnScene("cnt_levels").transform;
		for (int i = 0; i < cnt_levels.childCount; i++)
		{
			infoLevel.Add(cnt_levels.GetChild(i));
		}

		ui_run = Utilities.findOnScene("ui_run");
		ui_menu = Utilities.findOnScene("ui_menu");
		ui_menu_list = Utilities.findOnScene("ui_menu_list");
		ui_ajuste_us = Utilities.findOnScene("ui_ajuste_us");
		speechPanel = Utilities.findOnScene("speechPanel");
		sceneDataContainer = GameObject.Find("sceneDataComunication").GetComponent<SceneDataContainer>();
		sesion_queue = sceneDataContainer.queue;

		// Places, logo URL and target id all come from the scene data for the current surface id.
		placesOfThisBigSurface = sceneDataContainer.dataBigSurface[sceneDataContainer.sesion_big_surface_id].placesOfThisBigSurface;
		urlBigSurfaceLogo = sceneDataContainer.dataBigSurface[sceneDataContainer.sesion_big_surface_id].company_logo_url;

		local = sceneDataContainer.local_objetivo_dalveza;

		 // Sensor flags arrive as strings; only "1" enables a sensor.
		 if (sceneDataContainer.sensorCompass == "1")
        {
			sensorCompass = true;
		}
        else
        {
			sensorCompass = false;
		}
		if (sceneDataContainer.sensorGyro == "1")
        {
			sensorGyro = true;
		}
		else
		{
			sensorGyro = false;
		}


		roleScene = sceneController.GetComponent<RoleScene>();
		Sprite backSprite = Resources.Load<Sprite>("UI/ui_ruta/ico_atras");

		sp_reload = Resources.Load<Sprite>("UI/ui_ruta/ico_reiniciar");
		sp_pause = Resources.Load<Sprite>("UI/ui_ruta/ico_detener");

		spAudioIsDisable = Resources.Load<Sprite>("UI/icon/configuration/ico_is_disable_speech");
		spAudioIsEnable = Resources.Load<Sprite>("UI/icon/configuration/ico_is_enable_speech");

		Sprite ico_submit = Resources.Load<Sprite>("UI/ui_ruta/ico_aceptar_blanco");
		Sprite ico_border_rect = Resources.Load<Sprite>("UI/ui_ruta/ico_border_rect");
		Sprite ico_menu_strip = Resources.Load<Sprite>("UI/ui_ruta/ico_menu");
		Sprite ico_ovalo = Resources.Load<Sprite>("UI/ui_ruta/ico_ovalo_simple");
		sp_mic = Resources.Load<Sprite>("UI/ui_ruta/ico_mic");
		Sprite ico_oval_button = Resources.Load<Sprite>("UI/ui_ruta/ico_oval_button");
		Sprite ico_replay = Resources.Load<Sprite>("UI/ui_ruta/ico_reiniciar_border");
		sp_oval_dashed = Resources.Load<Sprite>("UI/ui_ruta/ico_oval_dashed");
		Sprite ico_border_segment = Resources.Load<Sprite>("UI/ui_ruta/ico_border_segment");
		sp_run_ar = Resources.Load<Sprite>("UI/ui_ruta/ico_run_ar");
		sp_run_vr = Resources.Load<Sprite>("UI/ui_ruta/ico_run_vr");
		sp_stop = Resources.Load<Sprite>("UI/ui_ruta/ico_stop");

		anim_mic = Resources.Load<AnimationClip>("Animation/ScaleCircleMic");


		grid_option_category = Utilities.findOnScene("grid_option_category").GetComponent<GridLayoutGroup>();
		list_place_category = Utilities.findOnScene("list_place_category").GetComponent<VerticalLayoutGroup>();
		lbl_descript_cat_menu = Utilities.findOnScene("lbl_descript_cat_menu").GetComponent<Text>();

		scale_for_cam_ini = Utilities.findOnScene("scale_for_cam_ini").transform.localScale;
		scale_for_cam_run = Utilities.findOnScene("scale_for_cam_run").transform.localScale;

		lbl_piso_actual_run = Utilities.findOnScene("lbl_piso_actual_run").GetComponent<Text>();
		ico_estable_list = Utilities.findOnScene("ico_estable_list");


		Utilities.findOnScene("ico_back_ajuste_us").GetComponent<Image>().sprite = backSprite;
		Utilities.findOnScene("ico_back_run").GetComponent<Image>().sprite = backSprite;
		Utilities.findOnScene("ico_back_to_scene").GetComponent<Image>().sprite = backSprite;
		Utilities.findOnScene("ico_back_menu").GetComponent<Image>().sprite = backSprite;
		Utilities.findOnScene("ico_menu").GetComponent<Image>().sprite = ico_menu_strip;
		Utilities.findOnScene("btn_pause_play").GetComponent<Image>().sprite = ico_border_segment;
		Utilities.findOnScene("btn_reiniciar").GetComponent<Image>().sprite = ico_replay;
		Utilities.findOnScene("btn_back_ajuste_us").GetComponent<Image>().sprite = ico_ovalo;
		Utilities.findOnScene("btn_back_run").GetComponent<Image>().sprite = ico_ovalo;
		Utilities.findOnScene("btn_back_to_scene").GetComponent<Image>().sprite = ico_ovalo;
		Utilities.findOnScene("btn_back_menu").GetComponent<Image>().sprite = ico_ovalo;
		Utilities.findOnScene("btn_run_xr").GetComponent<Image>().sprite = ico_ovalo;
		Utilities.findOnScene("speech").GetComponent<Image>().sprite = ico_oval_button;
		ico_speech = Utilities.findOnScene("speech");
		// The mic animation loops but stays disabled until speechRecognitionOn enables it.
		ico_speech.AddComponent<Animation>().clip = anim_mic;
		ico_speech.GetComponent<Animation>().AddClip(anim_mic, "ScaleCircleMic");
		ico_speech.GetComponent<Animation>().clip.wrapMode = WrapMode.Loop;
		ico_speech.GetComponent<Animation>().enabled = false;
		Utilities.findOnScene("imageMic").GetComponent<Image>().sprite = sp_mic;
		ico_imageMic = Utilities.findOnScene("imageMic");
		
		Utilities.findOnScene("btn_menu").GetComponent<Image>().sprite = ico_ovalo;

		Utilities.findOnScene("btn_enable_disable_audio").GetComponent<Image>().sprite = ico_ovalo;

		Utilities.findOnScene("ico_border_rect_1").GetComponent<Image>().sprite = ico_border_rect;
		Utilities.findOnScene("ico_border_rect_5").GetComponent<Image>().sprite = ico_border_rect;
		Utilities.findOnScene("ico_border_rect_6").GetComponent<Image>().sprite = ico_border_rect;

		lbl_pause_play = Utilities.findOnScene("lbl_pause_play").GetComponent<Text>();
		lbl_pause_play.text = "Detener";

		ui_run_header = Utilities.findOnScene("ui_run_header");
		Utilities.findOnScene("ico_pause_play").GetComponent<Image>().sprite = sp_pause;
		ui_run_bar_controller = Utilities.findOnScene("ui_run_bar_controller");
		compass_reference = Utilities.findOnScene("compass_reference");

		ico_pause_play = Utilities.findOnScene("ico_pause_play");
		icoAudioEnableDisable = Utilities.findOnScene("ico_audio");
		ico_run_xr = Utilities.findOnScene("ico_run_xr");
		ico_run_xr.GetComponent<Image>().sprite = sp_run_ar;

		btn_back_select_level = Utilities.findOnScene("btn_back_select_level").GetComponent<Button>();
		bnt_back_for_error = Utilities.findOnScene("bnt_back_for_error").GetComponent<Button>();
		btn_back_ajuste_us = Utilities.findOnScene("btn_back_ajuste_us").GetComponent<Button>();
		btn_back_run = Utilities.findOnScene("btn_back_run").GetComponent<Button>();
		btn_back_to_scene = Utilities.findOnScene("btn_back_to_scene").GetComponent<Button>();
		btn_back_menu = Utilities.findOnScene("btn_back_menu").GetComponent<Button>();
		btn_run_xr = Utilities.findOnScene("btn_run_xr").GetComponent<Button>();
		btn_menu = Utilities.findOnScene("btn_menu").GetComponent<Button>();
		btn_enable_disable_audio = Utilities.findOnScene("btn_enable_disable_audio").GetComponent<Button>();


		btnCloseViewSerchPlace = Utilities.findOnScene("btnCloseVIewSerchPlace").GetComponent<Button>();
		btnSerchPlace = Utilities.findOnScene("btnSerchPlace").GetComponent<Button>();

		btnSerchPlace.onClick.AddListener(delegate {
			openMenuSerchPlace();
		});

		btn_speech = Utilities.findOnScene("speech").GetComponent<Button>();
		viewSerchPlace.SetActive(false);
		// init starts true, so the first overview restore in camara360 clears it.
		init = true;

	}

	/// <summary>  
	/// Loads the next queued destination in a new scene
	/// </summary>  
	public void launchScene(bool isBack)
	{
		// Shows the loader and switches the session to the queued next destination.
		Utilities.makeToast("Cargando tu nueva ubicación", Utilities.findOnScene("SceneController"));
		launchState = true;
		uiLoader.SetActive(true);
		mainLoaderAnimation.startAnimation();
		SceneDataContainer dataContainer = GameObject.Find("sceneDataComunication").GetComponent<SceneDataContainer>();
		// The next surface id comes from the queue data in the scene container.
		string nextBigSurfaceId = dataContainer.colaRecorridos.companyId2;
		// The current surface is registered when it has no entry yet, or when its entry differs
		// from the next surface and this is not a back move; otherwise its entry is removed.
		if (!SceneDataContainer.sesionDataPreferences.ContainsKey(roleScene.bigSurface.ToString()))
		{
			roleScene.registerLastScene(nextBigSurfaceId, roleScene.bigSurface.ToString());
		}
		else if (SceneDataContainer.sesionDataPreferences[roleScene.bigSurface.ToString()] != nextBigSurfaceId && !isBack)
		{
			roleScene.registerLastScene(nextBigSurfaceId, roleScene.bigSurface.ToString());
		}
		else
		{
			SceneDataContainer.sesionDataPreferences.Remove(roleScene.bigSurface.ToString());
		}
		// The queued place and surface become the session's target; the queue flag is cleared so
		// it is not launched again, and the service type is set to "1".
		dataContainer.local_objetivo_dalveza = dataContainer.colaRecorridos.idPlace2;
		dataContainer.sesion_big_surface_id = nextBigSurfaceId;
		dataContainer.queue = false;
		dataContainer.sesionServType = "1";
		// RoleScene.waitForData receives the next surface id.
		StartCoroutine(roleScene.waitForData(nextBigSurfaceId));
	}
}
