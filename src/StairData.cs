/*
 * Holds a stair's level number, reachable both as a field and as a property.
 */
using UnityEngine;

public class StairData : MonoBehaviour
{
    public int levelStair;

    public int LevelStair
    {
        get
        {
            return levelStair;
        }

        set
        {
            levelStair = value;
        }
    }
}
