/*
 * Moves the object named t_gps_loc to the device location every 3.5 seconds. Update accumulates
 * frame time while habilitarSecuencia is set. Past its disable check, Conectar clears the flag on
 * entry and sets it back on each exit path, so runs never overlap. A disabled service, timeout or
 * failure only postpones the next try.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class ObtenerCoordenadasDalveza : MonoBehaviour
{

    public float tiempo_reinicio;

    /// <summary>
    /// Once set, this stops the timer in Update and makes any later Conectar return at once.
    /// </summary>
    public bool deshabilitar_coordenadas;
    public bool habilitarSecuencia;

    private Transform usuario;

    void Start()
    {
        this.usuario = GameObject.Find("t_gps_loc").GetComponent<Transform>();
        // Polling starts on, so the first lookup happens after 3.5 seconds of frames rather than
        // in Start.
        this.habilitarSecuencia = true;
        this.deshabilitar_coordenadas = false;
        this.tiempo_reinicio = 0;

    }

    // Update is called once per frame
    void Update()
    {
        if (!deshabilitar_coordenadas)
        {
            if (this.habilitarSecuencia)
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
        if (this.deshabilitar_coordenadas)
        {
            yield break;
        }

        habilitarSecuencia = false;
        if (!Input.location.isEnabledByUser)
        {
            // Unlike ObtenerCoordenadaAr, a disabled service shows nothing and just retries on the
            // next cycle.
            habilitarSecuencia = true;
            yield break;
        }

        // Start service before querying location
        Input.location.Start();

        // Wait until service initializes
        int tiempoMaximoDeEspera = 20;
        while (Input.location.status == LocationServiceStatus.Initializing && tiempoMaximoDeEspera > 0)
        {
            yield return new WaitForSeconds(1);
            tiempoMaximoDeEspera--;
            habilitarSecuencia = false;
        }

        // Service didn't initialize in 20 seconds
        if (tiempoMaximoDeEspera < 1)
        {
            habilitarSecuencia = true;
            Input.location.Stop();
            yield break;
        }

        // Connection has failed
        if (Input.location.status == LocationServiceStatus.Failed)
        {
            habilitarSecuencia = true;
            Input.location.Stop();
            yield break;
        }
        else
        {

            double lon_ = Input.location.lastData.longitude;
            double lat_ = Input.location.lastData.latitude;
            Ubicar_Dalveza ubicar = new Ubicar_Dalveza();
            double[] coordenadas = ubicar.getXY(lon_, lat_);
            // Keeps the object's current height. X takes the second projected value and Z the
            // negated first, using Ubicar_Dalveza's scaling.
            usuario.position = new Vector3((float)coordenadas[1], usuario.position.y, (-(float)coordenadas[0]));

            Debug.Log("usuario posicionado en " + usuario.position);
        }
        habilitarSecuencia = true;
        Input.location.Stop();
    }

    private void refrescar()
    {
        StartCoroutine(Conectar());
    }

}
