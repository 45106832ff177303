/*
 * Reads the device's GPS position in a coroutine, converts it to scene X/Z coordinates with
 * ubicar.getXY, moves the user marker there and reports success or errors to the Inicializador
 * component on the same object. Start finds the scene objects and runs one attempt. A successful
 * read sets habilitarSecuencia, and Update then repeats the read every 3.5 seconds until
 * coordenadas_deshabilitada is set.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ObtenerCoordenadas : MonoBehaviour {

	public Text lbl_mensage;
    public Button btn_reintentar;
    public Button btn_cancelar;
    public Button btn_reintentar_ser;
    public Button btn_cancelar_ser;

	public Transform usuario;
    public double longitud;
    public double latitud;

    public bool habilitarSecuencia;
    public bool coordenadas_deshabilitada;
    
    private float tiempo_reinicio;

    public double longitu_OC;
    public double latitud_OC;

    public GameObject msg_pop_up;

    // Use this for initialization
    void Start () {
        usuario = buscarObjetosEnLaEscena("coo_usuario").transform;

        msg_pop_up = buscarObjetosEnLaEscena("panel_emergente_tock");
		

        coordenadas_deshabilitada = false;
        tiempo_reinicio = 0;
        habilitarSecuencia = false;

        refrescar();
    }

    public GameObject buscarObjetosEnLaEscena(string nombre)
    {
        return GameObject.Find(nombre);
    }

    void refrescar()
    {
        StartCoroutine(Conectar());
    }

    public void Exit()
    {
        Application.Quit();
    }

    // Update is called once per frame
    void Update () {

        
        if (!coordenadas_deshabilitada && habilitarSecuencia)
        {
            tiempo_reinicio += Time.deltaTime;
            

            if (tiempo_reinicio >= 3.5f)
            {
                tiempo_reinicio = 0;

                refrescar();

            }
        }
    }

    public IEnumerator Conectar()
    {
		// In test mode the location is reported as obtained without touching the location service.
		if(this.GetComponent<Inicializador>().teste)
		{
			this.GetComponent<Inicializador>().localizacion_obtenida = true ;
			yield break;
		}

        if (coordenadas_deshabilitada == true) yield break;

        // Cleared while this read runs so Update does not start an overlapping one; only a
        // successful read sets it back.
        habilitarSecuencia = false;


        yield return new WaitForSeconds(1);

        if (!Input.location.isEnabledByUser)
        {
           this.GetComponent<Inicializador>().errorManager(2);

            yield break;
        }

        Input.location.Start();


        // Polls once a second for up to 10 seconds while the service is still initializing.
        int tiempoMaximoDeEspera = 10;

        while (Input.location.status == LocationServiceStatus.Initializing && tiempoMaximoDeEspera > 0)
        {
            yield return new WaitForSeconds(1);
            tiempoMaximoDeEspera--;
            habilitarSecuencia = false;
        }
		


        // A counter of 0 means all ten waits were used, which is treated as a timeout; every
        // failure path here reports errorManager(2).
        if (tiempoMaximoDeEspera < 1)
        {
            Input.location.Stop();
            this.GetComponent<Inicializador>().errorManager(2);

            yield break;
        }

        if (Input.location.status == LocationServiceStatus.Failed)
        {
            Input.location.Stop();
           this.GetComponent<Inicializador>().errorManager(2);

            yield break;
        }
        else
        {
            longitud = Input.location.lastData.longitude;
            latitud = Input.location.lastData.latitude;

            ubicar ubicar = new ubicar();
            double[] codenadas = ubicar.getXY(longitud, latitud);

            longitu_OC = latitud;
            latitud_OC = longitud;

            // getXY returns x at index 0 and z at index 1; the marker is placed on the ground
            // plane at height 0.
            usuario.position = new Vector3((float)codenadas[0], 0.0f, (float)codenadas[1]);

            this.GetComponent<Inicializador>().coordenadasOriginales = new Coordinate(longitud,latitud);
        }
        // Setting this again makes Update start the next read 3.5 seconds from now.
        habilitarSecuencia = true;
		this.GetComponent<Inicializador>().localizacion_obtenida = true ;
        Input.location.Stop();
    }

    public void Reintentar()
    {
        StartCoroutine(Conectar());
    }

}
