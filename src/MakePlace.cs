/*
 * Converts five configured longitude and latitude pairs to planar coordinates once at startup
 * through the sibling Ubicar_Dalveza component, logs them, and places the five marker objects on
 * the ground plane at those points.
 */
using UnityEngine;

/// <summary>
/// Needs an Ubicar_Dalveza component on the same object, and all five marker objects assigned, or
/// Start fails.
/// </summary>
public class MakePlace : MonoBehaviour {
    /// <summary>
    /// Each longitude and latitude pair is passed to getXY in that order.
    /// </summary>
    public double lonIzSup, latIzSup, lonIzInf, latIzInf, lonDerSup, latDerSup, lonDerInf, latDerInf, lonUs, latUs;
    public bool ubicar_objs;
    public GameObject t_IzSup, t_IzInf, t_DerSup, t_DerInf, t_Us;

    // Use this for initialization
    void Start()
    {
        double[] iz_sup, iz_inf, der_sup, der_inf, us;

        iz_sup = GetComponent<Ubicar_Dalveza>().getXY(lonIzSup, latIzSup);
        iz_inf = GetComponent<Ubicar_Dalveza>().getXY(lonIzInf, latIzInf);
        der_sup = GetComponent<Ubicar_Dalveza>().getXY(lonDerSup, latDerSup);
        der_inf = GetComponent<Ubicar_Dalveza>().getXY(lonDerInf, latDerInf);
        us = GetComponent<Ubicar_Dalveza>().getXY(lonUs, latUs);

        // Index 1 of each result is treated as x and index 0 as y, here and in the placement
        // below.
        Debug.Log("IzSup x = " + iz_sup[1] + " y = " + iz_sup[0]);
        Debug.Log("IzInf x = " + iz_inf[1] + " y = " + iz_inf[0]);
        Debug.Log("DerSup x = " + der_sup[1] + " y = " + der_sup[0]);
        Debug.Log("DerInf x = " + der_inf[1] + " y = " + der_inf[0]);
        Debug.Log("Us x = " + us[1] + " y = " + us[0]);

        // Every marker goes to height zero, with x taken from index 1 and z from the negated index
        // 0. For example, a result of [3, 5] gives (5, 0, -3).
        t_IzSup.transform.position = new Vector3(((float)iz_sup[1]), 0.0f, -((float)iz_sup[0]));
        t_IzInf.transform.position = new Vector3(((float)iz_inf[1]), 0.0f, -((float)iz_inf[0]));
        t_DerSup.transform.position = new Vector3(((float)der_sup[1]), 0.0f, -((float)der_sup[0]));
        t_DerInf.transform.position = new Vector3(((float)der_inf[1]), 0.0f, -((float)der_inf[0]));
        t_Us.transform.position = new Vector3(((float)us[1]), 0.0f, -((float)us[0]));
    }

    // Update is called once per frame
    void Update () {
		
	}
}
