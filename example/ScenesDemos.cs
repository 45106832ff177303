// The start: the level picker and its four levels, the shoe-stand demo and the scene of the small scripts.
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
    static partial void RegisterDemos()
    {
        EngineHost.RegisterScene("LevelPicker", LevelPicker);
        // The four levels register empty builders, so their builders add no objects.
        for (int i = 1; i <= 4; i++) EngineHost.RegisterScene("Level" + i, () => { });
        EngineHost.RegisterScene("ShoeDemo", ShoeDemo);
        EngineHost.RegisterScene("Explorar3D", ShoeEntry);
        EngineHost.RegisterScene("Scripts", SmallScripts);
    }

    static void LevelPicker()
    {
        GameObject canvas = Build.Ui("Canvas");
        // The picker's fields l1 to l4 hold its four level buttons.
        LoadFromServer picker = Build.Obj("LoadFromServer").AddComponent<LoadFromServer>();
        picker.l1 = Build.Button("btnLevel1", canvas, "Nivel 1");
        picker.l2 = Build.Button("btnLevel2", canvas, "Nivel 2");
        picker.l3 = Build.Button("btnLevel3", canvas, "Nivel 3");
        picker.l4 = Build.Button("btnLevel4", canvas, "Nivel 4");
    }

    /// <summary>
    /// The camera is tagged "MainCamera", so lookups by that tag, such as Camera.main, find it. Its
    /// world position is set after parenting, so under a parent it still lands at the given point.
    /// </summary>
    static GameObject MainCamera(string name, Vector3 at, GameObject parent = null)
    {
        GameObject cam = Build.Obj(name, parent);
        cam.transform.position = at;
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        return cam;
    }

    static void Box(string name, Vector3 at, float size)
    {
        GameObject box = Build.Obj(name);
        box.transform.position = at;
        // The collider is a cube with the given edge length, centred on the object.
        box.AddComponent<BoxCollider>().size = Vector3.one * size;
    }

    /// <summary>Explore camera on the visitor facing the stand; description camera facing the shoe with AR below the centre; AR camera with the shoe model and the camera feed quad.</summary>
    static void ShoeDemo()
    {
        GameObject user = Build.Obj("User");
        user.transform.position = new Vector3(0, 1.6f, 0);
        FingerMoveCamera demo = Build.Obj("FingerMoveCamera").AddComponent<FingerMoveCamera>();
        demo.User = user;
        // The explore camera is a child of the visitor at its position, so it moves with the user.
        // The description and AR cameras stand 20 and 40 units further along z, and the AR shoe is
        // 2 units in front of the AR camera.
        demo.Camara = MainCamera("camara_explorar", user.transform.position, user).GetComponent<Camera>();
        demo.camara_explorar = demo.Camara.gameObject;
        demo.camara_descripcion = MainCamera("camara_descripcion", new Vector3(0, 1.6f, 20));
        demo.camara_ar = MainCamera("camara_ar", new Vector3(0, 1.6f, 40));
        demo.ar_shoe = Build.Obj("ar_shoe");
        demo.ar_shoe.transform.position = new Vector3(0, 1.6f, 42);
        demo.luz_obj = Build.Obj("luz");
        // The stand is 5 units ahead of the visitor. The shoe is 3 units ahead of the description
        // camera and 1 unit below it (0.6 against 1.6).
        Box("stand_zapatos", new Vector3(0, 1.6f, 5), 2);
        Box("zapato_con_ar", new Vector3(0, 0.6f, 23), 0.5f);
        Build.Obj("video_ar").AddComponent<VideoTextureExplorer>().WebMat = new Material((Shader)null);
        demo.btn_back = Build.Button("btn_back", Build.Ui("Canvas"), "Atrás");
    }

    /// <summary>The entry screen of the shoe: back to the host, the shoe under the camera.</summary>
    static void ShoeEntry()
    {
        // The camera at the origin faces along z, with the shoe 5 units ahead.
        MainCamera("camara", Vector3.zero);
        Box("zapato", new Vector3(0, 0, 5), 2);
        Explorar3D entry = Build.Obj("Explorar3D").AddComponent<Explorar3D>();
        entry.buscador = true;
        entry.btn_back = Build.Button("btn_back", Build.Ui("Canvas"), "Atrás");
    }

    static void SmallScripts()
    {
        Build.Obj("compass").AddComponent<CompassTest>().row = Build.Obj("arrow").transform;

        GameObject nav = Build.Obj("user_nav");
        nav.transform.position = new Vector3(3, 0, 4);
        testing snap = Build.Obj("testing").AddComponent<testing>();
        snap.userNav = nav.AddComponent<NavMeshAgent>();
        snap.ySample = Build.Obj("y_sample").transform;
        snap.ySample.position = new Vector3(0, 2.5f, 0);

        Build.Obj("touch_events").AddComponent<TouchEvents>().camara = MainCamera("camara", Vector3.zero).GetComponent<Camera>();

        GameObject canvas = Build.Ui("Canvas");
        GameObject scroll = Build.Ui("scroll", canvas);
        ((RectTransform)scroll.transform).sizeDelta = new Vector2(600, 800);
        scroll.AddComponent<ScrollSnapRect>();
        ScrollRect rect = scroll.GetComponent<ScrollRect>();
        rect.movementType = ScrollRect.MovementType.Unrestricted;
        // With horizontal off and unrestricted movement, the list scrolls only vertically and is
        // not clamped at its ends.
        rect.horizontal = false;
        GameObject content = Build.Ui("content", scroll);
        rect.content = (RectTransform)content.transform;
        // Five labelled items, item0 to item4, fill the content.
        for (int i = 0; i < 5; i++) Build.Text("item" + i, content, "Item " + i);

        GameObject place = Build.Obj("make_place");
        place.AddComponent<Ubicar_Dalveza>();
        MakePlace mp = place.AddComponent<MakePlace>();
        (mp.lonIzSup, mp.latIzSup, mp.lonIzInf, mp.latIzInf) = (-74.051, 4.651, -74.051, 4.649);
        (mp.lonDerSup, mp.latDerSup, mp.lonDerInf, mp.latDerInf) = (-74.049, 4.651, -74.049, 4.649);
        (mp.lonUs, mp.latUs) = (-74.05, 4.65);
        (mp.t_IzSup, mp.t_IzInf, mp.t_DerSup, mp.t_DerInf, mp.t_Us) = (Build.Obj("t_IzSup"), Build.Obj("t_IzInf"), Build.Obj("t_DerSup"), Build.Obj("t_DerInf"), Build.Obj("t_Us"));

        GameObject data = Build.Obj("navmesh_data");
        data.AddComponent<NavMeshDataArea>().navMeshData = new NavMeshData { name = "Scripts" };

        // The background image sits under the same canvas as the scroll list.
        Build.Obj("camara_fondo").AddComponent<CamaraDeFOndo>().img_text = Build.Ui("img_fondo", canvas).AddComponent<RawImage>();
    }

    /// <summary>A finger dragging a UI object by a distance: its drag handlers get begin, drag and end.</summary>
    public static void UiDrag(GameObject go, Vector2 delta)
    {
        // One event carries the whole delta through begin, drag and end, as a single drag step.
        // Its event system is null, and only handlers on the object itself are called, not those
        // on its children.
        var eventData = new PointerEventData(null) { delta = delta };
        foreach (var h in go.GetComponents<IBeginDragHandler>()) h.OnBeginDrag(eventData);
        foreach (var h in go.GetComponents<IDragHandler>()) h.OnDrag(eventData);
        foreach (var h in go.GetComponents<IEndDragHandler>()) h.OnEndDrag(eventData);
    }
}
