/// <summary>
/// Value type grouping a category's icon id, name, id and boolean state.
/// </summary>
public struct CurrentDataCategory
{
    public string categoryIconId;
    public string categoryName;
    public string categoryId;
    public bool state;
}
