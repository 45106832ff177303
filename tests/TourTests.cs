/*
 * These tests run whole guided tours in venues 100, 200 and 685, after a GPS start is fed through
 * the harness. They cover positioning the arrow by drag, search or the paged side list, and
 * accepting the position. The walker then runs to the target while spoken lines are captured from
 * the printed output. They also check run controls, the category menu under lost connectivity,
 * floor changes, car and shuttle travel, queued tours and the on-disk logo cache. Most tests start
 * with StartTour and finish by asserting that the engine logged no exceptions.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TourTests
{
    /// <summary>
    /// In Unity, a destroyed or missing object converts to false, which is why several asserts pass
    /// Find's result straight to Assert.False or Assert.True.
    /// </summary>
    static GameObject Find(string name) => GameObject.Find(name);
    /// <summary>
    /// Each click is followed by one engine step, so the handler's effects are visible to the next
    /// line.
    /// </summary>
    static void Click(string name) { Find(name).GetComponent<Button>().onClick.Invoke(); EngineHost.Step(); }
    static float Dist(string a, string b) => Vector3.Distance(Find(a).transform.position, Find(b).transform.position);

    /// <summary>Degrees the camera turns about the vertical while the compass heading goes from 0 to 90 (gyro at rest);
    /// the walker that holds the camera may turn a few degrees toward its path in the same frame.</summary>
    static float CameraTurnByCompass()
    {
        Transform cam = Find("cm_camara_principal").transform;
        Input.compass.magneticHeading = 0;
        // Three seconds at each heading let the camera settle before it is sampled. Callers accept
        // 80 to 100 degrees for this 90-degree change.
        EngineHost.RunSeconds(3);
        Vector3 before = cam.rotation * Vector3.up;
        Input.compass.magneticHeading = 90;
        EngineHost.RunSeconds(3);
        return Vector3.Angle(before, cam.rotation * Vector3.up);
    }

    static void StartTour(string venue, string place, double lat, double lon, System.Action before = null)
    {
        // Coordinates are formatted with the invariant culture, so the harness always receives a
        // dot as the decimal separator, whatever the current culture is.
        Harness.Start("type_serv", "1", "big_surface_id", venue, "place_id", place, "lat", lat.ToString(System.Globalization.CultureInfo.InvariantCulture), "lon", lon.ToString(System.Globalization.CultureInfo.InvariantCulture));
        // The optional callback runs after Start but before the venue loads. The cache test uses
        // it to reset the data folder.
        before?.Invoke();
        Assert.True(Harness.RunUntil(() => Harness.Scene == "Venue" + venue));
        // Waiting three seconds after the scene opens gives the venue time to finish its setup
        // before the test touches the UI.
        EngineHost.RunSeconds(3);
    }

    [Fact]
    public void SingleLevelTourAdjustsSearchesAndWalksToThePlace()
    {
        StartTour("100", "1003", 4.6668, -74.0527);
        Vector3 before = Find("flecha").transform.position;
        // A vertical touch drag of 300 pixels over ten steps must move the position arrow.
        Touches.Drag(new Vector2(500, 1000), new Vector2(500, 700), 10);
        Assert.NotEqual(before, Find("flecha").transform.position);

        // Typing "tecno" and picking the first result moves the arrow onto place 1005 and closes
        // the search view.
        Find("inputUserSerchPlace").GetComponent<InputField>().text = "tecno";
        Click("dinamicPanelSerchPlaces/itemSelectionPlace");
        Assert.True(Dist("flecha", "1005") < 0.1f);
        Assert.False(Find("viewSerchPlace"));

        string said = Harness.Printed(() =>
        {
            Click("acceptPosition");
            // The walker counts as arrived within 0.6 units of the target, and the second argument
            // gives it a longer limit to get there.
            Assert.True(Harness.RunUntil(() => Dist("nav_navegante", "1003") < 0.6f, 60));
            EngineHost.RunSeconds(1);
        });
        // The run must speak the distance, the zone it passes and the arrival, and then show the
        // target's name in the direction label.
        Assert.Contains("[speech] Tu destino está a", said);
        Assert.Contains("[speech] Estás en la zona de zapatos", said);
        Assert.Contains("[speech] Has llegado a tu destino", said);
        Assert.Equal("Zapatos Candelaria Norte", Find("lbl_direccion").GetComponent<Text>().text);
        Assert.NotNull(Find("linerender").GetComponent<LineRenderer>());
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void SideListPagesByPullAndItsSecondPageMovesTheStart()
    {
        StartTour("100", "1003", 4.6668, -74.0527);
        // A venue of 13 places: pages of 6, 6 and 1.
        var places = Find("sceneDataComunication").GetComponent<SceneDataContainer>().dataBigSurface["100"].placesOfThisBigSurface;
        // Four extra places are added to the nine the venue already has, which makes the 13 the
        // comment counts.
        for (int i = 0; i < 4; i++)
            places.Add(new Locales { datos_lugar = new data_place { place_id = "111" + i, place_name_id = "Local 11" + i }, datos_sucursal = new companysubsidiary { companysubsidiary_name = "Kiosco " + i } });
        Transform list = Find("dinamicPanelSelectionPlace").transform;
        Assert.Equal(6, list.childCount);
        // A search typed and closed leaves the next pages to the side list.
        Click("btnSerchPlace");
        Find("inputUserSerchPlace").GetComponent<InputField>().text = "tecno";
        Click("btnCloseVIewSerchPlace");
        // A 300-pixel pull is too short to load a page. The 600-pixel pull loads the second page,
        // taking the list from 6 to 12 rows.
        Scenes.UiDrag(Find("sideList"), new Vector2(-300, 0));
        EngineHost.RunSeconds(1);
        Assert.Equal(6, list.childCount);
        Scenes.UiDrag(Find("sideList"), new Vector2(-600, 0));
        EngineHost.RunSeconds(2);
        Assert.Equal(12, list.childCount);
        // Pulling past the last page adds the final row, for 13, and shows the "no more places"
        // toast.
        string toast = Harness.Printed(() => { Scenes.UiDrag(Find("sideList"), new Vector2(-1700, 0)); EngineHost.RunSeconds(1); });
        Assert.Contains("[toast] No hay mas lugares", toast);
        Assert.Equal(13, list.childCount);
        // The eighth row lies on the second page. Choosing it must move the arrow onto place 1008.
        list.GetChild(7).GetComponent<Button>().onClick.Invoke();
        EngineHost.Step();
        Assert.True(Dist("flecha", "1008") < 0.1f);
    }

    [Fact]
    public void CategoryMenuListsPlacesKeepsRowsOnFailureAndRoutesToTheRow()
    {
        StartTour("100", "1003", 4.6668, -74.0527);
        Click("acceptPosition");
        Click("btn_menu");
        // The menu lists three categories in this order.
        Assert.Equal(new[] { "Comidas", "Moda", "Servicios" }, Find("grid_option_category").GetComponentsInChildren<Text>().Select(t => t.text));
        // Connectivity is restored in finally, so a failing assert cannot leave later code
        // offline.
        try
        {
            Application.internetReachability = NetworkReachability.NotReachable;
            Click("grid_option_category/item_category_menu");
            EngineHost.RunSeconds(1);
            // With the network off, opening a category shows error 1 at the start of the list's
            // error label.
            Assert.StartsWith(errorTypes.getError(1), Find("lblListCategoryErrorType").GetComponent<Text>().text);
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            RectTransform rows = Find("list_place_category").GetComponent<RectTransform>();
            // Pulling the rows down by 300 retries the load. Once connected, the error panel goes
            // away and the first row names the Plaza Norte café.
            rows.anchoredPosition = new Vector2(0, -300);
            EngineHost.RunSeconds(2);
            Assert.False(Find("errorListPanel"));
            Assert.Equal("Café Montaña Plaza Norte Local 101", Find("list_place_category/item_place_menu/lbl_descript_item").GetComponent<Text>().text);

            Application.internetReachability = NetworkReachability.NotReachable;
            // A second pull while offline only shows a connection toast and keeps the rows that
            // were already loaded.
            rows.anchoredPosition = new Vector2(0, -300);
            string toast = Harness.Printed(() => EngineHost.RunSeconds(2));
            Assert.Contains("Error de conexion", toast);
            Assert.NotNull(Find("list_place_category/item_place_menu"));
        }
        finally { Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }

        // Choosing the row retargets the route, so the walker must reach place 1001.
        Click("list_place_category/item_place_menu");
        Assert.Equal("Café Montaña Plaza Norte", Find("lbl_direccion").GetComponent<Text>().text);
        Assert.True(Harness.RunUntil(() => Dist("nav_navegante", "1001") < 0.6f, 60));
    }

    [Fact]
    public void RunControlsPauseArAudioReadjustAndExit()
    {
        StartTour("100", "1003", 4.6668, -74.0527);
        Click("acceptPosition");
        // Six seconds of walking come before pausing. With the label reading "Caminar", the walker
        // must not move for a full second.
        EngineHost.RunSeconds(6);
        Click("btn_pause_play");
        Assert.Equal("Caminar", Find("lbl_pause_play").GetComponent<Text>().text);
        Vector3 at = Find("nav_navegante").transform.position;
        EngineHost.RunSeconds(1);
        Assert.Equal(at, Find("nav_navegante").transform.position);
        Click("btn_pause_play");
        Assert.Equal("Detener", Find("lbl_pause_play").GetComponent<Text>().text);

        Click("btn_run_xr");
        // AR mode shows the camera plane and removes the walls. Turning AR off brings the walls
        // back.
        Assert.True(Find("PlanoVisual").GetComponent<MeshRenderer>().enabled);
        Assert.False(Find("paredes"));
        Assert.InRange(CameraTurnByCompass(), 80, 100);
        Click("btn_run_xr");
        Assert.NotNull(Find("paredes"));

        Click("btn_enable_disable_audio");
        // Audio off is stored as 0 under "audio_speech". Going back from the run then says
        // nothing.
        Assert.Equal(0, PlayerPrefs.GetInt("audio_speech"));
        Assert.DoesNotContain("[speech]", Harness.Printed(() => Click("btn_back_run")));
        EngineHost.RunSeconds(1);
        Click("acceptPosition");
        Click("btn_enable_disable_audio");
        // With audio on again, going back speaks the prompt to adjust your position. Leaving
        // adjustment asks the host to return to its main activity.
        Assert.Contains("[speech] Ajusta tu posición", Harness.Printed(() => Click("btn_back_run")));
        Assert.Contains("ReturnToMainActivity", Harness.Printed(() => Click("btn_back_ajuste_us")));
    }

    [Fact]
    public void SpokenPlaceNameFillsTheSearch()
    {
        StartTour("100", "1003", 4.6668, -74.0527);
        // The position is refused first. The spoken text "Farmacia" then fills the search field,
        // closes the speech panel, and its first result targets place 1006.
        Click("refusePosition");
        NativeHost.SpeechInput = "Farmacia";
        Click("speech");
        EngineHost.Step();
        Assert.Equal("Farmacia", Find("inputUserSerchPlace").GetComponent<InputField>().text);
        Assert.False(Find("speechPanel"));
        Click("dinamicPanelSerchPlaces/itemSelectionPlace");
        Assert.True(Dist("flecha", "1006") < 0.1f);
    }

    [Fact]
    public void MultiLevelTourTakesTheStairsAndChangesFloorInTheRun()
    {
        StartTour("200", "2003", 4.6950, -74.0860);
        // Venue 200 lists three floors, and confirming the level selection shows Piso 1.
        Assert.Equal(new[] { "Piso 1", "Piso 2", "Piso 3" }, Find("levelsContent").GetComponentsInChildren<Text>().Select(t => t.text));
        Click("btnSelectLevel");
        EngineHost.RunSeconds(1);
        Assert.Equal("Piso 1", Find("lbl_piso_actual").GetComponent<Text>().text);
        string said = Harness.Printed(() =>
        {
            Click("acceptPosition");
            Assert.True(Harness.RunUntil(() => Find("btn_run_xr")));
            Click("btn_run_xr");
            Assert.InRange(CameraTurnByCompass(), 80, 100);
            Click("btn_run_xr");
            // The route first reaches StairUp_1 and then the target 2003. The stairs instruction
            // is spoken on the way, and the arrival line is the last thing said.
            Assert.True(Harness.RunUntil(() => Dist("nav_navegante", "StairUp_1") < 0.6f, 60));
            Assert.True(Harness.RunUntil(() => Dist("nav_navegante", "2003") < 0.6f, 60));
            EngineHost.RunSeconds(1);
        });
        Assert.Contains("[speech] Sube por las escaleras", said);
        Assert.EndsWith("[speech] Has llegado a tu destino", said.Trim());
        // Climbing the stairs moves the run's floor label to Piso 2.
        Assert.Equal("Piso 2", Find("lbl_piso_actual_run").GetComponent<Text>().text);

        Click("btn_back_run");
        // Selecting the third level, child index 2, puts the arrow at the height of pos_3,
        // compared to one decimal place.
        Find("levelsContent").transform.GetChild(2).GetComponent<Button>().onClick.Invoke();
        Click("btnSelectLevel");
        Assert.Equal("Piso 3", Find("lbl_piso_actual").GetComponent<Text>().text);
        Assert.Equal(Find("pos_3").transform.position.y, Find("flecha").transform.position.y, 1);
        RoleScene role = Find("SceneController").GetComponent<RoleScene>();
        // The floor change queues work for container 2001_2. Once the loader stops, its logo's
        // parent renderer must carry a texture.
        Assert.Contains(role.executionList, d => d.nameObjectContainer == "2001_2");
        Assert.False(role.imageLoaderRuning);
        Assert.NotNull(Find("2001_2logo").transform.parent.GetComponent<Renderer>().material.mainTexture);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void MultiLevelRouteChangedFromTheMenuToAPlaceOnThisFloorEndsThere()
    {
        StartTour("200", "2003", 4.6950, -74.0860);
        Click("btnSelectLevel");
        Click("acceptPosition");
        // The run starts on Piso 1. The menu row picked later lies on that same floor, so the walk
        // ends without a floor change.
        EngineHost.RunSeconds(3);
        Click("btn_menu");
        Click("grid_option_category/item_category_menu");
        EngineHost.RunSeconds(2);
        string said = Harness.Printed(() =>
        {
            Click("list_place_category/item_place_menu");
            EngineHost.RunSeconds(60);
        });
        Assert.Contains("[speech] Has llegado a tu destino", said);
        Assert.Equal("Piso 1", Find("lbl_piso_actual_run").GetComponent<Text>().text);
    }

    [Fact]
    public void Venue685ReachesThePlaceOnFootByCarAndByShuttle()
    {
        StartTour("685", "6856", 4.6760, -74.0480);
        // btnUseNav walks there, which is the first of the three modes tried against place 6856.
        Click("btnUseNav");
        Assert.True(Harness.RunUntil(() => Dist("nav_navegante", "6856") < 0.6f, 90));
        Click("btn_back_run");
        EngineHost.RunSeconds(1);
        Click("btnSerchPlace");
        Find("inputUserSerchPlace").GetComponent<InputField>().text = "Café";
        Click("dinamicPanelSerchPlaces/itemSelectionPlace");
        Click("btnIUseCar");
        // By car: the car at speed 6 while on the road, the walker off it.
        UnityEngine.AI.NavMeshAgent nav = Find("nav_navegante").GetComponent<UnityEngine.AI.NavMeshAgent>();
        Assert.True(Harness.RunUntil(() => Find("userCar") && nav.speed == 6 && !Find("user_nav"), 90));
        Assert.True(Harness.RunUntil(() => Dist("nav_navegante", "6856") < 0.6f, 90));
        // On arrival the walker is shown again and the car is removed.
        Assert.True(Find("user_nav") && !Find("userCar"));
        Click("btn_back_run");
        EngineHost.RunSeconds(1);
        Click("btnSerchPlace");
        Find("inputUserSerchPlace").GetComponent<InputField>().text = "Café";
        Click("dinamicPanelSerchPlaces/itemSelectionPlace");
        string said = Harness.Printed(() =>
        {
            // The shuttle mode first leads to the nearest station, then rides the shuttle, and
            // both legs are announced before arrival.
            Click("btnUseChiva");
            Assert.True(Harness.RunUntil(() => Find("userChiva"), 120));
            Assert.True(Harness.RunUntil(() => Dist("nav_navegante", "6856") < 0.6f, 120));
            EngineHost.RunSeconds(1);
        });
        Assert.Contains("Primero te llevaré hasta la estacion de Chiva mas cercana", said);
        Assert.Contains("Ahora te irás en la chiva hasta tu destino", said);
        Assert.Contains("Has llegado a tu destino.", said);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void QueuedSecondTourSwitchesToTheNextVenue()
    {
        // The venue left behind is recorded for the way back; an older record of the next venue must not stop the switch.
        SceneDataContainer.sesionDataPreferences.Clear();
        SceneDataContainer.sesionDataPreferences["685"] = "200";
        // Passing companyId 507 with the start sets data.queue, which means a second tour follows
        // this one.
        Harness.Start("type_serv", "1", "big_surface_id", "100", "place_id", "1003", "companyId", "507", "lat", "4.6668", "lon", "-74.0527");
        Assert.True(Harness.RunUntil(() => Harness.Scene == "Venue100"));
        SceneDataContainer data = Find("sceneDataComunication").GetComponent<SceneDataContainer>();
        Assert.True(data.queue);
        EngineHost.RunSeconds(3);
        Click("acceptPosition");
        // Accepting the position in venue 100 leads to the switch. On failure, the logged
        // exceptions are printed in the message.
        Assert.True(Harness.RunUntil(() => Harness.Scene == "Venue685", 120), string.Join("\n", EngineHost.Exceptions));
        EngineHost.RunSeconds(2);
        Assert.Equal("685", data.sesion_big_surface_id);
        Assert.Equal("6855", data.local_objetivo_dalveza);
        // After the switch the session holds venue 685 and target place 6855, the queue flag is
        // cleared, and the controller carries the tour component for that venue.
        Assert.False(data.queue);
        Assert.NotNull(Find("SceneController").GetComponent<VirtualTourMiverioSample>());
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void PlaceLogosAreDownloadedSavedOnExitAndReadFromDiskNextRun()
    {
        StartTour("100", "1003", 4.6668, -74.0527);
        string folder = Application.persistentDataPath;
        RoleScene role = Find("SceneController").GetComponent<RoleScene>();
        // On a fresh folder, all six logos are downloaded and none is read from disk.
        Assert.True(Harness.RunUntil(() => !role.imageLoaderRuning && role.descargadas == 6));
        Click("acceptPosition");
        EngineHost.RunSeconds(5);
        // During the run the buffer fills, and place 1003's logo texture is applied.
        Assert.True(role.buffer > 0);
        Assert.NotNull(Find("1003logo").transform.parent.GetComponent<Renderer>().material.mainTexture);
        Click("btn_back_run");
        Click("btn_back_ajuste_us");
        // Leaving the tour saves the logos under PlaceCache/<venue>, here as sub_5301.png.
        Assert.True(System.IO.File.Exists(System.IO.Path.Combine(folder, "PlaceCache", "100", "sub_5301.png")));

        // The callback points the data path back at the first run's folder, so the second run can
        // find the saved files.
        StartTour("100", "1003", 4.6668, -74.0527, () => Application.persistentDataPath = folder);
        role = Find("SceneController").GetComponent<RoleScene>();
        // The second run must read all six logos from disk and download none.
        Assert.True(Harness.RunUntil(() => !role.imageLoaderRuning && role.cargadas == 6));
        Assert.Equal(0, role.descargadas);
    }
}
