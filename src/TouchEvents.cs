/*
 * Each frame, a one-finger drag rotates the camera about its own z axis by half the horizontal
 * movement, so a 20-pixel drag turns it 10 degrees.
 */
using UnityEngine;

public class TouchEvents : MonoBehaviour {

    public Camera camara;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        Rotar();
	}

    void alejar()
    {
        // Each call narrows the orthographic view by 0.5 units, and acercar widens it by the same
        // amount.
        camara.orthographicSize = camara.orthographicSize - 0.5f;

    }

    void acercar()
    {
        camara.orthographicSize = camara.orthographicSize + 0.5f;
    }

    void Rotar()
    {
        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                Vector2 touchDeltaPosition = Input.GetTouch(0).deltaPosition;
                camara.transform.Rotate(0, 0, touchDeltaPosition.x * 0.5f);
            }
        }
    }
}
