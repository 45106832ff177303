using System;
using UnityEngine;

namespace CaldaRen
{
    /// <summary>
    /// Static builders of request URLs for the service. Every argument is concatenated into the
    /// path as it is, with no escaping. A '/' inside an argument therefore adds an extra segment,
    /// and a null argument leaves its segment empty.
    /// </summary>
    public class GenerarPath
    {
        public GenerarPath()
        {
        }


        // -----------------------------
        // VRS DEL 10 AL 14
        // TODAS LAS FUNCIONALIDADES ENFOCADAS A LOS LUGARES
        // -----------------------------

        public static string placesBigSurface(string token, string lon, string lat, string u_id, string company_id)
        {
            string url = "http://service.example" +
            "/ws/index.php/service/ws/ws_id/10/uid/" +
                u_id +
                "/vrs/2/user_latitude/" +
                lat + 
                "/user_longitude/" +
                lon + 
                "/data_placecaldaren/1" +
                "/token/" +
                token +
                "/company_id/" +
                company_id +
                "/place_page/-1" +
                "/data_request_type/1" +
                "/data_company/0";
            return url;
        }

        /// <summary>
        /// Here the coordinates come after u_id and company_id, and the subsidiary id comes last.
        /// This differs from placesBigSurface.
        /// </summary>
        public static string placesBigSurfaceFromSub(string token, string u_id
            , string company_id, string lon, string lat, string com_su)
        {
            string url = "http://service.example" + 
            "/ws/index.php/service/ws/ws_id/10/uid/" +
            u_id +
            "/vrs/2/user_latitude/" +
            lat +
            "/user_longitude/" +
            lon + 
            "/data_placecaldaren/1" +
            "/token/" +
            token +
			"/company_id/" + company_id +
			"/data_company/0"+
			"/place_page/-1" +
			"/data_request_type/1"+
			"/companysubsidiary_id/" + com_su+
			"/data_path/1";
			return url;
        }

        public static string awardWiner(string _u_id_, string _token_,
			string _action, string _prize_id, string prize_big_company)
        {
            string url = "http://service.example" + "/ws/index.php/service/ws/ws_id/72"
                + "/vrs/2"

                + "/prize_bigcompany_id/" + prize_big_company 
                + "/uid/" + _u_id_
                + "/token/" + _token_
                + "/action/" + _action
                + "/prize_id/" + _prize_id;
            // The token is masked before logging. Every occurrence of its text in the URL is
            // replaced, including any other value that happens to contain the same text. An empty
            // token is logged unmasked because Replace cannot search for an empty string.
            Debug.Log("url winer generathor " + (string.IsNullOrEmpty(_token_) ? url : url.Replace(_token_, "***")));
            return url;
        }

        /// <summary>
        /// The radius, latitude and longitude are inserted as given; the caller owns their units
        /// and format.
        /// </summary>
        public static string buildings(string _u_id_, string _token_, string _radio, string _lat_current, string lon_current)
        {
            string url = "http://service.example" + "/ws/index.php/service/ws/ws_id/178"
                  + "/uid/" + _u_id_
                  + "/vrs/2"
                  + "/data_building/1"
                  + "/token/" + _token_
                  + "/user_radio/" + _radio
                  + "/user_latitude/" + _lat_current
                  + "/user_longitude/" + lon_current;
            return url;
        }

        // -----------------------------
        // OBTENER INFORMACIÓN DE ENTIDAD BIGSURFACES
        // -----------------------------

        /// <summary>
        /// VRS 10
        /// </summary>
        /// <param name="_u_id_"></param>
        /// <param name="_token_"></param>
        /// <param name="_lat_current"></param>
        /// <param name="lon_current"></param>
        /// <returns></returns>
        public static string CurrentCompanyData(string _u_id_, string _token_, string _lat_current, string lon_current)
        {
            // This is the same ws_id 10 as the place lists, but it asks only for data_company and
            // has no company_id.
            string url = "http://service.example" + "/ws/index.php/service/ws/ws_id/10"
                 + "/uid/" + _u_id_
                 + "/token/" + _token_
                 + "/vrs/2"
                 + "/user_latitude/" + _lat_current
                 + "/user_longitude/" + lon_current
                 + "/data_company/1";
            return url;
        }

        // -----------------------------
        // VRS DEL 100 AL 124
        // TODAS LAS FUNCIONALIDADES ENFOCADAS A LAS ENTIDADES
        // -----------------------------


        /// <summary>
        /// VRS 111
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="token"></param>
        /// <param name="bigSurfaceId"></param>
        /// <returns></returns>
        public static string pathBigSurfaceInfo(string userId, string token, string bigSurfaceId)
        {
            // bigSurfaceId is sent under the company_id segment name.
            string url = "http://service.example" + "/ws/index.php/service/ws/ws_id/111"
                + "/vrs/2"
             + "/uid/" + userId
                + "/token/" + token
                + "/data_company/1"
                + "/company_id/" + bigSurfaceId;
            return url;
        }


		/// <summary>
		/// VRS 112
		/// pagina inicial speciales
		/// pagina especial de cada empresa
		/// </summary>
		/// <param name="token"></param>
		/// <param name="u_id"></param>
		/// <param name="company_id"></param>
		/// <returns></returns>
		public static string PathToAwards(string token, string u_id, string company_id)
        {
            string url = "http://service.example" + "/ws/index.php/service/ws/ws_id/111"
					+ "/vrs/2" 
					+ "/uid/" + u_id
                    + "/token/" + token
				 + "/data_awards/1"
				 + "/company_id/" + company_id
				 + "/company_id/" + company_id;
            return url;
        }

