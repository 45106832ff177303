/// <summary>
/// Value type linking a place_id to a bigcompany_id as two strings.
/// </summary>
public struct PlaceFromBigCompany {
    public string place_id;
    public string bigcompany_id;
}
