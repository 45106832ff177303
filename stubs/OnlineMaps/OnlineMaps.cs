// Stand-in for the Online Maps asset: the map (centre, zoom, zoom range, events, drawn lines) with Web Mercator maths.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>The map. One scene unit is one map pixel at the current zoom; the map's centre is at
/// its object's origin, east along +x and north along +z of its plane. Changes are drawn (markers
/// placed, OnMapUpdated raised) in LateUpdate of the frame they happen in.</summary>
public class OnlineMaps : MonoBehaviour
{
    public static OnlineMaps instance;

    public OnlineMapsRange zoomRange;
    public event Action OnChangeZoom;
    public event Action OnMapUpdated;

    double longitude, latitude;
    int zoomValue = 3;
    bool needRedraw = true;
    readonly List<OnlineMapsDrawingLine> drawingElements = new List<OnlineMapsDrawingLine>();

    void Awake() { instance = this; }

    public int zoom
    {
        get => zoomValue;
        set
        {
            int clamped = zoomRange != null ? zoomRange.Clamp(value) : value;
            if (clamped == zoomValue) return;
            zoomValue = clamped;
            needRedraw = true;
            OnChangeZoom?.Invoke();
        }
    }

    public void SetPosition(double lng, double lat)
    {
        if (lng == longitude && lat == latitude) return;
        longitude = lng;
        latitude = lat;
        needRedraw = true;
    }

    public void SetPositionAndZoom(double lng, double lat, int z)
    {
        SetPosition(lng, lat);
        zoom = z;
    }

    public void AddDrawingElement(OnlineMapsDrawingLine element)
    {
        drawingElements.Add(element);
        needRedraw = true;
    }

    internal void Redraw() { needRedraw = true; }

    /// <summary>Offset on the map plane of (lng, lat) from the map centre, in pixels of the current zoom.</summary>
    internal Vector3 SceneOffset(double lng, double lat)
    {
        double size = 256 * Math.Pow(2, zoomValue);
        WorldPixel(lng, lat, size, out double x, out double y);
        WorldPixel(longitude, latitude, size, out double cx, out double cy);
        return new Vector3((float)(x - cx), 0, (float)(cy - y));
    }

    static void WorldPixel(double lng, double lat, double size, out double x, out double y)
    {
        double s = Math.Sin(Math.Clamp(lat, -85.05112878, 85.05112878) * Math.PI / 180);
        x = (lng + 180) / 360 * size;
        y = (0.5 - Math.Log((1 + s) / (1 - s)) / (4 * Math.PI)) * size;
    }

    void LateUpdate()
    {
        if (!needRedraw) return;
        needRedraw = false;
        OnlineMapsControlBase3D control = GetComponent<OnlineMapsControlBase3D>();
        if (control != null) control.PlaceMarkers(this);
        OnMapUpdated?.Invoke();
    }
}

public class OnlineMapsRange
{
    public int min, max, minLimit, maxLimit;

    public OnlineMapsRange(int min, int max, int minLimit, int maxLimit)
    {
        this.minLimit = minLimit;
        this.maxLimit = maxLimit;
        this.min = Math.Clamp(min, minLimit, maxLimit);
        this.max = Math.Clamp(max, this.min, maxLimit);
    }

    public int Clamp(int value) => Math.Clamp(value, min, max);
}

/// <summary>A line through (lng, lat) points drawn over the map.</summary>
public class OnlineMapsDrawingLine
{
    public List<Vector2> points;
    public Color color;

    public OnlineMapsDrawingLine(IEnumerable<Vector2> points, Color color)
    {
        this.points = new List<Vector2>(points);
        this.color = color;
    }
}
