/*
 * Groups one big surface's list of places with its company name, id, sub value, logo URL and 360
 * URL, all set once by the constructor.
 */
using System.Collections.Generic;

/// <summary>
/// Datos de una gran superficie guardados en SceneDataContainer.dataBigSurface por su id.
/// </summary>
public class DataBigSurface
{
    public List<Locales> placesOfThisBigSurface;
    public string sesion_company_name;
    public string sesion_company_id;
    public string sesion_company_sub;
    public string company_logo_url;
    public string url_360;

    /// <summary>
    /// The places list is kept by reference, so later changes to the caller's list also show here.
    /// </summary>
    public DataBigSurface(List<Locales> _places, string _company_name, string _company_id, string _company_sub, string _company_logo_url, string _url_360)
    {
        placesOfThisBigSurface = _places;
        sesion_company_name = _company_name;
        sesion_company_id = _company_id;
        sesion_company_sub = _company_sub;
        company_logo_url = _company_logo_url;
        url_360 = _url_360;
    }
}
