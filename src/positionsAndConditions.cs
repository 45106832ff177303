using System;
using UnityEngine;

/// <summary>
/// A point of the route: a station (with its name) or a plain bend of the line.
/// </summary>
[Serializable]
public class positionsAndConditions
{
    public Vector2 coord;
    public bool isEstation;
    public string station_name;

    public positionsAndConditions(Vector2 _coord, bool _isEstation, string _station_name)
    {
        coord = _coord;
        isEstation = _isEstation;
        station_name = _station_name;
    }
}
