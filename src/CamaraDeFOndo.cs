using UnityEngine;

using UnityEngine.UI;

/// <summary>
/// Holds a webcam texture and a RawImage target, but Start and Update do nothing.
/// </summary>
public class CamaraDeFOndo : MonoBehaviour
{
    private WebCamTexture webcamTexture;

    public RawImage img_text;
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
}
