// The start: the map ride scene (TransmilenioController on the Online Maps stand-in) and the
// hand-placed route scene of venue 300 (cysaVelManager).
using UnityEngine;
using UnityEngine.UI;
using InfinityCode.OnlineMapsExamples;

public static partial class Scenes
{
    static partial void RegisterOthers()
    {
        EngineHost.RegisterScene("MapRide", MapRide);
        EngineHost.RegisterScene("Venue300", Venue300);
        // The sign prefab under "prefabs/letreros" holds a text label with its renderer, the
        // "globo" and "cola" sprites, a logo holder with its id child, and TooltipData on the
        // root.
        GameObject sign = Build.Obj("letreros");
        GameObject lbl = Build.Obj("lbl", sign);
        lbl.AddComponent<TextMesh>();
        lbl.AddComponent<MeshRenderer>();
        Build.Obj("globo", sign).AddComponent<SpriteRenderer>();
        Build.Obj("cola", sign).AddComponent<SpriteRenderer>();
        GameObject logo = Build.Obj("logo_container", sign);
        logo.AddComponent<MeshRenderer>();
        Build.Obj("logo_container_id", logo);
        sign.AddComponent<TooltipData>();
        EngineHost.RegisterResource("prefabs/letreros", sign);
    }

    /// <summary>The session object the start would have left, when the scene is opened first.</summary>
    static void SessionData()
    {
        // When an earlier scene such as Piso1 already left the session object, that object is
        // kept. Only a scene opened first reads the values from the host's settings.
        if (GameObject.Find("sceneDataComunication") != null) return;
        SceneDataContainer data = Build.Obj("sceneDataComunication").AddComponent<SceneDataContainer>();
        // A missing setting gives null rather than throwing.
        string Setting(string key) => NativeHost.Settings.TryGetValue(key, out string v) ? v : null;
        data.sesionServType = Setting("type_serv");
        data.sesion_uid = Setting("u_id");
        data.sesion_token = Setting("token");
        data.sesion_big_surface_id = Setting("big_surface_id");
        data.local_objetivo_dalveza = Setting("place_id");
        data.sensorCompass = Setting("check_sensor_compass");
        data.sensorGyro = Setting("check_sensor_gyro");
        data.urlEstructure = "http://content-host.example/bundles/";
        // Original coordinates come from the location's last data at build time: the fix
        // Program.Start set, or the one from a later gps command.
        data.coordenadasOriginales = new Coordinate { latitude = Input.location.lastData.latitude, longitude = Input.location.lastData.longitude };
    }

    /// <summary>Map ride: the map with its 3D control, the ride's prefabs, time-left label and buttons.</summary>
    static void MapRide()
    {
        SessionData();
        GameObject map = Build.Obj("Mapa");
        map.AddComponent<OnlineMaps>();
        map.AddComponent<OnlineMapsControlBase3D>();
        map.AddComponent<OnlineMapsLocationService>();
        GameObject station = Build.Obj("prefab_est");
        Build.Obj("lbl_estation_name", station).AddComponent<TextMesh>();
        Build.Obj("lbl_info_tm").AddComponent<TextMesh>();
        GameObject canvas = Build.Ui("Canvas");
        // The controller's prefab, camera, map and button fields are all set right after it is
        // added.
        TransmilenioController ride = Build.Obj("TransmilenioController").AddComponent<TransmilenioController>();
        ride.prefab = Build.Obj("prefab");
        ride.prefab_est = station;
        ride.prefab_us = Build.Obj("prefab_us");
        ride.prefab_building = Build.Obj("prefab_building");
        ride.CamaraT = Build.Obj("CamaraT").AddComponent<Camera>();
        ride.Mapa = map;
        ride.btn_cam = Build.Button("btn_cam", canvas, "Centrar");
        ride.btn_back = Build.Button("btn_back", canvas, "Atrás");
        ride.btn_abordar = Build.Button("btn_abordar", canvas, "Abordar");
    }

    /// <summary>Where venue 300 (lat 4.628, lon -74.065) falls in the reduced UTM scene coordinates of Ubicar_Dalveza.</summary>
    static readonly Vector3 Origin300 = new Vector3(1617.92f, 0, -3713.79f);

    static GameObject At(string name, Vector3 offset, GameObject parent = null)
    {
        // The offset is measured from Origin300 in world space, even under a parent; for example
        // "3002" at (20, 0, 30) lands at (1637.92, 0, -3683.79).
        GameObject go = Build.Obj(name, parent);
        go.transform.position = Origin300 + offset;
        return go;
    }

