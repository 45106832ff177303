// Stand-in for the Online Maps asset: the 3D control with its markers, and the location service.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Keeps the 3D markers of the map on the same object; their instances are children of it.</summary>
public class OnlineMapsControlBase3D : MonoBehaviour
{
    public static OnlineMapsControlBase3D instance;

    readonly List<OnlineMapsMarker3D> markers = new List<OnlineMapsMarker3D>();

    float pinchStart;
    int pinchZoom;

    void Awake() { instance = this; }

    /// <summary>Two fingers zoom the map: each doubling of their distance is one level in, each halving one out.</summary>
    void Update()
    {
        OnlineMaps map = GetComponent<OnlineMaps>();
        if (Input.touchCount != 2 || map == null) { pinchStart = 0; return; }
        float spread = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
        if (pinchStart == 0 || Input.GetTouch(1).phase == TouchPhase.Began) { pinchStart = spread; pinchZoom = map.zoom; return; }
        map.zoom = pinchZoom + (int)System.Math.Round(System.Math.Log(spread / pinchStart, 2));
    }

    public OnlineMapsMarker3D AddMarker3D(Vector2 lngLat, GameObject prefab)
    {
        OnlineMapsMarker3D marker = new OnlineMapsMarker3D(this, Instantiate(prefab, transform), lngLat.x, lngLat.y);
        markers.Add(marker);
        RequestRedraw();
        return marker;
    }

    internal void RequestRedraw()
    {
        OnlineMaps map = GetComponent<OnlineMaps>();
        if (map != null) map.Redraw();
    }

    internal void PlaceMarkers(OnlineMaps map)
    {
        foreach (OnlineMapsMarker3D marker in markers)
            if (marker.instance) marker.instance.transform.localPosition = map.SceneOffset(marker.longitude, marker.latitude);
    }
}

public class OnlineMapsMarker3D
{
    readonly OnlineMapsControlBase3D control;
    bool enabledValue = true;
    internal double longitude, latitude;

    public GameObject instance;
    /// <summary>Kept for the caller; the stand-in map has no visible area to hide markers outside of.</summary>
    public bool checkMapBoundaries = true;

    internal OnlineMapsMarker3D(OnlineMapsControlBase3D control, GameObject instance, double lng, double lat)
    {
        this.control = control;
        this.instance = instance;
        longitude = lng;
        latitude = lat;
    }

    public Transform transform => instance ? instance.transform : null;

    public Vector2 position
    {
        get => new Vector2((float)longitude, (float)latitude);
        set => SetPosition(value.x, value.y);
    }

    public bool enabled
    {
        get => enabledValue;
        set
        {
            enabledValue = value;
            if (instance) instance.SetActive(value);
        }
    }

    /// <summary>Moves the marker to (lng, lat); the map places it when it next draws.</summary>
    public void SetPosition(double lng, double lat)
    {
        longitude = lng;
        latitude = lat;
        control.RequestRedraw();
    }
}

public class OnlineMapsLocationService : MonoBehaviour
{
    public static OnlineMapsLocationService instance;

    void Awake() { instance = this; }
}
