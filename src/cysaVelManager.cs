/*
 * Drives an indoor route view toward one target store. Start reads the session data, gathers scene
 * objects and sprites, and checks that the target exists; if it does not, it leaves through Exit.
 * Start_Construct then places the navigator from the original coordinates, puts up the store
 * signs, wires the buttons and shows a panel asking whether to adjust the position by hand. Update
 * works in three states driven by `ajusteManualUsuario` and `construido`: manual adjustment moves
 * a set of arrows by touch or compass; before building, the navigator follows `t_gps_loc`; once
 * built, it keeps the agent on the NavMesh and re-sets the destination each frame. The route line
 * is drawn once per route from the agent's path corners.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using UnityEngine.Networking;

/// <summary>
/// Every reference below is filled by name lookup in Start, so renaming a scene object breaks that
/// lookup.
/// </summary>
public class cysaVelManager : MonoBehaviour {

    /// <summary>
    /// The agent that walks the route; its path corners feed the drawn line and its position
    /// decides which entrance Direccionar picks.
    /// </summary>
    NavMeshAgent nav_navegante;

    GameObject btn_restar_rec_img;
    GameObject btn_pause_play_img;

    /// <summary>
    /// Parent of the drawn route: the LineRenderer, its temporary corner objects and the two
    /// checkpoint markers all hang under it.
    /// </summary>
    GameObject linerender;
    GameObject prefab_checkPoint;
    GameObject prefab_letreros;

    GameObject ui_bar_controller;
    GameObject ui_panel_ajuste_usuario;
    GameObject ui_ajuste_usuario;

    GameObject brujula;
    /// <summary>
    /// Arrows the user moves during manual adjustment; while adjusting, Update copies their local
    /// pose onto the navigator and `t_gps_loc`.
    /// </summary>
    GameObject obj_flechas_ajuste_usuario;

    /// <summary>
    /// One temporary GameObject per path corner, tagged "puntos_linea", built by
    /// obtenerVectoresDeCamino and destroyed by DibujarCamino.
    /// </summary>
    GameObject[] coordLineasObj;

    Camera cm_camara_principal;

    /// <summary>
    /// Local position of `t_gps_loc` saved when manual adjustment begins; ajusteTerminadoFalse
    /// moves back to it when the user rejects the adjustment.
    /// </summary>
    Vector3 v3_posicion_inicial;

    Vector3[] ruta_coord;

    Transform objetivo_actual;
    Transform t_gps_loc;
    /// <summary>
    /// Pose the main camera glides toward when `vistaresuelta` is false.
    /// </summary>
    Transform cm_objet_transform;
    Transform ubicacion_default;

    /// <summary>
    /// False until a line has been drawn for the current route; reiniciarRecorrido clears it so the
    /// line is rebuilt.
    /// </summary>
    bool lineCoordListo;
    /// <summary>
    /// True while the user is moving the arrows by hand; it changes what both Update and Compass do
    /// with touch and heading.
    /// </summary>
    bool ajusteManualUsuario;
    bool pause;
    bool datosIniciados;
    /// <summary>
    /// False while the camera still has to glide to `cm_objet_transform`; the glide only runs once
    /// `construido` is true.
    /// </summary>
    bool vistaresuelta;

    public bool estado_corrida_radio_detect;
    /// <summary>
    /// Gates Update: false keeps the navigator on `t_gps_loc`, true turns on NavMesh routing and
    /// line drawing.
    /// </summary>
    public bool construido;
    public bool estado_principal_recorrido;
    /// <summary>
    /// Set in Start from the session string "1"; chooses between compass-driven and touch-driven
    /// turning.
    /// </summary>
    public bool sensorCompass;

    Material mat_linea;

    /// <summary>
    /// Place id of the target store; it is also the name of the scene object that marks it.
    /// </summary>
    string local;
    string nombre_local;

    Button btn_pause_play;
    Button btn_back;
    Button btn_panel_aceptar_ajuste_usuario;
    Button btn_panel_cancelar_ajuste_usuario;
    Button btn_restar_rec;
    Button btn_ajustar_usuario_false;
    Button btn_ajustar_usuario_true;

    /// <summary>
    /// Scale from a raw touch delta in pixels to movement, set in Start_Construct from the screen
    /// size.
    /// </summary>
    float acuracy_transf_w;
    float acuracy_transf_h;

    List<Locales> locales_de_dalveza;

    Text lbl_direccion;


    Coordinate coordenadasOriginales;
    Image img_icon_alert;

    /// <summary>
    /// Needs a "sceneDataComunication" object carrying a SceneDataContainer; without it the first
    /// GetComponent call throws and nothing else is set up.
    /// </summary>
    void Start () {
        Debug.Log("Start");
        estado_principal_recorrido = false;
        GameObject dataTransfer = GameObject.Find("sceneDataComunication");
        // The store list comes from the big-surface entry picked by the session's
        // `sesion_big_surface_id`.
        locales_de_dalveza = dataTransfer.GetComponent<SceneDataContainer>().dataBigSurface[dataTransfer.GetComponent<SceneDataContainer>().sesion_big_surface_id].placesOfThisBigSurface;
        local = dataTransfer.GetComponent<SceneDataContainer>().local_objetivo_dalveza;

        string tmp_compass = dataTransfer.GetComponent<SceneDataContainer>().sensorCompass;

        // Only the exact string "1" turns the compass on; any other value, null included, means
        // touch turning.
        if (tmp_compass == "1")
        {
            sensorCompass = true;
        }
        else
        {
            sensorCompass = false;
        }
        Debug.Log("Compass detect " + sensorCompass); 

        
        // Geographic position kept for Start_Construct, which turns it into scene x/z.
        coordenadasOriginales = dataTransfer.GetComponent<SceneDataContainer>().coordenadasOriginales;
        linerender = buscarObjetosEnLaEscena("linerender");
        cm_objet_transform = buscarObjetosEnLaEscena("cm_objet_transform").GetComponent<Transform>();
        prefab_checkPoint = Resources.Load<GameObject>("prefabs/checkPoint");
        prefab_letreros = Resources.Load<GameObject>("prefabs/letreros");

        obj_flechas_ajuste_usuario = buscarObjetosEnLaEscena("flecha");
        ui_bar_controller = buscarObjetosEnLaEscena("bar_controles");

        
        ui_panel_ajuste_usuario = buscarObjetosEnLaEscena("panel_ajuste_usuario");
        ui_ajuste_usuario = buscarObjetosEnLaEscena("ajusteUsuario");
        brujula = buscarObjetosEnLaEscena("btn_brujula");

        
        cm_camara_principal = buscarObjetosEnLaEscena("cm_camara_principal").GetComponent<Camera>();
        img_icon_alert = buscarObjetosEnLaEscena("img_icon_alert").GetComponent<Image>();
        t_gps_loc = buscarObjetosEnLaEscena("t_gps_loc").GetComponent<Transform>();
        mat_linea = Resources.Load<Material>("line2");

        btn_pause_play = buscarObjetosEnLaEscena("btn_play_pause").GetComponent<Button>();
        btn_pause_play_img = buscarObjetosEnLaEscena("btn_play_pause_img");
        btn_back = buscarObjetosEnLaEscena("back").GetComponent<Button>();
        btn_panel_aceptar_ajuste_usuario = buscarObjetosEnLaEscena("btn_aceptar_ajuste").GetComponent<Button>();
        btn_panel_cancelar_ajuste_usuario = buscarObjetosEnLaEscena("btn_cancelar_ajuste").GetComponent<Button>();
        btn_restar_rec = buscarObjetosEnLaEscena("btn_replay").GetComponent<Button>();
        btn_restar_rec_img = buscarObjetosEnLaEscena("btn_replay_img");
        btn_ajustar_usuario_false = buscarObjetosEnLaEscena("btn_cancel_ajuste").GetComponent<Button>();
        btn_ajustar_usuario_true = buscarObjetosEnLaEscena("btn_acepta_ajuste").GetComponent<Button>();

        lbl_direccion = buscarObjetosEnLaEscena("lbl_destino").GetComponent<Text>();

        nav_navegante = buscarObjetosEnLaEscena("nav_navegante").GetComponent<NavMeshAgent>();
        ubicacion_default = buscarObjetosEnLaEscena("ubicacion_default").GetComponent<Transform>();
        // `t_gps_loc` starts at the x/z of `ubicacion_default`, keeping its own height;
        // Start_Construct later moves it to the converted coordinates.
        t_gps_loc.position = new Vector3(0,t_gps_loc.position.y,0);
        t_gps_loc.position = new Vector3(ubicacion_default.position.x, t_gps_loc.position.y, ubicacion_default.position.z);

        // True here so the camera does not glide before the user has decided on the adjustment
        // panel.
        vistaresuelta = true;

        Sprite icono_atras = Resources.Load<Sprite>("UI/ui_ruta/ico_atras");
        Sprite icono_bar_notificaciones = Resources.Load<Sprite>("UI/ui_ruta/ico_base_notificaciones");
        Sprite icono_bar_contenedor = Resources.Load<Sprite>("UI/ui_ruta/ico_contenedor_azul");
        Sprite icono_detector_ubicacion = Resources.Load<Sprite>("UI/ui_ruta/ico_direccion");
        Sprite icono_panel_brujula = Resources.Load<Sprite>("UI/ui_ruta/ico_brujula");
        Sprite icono_manecilla = Resources.Load<Sprite>("UI/ui_ruta/ico_aguja_brujula");
        Sprite icono_pause = Resources.Load<Sprite>("UI/ui_ruta/ico_pause");
        Sprite icono_replay = Resources.Load<Sprite>("UI/ui_ruta/ico_reload");

        Sprite icono_barra_indicador_usuario = Resources.Load<Sprite>("UI/ui_ruta/ico_contenedor_controles");
        Sprite icono_panel_ajuste = Resources.Load<Sprite>("UI/ui_ruta/ico_panel_ajuste");
        Sprite icono_cancelar = Resources.Load<Sprite>("UI/ico_cancelar");
        Sprite icono_aceptar = Resources.Load<Sprite>("UI/ui_ruta/ico_aceptar");

        if (icono_aceptar == null)
        {
            Debug.Log("No sirvio");
        }
        Sprite icono_mover = Resources.Load<Sprite>("UI/ui_ruta/ico_mover");
        Sprite icono_cancelar_b = Resources.Load<Sprite>("UI/ui_ruta/ico_cancelar_blanco");
        Sprite icono_aceptar_b = Resources.Load<Sprite>("UI/ui_ruta/ico_aceptar_blanco");

        // Each call below looks the object up by name again; an object missing from the scene
        // throws at GetComponent.
        buscarObjetosEnLaEscena("btn_back").GetComponent<Image>().sprite = icono_atras;
        buscarObjetosEnLaEscena("bar_notificaciones").GetComponent<Image>().sprite = icono_bar_notificaciones;
        buscarObjetosEnLaEscena("LOGO_RUTA").GetComponent<Image>().sprite = icono_bar_contenedor;
        buscarObjetosEnLaEscena("img_icon_alert").GetComponent<Image>().sprite = icono_detector_ubicacion;
        buscarObjetosEnLaEscena("btn_brujula").GetComponent<Image>().sprite = icono_panel_brujula;
        buscarObjetosEnLaEscena("ico_manecilla").GetComponent<Image>().sprite = icono_manecilla;
        btn_pause_play_img.GetComponent<Image>().sprite = icono_pause;
        btn_restar_rec_img.GetComponent<Image>().sprite = icono_pause = icono_replay;
        buscarObjetosEnLaEscena("bar_controles").GetComponent<Image>().sprite = icono_barra_indicador_usuario;

        buscarObjetosEnLaEscena("bar_controles").GetComponent<Image>().sprite = icono_barra_indicador_usuario;
        buscarObjetosEnLaEscena("btn_cancel_ajuste").GetComponent<Image>().sprite = icono_panel_ajuste;
        buscarObjetosEnLaEscena("btn_acepta_ajuste").GetComponent<Image>().sprite = icono_panel_ajuste;
        buscarObjetosEnLaEscena("btn_cancelar_ajuste_img").GetComponent<Image>().sprite = icono_cancelar;
        buscarObjetosEnLaEscena("btn_aceptar_ajuste_img").GetComponent<Image>().sprite = icono_aceptar;
        buscarObjetosEnLaEscena("contenedor_img").GetComponent<Image>().sprite = icono_bar_contenedor;
        buscarObjetosEnLaEscena("ico_mover").GetComponent<Image>().sprite = icono_mover;
        buscarObjetosEnLaEscena("btn_ajuste_img_cancelar").GetComponent<Image>().sprite = icono_cancelar_b;
        buscarObjetosEnLaEscena("btn_ajuste_img_aceptar").GetComponent<Image>().sprite = icono_aceptar_b;
        ui_panel_ajuste_usuario.GetComponent<Image>().sprite = icono_barra_indicador_usuario;

        // The info button is optional: when it is absent only a log line is written and setup goes
        // on.
        GameObject inf = buscarObjetosEnLaEscena("btn_inf");
        if (inf != null)
        {
            Debug.Log("No es null");
            Sprite icono_info = Resources.Load<Sprite>("UI/ui_ruta/ico_info");
            inf.GetComponent<Image>().sprite = icono_info;
        } else
        {
            Debug.Log("Fue null");
        }


        Debug.Log("Estoy buscando " + local);
        // The target store must exist in the scene under its place id. If it does not, the app
        // returns to the host activity without going on into Start_Construct.
        GameObject local_en_escena = GameObject.Find(string.Empty + local);
        if (local_en_escena == null)
        {
            Debug.LogError("Deberia salirme");
            Exit();
            return;
        }
        else
        {
            Debug.Log("segun si lo encontro");
        }

        Start_Construct();
        

    }

    public GameObject buscarObjetosEnLaEscena(string nombre)
    {
        return GameObject.Find(nombre);
    }

    /// <summary>
    /// Builds the route session after Start has confirmed the target exists. The order matters: the
    /// navigator must be placed before Direccionar, which measures distances from it, and
    /// reiniciarRecorrido runs last so it sees the chosen target.
    /// </summary>
    void Start_Construct()
    {
        // getXY takes longitude then latitude and returns two numbers; element 1 becomes scene x
        // and element 0, negated, becomes z. For a result {3, 7}, the navigator goes to (7, y,
        // -3).
        double[] cordenadas_Tranf = GetComponent<Ubicar_Dalveza>().getXY(coordenadasOriginales.longitude, coordenadasOriginales.latitude);

        nav_navegante.transform.position = new Vector3((float)cordenadas_Tranf[1], nav_navegante.transform.position.y, (float)-cordenadas_Tranf[0]);
        t_gps_loc.position = new Vector3((float)cordenadas_Tranf[1], t_gps_loc.position.y, (float)-cordenadas_Tranf[0]);
        
        // The arrows start where the navigator does but take their height from `t_gps_loc`.
        obj_flechas_ajuste_usuario.transform.position = new Vector3((float)cordenadas_Tranf[1], t_gps_loc.position.y, (float)-cordenadas_Tranf[0]);

        Debug.Log("x " + (float)cordenadas_Tranf[1] + " y" + -(float)cordenadas_Tranf[0]);
        

        // Lets Update turn signs toward the camera and, before building, keep the navigator on
        // `t_gps_loc`.
        datosIniciados = true;

        Debug.Log("Local 2 " + local);
        nav_navegante.speed = 0.8F;

        lineCoordListo = false;

        // Signs are built before OcultarLetreroFP runs below, so that call finds them by tag and
        // hides their bubbles.
        UbicarLetreros(locales_de_dalveza);
       
        estado_corrida_radio_detect = true;
         
        // Starts the device location service and compass; Compass reads `trueHeading` every frame
        // whether or not a reading has arrived yet.
        Input.location.Start();
        Input.compass.enabled = true;


        // Touch scale is set against a 1440x2560 reference. On a 1080-pixel-wide screen, 14.4 /
        // 1080 gives about 0.0133; times 10 in Update, a 30-pixel drag moves the arrows 4 units.
        float resolucion_ref_ancho = 1440;
        float resolucion_ref_alto = 2560;
        acuracy_transf_w = ((resolucion_ref_ancho * 0.01F) / Screen.width);
        acuracy_transf_h = ((resolucion_ref_alto * 0.01F) / Screen.height);

        ajusteManualUsuario = false;


        // Opening UI state: controls hidden, the accept-or-cancel panel shown, the arrow-moving
        // overlay hidden.
        ui_bar_controller.SetActive(false);
        ui_panel_ajuste_usuario.SetActive(true);
        ui_ajuste_usuario.SetActive(false);

        // Each listener is added once here; Start_Construct runs only once, so clicks are not
        // doubled.
        btn_back.onClick.AddListener(delegate () {
            Exit();
        });

        btn_panel_aceptar_ajuste_usuario.onClick.AddListener(aceptarPanelAjusteUsuario);
        btn_panel_cancelar_ajuste_usuario.onClick.AddListener(cancelarPanelAjusteUsuario);
        btn_ajustar_usuario_true.onClick.AddListener(ajusteTerminadoTrue);
        btn_ajustar_usuario_false.onClick.AddListener(ajusteTerminadoFalse);

        btn_restar_rec.onClick.AddListener(delegate () {
            reiniciarRecorrido();
        });

        btn_pause_play.onClick.AddListener(delegate () {
            PausePlay();
        });



        // Finds the display name by place id; the first match wins, and with no match the label
        // shows an empty name.
        List<Locales> lista_locales = locales_de_dalveza;
        nombre_local = string.Empty;
        for (int i =0; i < lista_locales.Count;i++)
        {
            Debug.Log("Local 3 " + local + " localS " + lista_locales[i].datos_lugar.place_id);
            if (lista_locales[i].datos_lugar.place_id == local)
            {
                nombre_local = lista_locales[i].datos_sucursal.companysubsidiary_name;
                Debug.Log("nombre enc " + nombre_local);
                break;
            }
        }

        lbl_direccion.text = "              Ruta hacia: <color=#00B4BDFF><b>" + nombre_local + "</b></color>     ";
        OcultarLetreroFP();
        estado_principal_recorrido = true;
        // Leaves Update in the pre-build state until the user answers the adjustment panel.
        construido = false;
        Direccionar(local);
        reiniciarRecorrido();

       
    }

    /// <summary>
    /// Setting `Time.timeScale` to 0 halts agent movement and every step below scaled by
    /// `Time.deltaTime`, but Update still runs, so touch input keeps working.
    /// </summary>
    void PausePlay()  //Método para habilitar y deshabilitar el modo pausa
    {
        if(pause)
        {
            Time.timeScale = 1;
            pause = false;

            Sprite icono_pause = Resources.Load<Sprite>("UI/ui_ruta/ico_pause");
            btn_pause_play_img.GetComponent<Image>().sprite = icono_pause;
        }
        else
        {
            Time.timeScale = 0;
            pause = true;
            Sprite icono_play = Resources.Load<Sprite>("UI/ui_ruta/ico_play");
            btn_pause_play_img.GetComponent<Image>().sprite = icono_play;
        }
    }

    /// <summary>
    /// Sign facing and compass turning run every frame; the rest depends on the state flags.
    /// </summary>
    void Update() {
        if (datosIniciados)
        {
            LookToCamTurn();
        }
        
        Compass();
        
        

    // Manual adjustment. With a compass, one finger moves the arrows on their local x and z while
    // Compass sets their heading. Without one, a single finger moves them forward and back, and
    // two fingers turn them by the first touch's x delta at 30 times the scale.
    if (ajusteManualUsuario)
        {
            if (Input.touchCount > 0)
            {
                Vector3 touchDelta = Input.GetTouch(0).deltaPosition;
                if (sensorCompass)
                {
                    obj_flechas_ajuste_usuario.transform.Translate(touchDelta.x * (acuracy_transf_w * 10), 0, touchDelta.y * (acuracy_transf_h * 10), Space.Self);
                }
                else
                {
                    if (Input.touchCount == 1)
                    {
                        obj_flechas_ajuste_usuario.transform.Translate(0, 0, touchDelta.y * (acuracy_transf_w * 10), Space.Self);
                    }
                    
                    if (Input.touchCount == 2)
                    {
                        obj_flechas_ajuste_usuario.transform.Rotate(0, touchDelta.x * (acuracy_transf_w * 30), 0, Space.Self);
                    }
                }
            }
            // The arrows' local pose is copied onto both the navigator and `t_gps_loc`, so the
            // chosen spot stays in place when adjustment ends.
            LookToCamTurn();
            Vector3 pos = obj_flechas_ajuste_usuario.transform.localPosition;
            Quaternion ro = obj_flechas_ajuste_usuario.transform.localRotation;
            nav_navegante.transform.localPosition = pos;
            nav_navegante.transform.localRotation = ro;

            t_gps_loc.localPosition = pos;
            t_gps_loc.localRotation = ro;
        }

            if (Input.GetKeyDown(KeyCode.Escape))
        {
            Exit();
        }

        // Built state: make sure the agent is on the NavMesh, then drive the route.
        if (construido)
        {
            if (!nav_navegante.isOnNavMesh && nav_navegante!= null)
            {
                Debug.Log("Este metodo adentra a el navegante");
                // Turning the agent off and on again rebinds it to the NavMesh at its new
                // position.
                NavMeshHit hit;
                bool encontradoPuntoValido = false;
                // Looks for a NavMesh point within 100 units of the navigator; when there is none,
                // the navigator stays where it is and the next frame looks again.
                encontradoPuntoValido = NavMesh.SamplePosition(nav_navegante.transform.position, out hit, 100, NavMesh.AllAreas);
                if (encontradoPuntoValido)
                    nav_navegante.transform.position = hit.position;

                nav_navegante.enabled = false;
                nav_navegante.enabled = true;
            }

            if (estado_principal_recorrido && nav_navegante.isOnNavMesh)
            {
                rotarLetreros();
                LookToCamTurn();

                // Camera glide: position moves 4 units per second and rotation 4 degrees per
                // second. Once positions match, the agent resumes and the camera's local tilt is
                // set to 33.22 degrees.
                if (!vistaresuelta)
                {
                    float step = 4f * Time.deltaTime;
                    cm_camara_principal.transform.position = Vector3.MoveTowards(cm_camara_principal.transform.position, cm_objet_transform.position, step);
                    cm_camara_principal.transform.rotation = Quaternion.RotateTowards(cm_camara_principal.transform.rotation, cm_objet_transform.rotation, step);
                    if (cm_camara_principal.transform.position == cm_objet_transform.position)
                    {
                        nav_navegante.Resume();
                        cm_camara_principal.transform.localRotation = Quaternion.Euler(33.22f, 0, 0);
                        vistaresuelta = true;
                    }
                }

                // The line is built once per route; while the path has fewer than three corners
                // this is retried every frame.
                if (!lineCoordListo)
                {

                    obtenerVectoresDeCamino();
                }

                // Arrival is only logged; the destination below is still set every frame.
                if (pathComplete())
                {
                    Debug.Log("Llego a su objetivo");
                }
                // Re-setting the destination each frame keeps the path current while the navigator
                // is moved by compass or touch.
                AsignarObjetivo(objetivo_actual.position);
            }
            
        }else if (datosIniciados && !ajusteManualUsuario)
        {
            nav_navegante.transform.position = new Vector3(t_gps_loc.position.x, t_gps_loc.position.y, t_gps_loc.position.z);
        }
    }

    /// <summary>
    /// Picks which marker of a store to route to: the one named `_id_obj` or the one named `_id_obj
    /// + "_2"`, whichever is closer to the navigator. The result goes into `objetivo_actual`, which
    /// Update passes to the agent as its destination.
    /// </summary>
    public void Direccionar(string _id_obj)
    {
        Transform devolver_loc = null;
        Transform objetivo_manejar = GameObject.Find(_id_obj).GetComponent<Transform>();
        Transform objetivo_manejar_2 = null;
        try
        {
            // When there is no "_2" object, GetComponent on the null result throws; the catch
            // leaves the second marker null and routing uses the first.
            objetivo_manejar_2 = GameObject.Find(_id_obj + "_2").GetComponent<Transform>();
        }
        catch { Debug.Log("No hay asignados pasillos de frente"); }

        if (objetivo_manejar != null && objetivo_manejar_2 != null)
        {
            Vector3 dis = objetivo_manejar.position - nav_navegante.transform.position;
            Vector3 dis_2 = objetivo_manejar_2.position - nav_navegante.transform.position;

            float distancia_uno = dis.magnitude;
            float distancia_dos = dis_2.magnitude;

            // The strict comparison sends ties to the "_2" marker. Distances 5 and 8 pick the
            // first; 8 and 8 pick the second.
            if (distancia_uno < distancia_dos)
            {
                devolver_loc = objetivo_manejar;
                Debug.Log("obj 1 elejido");
            }
            else
            {
                devolver_loc = objetivo_manejar_2;
                Debug.Log("obj 2 elejido");
            }
        }
        else if (objetivo_manejar == null && objetivo_manejar_2 != null)
        {
            devolver_loc = objetivo_manejar_2;
        }
        else if (objetivo_manejar_2 == null && objetivo_manejar != null)
        {
            devolver_loc = objetivo_manejar;
        }
        else
        {
            devolver_loc = objetivo_manejar;
        }

        if (devolver_loc == null)
        {
            Debug.Log("No se encontro el objetivo");
            objetivo_actual = null;
        }
        else
        {
            objetivo_actual = devolver_loc;
        }


    }

    private void AsignarObjetivo(Vector3 _destino)
    {
        nav_navegante.SetDestination(_destino);
    }

    /// <summary>
    /// Draws the route in the LineRenderer's local space from the corner objects, puts checkpoint
    /// markers at the start and end, then removes the corner objects.
    /// </summary>
    void DibujarCamino(GameObject[] puntosL) {
        LineRenderer line_dibu = linerender.GetComponent<LineRenderer>();
        // The LineRenderer is added and styled only the first time; later routes reuse it and just
        // replace its points.
        if (line_dibu == null)
        {
            line_dibu = linerender.AddComponent<LineRenderer>();
            line_dibu.material = mat_linea;
            line_dibu.SetWidth(0.3f, 0.3f);
            line_dibu.useWorldSpace = false;
        }
       
        line_dibu.SetVertexCount(puntosL.Length);
        for (int i = 0; i < puntosL.Length; i++)
            {
                // Local positions are used because the corner objects are children of `linerender`
                // and the line does not use world space.
                line_dibu.SetPosition(i, puntosL[i].transform.localPosition);
            }

        // Markers from a previous route are found by name and destroyed before new ones are made,
        // so at most one pair is meant to stay.
        GameObject chp_1 = GameObject.Find("chp_1");
        GameObject chp_2 = GameObject.Find("chp_2");

        if (chp_1 != null || chp_2 != null)
        {
            Destroy(chp_1);
            Destroy(chp_2);
        }



        GameObject obj_check_uno = Instantiate(prefab_checkPoint);
        GameObject obj_check_dos = Instantiate(prefab_checkPoint);
        obj_check_uno.name = "chp_1";
        obj_check_dos.name = "chp_2";

        // The corner objects are found again by tag; the first and last give the start and end
        // markers.
        GameObject[] obj_dibu = GameObject.FindGameObjectsWithTag("puntos_linea");

        obj_check_uno.transform.SetParent(linerender.transform, false);
        obj_check_dos.transform.SetParent(linerender.transform, false);
        // The markers are scaled down to 0.02 inside the `linerender` space.
        obj_check_uno.transform.localScale = new Vector3(0.02F, 0.02F, 0.02F);
        obj_check_dos.transform.localScale = new Vector3(0.02F, 0.02F, 0.02F);
        obj_check_uno.transform.localPosition = obj_dibu[0].transform.localPosition;
        obj_check_dos.transform.localPosition = obj_dibu[obj_dibu.Length -1].transform.localPosition;

        // Destroy is deferred to the end of the frame, so the corners stay readable above until
        // then.
        if (obj_dibu.Length > 0)
        {
            for (int i = 0; i < obj_dibu.Length; i++)
            {
                Destroy(obj_dibu[i]);
            }
        }
    }


    /// <summary>
    /// Turns the agent's current path corners into child objects of `linerender` and hands them to
    /// DibujarCamino. A path with fewer than three corners draws nothing and leaves
    /// `lineCoordListo` false.
    /// </summary>
    public void obtenerVectoresDeCamino()
    {
        if (nav_navegante.path.corners.Length >= 3)
        {
            Debug.Log("el coorner es de " + nav_navegante.path.corners.Length);
            coordLineasObj = new GameObject[nav_navegante.path.corners.Length];
            ruta_coord = new Vector3[nav_navegante.path.corners.Length];

            for (int i =0; i < nav_navegante.path.corners.Length; i++)
            {
                ruta_coord[i] = nav_navegante.path.corners[i];
                coordLineasObj[i] = new GameObject();
                coordLineasObj[i].transform.position = ruta_coord[i];
                // SetParent keeps the world position, so each corner's local position becomes its
                // spot in `linerender`'s space.
                coordLineasObj[i].transform.SetParent(linerender.transform);
                coordLineasObj[i].tag = "puntos_linea";
            }
            DibujarCamino(coordLineasObj);
            // Stops Update from rebuilding the line every frame.
            lineCoordListo = true;
        }
    }

    /// <summary>
    /// Drops the route arrays only; the drawn line and markers stay until the next route replaces
    /// them.
    /// </summary>
    public void FlushLineCoord()
    {
        ruta_coord = null;
        coordLineasObj = null;
    }

    /// <summary>
    /// Starts the route again from the current location: it unpauses, moves the navigator to
    /// `t_gps_loc`'s x/z with the agent off so the move is not overridden, re-picks the nearer
    /// entrance, then clears the line state so Update draws a fresh one.
    /// </summary>
    private void reiniciarRecorrido()
    {
        Time.timeScale = 1;
        pause = false;
        estado_principal_recorrido = false;

        nav_navegante.enabled = false;
        nav_navegante.transform.position = new Vector3(t_gps_loc.position.x, nav_navegante.transform.position.y, t_gps_loc.position.z);
        Direccionar(local);
        estado_principal_recorrido = true;
        nav_navegante.enabled = true;

        lineCoordListo = false;
        FlushLineCoord();

        Sprite icono_pause = Resources.Load<Sprite>("UI/ui_ruta/ico_pause");
        btn_pause_play_img.GetComponent<Image>().sprite = icono_pause;
    }


    /// <summary>
    /// Builds one floating sign for each store marker found in the scene, and a second one for its
    /// "_2" marker. Stores with neither marker get no sign. Signs are parented next to their marker
    /// at a local height of 12.84.
    /// </summary>
    public void UbicarLetreros(List<Locales> locales_incializacion_)
    {
        for (int z = 0; z < locales_incializacion_.Count; z++)
        {
            GameObject objetivo = GameObject.Find(locales_incializacion_[z].datos_lugar.place_id);
            GameObject objetivo2 = GameObject.Find(locales_incializacion_[z].datos_lugar.place_id + "_2");
            if (objetivo != null)
            {
                GameObject letrero = Instantiate(prefab_letreros);
                letrero.transform.parent = objetivo.transform.parent;
                letrero.transform.localScale = new Vector3(1.5F, 1.5F, 1.5F);
                letrero.transform.localPosition = new Vector3(objetivo.transform.localPosition.x, 12.84F, objetivo.transform.localPosition.z);

                // The label shows the store's place name id followed by its name.
                Transform lbl = letrero.transform.Find("lbl");
                lbl.GetComponent<TextMesh>().text = locales_incializacion_[z].datos_lugar.place_name_id + " " + locales_incializacion_[z].datos_sucursal.companysubsidiary_name;

                // The bubble's width grows with the text length at 0.043 per character, counting 5
                // extra. A name of 10 characters plus an id of 3 gives (10+3+5)*0.043 = 0.774. The
                // "_2" sign below shows the same label and takes the same width.
                float size_transform_x = (locales_incializacion_[z].datos_sucursal.companysubsidiary_name.Length + locales_incializacion_[z].datos_lugar.place_name_id.Length + 5) * 0.043f;

                Transform globo = letrero.transform.Find("globo");
                globo.localScale = new Vector2(size_transform_x, globo.localScale.y);
                letrero.tag = "letreros";
                letrero.name = (locales_incializacion_[z].datos_lugar.place_id + "_letrero");
                // radioDetectDalveza fetches the logo from the sign's TooltipData into "<place_id>logo".
                letrero.GetComponent<TooltipData>().url_logo = locales_incializacion_[z].datos_sucursal.companysubsidiary_image_url;
                letrero.transform.Find("logo_container/logo_container_id").name = locales_incializacion_[z].datos_lugar.place_id + "logo";
            }

            // The "_2" sign repeats the setup above; only the object name and the logo container
            // name carry "_2".
            if (objetivo2 != null)
            {
                GameObject letrero = Instantiate(prefab_letreros);
                letrero.transform.parent = objetivo2.transform.parent;
                letrero.transform.localScale = new Vector3(1.5F, 1.5F, 1.5F);
                letrero.transform.localPosition = new Vector3(objetivo2.transform.localPosition.x, 12.84F, objetivo2.transform.localPosition.z);

                Transform lbl = letrero.transform.Find("lbl");
                lbl.GetComponent<TextMesh>().text = locales_incializacion_[z].datos_lugar.place_name_id + " " + locales_incializacion_[z].datos_sucursal.companysubsidiary_name;

                float size_transform_x = (locales_incializacion_[z].datos_sucursal.companysubsidiary_name.Length + locales_incializacion_[z].datos_lugar.place_name_id.Length + 5) * 0.043f;

                Transform globo = letrero.transform.Find("globo");
                globo.localScale = new Vector2(size_transform_x, globo.localScale.y);

                letrero.tag = "letreros";
                letrero.name = (locales_incializacion_[z].datos_lugar.place_id + "_2_letrero");
                letrero.GetComponent<TooltipData>().url_logo = locales_incializacion_[z].datos_sucursal.companysubsidiary_image_url;
                letrero.transform.Find("logo_container/logo_container_id").name = locales_incializacion_[z].datos_lugar.place_id + "_2logo";
            }
        }
    }

    /// <summary>
    /// Hides the bubble, tail and text of every sign tagged "letreros", leaving the sign objects
    /// themselves active.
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
                Transform cola = letreros[i].transform.Find("cola");
                cola.GetComponent<SpriteRenderer>().enabled = false;
                globo.GetComponent<SpriteRenderer>().enabled = false;
                lbl.GetComponent<MeshRenderer>().enabled = false;
            }
        }

    }


    /// <summary>
    /// Points every sign's forward axis at the camera; it can run several times in one frame from
    /// Update, with the same result.
    /// </summary>
    void LookToCamTurn()
    {
        GameObject[] letreros = GameObject.FindGameObjectsWithTag("letreros");

        if (letreros.Length != 0)
        {
            for (int i = 0; i < letreros.Length; i++)
            {
                letreros[i].transform.LookAt(cm_camara_principal.transform.position);
            }
        }

    }

    /// <summary>
    /// Sets time back to normal so the app is not left paused, then calls the host Android
    /// activity's static ReturnToMainActivity with the current activity. The call goes through
    /// AndroidJavaClass, so it only does something on an Android player.
    /// </summary>
    public void Exit()
    {
        Time.timeScale = 1;
        Debug.Log("Detener Unity desde android");
        AndroidJavaClass playerActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = playerActivity.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaClass clickUnityActivity = new AndroidJavaClass("com.lantedex.unity.UnityPlayerActivity");
        clickUnityActivity.CallStatic("ReturnToMainActivity", currentActivity );

    }

    /// <summary>
    /// Called after signs have been turned toward the camera: the label and bubble are set half a
    /// turn about local Y, so the text faces the camera instead of away from it.
    /// </summary>
    private void rotarLetreros()
    {
        GameObject[] letreros = GameObject.FindGameObjectsWithTag("letreros");

        if (letreros.Length != 0)
        {
            for (int i = 0; i < letreros.Length; i++)
            {
                Transform text = letreros[i].transform.Find("lbl");
                Transform back = letreros[i].transform.Find("globo");
                text.localRotation = Quaternion.Euler(new Vector3(0, -180, 0));
                back.localRotation = Quaternion.Euler(new Vector3(0, -180, 0));
            }
        }

    }

    /// <summary>
    /// The route counts as finished when the navigator is within 0.25 units of the agent's
    /// destination.
    /// </summary>
    bool pathComplete()
    {
        float distanciafactor = Vector3.Distance(nav_navegante.destination, nav_navegante.transform.position);
        if (distanciafactor >= 0.0F && distanciafactor <= 0.25F)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Turns whatever the user is steering toward the compass heading plus 130 degrees: the arrows
    /// while adjusting, otherwise the navigator. A heading of 90 gives a target of 220 degrees, and
    /// each frame covers `deltaTime * 2` of the remaining turn, about a thirtieth at 60 fps.
    /// </summary>
    void Compass()
    {
        if (ajusteManualUsuario)
        {
            if (sensorCompass)
            {
                obj_flechas_ajuste_usuario.transform.localRotation = Quaternion.Slerp(obj_flechas_ajuste_usuario.transform.localRotation, Quaternion.Euler(0, Input.compass.trueHeading + 130, 0), Time.deltaTime * 2.0f);
            }
        }
        else
        {
            if (sensorCompass)
            {
                nav_navegante.transform.localRotation = Quaternion.Slerp(nav_navegante.transform.localRotation, Quaternion.Euler(0, Input.compass.trueHeading + 130, 0), Time.deltaTime * 2.0f);
            }
            else if (Input.touchCount > 0)
            {
                Vector3 touchDelta = Input.GetTouch(0).deltaPosition;
                nav_navegante.transform.rotation = Quaternion.Euler(nav_navegante.transform.rotation.eulerAngles.x, nav_navegante.transform.rotation.eulerAngles.y + (touchDelta.x * (acuracy_transf_w * 30)), nav_navegante.transform.rotation.eulerAngles.z);
            }
        }
   
        // The on-screen compass dial always follows the heading, whether or not the compass drives
        // the navigator.
        brujula.transform.localRotation = Quaternion.Slerp(brujula.transform.localRotation, Quaternion.Euler(0, 0, Input.compass.trueHeading), Time.deltaTime * 2.0f);
    }

    /// <summary>
    /// Handles the first panel. Accept stops coordinate updates on ObtenerCoordenadasDalveza, saves
    /// the current spot, moves both agents there with navigation off, and turns on manual
    /// adjustment. Cancel goes straight to the built state with the controls shown.
    /// </summary>
    public void panelDesicionAjusteUsuario(bool aceptar)
    {
        ui_panel_ajuste_usuario.SetActive(false);
        if (aceptar)
        {
            GetComponent<ObtenerCoordenadasDalveza>().deshabilitar_coordenadas = true;
            // The spot saved here is where ajusteTerminadoFalse returns to if the user rejects the
            // adjustment.
            v3_posicion_inicial = t_gps_loc.localPosition;
            Debug.Log("pos ini es 1" + v3_posicion_inicial);
            
            nav_navegante.enabled = false;
            obj_flechas_ajuste_usuario.GetComponent<NavMeshAgent>().enabled = false;
            Debug.Log("pos nav es 2" + nav_navegante.transform.localPosition);
            nav_navegante.transform.position = v3_posicion_inicial;
            obj_flechas_ajuste_usuario.transform.localPosition = v3_posicion_inicial;
            Debug.Log("pos nav es 3" + nav_navegante.transform.localPosition);
            nav_navegante.enabled = true;

            obj_flechas_ajuste_usuario.GetComponent<NavMeshAgent>().enabled = true;
            Debug.Log("pos nav es 4" + nav_navegante.transform.localPosition);
            ui_ajuste_usuario.SetActive(true);

            situarFlechasAjuste();
            ajusteManualUsuario = true;


            Sprite icono_mueve = Resources.Load<Sprite>("UI/ui_ruta/ico_mover");
            img_icon_alert.sprite = icono_mueve;
            lbl_direccion.text = "              Fija tu <color=#00B4BDFF><b>Ubicación</b></color>     ";

        }
        else
        {
            construido = true;
            ui_bar_controller.SetActive(true);
        }
    }

    public void aceptarPanelAjusteUsuario()
    {
        panelDesicionAjusteUsuario(true);
    }
    /// <summary>
    /// Cancelling also starts the camera glide, since the view has not been settled by an
    /// adjustment.
    /// </summary>
    public void cancelarPanelAjusteUsuario()
    {
        panelDesicionAjusteUsuario(false);
        vistaresuelta = false;
    }
    /// <summary>
    /// Shows the arrows' sprite so the user can see what they are moving.
    /// </summary>
    public void situarFlechasAjuste()
    {
        obj_flechas_ajuste_usuario.GetComponentInChildren<SpriteRenderer>().enabled = true;
    }

    /// <summary>
    /// Keeps the adjusted position: by now Update has copied the arrows' pose onto the navigator
    /// and `t_gps_loc`. Coordinate updates stay off, routing starts and the camera glides.
    /// </summary>
    public void ajusteTerminadoTrue()
    {
        ui_ajuste_usuario.SetActive(false);
        ajusteManualUsuario = false;
        obj_flechas_ajuste_usuario.GetComponentInChildren<SpriteRenderer>().enabled = false;

        v3_posicion_inicial = t_gps_loc.localPosition;
        ui_bar_controller.SetActive(true);
        construido = true;
        vistaresuelta = false;
        GetComponent<ObtenerCoordenadasDalveza>().deshabilitar_coordenadas = true;

        Sprite icono_direccion = Resources.Load<Sprite>("UI/ui_ruta/ico_direccion");
        img_icon_alert.sprite = icono_direccion;
        lbl_direccion.text = "              Ruta hacia: <color=#00B4BDFF><b>" + nombre_local + "</b></color>     ";
        
    }

    /// <summary>
    /// Rejects the adjustment: coordinate updates are turned back on, and both the navigator and
    /// `t_gps_loc` return to the spot saved when adjustment began.
    /// </summary>
    public void ajusteTerminadoFalse()
    {
        GetComponent<ObtenerCoordenadasDalveza>().deshabilitar_coordenadas = false;
        ajusteManualUsuario = false;
        obj_flechas_ajuste_usuario.GetComponentInChildren<SpriteRenderer>().enabled = false;

        ui_bar_controller.SetActive(true);
        ui_ajuste_usuario.SetActive(false);
        Debug.Log("posicion inicial " + v3_posicion_inicial);
        // The agent is off during the move so it does not snap back to its old NavMesh position.
        nav_navegante.enabled = false;
        nav_navegante.transform.localPosition = v3_posicion_inicial;
        nav_navegante.enabled = true;
        t_gps_loc.localPosition = v3_posicion_inicial;
        construido = true;
        vistaresuelta = false;
        Sprite icono_direccion = Resources.Load<Sprite>("UI/ui_ruta/ico_direccion");
        img_icon_alert.sprite = icono_direccion;
        lbl_direccion.text = "              Ruta hacia: <color=#00B4BDFF><b>" + nombre_local + "</b></color>     ";
    }

}
