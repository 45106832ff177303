/*
 * Animates a marker along a fixed chain of map stations and keeps it in step with a replayed list
 * of GPS fixes. Start builds station, user, reference and building markers on the OnlineMaps 3D
 * control and draws the route line. It then launches callTM, which waits until the map has placed
 * the first station, snaps the user onto the nearest segment with ajustarTransmi, and starts the
 * GPS replay and the repeating travel-time estimate. Update moves usuario_dinamico toward the next
 * station of tramoActual, or toward the projected GPS object while catching up, and pathComplete
 * advances the segment or ends the trip at station index 7. Each GPS fix goes through
 * actualizarPosicion, which either pauses the marker or makes it 20 times faster to close the gap.
 * Zoom changes rescale markers and buildings and save progress along the segment as a percentage,
 * which OnMapUpdated applies again after the redraw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CaldaRen;
using UnityEngine;
using UnityEngine.UI;

namespace InfinityCode.OnlineMapsExamples
{
    [AddComponentMenu("Infinity Code/Online Maps/Examples (API Usage)/Marker3D_GPS_Example")]
    public class TransmilenioController : MonoBehaviour
    {
        #region variables    
        /// <summary>
        /// Start rebuilds all four curves with keys at zoom 14 to 18, so Inspector values are
        /// replaced. Each one maps a zoom level to a factor: marker scale, movement speed, the
        /// divisor of the time estimate, and the numerator of the building scale.
        /// </summary>
        public AnimationCurve zoomCurve,zoomVelocidad, calculoDeTiempoDistancia,curve_distance_for_scale;
        public GameObject prefab;
        public GameObject prefab_est;
        public GameObject prefab_us;
        public GameObject prefab_building;
        public Camera CamaraT;
        public GameObject Mapa;
        public Transform obj1, obj2, objU, t;
        private OnlineMaps api;
        public GameObject usuarioOnlineMaps;
        public GameObject usuarioOnlineMaps_gps;
        public GameObject usuario_dinamico, usuario_dinamico_gps;
        public GameObject scale_control_a, scale_control_b;
        //Cartecianas
        public List<Estaciones> Estaciones_List;
        /// <summary>
        /// v2_usuario is the longitude and latitude where Start creates the user markers and makes
        /// the first projection onto the route.
        /// </summary>
        public Vector2 v2_usuario,v2_usuario_sec, v2_usuario_ter,v2_usuario_cua;
        /// <summary>
        /// on_estaciones and Estaciones_List are filled in the same call, so index i in both lists
        /// and the scene name "E"+i all refer to the same station. The time estimate finds stations
        /// by that name.
        /// </summary>
        List<OnlineMapsMarker3D> on_estaciones;
        /// <summary>
        /// Holds markers for buildings returned by the server. Each one carries a BuildingData with
        /// its id and original scale, which OnChangeZoom uses to rescale it or hide it.
        /// </summary>
        List<OnlineMapsMarker3D> om_buildings;     
        /// <summary>
        /// Holds the two reference markers made by the two-point CrearUn3d. The scene distance
        /// between them becomes referencia_inicial_escalar.
        /// </summary>
        List<OnlineMapsMarker3D> marker_global_scale;

      
        /// <summary>
        /// Every call of the three-argument CrearUn3d overwrites this marker. distanciaPuntoReta
        /// parents usuario_dinamico to it, and the zoom code scales the moving marker only while it
        /// is set.
        /// </summary>
        public OnlineMapsMarker3D MarkerUser;
        /// <summary>
        /// Its geographic position is set to vectorGPS for each simulated fix, and its scene object
        /// is the point the GPS projection reads.
        /// </summary>
        public OnlineMapsMarker3D MarkerUser_gps;
        /// <summary>
        /// Holds the last zoom level OnChangeZoom handled. When the next zoom differs from it, the
        /// saved-progress path runs.
        /// </summary>
        public int zoomAnterior;
        public float distanciaAnterior;
        /// <summary>
        /// desplazamientoHabilitado gates all movement in Update. igualarPosicion means the marker
        /// is chasing a GPS fix ahead of it at 20 times speed. igualandoGPSUser means the chase has
        /// reached the GPS segment, so Update targets usuario_dinamico_gps. The two recalculate
        /// flags are consumed once each by OnMapUpdated.
        /// </summary>
        public bool recalcularPosicionT, desplazamientoHabilitado,  recalcurarPosicionZoom, igualarPosicion,igualandoGPSUser;
        /// <summary>
        /// Each is a pair of indexes into Estaciones_List: the segment being travelled and the
        /// segment holding the GPS fix. With sentido 1 the smaller index comes first, and Update
        /// moves tramoActual one station forward on each arrival.
        /// </summary>
        public int[] tramoActual, tramoUsuarioGPS;
        /// <summary>
        /// velocidad is in scene units per second, taken from zoomVelocidad. porcentajeRecorrido is
        /// the progress along the current segment, from 0 to 100, saved just before a zoom change.
        /// </summary>
        public float velocidad,porcentajeRecorrido, diferencial_escalar, referencia_inicial_escalar;

        /// <summary>
        /// Hold the segment ends as they were just before a zoom change. postZoom receives the
        /// point that OnMapUpdated derives from the line equation.
        /// </summary>
        public Vector3 DestinoPreZoom,PartidaPreZoom, postZoom, destinoPreZoom, partidaPreZoom;

        /// <summary>
        /// The order of this array is the route order. It sets the marker names, the list indexes
        /// and the order of the polyline vertices.
        /// </summary>
        public positionsAndConditions[] estaciones_data;
        /// <summary>
        /// callTM applies these scales by index to the first entries of om_buildings, up to the
        /// shorter of the two lengths.
        /// </summary>
        public transformConfigBuild[] buildings_data;
        #region Variables botones
        public Button btn_cam, btn_back,btn_abordar;
        #endregion

        #region variablesSesion
        /// <summary>
        /// Start copies the token and uid from the scene container, and every building request
        /// sends them.
        /// </summary>
        public string sesion_token, sesion_uid, sesion_lon, sesion_lat;
        #endregion

        #endregion

        // Use this for initialization
        void Start()
        {
            #region cargarDatosSesion
            // Requires an object named sceneDataComunication that carries a SceneDataContainer.
            // Find returns null when no such object exists, and the next line would then throw.
            GameObject _data = GameObject.Find("sceneDataComunication");
            sesion_token = _data.GetComponent<SceneDataContainer>().sesion_token;
            sesion_uid = _data.GetComponent<SceneDataContainer>().sesion_uid;
            #endregion
            scale_control_a = null;
            scale_control_b = null;
            diferencial_escalar = 0;
            referencia_inicial_escalar = 0;
            // Back and board both exit through InstruccionesHardware. The board button stays
            // hidden until pathComplete reaches station index 7.
            btn_cam.onClick.AddListener(() => { actualizarCam(); });
            btn_back.onClick.AddListener(() => { InstruccionesHardware.Exit(GameObject.Find("SceneController")); });
            btn_abordar.onClick.AddListener(() => { InstruccionesHardware.Exit(GameObject.Find("SceneController")); });
            btn_abordar.gameObject.SetActive(false);
            posForFakeServer = 0;
            igualandoGPSUser = false;
            porcentajeRecorrido = 0;
            postZoom = new Vector3(0, 0, 0);
            velocidad = 5;
            tramoActual = new int[2];
            tramoUsuarioGPS = new int[2];
            desplazamientoHabilitado = false;
            recalcularPosicionT = false;
            recalcurarPosicionZoom = false;
            on_estaciones = new List<OnlineMapsMarker3D>();
            om_buildings = new List<OnlineMapsMarker3D>();
            marker_global_scale = new List<OnlineMapsMarker3D>();
            // usuario_dinamico is the visible moving marker. usuario_dinamico_gps is an empty
            // object that only marks where the GPS fix projects onto the route.
            usuario_dinamico = Instantiate(prefab);
            usuario_dinamico_gps = new GameObject();
            Estaciones_List = new List<Estaciones>();
            if (api == null)
            {
                api = OnlineMaps.instance;
            }
            // The bounds 14 and 18 match the zoom span that the curves and OnChangeZoom handle.
            api.zoomRange = new OnlineMapsRange(14, 18, 3, 20);
            api.SetPositionAndZoom(-74.06211853027344, 4.657830238342285, 18);
            v2_usuario = new Vector2(-74.06224f, 4.657134f);          
            // Entries flagged false are plain route points that use the user prefab and an empty
            // name. They still count as stations for indexing, for advancing segments and for the
            // polyline.
            estaciones_data = new positionsAndConditions[]{
                new positionsAndConditions(new Vector2(-74.061226f, 4.663142f),true, "Calle 76"),
                new positionsAndConditions(new Vector2(-74.06206f, 4.658202f),true, "Calle 72"),
                new positionsAndConditions(new Vector2(-74.06255f, 4.656098f),false,string.Empty),
                new positionsAndConditions(new Vector2(-74.06301f, 4.654979f),true, "Flores"),
                new positionsAndConditions(new Vector2(-74.06393f, 4.653096f),false,string.Empty),
                new positionsAndConditions(new Vector2(-74.06478f, 4.648921f),true, "Calle 63"),
                new positionsAndConditions(new Vector2(-74.06582f, 4.643006f),true, "Calle 57"),
                new positionsAndConditions(new Vector2(-74.06679f, 4.637581f),true, "Marly"),
                new positionsAndConditions(new Vector2(-74.06787f, 4.631543f),true, "Calle 45"),
                new positionsAndConditions(new Vector2(-74.06872f, 4.626786f),true, "Calle 39"),
                new positionsAndConditions(new Vector2(-74.06989f, 4.621176f),true, "Calle 76"),
                new positionsAndConditions(new Vector2(-74.07205f, 4.61688f),true, "Calle 26"),
                new positionsAndConditions(new Vector2(-74.0747f, 4.611691f),true, "Calle 22"),
                new positionsAndConditions(new Vector2(-74.076836f, 4.607895f),true, "Calle 19"),
                new positionsAndConditions(new Vector2(-74.079865f, 4.603639f),true, "Calle Av Jimenez"),
                new positionsAndConditions(new Vector2(-74.083855f, 4.598118f),true, "Tercer milenio")

            };

            // fakeServer replays these fixes in order. The first one equals v2_usuario, so the
            // first GPS projection lands where the user starts.
            gps_position_list = new Vector2[] {new Vector2(-74.06224f, 4.657134f),new Vector2(-74.06276f, 4.655499f),new Vector2(-74.06367f, 4.653728f),new Vector2(-74.06452f, 4.649849f)
                ,new Vector2(-74.06527f, 4.646238f),new Vector2(-74.06579f, 4.642908f),new Vector2(-74.06631f, 4.640149f) };

            // Each entry gives a coordinate, a scale and a rotation. callTM reads only the scales,
            // matching them to om_buildings by index.
            buildings_data = new transformConfigBuild[] {new transformConfigBuild(new Vector2(-74.06161f, 4.658626f), new Vector3(14.78284f,30.28331f,14.78284f),new Vector3(0,12,0))
                ,new transformConfigBuild(new Vector2(-74.06159f, 4.658228f), new Vector3(33.82915f,13.56982f,22.79924f),new Vector3(0,11.7f,0))
                ,new transformConfigBuild(new Vector2(-74.061264f, 4.658619f), new Vector3(17.28576f, 13.5f,22.79925f),new Vector3(0,31.372f,0))};
            // Sets vectorGPS before any coroutine runs, so actualizarCam and OnChangeZoom already
            // have a fix before fakeServer starts.
            vectorGPS = gps_position_list[posForFakeServer];

            // Gives the marker scale for each zoom, with Unity interpolating between keys. For
            // example, zoom 16 gives 6 and zoom 18 gives 10.
            zoomCurve = new AnimationCurve(
                new Keyframe(0, 0),
                new Keyframe(14, 3.1f),
                new Keyframe(15, 5f),
                new Keyframe(16, 6f),
                new Keyframe(17, 8f),
                new Keyframe(18, 10f)
                );        
            // Gives the speed for each zoom, rising from 0.95 at 14 to 15 at 18.
            // actualizarPosicion and OnChangeZoom multiply it by 20 while chasing a GPS fix.
            zoomVelocidad = new AnimationCurve(
                new Keyframe(0, 0),
                new Keyframe(14, .95f),
                new Keyframe(15, 2f),
                new Keyframe(16, 3.8f),
                new Keyframe(17, 5.5f),
                new Keyframe(18, 15)
                );
            // Gives the divisor for the time estimate. Its keys roughly double from one zoom level
            // to the next, from 0.56 to 9.
            calculoDeTiempoDistancia = new AnimationCurve(
                new Keyframe(0, 0),
                new Keyframe(14, .56f),
                new Keyframe(15, 1.12f),
                new Keyframe(16, 2.24f),
                new Keyframe(17, 4.49f),
                new Keyframe(18, 9)
                );
            // Gives the numerator for building scale, with keys that double per level. Its value
            // at 18, 1562.585, is also the divisor used in OnChangeZoom, so zoom 18 gives each
            // building its stored scale and zoom 17 gives half of it.
            curve_distance_for_scale = new AnimationCurve(
                new Keyframe(0, 0),
                new Keyframe(14, 97.6616f),
                new Keyframe(15, 195.3231f),
                new Keyframe(16, 390.6462f),
                new Keyframe(17, 781.2924f),
                new Keyframe(18, 1562.585f)
                );
            OnlineMapsLocationService gps_data_us = OnlineMapsLocationService.instance;
            // Dibuja la linea del tramo transmilenio

            OnlineMaps.instance.OnChangeZoom += OnChangeZoom;
            // The loop also starts one building request per station, all running at the same time,
            // and collects the vertex coordinates for the route line.
            Vector2[] vertices = new Vector2[estaciones_data.Length];
            Debug.Log("Cantidad de estaciones " + estaciones_data.Length);
            for (int i = 0; i < estaciones_data.Length; i++)
            {
                // This must run before anything reads Estaciones_List. The "E"+i name is what
                // calcularTiempoRestante looks up.
                CrearUn3d(estaciones_data[i], "E" + i);
                StartCoroutine(getBuildingsByCoord(estaciones_data[i].coord.x, estaciones_data[i].coord.y));
                
                vertices[i] = estaciones_data[i].coord;                             
            }
            // The polyline joins every point in array order, whether or not the point is flagged
            // as a station.
            OnlineMapsDrawingLine dl = new OnlineMapsDrawingLine(vertices, Color.white);
            OnlineMaps.instance.AddDrawingElement(dl);
            // Creates MarkerUser and MarkerUser_gps at the starting position. Both later anchor
            // the projected objects.
            CrearUn3d(v2_usuario, "Us",false);
            // Creates the reference pair, from the first entry's coordinate to the fourth entry's
            // coordinate. callTM reads their scene distance only after waiting for the map to
            // place the markers.
            CrearUn3d(new Vector2(-74.061226f, 4.663142f), new Vector2(-74.06301f, 4.654979f));
            // Both handlers index into the lists created above, and OnChangeZoom reads
            // on_estaciones[0].
            OnlineMaps.instance.OnMapUpdated += OnMapUpdated;
            zoomAnterior = OnlineMaps.instance.zoom;
            StartCoroutine(callTM());
            // At the starting zoom of 18 this gives a speed of 15.
            velocidad = zoomVelocidad.Evaluate(OnlineMaps.instance.zoom);           
            
        }

        /// <summary>
        /// Waits frame by frame until the first station's transform leaves the scene origin. It
        /// then projects the user onto the route, enables movement, applies the zoom scale and the
        /// building scales, records the reference distance and starts the GPS replay.
        /// </summary>
        public IEnumerator callTM()
        {
            Vector3 posPrimeraEstacion = Estaciones_List[0].obj_estacion.transform.position;

            while (posPrimeraEstacion == new Vector3(0, 0, 0))
            {
                yield return null;
                posPrimeraEstacion = Estaciones_List[0].obj_estacion.transform.position;
                Debug.Log("In the loop"+posPrimeraEstacion);
            }
            Debug.Log("Sali");
            // Called with primerRecorrido true, so both tramoActual and tramoUsuarioGPS are set.
            // With the default data this gives the segment [1, 2]: entry 2 is 0.12015 away and
            // entry 1 is 0.12034 away, and sentido 1 puts the smaller index first.
            ajustarTransmi(v2_usuario, true, 1);
            // startDependient sets each station's scale to 20, and the loop below replaces it with
            // the zoom curve value in the same frame.
            startDependient();
            float multipicaro_de_scala_custom = zoomCurve.Evaluate(OnlineMaps.instance.zoom);

            if (MarkerUser != null)
            {
                usuario_dinamico.transform.localScale = new Vector3(multipicaro_de_scala_custom, multipicaro_de_scala_custom, multipicaro_de_scala_custom);
            }
            for (int i = 0; i < on_estaciones.Count; i++)
            {
                Transform estacion = on_estaciones[i].transform;
                if (estacion != null)
                {
                    estacion.localScale = new Vector3(multipicaro_de_scala_custom, multipicaro_de_scala_custom, multipicaro_de_scala_custom);
                }
            }
            Debug.Log("cantidad build om"+om_buildings.Count);
            // The building requests run on their own, so om_buildings may be empty or partly
            // filled at this point.
            for (int i = 0; i < om_buildings.Count && i < buildings_data.Length; i++)
            {
                Transform edificio = om_buildings[i].transform;               
                if (edificio != null)
                {
                    edificio.localScale = buildings_data[i].scale;
                }
            }
            // Stores the scene distance between the two reference markers at the current zoom.
            referencia_inicial_escalar = Vector3.Distance(scale_control_a.transform.position, scale_control_b.transform.position);
            Debug.LogError("referencia_inicial_escalar " + referencia_inicial_escalar+" zm "+OnlineMaps.instance.zoom);
            // The replay starts last, so the first fix is compared against a tramoActual that is
            // already set.
            StartCoroutine(fakeServer());
        }

        //esta funcion detona todos los movimientos dependientes de este script en el tiempo tme setteado.
        public void startDependient()
        {
            // Station markers get scale 20 here, which callTM overrides right away with the zoom
            // curve value.
            for (int i = 0; i < on_estaciones.Count; i++)
            {
                Transform estacion = on_estaciones[i].transform;
                estacion.localScale = new Vector3(20, 20, 20);
            }
            Debug.Log("Desplazamiento habilitado");
            // Enables movement in Update. The 3-second estimate coroutine started next keeps
            // restarting itself.
            desplazamientoHabilitado = true;           
            StartCoroutine(fakecalCularTiempoRestante());
        }

        // Update is called once per frame
        void Update()
        {
            //transForm de la esfera amarilla
            if (desplazamientoHabilitado)
            {
                // The target is the higher index of tramoActual, which is the end of the segment
                // when indexes are ascending.
                Transform loQueSigue;
                if (tramoActual[0] > tramoActual[1])
                {
                    loQueSigue = Estaciones_List[tramoActual[0]].obj_estacion.transform;
                }
                else
                {
                    loQueSigue = Estaciones_List[tramoActual[1]].obj_estacion.transform;
                }
                // While catching up on the GPS segment, the target becomes the projected GPS
                // object instead of a station.
                if (igualandoGPSUser)
                {
                    loQueSigue = usuario_dinamico_gps.transform;
                    Debug.Log("Mi nuevo objetivo es el usuairo gps");
                }
                // The step scales with frame time. At velocidad 15 and a 0.02 s frame, the marker
                // moves 0.3 units.
                float step = velocidad * Time.deltaTime;// calculate distance to move
                usuario_dinamico.transform.position = Vector3.MoveTowards(usuario_dinamico.transform.position, loQueSigue.position, step);
                usuario_dinamico.transform.LookAt(loQueSigue);

                // pathComplete can also stop everything at station index 7 before it returns true.
                if (pathComplete(usuario_dinamico.transform))
                {
                    // Reaching the GPS object ends the chase and restores the normal speed for the
                    // current zoom.
                    if (igualandoGPSUser)
                    {
                        Debug.Log("Alcanze a el objetivo todo vuelve a la normalidad");
                        igualarPosicion = false;
                        velocidad = zoomVelocidad.Evaluate(OnlineMaps.instance.zoom);
                        igualandoGPSUser = false;
                    }
                    else
                    {
                        // Arriving at the last index ends the route. Otherwise the segment shifts
                        // one station forward.
                        if (tramoActual[1] == Estaciones_List.Count - 1)
                        {
                            Debug.Log("Fin de la ruta ");
                            desplazamientoHabilitado = false;
                        }
                        else
                        {
                            tramoActual[0]++;
                            tramoActual[1]++;
                            // During a chase, once the new segment matches the GPS segment, Update
                            // targets the GPS object from the next frame on.
                            if (igualarPosicion && tramoActual[0] == tramoUsuarioGPS[0] && tramoActual[1] == tramoUsuarioGPS[1])
                            {
                                Debug.Log("Llegue al tramo del objectivo");
                                igualandoGPSUser = true;
                            }


                        }
                    }

                }
                else
                {

                }


            }

        }

        /// <summary>
        /// Requests the buildings near one station and adds a marker for each building id not seen
        /// before. Latitude is passed before longitude, both formatted with invariant culture so
        /// the decimal separator is a point.
        /// </summary>
        private IEnumerator getBuildingsByCoord(float lon, float lat)
        {
            using WWW Datos_coo = new WWW(GenerarPath.buildings(sesion_uid, sesion_token, "1", lat.ToString(System.Globalization.CultureInfo.InvariantCulture), lon.ToString(System.Globalization.CultureInfo.InvariantCulture)));
            Debug.LogError("url consultado edificios lat " + lat + " lon " + lon);
            // When there is no network, it waits 2 s and starts a fresh request coroutine for the
            // same coordinates.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                yield return new WaitForSeconds(2);
                StartCoroutine(getBuildingsByCoord(lon, lat));
            }
            // Yielding the WWW object suspends the coroutine until the download finishes.
            yield return Datos_coo;

            // An empty response body ends the coroutine without touching any markers.
            if (Datos_coo.text == string.Empty)
            {
                Debug.Log("respuesta nulla " + Datos_coo.text);
                yield break;
            }
            if (Datos_coo.text == null)
            {
                yield break;
            }

            // Parses the JSON into building records. A null or empty list adds nothing.
            List<building> edificios = JsonConsultas.obtenerEdificios(Datos_coo.text);
            if (edificios != null && edificios.Count != 0)
            {
                for (int j = 0; j < edificios.Count; j++)
                {
                    Debug.LogError("Creando ");
                    bool yaCreado = false;
                    // Scans the existing markers for a matching BuildingData.self_id. A building
                    // created earlier in this same loop is already in om_buildings, so an id
                    // repeated within one response is still added only once.
                    for (int i = 0; i < om_buildings.Count; i++)
                    {
                        if (om_buildings[i].instance.GetComponent<BuildingData>().self_id == edificios[j].building_id)
                        {
                            yaCreado = true;
                        }
                    }
                    if (!yaCreado)
                    {
                        CrearUn3d(edificios[j]);
                    }

                }
            }
        }

        /// <summary>
        /// Reports arrival when the marker is within 0.25 scene units of its target. The target is
        /// the GPS object during a catch-up and the station at tramoActual[1] otherwise.
        /// </summary>
        public bool pathComplete(Transform us)
        {
            float dist = 0;
            if (igualarPosicion && igualandoGPSUser)
            {
                dist = Vector3.Distance(usuario_dinamico_gps.transform.position, us.position);
            }
            else
            {
               dist = Vector3.Distance(Estaciones_List[tramoActual[1]].obj_estacion.transform.position, us.position);
            }
            if (dist >= 0f && dist <= 0.25f)
            {
                // Reaching station index 7 outside a catch-up ends the trip. It hides the labels,
                // disables movement, shows the board button and sets Time.timeScale to 0, which
                // stops scaled-time waits and any movement based on Time.deltaTime.
                if (tramoActual[1] == 7 && igualarPosicion == false)
                {
                    Debug.Log("Detener desplazamiento");
                    GameObject letreros = GameObject.Find("letreros");
                    if (letreros) { letreros.SetActive(false); }
                    desplazamientoHabilitado = false;
                    btn_abordar.gameObject.SetActive(true);
                    Time.timeScale = 0;
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Re-projects the current GPS fix onto the route. When redireccionar is set, it then
        /// decides whether the marker must wait for the fix or chase it.
        /// </summary>
        public IEnumerator actualizarPosicion(Vector3 lastP, bool redireccionar)
        {
            // Waits a single frame when the GPS marker still sits at lastP.
            if (usuarioOnlineMaps_gps.transform.position == lastP)
            {
                yield return null;
            }
            Debug.Log("Ya no es igual, posiciono");
            // Called with primerRecorrido false, so only tramoUsuarioGPS and usuario_dinamico_gps
            // change.
            ajustarTransmi(vectorGPS, false, 1);
            // fakeServer passes true here. OnChangeZoom passes false and only re-projects.
            if (redireccionar)
            {
                Transform estacionObj;
                // The reference point is the lower-index station, which is the segment start when
                // indexes are ascending.
                if (tramoActual[0] > tramoActual[1])
                {
                    estacionObj = Estaciones_List[tramoActual[1]].obj_estacion.transform;
                }
                else
                {
                    estacionObj = Estaciones_List[tramoActual[0]].obj_estacion.transform;
                }
                if (tramoActual[0] == tramoUsuarioGPS[0] && tramoActual[1] == tramoUsuarioGPS[1])
                {
                    Debug.Log("La nueva posicion si esta en el mismo tramo.");
                    float hd_act = Vector3.Distance(estacionObj.position, usuario_dinamico.transform.position);
                    float hdgps = Vector3.Distance(estacionObj.position, usuario_dinamico_gps.transform.position);
                    Debug.Log("HUsPar " + hd_act + " HGPSPar " + hdgps);
                    //Calcular si esta antes o despues, si esta fuera.
                    if (hd_act > hdgps)
                    {
                        Debug.Log("La nueva posicion esta antes del usuario");                       
                        float dif = Mathf.Abs(hd_act - hdgps);
                        float m_direfentia = dif * 0.594f;
                        Debug.Log("mts de diferencia " + m_direfentia);
                        float seg_de_espera = m_direfentia / 9.1f;
                        Debug.Log("debe esperar " + seg_de_espera + " seg");                        
                        StartCoroutine(reanudarAlCaboDe(seg_de_espera));
                    }
                    else
                    {
                        // Otherwise the marker is behind, so it chases the GPS object at once at
                        // 20 times the zoom speed.
                        igualarPosicion = true;
                        velocidad = zoomVelocidad.Evaluate(OnlineMaps.instance.zoom) * 20;
                        igualandoGPSUser = true;
                    }
                }
                else
                {
                    // A higher current segment index than the GPS segment index means the fix is
                    // behind. Here the pause is the raw scene distance divided by 9.1, without the
                    // 0.594 factor.
                    if (tramoActual[0] > tramoUsuarioGPS[0])
                    {
                        Debug.Log("El objetivo esta en un tramo anterior");
                        Debug.Log("La nueva posicion esta antes del usuario");
                        float dif = Vector3.Distance(usuario_dinamico.transform.position, usuario_dinamico_gps.transform.position);
                        Debug.Log("mts de diferencia " + dif);
                        Debug.Log("debe esperar " + dif / 9.1f + " seg");
                        float time = dif / 9.1f;
                        StartCoroutine(reanudarAlCaboDe(time));
                    }
                    else
                    {
                        // The fix is on a later segment. The marker speeds up, and Update switches
                        // its target to the GPS object when tramoActual reaches tramoUsuarioGPS.
                        Debug.Log("El objetivo esta en un tramo siguiente");
                        igualarPosicion = true;
                        velocidad = zoomVelocidad.Evaluate(OnlineMaps.instance.zoom) * 20;
                    }
                }
            }
        }

        /// <summary>
        /// Bound to btn_cam. It recentres the map on the latest simulated fix without changing the
        /// zoom.
        /// </summary>
        public void actualizarCam()
        {
            OnlineMaps.instance.SetPosition(vectorGPS.x, vectorGPS.y);
        }
        #region simuladorServidor

        /// <summary>
        /// Index of the next entry in gps_position_list. Once it reaches the list length, the
        /// replay ends.
        /// </summary>
        private int posForFakeServer;
        /// <summary>
        /// Latest simulated fix as longitude and latitude. The projection, the camera button and
        /// the zoom handler all read it.
        /// </summary>
        private Vector2 vectorGPS;
        Vector2[] gps_position_list;

        public IEnumerator fakeServer()
        {
            // Replays gps_position_list at one fix per 26.84 s of scaled time, the first at once.
            // Each round starts a new coroutine rather than looping; the replay ends with the list.
            if (posForFakeServer >= gps_position_list.Length)
            {
                yield break;
            }
            vectorGPS = gps_position_list[posForFakeServer];
            Debug.Log("Valor tomado del array " + posForFakeServer);
            Debug.Log("Coordenadas " + vectorGPS.ToString());
            // Moves the GPS marker first, then passes the scene position of its object as lastP to
            // actualizarPosicion.
            MarkerUser_gps.position = vectorGPS;
            StartCoroutine(actualizarPosicion(usuarioOnlineMaps_gps.transform.position, true));
            posForFakeServer = posForFakeServer + 1;
            yield return new WaitForSeconds(26.84f);
            Debug.Log("Para esta nueva ronda tomo " + posForFakeServer);
            StartCoroutine(fakeServer());
        }

        #endregion
        /// <summary>
        /// Pauses Update movement for the given number of scaled seconds. If calls overlap, each
        /// one enables movement again when its own wait ends.
        /// </summary>
        public IEnumerator reanudarAlCaboDe(float tiempoDeEspera)
        {
            Debug.Log("Deshabilito el desplazamiento");
            desplazamientoHabilitado = false;
            yield return new WaitForSeconds(tiempoDeEspera);
            Debug.Log("Habilito el desplazamiento");
            desplazamientoHabilitado = true;
        }

        /// <summary>
        /// Refreshes the estimate, waits 3 s, then starts a new instance of itself.
        /// </summary>
        public IEnumerator fakecalCularTiempoRestante()
        {
            calcularTiempoRestante();
            yield return new WaitForSeconds(3);            
            StartCoroutine(fakecalCularTiempoRestante());
        }
        #region Burbuja tiempo estimado

        /// <summary>
        /// Estimates the time left to station index 7 and writes it in minutes to the TextMesh on
        /// lbl_info_tm. When tramoActual[1] is above 7, the label is left unchanged.
        /// </summary>
        private void calcularTiempoRestante()
        {
            //Antes de llegar al portal
            GameObject lbl_tiempo = GameObject.Find("lbl_info_tm");
            // Adds up each segment from tramoActual[1] to 7, plus the marker's distance to
            // tramoActual[1]. For example, with tramoActual[1] = 5 it adds E5 to E6 and E6 to E7.
            if (tramoActual[1] < 7)
            {
                int tramosRestantes = 7 - tramoActual[1];
                float distanciaRecorrida = 0.0f;
                for (int i = 0; i < tramosRestantes; i++)
                {
                    GameObject ori = GameObject.Find("E" + (tramoActual[1] + i));
                    GameObject dest = GameObject.Find("E" + (tramoActual[1] + i + 1));
                    float dT = Vector3.Distance(ori.transform.position, dest.transform.position);
                    distanciaRecorrida = distanciaRecorrida + dT;
                }
                GameObject actual = GameObject.Find("E" + tramoActual[1]);
                float d_full_actual = Vector3.Distance(usuario_dinamico.transform.position, actual.transform.position);
                // The scene distance is multiplied by 0.594 and divided by the curve value for the
                // current zoom. At zoom 18, a total of 1000 units gives 594 / 9 = 66 s, shown as
                // 1.1 min.
                float metrosFullRecorridos = (distanciaRecorrida + d_full_actual) * 0.594f;
                float evalCurveValue = calculoDeTiempoDistancia.Evaluate(OnlineMaps.instance.zoom);
                float tiempoEst = metrosFullRecorridos / evalCurveValue;
                lbl_tiempo.GetComponent<TextMesh>().text = "Tiempo estimado \n"+ System.Math.Round(tiempoEst/60,2) + " min";
            }

            // On the last segment, only the gap to station 7 counts.
            if (tramoActual[1] == 7)
            {
                GameObject actual = GameObject.Find("E" + tramoActual[1]);
                float d_full_actual = Vector3.Distance(usuario_dinamico.transform.position, actual.transform.position);
                float metrosFaltantes = d_full_actual * 0.594f;
                Debug.LogError("mts faltantes  " + metrosFaltantes);
                float evalCurveValue = calculoDeTiempoDistancia.Evaluate(OnlineMaps.instance.zoom);
                float tiempoEs = metrosFaltantes / evalCurveValue;
                Debug.LogError("Valor de calculo " + evalCurveValue);
                Debug.LogError("tiempo de esperar " + tiempoEs /60 + " min");
                lbl_tiempo.GetComponent<TextMesh>().text = "Tiempo estimado \n" + System.Math.Round(tiempoEs / 60, 2) + " min";
            }

        }

        #endregion
        #region map events
        /// <summary>
        /// Runs after each map redraw and consumes the one-shot flags set elsewhere.
        /// </summary>
        private void OnMapUpdated()
        {
            // When this flag is set, it re-projects the current GPS fix once.
            if (recalcularPosicionT)
            {
                Debug.Log("Mapa actualizado");
                recalcularPosicionT = false;
                ajustarTransmi(vectorGPS, false, 1);
            }
            // Applies the progress saved by OnChangeZoom to the new scene positions of the
            // segment.
            if (recalcurarPosicionZoom)
            {
                recalcurarPosicionZoom = false;
                Transform desT;//desT destino
                Transform partT;//partT partida
                if (tramoActual[0] > tramoActual[1])
                {
                    desT = Estaciones_List[tramoActual[0]].obj_estacion.transform;
                    partT = Estaciones_List[tramoActual[1]].obj_estacion.transform;
                }
                else
                {
                    desT = Estaciones_List[tramoActual[1]].obj_estacion.transform;
                    partT = Estaciones_List[tramoActual[0]].obj_estacion.transform;
                }

                float distTotales = Vector3.Distance(desT.position,partT.position);//van de x a y retorna un float valor
                // For example, a new segment length of 80 units and porcentajeRecorrido of 25 give
                // a distParcial of 20.
                float distParcial = distTotales / 100 * porcentajeRecorrido;
                //Calc. Ec.
                //m en la ecuacion de la recta da la pendiente de la recta

                float m = (partT.position.z - desT.position.z) / (partT.position.x - desT.position.x);

                //ecuacion de la recta y = m*x + b, b es el corte con el eje
                // x es incognita si se despeja x nos queda (y - b) / m

                float y = partT.position.z + distParcial;//ypuntos + distncia ordenada

                // b and x belong to the line through both stations. postZoom stores the resulting
                // x-z point, while the marker itself is placed by MoveTowards below.
                float b = desT.position.z - m * desT.position.x;

                float x = (y - b) / m;


                /* solo por efectos practicos tomo que z es 0, de otra forma
                 * coordenadas del vector 3 son (x,0,y)
                 * 
                 */


                postZoom = new Vector3(x, 0, y);
                //La esfera arranca en partT, la ubico ahi. 
                usuario_dinamico.transform.position = partT.position;
                //Direccionar 
                  Quaternion rotation = Quaternion.LookRotation(desT.forward);
                // The marker starts at partT and moves distParcial toward desT, which puts it back
                // at the saved fraction of the segment.
                usuario_dinamico.transform.position = Vector3.MoveTowards(usuario_dinamico.transform.position, desT.position, distParcial);
                
                // Movement resumes only here, after OnChangeZoom stopped it.
                desplazamientoHabilitado = true;

            }

        }

        /// <summary>
        /// Handles every zoom change. Within 14 to 18 it rescales markers and speed, and when the
        /// level really changed it saves the segment progress. It then shows and rescales buildings
        /// at zoom 16 to 18, or hides them.
        /// </summary>
        private void OnChangeZoom()
        {
            int zm = OnlineMaps.instance.zoom;
            // Requires at least one station marker.
            on_estaciones[0].enabled = true;
            if (zm >= 14 && zm <= 18)
            {
                // For example, zoom 15 gives a scale of 5 on every axis.
                float multipicaro_de_scala_custom = zoomCurve.Evaluate(zm);//Funcion reemplazada por curva de valor
                //La escala de las estaciones se calcula con una curva definida.
                if (MarkerUser != null)
                {
                    usuario_dinamico.transform.localScale = new Vector3(multipicaro_de_scala_custom, multipicaro_de_scala_custom, multipicaro_de_scala_custom);
                }
                for (int i = 0; i < on_estaciones.Count; i++)
                {
                    Transform estacion = on_estaciones[i].transform;
                    if (estacion != null)
                    {
                        estacion.localScale = new Vector3(multipicaro_de_scala_custom, multipicaro_de_scala_custom, multipicaro_de_scala_custom);
                    }
                }

                // Speed follows the zoom: at zoom 16 it is 3.8, or 76 while chasing.
                velocidad = zoomVelocidad.Evaluate(zm);
                if (igualarPosicion)
                {
                    velocidad = velocidad * 20;
                }
                // Movement stops and progress is stored as a percentage, which OnMapUpdated
                // restores after the redraw. For example, a marker 30 units from partT on a
                // 120-unit segment stores 25.
                if (zoomAnterior != zm)
                {
                    //Evitamos que la esfera siga su trayectoria, bloqueamos el update                   
                    desplazamientoHabilitado = false;
                    //Si el zoom actual es diferente al zoom anterior debo calcular la postura de la esfera pues la camara me rota en base a x y z
                    Transform desT;//desT destino
                    Transform partT;//partT partida
                    if (tramoActual[0] > tramoActual[1])
                    {
                        desT = Estaciones_List[tramoActual[0]].obj_estacion.transform;
                        partT = Estaciones_List[tramoActual[1]].obj_estacion.transform;
                    }
                    else
                    {
                        desT = Estaciones_List[tramoActual[1]].obj_estacion.transform;
                        partT = Estaciones_List[tramoActual[0]].obj_estacion.transform;

                    }
                    destinoPreZoom = desT.position;
                    partidaPreZoom = partT.position; //Guardo los valores de posicion antes del zoom
                    DestinoPreZoom = desT.position;
                    PartidaPreZoom = partT.position;
                    Debug.Log("Posicion destino antes " + desT.position + " Posicion partida antes " + partT.position);
                    float distTotales = Vector3.Distance(desT.position, partT.position);
                    float distParcial = Vector3.Distance(usuario_dinamico.transform.position, partT.position);//se utilza position por que es relativo a la pantalla, si se utiliza localposition es absoluto
                    porcentajeRecorrido = (distParcial / distTotales) * 100;
                    Debug.Log("EL porcentaje de la distancia parcial es " + porcentajeRecorrido);
                    Debug.Log("Tramo actual D" + tramoActual[1] + " P " + tramoActual[0]);
                    recalcurarPosicionZoom = true;                 
                    // Also refreshes the GPS marker and re-projects it without redirecting.
                    MarkerUser_gps.position = vectorGPS;
                 StartCoroutine(actualizarPosicion(usuarioOnlineMaps_gps.transform.position, false));                    
             
                }
                // Recorded even when the level is unchanged, so the next call compares against the
                // latest zoom.
                zoomAnterior = zm;
               
            }
            else
            {
            }
            // Building scale is the curve value times the stored scale divided by 1562.585. For
            // example, zoom 16 gives 390.6462 / 1562.585 = 0.25 of the stored scale.
            if (api.zoom >= 16 && api.zoom <= 18)
            {
                for (int i = 0; i < om_buildings.Count; i++)
                {
                    Transform edificio = om_buildings[i].transform;
                    if (edificio != null)
                    {
                        edificio.gameObject.SetActive(true);
                        float custom_value_for_zm = curve_distance_for_scale.Evaluate(api.zoom);
                        float sclx = custom_value_for_zm
                            * om_buildings[i].instance.GetComponent<BuildingData>().self_scale.x
                            / 1562.585f;
                        float scly = custom_value_for_zm
                            * om_buildings[i].instance.GetComponent<BuildingData>().self_scale.y
                            / 1562.585f;
                        float sclz = custom_value_for_zm
                            * om_buildings[i].instance.GetComponent<BuildingData>().self_scale.z
                             / 1562.585f;
                        edificio.localScale = new Vector3(sclx, scly, sclz);
                    }

                }
            }
            else
            {
                // Outside zoom 16 to 18, every building marker is hidden.
                for (int i = 0; i < om_buildings.Count; i++)
                {
                    Transform edificio = om_buildings[i].transform;
                    edificio.gameObject.SetActive(false);
                }
            }
        }
        #endregion
        private void OnCompassChanged(float f)
        {
            Transform T = Mapa.transform;//Utilizo un objeto externo que contiene el mapa para poder rotarlo
        }
        private void OnLocationChanged(Vector2 position)
        {
        }




        /// <summary>
        /// Creates a visible user marker and a GPS user marker at the same coordinate and stores
        /// both markers and their scene objects in fields. Each call replaces the previous
        /// references.
        /// </summary>
        public void CrearUn3d(Vector2 points, string id,bool isList)
        {        
            OnlineMapsControlBase3D control = OnlineMapsControlBase3D.instance;
            int oactual = on_estaciones.Count;

            MarkerUser = control.AddMarker3D(Vector2.zero, prefab_us);
            MarkerUser_gps = control.AddMarker3D(Vector2.zero, prefab_us);
            GameObject inst;
            GameObject inst_gps = new GameObject();

            MarkerUser.SetPosition(points.x, points.y);
            MarkerUser_gps.SetPosition(points.x, points.y);
            // The empty placeholder made above is destroyed before inst_gps takes the marker's own
            // object.
            Destroy(inst_gps);
            inst_gps = MarkerUser_gps.instance;
            inst = MarkerUser.instance;
            MarkerUser.checkMapBoundaries = false; // <-- important!
            MarkerUser_gps.checkMapBoundaries = false; // <-- important!
            // The visible marker takes id as its name, and the GPS marker is always named GPS_US.
            inst.name = id;
            inst_gps.name = "GPS_US";
            //Actualizar variables globales
            usuarioOnlineMaps = inst;
            usuarioOnlineMaps_gps = inst_gps;
        }

        /// <summary>
        /// Adds one route-point marker, labels it, and records it in Estaciones_List at the same
        /// index it has in on_estaciones.
        /// </summary>
        public void CrearUn3d(positionsAndConditions points_data, string id)
        {
            OnlineMapsControlBase3D control = OnlineMapsControlBase3D.instance;
            int oactual = on_estaciones.Count;

            // Points flagged as stations use prefab_est, and the others use the user prefab.
            if (points_data.isEstation)
            {
                on_estaciones.Add(control.AddMarker3D(Vector2.zero, prefab_est));
            }
            else
            {
                on_estaciones.Add(control.AddMarker3D(Vector2.zero, prefab_us));
            }           
            
            GameObject inst;
            GameObject inst_gps = new GameObject();
            // Both branches do the same work, since index 0 and oactual coincide when the list
            // held no markers.
            if (oactual == 0)
            {
                on_estaciones[0].SetPosition(points_data.coord.x, points_data.coord.y);
                on_estaciones[0].checkMapBoundaries = false; // <-- important!
                inst = on_estaciones[0].instance;
                inst.name = id;

                // The label text is set only when the prefab has a child named lbl_estation_name.
                Transform estation_name = inst.transform.Find("lbl_estation_name");
                if (estation_name)
                {
                    Debug.LogError(string.Empty + estation_name.name);
                    estation_name.GetComponent<TextMesh>().text = points_data.station_name;
                }
            }
            else
            {
                on_estaciones[oactual].SetPosition(points_data.coord.x, points_data.coord.y);
                on_estaciones[oactual].checkMapBoundaries = false; // <-- important!
                inst = on_estaciones[oactual].instance;
                inst.name = id;
                Debug.LogError(inst.transform.childCount);
                Transform estation_name = inst.transform.Find("lbl_estation_name");
                if (estation_name)
                {
                    Debug.LogError(string.Empty + estation_name.name);
                    estation_name.GetComponent<TextMesh>().text = points_data.station_name;
                }
            }            
          
            Estaciones es = new Estaciones();
            es.obj_estacion = inst;
            // Every entry starts with distancia_usuario at -0.75. coordenadas feeds the
            // nearest-station search in ajustarTransmi.
            es.distancia_usuario = -0.750f;
            es.coordenadas = points_data.coord;
            Estaciones_List.Add(es);
            Destroy(inst_gps);
        }

        /// <summary>
        /// Adds a building marker from a server record, with position, scale and Euler rotation
        /// parsed from string fields. A BuildingData keeps the id and the original scale for
        /// de-duplication and zoom rescaling.
        /// </summary>
        public void CrearUn3d(building build_data)
        {
            OnlineMapsControlBase3D control = OnlineMapsControlBase3D.instance;
            int oactual = om_buildings.Count;
            Debug.Log("count de la lista " + oactual);
            
            om_buildings.Add(control.AddMarker3D(Vector2.zero, prefab_building));
            // These parse the response's '.' decimals whatever the device's culture.
            // A malformed value throws and stops the calling coroutine.
            System.Globalization.CultureInfo inv = System.Globalization.CultureInfo.InvariantCulture;
            om_buildings[oactual].SetPosition(System.Double.Parse(build_data.building_longitude, inv), System.Double.Parse(build_data.building_latitude, inv));
            Vector3 buildScale = new Vector3(System.Single.Parse(build_data.building_scalex, inv), System.Single.Parse(build_data.building_scaley, inv), System.Single.Parse(build_data.building_scalez, inv));
            om_buildings[oactual].instance.transform.localScale = buildScale;
            Vector3 buildRot = new Vector3(System.Single.Parse(build_data.building_rotx, inv), System.Single.Parse(build_data.building_roty, inv), System.Single.Parse(build_data.building_rotz, inv));

            om_buildings[oactual].instance.transform.localRotation = Quaternion.Euler(buildRot);
            om_buildings[oactual].instance.AddComponent<BuildingData>();
            om_buildings[oactual].instance.GetComponent<BuildingData>().self_scale = buildScale;
            om_buildings[oactual].instance.GetComponent<BuildingData>().self_rotation = buildRot;

            om_buildings[oactual].instance.GetComponent<BuildingData>().self_id = build_data.building_id; //Id para saber si ya fue creado o no.

            om_buildings[oactual].checkMapBoundaries = true; // <-- important!
        }

        /// <summary>
        /// Creates the two reference markers. It writes to indexes 0 and 1, so it expects
        /// marker_global_scale to be empty.
        /// </summary>
        public void CrearUn3d(Vector2 a_point, Vector2 b_point)
        {
            OnlineMapsControlBase3D control_a = OnlineMapsControlBase3D.instance;
            OnlineMapsControlBase3D control_b = OnlineMapsControlBase3D.instance;
            marker_global_scale.Add(control_a.AddMarker3D(Vector2.zero, prefab_us));
            marker_global_scale.Add(control_b.AddMarker3D(Vector2.zero, prefab_us));
            marker_global_scale[0].SetPosition(a_point.x , a_point.y );
            marker_global_scale[1].SetPosition(b_point.x , b_point.y );
            scale_control_a = marker_global_scale[0].instance;
            scale_control_b = marker_global_scale[1].instance;

            marker_global_scale[0].checkMapBoundaries = false; // <-- important!
            marker_global_scale[1].checkMapBoundaries = false; // <-- important!
        }

        /// <summary>
        /// Drops a perpendicular from the user or GPS marker onto the line through pA and pB in the
        /// x-z plane. It places the matching object at the foot of that perpendicular and parents
        /// it to its marker.
        /// </summary>
        public void distanciaPuntoReta(Vector3 pA, Vector3 pB, bool primerRecorrido)
        {
        #region var            
            float xp, yp, x, y, x1, y1, m, b, m2, b2;

            Vector3 result;

            result = new Vector3();
            #endregion
            x1 = pA.x;
            y1 = pA.z;
            x = pB.x;
            y = pB.z;
            if (primerRecorrido)
            {
                xp = usuarioOnlineMaps.transform.position.x;
                yp = usuarioOnlineMaps.transform.position.z;
            }
            else
            {
                Debug.Log("Segundo recorrido");
                xp = usuarioOnlineMaps_gps.transform.position.x;
                yp = usuarioOnlineMaps_gps.transform.position.z;
            }
            #region Cuentitas
            // The line through the stations is z = m·x + b, and the perpendicular through the
            // point has slope -1/m.
            m = (y - y1) / (x - x1);
            b = y1 - ((m) * (x1));

            m2 = -1 / m;
            b2 = (yp - ((m2 * xp)));

            // GaussJordan solves -m·x + z = b and -m2·x + z = b2 together and returns the foot as
            // (x, 0, z).
            result = GaussJordan(-m, b, -m2, b2);
            #endregion
            Debug.Log("Valor de retorno " + result);
            if (primerRecorrido)
            {
                // Setting the position before the parent keeps the world position when attaching,
                // and afterwards the object follows its marker as the map moves.
                usuario_dinamico.transform.position = result;
                usuario_dinamico.transform.parent = MarkerUser.transform;
            }
            else
            {
                usuario_dinamico_gps.transform.position = result;
                usuario_dinamico_gps.transform.parent = MarkerUser_gps.transform;
            }
                 
            Debug.Log("Marker cordinates 1 " + MarkerUser.position);
            MarkerUser.checkMapBoundaries = false;
        }
        #region cuentitas matricesss

        /// <summary>
        /// Row-reduces the 2×2 system x1·X + Y = b1, x2·X + Y = b2, held as rows (coefficient, 1,
        /// right side), and returns (X, 0, Y). Example: for z = x (x1 = -1, b1 = 0) and the
        /// perpendicular through (2, 0) (x2 = 1, b2 = 2), V becomes (1, -1, 0) and M becomes (0, 2,
        /// 2), then (0, 1, 1). V then becomes (1, 0, 1), which gives the result (1, 0, 1).
        /// </summary>
        public Vector3 GaussJordan(float x1, float b1, float x2, float b2)
        {
            Vector3 V;
            V.x = x1;
            V.y = 1;
            V.z = b1;
            Vector3 M;
            M.x = x2;
            M.y = 1;
            M.z = b2;

            if (V.x != 1)
            {
                V = Volver1(V, true);
            }

            if (M.x != 0)
            {
                M = Volver0(V, M, true);
            }
            if (M.y != 1)
            {
                M = Volver1(M, false);
            }
            if (V.y != 0)
            {
                V = Volver0(V, M, false);
            }
            return new Vector3(V.z, 0, M.z);
        }

        /// <summary>
        /// Divides a row by its pivot, x when arriba is set and y otherwise, so the pivot becomes
        /// 1.
        /// </summary>
        public Vector3 Volver1(Vector3 v, bool arriba)
        {
            if (arriba)
            {
                float a = v.x;
                v.x = v.x / v.x;
                v.y = v.y / a;
                v.z = v.z / a;
            }
            else
            {
                float a = v.y;
                v.x = v.x / a;
                v.y = v.y / v.y;
                v.z = v.z / a;
            }
            return v;
        }

        /// <summary>
        /// With abajo, it subtracts M.x times V from M to clear M.x. Otherwise it subtracts V.y
        /// times M from V to clear V.y. Both cases expect the other row's pivot to be 1 already.
        /// </summary>
        public Vector3 Volver0(Vector3 V, Vector3 M, bool abajo)
        {
            if (abajo)
            {
                float numero = M.x * -1;
                M.x = numero * V.x + M.x;
                M.y = numero * V.y + M.y;
                M.z = numero * V.z + M.z;
                return M;
            }
            else
            {
                float numero = V.y * -1;
                V.x = numero * M.x + V.x;
                V.y = numero * M.y + V.y;
                V.z = numero * M.z + V.z;
                return V;
            }
        }

        #endregion
        /// <summary>
        /// Finds the two stations nearest posUs by distanciaDosPuntosGeograficos and stores their
        /// indexes as a segment. It then projects the user or GPS object onto the line between
        /// them.
        /// </summary>
        public void ajustarTransmi(Vector2 posUs, bool primerRecorrido, int sentido)
        {
            // Placeholder objects keep the variables assigned. The outOrganize copies let the
            // placeholders be destroyed at the end, once the variables point at stations.
            GameObject estacion1 = new GameObject();
            GameObject estacion2 = new GameObject();
            GameObject outOrganize1;
            GameObject outOrganize2;
            outOrganize1 = estacion1;
            outOrganize2 = estacion2;

            float dist1 = 0;
            float dist2 = 0;

            int posEst = 0;
            int pos2est = 0;
            // Index 0 fills both slots with entries 0 and 1, ordered by distance, and index 1 is
            // skipped after that. From index 2 on, a closer entry replaces the second slot and
            // swaps into the first if it is closer still. This needs at least two stations.
            for (int i = 0; i < Estaciones_List.Count; i++)
            {

                if (i == 0)
                {
                    dist1 = distanciaDosPuntosGeograficos(Estaciones_List[i].coordenadas, posUs);
                    estacion1 = Estaciones_List[i].obj_estacion;
                    posEst = i;
                    dist2 = distanciaDosPuntosGeograficos(Estaciones_List[i + 1].coordenadas, posUs);
                    estacion2 = Estaciones_List[i + 1].obj_estacion;
                    pos2est = i + 1;
                    if (dist1 > dist2)
                    {
                        float distTemp = dist1;
                        GameObject estacionTemp = estacion1;
                        dist1 = dist2;
                        dist2 = distTemp;
                        estacion1 = estacion2;
                        estacion2 = estacionTemp;
                        int posTemp = posEst;
                        posEst = pos2est;
                        pos2est = posTemp;
                    }
                }
                else
                {
                    if (i > 1)
                    {
                        float dist = distanciaDosPuntosGeograficos(Estaciones_List[i].coordenadas, posUs);
                        if (dist < dist2)
                        {
                            dist2 = dist;
                            estacion2 = Estaciones_List[i].obj_estacion;
                            pos2est = i;                            
                            if (dist2 < dist1)
                            {
                                float distTemp = dist1;
                                GameObject estacionTemp = estacion1;
                                dist1 = dist2;
                                dist2 = distTemp;
                                estacion1 = estacion2;
                                estacion2 = estacionTemp;
                                int posTemp = posEst;
                                posEst = pos2est;
                                pos2est = posTemp;
                            }
                        }
                    }

                }

            }
            Debug.Log("Estacion mas sercana " + estacion1.name+" Distancia "+dist1+" posicion del array "+posEst);
            Debug.Log("Segunda estacion mas sercana " + estacion2.name + " Distancia " + dist2 + " posicion del array " + pos2est);
            // sentido 1 orders the pair in ascending order, so the segment runs toward higher
            // indexes.
            if (sentido == 1 && posEst > pos2est)
            {
                int posTemp = posEst;
                posEst = pos2est;
                pos2est = posTemp;
            }
            // The first run sets both segments, and later runs update only the GPS segment.
            if (primerRecorrido)
            {
                tramoActual = new int[] { posEst, pos2est };
                tramoUsuarioGPS = new int[] { posEst, pos2est };
            }
            else
            {
                tramoUsuarioGPS = new int[] { posEst, pos2est };
            }            
            Debug.Log("Tramo actual " + tramoActual[0] + " " + tramoActual[1]);
            distanciaPuntoReta(estacion1.transform.position, estacion2.transform.position, primerRecorrido);
            Destroy(outOrganize1);
            Destroy(outOrganize2);

        }
/// <summary>
/// Distance between 2 coord.
/// </summary>
/// <param name="coordE">Coordenadas de la estacion</param>
/// <param name="coordUs">Coordenadas del usuario</param>
/// <returns></returns>
        public float distanciaDosPuntosGeograficos(Vector2 coordE, Vector2 coordUs)
        {
            // Both axes are multiplied by about 111.111 (10000 / 90 for longitude), so the result
            // is a flat distance proportional to the difference in degrees, used only to compare
            // stations. For example, entry 1 and the start point differ by 0.00018 and 0.001068
            // degrees, which scale to 0.02 and 0.1187, for a distance of about 0.1203.
            Vector2 metrosE;
            metrosE = new Vector2();
            Vector2 metrosU;
            metrosU = new Vector2();
            //Lon
            metrosE.x = coordE.x * 10000 / 90;
            metrosU.x = coordUs.x * 10000 / 90;
            //Lat
            metrosE.y = coordE.y * 111.111f;
            metrosU.y = coordUs.y * 111.111f;
            return Mathf.Sqrt(Mathf.Pow(metrosU.x - metrosE.x, 2) + Mathf.Pow(metrosU.y - metrosE.y, 2));
        }
    }
}
