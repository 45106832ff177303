/// <summary>
/// Value type pairing two place ids with two company ids, matched by suffix.
/// </summary>
public struct Multivirtualtour {
    public string idPlace1;
    public string idPlace2;
    public string companyId1;
    public string companyId2;
}
