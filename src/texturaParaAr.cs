/*
 * Opens a device camera and uses its live image as the main texture of WebMat. Start picks the
 * camera and requests a size derived from the screen aspect ratio. It plays the feed only when the
 * scene data's sesionServType is "2". updateLayout scales and rotates this object for the camera's
 * rotation and sets the main camera's orthographic size so the quad fits the screen.
 */
using UnityEngine;

public class texturaParaAr : MonoBehaviour {
    public WebCamTexture webCamTexture;
    private int width = Screen.height / 2;
    private int height = Screen.width / 2;
    public Material WebMat;

    private SceneDataContainer SceneDataComunication;
    private WebCamDevice webCamDevice;

    public bool shouldUseFrontFacing = false;

    // Use this for initialization
    void Start () {
        SceneDataComunication = CaldaRen.Utilities.findOnScene("sceneDataComunication").GetComponent<SceneDataContainer>();
        // This is integer arithmetic, truncated before the float conversion. Example: 1080x1920
        // gives 56, calculateSize 56*2560/100 = 1433.6, and a requested height of 716; the width
        // is fixed at 1325.
        float screenAspectRatio = (Screen.width * 100) / Screen.height;
        float calculateSize = ((screenAspectRatio * 2560f) / 100f);
        width = 1325;
        height = (int)calculateSize / 2;
        webCamDevice = WebCamTexture.devices[0];
        // Falls back to the first device when none has the wanted facing. With no camera at all,
        // the index throws.
        foreach (WebCamDevice device in WebCamTexture.devices) if (device.isFrontFacing == shouldUseFrontFacing) { webCamDevice = device; break; }
        webCamTexture = new WebCamTexture(webCamDevice.name, width, height);
        Debug.Log("width " + webCamTexture.width + " height " + webCamTexture.height + " fps " + webCamTexture.requestedFPS);
        if (SceneDataComunication.sesionServType.Equals("2"))
        {
            webCamTexture.Play();
        }
        WebMat.mainTexture = webCamTexture;
    }

    void updateLayout()
    {
        gameObject.transform.localRotation = Quaternion.identity;

        float screenAspectRatio = (Screen.width * 100) / Screen.height;
        float calculateSize = ((screenAspectRatio * 2560f) / 100f);

        gameObject.transform.localScale = new Vector3(133.5f, (calculateSize * 0.1f / 2 + 1), 1f);

        // A 90 or 270 degree feed is turned -90 degrees about Z, and its width and height are
        // swapped for the fit below.
        if (webCamTexture.videoRotationAngle == 90 || webCamTexture.videoRotationAngle == 270)
        {
            gameObject.transform.eulerAngles = new Vector3(0f, 0f, -90);

        }
        float baseWidth = 0;
        float baseHeight = 0;

        if (webCamTexture.videoRotationAngle == 90 || webCamTexture.videoRotationAngle == 270)
        {
            baseWidth = gameObject.transform.localScale.y;
            baseHeight = gameObject.transform.localScale.x;
        }
        else if (webCamTexture.videoRotationAngle == 0 || webCamTexture.videoRotationAngle == 180)
        {
            baseWidth = gameObject.transform.localScale.x;
            baseHeight = gameObject.transform.localScale.y;
        }

        float screenSpaceRatio = Screen.width / baseWidth;
        float inverseRatio = Screen.height / baseHeight;


        // Compares screen pixels per unit across and down. When width is the tighter fit, the
        // orthographic size comes from the width through the screen's aspect ratio; otherwise it
        // is half the height.
        if (screenSpaceRatio < inverseRatio)
        {
            Camera.main.orthographicSize = ((baseWidth * Screen.height / Screen.width) / 2);
        }
        else
        {
            Camera.main.orthographicSize = baseHeight / 2;
        }
    }

}
