/*
 * These tests cover the scanned-code viewer (type_serv 5), the 360 image viewer (type_serv 4) and
 * the AR scene (type_serv 2). In the code viewer, a code of the accepted form is downloaded as a
 * zip, unpacked under TempData and shown and spoken. TempData is removed on exit. In AR, GPS fixes
 * are reduced to scene coordinates, and the tests check that reduction under a comma-decimal
 * culture.
 */
using System.IO;
using System.IO.Compression;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ViewTests
{
    static SceneDataContainer Data => GameObject.Find("sceneDataComunication").GetComponent<SceneDataContainer>();
    static Button Btn(string name) => GameObject.Find(name).GetComponent<Button>();
    static string TempData => Path.Combine(Application.persistentDataPath, "TempData");

    static Button OpenQr()
    {
        // type_serv 5 opens QRScene. One step lets the scene finish starting before the scan
        // button is returned.
        Harness.Start("type_serv", "5");
        Assert.True(Harness.RunUntil(() => Harness.Scene == "QRScene"));
        EngineHost.Step();
        return Btn("btn_scann_qr");
    }

    [Fact]
    public void QrCodeIsDownloadedUnpackedShownAndSpokenThenStopAndExitCleanUp()
    {
        Button scan = OpenQr();
        // Scanning must speak the model's description and unpack the .obj into TempData/<code>/.
        string said = Harness.Printed(() => { scan.onClick.Invoke(); Harness.RunUntil(() => GameObject.Find("QRCaldaren_zapato_android") != null, 5); });
        Assert.Contains("[speech] Zapato deportivo de cuero, hecho en Bogotá.", said);
        Assert.True(File.Exists(Path.Combine(TempData, "QRCaldaren_zapato_android", "QRCaldaren_zapato_android.obj")));
        EngineHost.Step();
        GameObject shown = GameObject.Find("QRCaldaren_zapato_android");
        // The model appears three units in front of the origin and carries a lookat component.
        Assert.Equal(new Vector3(0, 0, 3), shown.transform.position);
        Assert.NotNull(shown.GetComponent<lookat>());

        // Pressing scan again removes the shown model. Exiting then asks the host to return and
        // deletes TempData.
        scan.onClick.Invoke();
        EngineHost.Step();
        Assert.Null(GameObject.Find("QRCaldaren_zapato_android"));
        said = Harness.Printed(() => { Btn("btn_back_ajuste_us").onClick.Invoke(); EngineHost.Step(); });
        Assert.Contains("[host] ReturnToMainActivity", said);
        Assert.False(Directory.Exists(TempData));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void OnlyCodesOfTheAcceptedFormAreAskedForAndUnknownOnesAreSpokenInvalid()
    {
        Button scan = OpenQr();
        // "hola" does not have the accepted form, so nothing is requested or spoken, the button
        // stays usable and no TempData is made.
        Scenes.QrImage("hola");
        string said = Harness.Printed(() => { scan.onClick.Invoke(); EngineHost.RunFrames(30); });
        Assert.DoesNotContain("[speech]", said);
        Assert.True(scan.interactable);
        Assert.False(Directory.Exists(TempData));

        Scenes.QrImage("QRCaldaren_nada_android");
        // A code of the accepted form that names no model is spoken as invalid, even when scan is
        // pressed twice.
        said = Harness.Printed(() => { scan.onClick.Invoke(); scan.onClick.Invoke(); EngineHost.RunFrames(30); });
        Assert.Contains("[speech] Código QR invalido", said);
    }

    [Fact]
    public void AfterARestartACodeIsHandledOnce()
    {
        OpenQr();
        EngineHost.UnitySendMessage("SceneController", "restartUnity", "");
        Assert.True(Harness.RunUntil(() => Harness.Scene == "Piso1") && Harness.RunUntil(() => Harness.Scene == "QRScene"));
        EngineHost.Step();
        string said = Harness.Printed(() => { Btn("btn_scann_qr").onClick.Invoke(); EngineHost.RunFrames(30); });
        // In the 30 frames after the restart and reopen, exactly one line may speak the shoe
        // description.
        Assert.Single(said.Split('\n'), l => l.StartsWith("[speech] Zapato"));
    }

    [Fact]
    public void DamagedZipIsNotUnpacked()
    {
        OpenQr();
        var ms = new MemoryStream();
        using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
        using (Stream s = zip.CreateEntry("roto.txt", CompressionLevel.NoCompression).Open())
            s.Write(System.Text.Encoding.Unicode.GetBytes("texto"));
        byte[] bytes = ms.ToArray();
        // A zip local header is 30 bytes followed by the entry name. This index is therefore the
        // byte just past "roto.txt", and flipping it damages the entry.
        bytes[30 + "roto.txt".Length] ^= 0xFF;
        string path = Path.Combine(Application.persistentDataPath, "roto.zip");
        File.WriteAllBytes(path, bytes);
        // The damaged archive goes straight to the download callback, which must not create
        // TempData/roto and must not speak.
        string said = Harness.Printed(() => { DelegateManager.setDataFromServer(path, "roto"); EngineHost.Step(); });
        Assert.False(Directory.Exists(Path.Combine(TempData, "roto")));
        Assert.DoesNotContain("[speech]", said);
    }

    [Fact]
    public void View360LoadsTheImageTurnsWithADragOpensInfoAndGoesBack()
    {
        // With check_sensor_gyro set to 0, the view is turned by dragging. The test image is only
        // two pixels wide.
        Harness.Start("type_serv", "4", "check_sensor_gyro", "0");
        Assert.True(Harness.RunUntil(() => GameObject.Find("ui_vr_explorer") != null));
        Assert.Null(GameObject.Find("ui_load"));
        Assert.Equal(2, GameObject.Find("domo_view").GetComponent<Renderer>().material.mainTexture.width);
        // A 300-pixel drag to the right turns t_us to about 80 degrees and hides the 360 hint
        // icon.
        Touches.Drag(new Vector2(500, 900), new Vector2(800, 900), 10);
        Assert.InRange(GameObject.Find("t_us").transform.eulerAngles.y, 79, 81);
        Assert.Null(GameObject.Find("ico_360"));
        Btn("btn_info").onClick.Invoke();
        Assert.NotNull(GameObject.Find("ui_info"));
        Btn("btn_info_back").onClick.Invoke();
        Assert.Null(GameObject.Find("ui_info"));
        Assert.Contains("[host] ReturnToMainActivity", Harness.Printed(() => Btn("btn_vr_back").onClick.Invoke()));
    }

    [Fact]
    public void View360WithoutAnUrlUsesTheFallbackAndFollowsTheGyroAndCompass()
    {
        // An empty url_360 falls back to a built-in image. The view must still follow the gyro and
        // the compass.
        Harness.Start("type_serv", "4", "url_360", "");
        Assert.True(Harness.RunUntil(() => GameObject.Find("ui_vr_explorer") != null));
        Input.gyro.attitude = Quaternion.Euler(10, 20, 30);
        Input.compass.trueHeading = 90;
        EngineHost.Step();
        // The expected rotation wraps the gyro attitude as Euler(90,180,0) * attitude *
        // Euler(0,0,180).
        Quaternion expected = Quaternion.Euler(90, 180, 0) * Input.gyro.attitude * Quaternion.Euler(0, 0, 180);
        Assert.True(Quaternion.Angle(expected, GameObject.Find("t_us").transform.rotation) < 0.1f);
        // The compass icon's z angle equals the true heading of 90, compared to one decimal place.
        Assert.Equal(90, GameObject.Find("compassIcon").transform.eulerAngles.z, 1);
    }

    [Fact]
    public void ArPlacesTheUserFromTheGpsRefreshesItAndPlaysTheCamera()
    {
        Harness.Start("type_serv", "2", "company_id", "501", "lat", "4.65", "lon", "-74.05");
        Assert.True(Harness.RunUntil(() => Harness.Scene == "ArScene"));
        Transform user = GameObject.Find("coo_usuario").transform;
        Assert.True(Harness.RunUntil(() => user.position != Vector3.zero, 5));
        // The fix lon -74.05, lat 4.65 gives northing 514052.49 and easting 605374.54. Their last
        // four digits times ten are 40524.9, used as x, and 53745.4, used negated as z.
        Assert.Equal(40524.9f, user.position.x, 5f);
        Assert.Equal(-53745.4f, user.position.z, 5f);
        Input.location.SetFix(4.66f, -74.05f);
        // A later fix farther north raises the northing, so x must pass 41000.
        Assert.True(Harness.RunUntil(() => user.position.x > 41000, 6));
        Assert.True(((WebCamTexture)GameObject.Find("bg_camara").GetComponent<Renderer>().material.mainTexture).isPlaying);
        Assert.Contains("[host] ReturnToMainActivity", Harness.Printed(() => Btn("btn_back").onClick.Invoke()));
    }

    [Fact]
    public void ArWithTheLocationOffOffersRetryAndCancel()
    {
        // No lat/lon is given here. Turning location off brings up the popup. Accept closes it,
        // and cancel after a second failure asks the engine to quit.
        Harness.Start("type_serv", "2", "company_id", "501");
        Assert.True(Harness.RunUntil(() => Harness.Scene == "ArScene"));
        Assert.True(Harness.RunUntil(() => GameObject.Find("coo_usuario").transform.position != Vector3.zero, 5));
        Input.location.isEnabledByUser = false;
        Assert.True(Harness.RunUntil(() => GameObject.Find("panel_emergente_tock") != null, 6));
        Input.location.isEnabledByUser = true;
        Btn("btn_aceptar").onClick.Invoke();
        Assert.Null(GameObject.Find("panel_emergente_tock"));
        EngineHost.RunSeconds(2);
        Input.location.isEnabledByUser = false;
        Assert.True(Harness.RunUntil(() => GameObject.Find("panel_emergente_tock") != null, 6));
        Btn("btn_cancelar").onClick.Invoke();
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void ArFromTheExplorerFetchesAnotherVenueItsAwardsAndAreasFirst()
    {
        Harness.Start("type_serv", "3", "big_surface_id", "100");
        Assert.True(Harness.RunUntil(() => Harness.Scene == "Venue100"));
        EngineHost.RunFrames(10);
        // lauchArModule "200" is sent from venue 100's explorer. It must fetch venue 200's six
        // places, awards and floors before AR opens.
        EngineHost.UnitySendMessage("SceneController", "lauchArModule", "200");
        Assert.True(Harness.RunUntil(() => Harness.Scene == "ArScene"), string.Join("\n", EngineHost.Exceptions));
        Assert.Equal("200", Data.sesion_big_surface_id);
        Assert.Equal(6, Data.dataBigSurface["200"].placesOfThisBigSurface.Count);
        // Venue 200's awards of class 1 and 2 and its three floors.
        Assert.Equal(2, Data.premios_de_gransuperficie_class_1.Count);
        Assert.Single(Data.premios_de_gransuperficie_class_2);
        Assert.Equal(3, Data.PisosGS.Count);
        EngineHost.Step();
        Assert.True(((WebCamTexture)GameObject.Find("bg_camara").GetComponent<Renderer>().material.mainTexture).isPlaying);
    }

    [Fact]
    public void GpsFixIsReducedToSceneCoordinatesAlsoOnADeviceWithADecimalComma()
    {
        System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
        try
        {
            // The es-CO culture writes decimals with a comma, and both reductions must still give
            // the same numbers.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("es-CO");
            // lon -74.05 lat 4.65: UTM zone 18, easting 605374.54 m, northing 514052.49 m.
            double[] ar = new ubicar_AR().getXY(-74.05, 4.65);
            // ubicar_AR keeps the last four digits before the point, times ten: 5374.54 gives
            // 53745.4 and 4052.49 gives 40524.9. ubicar maps the same fix to its own pair, within
            // 0.05.
            Assert.Equal(53745.4, ar[0], 3.0);
            Assert.Equal(40524.9, ar[1], 3.0);
            double[] tour = new ubicar().getXY(-74.05, 4.65);
            Assert.Equal(37.45, tour[0], 0.05);
            Assert.Equal(5.25, tour[1], 0.05);
        }
        finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
    }
}
