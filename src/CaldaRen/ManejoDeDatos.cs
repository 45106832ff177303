/*
 * Two helpers: Base64 encoding of UTF-8 text, and alpha adjustment of an Image color.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace CaldaRen
{
    public class ManejoDeDatos
    {
        public ManejoDeDatos()
        {

        }

        public static string stringToBase64(string valor)
        {
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(valor);
            return System.Convert.ToBase64String(plainTextBytes);

        }

        /// <summary>
        /// Color is a struct, so only the returned copy gets the new alpha. The Image on tareget
        /// keeps its color until the caller assigns the copy back.
        /// </summary>
        public static Color setColorTransparency(float transparency_leve, GameObject tareget)
        {
            Color nTransparency;
            nTransparency = tareget.GetComponent<Image>().color;
            nTransparency.a = transparency_leve;
            return nTransparency;
        }
    }
}
