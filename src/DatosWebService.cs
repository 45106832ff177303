/*
 * Plain data holders for the service answers: a place record linking place, subsidiary and company
 * parts, company details, a result and message pair, and the current company's name and logo.
 */
using System;

// clases que llena JsonUtility con las respuestas del web service (ver CaldaRen.JsonConsultas)

public class Locales
{
    public string id;
    public data_place datos_lugar;
    public companysubsidiary datos_sucursal;
    public company datos_company;
}

[Serializable]
public class data_place
{
    public string place_id;
    public string place_name_id;
    public string place_area_name;
}

[Serializable]
public class companysubsidiary
{
    public string companysubsidiary_name;
    public string companysubsidiary_image_url;
}

/// <summary>
/// This class has no fields, so the datos_company part of a place carries no data.
/// </summary>
[Serializable]
public class company
{
}

// ws 111: data_company.company
[Serializable]
public class CompanyData
{
    public string company_id;
    public string company_name_short;
    public string company_name;
    public string company_logo_url;

    /// <summary>
    /// The parameterless constructor leaves every field null.
    /// </summary>
    public CompanyData()
    {
    }

    public CompanyData(string _company_id, string _company_name_short, string _company_name, string _company_logo_url)
    {
        company_id = _company_id;
        company_name_short = _company_name_short;
        company_name = _company_name;
        company_logo_url = _company_logo_url;
    }
}

[Serializable]
public class data_winer
{
    public string result;
    public string message;
}

[Serializable]
public class company_current_company
{
    public string company_name;
    public string company_logo_url;
}
