using UnityEngine;

/// <summary>
/// No state or behaviour yet; constructing it has no effect.
/// </summary>
public class MakePrefabs {

    // Use this for initialization
    public MakePrefabs()
    {
        
    }
}
