/*
 * Exercises the venue explorers through their UI, touches and the local service. Start opens the
 * app on a venue with service type 3, derives the place id from the venue and steps frames until a
 * ready condition holds. The other helpers read the shared data container and RoleScene, fire
 * button handlers, read sign labels and tap objects at their screen position. Tests then check
 * which signs show, camera and user transforms, scene changes, cached files and printed host
 * lines.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ExplorerTests
{
    static void Start(string venue, System.Func<bool> ready = null)
    {
        // The place id is 6851 for venue 685, and otherwise the venue's first character plus 001,
        // so 100 gives 1001 and 200 gives 2001.
        Harness.Start("type_serv", "3", "big_surface_id", venue, "place_id", venue == "685" ? "6851" : venue.Substring(0, 1) + "001");
        // The default condition waits for a non-empty venue name. While the label is missing, ?.
        // yields null, null > 0 is false, and stepping goes on for up to 900 frames (30 s × 30).
        Assert.True(Harness.RunUntil(ready ?? (() => GameObject.Find("lblBigSurfaceName")?.GetComponent<Text>().text.Length > 0)));
    }

    static SceneDataContainer Data => GameObject.Find("sceneDataComunication").GetComponent<SceneDataContainer>();
    static RoleScene Role => GameObject.Find("SceneController").GetComponent<RoleScene>();
    /// <summary>
    /// Invokes the handler directly, with no raycast, then runs one frame so that changes made on
    /// the following frame are visible.
    /// </summary>
    static void Click(string name) { GameObject.Find(name).GetComponent<Button>().onClick.Invoke(); EngineHost.Step(); }
    static string Label(string obj, string child) => GameObject.Find(obj).transform.Find(child).GetComponent<TextMesh>().text;

    /// <summary>Places whose sign shows, in name order.</summary>
    static string[] Shown() => GameObject.FindGameObjectsWithTag("letreros")
        .Where(s => s.transform.Find("lbl").GetComponent<MeshRenderer>().enabled)
        .Select(s => s.name.Replace("_letrero", "")).OrderBy(n => n).ToArray();

    static void Tap(string link)
    {
        // Projects the object's world position through the main camera, so the tap lands where the
        // object is drawn and goes through the scene's own touch handling.
        Vector3 p = Camera.main.WorldToScreenPoint(GameObject.Find(link).transform.position);
        Touches.Tap(new Vector2(p.x, p.y));
    }

    [Fact]
    public void SingleLevelSignsFollowTheUserAndLogosAreSavedOnExit()
    {
        Start("100");
        Assert.Equal(new[] { "1003", "1004" }, Shown());
        // A 600-pixel drag to the right, in ten steps, shifts the visible pair of signs from 1003
        // and 1004 to 1002 and 1003.
        Touches.Drag(new Vector2(100, 960), new Vector2(700, 960), 10);
        Assert.Equal(new[] { "1002", "1003" }, Shown());
        Transform cam = Camera.main.transform, user = GameObject.Find("nav_navegante").transform;
        Vector3 before = cam.localPosition;
        Touches.Pinch(300, 10);
        Assert.True(Vector3.Distance(before, cam.localPosition) > 1);
        Touches.Twist(45, 10);
        Assert.Equal(45, user.eulerAngles.y, 1);
        // Lifting the fingers ends the gesture: the next twist turns on from there.
        Touches.Twist(45, 10);
        Assert.Equal(90, user.eulerAngles.y, 1);
        // Waiting until the loader is idle with three downloads counted lets the texture and cache
        // checks below see finished downloads.
        Assert.True(Harness.RunUntil(() => !Role.imageLoaderRuning && Role.descargadas == 3));
        Assert.NotNull(GameObject.Find("1002logo").transform.parent.GetComponent<Renderer>().material.mainTexture);
        string printed = Harness.Printed(() => Click("btn_back_explorer"));
        Assert.Contains("ReturnToMainActivity", printed);
        // Harness gives each test a fresh persistentDataPath, so exactly this run's three logos
        // must sit in PlaceCache/100 after leaving.
        Assert.Equal(3, Directory.GetFiles(Path.Combine(Application.persistentDataPath, "PlaceCache", "100")).Length);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void ArAnd360LinksOpenTheirScenesInBothSingleLevelExplorers()
    {
        Start("100");
        Tap("link_360");
        Assert.True(Harness.RunUntil(() => Harness.Scene == "VrScene", 1));
        Assert.Equal("http://media.example/ws/images/gs_flats/100_360.jpg", Data.dataBigSurface["352"].url_360);
        // Each Start resets the world, so the same test can go on in venue 685, whose place id is
        // 6851.
        Start("685");
        Tap("link_ar");
        Assert.True(Harness.RunUntil(() => Harness.Scene == "ArScene", 1));

        // A link behind another on the same ray acts too: the venue entry the first one set is no obstacle.
        Start("100");
        Vector3 eye = Camera.main.transform.position, ar = GameObject.Find("link_ar").transform.position;
        // Puts link_360 ten units further along the ray from the eye through link_ar, so both lie
        // under one screen point; the expected VrScene shows that the farther link acts.
        GameObject.Find("link_360").transform.position = ar + (ar - eye).normalized * 10;
        Tap("link_ar");
        Assert.True(Harness.RunUntil(() => Harness.Scene == "VrScene", 1));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void OtherVenueLinkFetchesThatVenueThenLoadsItsScene()
    {
        Start("100");
        Tap("link_venue_200");
        Assert.True(Harness.RunUntil(() => Harness.Scene == "Venue200"));
        // The session must now name venue 200 and already hold its six places when the scene has
        // switched.
        Assert.Equal("200", Data.sesion_big_surface_id);
        Assert.Equal(6, Data.dataBigSurface["200"].placesOfThisBigSurface.Count);
        EngineHost.Step();
        Assert.NotNull(GameObject.Find("SceneController").GetComponent<Explorer3DMultiLevel>());
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void VenueWithoutPlacesShowsTheErrorPanel()
    {
        // No ready condition here: the test only waits for the scene, then empties the place list
        // and gives the explorer three frames to react.
        Harness.Start("type_serv", "3", "big_surface_id", "100", "place_id", "1001");
        Assert.True(Harness.RunUntil(() => Harness.Scene == "Venue100"));
        Data.dataBigSurface["100"].placesOfThisBigSurface.Clear();
        EngineHost.RunFrames(3);
        Assert.NotNull(GameObject.Find("view_error"));
        Assert.Null(GameObject.Find("view_explorer_single_level"));
        Assert.Empty(GameObject.FindGameObjectsWithTag("letreros"));
    }

    [Fact]
    public void MultiLevelPickerChoosesTheFloorAndSignsShowOnlyOnIt()
    {
        // A multi-level venue counts as ready once the floor picker has an item.
        Start("200", () => GameObject.Find("itemSelectLevel") != null);
        // A 320-pixel leftward drag on the picker; the checks below expect it to select the second
        // floor, showing only piso2 and its two signs.
        Scenes.UiDrag(GameObject.Find("selectLevelContainer"), new Vector2(-320, 0));
        Click("btnSelectLevel");
        EngineHost.RunFrames(3);
        Assert.Equal("Piso 2", GameObject.Find("lblCurrentLevel").GetComponent<Text>().text);
        Assert.True(GameObject.Find("piso2") != null && GameObject.Find("piso1") == null && GameObject.Find("piso3") == null);
        Assert.Equal(new[] { "2003", "2004" }, Shown());

        // Going back from the floor view returns to the picker and brings floor 1's model back.
        Click("btn_back_explorer");
        Assert.NotNull(GameObject.Find("view_select_level"));
        Assert.NotNull(GameObject.Find("piso1"));
        // Choosing the first item picks floor 1, where 2001_2 is the only sign.
        Click("itemSelectLevel");
        Click("btnSelectLevel");
        EngineHost.RunFrames(3);
        Assert.Equal("Piso 1", GameObject.Find("lblCurrentLevel").GetComponent<Text>().text);
        Assert.Equal(new[] { "2001_2" }, Shown());
        Assert.True(Harness.RunUntil(() => !Role.imageLoaderRuning));
        Assert.NotNull(GameObject.Find("2001_2logo").transform.parent.GetComponent<Renderer>().material.mainTexture);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void BusesShuttleBetweenStationsAndCanBeRidden()
    {
        Start("685", () => GameObject.Find("Chiva3") != null);
        // Waits until the first bus's banner names its next stop; the label paths go through the
        // prefabBannerColor child.
        Assert.True(Harness.RunUntil(() => Label("Chiva0", "prefabBannerColor/myNextStation") == "Estación de Golf"));
        Assert.Equal("Estación Plaza", Label("Chiva0", "prefabBannerColor/myLastStation"));
        Assert.All(Enumerable.Range(1, 4), i => Assert.NotEmpty(GameObject.Find("selectChiva" + i + "/textContainer/localSelection").GetComponent<Text>().text));
        // The picker items are numbered from 1 while the buses start at Chiva0; after this click
        // the user travels with Chiva0, as the distance check below shows.
        Click("selectChiva1");
        Transform user = GameObject.Find("nav_navegante").transform, bus = GameObject.Find("Chiva0").transform;
        // The next-station change is awaited inside Printed, so the spoken announcement made on
        // that change is captured.
        string printed = Harness.Printed(() => Harness.RunUntil(() => Label("Chiva0", "prefabBannerColor/myNextStation") == "Estación Kualamaná"));
        Assert.Contains("[speech] Próxima estación Estación Kualamaná", printed);
        Assert.True(Vector3.Distance(bus.position, user.position) < 1);
        // Unchaining must leave the user behind: after two seconds the bus is more than five units
        // away.
        Click("btnUnchained");
        EngineHost.RunSeconds(2);
        Assert.True(Vector3.Distance(bus.position, user.position) > 5);
    }
}
