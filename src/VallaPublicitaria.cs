/*
 * Each frame, turns this object toward the main camera about the vertical axis only.
 */
using UnityEngine;

public class VallaPublicitaria : MonoBehaviour
{
    private Camera camera;
    void Start()
    {
        camera = CaldaRen.Utilities.findOnScene("cm_camara_principal").GetComponent<Camera>();
    }

    // Update is called once per frame
    void Update()
    {
        transform.LookAt(camera.transform.position);
        // Pitch and roll are zeroed and yaw is turned a further 90 degrees, so a LookAt yaw of 30
        // gives (0, 120, 0).
        transform.eulerAngles = new Vector3(0, transform.eulerAngles.y + 90.0f, 0);
    }
}
