/// <summary>
/// Value type holding a version string and an id string, without behaviour.
/// </summary>
public struct DataAssetBundle
{
    public string version;
    public string id;
}
