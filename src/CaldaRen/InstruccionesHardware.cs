/*
 * Bridges to the Android side of the app. Each method gets the current activity through the Unity
 * player class and passes it to a static Java method on a custom player activity class, either to
 * return to the main activity or to request the prize list. The two-argument Exit can first save
 * scene data to cache through the RoleScene component before handing control back.
 */
using UnityEngine;

namespace CaldaRen
{
    public class InstruccionesHardware
    {
        public InstruccionesHardware()
        {

        }



        public static void Exit(GameObject sceneController)
        {
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject androidActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaClass playerActivity = new AndroidJavaClass("com.lantedex.unity.UnityPlayerActivity");
            playerActivity.CallStatic("ReturnToMainActivity", androidActivity);
        }

        /// <summary>
        /// The save runs before the Java call. When the flag is true, sceneController must carry a
        /// RoleScene component, or GetComponent returns null and the call throws.
        /// </summary>
        public static void Exit(GameObject sceneController, bool saveDataInCache)
        {
            if(saveDataInCache)
            {
                sceneController.GetComponent<RoleScene>().saveDataInCache();
            }
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject androidActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaClass playerActivity = new AndroidJavaClass("com.lantedex.unity.UnityPlayerActivity");
            playerActivity.CallStatic("ReturnToMainActivity", androidActivity);
        }

        public static void getMyPrizes()
        {
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject androidActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaClass playerActivity = new AndroidJavaClass("com.lantedex.unity.UnityPlayerActivity");
            playerActivity.CallStatic("getMyPrizes", androidActivity);
        }
    }
}
