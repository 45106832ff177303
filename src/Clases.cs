/*
 * Plain data types that Unity's JsonUtility fills from web-service replies, so each public field
 * name must match its JSON key exactly, and most values arrive as text. The Wrapper classes mirror
 * the reply tree ws_response.data with its prize and area arrays, and their constructors start
 * every list empty.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;

// todas las clases que son usadas

public class data_categories
{
    public string companycategory_id;
    public string companycategory_name;
    public string companycategory_company_id;
    public string companycategory_iconografia_id;
}

/// <summary>
/// Position, rotation and scale arrive as separate text fields and must be parsed before use.
/// </summary>
public class building
{
    public string building_id;
    public string building_name;
    public string building_latitude;
    public string building_longitude;
    public string building_rotx;
    public string building_roty;
    public string building_rotz;
    public string building_scalex;
    public string building_scaley;
    public string building_scalez;
    public string distance;
}

[Serializable]
public class WrapperWsPrizeObject
{
    public WrapperWsResponse ws_response;
    public string ws_code_status;
    public string ws_result;
    public string ws_result_message;
    public string ws_result_docs;
}

[Serializable]
public class WrapperWsResponse
{
    public WrapperData data;

    public WrapperWsResponse()
    {
        data = new WrapperData();
    }
}

[Serializable]
public class WrapperData
{
    /// <summary>
    /// JsonUtility can fill these lists because both element types are marked Serializable.
    /// </summary>
    public List<WrapperDataPrizesActives> data_prizes_actives;
    public List<WrapperBigSurfaceAreas> data_area;

    public WrapperData()
    {
        data_prizes_actives = new List<WrapperDataPrizesActives>();
        data_area = new List<WrapperBigSurfaceAreas>();
    }
}

[Serializable]
public class WrapperDataPrizesActives
{
    public string prize_id;
    public string prize_bigcompany_id;
    public string prize_company_id;
    public string prize_area_id;
    public string prize_radio;
    public string prize_object_class;
    public string prize_object_type;
    public string prize_title;
    public string prize_title_captured;
    public string prize_description_captured;
    public string prize_latitude;
    public string prize_longitude;
    public string prize_color;
    public string prize_duration_id;
    public string prize_state_id;
    public string company_picture_url;
    public string companysubsidiary_name;
}
public struct Coordinate
{
    public double latitude;
    public double longitude;

    /// <summary>
    /// Takes longitude first and latitude second, the reverse of the field order, so swapped
    /// arguments silently swap the coordinates.
    /// </summary>
    public Coordinate(double _longitude, double _latitude)
    {
        latitude = _latitude;
        longitude = _longitude;
    }
}

[Serializable]
public class BigSurfacesSerialized
{
    /// <summary>
    /// Initialized inline, so a new instance holds an empty id list.
    /// </summary>
    public List<string> bigSurfacesId = new List<string>();
}

// wrapper para convertir json
[Serializable]
public class WrapperBigSurfaceAreas
{
    public string area_id;
    public string area_name;
}
[Serializable]
public class dataAssetBundleScene
{

}
