// The 3D explorers, service type 3: on the venue world of the tours, the explorer screens,
// the AR, 360 and other-venue links, the stations and buses that Explorer3DSingleLevel,
// Explorer3DMultiLevel (with the tours' floor picker) and ExplorerSingleLevelMiverio look up.
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>The 14 stations of venue 685 in route order, 88 units apart on the buses' road.</summary>
    static readonly string[] Stations =
    {
        "fake_zoo", "Estación Zoológico", "fake_bolera", "Estación Bolera", "10922", "Estación Plaza", "fake_golf", "Estación de Golf",
        "fake_kualamana", "Estación Kualamaná", "fake_zonae", "Estación Zona E", "fake_zonaf", "Estación Zona F",
        "fake_concha", "Estación Concha Acústica", "10924", "Estación Lago", "10919", "Estación Mirador",
        "10921", "Estación Muelle", "10920", "Estación Bosque", "10923", "Estación Puente", "fake_almirante", "Estación Almirante",
    };

    static partial void RegisterExplorers()
    {
        // RegisterAll runs RegisterTours first, so the sign prefab exists here. The Find check
        // adds its "cola" sprite child only once.
        GameObject sign = Resources.Load<GameObject>("prefabs/letrero_logo");
        if (sign != null && sign.transform.Find("cola") == null) Build.Obj("cola", sign).AddComponent<SpriteRenderer>();
        // The bus prefab has a NavMeshAgent and a banner with the next and last station labels.
        GameObject bus = Build.Obj("chivaNav");
        bus.AddComponent<NavMeshAgent>();
        GameObject banner = Build.Obj("prefabBannerColor", bus);
        Build.Obj("myNextStation", banner).AddComponent<TextMesh>();
        Build.Obj("myLastStation", banner).AddComponent<TextMesh>();
        EngineHost.RegisterResource("prefabs/chivaNav", bus);
    }

    static partial void AddExplorerObjects(string scene, GameObject sceneController, GameObject canvas)
    {
        // Explorer objects are added only for service type "3". With no session object the ?.
        // yields null and the method returns.
        if (GameObject.Find("sceneDataComunication")?.GetComponent<SceneDataContainer>().sesionServType != "3") return;
        // Venue200 is the only multi-level venue; it gets the floor picker and returns before the
        // links are made.
        bool multi = scene == "Venue200";
        GameObject view = GameObject.Find(multi ? "view_explorer_multi_level" : "view_explorer_single_level");
        Build.Text("lblBigSurfaceName", view);
        Build.Ui("ico_back_run", Build.Button("btn_back_explorer", view, "Salir").gameObject).AddComponent<Image>();
        Build.Text("lblError", Build.Ui("view_error", canvas), "Este lugar no tiene locales para explorar");
        // The navigator and camera come from the tours' World, which AddTourObjects runs before
        // this for every venue scene.
        GameObject nav = GameObject.Find("nav_navegante");
        GameObject cam = GameObject.Find("cm_camara_principal");
        if (multi)
        {
            Floors(nav, view, canvas);
            return;
        }
        // Dropping the five letters of "Venue" leaves the venue number; for example "Venue685"
        // gives "685" for the 360 image.
        string id = scene.Substring(5);
        // Offsets are turned by the camera's rotation. The AR link therefore starts 5 units to the
        // camera's left and 30 ahead, and the 360 link 5 units to its right.
        Link("link_ar", cam, new Vector3(-5, 0, 30), "place_link_ar", 0, null, null);
        Link("link_360", cam, new Vector3(5, 0, 30), "place_link_ar", 1, "http://media.example/ws/images/gs_flats/" + id + "_360.jpg", null);
        if (scene == "Venue100") Link("link_venue_200", cam, new Vector3(0, -6, 30), "subBigSurfaceLink", 0, null, "200");
        if (scene == "Venue685") Buses(nav, view);
    }

    /// <summary>A tappable link in front of the camera as the scene starts.</summary>
    static void Link(string name, GameObject cam, Vector3 offset, string tag, int type, string url, string company)
    {
        GameObject go = Build.Obj(name);
        go.transform.position = cam.transform.position + cam.transform.rotation * offset;
        go.transform.localScale = new Vector3(3, 3, 3);
        go.AddComponent<BoxCollider>();
        go.tag = tag;
        dataLinkexplorar link = go.AddComponent<dataLinkexplorar>();
        link.type = type;
        link.url_360 = url;
        link.idCompanyLink = company;
    }

    /// <summary>An object of the venue world by name, active or not, made where it is missing.</summary>
    static GameObject Shared(string name, GameObject parent = null)
    {
        // Active objects are found anywhere by name. Inactive ones are found only by searching
        // under parent. With no parent, a missing or inactive object is made anew at the top
        // level.
        GameObject go = GameObject.Find(name);
        Transform child = go == null && parent != null ? Deep(parent.transform, name) : null;
        return go ?? child?.gameObject ?? Build.Obj(name, parent);
    }

    static Transform Deep(Transform t, string name)
    {
        // The search is depth-first in child order: a child's own name is checked before its
        // subtree, and the first match wins.
        foreach (Transform c in t)
            if ((c.name == name ? c : Deep(c, name)) is Transform found) return found;
        return null;
    }

    static void Buses(GameObject nav, GameObject view)
    {
        // Stations holds id and name pairs, so i steps by 2 and x grows 88 per station; the third
        // station, i = 4, lands at 3568.7 + 176 = 3744.7. A station already holding places_info is
        // skipped, so a repeat call does not move it again.
        for (int i = 0; i < Stations.Length; i += 2)
        {
            GameObject station = Shared(Stations[i]);
            if (station.GetComponent<places_info>() != null) continue;
            station.transform.position = new Vector3(3568.7f + 44 * i, 0.5f, -755.5f);
            station.AddComponent<places_info>().nameTarget = Stations[i + 1];
        }
        // The car and bus under the navigator are made active, whether they were found or made
        // here.
        Shared("userCar", nav).SetActive(true);
        Shared("userChiva", nav).SetActive(true);
        for (int i = 1; i <= 4; i++)
        {
            // Four bus buttons are made, each with a name text and an empty place text.
            GameObject button = Build.Button("selectChiva" + i, view).gameObject;
            GameObject texts = Build.Ui("textContainer", button);
            Build.Text("nameSelection", texts, "Chiva " + i);
            Build.Text("localSelection", texts);
        }
        Build.Button("btnUnchained", view, "Bajar de la chiva");
    }

    /// <summary>The floor picker of the multi-level tour, and the level label.</summary>
    static void Floors(GameObject nav, GameObject view, GameObject canvas)
    {
        Build.Text("lblCurrentLevel", view);
        // This is the one-argument LevelPicker from the tours' file, not the demo scene builder of
        // the same name.
        LevelPicker(canvas);
        nav.AddComponent<RadioDetectMultiNivel>();
    }
}
