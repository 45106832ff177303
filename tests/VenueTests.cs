/*
 * These tests check two parts of venue loading. One is the logo-cache bookkeeping in
 * BigSurfacesCached.dat, which keeps at most five venue ids and deletes the folder of any id it
 * drops. The other is switching to a linked venue while offline, where cancel stays put and retry
 * loads the venue.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The venue bootstrap that RoleScene does in every venue scene.</summary>
public class VenueTests
{
    [Fact]
    public void LogoCacheKeepsTheFiveLatestVenues()
    {
        Harness.Start("type_serv", "3", "big_surface_id", "100", "place_id", "1001");
        string data = Application.persistentDataPath;
        // The list is seeded full with five ids, and each id gets a folder.
        File.WriteAllLines(Path.Combine(data, "BigSurfacesCached.dat"), new[] { "1", "2", "3", "4", "5" });
        foreach (string id in new[] { "1", "2", "3", "4", "5" }) Directory.CreateDirectory(Path.Combine(data, "PlaceCache", id));
        Assert.True(Harness.RunUntil(() => Directory.Exists(Path.Combine(data, "PlaceCache", "100"))));
        // Visiting venue 100 drops the oldest id, "1", and deletes its folder. The new id is
        // appended last, so the oldest id always sits on the first line.
        Assert.Equal(new[] { "2", "3", "4", "5", "100" }, File.ReadAllLines(Path.Combine(data, "BigSurfacesCached.dat")));
        Assert.False(Directory.Exists(Path.Combine(data, "PlaceCache", "1")));
    }

    [Fact]
    public void OfflineVenueSwitchOffersRetryThatLoadsItAndCancelThatStops()
    {
        Harness.Start("type_serv", "3", "big_surface_id", "100", "place_id", "1001");
        Assert.True(Harness.RunUntil(() => GameObject.Find("lblBigSurfaceName")?.GetComponent<Text>().text.Length > 0));
        try
        {
            Application.internetReachability = NetworkReachability.NotReachable;
            Vector3 link = Camera.main.WorldToScreenPoint(GameObject.Find("link_venue_200").transform.position);
            // The link's world position is turned into a screen point so that the tap hits it.
            Touches.Tap(new Vector2(link.x, link.y));
            Assert.True(Harness.RunUntil(() => GameObject.Find("btnReload") != null, 5));
            GameObject.Find("btnCancelLoad").GetComponent<Button>().onClick.Invoke();
            // Cancel leaves the reload button in place, and the app stays on Venue100 for five
            // seconds.
            Assert.True(GameObject.Find("btnReload") != null);
            EngineHost.RunSeconds(5);
            Assert.Equal("Venue100", Harness.Scene);
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            // With the network back, reload opens Venue200.
            GameObject.Find("btnReload").GetComponent<Button>().onClick.Invoke();
            Assert.True(Harness.RunUntil(() => Harness.Scene == "Venue200"));
        }
        finally { Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
    }
}