    /// <summary>
    /// The collider is returned so a caller can add a component to its object in the same
    /// expression.
    /// </summary>
    static BoxCollider Box(GameObject go, Vector3 size, bool trigger)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
        return box;
    }

    /// <summary>Venue 300, placed by hand (opened by the start from its bundle): the route manager on
    /// "SceneController" beside the venue scenes' RoleScene, here switched off (its Start would add a
    /// tour), with the world, zone tiles and route UI.</summary>
    static void Venue300()
    {
        GameObject sc = Build.Obj("SceneController");
        sc.AddComponent<Ubicar_Dalveza>();
        sc.AddComponent<ObtenerCoordenadasDalveza>();
        sc.AddComponent<cysaVelManager>();
        RoleScene role = sc.AddComponent<RoleScene>();
        // bigSurface 300 stays on the disabled RoleScene for others to read.
        role.enabled = false;
        role.bigSurface = 300;
        GameObject places = Build.Obj("locales");
        // Four places are tagged "objetivo", each with a solid 4-unit box; for example "3003" sits
        // at the origin plus (-20, 0, -30).
        foreach (var (id, x, z) in new[] { ("3001", -10f, 10f), ("3002", 20f, 30f), ("3003", -20f, -30f), ("3004", 25f, 10f) })
        {
            GameObject place = At(id, new Vector3(x, 0, z), places);
            place.tag = "objetivo";
            Box(place, new Vector3(4, 4, 4), false);
        }
        At("ubicacion_default", Vector3.zero);
        // DetectOutUser sits on a 100 by 20 by 100 trigger centred on the origin, so it reaches 50
        // units each way on x and z.
        Box(At("detectoutuser", Vector3.zero), new Vector3(100, 20, 100), true).gameObject.AddComponent<DetectOutUser>();
        GameObject gps = At("t_gps_loc", Vector3.zero);
        Box(gps, Vector3.one, false);
        // The GPS marker gets a solid box and a Rigidbody, because Unity needs a Rigidbody on one
        // of the two colliders for trigger messages.
        gps.AddComponent<Rigidbody>();
        GameObject arrows = At("flecha", Vector3.zero);
        arrows.AddComponent<UnityEngine.AI.NavMeshAgent>();
        // The arrow sprite starts hidden.
        Build.Obj("flecha_img", arrows).AddComponent<SpriteRenderer>().enabled = false;
        GameObject nav = At("nav_navegante", Vector3.zero);
        nav.AddComponent<UnityEngine.AI.NavMeshAgent>();
        nav.AddComponent<radioDetectDalveza>();
        // A trigger sphere of radius 12 surrounds the navigator for radioDetectDalveza.
        SphereCollider radius = nav.AddComponent<SphereCollider>();
        radius.radius = 12;
        radius.isTrigger = true;
        // The level detector is a solid unit box with a Rigidbody, so it can fire the zone
        // triggers as the navigator moves.
        GameObject detect = Build.Obj("nav_detect_level", nav);
        Box(detect, Vector3.one, false);
        detect.AddComponent<Rigidbody>();
        // This camera rail point is 3 up and 4 behind. The main camera starts higher, at 20 up and
        // 15 behind.
        Build.Obj("cm_objet_transform", nav).transform.localPosition = new Vector3(0, 3, -4);
        GameObject cam = Build.Obj("cm_camara_principal", nav);
        cam.AddComponent<Camera>();
        cam.tag = "MainCamera";
        cam.transform.localPosition = new Vector3(0, 20, -15);
        Build.Obj("linerender");
        foreach (var (zone, x, z) in new[] { ("ColNeu", 0f, 0f), ("ColInt", 20f, 15f), ("ColJar", -20f, -15f) })
        {
            // Each zone is an 8 by 4 by 8 trigger with SetColorByArea, plus a tile named with the
            // zone and "1" one unit below. For example, "ColInt" is at (20, 0, 15) and "ColInt1"
            // at (20, -1, 15) from the origin.
            Box(At(zone, new Vector3(x, 0, z)), new Vector3(8, 4, 8), true).gameObject.AddComponent<SetColorByArea>();
            At(zone + "1", new Vector3(x, -1, z)).AddComponent<MeshRenderer>();
        }
        // The turn-left guide is a 4-unit trigger holding TalkGUIE.
        Box(At("TURN_LEFT_GUIE", new Vector3(20, 0, 22)), new Vector3(4, 4, 4), true).gameObject.AddComponent<TalkGUIE>();
        RouteUi();
    }

    /// <summary>The route screens cysaVelManager looks up.</summary>
    static void RouteUi()
    {
        // All route screens sit under a new canvas. Buttons made without a label get no Text
        // child, and each icon is a separate Image sibling.
        GameObject canvas = Build.Ui("Canvas");
        GameObject bar = Build.Ui("bar_notificaciones", canvas);
        bar.AddComponent<Image>();
        Build.Ui("LOGO_RUTA", bar).AddComponent<Image>();
        Build.Ui("img_icon_alert", bar).AddComponent<Image>();
        Build.Text("lbl_destino", bar);
        // Here "back" is the button and "btn_back" is only an image beside it.
        Build.Button("back", bar);
        Build.Ui("btn_back", bar).AddComponent<Image>();
        Build.Button("btn_brujula", canvas);
        Build.Ui("ico_manecilla", canvas).AddComponent<Image>();
        GameObject controls = Build.Ui("bar_controles", canvas);
        controls.AddComponent<Image>();
        Build.Button("btn_play_pause", controls);
        Build.Ui("btn_play_pause_img", controls).AddComponent<Image>();
        Build.Button("btn_replay", controls);
        Build.Ui("btn_replay_img", controls).AddComponent<Image>();
        GameObject panel = Build.Ui("panel_ajuste_usuario", canvas);
        panel.AddComponent<Image>();
        Build.Ui("contenedor_img", panel).AddComponent<Image>();
        Build.Button("btn_aceptar_ajuste", panel, "Ajustar");
        Build.Ui("btn_aceptar_ajuste_img", panel).AddComponent<Image>();
        Build.Button("btn_cancelar_ajuste", panel, "Omitir");
        Build.Ui("btn_cancelar_ajuste_img", panel).AddComponent<Image>();
        // The user adjustment view has its own accept and cancel buttons, named apart from the
        // panel's (btn_acepta_ajuste against btn_aceptar_ajuste).
        GameObject adjust = Build.Ui("ajusteUsuario", canvas);
        Build.Ui("ico_mover", adjust).AddComponent<Image>();
        Build.Button("btn_acepta_ajuste", adjust, "Aceptar");
        Build.Ui("btn_ajuste_img_aceptar", adjust).AddComponent<Image>();
        Build.Button("btn_cancel_ajuste", adjust, "Cancelar");
        Build.Ui("btn_ajuste_img_cancelar", adjust).AddComponent<Image>();
    }
}
