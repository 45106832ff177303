/*
 * Covers two ways of moving a rider. The map ride starts the MapRide scene and waits for the
 * TransmilenioController to enable movement. It then checks station labels, the time-left text,
 * waiting for and catching up with GPS fixes, projection onto the route, pinch zoom and number
 * parsing under a comma culture. The venue route starts venue 300 with service type 1 and a start
 * coordinate. It checks the walk to place 3002, zone tints, pause and replay, start adjustment,
 * pulling an outside user back, and GPS refresh after the location was off.
 */
using System.Linq;
using InfinityCode.OnlineMapsExamples;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RideTests
{
    static TransmilenioController StartRide()
    {
        Harness.StartScene("MapRide");
        var ride = GameObject.Find("TransmilenioController").GetComponent<TransmilenioController>();
        // Movement being enabled marks the ride as set up; RunUntil gives it at most 150 frames (5
        // × 30).
        Assert.True(Harness.RunUntil(() => ride.desplazamientoHabilitado, 5));
        return ride;
    }

    /// <summary>
    /// The label's second line holds the minutes as a number followed by " min".
    /// </summary>
    static string TimeLeft => GameObject.Find("lbl_info_tm").GetComponent<TextMesh>().text;

    [Fact]
    public void MapRideRunsTheBusToTheBoardingStationAndReturnsToTheHost()
    {
        TransmilenioController ride = StartRide();
        Assert.Equal("Calle 72", GameObject.Find("E1").transform.Find("lbl_estation_name").GetComponent<TextMesh>().text);
        Assert.True(Harness.RunUntil(() => Object.FindObjectsOfType<BuildingData>().Length == 7, 5));
        Assert.Equal(new[] { 1, 2 }, ride.tramoActual);
        // Time left: the rider's way to E7 in map units, as metres (x 0.594), over the zoom's speed.
        float units = Vector3.Distance(ride.usuario_dinamico.transform.position, GameObject.Find("E2").transform.position);
        // With i from 2 to 6 this adds E2→E3 up to E6→E7, five legs after the rider's own leg to
        // E2.
        for (int i = 2; i < 7; i++) units += Vector3.Distance(GameObject.Find("E" + i).transform.position, GameObject.Find("E" + (i + 1)).transform.position);
        float minutes = units * 0.594f / ride.calculoDeTiempoDistancia.Evaluate(OnlineMaps.instance.zoom) / 60;
        // The text is parsed with the invariant culture, so the label must use a dot as decimal
        // separator; the minutes must agree within 0.01.
        Assert.Equal(minutes, double.Parse(TimeLeft.Split('\n')[1].Replace(" min", ""), System.Globalization.CultureInfo.InvariantCulture), 0.01);
        // The second fix (26.84 s) lies behind the bus: it waits for it.
        Assert.True(Harness.RunUntil(() => !ride.desplazamientoHabilitado, 30));
        // Movement stops while the bus waits for the fix and must resume within 10 seconds (300
        // frames).
        Assert.True(Harness.RunUntil(() => ride.desplazamientoHabilitado, 10));
        // A later fix ahead of the bus: it catches up at twenty times the speed.
        Assert.True(Harness.RunUntil(() => ride.velocidad == 300, 120));
        // Allows up to 200 seconds (6000 frames) for the bus to reach the last stop, where the
        // boarding button shows, the segment index is 7 and game time stands still.
        Assert.True(Harness.RunUntil(() => ride.btn_abordar.gameObject.activeSelf, 200));
        Assert.Equal(7, ride.tramoActual[0]);
        Assert.Equal(0, Time.timeScale);
        Assert.Contains("[host] ReturnToMainActivity", Harness.Printed(() => ride.btn_abordar.onClick.Invoke()));
        // The stations and the rider marker leave no empty objects behind: only the hidden GPS target.
        Assert.Equal(1, Object.FindObjectsOfType<Transform>().Count(t => t.name == "New Game Object"));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void InACommaCultureBuildingsAreAskedForAndPlacedByTheirCoordinates()
    {
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        // es-CO writes decimals with a comma, so any number read with the current culture would be
        // misread. The finally block restores the culture for the following tests, which Harness
        // runs one at a time.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("es-CO");
        try
        {
            StartRide();
            Assert.True(Harness.RunUntil(() => Object.FindObjectsOfType<BuildingData>().Length == 7, 5));
            // Torre Calle 72 stands some 70 m (116 map units) from the Calle 72 station.
            BuildingData tower = Object.FindObjectsOfType<BuildingData>().Single(b => b.self_id == "802");
            // Compared component by component: the scale read from the service must keep its
            // decimals intact under the comma culture.
            Assert.Equal(new Vector3(33.83f, 13.57f, 22.8f), tower.self_scale);
            // The position is printed on failure to show where the building landed.
            Assert.True(Vector3.Distance(tower.transform.position, GameObject.Find("E1").transform.position) < 150, tower.transform.position.ToString());
        }
        finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
    }

    [Fact]
    public void RiderIsProjectedOntoTheNearestSegmentOfTheRoute()
    {
        TransmilenioController ride = StartRide();
        Vector3 a = GameObject.Find("E1").transform.position, b = GameObject.Find("E2").transform.position;
        Vector3 u = GameObject.Find("Us").transform.position;
        Vector3 ab = b - a;
        // Foot of the perpendicular from Us onto E1–E2: t = (u − a)·ab / |ab|², and foot = a +
        // t·ab. For example, with a = (0,0,0), b = (10,0,0) and u = (3,0,4), t = 0.3 and the foot
        // is (3,0,0).
        Vector3 foot = a + ab * (Vector3.Dot(u - a, ab) / ab.sqrMagnitude);
        Vector3 rider = ride.usuario_dinamico.transform.position;
        // The rider marker must lie within 1.5 units of that foot.
        Assert.True(Vector3.Distance(foot, rider) < 1.5f, foot + " " + rider);
        Assert.Equal(new Vector3(1, 0, 1), ride.GaussJordan(-1, 0, 1, 2));
    }

    [Fact]
    public void PinchZoomRescalesMarkersAndKeepsTheRiderOnItsShareOfTheSegment()
    {
        TransmilenioController ride = StartRide();
        // Five seconds of riding move the rider along E1–E2. share is its fraction of that
        // segment, compared after the zoom change once both values are rounded to one decimal.
        EngineHost.RunSeconds(5);
        float share = Vector3.Distance(ride.usuario_dinamico.transform.position, GameObject.Find("E1").transform.position)
            / Vector3.Distance(GameObject.Find("E2").transform.position, GameObject.Find("E1").transform.position);
        // A 200-pixel inward pinch must drop the zoom to 17 and rescale the markers, the speed and
        // the building heights (half the building's own height at this zoom).
        Touches.Pinch(-200, 10);
        Assert.Equal(17, OnlineMaps.instance.zoom);
        Assert.Equal(8f, GameObject.Find("E3").transform.localScale.x);
        Assert.Equal(5.5f, ride.velocidad);
        BuildingData building = Object.FindObjectsOfType<BuildingData>().First();
        Assert.Equal(building.self_scale.y / 2, building.transform.localScale.y, 3);
        float after = Vector3.Distance(ride.usuario_dinamico.transform.position, GameObject.Find("E1").transform.position)
            / Vector3.Distance(GameObject.Find("E2").transform.position, GameObject.Find("E1").transform.position);
        Assert.Equal(share, after, 1);
        // Another pinch gives 16; after one more, the building object must be deactivated rather
        // than just shrunk.
        Touches.Pinch(-200, 10);
        Assert.Equal(16, OnlineMaps.instance.zoom);
        Touches.Pinch(-200, 10);
        Assert.False(building.gameObject.activeSelf);
        Assert.Empty(EngineHost.Exceptions);
    }

    static cysaVelManager StartRoute()
    {
        // Service type 1 with a start latitude and longitude, given as key, value pairs.
        Harness.Start("type_serv", "1", "big_surface_id", "300", "place_id", "3002", "lat", "4.628", "lon", "-74.065");
        Assert.True(Harness.RunUntil(() => Harness.Scene == "Venue300"));
        // Runs one more frame after the switch before reading the controller.
        EngineHost.Step();
        return GameObject.Find("SceneController").GetComponent<cysaVelManager>();
    }

    static Transform Nav => GameObject.Find("nav_navegante").transform;
    /// <summary>
    /// Reads a zone's tile, the object named by the zone plus 1, as bytes so that colours compare
    /// exactly.
    /// </summary>
    static Color32 Tile(string zone) => GameObject.Find(zone + "1").GetComponent<Renderer>().material.color;
    /// <summary>
    /// Unlike the explorer tests' helper, this one runs no frame; tests step afterwards where they
    /// need to.
    /// </summary>
    static void Click(string name) => GameObject.Find(name).GetComponent<Button>().onClick.Invoke();

    [Fact]
    public void HandPlacedRouteWalksToThePlaceColouringZonesPausesReplaysAndExits()
    {
        cysaVelManager route = StartRoute();
        Assert.Contains("Tecno Norte Oficinas", GameObject.Find("lbl_destino").GetComponent<Text>().text);
        Assert.Equal("Oficina 201 Tecno Norte Oficinas", GameObject.Find("3002_letrero").transform.Find("lbl").GetComponent<TextMesh>().text);
        Vector3 start = GameObject.Find("ubicacion_default").transform.position;
        Assert.True(Vector3.Distance(start, Nav.position) < 1);
        // Cancelling the adjustment builds the route at once, before any frame runs.
        Click("btn_cancelar_ajuste");
        Assert.True(GameObject.Find("bar_controles") != null && route.construido);
        EngineHost.RunFrames(2);
        // Two frames later, the drawn path has three points and checkpoint chp_2 exists.
        Assert.Equal(3, GameObject.Find("linerender").GetComponent<LineRenderer>().positionCount);
        Assert.NotNull(GameObject.Find("chp_2"));
        // The host turns the signs on: a place's sign shows, with its logo, while the walker passes it.
        EngineHost.UnitySendMessage("SceneController", "enabledRadioDetectSingleLevel", "");
        Transform sign = GameObject.Find("3004_letrero").transform;
        Assert.True(Harness.RunUntil(() => sign.Find("globo").GetComponent<SpriteRenderer>().enabled, 30));
        Assert.True(Harness.RunUntil(() => sign.Find("logo_container").GetComponent<Renderer>().material.mainTexture != null, 5));
        // As the walker enters the ColInt zone its tile turns blue (46, 112, 200). Once the walker
        // leaves, the tile turns grey with red 190, like the (190, 190, 190) that ColJar gets in
        // the zone test.
        Assert.True(Harness.RunUntil(() => Tile("ColInt").b == 200, 40));
        Assert.Equal(new Color32(46, 112, 200, 255), Tile("ColInt"));
        Assert.True(Harness.RunUntil(() => Tile("ColInt").r == 190, 20));
        Assert.True(Harness.RunUntil(() => !sign.Find("globo").GetComponent<SpriteRenderer>().enabled, 20));
        // While paused, the walker must not move at all over two seconds; the positions are
        // compared exactly.
        Click("btn_play_pause");
        Vector3 paused = Nav.position;
        EngineHost.RunSeconds(2);
        Assert.Equal(paused, Nav.position);
        Click("btn_play_pause");
        Assert.True(Harness.RunUntil(() => Vector3.Distance(Nav.position, GameObject.Find("3002").transform.position) < 0.3f, 40));
        // Replay puts the walker back at the start within one frame.
        Click("btn_replay");
        EngineHost.Step();
        Assert.True(Vector3.Distance(start, Nav.position) < 0.5f);
        Assert.Contains("[host] ReturnToMainActivity", Harness.Printed(() => Click("back")));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void AdjustMovesTheStartWithTheArrowsAndKeepInsidePullsTheUserBack()
    {
        StartRoute();
        Assert.Equal("ico_aceptar", GameObject.Find("btn_aceptar_ajuste_img").GetComponent<Image>().sprite.name);
        Assert.Equal("ico_cancelar", GameObject.Find("btn_cancelar_ajuste_img").GetComponent<Image>().sprite.name);
        // Accepting opens the adjustment view. A 200-pixel upward drag then moves the start
        // marker, and the walker follows it exactly.
        Click("btn_aceptar_ajuste");
        Assert.NotNull(GameObject.Find("ajusteUsuario"));
        Touches.Drag(new Vector2(500, 500), new Vector2(500, 700), 10);
        Vector3 moved = GameObject.Find("t_gps_loc").transform.position;
        Assert.True(Vector3.Distance(moved, GameObject.Find("ubicacion_default").transform.position) > 1);
        Assert.Equal(moved, Nav.position);
        // Confirming shows the route title and switches the GPS coordinate reader off.
        Click("btn_acepta_ajuste");
        Assert.Contains("Ruta hacia", GameObject.Find("lbl_destino").GetComponent<Text>().text);
        Assert.True(GameObject.Find("SceneController").GetComponent<ObtenerCoordenadasDalveza>().deshabilitar_coordenadas);

        StartRoute();
        Click("btn_cancelar_ajuste");
        // The host turns on the out-of-venue check. The fix lies 0.022° north and 0.015° east of
        // the session's coordinates and sends the GPS marker far away; within 2 seconds it must be
        // pulled back to the default start.
        EngineHost.UnitySendMessage("SceneController", "enabledDetectOutUser", "");
        Input.location.SetFix(4.65f, -74.05f);
        Transform gps = GameObject.Find("t_gps_loc").transform;
        Assert.True(Harness.RunUntil(() => Vector3.Distance(gps.position, GameObject.Find("ubicacion_default").transform.position) > 100, 10));
        Assert.True(Harness.RunUntil(() => Vector3.Distance(gps.position, GameObject.Find("ubicacion_default").transform.position) < 0.1f, 2));
    }

    [Fact]
    public void GpsRefreshGoesOnAfterTheLocationWasOff()
    {
        StartRoute();
        Click("btn_cancelar_ajuste");
        // Four seconds with location off, then on again with a distant fix: the marker must move
        // within 10 seconds, which shows refreshing has not stopped.
        Input.location.isEnabledByUser = false;
        EngineHost.RunSeconds(4);
        Input.location.isEnabledByUser = true;
        Input.location.SetFix(4.65f, -74.05f);
        Transform gps = GameObject.Find("t_gps_loc").transform;
        Assert.True(Harness.RunUntil(() => Vector3.Distance(gps.position, GameObject.Find("ubicacion_default").transform.position) > 100, 10));
    }

    [Fact]
    public void ZoneTintsOnlyItsOwnTileAndNeutralZonesNone()
    {
        StartRoute();
        Click("btn_cancelar_ajuste");
        // Moving ColJar onto the walker must tint only its own tile yellow: ColNeu keeps the
        // colour captured here and ColInt stays white. Moving the zone 100 units up leaves its
        // tile grey.
        Color32 untouched = Tile("ColNeu");
        GameObject.Find("ColJar").transform.position = Nav.position;
        EngineHost.RunFrames(2);
        Assert.Equal(new Color32(240, 225, 25, 255), Tile("ColJar"));
        Assert.Equal(untouched, Tile("ColNeu"));
        Assert.Equal(Color.white, (Color)Tile("ColInt"));
        GameObject.Find("ColJar").transform.position += new Vector3(0, 100, 0);
        EngineHost.RunFrames(2);
        Assert.Equal(new Color32(190, 190, 190, 255), Tile("ColJar"));
    }
}
