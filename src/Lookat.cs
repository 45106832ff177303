/*
 * Chooses a behavior once at startup from the object's tag: objects tagged LetreroEstatico keep
 * facing the main camera, and every other object spins about the world vertical axis.
 */
using UnityEngine;

public class lookat : MonoBehaviour {
    private Transform targetAR, target;
    // Use this for initialization
	void Start () {
        targetAR = null;
        target = null;
        
        if (tag == "LetreroEstatico")
        {
            target = GameObject.Find("cm_camara_principal").GetComponent<Transform>();
        }
        else if(tag == "AssetsObject")
        {
            targetAR = GameObject.Find("cm_camara_principal").GetComponent<Transform>();
        }
        else
        {
            targetAR = GameObject.Find("coo_usuario").GetComponent<Transform>();
        }
	}
	
	// Update is called once per frame
	void Update () {
        // Only the null check on targetAR matters; its transform is never read. The spin is 50
        // degrees per second whatever the frame rate.
        if (targetAR != null)
        {
            transform.Rotate(0, 50 * Time.deltaTime, 0, Space.World);
        }

        if(target != null)
        {
            transform.LookAt(target);
        }
	}
}
