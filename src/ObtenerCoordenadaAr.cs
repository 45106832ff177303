/*
 * Places the user's transform from the device location and shows a retry/cancel popup when the
 * location service is off or too slow. Start looks up every UI object by name, hides the popup and
 * buttons, and runs Conectar once. Update restarts Conectar every 3.5 seconds, but only while
 * habilitarSecuencia is set. Conectar clears habilitarSecuencia on entry and sets it again only
 * after a reading or a failure. When the service is disabled or times out, polling stays off until
 * Reintentar is pressed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ObtenerCoordenadaAr : MonoBehaviour
{
    public Text lbl_mensage;
    public Button btn_reintentar, btn_cancelar, btn_reintentar_ser, btn_cancelar_ser;
    public Transform usuario;
    public double longitud, latitud;
    /// <summary>
    /// Acts as the lock between Update and Conectar: true means no lookup is running and the timer
    /// may count toward the next one.
    /// </summary>
    public bool habilitarSecuencia;
    public bool coordenadas_deshabilitada;
    private float tiempo_reinicio;
    public double longitu_OC, latitud_OC;

    public GameObject msg_pop_up;

    // Use this for initialization
    void Start()
    {

        // GameObject.Find only returns active objects, so each named object must be active when
        // Start runs, or GetComponent is called on null.
        btn_reintentar = buscarObjetosEnLaEscena("btn_aceptar").GetComponent<Button>();
        btn_cancelar = buscarObjetosEnLaEscena("btn_cancelar").GetComponent<Button>();
        btn_reintentar_ser = buscarObjetosEnLaEscena("btn_aceptar_ser").GetComponent<Button>();
        btn_cancelar_ser = buscarObjetosEnLaEscena("btn_cancelar_ser").GetComponent<Button>();
        lbl_mensage = buscarObjetosEnLaEscena("lbl_mensage_tock").GetComponent<Text>();
        usuario = buscarObjetosEnLaEscena("coo_usuario").transform;
        msg_pop_up = buscarObjetosEnLaEscena("panel_emergente_tock");
        btn_reintentar.gameObject.SetActive(false);
        btn_cancelar.gameObject.SetActive(false);
        btn_reintentar_ser.gameObject.SetActive(false);
        btn_cancelar_ser.gameObject.SetActive(false);
        coordenadas_deshabilitada = false;
        msg_pop_up.SetActive(false);



        tiempo_reinicio = 0;
        habilitarSecuencia = false;
        // The first lookup starts at once; later ones come from Update.
        refrescar();

        btn_reintentar.onClick.AddListener(() => { Reintentar(); });
        btn_cancelar.onClick.AddListener(() => { Exit(); });
    }


    public GameObject buscarObjetosEnLaEscena(string nombre)
    {
        return GameObject.Find(nombre);
    }

    private void refrescar()
    {
        StartCoroutine(Conectar());
    }

    public void Exit()
    {
        Application.Quit();
    }


    private void Update()
    {
        // Because Conectar clears habilitarSecuencia while it waits, the 3.5 seconds count from
        // the end of the previous lookup, not from its start.
        if (!coordenadas_deshabilitada)
        {
            if (habilitarSecuencia)
            {
                tiempo_reinicio += Time.deltaTime;
                if (tiempo_reinicio >= 3.5)
                {
                    tiempo_reinicio = 0;
                    refrescar();
                }
            }
        }
    }

    public IEnumerator Conectar()
    {
        if (coordenadas_deshabilitada)
        {
            yield break;
        }

        habilitarSecuencia = false;
        if (!Input.location.isEnabledByUser)
        {
            msg_pop_up.SetActive(true);
            btn_reintentar_ser.gameObject.SetActive(false);
            btn_cancelar_ser.gameObject.SetActive(false);
            btn_reintentar.gameObject.SetActive(true);
            btn_cancelar.gameObject.SetActive(true);
            lbl_mensage.text = "Ha ocurrido un problema intentando obtener tu ubicación, asegúrate de tener activado el servicio de ubicación GPS.";
            // habilitarSecuencia is still false here, so periodic polling stays stopped until
            // Reintentar runs Conectar again.
            yield break;
        }

        Input.location.Start();

        // Checks once per second for up to 20 seconds. If the loop ends by counting down, the
        // counter is 0 and the timeout branch runs.
        int tiempoMaximoDeEspera = 20;
        while (Input.location.status == LocationServiceStatus.Initializing && tiempoMaximoDeEspera > 0)
        {
            yield return new WaitForSeconds(1);
            tiempoMaximoDeEspera--;
            habilitarSecuencia = false;
        }

        // On timeout the service is stopped and polling stays off; this branch shows the _ser
        // buttons rather than the ones wired in Start.
        if (tiempoMaximoDeEspera < 1)
        {
            msg_pop_up.SetActive(true);
            btn_reintentar_ser.gameObject.SetActive(false);
            btn_cancelar_ser.gameObject.SetActive(false);
            btn_reintentar_ser.gameObject.SetActive(true);
            btn_cancelar_ser.gameObject.SetActive(true);
            lbl_mensage.text = "Ha ocurrido un problema intentando obtener tu ubicación, asegúrate de tener activado el servicio de ubicación GPS.";
            Input.location.Stop();
            yield break;
        }

        if (Input.location.status == LocationServiceStatus.Failed)
        {
            // A failed service re-enables polling, so another attempt follows after 3.5 seconds.
            habilitarSecuencia = true;
            Input.location.Stop();
            yield break;
        }
        else
        {
            double lon_ = Input.location.lastData.longitude;
            double lat_ = Input.location.lastData.latitude;
            ubicar_AR ubicar = new ubicar_AR();
            // getXY returns {x, y}. The second value becomes the world X, and the negated first
            // becomes Z, at height 0.
            double[] coordenadas = ubicar.getXY(lon_, lat_);
            longitu_OC = lat_;
            latitud_OC = lon_;
            usuario.position = new Vector3((float)coordenadas[1], 0, (-(float)coordenadas[0]));
        }
        habilitarSecuencia = true;
        Input.location.Stop();
    }


    /// <summary>
    /// Hides the popup and runs a single lookup. Whether it reads a position or fails, it turns
    /// periodic polling back on.
    /// </summary>
    public void Reintentar()
    {
        msg_pop_up.SetActive(false);
        StartCoroutine(Conectar());
    }
}
