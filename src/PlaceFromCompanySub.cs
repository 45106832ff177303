/// <summary>
/// Value type linking a place_id to both a company_id and a bigCompany_id.
/// </summary>
public struct PlaceFromCompanySub {
    public string place_id;
    public string company_id;
    public string bigCompany_id;
}
