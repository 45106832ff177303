/*
 * Drives whole scenes end to end: each test starts a scene through Harness, feeds it text commands
 * through Program.Run (frames, click, drag, touch, back, uidrag, compass) or steps EngineHost
 * directly, then checks which objects Find still sees, their transforms and the active scene. Most
 * tests end by requiring that EngineHost recorded no exceptions.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DemoTests
{
    [Fact]
    public void LevelButtonDownloadsItsBundleAndOpensItsScene()
    {
        Harness.StartScene("LevelPicker");
        Program.Run("frames 1");
        Program.Run("click btnLevel3");
        // The 5-second limit gives RunUntil at most 150 frames (5 × 30) for the download and the
        // scene switch.
        Assert.True(Harness.RunUntil(() => Harness.Scene == "Level3", 5));
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>
    /// Relies on Find returning null for inactive objects as well as for missing ones, so it tells
    /// hidden views from shown ones.
    /// </summary>
    static bool Active(string name) => GameObject.Find(name) != null;

    [Fact]
    public void ShoeDemoGoesExploreDescriptionArAndStepsBack()
    {
        // A unique temp PNG of 40 × 30 pixels becomes the camera source; the finally block clears
        // the path and deletes the file, so no later test picks up this image.
        string image = Path.Combine(Path.GetTempPath(), "vt-shoe-" + System.Guid.NewGuid().ToString("N") + ".png");
        File.WriteAllBytes(image, new Texture2D(40, 30).EncodeToPNG());
        WebCamTexture.SourceImagePath = image;
        try
        {
            Harness.StartScene("ShoeDemo");
            Program.Run("frames 1");
            // A finger put down on the stand and kept down onto the shoe opens the description only.
            Program.Run("drag 540 960 540 406 1");
            Assert.True(Active("camara_descripcion") && !Active("camara_ar"));
            Program.Run("back");
            Program.Run("touch 540 960");
            Assert.True(Active("camara_descripcion") && !Active("camara_explorar") && !Active("camara_ar"));
            Program.Run("touch 540 406");
            Assert.True(Active("camara_ar") && !Active("camara_descripcion") && !Active("luz"));
            var feed = (WebCamTexture)GameObject.Find("video_ar").GetComponent<VideoTextureExplorer>().WebMat.mainTexture;
            // The feed's size must match the 40 × 30 image written above, which shows the AR view
            // reads that file.
            Assert.True(feed.isPlaying && feed.width == 40 && feed.height == 30);
            Program.Run("drag 300 1500 330 1500");
            Assert.Equal(320, GameObject.Find("ar_shoe").transform.eulerAngles.y, 2);
            Program.Run("back");
            // Leaving AR must stop the camera feed and bring the light back.
            Assert.True(Active("camara_descripcion") && Active("luz") && !feed.isPlaying);
            Program.Run("back");
            Assert.True(Active("camara_explorar") && !Active("camara_descripcion"));
            // A drag that passes over the stand moves the visitor and stays in the explore view.
            Program.Run("drag 100 960 900 960");
            Assert.True(Active("camara_explorar") && GameObject.Find("User").transform.position.x > 10);
            // Going back from the explore view hands control to the host, which shows up only as a
            // printed line, so Printed captures the console while the command runs.
            Assert.Contains("[host] ReturnToMainActivity", Harness.Printed(() => Program.Run("back")));
            Assert.Empty(EngineHost.Exceptions);
        }
        finally { WebCamTexture.SourceImagePath = null; File.Delete(image); }
    }

    [Fact]
    public void SnapListSettlesOnTheNearestItemAfterADrag()
    {
        Harness.StartScene("Scripts");
        EngineHost.Step();
        GameObject scroll = GameObject.Find("scroll");
        var content = (RectTransform)GameObject.Find("content").transform;
        // The content starts at 800. After the 650-pixel drag down, 60 frames give the snap time
        // to settle, and the content must rest at 200 with item index 1 current.
        Assert.Equal(800, content.anchoredPosition.y);
        Program.Run("uidrag scroll 0 -650");
        EngineHost.RunFrames(60);
        Assert.Equal(200, content.anchoredPosition.y);
        Assert.Equal(1, scroll.GetComponent<ScrollSnapRect>()._currentitem);
    }

    [Fact]
    public void CompassArrowTurnsAgainstTheHeadingAndMarkersLieByTheirCoordinates()
    {
        Harness.StartScene("Scripts");
        Program.Run("compass 90");
        EngineHost.Step();
        // A heading of 90 must give the arrow a yaw of 270 (360 − 90), checked to three decimals.
        Assert.Equal(270, GameObject.Find("arrow").transform.eulerAngles.y, 3);
        Vector3 At(string name) => GameObject.Find(name).transform.position;
        // North is scene +x, east scene -z, in metres (0.002 degrees of latitude ~ 221 m); the user lies inside the corners.
        Assert.True(At("t_IzSup").x > At("t_IzInf").x && At("t_DerSup").x > At("t_DerInf").x);
        Assert.True(At("t_DerSup").z < At("t_IzSup").z && At("t_DerInf").z < At("t_IzInf").z);
        Assert.InRange(At("t_Us").x, At("t_IzInf").x, At("t_IzSup").x);
        Assert.InRange(At("t_Us").z, At("t_DerSup").z, At("t_IzSup").z);
        Assert.InRange(Vector3.Distance(At("t_IzSup"), At("t_IzInf")), 220, 222);
        Assert.Empty(EngineHost.Exceptions);
    }
}
