/*
 * Stores one public level number on a scene object for lookup.
 */
using UnityEngine;

public class DataItemSelectLevel : MonoBehaviour
{
    public int myLevel;
}
