/*
 * These tests drive the app's startup through the harness. The host's key/value arguments fill the
 * shared SceneDataContainer and open the venue scene, and failures end up in the message label.
 * The tests then check that host messages and iOS actions restart or close the tour.
 */
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

public class StartTests
{
    [Fact]
    public void HandshakeFillsTheSessionAndOpensTheVenueScene()
    {
        // Arguments come in key, value pairs. Place 1001 is a place of venue 100, so the handshake
        // should end in scene Venue100.
        Harness.Start("type_serv", "1", "big_surface_id", "100", "place_id", "1001");
        Assert.True(Harness.RunUntil(() => Harness.Scene == "Venue100"));
        SceneDataContainer data = GameObject.Find("sceneDataComunication").GetComponent<SceneDataContainer>();
        Assert.Equal("1", data.sesionServType);
        Assert.Equal("100", data.sesion_big_surface_id);
        Assert.Equal("1001", data.local_objetivo_dalveza);
        Assert.NotEmpty(data.dataBigSurface["100"].placesOfThisBigSurface);
        // One more frame lets the venue scene attach its tour component beside RoleScene on the
        // controller.
        EngineHost.Step();
        Assert.NotNull(GameObject.Find("SceneController").GetComponent<RoleScene>().GetComponent<VirtualTourSL>());
    }

    [Fact]
    public void UnknownPlaceEndsInTheErrorMessage()
    {
        // Place 999999 is not in venue 100, so the run stays in Piso1 and shows error 4 instead of
        // throwing.
        Harness.Start("type_serv", "1", "big_surface_id", "100", "place_id", "999999");
        Assert.True(Harness.RunUntil(() => GameObject.Find("lbl_mensage_tock")?.GetComponent<UnityEngine.UI.Text>().text == errorTypes.getError(4)));
        Assert.Equal("Piso1", Harness.Scene);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void IosSpeechPermissionAnswersTwiceThenRecords()
    {
        Harness.Start("type_serv", "1", "big_surface_id", "100", "place_id", "1001");
        EngineHost.Step();
        SceneController sc = GameObject.Find("SceneController").GetComponent<SceneController>();
        // A single call followed by one frame must leave both the speech flag and the microphone
        // flag set.
        sc.verifyMicrophoneAuthorizationSpeech();
        EngineHost.Step();
        Assert.True(sc.authSpeech && sc.authMic);
    }

    [Fact]
    public void LocationOffShowsItsErrorAndRetryGoesOn()
    {
        Harness.Start("type_serv", "1", "big_surface_id", "100", "place_id", "1001");
        // With location off the label shows error 2. Turning location back on and pressing accept
        // retries and still reaches the venue.
        Input.location.isEnabledByUser = false;
        UnityEngine.UI.Text label = GameObject.Find("lbl_mensage_tock").GetComponent<UnityEngine.UI.Text>();
        Assert.True(Harness.RunUntil(() => label.text == errorTypes.getError(2)));
        Input.location.isEnabledByUser = true;
        GameObject.Find("btn_aceptar").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Assert.True(Harness.RunUntil(() => Harness.Scene == "Venue100"));
    }

    [Fact]
    public void HostRestartsTheTourAndAnIosActionEndsIt()
    {
        Harness.Start("type_serv", "1", "big_surface_id", "100", "place_id", "1001");
        Assert.True(Harness.RunUntil(() => Harness.Scene == "Venue100"));
        EngineHost.Step();
        // restartUnity passes through Piso1 and then reopens the same venue. Two frames later, iOS
        // action 2 leaves for scene limpia and sets back_unity, and only one SceneDataContainer
        // may exist, so the restart must not have left a copy.
        EngineHost.UnitySendMessage("SceneController", "restartUnity", "");
        Assert.True(Harness.RunUntil(() => Harness.Scene == "Piso1"));
        Assert.True(Harness.RunUntil(() => Harness.Scene == "Venue100"));
        EngineHost.RunFrames(2);
        SceneController sc = GameObject.Find("SceneController").GetComponent<SceneController>();
        sc.sendActionIos(2);
        EngineHost.Step();
        Assert.Equal("limpia", Harness.Scene);
        Assert.True(sc.back_unity);
        Assert.Single(Object.FindObjectsOfType<SceneDataContainer>());
    }
}
