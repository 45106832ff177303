/*
 * Shows a device camera on the WebMat material. Start chooses a camera and creates a WebCamTexture
 * without playing it. iniciarCamara, which the explore controller calls when the AR view opens,
 * builds a fresh texture and plays it, and detenerCamara stops it when that view closes.
 * updateLayout scales this object and sets the main camera's orthographic size from the video
 * rotation angle.
 */
using UnityEngine;

public class VideoTextureExplorer : MonoBehaviour
{
    WebCamTexture webCamTexture;
    WebCamDevice webCamDevice;
    public Material WebMat;
    Color32[] colors;

    public bool shouldUseFrontFacing;

    Texture2D texture;


    int width=Screen.height/2;
    int height=Screen.width/2;

    // Start is called before the first frame update
    void Start()
    {
        // Screen.width * 100 / Screen.height runs in integer division before becoming a float. On
        // 1080x1920 this gives 56, then 56*2560/100 = 1433.6, and height = 1433/2 = 716 because
        // the cast happens before the division. Width is fixed at 1325. Both values are only the
        // requested size.
        float totalPixelScreen = Screen.width * 100 / Screen.height;
        float percentPixelNeeded=totalPixelScreen*2560/100;
        width = 1325;
        height =(int)percentPixelNeeded/2;
        // Uses the first camera device facing the way shouldUseFrontFacing asks, else the first
        // one; this throws when the device list is empty.
        webCamDevice = WebCamTexture.devices[0];
        foreach (WebCamDevice device in WebCamTexture.devices) if (device.isFrontFacing == shouldUseFrontFacing) { webCamDevice = device; break; }
        // Created but not played here; the feed starts only in iniciarCamara.
        webCamTexture = new WebCamTexture(webCamDevice.name, width, height);
        Debug.Log("width " + webCamTexture.width + " height " + webCamTexture.height + " fps " + webCamTexture.requestedFPS);

        WebMat.mainTexture = webCamTexture;

    }

    private void updateLayout()
    {
        
        gameObject.transform.localRotation = Quaternion.identity;
        float totalPixelScreen = Screen.width * 100 / Screen.height;
        float percentPixelNeeded = totalPixelScreen * 2560 / 100;

        // Height scale comes from the same screen ratio. On 1080x1920 it is 1433.6*0.1/2+1 =
        // 72.68, against a fixed width of 133.5.
        gameObject.transform.localScale = new Vector3(133.5f, percentPixelNeeded*0.1f/2 + 1, 1);

        if (webCamTexture.videoRotationAngle == 90 || webCamTexture.videoRotationAngle == 270)
        {
            gameObject.transform.eulerAngles = new Vector3(0, 0, -90);
        }

        float baseWidth = 0;
        float baseHeight = 0;

        // At 90 or 270 degrees the quad is turned, so its x and y scales swap roles. Any other
        // angle leaves both bases at 0.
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

        float widthRatio = Screen.width / baseWidth;
        float heightRatio = Screen.height / baseHeight;

        // Fits the quad in the view. For 1080x1920 at angle 0, the ratios are 8.09 and 26.4, so
        // the size is 133.5*1920/1080/2 = 118.67.
        if (widthRatio < heightRatio)
        {
            Camera.main.orthographicSize = baseWidth * Screen.height / Screen.width / 2;
        }
        else
        {
            Camera.main.orthographicSize = baseHeight / 2;
        }

    }



    private void Update()
    {
    }


    public void iniciarCamara()
    {
        float totalPixelScreen = Screen.width * 100 / Screen.height;
        float percentPixelNeeded = totalPixelScreen * 2560 / 100;
        width = 1325;
        height = (int)percentPixelNeeded / 2;
        // Repeats Start's device choice and builds a new texture, so each call replaces the
        // previous one.
        webCamDevice = WebCamTexture.devices[0];
        foreach (WebCamDevice device in WebCamTexture.devices) if (device.isFrontFacing == shouldUseFrontFacing) { webCamDevice = device; break; }
        webCamTexture = new WebCamTexture(webCamDevice.name, width, height);
        Debug.Log("width " + webCamTexture.width + " height " + webCamTexture.height + " fps " + webCamTexture.requestedFPS);

        webCamTexture.Play();

        WebMat.mainTexture = webCamTexture;
    }

    public void detenerCamara()
    {
        // Guards calls made before any texture has been created.
        if (webCamTexture != null)
        {
            webCamTexture.Stop();
        }
    }


}
