using UnityEngine;

namespace CaldaRen
{
    public class InstruccionesHardware
    {
        public InstruccionesHardware()
        {

        }



        public static void Exit(GameObject _evs)
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject androidActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaClass jc1 = new AndroidJavaClass("com.lantedex.unity.UnityPlayerActivity");
            jc1.CallStatic("ReturnToMainActivity", androidActivity);
        }

        public static void Exit(GameObject _evs, bool saveDataInCache)
        {
            if(saveDataInCache)
            {
                _evs.GetComponent<RoleScene>().saveDataInCache();
            }
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject androidActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaClass jc1 = new AndroidJavaClass("com.lantedex.unity.UnityPlayerActivity");
            jc1.CallStatic("ReturnToMainActivity", androidActivity);
        }

        public static void getMyPrizes()
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject androidActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaClass jc1 = new AndroidJavaClass("com.lantedex.unity.UnityPlayerActivity");
            jc1.CallStatic("getMyPrizes", androidActivity);
        }
    }
}
