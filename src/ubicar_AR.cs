/*
 * Converts longitude and latitude in degrees to planar x and y with the same zone-based projection
 * terms as Ubicar_Dalveza, keeping only the main terms as fields and the rest as locals.
 * ObtenerCoordenadaAr turns the pair returned by getXY into the user's X and Z. Here reducirCoord
 * places the decimal point after the fifth kept digit, so results are ten times Ubicar_Dalveza's
 * for the same string.
 */
using System;
using System.Globalization;
using UnityEngine;

public class ubicar_AR : MonoBehaviour
{
    public double x;
    public double y;
    public double lonRand;
    public double latRand;
    public double meridianoCentralDeUso;
    public double distanciaAngular;
    public double A;
    public double E;
    public double N;
    public double V;
    public double C;
    public double A1;
    public double A2;
    public double J2;
    public double J4;
    public double J6;
    public double O;
    public double B;
    public double T;
    public double Ba;
    public double huso;

    public double eC = 0.00676817;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    public double[] getXY(double lon_, double lat_)
    {
        lonRand = aRadianes(lon_);
        latRand = aRadianes(lat_);

        // The zone depends only on longitude. A zone edge such as -72 gives truncate(-12 + 31) =
        // 19 and central meridian -69, so that longitude sits 3 degrees west of its meridian.
        huso = Math.Truncate((lon_ / 6) + 31);
        meridianoCentralDeUso = (huso * 6) - 183;
        distanciaAngular = lonRand - aRadianes(meridianoCentralDeUso);

        A = Cos(latRand) * Sen(distanciaAngular);
        E = 0.5 * (Math.Log((1 + A) / (1 - A)));
        // Example on the central meridian: distanciaAngular 0 makes A, E and N all 0, so x is
        // exactly 500000 and y reduces to Ba.
        N = Math.Atan(Math.Tan(latRand) / Math.Cos(distanciaAngular)) - latRand;
        double NN = 6.399936608e+6;
        V = ((NN / (Math.Pow(1 + (eC * alC(Cos(latRand))), 0.5)))) * 0.9996;
        double c1 = eC / 2;
        double c2 = alC(E);
        double c3 = alC(Cos(latRand));
        C = (c1 * c2 * c3);

        A1 = Sen(2 * latRand);
        A2 = A1 * alC(Cos(latRand));
        J2 = latRand + (A1 / 2);
        J4 = ((3 * J2) + A2) / 4;
        J6 = ((5 * J4) + (A2 * alC(Cos(latRand)))) / 3;
        O = 0.75 * eC;
        B = 1.66 * alC(O);
        T = 1.296296 * alN(O, 3);
        double ba1 = 0.9996 * NN;
        double ba2 = latRand - (O * J2) + (B * J4) - (T * J6);
        Ba = ba1 * ba2;

        x = (E * V * (1 + (C / 3))) + 500000;
        y = (N * V * (1 + C)) + Ba;

        // The invariant culture keeps a dot as the decimal separator, which reducirCoord relies
        // on.
        string xString = x.ToString(CultureInfo.InvariantCulture);
        string yString = y.ToString(CultureInfo.InvariantCulture);

        double xFinal = reducirCoord(xString);
        double yFinal = reducirCoord(yString);
        return new double[] { xFinal, yFinal };
    }



    /// <summary>
    /// Keeps seven characters after the first two, removes the dot and reinserts it after five
    /// digits: 4567890.12 becomes 67890.1, then 678901, then 67890.1. The input needs at least nine
    /// characters, or Substring throws.
    /// </summary>
    public double reducirCoord(string coord)
    {
        string recorte = coord.Substring(2, 7);
        string sinPunto = recorte.Replace(".", string.Empty);
        string conPunto = sinPunto.Insert(5, ".");
        return double.Parse(conPunto, CultureInfo.InvariantCulture);
    }

    private double aRadianes(double grado)
    {
        // Mathf.Deg2Rad is a float constant, so the factor has single precision even though the
        // result is a double.
        return Mathf.Deg2Rad * grado;
    }

    private double Cos(double dato)
    {
        return Math.Cos(dato);
    }

    private double Sen(double dato)
    {
        return Math.Sin(dato);
    }

    private double alC(double dato)
    {
        return Math.Pow(dato, 2);
    }

    private double alN(double dato, double elev)
    {
        return Math.Pow(dato, elev);
    }
}
