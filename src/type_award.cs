using UnityEngine;

/// <summary>
/// Data-only component carrying two string ids, with no behaviour of its own.
/// </summary>
public class type_award : MonoBehaviour {
    public string type_id;
    public string class_id;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
