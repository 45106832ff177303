/*
 * Downloads a level asset bundle picked with one of four buttons and switches to the scene inside
 * it. Start wires each button to selectScene with its number. selectScene disables the buttons and
 * starts LoadAssetBundle. On error LoadAssetBundle re-enables the buttons; otherwise it derives a
 * scene name from the bundle, waits on LoadMyLevel, then unloads the bundle.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LoadFromServer : MonoBehaviour
{
    public int nivelseleccionado;

    string url = "http://content-host.example/bundles/";

    public GameObject cargascript;

    public Button l1, l2, l3, l4;

    void Start()
    {

        Debug.Log("Inicio");

        l1.onClick.AddListener(() => { selectScene(1);});
        l2.onClick.AddListener(() => { selectScene(2);});
        l3.onClick.AddListener(() => { selectScene(3);});
        l4.onClick.AddListener(() => { selectScene(4);});
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void selectScene(int selec)
    {
        nivelseleccionado = selec;
        // Example: selec 3 requests the base address followed by scene-bundle-3.lvl. Disabling the
        // Button components keeps further clicks from starting a second download.
        StartCoroutine(LoadAssetBundle(url + "scene-bundle-" + nivelseleccionado + ".lvl"));
        l1.enabled = false;
        l2.enabled = false;
        l3.enabled = false;
        l4.enabled = false;
    }

    IEnumerator LoadAssetBundle(string url)
    {

        // The version argument is 1, so a bundle already cached for this address and version is
        // read from cache instead of downloaded again.
        var www = WWW.LoadFromCacheOrDownload(url, 1);

        
        Debug.Log("Loading www");
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError(www.error);
            www.Dispose();
            l1.enabled = true;
            l2.enabled = true;
            l3.enabled = true;
            l4.enabled = true;
            yield break;
        }


        Debug.Log("Se descargo");

                AssetBundle bundle = www.assetBundle;
            string[] scenePaths = bundle.GetAllScenePaths();
            // Only the first scene in the bundle is used.
            string mySceneName = scenePaths[0];

            // Drops the six-character .unity extension, then keeps what follows the last slash, so
            // Assets/Niveles/Nivel1.unity becomes Nivel1.
            mySceneName = mySceneName.Substring(0, mySceneName.Length - 6);
            mySceneName = mySceneName.Substring(mySceneName.LastIndexOf("/") + 1);


            yield return StartCoroutine(LoadMyLevel(mySceneName));
  

            // Unload(false) keeps objects already loaded from the bundle, which the newly active
            // scene is using.
            bundle.Unload(false);

            www.Dispose();
    }

    public IEnumerator LoadMyLevel(string lvl)
    {
        AsyncOperation async = SceneManager.LoadSceneAsync(lvl);
        // While activation is held, progress stops at 0.9. The first loop therefore waits for 0.9,
        // and the second waits for isDone once activation is allowed.
        async.allowSceneActivation = false;

        while(async.progress < 0.9f)
        {
            Debug.Log("Cargando" + async.progress);
            yield return null;
        }

        async.allowSceneActivation = true;
        
        while (!async.isDone)
        {
            yield return async;
        }

    }

    IEnumerator LoadScripts(string url)
    {

        var www = WWW.LoadFromCacheOrDownload(url, 1);

        Debug.Log("Loading www");
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError(www.error);
            www.Dispose();
            yield break;
        }

        AssetBundle bundle = www.assetBundle;
         // Instantiates the asset named llevar, and DontDestroyOnLoad keeps cargascript alive
         // through later scene loads.
         Object asset = bundle.LoadAsset("llevar");
        Instantiate(asset);
        DontDestroyOnLoad(cargascript);

        bundle.Unload(false);
        www.Dispose();
    }


}
