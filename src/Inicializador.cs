/*
 * Polls each frame until the host's answers fit the service type, then copies them into the
 * session container and, where no place id came with them, resolves the target place by a web
 * request. Types 2, 4 and 5 then open a fixed scene. Type 1 and the rest fetch the venue's company
 * data and wait for its places and bundle version, which arrive through DelegateManager events
 * whose handlers fill private fields. Type 1 then checks the target place and may queue a second
 * tour. Last, the venue's scene bundle is downloaded and its first scene loaded. Any failure goes
 * through errorManager, whose retry runs the whole sequence again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using CaldaRen;

/// <summary>
/// The start, on "SceneController" of Piso1 beside SceneController and ObtenerCoordenadas. It asks
/// the host for the service type; SceneController stores the host's answers in the fa_* fields.
/// When the values of the type (and, for types 1, 2 and 3, the GPS fix) are in, it resolves the
/// place, fills SceneDataContainer and opens the scene of the type.
/// </summary>
public class Inicializador : MonoBehaviour
{
    private const string URL_ESTRUCTURA = "http://content-host.example/bundles/";

    // Not serialized, so a value stays null until the host has answered it.
    [System.NonSerialized]
    public string fa_ser_type, fa_big_surface_id, fa_u_id, fa_token, fa_place_id, fa_place_from_com_su, fa_company_id,
        fa_companyId, fa_company_name, fa_company_logo_url, fa_360_url, fa_sensor_compass, fa_sensor_gyro, fa_language;
    /// <summary>
    /// Types 1 and 2 also need this flag and their company id before datosListos lets iniciar go
    /// on.
    /// </summary>
    public bool place_id_solved;
    public bool teste;
    /// <summary>
    /// The GPS fix, required by datosListos for every type except 4 and 5.
    /// </summary>
    public bool localizacion_obtenida;
    public Coordinate coordenadasOriginales;

    GameObject panelError;
    Text lblMensaje;
    Button btnReintentar;

    /// <summary>
    /// These four are written only by the event handlers below and read by iniciar; each is reset
    /// before its request so an answer from an earlier attempt is not taken for the new one.
    /// </summary>
    string lugarObjetivo;
    string granSuperficie;
    List<Locales> lugares;
    string versionAssetBundle;
    Services services = new Services();

    void Start()
    {
        panelError = Utilities.findOnScene("panel_emergente_tock");
        lblMensaje = Utilities.findOnScene("lbl_mensage_tock").GetComponent<Text>();
        btnReintentar = Utilities.findOnScene("btn_aceptar").GetComponent<Button>();
        Utilities.findOnScene("btn_cancelar").GetComponent<Button>().onClick.AddListener(() => { InstruccionesHardware.Exit(gameObject); });
        // Hidden until errorManager shows it with an error's text.
        panelError.SetActive(false);

        // The events are reached through their types, so they outlive this component; OnDestroy
        // removes the same five handlers so that nothing stays subscribed once the object is gone.
        ErrorManager.OnErrorConection += errorManager;
        DelegateManager.onGetPlaceCompanySub += onGetPlaceCompanySub;
        DelegateManager.onGetPlaceBigCompany += onGetPlaceBigCompany;
        DelegateManager.onGetBigSurfacePlaces += onGetBigSurfacePlaces;
        DelegateManager.onDataAssetBundle += onDataAssetBundle;

        // Starts the exchange with the host; iniciar waits until its answers have filled the fa_*
        // fields.
        GetComponent<SceneController>().getServType();
        StartCoroutine(iniciar());
    }

    void OnDestroy()
    {
        ErrorManager.OnErrorConection -= errorManager;
        DelegateManager.onGetPlaceCompanySub -= onGetPlaceCompanySub;
        DelegateManager.onGetPlaceBigCompany -= onGetPlaceBigCompany;
        DelegateManager.onGetBigSurfacePlaces -= onGetBigSurfacePlaces;
        DelegateManager.onDataAssetBundle -= onDataAssetBundle;
    }

    /// <summary>
    /// The values SceneController.u_get_type_serv asks the host for with each type.
    /// </summary>
    bool datosListos()
    {
        // Type "5" needs only these three values. Type "4" also needs the session values and the
        // 360 URL but no fix. Type "1" also needs place_id_solved and fa_companyId, and then the
        // fix.
        if (fa_ser_type == null || fa_big_surface_id == null || fa_language == null) return false;
        if (fa_ser_type == "5") return true;
        if (fa_u_id == null || fa_token == null || fa_company_name == null || fa_company_logo_url == null
            || fa_sensor_gyro == null || fa_sensor_compass == null) return false;
        if (fa_ser_type == "4") return fa_360_url != null;
        if (fa_ser_type == "1" && (!place_id_solved || fa_companyId == null)) return false;
        if (fa_ser_type == "2" && (!place_id_solved || fa_company_id == null)) return false;
        return localizacion_obtenida;
    }

    IEnumerator iniciar()
    {
        while (!datosListos())
        {
            yield return null;
        }

        SceneDataContainer datos = Utilities.findOnScene("sceneDataComunication").GetComponent<SceneDataContainer>();
        datos.sesionServType = fa_ser_type;
        datos.sesion_uid = fa_u_id;
        datos.sesion_token = fa_token;
        datos.sesion_big_surface_id = fa_big_surface_id;
        datos.sensorCompass = fa_sensor_compass;
        datos.sensorGyro = fa_sensor_gyro;
        datos.coordenadasOriginales = coordenadasOriginales;
        datos.urlEstructure = URL_ESTRUCTURA;
        datos.local_objetivo_dalveza = fa_place_id;
        // An empty language keeps the one already set, which is "es" by default.
        if (!string.IsNullOrEmpty(fa_language))
        {
            SceneDataContainer.sesionLanguage = fa_language;
        }

        // Without a place_id the place comes from the sub-company, or for AR without one from the
        // big company; the answer names the place and its big surface.
        if (fa_ser_type == "2" || (fa_ser_type == "1" && string.IsNullOrEmpty(fa_place_id)))
        {
            // Cleared so that a failed or unparseable answer leaves it empty and the check below
            // ends in error 4.
            lugarObjetivo = null;
            bool porSucursal = !string.IsNullOrEmpty(fa_place_from_com_su);
            WWW lugar = new WWW(porSucursal ? GenerarPath.PathPlaceFromCompanySub(fa_place_from_com_su) : GenerarPath.PathPlaceFromBigCompany(fa_u_id, fa_company_id));
            yield return lugar;
            if (string.IsNullOrEmpty(lugar.error) && !string.IsNullOrEmpty(lugar.text))
            {
                // These calls raise the events whose handlers set lugarObjetivo and
                // granSuperficie; the check that follows relies on that having happened.
                if (porSucursal) DelegateManager.setPlaceFromCompanySub(JsonConsultas.placeComSub(lugar.text));
                else DelegateManager.setPlaceFromBigCompany(JsonConsultas.placeBigCompany(lugar.text));
            }
            if (string.IsNullOrEmpty(lugarObjetivo))
            {
                errorManager(4);
                yield break;
            }
            datos.local_objetivo_dalveza = lugarObjetivo;
            if (!string.IsNullOrEmpty(granSuperficie))
            {
                datos.sesion_big_surface_id = granSuperficie;
            }
        }

        string id = datos.sesion_big_surface_id;
        // These types need no venue places, so an empty list is stored. The scene name follows the
        // type: "2" gives ArScene, "4" VrScene and "5" QRScene.
        if (fa_ser_type == "2" || fa_ser_type == "4" || fa_ser_type == "5")
        {
            datos.dataBigSurface[id] = new DataBigSurface(new List<Locales>(), fa_company_name, fa_company_id, fa_place_from_com_su, fa_company_logo_url, fa_360_url);
            SceneManager.LoadScene(fa_ser_type == "2" ? "ArScene" : fa_ser_type == "4" ? "VrScene" : "QRScene");
            yield break;
        }

        // Both service coroutines run on this component, so StopAllCoroutines in errorManager
        // stops them too.
        lugares = null;
        versionAssetBundle = null;
        // Invariant culture keeps "." as the decimal separator whatever the device locale.
        StartCoroutine(services.getPlaces(fa_token, fa_u_id, id, coordenadasOriginales.longitude.ToString(System.Globalization.CultureInfo.InvariantCulture), coordenadasOriginales.latitude.ToString(System.Globalization.CultureInfo.InvariantCulture)));
        StartCoroutine(services.getVersionAssetBundle(URL_ESTRUCTURA + id));

        WWW info = new WWW(GenerarPath.pathBigSurfaceInfo(fa_u_id, fa_token, id));
        yield return info;
        CompanyData empresa = string.IsNullOrEmpty(info.error) && !string.IsNullOrEmpty(info.text) ? JsonConsultas.createBigSurfaceInfo(info.text) : null;
        if (empresa == null)
        {
            errorManager(4);
            yield break;
        }

        // At most 25 one-second waits. For example, if the places arrive after 3 s but no version
        // ever comes, the loop runs out and error 7 is shown.
        int tiempoMaximoDeEspera = 25;
        while ((lugares == null || versionAssetBundle == null) && tiempoMaximoDeEspera > 0)
        {
            yield return new WaitForSeconds(1);
            tiempoMaximoDeEspera--;
        }
        if (lugares == null || versionAssetBundle == null)
        {
            errorManager(7);
            yield break;
        }

        // The tour walks to local_objetivo_dalveza, so it must be one of the venue's places.
        if (fa_ser_type == "1" && !lugares.Exists(l => l.datos_lugar != null && l.datos_lugar.place_id == datos.local_objetivo_dalveza))
        {
            errorManager(4);
            yield break;
        }
        datos.dataBigSurface[id] = new DataBigSurface(lugares, empresa.company_name_short, fa_company_id, fa_place_from_com_su, empresa.company_logo_url, fa_360_url);

        // The host's companyId names the company of a second tour ("cambio GS"); its place and big
        // surface are queued, and the tour hands over to them on arrival.
        if (fa_ser_type == "1" && !string.IsNullOrEmpty(fa_companyId))
        {
            // If this request fails, no queue is set and the first tour still loads on its own.
            WWW siguiente = new WWW(GenerarPath.PathPlaceFromBigCompany(fa_u_id, fa_companyId));
            yield return siguiente;
            if (string.IsNullOrEmpty(siguiente.error) && !string.IsNullOrEmpty(siguiente.text))
            {
                PlaceFromBigCompany lugarSiguiente = JsonConsultas.placeBigCompany(siguiente.text);
                datos.colaRecorridos = new Multivirtualtour { idPlace1 = datos.local_objetivo_dalveza, companyId1 = id, idPlace2 = lugarSiguiente.place_id, companyId2 = lugarSiguiente.bigcompany_id };
                datos.queue = true;
            }
        }

        // Same steps as RoleScene.loadNewScena: version 0 is not cached.
        int version;
        // An unparseable version also gives 0, so the scene bundle is then downloaded without the
        // cache.
        int.TryParse(versionAssetBundle, out version);
        string urlEscena = URL_ESTRUCTURA + id + "-scene.lvl";
        WWW www = version != 0 ? WWW.LoadFromCacheOrDownload(urlEscena, version) : new WWW(urlEscena);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            errorManager(6);
            yield break;
        }
        AssetBundle bundle = www.assetBundle;
        // Only the bundle's first scene is used. Cutting the six characters of ".unity" and then
        // the folders turns "Assets/Scenes/Venue100.unity" into "Venue100".
        string nombreEscena = bundle.GetAllScenePaths()[0];
        nombreEscena = nombreEscena.Substring(0, nombreEscena.Length - 6);
        nombreEscena = nombreEscena.Substring(nombreEscena.LastIndexOf("/") + 1);
        SceneManager.LoadSceneAsync(nombreEscena);
        bundle.Unload(false);
    }

    void onGetPlaceCompanySub(PlaceFromCompanySub lugar)
    {
        lugarObjetivo = lugar.place_id;
        granSuperficie = lugar.bigCompany_id;
    }

    void onGetPlaceBigCompany(PlaceFromBigCompany lugar)
    {
        lugarObjetivo = lugar.place_id;
        granSuperficie = lugar.bigcompany_id;
    }

    void onGetBigSurfacePlaces(List<Locales> _lugares)
    {
        lugares = _lugares;
    }

    void onDataAssetBundle(DataAssetBundle _version)
    {
        // An empty version still counts as an answer, so the wait in iniciar ends and "0" picks
        // the uncached download.
        versionAssetBundle = string.IsNullOrEmpty(_version.version) ? "0" : _version.version;
    }

    /// <summary>
    /// Shows the error's text. Retry asks for the GPS again (2) or starts the session over; the
    /// other codes stop the running requests first, as RoleScene.errorManager does.
    /// </summary>
    public void errorManager(int errorType)
    {
        // Code 2 leaves iniciar polling, so it goes on by itself once ObtenerCoordenadas gets a
        // fix. Every other code stops the running coroutines, and retry then starts iniciar over.
        if (errorType != 2)
        {
            StopAllCoroutines();
        }
        lblMensaje.text = errorTypes.getError(errorType);
        panelError.SetActive(true);
        // Clearing the listener first keeps repeated errors from stacking several retry actions on
        // the one button.
        btnReintentar.onClick.RemoveAllListeners();
        btnReintentar.onClick.AddListener(() =>
        {
            panelError.SetActive(false);
            if (errorType == 2)
            {
                GetComponent<ObtenerCoordenadas>().Reintentar();
            }
            else
            {
                StartCoroutine(iniciar());
            }
        });
    }
}
