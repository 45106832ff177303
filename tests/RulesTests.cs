using System.Globalization;
using Xunit;

public class RulesTests
{
    [Fact]
    public void UtmOfAKnownPointIsReducedToItsLastDigits()
    {
        // Bogotá, lon -74.05 lat 4.65, on the International 1924 ellipsoid the formula's constants
        // belong to: UTM zone 18, easting 605374.54 m, northing 514052.49 m.
        double[] xy = new Ubicar_Dalveza().getXY(-74.05, 4.65);
        Assert.Equal(5374.54, xy[0], 0.5);
        Assert.Equal(4052.49, xy[1], 0.5);
    }

    [Fact]
    public void UtmIsReducedAlikeOnADeviceWithADecimalComma()
    {
        // Barranquilla, lon -74.8 lat 10.96: a northing of seven digits (1211577.67 m).
        double[] dot = new Ubicar_Dalveza().getXY(-74.8, 10.96);
        CultureInfo culture = CultureInfo.CurrentCulture;
        try
        {
            CultureInfo.CurrentCulture = new CultureInfo("es-CO");
            Assert.Equal(dot, new Ubicar_Dalveza().getXY(-74.8, 10.96));
        }
        finally { CultureInfo.CurrentCulture = culture; }
    }

    [Fact]
    public void SpokenPhraseTakesEachValueInPlaceOfItsAt()
    {
        Harness.Start();
        string said = Harness.Printed(() => CaldaRen.Utilities.textToSpeech("DESTINATION_SINGLE", UnityEngine.GameObject.Find("SceneController"), new[] { "25", "Piso 1" }));
        Assert.Contains("[speech] Tu destino está a 25 metros, en Piso 1", said);
    }
}
