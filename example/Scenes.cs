// The start: the scenes that the code loads, built in code with the objects, components and
// inspector values that the code looks up.
using UnityEngine;

public static partial class Scenes
{
    public static void RegisterAll()
    {
        EngineHost.RegisterScene("Piso1", Piso1);
        EngineHost.RegisterScene("limpia", () => { });
        EngineHost.RegisterScene("Venue100", () => Venue("Venue100", 0, 100));
        EngineHost.RegisterScene("Venue200", () => Venue("Venue200", 1, 200));
        EngineHost.RegisterScene("Venue685", () => Venue("Venue685", 0, 685));
        RegisterTours();
        RegisterExplorers();
        RegisterViews();
        RegisterOthers();
        RegisterDemos();
    }

    /// <summary>A venue's scene from its bundle: RoleScene on "SceneController" with its inspector values and the loader UI it looks up.</summary>
    static void Venue(string scene, int type, int bigSurface)
    {
        GameObject sc = Build.Obj("SceneController");
        RoleScene role = sc.AddComponent<RoleScene>();
        role.type = type;
        role.bigSurface = bigSurface;
        GameObject canvas = Build.Ui("Canvas");
        GameObject loader = Build.Ui("viewLoadScene", canvas);
        Build.Ui("mainLoader", loader).AddComponent<MainLoaderController>();
        Build.Button("btnReload", canvas, "Reintentar");
        Build.Button("btnCancelLoad", loader, "Cancelar");
        foreach (string view in new[] { "view_explorer_single_level", "view_explorer_multi_level", "view_run_single_level", "view_run_multi_level" })
            Build.Ui(view, canvas);
        AddTourObjects(scene, sc, canvas);
        AddExplorerObjects(scene, sc, canvas);
    }

    // The objects that the tours' and the explorers' components look up in a venue scene, added from their own files.
    static partial void AddTourObjects(string scene, GameObject sceneController, GameObject canvas);
    static partial void AddExplorerObjects(string scene, GameObject sceneController, GameObject canvas);

    // Each group of scenes is registered from its own file.
    static partial void RegisterTours();
    static partial void RegisterExplorers();
    static partial void RegisterViews();
    static partial void RegisterOthers();
    static partial void RegisterDemos();

    /// <summary>The first scene: the session hand-over from the host.</summary>
    static void Piso1()
    {
        GameObject sc = Build.Obj("SceneController");
        sc.AddComponent<SceneController>();
        sc.AddComponent<Inicializador>();
        sc.AddComponent<ObtenerCoordenadas>();
        Build.Obj("sceneDataComunication").AddComponent<SceneDataContainer>();
        Build.Obj("coo_usuario");
        GameObject panel = Build.Ui("panel_emergente_tock", Build.Ui("Canvas"));
        Build.Text("lbl_mensage_tock", panel);
        Build.Button("btn_aceptar", panel, "Reintentar");
        Build.Button("btn_cancelar", panel, "Cancelar");
    }
}
