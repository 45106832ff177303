/*
 * Projects a longitude and latitude in degrees onto a planar grid using six-degree zones and a
 * series formula, then shortens both results to small values. Every intermediate term is stored in
 * a public field, so after getXY the fields show the last call's work, and each call overwrites
 * them.
 */
using System.Globalization;
using UnityEngine;

public class ubicar : MonoBehaviour {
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
    void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
    public double[] getXY(double lon_, double lat_)
    {
        lonRand = aRadianes(lon_);
        latRand = aRadianes(lat_);
         // Zone and its central meridian: longitude -70 gives -70/6 + 31 ≈ 19.33, truncated to 19,
         // and 19 × 6 − 183 = −69 degrees.
         huso = System.Math.Truncate(lon_ / 6 + 31);
        meridianoCentralDeUso = huso * 6 - 183;
        distanciaAngular = lonRand - aRadianes(meridianoCentralDeUso);
        A = Cos(latRand) * Sen(distanciaAngular);
        E = 0.5 * System.Math.Log((1 + A) / (1 - A));
        N = System.Math.Atan(System.Math.Tan(latRand) / System.Math.Cos(distanciaAngular)) - latRand;
        double fA = 6399936.608;
        V = fA / System.Math.Pow((1 + (eC * alC(Cos(latRand)))), 0.5) * 0.9996;
        C = (eC / 2) * (alC(E)) * (alC((Cos(latRand))));
        A1 = Sen(2 * latRand);
        A2 = A1 * alC(Cos(latRand));
        J2 = latRand + (A1 / 2);
        J4 = (3 * J2 + A2) / 4;
        J6 = (5 * J4 + A2 * alC(Cos(latRand))) / 3;
        O = (0.75) * eC;
        B = 1.66 * alC(O);
        T = 1.296296 * (alN(O, 3));
        Ba =  0.9996 * fA* (latRand - O*J2 + B*J4 - T*J6);
        x = E * V * (1 + C / 3) + 500000;
        y = N * V * (1 + C) + Ba ;
        
        // Invariant culture keeps '.' as the decimal point that reducirCoord removes and
        // reinserts.
        string xString = x.ToString(CultureInfo.InvariantCulture);
        string yString = y.ToString(CultureInfo.InvariantCulture);
        double coordX = reducirCoord(xString);
        double coordY = reducirCoord(yString);

        return new double[] {coordX , coordY};
    }

    public double reducirCoord(string coord)
    {
        // Keeps 8 characters from index 3, drops the point and puts one back after two digits, so
        // "345678.12345" becomes "678.1234" and then 67.81234. The text needs at least 11
        // characters or Substring throws, and which digits are kept depends on how many precede
        // the point.
        string recorte = coord.Substring(3,8);
        string sinPunto = recorte.Replace(".", string.Empty);
        string conPunto = sinPunto.Insert(2,".");
        return  double.Parse(conPunto, CultureInfo.InvariantCulture);
    }

    private double aRadianes(double grado)
    {
        return 0.017453293005625408 * grado;
    }

    private double Cos( double dato){
        return System.Math.Cos(dato);
    }

    private double Sen(double dato)
    {
        return System.Math.Sin(dato);
    }

    private double alC (double dato)
    {
        return System.Math.Pow(dato,2);
    }

    private double alN(double dato, double elev)
    {
        return System.Math.Pow(dato, elev);
    }
}