        /// <summary>
        /// VRS 114
		/// VRS para pedir todas las categorias especiales disponibles
        /// </summary>
        /// <param name="token"></param>
        /// <param name="u_id"></param>
		/// <param name="company_id"></param>
		/// <returns></returns>
		public static string pathToEspecialCategories(string token, string u_id, string company_id)
        {
            string url = "http://service.example" + "/ws/index.php/service/ws/ws_id/111"
					+ "/vrs/2"
					+ "/uid/" + u_id
                       + "/token/" + token
                       + "/data_categories/1"
					   + "/category_type_id/4"
					   + "/company_id/" + company_id;
            return url;
        }

        /// <summary>
        /// VRS 112
        /// Vrs que sirve para cuando se citofonean locales (categoria) fuera de beacon 
        /// y para cuando estamos en la vista especial de una cadena y citofoneamos
        /// </summary>
        /// <param name="token"></param>
        /// <param name="u_id"></param>
        /// <param name="company_id"></param>
        /// <param name="lon"></param>
        /// <param name="lat"></param>
        /// <param name="category_id_64"></param>
        /// <returns></returns>
        public static string pathToEspecialPlacesByCategory(string token, string u_id, string company_id
            , string lon, string lat, string category_id_64)
        {
            string url = "http://service.example" + "/ws/index.php/service/ws/ws_id/10"
					   + "/uid/" + u_id
					   + "/token/" + token
				 + "/vrs/2"
				 + "/user_latitude/" + lat
				 + "/user_longitude/" + lon 
				 + "/data_place_basic/1"
				 + "/data_request_type/1"
				 + "/company_id/" + company_id
                 + "/place_category_id/" + category_id_64;
            return url;
        }

        /// <summary>
        /// VRS 179
        /// Cross plataform
        /// </summary>
        /// <param name="token"></param>
        /// <param name="u_id"></param>
        /// <param name="bigcompany_id"></param>
        /// <param name="company_id"></param>
        /// <param name="prize_state_id"></param>
        /// <param name="prize_object_class"></param>
        /// <returns></returns>
        public static string GenerarPathToAwardsVrs2(string token, string u_id, string bigcompany_id,
            string company_id, string prize_state_id, string prize_object_class)
        {
            // The int 1 is converted to the text "1" by string concatenation.
            string url = "http://service.example" + "/ws/index.php/service/ws/ws_id/178"
					+ "/vrs/2"
				   + "/uid/" + u_id
				   + "/token/" + token
				+ "/data_awards/1"
				+ "/bigcompany_id/" + bigcompany_id
				+ "/company_id/" + company_id
				+ "/data_prizes_actives/" + 1
				+ "/prize_state_id/" + prize_state_id
				+ "/prize_object_class/" + prize_object_class;
            return url;
        }

        /// <summary>
        /// VRS 179
        /// Cross plataform
        /// ESTE VRS ES UTILIZADO, PARA LA VISTA
        /// DONDE NO HAY UNA CATEGORIA O CADENA ESPECIAL
        /// TODOS LOS PREMIOS QUE SE MUESTRAN SON PARA UNA
        /// GRAN SUPERFICIE (BIG SURFACE)
        /// </summary>
        /// <param name="token"></param>
        /// <param name="u_id"></param>
        /// <param name="bigcompany_id"></param>
        /// <param name="prize_state_id"></param>
        /// <param name="prize_object_class"></param>
        /// <returns></returns>
        public static string GenerarPathToAwardsVrs3(string token, string u_id, string bigcompany_id,
                string prize_state_id, string prize_object_class)
        {
            // This is the same as GenerarPathToAwardsVrs2 but without a company_id segment, so the
            // prizes are requested for the whole bigcompany.
            string url = "http://service.example" + "/ws/index.php/service/ws/ws_id/178"
					+ "/vrs/2"
				   + "/uid/" + u_id
				   + "/token/" + token
				+ "/data_awards/1"
				+ "/bigcompany_id/" + bigcompany_id
				+ "/data_prizes_actives/" + 1
				+ "/prize_state_id/" + prize_state_id
				+ "/prize_object_class/" + prize_object_class;
            return url;
        }

		/// <summary>
		/// VRS 180
		/// Cross plataform
		/// </summary>
		/// <param name="token"></param>
		/// <param name="u_id"></param>
		/// <param name="company_id"></param>
		/// <returns></returns>
		public static string PathToCompanyAreas(string token, string u_id, string company_id)
		{
			string url = "http://service.example" + "/ws/index.php/service/ws/ws_id/178"
					+ "/vrs/2"
				   + "/uid/" + u_id
				   + "/token/" + token
				 + "/company_id/" + company_id
				   + "/data_area/" + 1;
			return url;
		}

		/// <summary>
		/// VRS 180
		/// Cross plataform
		/// </summary>
		/// <param name="u_id"></param>
		/// <param name="company_id"></param>
		/// <returns></returns>
		public static string PathPlaceFromBigCompany(string u_id, string company_id)
		{
			// This request has no token segment.
			string url = "http://service.example" + "/ws/index.php/service/ws/ws_id/178"
					+ "/vrs/2"
				   + "/uid/" + u_id
					+ "/company_id/" + company_id
				   + "/data_find_places/1";
			return url;
		}

		/// <summary>
		/// VRS 180
		/// Cross plataform
		/// </summary>
		/// <param name="com_su"></param>
		/// <returns></returns>
		public static string PathPlaceFromCompanySub(string com_su)
		{
			// This request has neither a uid nor a token segment, only the subsidiary id.
			string url = "http://service.example" + "/ws/index.php/service/ws/ws_id/178"
					+ "/vrs/2"
					+ "/data_find_companysubsidiary/1"
				   + "/companysubsidiary_id/" + com_su;
			return url;
		}
    }
}
