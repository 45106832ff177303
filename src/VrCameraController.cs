/*
 * Turns this object each frame to follow the device gyroscope, and wires a back button that hands
 * control to an Android activity.
 */
using UnityEngine.UI;
using UnityEngine;

public class VrCameraController : MonoBehaviour {
	public Button btn_back;

	// Use this for initialization
	void Start () {
        btn_back.onClick.AddListener(() => { Exit(); });

        Input.location.Start();
        Input.gyro.enabled = true;
	}

	void Update()
	{
        // The attitude overwrites the rotation and the fixed turns follow it, so the three calls
        // must stay in this order to give the same orientation.
        transform.rotation = Input.gyro.attitude;
        transform.Rotate(0f, 0f, 180f, Space.Self);
        transform.Rotate(90f, 180f, 0f, Space.World);
	}

	public void Exit(){
        Debug.Log("Detener Unity desde android");
        Debug.Log("Detener Unity desde android");
        // Java classes are reached through the Android bridge, so Exit needs an Android runtime;
        // it passes the current activity to the static ReturnToMainActivity.
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.lantedex.unity.UnityPlayerActivity");
        unityPlayer.CallStatic("ReturnToMainActivity", currentActivity);
    }



}
