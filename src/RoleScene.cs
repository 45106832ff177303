/*
 * Prepares a venue scene and handles leaving it for another venue. On start it reads the session
 * data passed from the main scene and chooses a mode from the service type, either virtual tour
 * (1) or 3D exploration (3). It then adds the matching single- or multi-level controller
 * components to the SceneController object and sets up a per-venue logo cache on disk. Logos reach
 * their renderers through a queue that tries an in-memory buffer first, then the disk cache, then
 * the network. To move to another venue, waitForData or waitForDataAr starts service requests,
 * gathers the results through static DelegateManager events and polls for up to 25 seconds before
 * loading an asset bundle scene or the AR scene. Network coroutines are tracked in threads so that
 * a cancel or a connection error can stop them, and errors bring up a reload button bound to
 * Reintentar.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using System.Linq;
using UnityEngine.UI;
using System;
using UnityEngine.Events;
using System.IO;
using CaldaRen;

/// <summary>
/// Holds the state of the current venue (mode, level type, logo queue) and of the venue being
/// loaded next (info, places, prizes, areas, bundle version).
/// </summary>
public class RoleScene : MonoBehaviour
{
    /// <summary>
    /// Static, so the list of cached venue ids survives scene reloads within the same run;
    /// loadCacheDataPlaces replaces it with the contents of BigSurfacesCached.dat.
    /// </summary>
    private static BigSurfacesSerialized cacheInfo = new BigSurfacesSerialized();

    /// <summary>
    /// Values that the type field is compared against; any type other than 0 takes the multi-level
    /// branch in cancelLoadNewScene and configureUiToLoadOtherScene.
    /// </summary>
    private const int SCENE_SINGLE_LEVEL = 0;
    private const int SCENE_MULTI_LEVEL = 1;

    /// <summary>
    /// Found by name in Start; validateServ adds the tour or explorer components to this object,
    /// and later code reads them back from it.
    /// </summary>
    GameObject sceneController;
    /// <summary>
    /// The SceneDataContainer on "sceneDataComunication", which supplies session uid, token,
    /// service type, urlEstructure and the dataBigSurface dictionary of venues already known.
    /// </summary>
    SceneDataContainer dataFromMainScene;

    /// <summary>
    /// Start sets 0, then validateServ sets 1 for virtual tour or 3 for 3D exploration; any other
    /// service type leaves 0. The class itself only assigns 0, 1 or 3, while Reintentar also has
    /// branches for 2 and 4.
    /// </summary>
    public int modeScene;
    public int type;
    /// <summary>
    /// Id of the current venue. Its decimal text names the cache folder PlaceCache/&lt;id&gt;, and
    /// the value 685 selects the alternative single-level components.
    /// </summary>
    public int bigSurface;
    /// <summary>
    /// Position in executionList of the next logo that loadImagePlaces will handle; it only moves
    /// forward.
    /// </summary>
    public int actionIndex;
    public Color bannerColor;
    public float bigSurfaceArea;
    public float cameraSpeed;
    /// <summary>
    /// True while a loadImagePlaces chain is active, so that new queue entries are picked up by
    /// that chain instead of starting a second one.
    /// </summary>
    public bool imageLoaderRuning;
    public bool outdoor;

    /// <summary>
    /// Set by onGetAreas; waitForDataAr will not finish until it is true.
    /// </summary>
    bool areasNextScene;

    public MainLoaderController mainLoaderAnimation;
    public Button btnReload;
    public Button btnCancelLoad;

    /// <summary>
    /// Places of the venue being loaded next, filled by onGetBigSurfacePlaces or copied from a
    /// stored dataBigSurface entry; waitForData waits for it to be non-null.
    /// </summary>
    public List<Locales> nextBigSurfacePlaces;

    /// <summary>
    /// Non-null once the next venue's info has been parsed from the service or built from a stored
    /// entry; both wait loops require it.
    /// </summary>
    CompanyData bigSurfaceInfo;
    /// <summary>
    /// Bundle version as text, filled by setDataAssetBundleScene with "0" when the service gives
    /// none; loadNewScena parses it as an integer.
    /// </summary>
    string nextBigSurfaceVersionAssetBundle;
    string nextBigSurfaceId;

    /// <summary>
    /// Downloaded logo textures waiting to be written to disk; only saveDataInCache writes them
    /// out.
    /// </summary>
    private List<DataForSave> dataForSave = new List<DataForSave>();
    /// <summary>
    /// In-memory logo buffer keyed by file name, so a logo file already loaded once in this scene
    /// is reused without touching disk or network.
    /// </summary>
    public Dictionary<string, Texture2D> imgLogos = new Dictionary<string, Texture2D>();
    /// <summary>
    /// Queue of logo requests in arrival order; entries are never removed, and actionIndex marks
    /// how far processing has got.
    /// </summary>
    public List<DataForLoad> executionList = new List<DataForLoad>();

    /// <summary>
    /// Counters for logos taken from the network, from disk, and from the imgLogos buffer
    /// respectively, incremented only on a successful load.
    /// </summary>
    public int descargadas;
    public int cargadas;
    public int buffer;

    /// <summary>
    /// Estructura de los datos a guardar en cache
    /// </summary>
    struct DataForSave
    {
        /// <summary>
        /// Destination folder (PlaceCache/&lt;venue&gt;), file name and texture that
        /// saveDataInCache encodes to PNG.
        /// </summary>
        public string urlSave;
        public string nameFile;
        public Texture2D texturePNG;

        public DataForSave(string _urlSave, string _nameFile, Texture2D _texturePNG)
        {
            this.urlSave = _urlSave;
            this.nameFile = _nameFile;
            this.texturePNG = _texturePNG;
        }       
    }

    /// <summary>
    /// Clase que mantiene los datos de cada logo para poder ejecutar los requests
    /// </summary>
    public class DataForLoad
    {
        /// <summary>
        /// Source URL, base name of the scene object that shows the logo, the file name used as
        /// cache key, and a ready flag this class never changes.
        /// </summary>
        public string urlImage;
        public string nameObjectContainer;
        public string fileName;
        public bool isReady;

        public DataForLoad(string _urlImage, string _nameObjectContainer)
        {
            this.urlImage = _urlImage;
            // Takes the last path segment of the URL, e.g. "img/logos/shop1.png" gives
            // "shop1.png". Two URLs that end in the same name therefore share one imgLogos entry
            // and one cache file.
            this.fileName = Path.GetFileName(this.urlImage);
            this.nameObjectContainer = _nameObjectContainer;    
            this.isReady = false;
        }
    }

    /// <summary>
    /// Prize lists for class "1" and class "2", filled by onGetPrices and copied into
    /// SceneDataContainer by waitForDataAr.
    /// </summary>
    public List<WrapperDataPrizesActives> bigSurfacePricesClass1;
    public List<WrapperDataPrizesActives> bigSurfacePricesClass2;
    public List<WrapperBigSurfaceAreas> bigSurfaceAreas;

    /// <summary>
    /// Becomes true once both prize lists are non-null; waitForDataAr waits on it.
    /// </summary>
    bool nextBigSurfacePrices;

    /// <summary>
    /// Its request coroutines are started here, and their data comes back to the handlers
    /// subscribed on DelegateManager.
    /// </summary>
    Services services = new Services();

    /// <summary>
    /// Coroutines started through this list can be stopped by stopAllThreads using the same
    /// IEnumerator reference; entries are kept after they finish.
    /// </summary>
    public List<IEnumerator> threads = new List<IEnumerator>();
    #region "Loadscene container methods"
    /// <summary>
    /// Order matters: the UI and scene objects must be found before validateServ, which adds
    /// components to sceneController, and cacheControl needs bigSurface to already hold its value.
    /// </summary>
    private void Start()
    {
        Debug.Log("Role scene start");

        // The places handler unsubscribes itself after its first call, so only the first places
        // list received after Start is stored through it.
        DelegateManager.onGetBigSurfacePlaces += onGetBigSurfacePlaces;
        // Any connection error reported by ErrorManager reaches errorManager, which stops tracked
        // coroutines and offers a retry.
        ErrorManager.OnErrorConection += errorManager;

        this.imageLoaderRuning = false;

        this.descargadas = 0;
        this.cargadas = 0;
        this.buffer = 0;

        this.actionIndex = 0;

        executionList = new List<DataForLoad>();
        // The reload button stays hidden until a cancel or an error shows it.
        btnReload = Utilities.findOnScene("btnReload").GetComponent<Button>();
        btnReload.gameObject.SetActive(false);

        btnCancelLoad = Utilities.findOnScene("btnCancelLoad").GetComponent<Button>();
        btnCancelLoad.onClick.AddListener(() =>
        {
            cancelLoadNewScene();
        });

        this.mainLoaderAnimation = GameObject.Find("mainLoader").GetComponent<MainLoaderController>();
        this.sceneController = Utilities.findOnScene("SceneController");
        this.dataFromMainScene = Utilities.findOnScene("sceneDataComunication").GetComponent<SceneDataContainer>();

        // Reset before validateServ, so a service type it does not handle leaves the scene in mode
        // 0.
        this.modeScene = 0;

        this.validateServ(dataFromMainScene);
        // The venue id is passed as text, e.g. 12 becomes "12", which is both the cache list entry
        // and the folder name.
        StartCoroutine(this.cacheControl(this.bigSurface.ToString()));
        Debug.Log("Role scene start end");
    }

    /// <summary>
    /// The static events outlive this scene, so its handlers are removed with it.
    /// </summary>
    private void OnDestroy()
    {
        DelegateManager.onGetBigSurfacePlaces -= onGetBigSurfacePlaces;
        ErrorManager.OnErrorConection -= errorManager;
        DelegateManager.onDataAwards -= onGetPrices;
        DelegateManager.onAreasBigSurface -= onGetAreas;
        DelegateManager.onDataAssetBundle -= setDataAssetBundleScene;
    }

    /// <summary>
    /// The three overloads pass an identifier, with optional values, to Utilities.textToSpeech
    /// using the SceneController object.
    /// </summary>
    public void talk(string identifier, string value)
    {
        Utilities.textToSpeech(identifier, this.sceneController, value);
    }

    public void talk(string identifier)
    {
        Utilities.textToSpeech(identifier, this.sceneController);
    }

    public void talk(string identifier, string[] value)
    {
        Utilities.textToSpeech(identifier, this.sceneController, value);
    }

    /// <summary>
    /// Undoes configureUiToLoadOtherScene: it hides the loader view of the explorer component that
    /// matches type, puts the loader animation into its alternate state, shows reload and stops
    /// every tracked coroutine.
    /// </summary>
    private void cancelLoadNewScene()
    {
        if (this.type == SCENE_SINGLE_LEVEL)
        {
            this.sceneController.GetComponent<Explorer3DSingleLevel>().viewLoader.SetActive(false);
        }
        else
        {
            this.sceneController.GetComponent<Explorer3DMultiLevel>().viewLoader.SetActive(false);
        }

        this.mainLoaderAnimation.setStateAnimation(true);
        btnReload.gameObject.SetActive(true);

        this.stopAllThreads();
    }

    /// <summary>
    /// The first registration for a scene name wins; later calls for the same name leave the stored
    /// value unchanged.
    /// </summary>
    public void registerLastScene(string sceneName, string lastScene)
    {
        if (!SceneDataContainer.sesionDataPreferences.ContainsKey(sceneName))
        {
            SceneDataContainer.sesionDataPreferences[sceneName] = lastScene;
        }
    }
    
    /// <summary>
    /// Only mode 3 changes the UI here. Modes 1 and 2 just log an error, and mode 0 does nothing.
    /// </summary>
    private void configureUiToLoadOtherScene()
    {
        switch (this.modeScene)
        {
            case 1:
                Debug.LogError("Esto esta deshabilitado temporalmente");
                break;

            case 2:
                Debug.LogError("Esto no se usa aqui");
                break;

            case 3:
                if (this.type == SCENE_SINGLE_LEVEL) //mono nivel
                {
                    sceneController.GetComponent<Explorer3DSingleLevel>().viewLoader.SetActive(true);                    
                }
                else //multi nivel
                {                    
                    sceneController.GetComponent<Explorer3DMultiLevel>().viewLoader.SetActive(true);
                }

                // Starts the loader animation with state false and hides reload, the opposite of
                // what errorManager and cancelLoadNewScene set.
                mainLoaderAnimation.startAnimation();
                mainLoaderAnimation.setStateAnimation(false);
                btnReload.gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Obtenemos la info de los premios de la gran superficie
    /// </summary>
    /// <param name="awardsLit"></param>
    /// <param name="classAward"></param>
    private void onGetPrices(List<WrapperDataPrizesActives> awardsLit, string classAward)
    {
        if (classAward == "1")
        {
            bigSurfacePricesClass1 = awardsLit;
        }
        else
        {
            bigSurfacePricesClass2 = awardsLit;
        }

        if (bigSurfacePricesClass1 != null && bigSurfacePricesClass2 != null)
        {
            nextBigSurfacePrices = true;
        }
    }

    /// <summary>
    /// Gathers info, both prize classes and the areas of the chosen venue, copies prizes and areas
    /// into SceneDataContainer, and then loads "ArScene" by name instead of an asset bundle.
    /// </summary>
    public IEnumerator waitForDataAr(string idCompany)
    {  
        this.configureUiToLoadOtherScene();
        
        //Solicitamos los datos de la empresa la cual es escojida
        this.nextBigSurfaceId = idCompany;
        // The AR service from here on: awards are asked and the AR scene plays the camera.
        dataFromMainScene.sesionServType = "2";

        // Stays subscribed until OnDestroy, so every later awards event overwrites the prize
        // lists.
        DelegateManager.onDataAwards += onGetPrices;

        //usamos la variable para saber si ya contengo la informacion de la gran superficie
        bool dataSceneAlready = dataFromMainScene.dataBigSurface.ContainsKey(nextBigSurfaceId);
        // Only logs the names of the venues already stored.
        foreach (var item in dataFromMainScene.dataBigSurface.Keys)
        {
            Debug.Log("Tengo estos datos" + dataFromMainScene.dataBigSurface[item].sesion_company_name);
        }

        // For an unknown venue, getDataNextBigSurface fetches info and places, then awards (the
        // service type is already "2") and areas.
        if (dataSceneAlready == false)
        {
            threads.Add(getDataNextBigSurface(dataFromMainScene.sesion_uid, dataFromMainScene.sesion_token, nextBigSurfaceId));
            StartCoroutine(threads[threads.Count - 1]);
        }
        else
        {
            // For a known venue, info is rebuilt from the stored entry and this method subscribes
            // to areas itself and starts the two award requests and the areas request.
            DelegateManager.onAreasBigSurface += onGetAreas;

            DataBigSurface dataBigSurface = dataFromMainScene.dataBigSurface[nextBigSurfaceId];
            bigSurfaceInfo = new CompanyData(nextBigSurfaceId, dataBigSurface.sesion_company_name , string.Empty, dataBigSurface.company_logo_url);

            // The last argument is the prize class that onGetPrices later receives, "1" here and
            // "2" below.
            threads.Add(services.getAwards(dataFromMainScene.sesion_token, dataFromMainScene.sesion_uid, idCompany, dataFromMainScene.dataBigSurface[idCompany].sesion_company_id, "0", "1"));
            StartCoroutine(threads[threads.Count - 1]);

            threads.Add(services.getAwards(dataFromMainScene.sesion_token, dataFromMainScene.sesion_uid, idCompany, dataFromMainScene.dataBigSurface[idCompany].sesion_company_id, "0", "2"));
            StartCoroutine(threads[threads.Count - 1]);

            threads.Add(services.getAreasBigSurface(dataFromMainScene.sesion_token, dataFromMainScene.sesion_uid, nextBigSurfaceId));
            StartCoroutine(threads[threads.Count - 1]);
        }


        //esperamos hasta obtener los datos requeridos
        bool dataForServ = false;

        // At most 25 one-second waits, so roughly 25 seconds. The check runs after each wait, so
        // even data that is already present takes at least one second.
        int tiempoMaximoDeEspera = 25;

        while (dataForServ == false && tiempoMaximoDeEspera > 0)
        {
            yield return new WaitForSeconds(1);

            // All three conditions are required: info, both prize classes, and areas.
            if (bigSurfaceInfo != null && nextBigSurfacePrices && areasNextScene)
            {
                GameObject.Find("sceneDataComunication").GetComponent<SceneDataContainer>().premios_de_gransuperficie_class_1 = bigSurfacePricesClass1;
                GameObject.Find("sceneDataComunication").GetComponent<SceneDataContainer>().premios_de_gransuperficie_class_2 = bigSurfacePricesClass2;
                GameObject.Find("sceneDataComunication").GetComponent<SceneDataContainer>().PisosGS = bigSurfaceAreas;
                dataForServ = true;
            }

            tiempoMaximoDeEspera--;
            Debug.Log("waiting for bigSurfaceInfo " + bigSurfaceInfo);
        }

        // Without the data when the wait ends, error 7 leaves through errorManager, which offers a
        // retry.
        if (dataForServ == false)
        {
            Debug.Log("Tiempo de espera agotado");
            ErrorManager.errorManager(7);
            yield break;
        }
        else
        {
            // The chosen venue becomes the session's current one before the scene change.
            dataFromMainScene.sesion_big_surface_id = idCompany;

            // Only a newly fetched venue is added, so stored entries are kept as they are; places
            // come from nextBigSurfacePlaces and name and logo from the parsed info.
            if (dataSceneAlready == false)
            {
                dataFromMainScene.dataBigSurface.Add(idCompany, new DataBigSurface(nextBigSurfacePlaces, bigSurfaceInfo.company_name_short, string.Empty, string.Empty, bigSurfaceInfo.company_logo_url, string.Empty));
            }

            // A synchronous single-mode load replaces this scene, and OnDestroy then removes this
            // object's event handlers.
            SceneManager.LoadScene("ArScene");
        }
    }

    /// <summary>
    /// Con esta funcion esperamos hasta obtener los datos de la gran superficie
    /// </summary>
    /// <param name="idCompany">El id de la gran superficie que debemos obtener </param>
    /// <returns></returns>
    public IEnumerator waitForData(string idCompany)
    {

        // Same flow as waitForDataAr, except that it also needs the bundle version and ends by
        // loading the venue's scene from an asset bundle.
        this.configureUiToLoadOtherScene();

        //Solicitamos los datos de la empresa la cual es escojida
        this.nextBigSurfaceId = idCompany;

        //Obtener la info de la escena a cargar         
        DelegateManager.onDataAssetBundle += setDataAssetBundleScene;
        // The version is requested from urlEstructure followed by the id, e.g. "base/" and "12"
        // give "base/12"; setDataAssetBundleScene receives the answer and unsubscribes.
        threads.Add(services.getVersionAssetBundle(dataFromMainScene.urlEstructure + idCompany));
        StartCoroutine(threads[threads.Count - 1]);

        //usamos la variable para saber si ya contengo la informacion de la gran superficie
        bool dataSceneAlready = dataFromMainScene.dataBigSurface.ContainsKey(idCompany);
        foreach (var item in dataFromMainScene.dataBigSurface.Keys)
        {
            Debug.Log("Tengo estos datos" + dataFromMainScene.dataBigSurface[item].sesion_company_name);
        }

        // An unknown venue is fetched with getDataNextBigSurface, which also supplies places
        // through onGetBigSurfacePlaces.
        if (dataSceneAlready == false)
        {
            threads.Add(getDataNextBigSurface(dataFromMainScene.sesion_uid, dataFromMainScene.sesion_token, idCompany));
            StartCoroutine(threads[threads.Count - 1]);
        }
        else
        {
            // For a known venue the stored places are reused. The areas handler is subscribed, but
            // areas are not part of this loop's wait condition.
            DataBigSurface dataBigSurface = dataFromMainScene.dataBigSurface[idCompany];
            bigSurfaceInfo = new CompanyData(idCompany, dataBigSurface.sesion_company_name, string.Empty, dataBigSurface.company_logo_url);
            this.nextBigSurfacePlaces = dataBigSurface.placesOfThisBigSurface;
            DelegateManager.onAreasBigSurface += onGetAreas;
        }

        //esperamos hasta obtener los datos requeridos
        bool dataForServ = false;

        // Same 25-step, one-second timeout as waitForDataAr, also ending in error 7.
        int tiempoMaximoDeEspera = 25;

        while (dataForServ == false && tiempoMaximoDeEspera > 0)
        {
            yield return new WaitForSeconds(1);

            // Needs info, places and version; prizes and areas are not awaited here.
            if (bigSurfaceInfo != null && this.nextBigSurfacePlaces != null && nextBigSurfaceVersionAssetBundle != null)
            {                
                dataForServ = true;
            }

            tiempoMaximoDeEspera--;
            Debug.Log("waiting for bigSurfaceInfo " + bigSurfaceInfo);
        }

        if (dataForServ == false)
        {
            Debug.Log("Tiempo de espera agotado");
            ErrorManager.errorManager(7);
            yield break;
        }
        else
        {
            dataFromMainScene.sesion_big_surface_id = idCompany;

            if (dataSceneAlready == false)
            {
                dataFromMainScene.dataBigSurface.Add(idCompany, new DataBigSurface(nextBigSurfacePlaces, bigSurfaceInfo.company_name_short, string.Empty, string.Empty, bigSurfaceInfo.company_logo_url, string.Empty));
            }

            // Carga la escena
            threads.Add(loadNewScena(dataFromMainScene.urlEstructure + string.Empty + idCompany + "-scene.lvl"));
            // Bundle URL is urlEstructure + id + "-scene.lvl", e.g. "base/12-scene.lvl". Starting
            // it through threads lets a cancel or error stop it.
            StartCoroutine(threads[threads.Count - 1]);
        }
    }

    /// <summary>
    /// Obtenemos los datos de la gran superficie a la cual se va a entrar
    /// </summary>
    /// <returns></returns>
    public IEnumerator getDataNextBigSurface(string userId, string token, string bigSUrfaceId)
    {
        //Obtener la info de la empresa
        WWW dataWWW = new WWW(CaldaRen.GenerarPath.pathBigSurfaceInfo(userId, token, bigSUrfaceId));
        // The WWW request starts when it is constructed; after one second, reachability is checked
        // and error 1 is raised if there is no network.
        yield return new WaitForSeconds(1);
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            ErrorManager.errorManager(1);
            yield break;
        }

        yield return dataWWW;

        // Both a transport error and an empty body are reported as error 4.
        if (!string.IsNullOrEmpty(dataWWW.error))
        {
            ErrorManager.errorManager(4);
            yield break;
        }

        if (string.IsNullOrEmpty(dataWWW.text))
        {
            ErrorManager.errorManager(4);
            yield break;
        }

        // The parsed info is what both wait loops test for non-null.
        bigSurfaceInfo = CaldaRen.JsonConsultas.createBigSurfaceInfo(dataWWW.text);

        ///Obtener los lugares que contiene
        threads.Add(services.getPlaces(token, userId, bigSUrfaceId, "0", "0"));
        // This places request is tracked; its result arrives through onGetBigSurfacePlaces if that
        // handler is still subscribed.
        StartCoroutine(threads[threads.Count-1]);

        // Award requests are made only for service type "2" (set by waitForDataAr). The venue is not
        // in dataBigSurface yet and is stored without a company id, so the venue's awards are asked.
        if (dataFromMainScene.sesionServType == "2") ///Si es AR, Obtenemos los premios de la gran superficie 
        {
            // These award requests and the areas request below are not added to threads, so
            // stopAllThreads cannot stop them.
            StartCoroutine(services.getAwards(dataFromMainScene.sesion_token, dataFromMainScene.sesion_uid, bigSUrfaceId, string.Empty, "0", "1"));
            StartCoroutine(services.getAwards(dataFromMainScene.sesion_token, dataFromMainScene.sesion_uid, bigSUrfaceId, string.Empty, "0", "2"));
        }
        // Uses nextBigSurfaceId rather than the parameter; both callers set it to the same id
        // before starting this coroutine.
        StartCoroutine(services.getAreasBigSurface(dataFromMainScene.sesion_token, dataFromMainScene.sesion_uid, this.nextBigSurfaceId));
        // The areas handler subscribes after the request starts; it is removed when this object is
        // destroyed.
        DelegateManager.onAreasBigSurface += onGetAreas;
    }

    /// <summary>
    /// Stops every coroutine ever recorded; the list is not cleared, so later calls go over the old
    /// entries again.
    /// </summary>
    private void stopAllThreads()
    {
        for (int i = 0; i < threads.Count; i++)
        {
            StopCoroutine(threads[i]); 
        }
    }

    /// <summary>
    /// Obtenemos la informacion del asset bundle de la escena
    /// </summary>
    /// <param name="_version"></param>
    void setDataAssetBundleScene(DataAssetBundle _version)
    {
        // A null or empty version becomes "0", which makes loadNewScena download without Unity's
        // version cache.
        if (string.IsNullOrEmpty(_version.version))
        {
            Debug.Log(string.Empty + _version.version);
            nextBigSurfaceVersionAssetBundle = "0";
        }
        else
        {
            Debug.Log(string.Empty + _version.version);
            nextBigSurfaceVersionAssetBundle = _version.version;
        }
        DelegateManager.onDataAssetBundle -= setDataAssetBundleScene;
    }

    /// <summary>
    /// Obtenemos las areas de la gran superficie
    /// </summary>
    /// <param name="_bigSurfaceAreas"></param>
    void onGetAreas(List<WrapperBigSurfaceAreas> _bigSurfaceAreas)
    {
        // Remains subscribed until OnDestroy, so each areas event replaces the stored list and
        // keeps the flag true.
        areasNextScene = true;
        bigSurfaceAreas = _bigSurfaceAreas;
    }

    /// <summary>
    /// Obtenemos los lugares de la gran superficie
    /// </summary>
    /// <param name="_nextBigSurfacePlaces"></param>
    void onGetBigSurfacePlaces(List<Locales> _nextBigSurfacePlaces)
    {
        // Stores only the first places list, because the handler unsubscribes itself here.
        this.nextBigSurfacePlaces = _nextBigSurfacePlaces;
        DelegateManager.onGetBigSurfacePlaces -= onGetBigSurfacePlaces;
    }


    public IEnumerator LoadMyLevel(string lvl)
    {
        Debug.Log("Start load scene");

        // Single mode replaces all loaded scenes once activation completes.
        AsyncOperation async = SceneManager.LoadSceneAsync(lvl, LoadSceneMode.Single);

        // Progress is polled once per frame only for logging until it reaches 0.9; the operation
        // itself is then awaited.
        while (async.progress < 0.9f)
        {
            Debug.Log("cargando escena " + async.progress);
            yield return null;
        }

        yield return async;

        //quitamos escuchadores de errores de conexion
        ErrorManager.OnErrorConection -= errorManager;

        Debug.Log("Escena cargada");
    }
    /// <summary>
    /// Cargar una escena
    /// </summary>
    /// <param name="urlScene">Url de la escena</param>
    /// <returns></returns>
    public IEnumerator loadNewScena(string urlScene)
    {
        // The version must be integer text, which setDataAssetBundleScene guarantees by supplying
        // "0" when empty.
        int version = int.Parse(this.nextBigSurfaceVersionAssetBundle);
        // Only logs whether this URL and version are already cached; the branch below decides how
        // to load.
        if (Caching.IsVersionCached(urlScene, version))
        {
            Debug.Log("DISPONIBLE DESDE LA CACHE");
        }
        WWW www;
        // A non-zero version goes through LoadFromCacheOrDownload and is cached under that number;
        // version 0 is a plain download every time.
        if (version != 0)
        {
            www = WWW.LoadFromCacheOrDownload(urlScene, version);
        }
        else
        {
            www = new WWW(urlScene);
        }

        Debug.Log("Loading www " + urlScene);

        yield return www;

        // Any download error is reported as error 6 and ends the coroutine.
        if (!string.IsNullOrEmpty(www.error))
        {
            ErrorManager.errorManager(6);

            yield break;
        }

        AssetBundle bundle = www.assetBundle;
        // The bundle must contain at least one scene, since only the first path is used.
        string[] scenePaths = bundle.GetAllScenePaths();

        string mySceneName = scenePaths[0];
        // Removes ".unity" and then the folders, e.g. "Assets/Scenes/Mall.unity" becomes
        // "Assets/Scenes/Mall" and then "Mall".
        mySceneName = mySceneName.Substring(0, mySceneName.Length - 6);
        mySceneName = mySceneName.Substring(mySceneName.LastIndexOf("/") + 1);        

        threads.Add(LoadMyLevel(mySceneName));
        // StartCoroutine runs LoadMyLevel up to its first yield, so LoadSceneAsync has already
        // been called before the bundle is unloaded below.
        StartCoroutine(threads[threads.Count - 1]);
       
        // With false, objects already loaded from the bundle are kept while its compressed data is
        // released.
        bundle.Unload(false);
        www.Dispose();
    }
    #endregion

    #region "Scene methods"
    /// <summary>
    /// Validamos cual acción quiere el usuario si Recorrido Virtual o Exploración 3D
    /// </summary>
    /// <param name="_dataFromMainScene"></param>
    public void validateServ(SceneDataContainer _dataFromMainScene)
    {
        // Service "1" selects virtual tour and "3" selects 3D exploration; any other value adds no
        // components and leaves modeScene at 0.
        Debug.Log("Servicio solicitado" + _dataFromMainScene.sesionServType);

        switch (_dataFromMainScene.sesionServType)
        {
            case "1":
                customToVirtualTour(_dataFromMainScene, this.sceneController, this.type);
                this.modeScene = 1;
                break;

            case "3":
                customToExplorer3D(_dataFromMainScene, this.sceneController, this.type);
                this.modeScene = 3;
                break;
        }
    }

    /// <summary>
    /// Cambiamos comportamientos para explorar 3D
    /// </summary>
    public void customToExplorer3D(SceneDataContainer _dataFromMainScene, GameObject _sceneController, int _type)
    {
        // Hides the run view for the level type and adds the explorer components; a type other
        // than 0 or 1 does nothing. SceneController is added last in each branch.
        switch (_type)
        {
            case SCENE_SINGLE_LEVEL: //SingleLevel

                Debug.Log("La escena es de explorar 3D y el SingleLevel");
                Utilities.findOnScene("view_run_single_level").SetActive(false);
                // Venue 685 gets ExplorerSingleLevelMiverio in place of Explorer3DSingleLevel.
                if (this.bigSurface == 685)
                {
                    this.sceneController.AddComponent<ExplorerSingleLevelMiverio>();
                    this.sceneController.AddComponent<SceneController>();
                }
                else
                {
                    this.sceneController.AddComponent<Explorer3DSingleLevel>();
                    this.sceneController.AddComponent<SceneController>();
                }
                break;

            case SCENE_MULTI_LEVEL: //MultiLevel

                Debug.Log("La escena es de explorar 3D y el MultiLevel");
                Utilities.findOnScene("view_run_multi_level").SetActive(false);
                Debug.Log("Agregando componentes ");
                // AddComponent on an active object runs each component's Awake at once, so
                // components added earlier already exist when later ones wake.
                _sceneController.AddComponent<Explorer3DMultiLevel>();
                _sceneController.AddComponent<ElegirPiso>();
                _sceneController.AddComponent<level_act>();
                _sceneController.AddComponent<SceneController>();
                _sceneController.AddComponent<establilizarDPI>();
                Debug.Log("Componentes agregados ");

                break;
        }
    }

    /// <summary>
    /// Cambiamos el comportamiento para recorrido virtual
    /// </summary>
    public void customToVirtualTour(SceneDataContainer _dataFromMainScene, GameObject _sceneController, int _type)
    {
        //Activamos el loader de pantalla cuando inicie la escena

        Utilities.findOnScene("viewLoadScene").SetActive(true);

        switch (_type)
        {
            case SCENE_SINGLE_LEVEL:
                Debug.Log("La escena es de Recorrido Virtual y es SingleLevel");
                Utilities.findOnScene("view_explorer_single_level").SetActive(false);

                // Venue 685 gets VirtualTourMiverioSample in place of VirtualTourSL; the other
                // components are the same.
                if (this.bigSurface == 685)
                {
                    this.sceneController.AddComponent<establilizarDPI>();
                    this.sceneController.AddComponent<Ubicar_Dalveza>();
                    this.sceneController.AddComponent<ObtenerCoordenadasDalveza>();
                    this.sceneController.AddComponent<VirtualTourMiverioSample>();
                    this.sceneController.AddComponent<SceneController>();
                }
                else
                {
                    this.sceneController.AddComponent<establilizarDPI>();
                    this.sceneController.AddComponent<Ubicar_Dalveza>();
                    this.sceneController.AddComponent<ObtenerCoordenadasDalveza>();
                    this.sceneController.AddComponent<VirtualTourSL>();
                    this.sceneController.AddComponent<SceneController>();
                }
                break;

            case SCENE_MULTI_LEVEL:
                Debug.Log("La escena es de Recorrido Virtual y es MultiLevel");
                Utilities.findOnScene("view_explorer_multi_level").SetActive(false);
                this.sceneController.AddComponent<establilizarDPI>();
                this.sceneController.AddComponent<Ubicar_Dalveza>();
                this.sceneController.AddComponent<ObtenerCoordenadasDalveza>();
                this.sceneController.AddComponent<VirtualTourML>();
                this.sceneController.AddComponent<ElegirPiso>();
                this.sceneController.AddComponent<level_act>();
                this.sceneController.AddComponent<SceneController>();
                // Spoken only in the multi-level tour, where the user must first pick a floor.
                talk("SELECT_LEVEL");
                break;
        }
    }

    public void enabledRadioDetectMultiLevel()
    {
        // A missing "nav_navegante" object or component throws, and the exception is only logged,
        // so the call has no effect.
        try
        {
            Utilities.findOnScene("nav_navegante").GetComponent<RadioDetectMultiNivel>().UseRadioDetect = true;
        }
        catch (Exception e)
        {
            Debug.Log("Cant acces to component " + e);
        }
    }

    public void enabledRadioDetectSingleLevel()
    {
        // Same as the multi-level toggle, but for the single-level radio detector component.
        try
        {
            Utilities.findOnScene("nav_navegante").GetComponent<radioDetectDalveza>().useRadioDetect = true;
        }
        catch (Exception e)
        {
            Debug.Log("Cant acces to component " + e);
        }
    }

    public void enabledDetectOutUser()
    {
        // Turns on out-of-area detection on "detectoutuser"; a missing object or component is only
        // logged.
        try
        {
            Utilities.findOnScene("detectoutuser").GetComponent<DetectOutUser>().detectionIsEnabled = true;
        }
        catch (Exception e)
        {
            Debug.Log("Cant acces to component " + e);
        }
    }

    public void disabledDetectOutUser()
    {
        // Turns the same detection off, with the same logging on failure.
        try
        {
            Utilities.findOnScene("detectoutuser").GetComponent<DetectOutUser>().detectionIsEnabled = false;
        }
        catch (Exception e)
        {
            Debug.Log("Cant acces to component " + e);
        }
    }

    /// <summary>
    /// Nos retorna en el piso que nos ubicamos para poder ajustar la ruta a ese piso
    /// </summary>
    /// <returns></returns>
    public int getCurrentLevel()
    {
        // Mode 1 reads the floor from VirtualTourML and mode 3 from Explorer3DMultiLevel, whatever
        // the type; any other mode returns 1.
        int level = 0;
        switch (this.modeScene)
        {
            case 1:
                VirtualTourML vtScript = Utilities.findOnScene("SceneController").GetComponent<VirtualTourML>();
                level = vtScript.pisoActual;
                break;
            case 3:
                Explorer3DMultiLevel exploratiomMLScript = Utilities.findOnScene("SceneController").GetComponent<Explorer3DMultiLevel>();
                level = exploratiomMLScript.pisoActual;
                break;
            default:
                level = 1;
                break;
        }

        return level;
    }

    /// <summary>
    /// En este metodo obtenemos el piso actual y desde ahi seteamos el nuevo piso a ubicar
    /// </summary>
    /// <param name="newLevel"></param>
    public void setCurrentLevel(int newLevel)
    {
        // Only multi-level scenes in mode 1 or 3 forward the new floor; every other combination
        // does nothing.
        if (type == SCENE_MULTI_LEVEL && modeScene == 1)
        {
            VirtualTourML vtScript = Utilities.findOnScene("SceneController").GetComponent<VirtualTourML>();
            vtScript.setPisoActual(newLevel);
        }
        else if (type == SCENE_MULTI_LEVEL && modeScene == 3)
        {
            Explorer3DMultiLevel exploratiomMLScript = Utilities.findOnScene("SceneController").GetComponent<Explorer3DMultiLevel>();
            exploratiomMLScript.setPisoActual(newLevel);
        }
    }

    /// <summary>
    /// Cargamos la imagen del logo del lugar que ha sido asignado para el Banner
    /// </summary>
    /// <param name="_id_logo_letrero"></param>
    /// <param name="_id_logo_url"></param>
    /// <returns></returns>
    public void dowloadImgPlaceLogoExterna(string _id_logo_letrero, string _id_logo_url)
    {
        // Loads one banner logo for the current venue's cache folder, outside the executionList
        // queue.
        StartCoroutine(this.dowloadImgPlaceLogoForBanner(_id_logo_letrero, _id_logo_url, bigSurface));
    }

    public void dowloadImgPlaceLogoExterna(string _id_logo_letrero, string _extention, string _id_logo_url)
    {
        // Queues the request and starts the chain only when none is running; an active chain
        // reaches this entry because it loops until actionIndex equals the list's count.
        executionList.Add(new DataForLoad(_id_logo_url, _id_logo_letrero));

        if (!imageLoaderRuning)
        {
            StartCoroutine(loadImagePlaces(_extention));
        }
    }

    /// <summary>
    /// Handles executionList[actionIndex] and then starts a new coroutine for the next entry. For
    /// example, three entries queued together are handled in the order 0, 1, 2, after which the
    /// flag clears; a fourth entry added later starts a fresh chain at index 3.
    /// </summary>
    private IEnumerator loadImagePlaces(string _extention)
    {
        imageLoaderRuning = true;

        string filePath = string.Empty;

        // Read before any bounds check; callers only start the chain while actionIndex is below
        // the list's count.
        DataForLoad tempData = this.executionList[this.actionIndex];

        // A 1x1 placeholder that LoadImage resizes and overwrites when a disk file is loaded.
        Texture2D texture = new Texture2D(1, 1, TextureFormat.DXT1, false);

        // The logo renderer is the parent of the object named container plus extension; a missing
        // object leaves it null for the check below.
        Transform logoContainer = GameObject.Find(tempData.nameObjectContainer + _extention)?.transform.parent;

        filePath = Application.persistentDataPath;

        if (logoContainer)
        {
            if (actionIndex < this.executionList.Count)
            {
                // Checked first: a buffered texture avoids both disk and network and increments
                // buffer.
                if (this.imgLogos.ContainsKey(tempData.fileName))
                {
                    texture = this.imgLogos[tempData.fileName];

                    if (texture)
                    {
                        logoContainer = GameObject.Find(tempData.nameObjectContainer + _extention).transform.parent;
                        logoContainer.GetComponent<Renderer>().material.mainTexture = texture;
                        Debug.Log("logo " + tempData.nameObjectContainer + _extention + " por buffer");
                        this.buffer++;
                    }
                    else
                    {
                        Debug.LogError("Error al cargar la imagen del buffer");
                    }
                }
                else
                {
                    // Disk path is persistentDataPath + "//PlaceCache/" + venue + "/" + file name,
                    // e.g. ".../PlaceCache/12/shop1.png", inside the folder that cacheControl
                    // creates at start.
                    if (File.Exists(filePath + "//PlaceCache/" + bigSurface + "/" + tempData.fileName))
                    {
                        byte[] fileData = File.ReadAllBytes(filePath + "//PlaceCache/" + bigSurface + "/" + tempData.fileName);

                        // LoadImage runs synchronously; yielding its bool result only waits one
                        // frame.
                        yield return texture.LoadImage(fileData);

                        if (texture)
                        {
                            this.imgLogos.Add(tempData.fileName, texture);
                            logoContainer.GetComponent<Renderer>().material.mainTexture = texture;
                            this.cargadas++;
                            Debug.Log("logo " + tempData.nameObjectContainer + _extention + " por HDD");
                        }
                        else
                        {
                            Debug.LogError("Error al cargar la imagen del HDD");
                        }
                    }
                    else
                    {
                        // Reached only on a buffer and disk miss; a failed request is logged and
                        // the entry still counts as done.
                        UnityWebRequest wRequest = UnityWebRequestTexture.GetTexture(tempData.urlImage);
                        yield return wRequest.Send();

                        if (wRequest.isNetworkError || wRequest.isHttpError)
                        {
                            Debug.Log(wRequest.error);
                            Debug.LogError("Error al cargar la imagen de internet");
                        }
                        else
                        {
                            texture = ((DownloadHandlerTexture)wRequest.downloadHandler).texture;
                            // Queued for saving before the null check, to the venue's cache
                            // folder; it is written to disk only when saveDataInCache runs.
                            this.dataForSave.Add(new DataForSave(filePath + "//PlaceCache/" + bigSurface, tempData.fileName, texture));

                            if (texture)
                            {
                                logoContainer.GetComponent<Renderer>().material.mainTexture = texture;
                                this.imgLogos.Add(tempData.fileName, texture);
                                this.descargadas++;
                                Debug.Log("logo " + tempData.nameObjectContainer + _extention + " por WWW");
                            }
                            else
                            {
                                Debug.LogError("Error al cargar la imagen del WWW");
                            }
                        }
                        wRequest.Dispose();
                    }
                }

                // Advances whether the load succeeded or failed, and continues in a new coroutine
                // rather than a loop.
                this.actionIndex++;
                if (this.actionIndex < this.executionList.Count)
                {
                    StartCoroutine(loadImagePlaces(_extention));
                }
                else
                {
                    imageLoaderRuning = false;
                }
            }
            else
            {
                // Reached only when actionIndex is already past the list, which the callers do not
                // allow.
                Debug.Log("No ejecuto nada");
                imageLoaderRuning = false;
                yield return null;
            }
        }
        else
        {
            Debug.Log("No ejecuto nada, el contenedor " + tempData.nameObjectContainer + " no existe");
            // Skipped like a failed load, so the rest of the queue still loads.
            this.actionIndex++;
            if (this.actionIndex < this.executionList.Count)
            {
                StartCoroutine(loadImagePlaces(_extention));
            }
            else
            {
                imageLoaderRuning = false;
            }
            yield return null;
        }
    }

    public IEnumerator dowloadImgPlaceLogoForBanner(string _id_logo_letrero, string _id_logo_url, int currentBigPlace)
    {
        // Banner path: it reads the disk cache or downloads, but it never uses imgLogos and does
        // not queue downloads in dataForSave.
        string filePath = string.Empty;
        string fileName = Path.GetFileName(_id_logo_url);

        filePath = Application.persistentDataPath;
        Texture2D texture = new Texture2D(1, 1, TextureFormat.DXT1, false);

        // Creates the cache root if it is missing, but not the venue subfolder.
        if (Directory.Exists(filePath + "//PlaceCache") != true)
        {
            Directory.CreateDirectory(filePath + "//PlaceCache");
        }

        if (File.Exists(filePath + "//PlaceCache/" + currentBigPlace + "/" + fileName))
        {

            {
                byte[] fileData = File.ReadAllBytes(filePath + "//PlaceCache/" + currentBigPlace + "/" + fileName);
                yield return texture.LoadImage(fileData);
            }

            Transform current_logo_conteiner;

            // The renderer sits on the parent of the object named _id_logo_letrero; if that object
            // is missing, the exception is swallowed and the texture is not applied.
            try
            {
                current_logo_conteiner = GameObject.Find(string.Empty + _id_logo_letrero).transform.parent;
                current_logo_conteiner.GetComponent<Renderer>().material.mainTexture = texture;
            }
            catch (Exception)
            {
                current_logo_conteiner = null;
            }

            Debug.LogError("Archivo encontrado, cargando  ");
        }
        else
        {

            UnityWebRequest wRequest = UnityWebRequestTexture.GetTexture(_id_logo_url);
            yield return wRequest.Send();

            // After a failed request the texture stays the 1x1 placeholder, which is still applied
            // if the object exists.
            if (wRequest.isNetworkError || wRequest.isHttpError)
            {
                Debug.Log(wRequest.error);
            }
            else
            {
                texture = ((DownloadHandlerTexture)wRequest.downloadHandler).texture;
                byte[] textureToExport = texture.EncodeToPNG();
            }
            wRequest.Dispose();

            Transform current_logo_conteiner;
            try
            {
                current_logo_conteiner = GameObject.Find(string.Empty + _id_logo_letrero).transform.parent;
            }
            catch (Exception)
            {
                current_logo_conteiner = null;
            }
            
            if (current_logo_conteiner)
            {
                current_logo_conteiner.GetComponent<Renderer>().material.mainTexture = texture;
            }

        }
    }
    #endregion

    public void assingLevelDone(int currentLevel)
    {
        // Works through this.GetComponent, so the tour or explorer component must sit on the same
        // GameObject as this script. Only multi-level scenes in mode 1 or 3 act.
        if (type == SCENE_MULTI_LEVEL && modeScene == 1)
        {
            this.GetComponent<VirtualTourML>().pisoActual = currentLevel;
            this.GetComponent<VirtualTourML>().levelAsingSelected();
            this.GetComponent<VirtualTourML>().ui_ruta.SetActive(true);
            this.talk("ADJUST_POSITION");
        }
        else if (type == SCENE_MULTI_LEVEL && modeScene == 3)
        {
            this.GetComponent<Explorer3DMultiLevel>().assingLevelDone(currentLevel);
        }
    }

    public void assingLevelDoneInRun(int currentLevel)
    {
        if (type == SCENE_MULTI_LEVEL && modeScene == 1)
        {
            // Depth -2 puts the preview camera before cameras with higher depth in draw order, so
            // those draw over it. The floor is then applied to navigation and manual position
            // adjustment starts.
            this.GetComponent<VirtualTourML>().cam_preview.GetComponent<Camera>().depth = -2;
            this.GetComponent<VirtualTourML>().pisoActual = currentLevel;
            this.GetComponent<VirtualTourML>().ui_ruta.SetActive(true);
            this.GetComponent<VirtualTourML>().cambiarPisoNav(currentLevel);
            this.GetComponent<VirtualTourML>().modeSelection = 1;
            StartCoroutine(this.GetComponent<VirtualTourML>().startUserManualAdjustment());
            this.talk("ADJUST_POSITION");
        }
        else if (type == SCENE_MULTI_LEVEL && modeScene == 3)
        {          
            this.GetComponent<Explorer3DMultiLevel>().assingLevelDoneInRun(currentLevel);
        }
    }

    void errorManager(int errorType)
    {
        // Tracked coroutines stop first, so a running wait loop cannot continue after the error.
        stopAllThreads();

        mainLoaderAnimation.startAnimation();
        mainLoaderAnimation.setStateAnimation(true);

        // Clearing the listeners first ensures each click runs only the retry for the latest
        // error.
        btnReload.onClick.RemoveAllListeners();
        btnReload.gameObject.SetActive(true);

        // Codes 1 to 6 retry with the same code, code 7 (the wait timeout) retries as 6, and any
        // other code shows reload with no action.
        switch (errorType)
        {
            case 1:
                btnReload.onClick.AddListener(() => {
                    this.Reintentar(1);
                });
                break;

            case 2:
                btnReload.onClick.AddListener(() => {
                    this.Reintentar(2);
                });
                break;

            case 3:
                btnReload.onClick.AddListener(() => {
                    this.Reintentar(3);
                });
                break;

            case 4:
                btnReload.onClick.AddListener(() => {
                    this.Reintentar(4);
                });
                break;

            case 5:
                btnReload.onClick.AddListener(() => {
                    this.Reintentar(5);
                });
                break;

            case 6:
                btnReload.onClick.AddListener(() => {
                    this.Reintentar(6);
                });
                break;

            case 7:
                btnReload.onClick.AddListener(() => {
                    this.Reintentar(6);
                });
                break;

            default:

                break;
        }
    }

    /// <summary>
    /// Hides the retry UI and restarts work according to the mode. In modes 1 and 3 the new
    /// coroutine is tracked in threads, so a later cancel or error can stop it. In mode 2 it is
    /// started without tracking. Mode 4 only handles code 2.
    /// </summary>
    void Reintentar(int errorCode)
    {
        // Undoes the error state that errorManager set.
        mainLoaderAnimation.setStateAnimation(false);
        Debug.Log("Reintentar conexion " + errorCode);
        btnReload.gameObject.SetActive(false);

        //zdreamos los modos que tiene el role scene
        switch (modeScene)
        {
            case 1:
                // Code 2 asks ObtenerCoordenadas on this object to retry. Every other code from 1
                // to 8 restarts waitForData for the last chosen venue, including after a
                // waitForDataAr timeout.
                switch (errorCode)
                {
                    case 1:
                        threads.Add(waitForData(nextBigSurfaceId));
                        StartCoroutine(threads[threads.Count-1]); 
                        break;

                    case 2:
                        GetComponent<ObtenerCoordenadas>().Reintentar();
                        break;

                    case 3:
                        threads.Add(waitForData(nextBigSurfaceId));
                        StartCoroutine(threads[threads.Count-1]);
                        break;

                    case 4:
                        threads.Add(waitForData(nextBigSurfaceId));
                        StartCoroutine(threads[threads.Count - 1]); 
                        break;

                    case 5:
                        threads.Add(waitForData(nextBigSurfaceId));
                        StartCoroutine(threads[threads.Count - 1]); 
                        break;

                    case 6:
                        threads.Add(waitForData(nextBigSurfaceId));
                        StartCoroutine(threads[threads.Count - 1]); 
                        break;

                    case 7:
                        threads.Add(waitForData(nextBigSurfaceId));
                        StartCoroutine(threads[threads.Count - 1]); 
                        break;

                    case 8:
                        threads.Add(waitForData(nextBigSurfaceId));
                        StartCoroutine(threads[threads.Count - 1]); 
                        break;
                }
                break;

            case 2:
                // Same choices as mode 1, but the restarted coroutine is not added to threads.
                switch (errorCode)
                {
                    case 1:
                        StartCoroutine(waitForData(nextBigSurfaceId));
                        break;

                    case 2:
                        GetComponent<ObtenerCoordenadas>().Reintentar();
                        break;

                    case 3:
                        StartCoroutine(waitForData(nextBigSurfaceId));
                        break;

                    case 4:
                        StartCoroutine(waitForData(nextBigSurfaceId));
                        break;

                    case 5:
                        StartCoroutine(waitForData(nextBigSurfaceId));
                        break;

                    case 6:
                        StartCoroutine(waitForData(nextBigSurfaceId));
                        break;

                    case 7:
                        StartCoroutine(waitForData(nextBigSurfaceId));
                        break;

                    case 8:
                        StartCoroutine(waitForData(nextBigSurfaceId));
                        break;
                }
                break;

            case 3:
                // Same as mode 1, with tracking.
                switch (errorCode)
                {
                    case 1:
                        threads.Add(waitForData(nextBigSurfaceId));
                        StartCoroutine(threads[threads.Count - 1]);
                        break;

                    case 2:
                        GetComponent<ObtenerCoordenadas>().Reintentar();
                        break;

                    case 3:
                        threads.Add(waitForData(nextBigSurfaceId));
                        StartCoroutine(threads[threads.Count - 1]);
                        break;

                    case 4:
                        threads.Add(waitForData(nextBigSurfaceId));
                        StartCoroutine(threads[threads.Count - 1]);
                        break;

                    case 5:
                        threads.Add(waitForData(nextBigSurfaceId));
                        StartCoroutine(threads[threads.Count - 1]);
                        break;

                    case 6:
                        threads.Add(waitForData(nextBigSurfaceId));
                        StartCoroutine(threads[threads.Count - 1]);
                        break;

                    case 7:
                        threads.Add(waitForData(nextBigSurfaceId));
                        StartCoroutine(threads[threads.Count - 1]);
                        break;

                    case 8:
                        threads.Add(waitForData(nextBigSurfaceId));
                        StartCoroutine(threads[threads.Count - 1]);
                        break;
                }
                break;            

            case 4:
                // Only coordinate retries apply in this mode; other codes just hide the UI.
                switch (errorCode)
                {
                    case 2:
                        GetComponent<ObtenerCoordenadas>().Reintentar();
                        break;
                }
                break;
        }
    }

    /// <summary>
    /// Writes one venue id per line, in list order, which defines the order of eviction.
    /// </summary>
    public void saveCacheDataPlaces(string urlToSave)
    {
        File.WriteAllLines(urlToSave + "//BigSurfacesCached.dat", cacheInfo.bigSurfacesId.ToArray());
    }
    
    public void loadCacheDataPlaces(string urlToLoad)
    {
        // Existence is checked under persistentDataPath while the file is read from urlToLoad;
        // these match because cacheControl passes persistentDataPath.
        if (File.Exists(Application.persistentDataPath + "/BigSurfacesCached.dat"))
        {
            BigSurfacesSerialized loadedInfo = new BigSurfacesSerialized();
            // Lines that are not integers are dropped and the others are kept as their original
            // text, e.g. "12", "x", "7" gives ["12", "7"].
            foreach (string line in File.ReadAllLines(urlToLoad + "//BigSurfacesCached.dat"))
            {
                int parsedId;
                if (int.TryParse(line, out parsedId))
                {
                    loadedInfo.bigSurfacesId.Add(line);
                }
            }
            cacheInfo = loadedInfo;
        }
    }

    /// <summary>
    /// Keeps at most five venue folders under PlaceCache. A new venue is appended and, once five
    /// exist, the oldest entry in the list is removed together with its folder. Revisiting a venue
    /// does not move it in the list, so eviction follows first-entry order.
    /// </summary>
    private IEnumerator cacheControl(string currentBigSurfaceId)
    {
        Debug.Log("start cache");
        string filePath = string.Empty;
        filePath = Application.persistentDataPath;
        Debug.Log("url de cache cache " + filePath);

        // Without the index file, the whole PlaceCache folder is wiped and rebuilt for the current
        // venue alone.
        if (File.Exists(filePath + "//BigSurfacesCached.dat"))
        {
            Debug.Log("Cache object exist");

            if (Directory.Exists(filePath + "//PlaceCache") != true)
            {
                Debug.Log("Cache Folder Places missing");
                Directory.CreateDirectory(filePath + "//PlaceCache");
            }

            this.loadCacheDataPlaces(filePath);

            // An index file with no valid ids is treated like a missing one: the folder is wiped
            // and the list restarts with the current venue.
            if (cacheInfo.bigSurfacesId.Count == 0)
            {
                Debug.Log("Cache object is empty");

                if (Directory.Exists(filePath + "//PlaceCache"))
                {
                    Directory.Delete(filePath + "//PlaceCache", true);
                    Directory.CreateDirectory(filePath + "//PlaceCache");
                }
                else
                {
                    Directory.CreateDirectory(filePath + "//PlaceCache");
                }

                cacheInfo.bigSurfacesId.Add(currentBigSurfaceId);
                this.saveCacheDataPlaces(filePath);
                Directory.CreateDirectory(filePath + "//PlaceCache/" + currentBigSurfaceId);
            }
            else
            {
                Debug.Log("Cache object contein " + cacheInfo.bigSurfacesId.Count + " elements");
                string bigSurfacesTest = cacheInfo.bigSurfacesId.Find(x => x == currentBigSurfaceId);

                // A known venue only needs its folder recreated if it was deleted; the index is
                // not rewritten.
                if (!string.IsNullOrEmpty(bigSurfacesTest))
                {
                    Debug.Log("Current place exist in object ");
                    if (Directory.Exists(filePath + "//PlaceCache/" + bigSurfacesTest) != true)
                    {
                        Debug.Log("Folder cache conteiner place no exist");
                        Directory.CreateDirectory(filePath + "//PlaceCache/" + bigSurfacesTest);
                    }
                }
                else
                {
                    Debug.Log("Current object no exist");

                    // With 0 to 4 entries the new venue is appended, giving at most five.
                    if (cacheInfo.bigSurfacesId.Count <= 4)
                    {
                        cacheInfo.bigSurfacesId.Add(currentBigSurfaceId);
                        Directory.CreateDirectory(filePath + "//PlaceCache/" + currentBigSurfaceId);
                        Debug.Log("cache object contein less than 5 elements , have " + cacheInfo.bigSurfacesId.Count);
                        Debug.Log("creating current place");
                        this.saveCacheDataPlaces(filePath);
                    }
                    else
                    {
                        // With five or more entries the first one is evicted. For example,
                        // [1,2,3,4,5] with a new venue 6 deletes folder 1 and becomes [2,3,4,5,6].
                        Debug.Log("cache object contein more than or equals of 5 elements , have " + cacheInfo.bigSurfacesId.Count);
                        Debug.Log("directory delete " + filePath + "/" + cacheInfo.bigSurfacesId[0]);

                        if (Directory.Exists(filePath + "//PlaceCache/" + cacheInfo.bigSurfacesId[0]))
                        {
                            Directory.Delete(filePath + "//PlaceCache/" + cacheInfo.bigSurfacesId[0], true);
                            Debug.Log("Delete first place");
                        }
                        else
                        {
                            Debug.Log("No encontro la carpeta a borrar");
                        }
                        cacheInfo.bigSurfacesId.RemoveAt(0);
                        Debug.Log(string.Empty + cacheInfo.bigSurfacesId.Count);
                        cacheInfo.bigSurfacesId.Add(currentBigSurfaceId);
                        Directory.CreateDirectory(filePath + "//PlaceCache/" + currentBigSurfaceId);
                        this.saveCacheDataPlaces(filePath);
                        Debug.Log(string.Empty + cacheInfo.bigSurfacesId.Count);
                        Debug.Log("creating current place");
                    }
                }
            }
        }
        else
        {
            Debug.Log("object chache is null");

            if (Directory.Exists(filePath + "//PlaceCache"))
            {
                Directory.Delete(filePath + "//PlaceCache", true);
                Directory.CreateDirectory(filePath + "//PlaceCache");
            }
            else
            {
                Directory.CreateDirectory(filePath + "//PlaceCache");
            }

            cacheInfo.bigSurfacesId.Add(currentBigSurfaceId);
            Directory.CreateDirectory(filePath + "//PlaceCache/" + currentBigSurfaceId);
            this.saveCacheDataPlaces(filePath);
        }

        // All the work happens before this first yield, so it finishes within the frame in which
        // Start runs.
        yield return null;
        Debug.Log("Sali del cache controll");
    }

    /// <summary>
    /// Encodes each pending texture to PNG and writes it under its venue folder. A failure on one
    /// item is logged and the loop continues with the next.
    /// </summary>
    public void saveDataInCache()
    {
        if (dataForSave != null)
        {
            for (int i = 0; i < dataForSave.Count; i++)
            {
                try
                {
                    // Encode texture into PNG
                    byte[] textureToExport = dataForSave[i].texturePNG.EncodeToPNG();
                    FileUtils.writeImageInDisk(dataForSave[i].urlSave, dataForSave[i].nameFile, textureToExport);
                }
                catch
                {
                    Debug.LogError("error al intentar guardar la imagen");
                }
            }
        }
    }
}
