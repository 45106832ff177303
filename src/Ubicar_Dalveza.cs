/*
 * Projects a longitude and latitude in degrees onto planar x and y with zone-based projection
 * series, then shortens each result to a few digits for use as scene coordinates. getXY keeps
 * every intermediate term, including the strings, in public fields and returns {xFinal, yFinal};
 * reducirCoord does the shortening. Every call overwrites all fields.
 */
using System;
using System.Globalization;
using UnityEngine;

public class Ubicar_Dalveza : MonoBehaviour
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

    public double c1;
    public double c2;
    public double c3;

    public double ba1;
    public double ba2;

    public double xFinal;
    public double yFinal;
    public double huso;

    public string xString;
    public string yString;
    public string xStringResult;
    public string uacx;
    public string aucx2;

    public double[] datosFinales;

    public double NN = 6.399936608e+6;
    public double eC = 0.00676817;

    public double[] getXY(double lon_, double lat_)
    {
        lonRand = aRadianes(lon_);
        latRand = aRadianes(lat_);

        // Zone from longitude: -74 gives truncate(-12.33 + 31) = 18, and central meridian 18*6 -
        // 183 = -75. distanciaAngular is then 1 degree in radians.
        huso = Math.Truncate((lon_ / 6) + 31);
        meridianoCentralDeUso = (huso * 6) - 183;
        distanciaAngular = lonRand - aRadianes(meridianoCentralDeUso);

        A = Cos(latRand) * Sen(distanciaAngular);
        // This is the inverse hyperbolic tangent of A in logarithm form; A must stay strictly
        // between -1 and 1 for a finite result.
        E = 0.5 * (Math.Log((1 + A) / (1 - A)));
        N = Math.Atan(Math.Tan(latRand) / Math.Cos(distanciaAngular)) - latRand;

        V = ((NN / (Math.Pow(1 + (eC * alC(Cos(latRand))), 0.5)))) * 0.9996;
        c1 = eC / 2;
        c2 = alC(E);
        c3 = alC(Cos(latRand));
        C = (c1 * c2 * c3);

        A1 = Sen(2 * latRand);
        A2 = A1 * alC(Cos(latRand));
        J2 = latRand + (A1 / 2);
        J4 = ((3 * J2) + A2) / 4;
        J6 = ((5 * J4) + (A2 * alC(Cos(latRand)))) / 3;
        O = 0.75 * eC;
        B = 1.66 * alC(O);
        T = 1.296296 * alN(O, 3);
        ba1 = 0.9996 * NN;
        ba2 = latRand - (O * J2) + (B * J4) - (T * J6);
        Ba = ba1 * ba2;

        x = (E * V * (1 + (C / 3))) + 500000;
        y = (N * V * (1 + C)) + Ba;

        // The invariant culture keeps a dot as the decimal separator, which reducirCoord relies
        // on.
        xString = x.ToString(CultureInfo.InvariantCulture);
        yString = y.ToString(CultureInfo.InvariantCulture);

        xFinal = reducirCoord(xString);
        yFinal = reducirCoord(yString);

        return new double[] { xFinal, yFinal };
    }

    /// <summary>
    /// Drops the first two characters, keeps the next seven, removes the dot and puts one back
    /// after the fourth digit. Example: 4567890.12 becomes 67890.1, then 678901, then 6789.01. The
    /// string needs at least nine characters, or Substring throws.
    /// </summary>
    public double reducirCoord(string coord)
    {
        xStringResult = coord.Substring(2, 7);
        uacx = xStringResult.Replace(".", string.Empty);
        aucx2 = uacx.Insert(4, ".");
        return double.Parse(aucx2, CultureInfo.InvariantCulture);
    }

    private double aRadianes(double grado)
    {
        // Mathf.Deg2Rad is a float constant, so the conversion factor has single precision even
        // though the result is a double.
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
