/*
 * Turns web-service JSON replies into the app's data objects. Most methods parse the text with
 * SimpleJSON, walk a fixed path such as ws_response.whisperlist or ws_response.data, turn the
 * chosen node back into text and hand it to Unity's JsonUtility to get the typed object. The prize
 * and area readers instead map the whole reply onto the WrapperWsPrizeObject tree at once. Only
 * the asset-bundle and company readers have a try/catch. createPlaces can also write a target
 * place id into the scene's SceneDataContainer.
 */
using System;
using SimpleJSON;
using UnityEngine;
using System.Collections.Generic;

namespace CaldaRen
{
    public class JsonConsultas
    {
        public JsonConsultas()
        {

        }

		/// <summary>
		/// Reads the node under the root key DataAssetBundle. On any exception the error is logged
		/// and the instance created up front is returned instead of an exception.
		/// </summary>
		public static DataAssetBundle createDataAssetBundle(string json)
		{
			DataAssetBundle assets = new DataAssetBundle();
			try
			{
				JSONNode parsedJson = JSON.Parse(json);
				string asset = parsedJson["DataAssetBundle"].ToString();
				assets = JsonUtility.FromJson<DataAssetBundle>(asset);
			}
			catch (Exception e)
			{
				Debug.LogError("Catch in createDataAssetBundle error = " + e);
				return assets;
			}
			return assets;
		}

		/// <summary>
		/// Unlike createDataAssetBundle, the parse sits outside the try, so only the walk to
		/// ws_response.user.data_company.company and the JsonUtility step are guarded. On failure a
		/// default CompanyData is returned.
		/// </summary>
		public static CompanyData createBigSurfaceInfo(string json)
        {
            JSONNode parsedJson = JSON.Parse(json);
            CompanyData dataCompany = new CompanyData();
            try
			{
				string bigSurfaceInfo = parsedJson["ws_response"]["user"]["data_company"]["company"].ToString();
				dataCompany = JsonUtility.FromJson<CompanyData>(bigSurfaceInfo);
			}
			catch (Exception e)
			{
				Debug.LogError("Error catch in createBigSurfaceInfo error = "+ e);
			}
            return dataCompany;
        }


        /// <summary>
        /// Builds one Locales per entry of ws_response.whisperlist.data_place_basic, pairing that
        /// entry's place and companysubsidiary objects. An empty array gives an empty list.
        /// </summary>
        public static List<Locales> obtenerLocalesDeCategoriaEspecial(string json_completo)
        {
            JSONNode parsedJson = JSON.Parse(json_completo);

            int numDeLocales = parsedJson["ws_response"]["whisperlist"]["data_place_basic"].Count;
            Debug.Log("Hay " + numDeLocales + " lugares");
            List<data_place> listaPlaces = new List<data_place>();
            List<companysubsidiary> listaSucursales = new List<companysubsidiary>();
            List<Locales> listaLocales = new List<Locales>();
            for (int i = 0; i < numDeLocales; i++)
            {
                string places_json = parsedJson["ws_response"]["whisperlist"]["data_place_basic"][i]["place"].ToString();
                listaPlaces.Add(JsonUtility.FromJson<data_place>(places_json));

                string sucursal_json = parsedJson["ws_response"]["whisperlist"]["data_place_basic"][i]["companysubsidiary"].ToString();
                listaSucursales.Add(JsonUtility.FromJson<companysubsidiary>(sucursal_json));

                Locales localActual = new Locales();

                // The id is just the entry's position as text, so the third entry gets "2", and
                // ids are unique only within this list.
                localActual.id = "" + i;
                // Indexing the parallel lists by i works because each pass appends exactly one
                // item to each list before reading back.
                localActual.datos_lugar = listaPlaces[i];
                localActual.datos_sucursal = listaSucursales[i];

                listaLocales.Add(localActual);
            }

            return listaLocales;
        }

