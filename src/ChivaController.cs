/*
 * Component holding a road index, a direction flag and an integer Identifier.
 */
using UnityEngine;

public class ChivaController : MonoBehaviour {
    public int indexRoad;
    public bool direction;
    public int Identifier;

	void Start () {
		
	}
	
	
}
