/*
 * Runs a map explorer scene in which four Chiva agents shuttle back and forth along a fixed list
 * of stations while the user pans, rotates and pinch-zooms a navigation agent and camera over the
 * map. Start builds the station list first. assignComponents then looks up scene objects, wires
 * the buttons and spawns the Chivas, each driven by a self-restarting controlStation coroutine,
 * and initDataSesion loads session data from the persistent sceneDataComunication object. When the
 * session has places, Update runs banner facing, touch controls, tap detection and proximity
 * tooltips every frame, and keeps the user on the selected Chiva while joined. Tapping an AR or
 * 360 link writes session data back to the persistent object and loads another scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// initDataSesion fills the session and sensor fields, and hunter copies them back out when it
/// hands off to the next scene. sessionDataLoad gates all per-frame input handling and is set only
/// when the session has at least one place.
/// </summary>
public class ExplorerSingleLevelMiverio : MonoBehaviour
{
    // Prefabs reference
    Camera cameraPrincipal;
    /// <summary>
    /// Both banner prefabs are loaded from Resources in assignComponents. ubicarLetreros uses the
    /// AR variant for two specific place ids and the plain one for every other place.
    /// </summary>
    GameObject bannerPrefab;
    GameObject bannerArPrefab;

    // Target groups
    GameObject cm_objet_transform; // target 1
    GameObject cm_objet_transform_2; // target 2
    GameObject cm_objet_transform_3; // target 3
    /// <summary>
    /// Error view, shown instead of the explorer when the session carries no places.
    /// </summary>
    GameObject panel_emergente_devolver;

    // Views
    GameObject ui_explorer;
    /// <summary>
    /// Shown while a tapped AR or 360 link loads its scene; the explorer UI is hidden at the same
    /// moment.
    /// </summary>
    GameObject viewLoadScene;
    GameObject ui_ruta;

    /// <summary>
    /// Prefab instantiated four times in assignComponents, named Chiva0 to Chiva3.
    /// </summary>
    GameObject chivaNav;


    /// <summary>
    /// Banner scales at the two ends of the zoom path: scale_for_cam_run applies when zoomDif is 0
    /// and scale_for_cam_ini when it is 100.
    /// </summary>
    Vector3 scale_for_cam_ini;
    Vector3 scale_for_cam_run;
    /// <summary>
    /// Agent moved by one-finger drags and carried along with the joined Chiva. Its position is the
    /// reference for tooltip distances.
    /// </summary>
    NavMeshAgent user;
    Button btn_back_run;
    Button btnUnchained;
    Image ico_back_run;
    Text lblCurrentBigSurfaceName;

    SceneController sceneController;

    /// <summary>
    /// Places taken from the session; an empty list makes Start show the error view and skip all
    /// input setup.
    /// </summary>
    List<Locales> placesBigSurface;
    Coordinate firstCoordinates;
    RoleScene roleScene;

    GameObject currentChiva;

    string sesionToken;
    string sesionUid;
    string sesionBigSurfaceId;
    string sesionLon;
    string sesionLat;
    string sesionNameBigSurface;
    /// <summary>
    /// 240 divided by the screen dpi; for example, a 480 dpi screen gives 0.5.
    /// </summary>
    float dpi_variant;

    /// <summary>
    /// Pixels. The two fingers must start more than 20 px apart, compared as squared length against
    /// 400, before a rotation gesture begins.
    /// </summary>
    float rotGestureWidth = 20f;
    /// <summary>
    /// Degrees. Smaller twists between the start and current finger vectors leave the rotation
    /// unchanged.
    /// </summary>
    float rotAngleMinimum = 3f;

    /// <summary>
    /// 1% of a 1440 by 2560 reference size, divided by the real screen size; for example, 14.4 /
    /// 1080 ≈ 0.0133 on a 1080 px wide screen.
    /// </summary>
    float acuracy_transf_w;
    float acuracy_transf_h;
    float screenSize;
    /// <summary>
    /// Tooltip radius, measured at startup as the distance from DetectPlaceReference to the user
    /// agent.
    /// </summary>
    float radioDetect;
    /// <summary>
    /// Length of the camera path from the first target to the second to the third; a pinch moves
    /// the camera by a percentage of it.
    /// </summary>
    float totalDistanceRoute;
    /// <summary>
    /// Camera position along that path as a percentage, 0 at the first target and 100 at the third.
    /// It starts at 50 until the first pinch and also scales pan speed.
    /// </summary>
    float zoomDif;

    bool sensorCompass;
    bool sensorGyro;
    /// <summary>
    /// Set only on the success branch of Start; Update skips all touch, banner and tooltip work
    /// while it is false.
    /// </summary>
    bool sessionDataLoad;
    /// <summary>
    /// True once two fingers start far enough apart. While set, rotation is measured against
    /// startVector and initialRotationEuler instead of accumulating frame by frame.
    /// </summary>
    bool rotatingGesture;
    Vector3 initialRotationEuler;
    Vector2 startVector;
    /// <summary>
    /// Extra pan step at full zoom, derived from the RoleScene area as 60% of bigSurfaceArea.
    /// </summary>
    float factorIncreaseMoveByZoom;

    Button selectChiva1;
    Button selectChiva2;
    Button selectChiva3;
    Button selectChiva4;

    /// <summary>
    /// pathComplete returns false while this is false. It becomes true only at the end of the
    /// success branch of Start, so the Chiva coroutines wait at their first leg until then.
    /// </summary>
    bool pathCompare;

    /// <summary>
    /// While true, Update snaps the user agent onto currentChiva every frame and one-finger panning
    /// is ignored.
    /// </summary>
    bool isJoinToChiva;

    /// <summary>
    /// Route order. ChivaController.indexRoad indexes this list, and the first and last entries are
    /// the turn-around points.
    /// </summary>
    List<stationsMiverio> station = new List<stationsMiverio>();

    /// <summary>
    /// Spawn positions; entry i is used for Chiva i in assignComponents.
    /// </summary>
    Vector3[] positionsBuss = new Vector3[] {
        new Vector3(3744.7f, 0.5f, -755.5f),
        new Vector3(4747.9f, 0.5f, -570.5f),
        new Vector3(4148.1f  , 0.5f, -1165.9f),
        new Vector3(4624.5f, 0.4f, -523.7f)
    };

    /// <summary>
    /// Builds a route stop from the scene object with the given name. The stop's display name comes
    /// from that object's places_info, not from the second argument.
    /// </summary>
    private stationsMiverio createStation(string nameStationScene, string nameStation)
    {
        stationsMiverio target_object = new stationsMiverio();
        target_object.target = GameObject.Find(nameStationScene).transform;
        target_object.name = target_object.target.GetComponent<places_info>().nameTarget;
        return target_object;
    }

    /// <summary>
    /// Drives one Chiva for one leg: after a 2 second pause it targets station[indexRoad], updates
    /// the banner and selection-button labels, steps indexRoad, waits for arrival and then starts a
    /// fresh copy of itself. For example, with 14 stations a Chiva at index 13 heads to 13, then
    /// 12, 11 and on down to 0. At 0 it flips direction to true and goes 1, 2 and on up to 13,
    /// where it flips back.
    /// </summary>
    IEnumerator controlStation(GameObject _currentChiva)
    {
        // Lower end of the route: force direction upward. The stop just left is station[1], so it
        // is shown as the last station.
        if (_currentChiva.GetComponent<ChivaController>().indexRoad == 0)
        {
            // Dwell time at a station before the next leg starts.
            yield return new WaitForSeconds(2);
            _currentChiva.GetComponent<ChivaController>().direction = true;
            _currentChiva.GetComponent<NavMeshAgent>().SetDestination(station[_currentChiva.GetComponent<ChivaController>().indexRoad].target.position);
            _currentChiva.transform.Find("prefabBannerColor/myNextStation").gameObject.GetComponent<TextMesh>().text = station[_currentChiva.GetComponent<ChivaController>().indexRoad].target.GetComponent<places_info>().nameTarget;
            _currentChiva.transform.Find("prefabBannerColor/myLastStation").gameObject.GetComponent<TextMesh>().text = station[_currentChiva.GetComponent<ChivaController>().indexRoad + 1].target.GetComponent<places_info>().nameTarget;
            // Only the Chiva the user has joined is announced by text-to-speech; names are
            // compared because currentChiva may be null or a different instance.
            if (currentChiva != null && _currentChiva.name == currentChiva.name)
            {
                sceneController.textToSpeech("Próxima estación " + station[_currentChiva.GetComponent<ChivaController>().indexRoad].target.GetComponent<places_info>().nameTarget);
            }
            Debug.Log("Identificador " + _currentChiva.GetComponent<ChivaController>().Identifier);
            // The selectChiva buttons are numbered 1 to 4 while Chivas are numbered 0 to 3.
            // Identifier is index + 1, so Chiva0 writes to selectChiva1.
            GameObject.Find("selectChiva" + _currentChiva.GetComponent<ChivaController>().Identifier).transform.Find("textContainer/localSelection").GetComponent<UnityEngine.UI.Text>().text = station[_currentChiva.GetComponent<ChivaController>().indexRoad + 1].target.GetComponent<places_info>().nameTarget;
            _currentChiva.GetComponent<ChivaController>().indexRoad += 1;
        }
        else if (_currentChiva.GetComponent<ChivaController>().indexRoad < station.Count - 1)
        {
            yield return new WaitForSeconds(2);

            // Moving toward the end of the list; indexRoad is incremented after targeting this
            // station.
            if (_currentChiva.GetComponent<ChivaController>().direction)
            {
                _currentChiva.GetComponent<NavMeshAgent>().SetDestination(station[_currentChiva.GetComponent<ChivaController>().indexRoad].target.position);
                _currentChiva.transform.Find("prefabBannerColor/myNextStation").gameObject.GetComponent<TextMesh>().text = station[_currentChiva.GetComponent<ChivaController>().indexRoad].target.GetComponent<places_info>().nameTarget;
                _currentChiva.transform.Find("prefabBannerColor/myLastStation").gameObject.GetComponent<TextMesh>().text = station[_currentChiva.GetComponent<ChivaController>().indexRoad - 1].target.GetComponent<places_info>().nameTarget;
                if (currentChiva != null && _currentChiva.name == currentChiva.name)
                {
                    sceneController.textToSpeech("Próxima estación " + station[_currentChiva.GetComponent<ChivaController>().indexRoad].target.GetComponent<places_info>().nameTarget);
                }
                Debug.Log("Identificador " + _currentChiva.GetComponent<ChivaController>().Identifier);
                GameObject.Find("selectChiva" + _currentChiva.GetComponent<ChivaController>().Identifier).transform.Find("textContainer/localSelection").GetComponent<UnityEngine.UI.Text>().text = station[_currentChiva.GetComponent<ChivaController>().indexRoad - 1].target.GetComponent<places_info>().nameTarget;
                _currentChiva.GetComponent<ChivaController>().indexRoad += 1;
            }
            else
            {
                // Moving toward the start of the list; no dwell here, because the pause came
                // before the direction check.
                _currentChiva.GetComponent<NavMeshAgent>().SetDestination(station[_currentChiva.GetComponent<ChivaController>().indexRoad].target.position);
                _currentChiva.transform.Find("prefabBannerColor/myNextStation").gameObject.GetComponent<TextMesh>().text = station[_currentChiva.GetComponent<ChivaController>().indexRoad].target.GetComponent<places_info>().nameTarget;
                _currentChiva.transform.Find("prefabBannerColor/myLastStation").gameObject.GetComponent<TextMesh>().text = station[_currentChiva.GetComponent<ChivaController>().indexRoad + 1].target.GetComponent<places_info>().nameTarget;
                if (currentChiva != null && _currentChiva.name == currentChiva.name)
                {
                    sceneController.textToSpeech("Próxima estación " + station[_currentChiva.GetComponent<ChivaController>().indexRoad].target.GetComponent<places_info>().nameTarget);
                }
                GameObject.Find("selectChiva" + _currentChiva.GetComponent<ChivaController>().Identifier).transform.Find("textContainer/localSelection").GetComponent<UnityEngine.UI.Text>().text = station[_currentChiva.GetComponent<ChivaController>().indexRoad + 1].target.GetComponent<places_info>().nameTarget;
                Debug.Log("Identificador " + _currentChiva.GetComponent<ChivaController>().Identifier);
                _currentChiva.GetComponent<ChivaController>().indexRoad -= 1;
            }

        }
        else if (_currentChiva.GetComponent<ChivaController>().indexRoad == station.Count - 1)
        {
            yield return new WaitForSeconds(2);
            _currentChiva.GetComponent<ChivaController>().direction = false;
            _currentChiva.GetComponent<NavMeshAgent>().SetDestination(station[_currentChiva.GetComponent<ChivaController>().indexRoad].target.position);
            _currentChiva.transform.Find("prefabBannerColor/myNextStation").gameObject.GetComponent<TextMesh>().text = station[_currentChiva.GetComponent<ChivaController>().indexRoad].target.GetComponent<places_info>().nameTarget;
            _currentChiva.transform.Find("prefabBannerColor/myLastStation").gameObject.GetComponent<TextMesh>().text = station[_currentChiva.GetComponent<ChivaController>().indexRoad - 1].target.GetComponent<places_info>().nameTarget;
            Debug.Log("Identificador " + _currentChiva.GetComponent<ChivaController>().Identifier);
            GameObject.Find("selectChiva" + _currentChiva.GetComponent<ChivaController>().Identifier).transform.Find("textContainer/localSelection").GetComponent<UnityEngine.UI.Text>().text = station[_currentChiva.GetComponent<ChivaController>().indexRoad - 1].target.GetComponent<places_info>().nameTarget;
            _currentChiva.GetComponent<ChivaController>().indexRoad -= 1;
        }

        // Yields once per frame until the agent is within 0.5 units of its destination.
        while (!pathComplete(_currentChiva))
        {
            yield return false;
        }
        // Each leg runs as a new coroutine instance rather than a loop; the current one ends right
        // after.
        StartCoroutine(controlStation(_currentChiva));
        yield return 0;
    }

    /// <summary>
    /// Order matters: the station list must exist before assignComponents spawns the Chivas and
    /// indexes it, and the UI lookups must precede initDataSesion, which writes to the name label.
    /// </summary>
    private void Start()
    {
        currentChiva = null;
        // These scene objects must exist by these names, or createStation throws while building
        // the route.
        station.Add(createStation("fake_zoo", "Estacion Zoologico"));
        station.Add(createStation("fake_bolera", "Estacion Bolera"));
        station.Add(createStation("10922", "Estacion 10922"));
        station.Add(createStation("fake_golf", "Estacion de Golf"));
        station.Add(createStation("fake_kualamana", "Estacion fake_kualamana"));
        station.Add(createStation("fake_zonae", "Estacion Zona E"));
        station.Add(createStation("fake_zonaf", "Estacion Zona F"));
        station.Add(createStation("fake_concha", "Estacion Concha Acustica"));
        station.Add(createStation("10924", "Estacion 10924"));
        station.Add(createStation("10919", "Estacion 10919"));
        station.Add(createStation("10921", "Estacion 10921"));
        station.Add(createStation("10920", "Estacion 10920"));
        station.Add(createStation("10923", "Estacion 10923"));
        station.Add(createStation("fake_almirante", "Estacion Almirante"));
        Debug.Log("Miverio example, Explorer Buss");
        // Middle of the zoom range until the first pinch recomputes it.
        zoomDif = 50f;
        GameObject preload = CaldaRen.Utilities.findOnScene("Preload");
        rotatingGesture = false;

        // The Preload object is hidden as soon as this scene starts.
        if (preload)
        {
            preload.SetActive(false);
        }

        float minw = 1440f;
        float minh = 2560f;

        float desiredAcuracy = 0.01f;

        // For example, a 1080 × 1920 screen gives 14.4 / 1080 ≈ 0.0133 and 25.6 / 1920 ≈ 0.0133.
        acuracy_transf_w = ((minw * desiredAcuracy) / Screen.width);
        acuracy_transf_h = ((minh * desiredAcuracy) / Screen.height);
        screenSize = Mathf.Max(Screen.width, Screen.height);

        factorIncreaseMoveByZoom = GetComponent<RoleScene>().bigSurfaceArea * 0.6f;

        dpi_variant = 240 / Screen.dpi;
        placesBigSurface = new List<Locales>();

        assignComponents();
        initDataSesion(GameObject.Find("sceneDataComunication"));

        // No places: only the error view is shown. sessionDataLoad and pathCompare stay false, so
        // no input is handled and the Chiva coroutines stay in their arrival wait.
        if (placesBigSurface.Count == 0)
        {
            panel_emergente_devolver.SetActive(true);
            ui_explorer.SetActive(false);
        }
        else
        {
            // -1 sets every bit of the mask, so the user agent may use all NavMesh areas.
            user.areaMask = -1;
            user.transform.Find("user_nav").gameObject.SetActive(false);
            // The other user avatars are hidden and only the plain navigator agent remains.
            GameObject.Find("userCar").SetActive(false);
            GameObject.Find("userChiva").SetActive(false);
            user.speed = 8;

            panel_emergente_devolver.SetActive(false);
            ui_explorer.SetActive(true);
            viewLoadScene.SetActive(false);

            ubicarLetreros(placesBigSurface);
            sessionDataLoad = true;
            // Runs once so the banners near the start position appear in the first frame.
            showNearTooltip();
            pathCompare = true;
            // sceneController is assigned only on this branch; controlStation uses it only for a
            // joined Chiva.
            sceneController = CaldaRen.Utilities.findOnScene("SceneController").GetComponent<SceneController>();
            sceneController.textToSpeech("Desde aquí podrás verificar la ubicación de nuestras unidades lanrivex");
        }
    }

    /// <summary>
    /// True when the agent's position is within 0.5 units of its destination, and false while
    /// pathCompare is off. Distance is never negative, so only the upper bound matters.
    /// </summary>
    private bool pathComplete(GameObject currentChiva)
    {
        if (pathCompare)
        {
            float distance = Vector3.Distance(currentChiva.GetComponent<NavMeshAgent>().destination, currentChiva.transform.position);
            if (distance >= 0 && distance <= 0.5f)
            {
                return true;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// The follow step runs even when no session data was loaded, though joining requires the Chiva
    /// buttons wired in assignComponents.
    /// </summary>
    private void Update()
    {
        if (sessionDataLoad)
        {
            lookToCamTurn();
            motionControls();
            hunter();
            showNearTooltip();
        }

        if (isJoinToChiva)
        {
            user.transform.position = currentChiva.transform.position;
        }

    }

    /// <summary>
    /// On the first frame of a single touch, casts up to 120 units from the camera through the
    /// touch point and acts on every hit tagged place_link_ar. type 0 opens ArScene and any other
    /// type opens VrScene with the link's url_360.
    /// </summary>
    public void hunter()
    {
        if (Input.touchCount == 1)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
                RaycastHit[] hit;

                // RaycastAll returns every collider along the ray, so a banner behind another can
                // still trigger.
                hit = Physics.RaycastAll(ray, 120);
                Debug.Log("Primertouch");

                for (int index = 0; index < hit.Length; index++)
                {
                    Debug.Log("Resibio algo " + hit[index].collider.gameObject.name);
                    if (hit[index].collider.gameObject.tag == "place_link_ar")
                    {
                        Debug.Log("Has ganado un premio");
                        // The load view replaces the explorer before the scene switch.
                        viewLoadScene.SetActive(true);
                        ui_explorer.SetActive(false);
                        int type = hit[index].collider.gameObject.GetComponent<dataLinkexplorar>().type;

                        Debug.Log("Type captured" + hit[index].collider.gameObject.GetComponent<dataLinkexplorar>().type);

                        if (type == 0)
                        {
                            Debug.Log("Type captured" + hit[index].collider.gameObject.GetComponent<dataLinkexplorar>().classObjectAr);
                            GameObject holder = GameObject.Find("sceneDataComunication");

                            // Keeps the holder alive across LoadScene so the next scene can read
                            // the session data written here.
                            DontDestroyOnLoad(holder);
                            // A new SceneDataContainer is added, yet GetComponent still returns
                            // the first one on the object. The "352" entry is set, not added, so an
                            // earlier one is replaced.
                            holder.AddComponent<SceneDataContainer>();
                            holder.GetComponent<SceneDataContainer>().premios_de_gransuperficie_class_1 = null;
                            holder.GetComponent<SceneDataContainer>().sesion_token = sesionToken;
                            holder.GetComponent<SceneDataContainer>().sesion_big_surface_id = "352";
                            holder.GetComponent<SceneDataContainer>().sesion_uid = sesionUid;
                            holder.GetComponent<SceneDataContainer>().dataBigSurface["352"] = new DataBigSurface(null, "Tienda Demo Norte", "352", "352", string.Empty, string.Empty);

                            // Sensors are passed as "1" or "0" strings, the same encoding
                            // initDataSesion reads.
                            if (sensorGyro)
                            {
                                holder.GetComponent<SceneDataContainer>().sensorGyro = "1";
                            }
                            else
                            {
                                holder.GetComponent<SceneDataContainer>().sensorGyro = "0";
                            }

                            if (sensorCompass)
                            {
                                holder.GetComponent<SceneDataContainer>().sensorCompass = "1";
                            }
                            else
                            {
                                holder.GetComponent<SceneDataContainer>().sensorCompass = "0";
                            }

                            // The original coordinates read at startup are handed on unchanged.
                            holder.GetComponent<SceneDataContainer>().coordenadasOriginales = firstCoordinates;

                            // Loading a scene ends this one; the loop does not run to completion
                            // for later hits.
                            SceneManager.LoadScene("ArScene");
                        }
                        else
                        {
                            // Same hand-off as the AR branch, except that the session entry
                            // carries the tapped link's 360 image URL.
                            GameObject holder = GameObject.Find("sceneDataComunication");

                            DontDestroyOnLoad(holder);
                            holder.AddComponent<SceneDataContainer>();
                            holder.GetComponent<SceneDataContainer>().premios_de_gransuperficie_class_1 = null;
                            holder.GetComponent<SceneDataContainer>().sesion_token = sesionToken;
                            holder.GetComponent<SceneDataContainer>().sesion_big_surface_id = "352";
                            holder.GetComponent<SceneDataContainer>().sesion_uid = sesionUid;
                            holder.GetComponent<SceneDataContainer>().dataBigSurface["352"] = new DataBigSurface(null, "Tienda Demo Norte", "352", "352", string.Empty, hit[index].collider.gameObject.GetComponent<dataLinkexplorar>().url_360);

                            if (sensorGyro)
                            {
                                holder.GetComponent<SceneDataContainer>().sensorGyro = "1";
                            }
                            else
                            {
                                holder.GetComponent<SceneDataContainer>().sensorGyro = "0";
                            }

                            if (sensorCompass)
                            {
                                holder.GetComponent<SceneDataContainer>().sensorCompass = "1";
                            }
                            else
                            {
                                holder.GetComponent<SceneDataContainer>().sensorCompass = "0";
                            }

                            holder.GetComponent<SceneDataContainer>().coordenadasOriginales = firstCoordinates;

                            // The log lines below run before the scene change takes effect at the
                            // end of the frame.
                            SceneManager.LoadScene("VrScene");
                            Debug.Log("Type captured" + hit[index].collider.gameObject.GetComponent<dataLinkexplorar>().url_360);
                            Debug.Log("Donwload 360 " + hit[index].collider.gameObject.GetComponent<dataLinkexplorar>().url_360);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reads the session written by the previous scene: the big-surface id selects the entry whose
    /// places and company name are used. Token, uid, coordinates and sensor flags are kept for
    /// hunter to pass on.
    /// </summary>
    private void initDataSesion(GameObject persistent)
    {
        sesionBigSurfaceId = persistent.GetComponent<SceneDataContainer>().sesion_big_surface_id;
        placesBigSurface = persistent.GetComponent<SceneDataContainer>().dataBigSurface[sesionBigSurfaceId].placesOfThisBigSurface;
        sesionNameBigSurface = persistent.GetComponent<SceneDataContainer>().dataBigSurface[sesionBigSurfaceId].sesion_company_name;
        sesionToken = persistent.GetComponent<SceneDataContainer>().sesion_token;
        sesionUid = persistent.GetComponent<SceneDataContainer>().sesion_uid;
        sesionLon = persistent.GetComponent<SceneDataContainer>().coordenadasOriginales.longitude.ToString();
        sesionLat = persistent.GetComponent<SceneDataContainer>().coordenadasOriginales.latitude.ToString();
        firstCoordinates = persistent.GetComponent<SceneDataContainer>().coordenadasOriginales;
        string sensorCompassPreference = persistent.GetComponent<SceneDataContainer>().sensorCompass;
        string sensorGyroPreference = persistent.GetComponent<SceneDataContainer>().sensorGyro;

        lblCurrentBigSurfaceName.text = sesionNameBigSurface;

        // Only the exact string "1" enables a sensor; any other value, including null, disables
        // it.
        if (sensorCompassPreference == "1")
        {
            sensorCompass = true;
        }
        else
        {
            sensorCompass = false;
        }

        if (sensorGyroPreference == "1")
        {
            sensorGyro = true;
        }
        else
        {
            sensorGyro = false;
        }
    }

    /// <summary>
    /// Moves the user onto Chiva number indexChiva and starts following it. Update keeps the two
    /// positions equal until unchinedChiva clears the flag.
    /// </summary>
    private void joinWithChiva(int indexChiva)
    {
        btnUnchained.gameObject.SetActive(true);
        // Placing the user first avoids one frame at the old position before Update takes over.
        user.gameObject.transform.position = GameObject.Find("Chiva" + indexChiva).transform.position;
        isJoinToChiva = true;
        currentChiva = GameObject.Find("Chiva" + indexChiva);
    }

    /// <summary>
    /// Looks up scene UI and targets, measures the zoom path and detection radius, wires all
    /// buttons and spawns the four Chivas. It requires the station list to be filled already.
    /// </summary>
    private void assignComponents()
    {
        panel_emergente_devolver = CaldaRen.Utilities.findOnScene("view_error");
        ui_explorer = CaldaRen.Utilities.findOnScene("view_explorer_single_level");
        viewLoadScene = CaldaRen.Utilities.findOnScene("viewLoadScene");

        lblCurrentBigSurfaceName = CaldaRen.Utilities.findOnScene("lblBigSurfaceName").GetComponent<Text>();

        cm_objet_transform = CaldaRen.Utilities.findOnScene("cm_objet_transform");
        cm_objet_transform_2 = CaldaRen.Utilities.findOnScene("cm_objet_transform_2");
        cm_objet_transform_3 = CaldaRen.Utilities.findOnScene("cm_objet_transform_3");

        // Length of the polyline through the three camera targets, used to turn pinch percentages
        // into distances.
        totalDistanceRoute =
            Vector3.Distance(cm_objet_transform.transform.position, cm_objet_transform_2.transform.position) +
            Vector3.Distance(cm_objet_transform_2.transform.position, cm_objet_transform_3.transform.position);

        user = CaldaRen.Utilities.findOnScene("nav_navegante").GetComponent<NavMeshAgent>();

        GameObject detectionRadiusReference = CaldaRen.Utilities.findOnScene("DetectPlaceReference");
        // The reference object's placement in the scene defines the tooltip radius, so moving it
        // changes which banners show.
        radioDetect = Vector3.Distance(detectionRadiusReference.transform.position, user.transform.position);

        cameraPrincipal = CaldaRen.Utilities.findOnScene("cm_camara_principal").GetComponent<Camera>();
        scale_for_cam_ini = CaldaRen.Utilities.findOnScene("scale_for_cam_ini").transform.localScale;
        scale_for_cam_run = CaldaRen.Utilities.findOnScene("scale_for_cam_run").transform.localScale;
        roleScene = GetComponent<RoleScene>();

        btn_back_run = CaldaRen.Utilities.findOnScene("btn_back_explorer").GetComponent<Button>();
        btn_back_run.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/ui_ruta/ico_ovalo_simple");

        btnUnchained = CaldaRen.Utilities.findOnScene("btnUnchained").GetComponent<Button>();
        // Detaches the user from the Chiva it is riding.
        btnUnchained.onClick.AddListener(() =>
        {
            unchinedChiva();
        });
        btnUnchained.gameObject.SetActive(false);

        ico_back_run = CaldaRen.Utilities.findOnScene("ico_back_run").GetComponent<Image>();
        ico_back_run.sprite = Resources.Load<Sprite>("UI/ui_ruta/ico_atras");

        // These are found with GameObject.Find, so they must be active in the scene when this
        // runs.
        selectChiva1 = GameObject.Find("selectChiva1").GetComponent<UnityEngine.UI.Button>();
        selectChiva2 = GameObject.Find("selectChiva2").GetComponent<UnityEngine.UI.Button>();
        selectChiva3 = GameObject.Find("selectChiva3").GetComponent<UnityEngine.UI.Button>();
        selectChiva4 = GameObject.Find("selectChiva4").GetComponent<UnityEngine.UI.Button>();

        // Button N joins Chiva N-1, matching the names given in the spawn loop below.
        selectChiva1.onClick.AddListener(() =>
        {
            joinWithChiva(0);
        });

        selectChiva2.onClick.AddListener(() =>
        {
            joinWithChiva(1);
        });

        selectChiva3.onClick.AddListener(() =>
        {
            joinWithChiva(2);
        });

        selectChiva4.onClick.AddListener(() =>
        {
            joinWithChiva(3);
        });

        bannerPrefab = Resources.Load("prefabs/letrero_logo") as GameObject;
        bannerArPrefab = Resources.Load("prefabs/letreros_logo_ar") as GameObject;
        chivaNav = Resources.Load("prefabs/chivaNav") as GameObject;

        // Four Chivas alternate start directions. Even ones start at station i + 2 going up; odd
        // ones start at station Count - i going down. With 14 stations that gives indices 2, 13, 4
        // and 11.
        for (int i = 0; i < 4; i++)
        {
            GameObject Chiva = UnityEngine.GameObject.Instantiate(chivaNav);
            Chiva.name = "Chiva" + i;
            // The agent is disabled while the transform is set, so on re-enabling it attaches to
            // the NavMesh at the spawn position.
            Chiva.GetComponent<NavMeshAgent>().enabled = false;
            Chiva.transform.position = positionsBuss[i];
            Chiva.GetComponent<NavMeshAgent>().enabled = true;
            Chiva.GetComponent<NavMeshAgent>().speed = 8;
            Chiva.AddComponent<ChivaController>();
            Chiva.GetComponent<ChivaController>().Identifier = i + 1;
            if (i % 2 == 0)
            {
                Chiva.GetComponent<ChivaController>().direction = true;
                Chiva.GetComponent<ChivaController>().indexRoad = i + 2;
                Debug.Log("Esta " + Chiva.name + " debe ir en " + station[i + 2].target.position + " pero esta en " + positionsBuss[i]);
            }
            else
            {
                Chiva.GetComponent<ChivaController>().direction = false;
                Chiva.GetComponent<ChivaController>().indexRoad = station.Count - i;
                Debug.Log("Esta " + Chiva.name + " debe ir en " + station[station.Count - (i)].target.position + " pero esta en " + positionsBuss[i]);
            }
            // Starts this Chiva's leg loop; its first leg runs after the 2 second dwell.
            StartCoroutine(controlStation(Chiva));
        }




        // The back button leaves the scene through exit.
        btn_back_run.onClick.AddListener(() => {
            exit();
        });
    }

    private void runComponents()
    {

    }

    /// <summary>
    /// Stops following the Chiva; the user stays where the Chiva was and panning works again.
    /// </summary>
    private void unchinedChiva()
    {
        btnUnchained.gameObject.SetActive(false);
        currentChiva = null;
        isJoinToChiva = false;
    }

    /// <summary>
    /// Turns every banner that any camera currently renders toward the main camera; off-screen
    /// banners are left as they are.
    /// </summary>
    private void lookToCamTurn()
    {
        GameObject[] letrero_collection = GameObject.FindGameObjectsWithTag("letreros");
        if (letrero_collection.Length == 0)
            return;
        int visibleAmount = 0;
        for (int i = 0; i < letrero_collection.Length; i++)
        {
            if (letrero_collection[i].GetComponentInChildren<MeshRenderer>().isVisible)
            {
                visibleAmount += 1;
                letrero_collection[i].transform.LookAt(cameraPrincipal.transform.position);
            }
        }
    }

    /// <summary>
    /// For each place, puts a banner over the scene object named by its place_id and a second one
    /// over place_id + "_2" when that object exists. Places with neither object get no banner.
    /// </summary>
    private void ubicarLetreros(List<Locales> placesBigSurface_)
    {
        for (int i = 0; i < placesBigSurface_.Count; i++)
        {
            GameObject target = GameObject.Find(placesBigSurface_[i].datos_lugar.place_id);
            GameObject target_2 = GameObject.Find(placesBigSurface_[i].datos_lugar.place_id + "_2");
            if (target != null)
            {
                GameObject banner;

                // Two place ids use the AR banner: one with only the AR button (type 0), the other
                // with only the 360 button (type 1). The unused button is hidden.
                if (placesBigSurface_[i].datos_lugar.place_id == "8202")
                {
                    banner = Instantiate(bannerArPrefab);
                    banner.transform.Find("logo_container/arPlaceBtn").gameObject.GetComponent<dataLinkexplorar>().type = 0;
                    banner.transform.Find("logo_container/arPlaceBtn").gameObject.GetComponent<dataLinkexplorar>().classObjectAr = 25;
                    banner.transform.Find("logo_container/360PlaceBtn").gameObject.SetActive(false);
                }
                else if (placesBigSurface_[i].datos_lugar.place_id == "8203")
                {
                    banner = Instantiate(bannerArPrefab);
                    banner.transform.Find("logo_container/360PlaceBtn").gameObject.GetComponent<dataLinkexplorar>().type = 1;
                    banner.transform.Find("logo_container/360PlaceBtn").gameObject.GetComponent<dataLinkexplorar>().url_360 = "http://media.example/ws/images/gs_flats/5673_1496259867.jpg";
                    banner.transform.Find("logo_container/arPlaceBtn").gameObject.SetActive(false);
                }
                else
                {
                    banner = Instantiate(bannerPrefab);
                }


                // Parenting to the target's parent lets the banner reuse the target's local x and
                // z directly.
                banner.transform.parent = target.transform.parent;
                banner.transform.localScale = scale_for_cam_ini;
                TooltipData tooltip_data = banner.AddComponent<TooltipData>();

                tooltip_data.url_logo = placesBigSurface_[i].datos_sucursal.companysubsidiary_image_url;
                tooltip_data.solicitud_descarga = false;

                // All banners sit at the same local height, above their target.
                banner.transform.localPosition = new Vector3(target.transform.localPosition.x, 12.84f, target.transform.localPosition.z);
                Transform lbl = banner.transform.Find("lbl");
                lbl.GetComponent<TextMesh>().text = placesBigSurface_[i].datos_lugar.place_name_id + " " + placesBigSurface_[i].datos_sucursal.companysubsidiary_name;
                // Balloon width grows with text length; for example, a 10-character name and a
                // 3-character id give (10 + 3 + 5) × 0.043 = 0.774.
                float lbl_scaleX = (placesBigSurface_[i].datos_sucursal.companysubsidiary_name.Length + placesBigSurface_[i].datos_lugar.place_name_id.Length + 5) * 0.043f;
                Transform globito = banner.transform.Find("globo");
                Transform logo_container = banner.transform.Find("logo_container");
                Transform logo_container_id = logo_container.Find("logo_container_id");
                globito.localScale = new Vector2(lbl_scaleX, globito.localScale.y);
                // The tag lets lookToCamTurn and escalarLetreros find the banner. The name is what
                // showNearTooltip looks up as the target's name + "_letrero".
                banner.tag = "letreros";
                banner.name = placesBigSurface_[i].datos_lugar.place_id + "_letrero";
                string nameTemplogo = placesBigSurface_[i].datos_lugar.place_id + "logo";
                // Gives the logo container a unique per-place name, so each banner's logo can be
                // found on its own.
                logo_container_id.name = nameTemplogo;
            }

            // The second banner uses the plain prefab and a width based only on the company name
            // length.
            if (target_2 != null)
            {

                GameObject banner = Instantiate(bannerPrefab);

                banner.transform.parent = target_2.transform.parent;
                banner.transform.localScale = scale_for_cam_ini;
                TooltipData tooltip_data = banner.AddComponent<TooltipData>();

                tooltip_data.url_logo = placesBigSurface_[i].datos_sucursal.companysubsidiary_image_url;
                tooltip_data.solicitud_descarga = false;

                banner.transform.localPosition = new Vector3(target_2.transform.localPosition.x, 12.84f, target_2.transform.localPosition.z);
                Transform lbl = banner.transform.Find("lbl");
                lbl.GetComponent<TextMesh>().text = placesBigSurface_[i].datos_lugar.place_name_id + " " + placesBigSurface_[i].datos_sucursal.companysubsidiary_name;
                float lbl_scaleX = (placesBigSurface_[i].datos_sucursal.companysubsidiary_name.Length + 5) * 0.043f;
                Transform globito = banner.transform.Find("globo");
                Transform logo_container = banner.transform.Find("logo_container");
                Transform logo_container_id = logo_container.Find("logo_container_id");
                globito.localScale = new Vector2(lbl_scaleX, globito.localScale.y);
                banner.tag = "letreros";
                banner.name = placesBigSurface_[i].datos_lugar.place_id + "_2_letrero";
                string nameTemplogo = placesBigSurface_[i].datos_lugar.place_id + "_2logo";
                logo_container_id.name = nameTemplogo;
            }



        }
    }

    /// <summary>
    /// Applies one uniform scale to every banner tagged letreros.
    /// </summary>
    private void escalarLetreros(Vector3 new_scale)
    {
        GameObject[] letrero_collection = GameObject.FindGameObjectsWithTag("letreros");
        if (letrero_collection.Length == 0)
            return;
        for (int i = 0; i < letrero_collection.Length; i++)
        {
            letrero_collection[i].transform.localScale = new_scale;
        }
    }

    /// <summary>
    /// Ignores touches over UI. One finger pans the user agent unless it is joined to a Chiva. Two
    /// fingers rotate the agent and pinch-zoom the camera along its three-target path in the same
    /// frame.
    /// </summary>
    private void motionControls()
    {
        if (Input.touchCount > 0)
        {

            // Touches over UI elements are left to the UI and do not move the view
            if (!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
            {
                switch (Input.touchCount)
                {
                    // Pan: the drag is measured in tenths of the screen width. For example, on a
                    // 1080 px screen a 54 px upward drag gives verticalMove = -0.5 and forwardCal
                    // = -25, so the agent moves backward.
                    case 1:
                        if (!isJoinToChiva)
                        {
                            // A one-finger frame cancels any rotation gesture in progress.
                            initialRotationEuler = Vector3.zero;
                            rotatingGesture = false;

                            Vector2 touchDeltaPosition = Input.GetTouch(0).deltaPosition;
                            float step = Screen.width * 0.1f;

                            float verticalMove = ((-touchDeltaPosition.y) / step);
                            float horizontalMove = (-touchDeltaPosition.x / step);

                            float forwardCal = 50f * verticalMove;
                            float horizontalCal = 50f * horizontalMove;

                            // Zoom-dependent boost: with factor F and zoomDif 50, a verticalMove
                            // of -0.5 adds F × 0.5 × -0.5 per second.
                            float stepIncreaseMoveHorizontal = factorIncreaseMoveByZoom * (zoomDif / 100f) * horizontalMove;
                            float stepIncreaseMoveForward = factorIncreaseMoveByZoom * (zoomDif / 100f) * verticalMove;

                            // A finger held still still reports its last delta, so movement is
                            // zeroed explicitly.
                            if (Input.GetTouch(0).phase == TouchPhase.Stationary)
                            {
                                forwardCal = 0f;
                                horizontalCal = 0f;
                                stepIncreaseMoveForward = 0f;
                                stepIncreaseMoveHorizontal = 0f;
                            }

                            // Scaled by frame time and applied in the agent's local axes, so
                            // panning follows its current yaw.
                            user.transform.Translate(Time.deltaTime * (horizontalCal + stepIncreaseMoveHorizontal), 0, Time.deltaTime * (forwardCal + stepIncreaseMoveForward), Space.Self);
                        }

                        break;
                    case 2:
                        // Rotation compares the second finger's position relative to the first
                        // against the vector captured when the gesture started.
                        if (Input.GetTouch(1).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Stationary)
                        {
                            if (!rotatingGesture)
                            {
                                // The gesture starts only once the fingers are more than
                                // rotGestureWidth apart; until then this branch runs again each
                                // frame.
                                startVector = Input.GetTouch(1).position - Input.GetTouch(0).position;
                                rotatingGesture = startVector.sqrMagnitude > rotGestureWidth * rotGestureWidth;
                                initialRotationEuler = user.transform.rotation.eulerAngles;
                            }
                            else
                            {
                                Vector2 currentVector = Input.GetTouch(1).position - Input.GetTouch(0).position;
                                // Vector2.Angle is unsigned. The z of the cross product, with both
                                // vectors at z = 0, gives the turn direction: positive adds the
                                // angle to the yaw and negative subtracts it.
                                float angle = Vector2.Angle(startVector, currentVector);
                                Vector3 crossProduct = Vector3.Cross(startVector, currentVector);

                                if (angle > rotAngleMinimum)
                                {
                                    if (crossProduct.z > 0)
                                    {
                                        // The yaw is set from the start rotation rather than added
                                        // each frame, so the agent tracks the fingers without
                                        // drift.
                                        user.transform.rotation = Quaternion.Euler(new Vector3(initialRotationEuler.x, (initialRotationEuler.y + angle), initialRotationEuler.z));
                                    }
                                    else if (crossProduct.z < 0)
                                    {
                                        user.transform.rotation = Quaternion.Euler(new Vector3(initialRotationEuler.x, (initialRotationEuler.y - angle), initialRotationEuler.z));
                                    }
                                }
                            }
                        }

                        // Lifting the second finger ends the gesture, so the next two-finger touch
                        // captures a new start vector.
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

                        // Positive when the fingers move together and negative when they spread.
                        float deltaMagnitudeDiff = (prevTouchDeltaMag - touchDeltaMag);

                        // Turns the pinch into a path percentage: on a 1080 px screen, 10 px of
                        // pinch gives 10 × 3 × 100 / 1080 ≈ 2.78%, that is about 0.0278 ×
                        // totalDistanceRoute units. Spreading yields a negative distance.
                        float movimiento = (deltaMagnitudeDiff * 3) * 100f / Screen.width;
                        float desplazamiento = totalDistanceRoute * (movimiento / 100f);

                        Vector3 posCamara = cameraPrincipal.transform.position;
                        float start_to_camera = Vector3.Distance(posCamara, cm_objet_transform.transform.position);
                        float a_to_b = Vector3.Distance(cm_objet_transform.transform.position, cm_objet_transform_2.transform.position);
                        float full_distance_3d = a_to_b + Vector3.Distance(cm_objet_transform_2.transform.position, cm_objet_transform_3.transform.position);
                        float calZoom = 0f;
                        // The camera is on the first segment while its distance from the first
                        // target is within that segment's length.
                        if (start_to_camera <= a_to_b)
                        {
                            float total = Vector3.Distance(cm_objet_transform.transform.position, cm_objet_transform_2.transform.position);
                            float i_to_f = Vector3.Distance(cm_objet_transform.transform.position, posCamara);
                            calZoom = i_to_f;
                            // Pitch is interpolated along the segment. For example, with the first
                            // target at 60°, the second at 30° and the camera 25% of the way
                            // along, the pitch is 60 + (-30 × 0.25) = 52.5°.
                            float percent = (i_to_f * 100f) / total;
                            float deltaValues = (cm_objet_transform_2.transform.localRotation.eulerAngles.x - cm_objet_transform.transform.localRotation.eulerAngles.x);
                            float exact = (deltaValues * percent) / 100f;
                            float baseRotationX = cm_objet_transform.transform.localRotation.eulerAngles.x;
                            float moveNoSmoth = exact + baseRotationX;
                            Vector3 TargetScreenRotation = new Vector3(moveNoSmoth, 0f, 0f);
                            cameraPrincipal.transform.localRotation = Quaternion.Euler(TargetScreenRotation);

                            // Spreading, with a negative distance, moves the camera toward the
                            // first target, but only while it is at least 1 unit away.
                            if (deltaMagnitudeDiff < 0)
                            {
                                if (Vector3.Distance(cm_objet_transform.transform.position, posCamara) >= 1f)
                                {
                                    Vector3 direccion = (cm_objet_transform.transform.localPosition - cameraPrincipal.transform.localPosition).normalized;
                                    cameraPrincipal.transform.localPosition -= direccion * desplazamiento;
                                }
                            }
                            else
                            {
                                // Pinching together moves the camera toward the second target.
                                Vector3 direccion = (cm_objet_transform_2.transform.localPosition - cameraPrincipal.transform.localPosition).normalized;
                                cameraPrincipal.transform.localPosition += direccion * desplazamiento;
                            }
                        }
                        else
                        {
                            // Second segment: pitch is interpolated between the second and third
                            // targets by the camera's distance from the second.
                            float c_to_b = Vector3.Distance(cm_objet_transform_3.transform.position, cm_objet_transform_2.transform.position);
                            float b_to_camera = Vector3.Distance(cm_objet_transform_2.transform.position, posCamara);
                            calZoom = a_to_b + b_to_camera;
                            float percent = (b_to_camera * 100f) / c_to_b;

                            float deltaValues = (cm_objet_transform_3.transform.localRotation.eulerAngles.x - cm_objet_transform_2.transform.localRotation.eulerAngles.x);
                            float exact = (deltaValues * percent) / 100f;
                            float baseRotationX = cm_objet_transform_2.transform.localRotation.eulerAngles.x;
                            float moveNoSmoth = exact + baseRotationX;
                            Vector3 TargetScreenRotation = new Vector3(moveNoSmoth, 0f, 0f);
                            cameraPrincipal.transform.localRotation = Quaternion.Euler(TargetScreenRotation);

                            // Spreading moves the camera back toward the second target.
                            if (deltaMagnitudeDiff < 0)
                            {
                                Vector3 direccion = (cm_objet_transform_2.transform.localPosition - cameraPrincipal.transform.localPosition).normalized;
                                cameraPrincipal.transform.localPosition -= direccion * desplazamiento;
                            }
                            else
                            {
                                // Pinching together moves toward the third target, stopping within
                                // 1 unit of it.
                                if (Vector3.Distance(cm_objet_transform_3.transform.position, posCamara) >= 1f)
                                {
                                    Vector3 direccion = (cm_objet_transform_3.transform.localPosition - cameraPrincipal.transform.localPosition).normalized;
                                    cameraPrincipal.transform.localPosition += direccion * desplazamiento;
                                }
                            }
                        }

                        // Path position as a percentage of the full three-target length, measured
                        // before this frame's move is applied.
                        zoomDif = (calZoom * 100f) / (full_distance_3d);

                        // Banner scale runs linearly from the run scale at 0% to the ini scale at
                        // 100%; with x values of 1 and 2, a zoomDif of 50 gives 1.5.
                        float limitDif = scale_for_cam_ini.x - scale_for_cam_run.x;
                        float desiredScale = ((limitDif * zoomDif) / 100f) + scale_for_cam_run.x;
                        escalarLetreros(new Vector3(desiredScale, desiredScale, desiredScale));
                        break;

                }
            }
        }
    }

    /// <summary>
    /// Leaves the scene: restores normal time scale, saves cached data through RoleScene and then
    /// calls a static method on the host Android activity class, passing Unity's current activity.
    /// </summary>
    public void exit()
    {
        Time.timeScale = 1;
        // Listeners are removed so repeated taps do not run the exit sequence again.
        btn_back_run.onClick.RemoveAllListeners();
        roleScene.saveDataInCache();
        Debug.LogError("saved data in cache");
        // This uses the Android Java bridge, so this path works only on Android.
        AndroidJavaClass jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = jclass.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaClass jc = new AndroidJavaClass("com.lantedex.unity.UnityPlayerActivity");
        jc.CallStatic("ReturnToMainActivity", currentActivity);
    }

    /// <summary>
    /// For each object tagged objetivo, shows the banner named after it while the user is within
    /// radioDetect and hides it otherwise. The first time a banner comes into range, its logo
    /// download is requested.
    /// </summary>
    private void showNearTooltip()
    {
        GameObject[] objetivos = GameObject.FindGameObjectsWithTag("objetivo");
        for (int index = 0; index < objetivos.Length; index++)
        {
            // Matches the place_id + "_letrero" naming from ubicarLetreros; targets with no banner
            // are skipped.
            GameObject letreroGeneral = CaldaRen.Utilities.findOnScene(objetivos[index].name + "_letrero");
            float dist = Vector3.Distance(objetivos[index].transform.position, user.transform.position);
            bool isNear = Vector3.Distance(objetivos[index].transform.position, user.transform.position) < radioDetect;
            if (isNear)
            {
                if (letreroGeneral != null)
                {
                    // solicitud_descarga starts false and is set once, so each banner's logo is
                    // requested only the first time the user comes near.
                    if (!letreroGeneral.GetComponent<TooltipData>().solicitud_descarga)
                    {
                        GameObject sceneControllerObject = CaldaRen.Utilities.findOnScene("SceneController");
                        if (sceneControllerObject)
                        {
                            sceneControllerObject.GetComponent<RoleScene>().dowloadImgPlaceLogoExterna(objetivos[index].name, "logo", letreroGeneral.GetComponent<TooltipData>().url_logo);
                        }
                        else
                        {
                            Debug.LogError("Objeto no encontrado");
                        }

                        // The flag is set even when no SceneController was found, so no later
                        // attempt is made for this banner.
                        letreroGeneral.GetComponent<TooltipData>().solicitud_descarga = true;
                    }

                    Transform globito = letreroGeneral.transform.Find("globo");
                    Transform lbl = letreroGeneral.transform.Find("lbl");
                    Transform cola = letreroGeneral.transform.Find("cola");
                    Transform logo_container = letreroGeneral.transform.Find("logo_container");

                    // Visibility is switched at the renderer level, so the banner objects stay
                    // active and tagged for scaling and facing.
                    logo_container.GetComponent<MeshRenderer>().enabled = true;
                    cola.GetComponent<SpriteRenderer>().enabled = true;
                    globito.GetComponent<SpriteRenderer>().enabled = true;
                    lbl.GetComponent<MeshRenderer>().enabled = true;
                }
            }
            else
            {
                // Out of range: the same four renderers are turned off.
                if (letreroGeneral != null)
                {
                    Transform globito = letreroGeneral.transform.Find("globo");
                    Transform lbl = letreroGeneral.transform.Find("lbl");
                    Transform cola = letreroGeneral.transform.Find("cola");
                    Transform logo_container = letreroGeneral.transform.Find("logo_container");

                    logo_container.GetComponent<MeshRenderer>().enabled = false;
                    cola.GetComponent<SpriteRenderer>().enabled = false;
                    globito.GetComponent<SpriteRenderer>().enabled = false;
                    lbl.GetComponent<MeshRenderer>().enabled = false;
                }
            }
        }
    }
}