        /// <summary>
        /// Same walk as obtenerLocalesDeCategoriaEspecial but over data_placecaldaren, and it also
        /// attaches the company object. A vrs of 1 adds the data_path handling; any other value
        /// returns the list as built.
        /// </summary>
        public static List<Locales> createPlaces(string json_completo, int vrs)
        {
            JSONNode parsedJson = JSON.Parse(json_completo);

            int numDeLocales = parsedJson["ws_response"]["whisperlist"]["data_placecaldaren"].Count;
            Debug.Log("Hay " + numDeLocales + " lugares");
            List<data_place> listaPlaces = new List<data_place>();
            List<companysubsidiary> listaSucursales = new List<companysubsidiary>();
            List<company> listaEmpresa = new List<company>();
            List<Locales> listaLocales = new List<Locales>();
            for (int i = 0; i < numDeLocales; i++)
            {
                string places_json = parsedJson["ws_response"]["whisperlist"]["data_placecaldaren"][i]["place"].ToString();
                listaPlaces.Add(JsonUtility.FromJson<data_place>(places_json));

                string sucursal_json = parsedJson["ws_response"]["whisperlist"]["data_placecaldaren"][i]["companysubsidiary"].ToString();
                listaSucursales.Add(JsonUtility.FromJson<companysubsidiary>(sucursal_json));

                string bigCompany_json = parsedJson["ws_response"]["whisperlist"]["data_placecaldaren"][i]["company"].ToString();
                listaEmpresa.Add(JsonUtility.FromJson<company>(bigCompany_json));

                Locales localActual = new Locales();

                localActual.id = "" + i;
                localActual.datos_lugar = listaPlaces[i];
                localActual.datos_sucursal = listaSucursales[i];
                localActual.datos_company = listaEmpresa[i];

                listaLocales.Add(localActual);
            }
            switch (vrs)
            {
                case 0:
                    break;
                case 1:
                    string jsonDataPath = parsedJson["ws_response"]["whisperlist"]["data_path"].ToString();
                    Debug.Log(" Json " + jsonDataPath);
                    // SimpleJSON's ToString keeps the quotes of a string node, so a data_path sent
                    // as the text null arrives here as "null" with quotes. In that case the whole
                    // result becomes null, which callers must check before using the list.
                    if (jsonDataPath == "\"null\"")
                    {
                        listaLocales = null; // evitar llamar a las sucursales
                    }
                    else
                    {
                        Debug.LogError("no se detecta como null");
                        data_place lugarCaldaren = new data_place();
                        lugarCaldaren = JsonUtility.FromJson<data_place>(jsonDataPath);
                        Debug.Log("place_id" + lugarCaldaren.place_id);
                        // Stores the path's place_id in the SceneDataContainer of the scene object
                        // named sceneDataComunication. GameObject.Find returns null when no such
                        // object exists, so it must be present whenever vrs is 1 and data_path is
                        // set.
                        GameObject.Find("sceneDataComunication")
                            .GetComponent<SceneDataContainer>().local_objetivo_dalveza = lugarCaldaren.place_id;
                    }
                    break;
            }
            return listaLocales;
        }

        /// <summary>
        /// Reads place_id and bigcompany_id from ws_response.data.data_find_places. Value yields
        /// the plain text without JSON quotes.
        /// </summary>
        public static PlaceFromBigCompany placeBigCompany(string json)
        {
            var parsedJson = JSON.Parse(json);
            PlaceFromBigCompany place;
            place = new PlaceFromBigCompany();

            string place_id = parsedJson["ws_response"]["data"]["data_find_places"]["place_id"].Value;
            place.place_id = place_id;

            string bigCompany_id = parsedJson["ws_response"]["data"]["data_find_places"]["bigcompany_id"].Value;
            place.bigcompany_id = bigCompany_id;

            return place;
        }

        /// <summary>
        /// Same as placeBigCompany but under data_find_companysubsidiary, and it also reads
        /// company_id.
        /// </summary>
        public static PlaceFromCompanySub placeComSub(string json)
        {
            var parsedJson = JSON.Parse(json);
            PlaceFromCompanySub place;
            place = new PlaceFromCompanySub();
			string place_id = parsedJson["ws_response"]["data"]["data_find_companysubsidiary"]["place_id"].Value;
            place.place_id = place_id;

            string bigCompany_id = parsedJson["ws_response"]["data"]["data_find_companysubsidiary"]["bigcompany_id"].Value;
            place.bigCompany_id = bigCompany_id;

            string company_id = parsedJson["ws_response"]["data"]["data_find_companysubsidiary"]["company_id"].Value;
            place.company_id = company_id;

            return place;
        }

