using UnityEngine;

/// <summary>
/// Kept on each building marker: its service id and the scale and rotation it was loaded with.
/// </summary>
public class BuildingData : MonoBehaviour
{
    public string self_id;
    public Vector3 self_scale;
    public Vector3 self_rotation;
}
