/// <summary>
/// Value type grouping an int piso, a string id and a bool estado.
/// </summary>
public struct DireccionPendiente
{
    public int piso;
    public string id;
    public bool estado;
}