        /// <summary>
        /// Deserializes each element of ws_response.data.data_building directly as a building,
        /// keeping the reply's order.
        /// </summary>
        public static List<building> obtenerEdificios(string json_completo)
        {
            JSONNode parsedJson = JSON.Parse(json_completo);
            int numEdificios = parsedJson["ws_response"]["data"]["data_building"].Count;

            List<building> listaEdificios = new List<building>();

            for (int i = 0; i < numEdificios; i++)
            {
                string place_json = parsedJson["ws_response"]["data"]["data_building"][i].ToString();
                listaEdificios.Add(JsonUtility.FromJson<building>(place_json));
            }
            return listaEdificios;
        }

        /// <summary>
        /// Returns a two-element array: index 0 holds the result field of ws_response.udata and
        /// index 1 holds its message.
        /// </summary>
        public static string[] respuestaGanador(string json_completo)
        {
            JSONNode parsedJson = JSON.Parse(json_completo);
            string json = parsedJson["ws_response"]["udata"].ToString();
            // -- open data winer --
            data_winer datawinner = JsonUtility.FromJson<data_winer>(json);
            Debug.Log("Mensaje a la accion de ganar " + datawinner.message);
            string[] result_message = new string[2];
            result_message[0] = datawinner.result;
            result_message[1] = datawinner.message;

            return result_message;
        }

        /// <summary>
        /// Reads ws_response.whisperlist.company once and returns two of its fields: the logo URL
        /// as the return value and the name through the out parameter.
        /// </summary>
        public static string DataCurrentCompany(string json_completo, out string company_name_)
        {
            JSONNode parsedJson = JSON.Parse(json_completo);
            company_current_company currentCompany = new company_current_company();
            string json = parsedJson["ws_response"]["whisperlist"]["company"].ToString();
            currentCompany = JsonUtility.FromJson<company_current_company>(json);
            company_name_ = currentCompany.company_name;
            return currentCompany.company_logo_url;
        }


        /// <summary>
        /// Maps the whole reply onto WrapperWsPrizeObject, whose field names must match the JSON
        /// keys. listPrizesIsChanged is set to true on every path, including the null return.
        /// </summary>
        public static List<WrapperDataPrizesActives> obtenerPremios(string json_completo, out bool listPrizesIsChanged)
        {
            var response = JsonUtility.FromJson<WrapperWsPrizeObject>(json_completo);
            listPrizesIsChanged = true;
            if (response != null)
            {
                Debug.Log("Json converter size item prize  " + response.ws_response.data.data_prizes_actives.Count);
                return response.ws_response.data.data_prizes_actives;
            }
            return null;
        }

        /// <summary>
        /// Uses the same wrapper type as obtenerPremios and returns its data_area list, or null
        /// when JsonUtility yields no object.
        /// </summary>
        public static List<WrapperBigSurfaceAreas> obtenerAreas(string json_completo)
        {
            var response = JsonUtility.FromJson<WrapperWsPrizeObject>(json_completo);
            if (response != null)
            {
                return response.ws_response.data.data_area;
            }
            return null;
        }

        /// <summary>
        /// Collects each entry of ws_response.user.data_categories as data_categories, in reply
        /// order.
        /// </summary>
        public static List<data_categories> obtenerCategoriasEspeciales(string json_completo)
        {
            JSONNode parsedJson = JSON.Parse(json_completo);

            int numCategorias = parsedJson["ws_response"]["user"]["data_categories"].Count;

            List<data_categories> listaCategorias = new List<data_categories>();

            for (int i = 0; i < numCategorias; i++)
            {
                string categoria_json = parsedJson["ws_response"]["user"]["data_categories"][i].ToString();
                listaCategorias.Add(JsonUtility.FromJson<data_categories>(categoria_json));
            }
            return listaCategorias;

        }


    }
}
