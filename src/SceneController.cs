/*
 * Bridges the Unity scene and its host app, calling iOS functions linked into the player through
 * the "__Internal" externs and Android methods through static AndroidJavaClass calls. None of
 * these calls returns a value; the string-taking u_get_* methods store each value they receive on
 * the Inicializador component of the same GameObject. On Android, getServType starts the flow, and
 * u_get_type_serv then requests a set of values that depends on the service type. Speech input
 * first checks two permissions, starts recording only when both are granted, and routes recognised
 * text to the tour component chosen by RoleScene.type. u_terminate_Unity swaps to the "limpia"
 * scene and raises back_unity.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Runtime.InteropServices;
using System;
using CaldaRen;

public class SceneController : MonoBehaviour
{
    /// <summary>
    /// Cleared in Start and set to true only by u_terminate_Unity, so it tells whether the Unity
    /// side has been torn down since the component started.
    /// </summary>
    public bool back_unity;

    /// <summary>
    /// Each extern below is resolved from native code linked into the iOS player and returns void.
    /// </summary>
    [DllImport("__Internal")]
    private static extern void get_u_id();
    [DllImport("__Internal")]
    private static extern void get_token();
    [DllImport("__Internal")]
    private static extern void get_companyId();
    [DllImport("__Internal")]
    private static extern void get_place_id();
    [DllImport("__Internal")]
    private static extern void get_type_serv();
    [DllImport("__Internal")]
    private static extern void get_big_surface_id();
    [DllImport("__Internal")]
    private static extern void get_company_id();
    [DllImport("__Internal")]
    private static extern void terminateUnity();
    [DllImport("__Internal")]
    private static extern void get_big_surface_url_logo();
    [DllImport("__Internal")]
    private static extern void get_company_sub();
    [DllImport("__Internal")]
    private static extern void get_url_360();
    [DllImport("__Internal")]
    private static extern void get_big_surface_name();
    
    //Ios background 
    [DllImport("__Internal")]
    private static extern void unityRequestAction(int action);
    [DllImport("__Internal")]
    private static extern void unityPresentAlert(string msg);
    [DllImport("__Internal")]
    private static extern void unityTextToSpeech(string msg);
    [DllImport("__Internal")]
    private static extern void get_language();
    //Ios Speech
    [DllImport("__Internal")]
    private static extern void verifyMicrophoneAuthorization();
    [DllImport("__Internal")]
    private static extern void startRecordingSpeech();
    [DllImport("__Internal")]
    private static extern void stopRecordingSpeech();
    /// <summary>
    /// Each flag is set only by its own exact reply string in u_get_error_speech and cleared at the
    /// start of each permission round.
    /// </summary>
    public bool authSpeech;
    public bool authMic;
    public float timeLeft;
    /// <summary>
    /// Number of permission replies still awaited in the current round; 2 means none has arrived
    /// yet.
    /// </summary>
    private int permissionCount;

    void Start()
    {
        // Switches off all output through Debug, including the many LogError calls in this class,
        // so none of them appears while this is false.
        Debug.unityLogger.logEnabled = false;
        back_unity = false;
        authSpeech = false;
        authMic = false;
        timeLeft = 0.5f;
        permissionCount = 2;
    }

    public void sendActionIos(int idAction)
    {
        // The native action is requested first, and then the Unity side is torn down right away,
        // so the scene always changes to "limpia" whatever the native side does with the action.
        unityRequestAction(idAction);
        u_terminate_Unity();
    }

    // Metodo de verificacion de microfono y speech
    public void verifyMicrophoneAuthorizationSpeech()
    {
        Debug.LogError("verificar autorizacion");
        // Each round starts without the permissions of the last one.
        authSpeech = false;
        authMic = false;
        // Only asks the native side to check; the outcome arrives through u_get_error_speech. The
        // flags are reset here but permissionCount is not.
        verifyMicrophoneAuthorization();
    }
    public void u_get_error_speech(string _authSpeech)
    {
        // The match is exact and case-sensitive; any other reply string sets no flag but still
        // counts as one of the two replies. Example: "Autorizado_speech" then "Autorizado_mic"
        // sets authSpeech and lowers the count from 2 to 1, then sets authMic, finds the count at
        // 1 with both flags true, starts recording and resets the count to 2.
        if (_authSpeech.Equals("Autorizado_speech")) {
            authSpeech = true;
            Debug.LogError("speech autorizado");
        }
        if (_authSpeech.Equals("Autorizado_mic")) {
            authMic = true;
            Debug.LogError("mic autorizado");
        }
        Debug.LogError("estado de los flags speech y mic: " + authSpeech + " " + authMic);
        
        // Two permission replies are expected, one for speech and one for the microphone. The
        // first reply only lowers the count from 2 to 1; the second finds it at 1 and decides. The
        // count is reset after either outcome, so a later check waits for both replies again.
        if (permissionCount == 1)
        {
            //ya salieron las dos respuestas
            if (authSpeech && authMic)
            {
                startRecordingSpeech();
                permissionCount = 2;
            }
            else
            {
                Debug.LogError("ocurrio un error con verificacion de permisos");
                // On a denied permission the literal "ERROR" is sent through the speech-result
                // path, so the tour's place search receives it as the recognised text.
                permissionCount = 2;
                u_get_speech_text("ERROR");
            }
        }
        else
        {
            permissionCount--;
        }
    }
    public void stopRecordingSpeechUnity()
    {
        Debug.LogError("estado de los flags speech y mic al darle stop: " + authSpeech + " " + authMic);
        // Uses the same condition under which startRecordingSpeech is called, so native stop is
        // requested only in that case.
        if (authSpeech && authMic)
        {
            stopRecordingSpeech();
        }
    }

    // ---------fin metodo verificacion de speech-------------------

    public void get360Url(){
        get_url_360();
    }

    public void getBigSurfaceUrlLogoLogoUrl(){
        get_big_surface_url_logo();
    }

    public void getBogCompanyIdFromIos(){
        get_big_surface_id();
    }
    public void presentAlertInIos(string msg)
    {
    }
    /// <summary>
    /// Creates a fresh Java class handle on every call and passes the text to that activity class's
    /// static textToSpeech method.
    /// </summary>
    public void textToSpeech(string msg)
    {
        AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.lantedex.unity.UnityPlayerActivity");
        cls_UnityPlayer.CallStatic("textToSpeech",msg);

    }





    public void speechRecognition()
    {
        // The current activity is needed as the Context handed to the SpeechToText helper.
        AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activityObject = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaClass jc = new AndroidJavaClass("com.lantedex.unity.SpeechToText");
        // The instance call comes before setContext so the helper exists before it is given the
        // activity; the returned object is discarded.
        jc.CallStatic<AndroidJavaObject>("instance");
        jc.CallStatic("setContext", activityObject);


    Debug.LogError("calling el nuevo runnable...");
        // Starting recognition is posted to the Android UI thread, since Android's speech
        // recogniser must be driven from the main thread.
        activityObject.Call("runOnUiThread", new AndroidJavaRunnable(() => {
            jc.CallStatic("startSpeech");
        }));
    }
         
    

    /// <summary>
    /// Starts the Android data flow; the reply arrives in u_get_type_serv, which decides which
    /// other values to request.
    /// </summary>
    public void getServType(){
        AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.lantedex.unity.UnityPlayerActivity");
        cls_UnityPlayer.CallStatic("get_type_serv");
    }

    public void u_terminate_Unity()
    {   
        // Loads "limpia" in single mode, which replaces every loaded scene, then asks Unity to
        // free assets that are no longer referenced.
        SceneManager.LoadScene("limpia");      
        Resources.UnloadUnusedAssets();
        back_unity = true;
    }

    public void u_get_company_sub(string sub_id)
    {
        Debug.Log("Se obtuvo com_sub_id " + sub_id);
        // Receiving a company sub also marks the place as solved, the same outcome as a non-empty
        // place id in u_get_place_id. Every handler here fetches Inicializador from this
        // GameObject, so this component must share its GameObject.
        GetComponent<Inicializador>().fa_place_from_com_su = sub_id;
        GetComponent<Inicializador>().place_id_solved = true;
    }
    public void u_get_company_id(string company_id)
    {
        Debug.Log("Se obtuvo company_id " + company_id);
        GetComponent<Inicializador>().fa_company_id = company_id;
    }

    /// <summary>
    /// fa_companyId and fa_company_id are separate fields: service type 1 requests get_companyId,
    /// type 2 requests get_company_id.
    /// </summary>
    public void u_get_companyId(string companyId)
    {
        Debug.Log("Se obtuvo company_id para cambio GS" + companyId);
        GetComponent<Inicializador>().fa_companyId = companyId;
    }

    public void u_get_big_surface_id(string big_surf_id)
    {
        Debug.Log("Se obtuvo com_id" + big_surf_id);
        GetComponent<Inicializador>().fa_big_surface_id = big_surf_id;
    }
    public void u_get_u_id(string u_id)
    {
        Debug.Log("Se obtuvo u_id" + u_id);
        GetComponent<Inicializador>().fa_u_id = u_id;
    }
    public void u_get_token(string token)
    {
        Debug.Log("Se obtuvo token");
        GetComponent<Inicializador>().fa_token = token;
    }

    public void u_get_big_surface_name(string company_name)
    {
        Debug.Log("Se obtuvo company_name " + company_name);
        GetComponent<Inicializador>().fa_company_name = company_name;
    }
    
    
     public void u_get_check_sensor_compass(string compass_id)
    {
        Debug.Log("Se obtuvo compass_id " + compass_id);
        GetComponent<Inicializador>().fa_sensor_compass = compass_id;
    }
    
     public void u_get_check_sensor_gyro(string gyro_id)
    {
        Debug.Log("Se obtuvo gyro_id " + gyro_id);
        GetComponent<Inicializador>().fa_sensor_gyro = gyro_id;
    }

    public void u_get_language(string _language)
    {
        Debug.Log("Se obtuvo _language " + _language);
         GetComponent<Inicializador>().fa_language = _language;
    }

    public void u_get_place_id(string place_id)
    {
        Debug.Log("Se obtuvo place_id" + place_id);
        // Only the empty string takes this branch; a null place_id fails the comparison and is
        // stored as the place id with place_id_solved set to true.
        if (place_id == string.Empty)
        {

            //No se obtuvo el place_id de Androdi, se prueba obtener company_sub
            GetComponent<Inicializador>().fa_place_id = System.String.Empty;
            // Falls back to asking Android for the company sub, whose reply through
            // u_get_company_sub sets place_id_solved instead.
            AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.lantedex.unity.UnityPlayerActivity");
            cls_UnityPlayer.CallStatic("get_company_sub");
            Debug.Log("Android PlaceId, llego en vacio");
        }
        else
        {
            GetComponent<Inicializador>().fa_place_id = place_id;
            GetComponent<Inicializador>().place_id_solved = true;
        }
    }

    public void u_get_type_serv(string type_serv)
    {
        Debug.Log("catch type_serv " + type_serv);
        GetComponent<Inicializador>().fa_ser_type = type_serv;

        // Types 1 to 4 all request the big surface id, user id, token, logo URL, name, gyro and
        // compass checks and language. Type 1 adds the place id, type 2 adds company id and
        // company sub, and type 4 adds the 360 URL. Type 5 asks only for the big surface id and
        // language. Any other string is stored in fa_ser_type but requests nothing.
        if (type_serv == "1")
        {
            AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.lantedex.unity.UnityPlayerActivity");
            cls_UnityPlayer.CallStatic("get_big_surface_id");
            cls_UnityPlayer.CallStatic("get_u_id");
            cls_UnityPlayer.CallStatic("get_token");
            cls_UnityPlayer.CallStatic("get_place_id");
            cls_UnityPlayer.CallStatic("get_big_surface_url_logo");
            cls_UnityPlayer.CallStatic("get_big_surface_name");
            cls_UnityPlayer.CallStatic("get_companyId");
            cls_UnityPlayer.CallStatic("get_check_sensor_gyro");
            cls_UnityPlayer.CallStatic("get_check_sensor_compass");
            cls_UnityPlayer.CallStatic("get_language");

        } else if (type_serv == "2"){
            Debug.Log("Iniciando servicio 2 en Android");
            AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.lantedex.unity.UnityPlayerActivity");
            cls_UnityPlayer.CallStatic("get_big_surface_id");
            cls_UnityPlayer.CallStatic("get_u_id");
            cls_UnityPlayer.CallStatic("get_token");
            cls_UnityPlayer.CallStatic("get_big_surface_url_logo");
            cls_UnityPlayer.CallStatic("get_big_surface_name");
            cls_UnityPlayer.CallStatic("get_company_id");
            cls_UnityPlayer.CallStatic("get_company_sub");
            cls_UnityPlayer.CallStatic("get_check_sensor_gyro");
            cls_UnityPlayer.CallStatic("get_check_sensor_compass");
            cls_UnityPlayer.CallStatic("get_language");
            
        }
        else if (type_serv == "3"){
            Debug.Log("Iniciando servicio 3 en Android");
            AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.lantedex.unity.UnityPlayerActivity");
            cls_UnityPlayer.CallStatic("get_big_surface_id");
            cls_UnityPlayer.CallStatic("get_u_id");
            cls_UnityPlayer.CallStatic("get_token");
            cls_UnityPlayer.CallStatic("get_big_surface_url_logo");
            cls_UnityPlayer.CallStatic("get_big_surface_name");
            cls_UnityPlayer.CallStatic("get_check_sensor_gyro");
            cls_UnityPlayer.CallStatic("get_check_sensor_compass");
            cls_UnityPlayer.CallStatic("get_language");
        }
        else if (type_serv == "4"){
            Debug.Log("Iniciando servicio 4 en Android");
            AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.lantedex.unity.UnityPlayerActivity");
            cls_UnityPlayer.CallStatic("get_big_surface_id");
            cls_UnityPlayer.CallStatic("get_u_id");
            cls_UnityPlayer.CallStatic("get_token");
            cls_UnityPlayer.CallStatic("get_big_surface_url_logo");
            cls_UnityPlayer.CallStatic("get_big_surface_name");
            cls_UnityPlayer.CallStatic("get_url_360");
            cls_UnityPlayer.CallStatic("get_check_sensor_gyro");
            cls_UnityPlayer.CallStatic("get_check_sensor_compass");
            cls_UnityPlayer.CallStatic("get_language");
        }

        else if (type_serv == "5"){
            Debug.Log("Iniciando servicio 5 en Android");
            AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.lantedex.unity.UnityPlayerActivity");
            cls_UnityPlayer.CallStatic("get_big_surface_id");
            cls_UnityPlayer.CallStatic("get_language");
        }
    }


    public void u_get_url_360(string url_360)
    {
        Debug.Log("Se obtuvo url_360" + url_360);
        GetComponent<Inicializador>().fa_360_url = url_360;
    }

    public void u_get_big_surface_url_logo(string company_logo_url)
    {
        Debug.Log("Se obtuvo u_get_big_surface_url_logo" + company_logo_url);
        GetComponent<Inicializador>().fa_company_logo_url = company_logo_url;
    }
    

     public void restartUnity(string datR){
        // The argument is only logged; the reload to "Piso1" happens whatever value is passed.
        Debug.Log("sin valor" + datR);
        SceneManager.LoadScene("Piso1");

    }

    public void u_get_speech_text(string resultSpeech){

        // The RoleScene and both tour components are taken from the object that
        // Utilities.findOnScene returns for "SceneController".
        RoleScene roleScene = Utilities.findOnScene("SceneController").GetComponent<RoleScene>();
        
        // Type 1 sends the text to VirtualTourML; any other type falls through to VirtualTourSL,
        // so exactly one component receives each result, including the "ERROR" text sent after a
        // denied permission.
        if (roleScene.type == 1)
        {
            VirtualTourML vrScene = Utilities.findOnScene("SceneController").GetComponent<VirtualTourML>();            
            vrScene.setSearchPlaceFromSpeech(resultSpeech);
            return;
        } 
        
        VirtualTourSL vrSceneSL = Utilities.findOnScene("SceneController").GetComponent<VirtualTourSL>();
        vrSceneSL.setSearchPlaceFromSpeech(resultSpeech);
    }

    

}
