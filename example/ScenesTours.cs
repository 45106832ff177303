// The virtual tours: the venue world shared with the explorers (places, floors, stairs,
// stations, user, navigator, camera) and the tour UI and prefabs that VirtualTourSL, VirtualTourML
// and VirtualTourMiverioSample look up.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Keys are the venue scene names; AddTourObjects builds a world only for these three, from
    /// their latitude, longitude and place ids.
    /// </summary>
    static readonly Dictionary<string, (double lat, double lon, string[] places)> Venues = new Dictionary<string, (double, double, string[])>
    {
        ["Venue100"] = (4.6668, -74.0527, new[] { "1001", "1002", "1003", "1004", "1005", "1006", "1007", "1008", "1009" }),
        ["Venue200"] = (4.6950, -74.0860, new[] { "2001", "2002", "2003", "2004", "2005", "2006" }),
        ["Venue685"] = (4.6760, -74.0480, new[] { "6851", "6852", "6853", "6854", "6855", "6856" }),
    };

    static partial void RegisterTours()
    {
        // The check point prefab is a bare object.
        EngineHost.RegisterResource("prefabs/checkPoint", Prefab("checkPoint"));
        // The place item is a 250 by 100 UI row with Image and Button, a line, name and place
        // texts, and a logo image nested three levels down.
        GameObject item = Prefab("itemSelectionPlace", true, typeof(Image), typeof(Button));
        item.GetComponent<RectTransform>().sizeDelta = new Vector2(250, 100);
        UiWith(item, "lineInterval", typeof(Image));
        GameObject texts = UiWith(item, "textContainer");
        UiWith(texts, "nameSelection", typeof(Text));
        UiWith(texts, "localSelection", typeof(Text));
        UiWith(UiWith(UiWith(item, "imgLogoSelectionContainer"), "imgLogoSelectionBorder"), "imgLogoSelection", typeof(Image));
        EngineHost.RegisterResource("prefabs/userManualPosition/itemSelectionPlace", item);
        // The three sign prefabs share one layout; RegisterExplorers later adds a "cola" sprite to
        // letrero_logo only.
        foreach (string sign in new[] { "letrero_logo", "prefabBannerColor", "letreros_logo_ar" })
        {
            GameObject banner = Prefab(sign);
            GameObject lbl = Build.Obj("lbl", banner);
            lbl.AddComponent<TextMesh>();
            lbl.AddComponent<MeshRenderer>();
            Build.Obj("globo", banner).AddComponent<SpriteRenderer>();
            GameObject logo = Build.Obj("logo_container", banner);
            logo.AddComponent<MeshRenderer>();
            Build.Obj("logo_container_id", logo);
            EngineHost.RegisterResource("prefabs/" + sign, banner);
        }
        // The menu rows for places and for categories both carry a lbl_descript_item text; the
        // category row adds a two-level icon.
        GameObject placeRow = Prefab("item_place_menu", true, typeof(Image), typeof(Button));
        UiWith(placeRow, "lbl_descript_item", typeof(Text));
        EngineHost.RegisterResource("prefabs/item_place_menu", placeRow);
        GameObject category = Prefab("item_category_menu", true, typeof(Image), typeof(Button));
        UiWith(category, "lbl_descript_item", typeof(Text));
        UiWith(UiWith(category, "ico_item", typeof(Image)), "ico_item_category", typeof(Image));
        EngineHost.RegisterResource("prefabs/item_category_menu", category);
        // The level item is 300 wide, the same as the floor picker's container.
        GameObject level = Prefab("itemSelectLevel", true, typeof(Image), typeof(Button));
        level.GetComponent<RectTransform>().sizeDelta = new Vector2(300, 100);
        Build.Text("lblLevel", level);
        EngineHost.RegisterResource("prefabs/itemSelectLevel", level);
    }

    static GameObject Prefab(string name, bool ui = false, params System.Type[] comps)
    {
        // ui picks a RectTransform root. Components are added in the order given, so Image comes
        // before Button.
        GameObject go = ui ? Build.Ui(name) : Build.Obj(name);
        foreach (System.Type t in comps) go.AddComponent(t);
        return go;
    }

    static GameObject UiWith(GameObject parent, string name, params System.Type[] comps)
    {
        // The child is returned so calls can nest, as with the logo container, border and image,
        // where only the innermost object has an Image.
        GameObject go = Build.Ui(name, parent);
        foreach (System.Type t in comps) go.AddComponent(t);
        return go;
    }

    static GameObject ObjAt(string name, Vector3 pos, GameObject parent = null)
    {
        // The position is in world space even under a parent.
        GameObject go = Build.Obj(name, parent);
        go.transform.position = pos;
        return go;
    }

    static partial void AddTourObjects(string scene, GameObject sceneController, GameObject canvas)
    {
        // Only the three scenes in Venues get a world.
        if (!Venues.TryGetValue(scene, out var venue)) return;
        // getXY is passed longitude, then latitude. Its second value becomes x and its first,
        // negated, becomes z, with y 0 as the base for floor heights.
        double[] xy = new Ubicar_Dalveza().getXY(venue.lon, venue.lat);
        Vector3 origin = new Vector3((float)xy[1], 0, (float)-xy[0]);
        // World comes first because Floors, Stations685 and ZoneOf look up the navigator and place
        // objects it makes. The explorers' AddExplorerObjects, which Venue calls after this, looks
        // them up too.
        World(scene, origin, venue.places);
        if (scene == "Venue200") Floors(origin);
        if (scene == "Venue685") Stations685(origin);
        if (scene == "Venue100") ZoneOf("ColZap", "1003");
        // The world is built for every service type, but the tour screens only for type "1". With
        // no session object the ?. yields null and the screens are skipped.
        if (GameObject.Find("sceneDataComunication")?.GetComponent<SceneDataContainer>().sesionServType != "1") return;
        TourUi(scene, canvas);
        // Type "1" gives Venue200 its floor picker here and type "3" gets it in the explorers'
        // Floors, so a scene has at most one picker.
        if (scene == "Venue200") LevelPicker(canvas);
    }

    /// <summary>Three floors 20 units apart: floor objects, height marks with the floor names, level volumes, stairs between them.</summary>
    static void Floors(Vector3 origin)
    {
        GameObject levels = Build.Obj("cnt_levels");
        // Floors 1, 2 and 3 lie at heights 0, 20 and 40 above the origin.
        for (int n = 1; n <= 3; n++)
        {
            Vector3 floor = origin + new Vector3(0, 20 * (n - 1), 0);
            ObjAt("piso" + n, floor);
            // The marker pos_n sits one unit below its floor under cnt_levels and holds a child
            // named for the floor, for example "Piso 2".
            Build.Obj("Piso " + n, ObjAt("pos_" + n, floor - Vector3.up, levels));
            // The level volume, named only by its number, is a 200 by 10 by 200 trigger centred 5
            // units up, so it spans the first 10 units of height above its floor.
            GameObject volume = ObjAt(n.ToString(), floor + new Vector3(0, 5, 0));
            volume.transform.localScale = new Vector3(200, 10, 200);
            volume.AddComponent<BoxCollider>().isTrigger = true;
            volume.AddComponent<MeshRenderer>();
            volume.AddComponent<ColliderDetectLevel>();
            // Stairs stand 30 units along x. Floor 1 has StairUp_1, floor 3 has StairDown_3, and
            // floor 2 has both StairUp_2 and StairDown_2 at the same spot.
            if (n < 3) Stair("StairUp", n, floor + new Vector3(30, 0, 0));
            if (n > 1) Stair("StairDown", n, floor + new Vector3(30, 0, 0));
        }
        foreach (GameObject place in GameObject.FindGameObjectsWithTag("objetivo"))
        {
            // The fourth character of the place id picks the floor. "2004" gives ('4' - '1') / 2 =
            // 1, so it rises 20. 2001 and 2002 stay on floor 1, and 2005 and 2006 go up 40.
            place.transform.position += new Vector3(0, 20 * ((place.name[3] - '1') / 2), 0);
            place.AddComponent<places_info>();
        }
        // Because it is made after the loop, 2001_2 is neither raised nor given a second
        // places_info.
        GameObject second = ObjAt("2001_2", origin + new Vector3(0, 0, 10));
        second.tag = "objetivo";
        second.AddComponent<places_info>();
        GameObject nav = GameObject.Find("nav_navegante");
        // This is a solid collider with a Rigidbody under the navigator, so it can fire the level
        // volumes' triggers.
        GameObject detect = Build.Obj("nav_detect_level", nav);
        detect.AddComponent<BoxCollider>();
        detect.AddComponent<Rigidbody>();
        // The preview camera stands 80 units up and 60 behind the origin.
        ObjAt("cam_preview", origin + new Vector3(0, 80, -60)).AddComponent<Camera>();
    }

    /// <summary>A floor zone round a place (SetColorByArea on its trigger, the tile it tints) and the navigator's detector that enters it.</summary>
    static void ZoneOf(string zone, string place)
    {
        // The place must already exist and be active, as World makes it. For Venue100, "1003" is
        // place index 2, at the origin plus (-5, 0, 8).
        Vector3 at = GameObject.Find(place).transform.position;
        GameObject area = ObjAt(zone, at);
        // The zone is scaled to a 10 by 4 by 10 trigger around the place, with its tile one unit
        // below.
        area.transform.localScale = new Vector3(10, 4, 10);
        area.AddComponent<BoxCollider>().isTrigger = true;
        area.AddComponent<SetColorByArea>();
        ObjAt(zone + "1", at - Vector3.up).AddComponent<MeshRenderer>();
        // Each venue runs at most one of ZoneOf and Floors, so the navigator gets one level
        // detector.
        GameObject detect = Build.Obj("nav_detect_level", GameObject.Find("nav_navegante"));
        detect.AddComponent<BoxCollider>();
        detect.AddComponent<Rigidbody>();
    }

    /// <summary>The 14 shuttle stations of venue 685 along its boulevard, its road and foot areas, and the car and shuttle the navigator shows.</summary>
    static void Stations685(Vector3 origin)
    {
        // These are the same 14 ids as the explorers' Stations, placed 20 apart from x -130 to
        // 130. In type "3" scenes, Buses finds them by name and moves them to its own positions.
        string[] ids = { "fake_zoo", "fake_bolera", "10922", "fake_golf", "fake_kualamana", "fake_zonae", "fake_zonaf", "fake_concha", "10924", "10919", "10921", "10920", "10923", "fake_almirante" };
        for (int i = 0; i < ids.Length; i++) ObjAt(ids[i], origin + new Vector3(-130 + 20 * i, 0, 0));
        // The mesh's areas: the boulevard of the stations is the road ("virtualTour"), the rest is on foot ("level1").
        foreach ((string area, Vector3 size) in new[] { ("virtualTour", new Vector3(300, 1, 4)), ("level1", new Vector3(400, 1, 400)) })
        {
            // The road box, 300 by 1 by 4, covers every station from -150 to 150 on x; the foot
            // area spans 400 by 400.
            GameObject box = ObjAt(area, origin);
            box.transform.localScale = size;
            box.AddComponent<NavMeshArea>().areaName = area;
        }
        GameObject nav = GameObject.Find("nav_navegante");
        // Buses in the explorers' file finds these by name rather than making new ones.
        Build.Obj("userCar", nav);
        Build.Obj("userChiva", nav);
    }

    static void Stair(string tag, int level, Vector3 pos)
    {
        // Stairs are named by tag and level, for example "StairUp_2", with the level kept in
        // StairData.
        GameObject stair = ObjAt(tag + "_" + level, pos);
        stair.tag = tag;
        stair.AddComponent<StairData>().levelStair = level;
    }

    /// <summary>The floor picker that ElegirPiso fills with the floors of cnt_levels.</summary>
    static void LevelPicker(GameObject canvas)
    {
        GameObject picker = Build.Ui("view_select_level", canvas);
        Build.Button("btnSelectLevel", picker, "Seleccionar piso");
        Build.Button("btn_back_select_level", picker, "Salir");
        UiWith(picker, "bg_surface_select_level", typeof(Image));
        Build.Ui("shutter", picker);
        // The level row scrolls only sideways and unclamped, with EventEndDrag on the same object.
        GameObject box = UiWith(picker, "selectLevelContainer", typeof(ScrollRect), typeof(EventEndDrag));
        box.GetComponent<RectTransform>().sizeDelta = new Vector2(300, 100);
        ScrollRect scroll = box.GetComponent<ScrollRect>();
        scroll.vertical = false;
        scroll.movementType = ScrollRect.MovementType.Unrestricted;
        GameObject content = UiWith(box, "levelsContent", typeof(HorizontalLayoutGroup));
        content.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 100);
        // The content starts 300 to the right, one container width, and its HorizontalLayoutGroup
        // lays the items in a row.
        content.transform.localPosition = new Vector3(300, 0, 0);
        scroll.content = content.GetComponent<RectTransform>();
    }

    /// <summary>The venue's world: place objects in a row either side of a corridor, the user, the navigator with its camera rail.</summary>
    static void World(string scene, Vector3 origin, string[] places)
    {
        // Places alternate 8 units either side of the corridor, 10 apart along x: index 0 sits at
        // (-25, 0, 8) and index 1 at (-15, 0, -8).
        for (int i = 0; i < places.Length; i++)
            ObjAt(places[i], origin + new Vector3(-25 + 10 * i, 0, i % 2 == 0 ? 8 : -8)).tag = "objetivo";
        ObjAt("paredes", origin);
        ObjAt("Preload", origin);
        // linerender stays at the world origin, not the venue's.
        ObjAt("linerender", Vector3.zero);
        // The default position is 20 units behind the venue origin.
        ObjAt("ubicacion_default", origin + new Vector3(0, 0, -20));
        ObjAt("t_gps_loc", origin);
        ObjAt("compass_reference", origin);
        ObjAt("scale_for_cam_ini", origin);
        ObjAt("scale_for_cam_run", origin).transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        ObjAt("detectoutuser", origin).AddComponent<DetectOutUser>();
        ObjAt("flecha", origin).AddComponent<NavMeshAgent>();
        // flecha was just made active, so GameObject.Find can reach it to hold the arrows child.
        Build.Obj("arrows", GameObject.Find("flecha")).AddComponent<SpriteRenderer>();
        GameObject nav = ObjAt("nav_navegante", origin);
        nav.AddComponent<NavMeshAgent>();
        Build.Obj("user_nav", nav);
        Build.Obj("DetectPlaceReference", nav).transform.localPosition = new Vector3(0, 0, 15);
        // The three camera rail points rise from 3 up and 4 back to 20 up and 15 back; the main
        // camera starts at the last one.
        Build.Obj("cm_objet_transform", nav).transform.localPosition = new Vector3(0, 3, -4);
        Build.Obj("cm_objet_transform_2", nav).transform.localPosition = new Vector3(0, 10, -10);
        Build.Obj("cm_objet_transform_3", nav).transform.localPosition = new Vector3(0, 20, -15);
        GameObject cam = Build.Obj("cm_camara_principal", nav);
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.transform.localPosition = new Vector3(0, 20, -15);
        // PlanoVisual is a child of the camera, so it moves with it.
        GameObject plano = Build.Obj("PlanoVisual", cam);
        plano.AddComponent<MeshRenderer>();
    }

    /// <summary>The tour screens under the venue kind's run view.</summary>
    static void TourUi(string scene, GameObject canvas)
    {
        // Venue made both run views, so Find gets the multi-level one for Venue200 and the
        // single-level one otherwise.
        GameObject root = GameObject.Find(scene == "Venue200" ? "view_run_multi_level" : "view_run_single_level");
        GameObject adjust = Build.Ui("ui_ajuste_us", root);
        IconButton("btn_back_ajuste_us", "ico_back_ajuste_us", adjust);
        Build.Text("lbl_piso_actual", adjust);
        Build.Button("btnSerchPlace", adjust, "Buscar");
        Build.Field("inputUserSerchPlace", adjust);
        Build.Button("btnCleanInputSerch", adjust, "Borrar");
        GameObject bar = Build.Ui("selectionBar", adjust);
        GameObject side = UiWith(bar, "sideList", typeof(ScrollRect));
        side.GetComponent<RectTransform>().sizeDelta = new Vector2(1000, 200);
        GameObject sideContent = UiWith(side, "dinamicPanelSelectionPlace", typeof(HorizontalLayoutGroup));
        RectTransform row = sideContent.GetComponent<RectTransform>();
        // The row is anchored and pivoted at the left middle, so it grows rightward from the
        // list's left edge.
        row.anchorMin = row.anchorMax = row.pivot = new Vector2(0, 0.5f);
        row.anchoredPosition = Vector2.zero;
        side.GetComponent<ScrollRect>().content = row;
        GameObject floating = Build.Ui("flotatingPanelUserAdjust", adjust);
        // Venue685 swaps acceptPosition, refusePosition and pin for btnUseNav, btnIUseCar and
        // btnUseChiva. It also leaves out the audio button, the XR button and the speech panel.
        bool modes = scene == "Venue685";
        if (!modes)
        {
            Build.Button("acceptPosition", floating, "Aceptar");
            Build.Button("refusePosition", floating, "Hablar");
            Build.Ui("pin", floating);
        }
        else
        {
            Build.Button("btnUseNav", floating, "Caminar");
            Build.Button("btnIUseCar", floating, "Carro");
            Build.Button("btnUseChiva", floating, "Chiva");
            UiWith(floating, "icoFlotatingUserAccept", typeof(Image));
            UiWith(floating, "icoFlotatingUserInfo", typeof(Image));
        }

        GameObject search = Build.Ui("viewSerchPlace", root);
        Build.Button("btnCloseVIewSerchPlace", search, "Cerrar");
        GameObject scroll = UiWith(search, "searchList", typeof(ScrollRect));
        scroll.GetComponent<RectTransform>().sizeDelta = new Vector2(1000, 1500);
        GameObject content = UiWith(scroll, "dinamicPanelSerchPlaces", typeof(VerticalLayoutGroup));
        scroll.GetComponent<ScrollRect>().content = content.GetComponent<RectTransform>();

        GameObject run = Build.Ui("ui_run", root);
        GameObject header = Build.Ui("ui_run_header", run);
        IconButton("btn_back_run", "ico_back_run", header);
        Build.Text("lbl_direccion", header);
        // Only the multi-level venue shows the current floor in the run header.
        if (scene == "Venue200") Build.Text("lbl_piso_actual_run", header);
        IconButton("btn_menu", "ico_menu", header);
        if (!modes) IconButton("btn_enable_disable_audio", "ico_audio", header);
        GameObject controls = Build.Ui("ui_run_bar_controller", run);
        GameObject pause = IconButton("btn_pause_play", "ico_pause_play", controls);
        // IconButton returns the button object, so the pause label goes under it.
        Build.Text("lbl_pause_play", pause);
        Build.Button("btn_reiniciar", controls, "Reiniciar");
        if (!modes) IconButton("btn_run_xr", "ico_run_xr", controls);
        // Border icons 1, 2, 5 and 6 and the destination icon sit in the control bar.
        foreach (string n in new[] { "ico_border_rect_1", "ico_border_rect_2", "ico_border_rect_5", "ico_border_rect_6", "ico_destino" }) UiWith(controls, n, typeof(Image));

        GameObject menu = Build.Ui("ui_menu", root);
        IconButton("btn_back_to_scene", "ico_back_to_scene", menu);
        UiWith(menu, "bg_surface_menu", typeof(Image));
        UiWith(menu, "grid_option_category", typeof(GridLayoutGroup));
        Build.Ui("loaderListMenu", menu);

        GameObject list = Build.Ui("ui_menu_list", root);
        IconButton("btn_back_menu", "ico_back_menu", list);
        Build.Text("lbl_descript_cat_menu", list);
        UiWith(list, "ico_estable_list", typeof(Image));
        GameObject listView = UiWith(list, "placeList", typeof(ScrollRect));
        listView.GetComponent<RectTransform>().sizeDelta = new Vector2(1000, 1500);
        GameObject rows = UiWith(listView, "list_place_category", typeof(VerticalLayoutGroup));
        listView.GetComponent<ScrollRect>().content = rows.GetComponent<RectTransform>();
        Build.Ui("headItemPlcaeCategory", rows);
        GameObject error = Build.Ui("errorListPanel", list);
        UiWith(error, "imgListCategoryErrorType", typeof(Image));
        Build.Text("lblListCategoryErrorType", error);
        Build.Text("lblPullToRefresh", list, "Suelta para refrescar");
        Build.Ui("loaderListMenuItem", list);

        if (!modes)
        {
            GameObject speech = Build.Ui("speechPanel", root);
            Build.Button("closeSpeechPanel", speech, "Cerrar");
            IconButton("speech", "imageMic", speech);
            Build.Text("textMic", speech);
        }
        Build.Ui("blurEffect", root);
        // The tour's view_error is under the run view. The explorers make theirs under the canvas
        // only for type "3", so a scene has one.
        GameObject err = Build.Ui("view_error", root);
        Build.Text("lblError", err, "Lugar no encontrado en esta escena");
        Build.Button("bnt_back_for_error", err, "Volver");
    }

    static GameObject IconButton(string name, string icon, GameObject parent)
    {
        // The button has no label, and its icon is an Image child named by icon.
        Button button = Build.Button(name, parent);
        UiWith(button.gameObject, icon, typeof(Image));
        return button.gameObject;
    }
}
