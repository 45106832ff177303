// Replacement of the web service and content hosts named in the code's URLs (stand-in; see README)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace ServiceStub
{
    internal sealed class Reply
    {
        static readonly JsonSerializerOptions Plain = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public int Status = 200;
        public string ContentType;
        public byte[] Body;

        public static Reply Json(JsonNode node) =>
            new Reply { ContentType = "application/json; charset=utf-8", Body = Encoding.UTF8.GetBytes(node.ToJsonString(Plain)) };

        public static Reply Bytes(string contentType, byte[] body) => new Reply { ContentType = contentType, Body = body };

        /// <summary>The web service's error reply: an HTTP error status with the ws_* status fields and no ws_response.</summary>
        public static Reply Error(int status, string message)
        {
            Reply reply = Json(new JsonObject
            {
                ["ws_code_status"] = status.ToString(),
                ["ws_result"] = "0",
                ["ws_result_message"] = message
            });
            reply.Status = status;
            return reply;
        }
    }

    /// <summary>Answers each URL from data.json and the files folder beside it.</summary>
    internal sealed class ServiceData
    {
        const string WsPrefix = "/ws/index.php/service/ws/";
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        readonly JsonNode root;
        readonly string filesFolder;
        readonly byte[] png = BlankPng();
        readonly HashSet<string> prizesWon = new HashSet<string>();

        public ServiceData(string folder)
        {
            root = JsonNode.Parse(File.ReadAllText(Path.Combine(folder, "data.json")));
            filesFolder = Path.Combine(folder, "files");
        }

        public Reply Route(string host, string path, string query)
        {
            if (host == "service.example" && path.StartsWith(WsPrefix))
                return WebService(Params(path.Substring(WsPrefix.Length), query));
            if (host == "content-host.example" && path.StartsWith("/bundles/"))
                return Bundle(Uri.UnescapeDataString(path.Substring("/bundles/".Length)));
            if (host == "content-host.example" && path.StartsWith("/qr/") && path.EndsWith(".zip"))
                return QrZip(Uri.UnescapeDataString(path.Substring(4, path.Length - 8)));
            // Every path on a listed image host gets the same blank 2x2 white PNG, whatever image
            // the URL names.
            if (Arr(root["imageHosts"]).Any(h => (string)h == host))
                return Reply.Bytes("image/png", png);
            return Reply.Error(404, "no such url: http://" + host + path);
        }

        /// <summary>Path segments after ws/ are name/value pairs (first one wins); query pairs are added.</summary>
        static Dictionary<string, string> Params(string rest, string query)
        {
            var args = new Dictionary<string, string>();
            string[] seg = rest.Split('/');
            for (int i = 0; i + 1 < seg.Length; i += 2) args.TryAdd(seg[i], Uri.UnescapeDataString(seg[i + 1]));
            foreach (string pair in query.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = pair.Split('=', 2);
                args.TryAdd(Uri.UnescapeDataString(kv[0]), kv.Length > 1 ? Uri.UnescapeDataString(kv[1].Replace('+', ' ')) : "");
            }
            return args;
        }

        Reply WebService(Dictionary<string, string> args)
        {
            bool On(string flag) => args.TryGetValue(flag, out string v) && v == "1";
            switch (Get(args, "ws_id"))
            {
                case "10":
                    if (On("data_placecaldaren")) return PlacesOfVenue(args);
                    if (On("data_place_basic")) return PlacesOfCategory(args);
                    if (On("data_company")) return CurrentCompany(args);
                    break;
                case "111":
                    if (On("data_company")) return VenueInfo(args);
                    if (On("data_categories")) return Categories(args);
                    if (On("data_awards")) return Awards(args, false);
                    break;
                case "178":
                    if (On("data_prizes_actives")) return Awards(args, true);
                    if (On("data_area")) return Areas(args);
                    if (On("data_building")) return Buildings(args);
                    if (On("data_find_places")) return FindPlaceOfCompany(args);
                    if (On("data_find_companysubsidiary")) return FindPlaceOfSubsidiary(args);
                    break;
                case "72":
                    return AwardWin(args);
            }
            return Reply.Error(404, "unknown request for ws_id " + Get(args, "ws_id"));
        }

        // ws 10 data_placecaldaren: places of a venue; with data_path/1 also the place of the named sub-company.
        Reply PlacesOfVenue(Dictionary<string, string> args)
        {
            JsonNode venue = Venue(Get(args, "company_id"));
            if (venue == null) return UnknownVenue(args);
            var list = new JsonArray();
            foreach (JsonNode place in Arr(venue["places"]))
                list.Add(new JsonObject { ["place"] = PlaceJson(venue, place), ["companysubsidiary"] = SubJson(place), ["company"] = CompanyJson((string)place["company"]) });
            var whisperlist = new JsonObject { ["data_placecaldaren"] = list };
            if (Get(args, "data_path") == "1")
            {
                JsonNode target = Arr(venue["places"]).FirstOrDefault(pl => (string)pl["sub"] == Get(args, "companysubsidiary_id"));
                whisperlist["data_path"] = target == null ? JsonValue.Create("null") : PlaceJson(venue, target);
            }
            return Ok(new JsonObject { ["whisperlist"] = whisperlist });
        }

        // ws 10 data_place_basic: places of a venue in the category whose id comes Base64-encoded.
        Reply PlacesOfCategory(Dictionary<string, string> args)
        {
            JsonNode venue = Venue(Get(args, "company_id"));
            if (venue == null) return UnknownVenue(args);
            string categoryId;
            try { categoryId = Encoding.UTF8.GetString(Convert.FromBase64String(Get(args, "place_category_id"))); }
            catch (FormatException) { return Reply.Error(404, "place_category_id is not Base64"); }
            if (!Arr(venue["categories"]).Any(c => (string)c["id"] == categoryId))
                return Reply.Error(404, "category " + categoryId + " not found in company " + (string)venue["id"]);
            var list = new JsonArray();
            foreach (JsonNode place in Arr(venue["places"]).Where(pl => (string)pl["category"] == categoryId))
                list.Add(new JsonObject { ["place"] = PlaceJson(venue, place), ["companysubsidiary"] = SubJson(place) });
            return Ok(new JsonObject { ["whisperlist"] = new JsonObject { ["data_place_basic"] = list } });
        }

        // ws 10 data_company: the venue the user stands in (nearest one within its radius).
        Reply CurrentCompany(Dictionary<string, string> args)
        {
            if (!Coord(args, "user_latitude", out double lat) || !Coord(args, "user_longitude", out double lon))
                return Reply.Error(404, "user_latitude/user_longitude missing");
            JsonNode venue = Arr(root["venues"])
                .Select(v => (v, d: Km(lat, lon, (double)v["lat"], (double)v["lon"])))
                .Where(x => x.d <= (double)x.v["radius"]).OrderBy(x => x.d).Select(x => x.v).FirstOrDefault();
            if (venue == null) return Reply.Error(404, "no company at " + Num(lat) + "," + Num(lon));
            return Ok(new JsonObject { ["whisperlist"] = new JsonObject { ["company"] = VenueJson(venue) } });
        }

        // ws 111 data_company: venue info.
        Reply VenueInfo(Dictionary<string, string> args)
        {
            JsonNode venue = Venue(Get(args, "company_id"));
            if (venue == null) return UnknownVenue(args);
            return Ok(new JsonObject { ["user"] = new JsonObject { ["data_company"] = new JsonObject { ["company"] = VenueJson(venue) } } });
        }

        // ws 111 data_categories: the venue's categories of category_type_id.
        Reply Categories(Dictionary<string, string> args)
        {
            JsonNode venue = Venue(Get(args, "company_id"));
            if (venue == null) return UnknownVenue(args);
            var list = new JsonArray();
            foreach (JsonNode c in Arr(venue["categories"]).Where(c => !args.ContainsKey("category_type_id") || (string)c["type"] == args["category_type_id"]))
                list.Add(new JsonObject
                {
                    ["companycategory_id"] = (string)c["id"],
                    ["companycategory_name"] = (string)c["name"],
                    ["companycategory_company_id"] = (string)venue["id"],
                    ["companycategory_iconografia_id"] = (string)c["icon"]
                });
            return Ok(new JsonObject { ["user"] = new JsonObject { ["data_categories"] = list } });
        }

        // ws 178 data_prizes_actives (filtered by company, state and class) and ws 111 data_awards (all of the venue).
        Reply Awards(Dictionary<string, string> args, bool filtered)
        {
            JsonNode venue = Venue(Get(args, filtered ? "bigcompany_id" : "company_id"));
            if (venue == null) return UnknownVenue(args);
            IEnumerable<JsonNode> awards = Arr(venue["awards"]);
            if (filtered)
            {
                if (args.ContainsKey("company_id")) awards = awards.Where(a => (string)a["company"] == args["company_id"]);
                if (args.ContainsKey("prize_state_id")) awards = awards.Where(a => (string)a["state"] == args["prize_state_id"]);
                if (args.ContainsKey("prize_object_class")) awards = awards.Where(a => (string)a["class"] == args["prize_object_class"]);
            }
            var list = new JsonArray();
            foreach (JsonNode a in awards) list.Add(AwardJson(venue, a));
            return Ok(new JsonObject { ["data"] = new JsonObject { ["data_prizes_actives"] = list } });
        }

        // ws 178 data_area: the venue's floors / zones.
        Reply Areas(Dictionary<string, string> args)
        {
            JsonNode venue = Venue(Get(args, "company_id"));
            if (venue == null) return UnknownVenue(args);
            var list = new JsonArray();
            foreach (JsonNode a in Arr(venue["areas"]))
                list.Add(new JsonObject { ["area_id"] = (string)a["id"], ["area_name"] = (string)a["name"] });
            return Ok(new JsonObject { ["data"] = new JsonObject { ["data_area"] = list } });
        }

        // ws 178 data_building: buildings within user_radio km of the point, nearest first.
        Reply Buildings(Dictionary<string, string> args)
        {
            if (!Coord(args, "user_latitude", out double lat) || !Coord(args, "user_longitude", out double lon) || !Coord(args, "user_radio", out double radius))
                return Reply.Error(404, "user_latitude/user_longitude/user_radio missing");
            var list = new JsonArray();
            foreach (var (b, d) in Arr(root["buildings"]).Select(b => (b, d: Km(lat, lon, (double)b["lat"], (double)b["lon"]))).Where(x => x.d <= radius).OrderBy(x => x.d))
            {
                JsonArray rot = b["rot"].AsArray(), scale = b["scale"].AsArray();
                list.Add(new JsonObject
                {
                    ["building_id"] = (string)b["id"],
                    ["building_name"] = (string)b["name"],
                    ["building_latitude"] = Num((double)b["lat"]),
                    ["building_longitude"] = Num((double)b["lon"]),
                    ["building_rotx"] = Num((double)rot[0]),
                    ["building_roty"] = Num((double)rot[1]),
                    ["building_rotz"] = Num((double)rot[2]),
                    ["building_scalex"] = Num((double)scale[0]),
                    ["building_scaley"] = Num((double)scale[1]),
                    ["building_scalez"] = Num((double)scale[2]),
                    ["distance"] = Math.Round(d, 3).ToString(Inv)
                });
            }
            return Ok(new JsonObject { ["data"] = new JsonObject { ["data_building"] = list } });
        }

        // ws 178 data_find_places: the (first) place of a company and the venue holding it.
        Reply FindPlaceOfCompany(Dictionary<string, string> args)
        {
            string company = Get(args, "company_id");
            foreach (JsonNode venue in Arr(root["venues"]))
                foreach (JsonNode place in Arr(venue["places"]).Where(pl => (string)pl["company"] == company))
                    return Ok(new JsonObject { ["data"] = new JsonObject { ["data_find_places"] = new JsonObject { ["place_id"] = (string)place["id"], ["bigcompany_id"] = (string)venue["id"] } } });
            return Reply.Error(404, "company_id " + company + " not found");
        }

        // ws 178 data_find_companysubsidiary: the place of a sub-company, its venue and its company.
        Reply FindPlaceOfSubsidiary(Dictionary<string, string> args)
        {
            string sub = Get(args, "companysubsidiary_id");
            foreach (JsonNode venue in Arr(root["venues"]))
                foreach (JsonNode place in Arr(venue["places"]).Where(pl => (string)pl["sub"] == sub))
                    return Ok(new JsonObject
                    {
                        ["data"] = new JsonObject
                        {
                            ["data_find_companysubsidiary"] = new JsonObject { ["place_id"] = (string)place["id"], ["bigcompany_id"] = (string)venue["id"], ["company_id"] = (string)place["company"] }
                        }
                    });
            return Reply.Error(404, "companysubsidiary_id " + sub + " not found");
        }

        // ws 72: a user claims an active award of a venue; each user wins a given award once.
        Reply AwardWin(Dictionary<string, string> args)
        {
            JsonNode venue = Venue(Get(args, "prize_bigcompany_id"));
            if (venue == null) return Reply.Error(404, "prize_bigcompany_id " + Get(args, "prize_bigcompany_id") + " not found");
            JsonNode award = Arr(venue["awards"]).FirstOrDefault(a => (string)a["id"] == Get(args, "prize_id"));
            if (award == null) return Reply.Error(404, "prize_id " + Get(args, "prize_id") + " not found");
            string result, message;
            if ((string)award["state"] != "0")
            {
                result = "0";
                message = "El premio " + (string)award["title"] + " ya no está activo";
            }
            else
            {
                bool first;
                lock (prizesWon) first = prizesWon.Add(Get(args, "uid") + "/" + (string)award["id"]);
                result = first ? "1" : "0";
                message = first ? "Ganaste " + (string)award["title"] : "Ya ganaste " + (string)award["title"];
            }
            return Ok(new JsonObject { ["udata"] = new JsonObject { ["result"] = result, ["message"] = message, ["action"] = Get(args, "action") } });
        }

        // content-host.example/bundles/<file>: a bundle file, or /bundles/<id>: its version JSON.
        Reply Bundle(string name)
        {
            string file = Path.Combine(filesFolder, "bundles", Path.GetFileName(name));
            if (name.EndsWith(".lvl") && File.Exists(file)) return Reply.Bytes("application/octet-stream", File.ReadAllBytes(file));
            string version = (string)root["bundleVersions"][name];
            if (version == null) return Reply.Error(404, "bundle " + name + " not found");
            return Reply.Json(new JsonObject { ["DataAssetBundle"] = new JsonObject { ["version"] = version, ["id"] = name } });
        }

        // content-host.example/qr/<name>.zip: "<name>.obj" (a bundle with one asset) and "<name>.txt" (UTF-16 LE).
        Reply QrZip(string name)
        {
            JsonNode qr = Arr(root["qr"]).FirstOrDefault(q => (string)q["name"] == name);
            if (qr == null) return Reply.Error(404, "qr " + name + " not found");
            var ms = new MemoryStream();
            using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
            {
                AddEntry(zip, name + ".obj", Encoding.UTF8.GetBytes("asset " + name + "\n"));
                AddEntry(zip, name + ".txt", Encoding.Unicode.GetBytes((string)qr["text"]));
            }
            return Reply.Bytes("application/zip", ms.ToArray());
        }

        static void AddEntry(ZipArchive zip, string name, byte[] bytes)
        {
            using Stream s = zip.CreateEntry(name).Open();
            s.Write(bytes, 0, bytes.Length);
        }

        JsonObject PlaceJson(JsonNode venue, JsonNode place) => new JsonObject
        {
            ["place_id"] = (string)place["id"],
            ["place_name_id"] = (string)place["name"],
            ["place_area_id"] = (string)place["area"],
            ["place_area_name"] = (string)Arr(venue["areas"]).First(a => (string)a["id"] == (string)place["area"])["name"],
            ["place_category_id"] = (string)place["category"]
        };

        JsonObject SubJson(JsonNode place) => new JsonObject
        {
            ["companysubsidiary_id"] = (string)place["sub"],
            ["companysubsidiary_name"] = (string)place["subName"],
            ["companysubsidiary_image_url"] = string.Format((string)root["subsidiaryLogo"], (string)place["sub"])
        };

        JsonObject CompanyJson(string id)
        {
            JsonNode c = Arr(root["companies"]).First(x => (string)x["id"] == id);
            return new JsonObject { ["company_id"] = id, ["company_name"] = (string)c["name"], ["company_logo_url"] = (string)c["logo"] };
        }

        static JsonObject VenueJson(JsonNode v) => new JsonObject
        {
            ["company_id"] = (string)v["id"],
            ["company_name"] = (string)v["name"],
            ["company_name_short"] = (string)v["short"],
            ["company_logo_url"] = (string)v["logo"],
            ["company_url_360"] = (string)v["url360"],
            ["company_latitude"] = Num((double)v["lat"]),
            ["company_longitude"] = Num((double)v["lon"])
        };

        JsonObject AwardJson(JsonNode venue, JsonNode a)
        {
            string company = (string)a["company"];
            bool ofVenue = company == (string)venue["id"];
            JsonNode place = ofVenue ? null : Arr(venue["places"]).FirstOrDefault(pl => (string)pl["company"] == company);
            return new JsonObject
            {
                ["prize_id"] = (string)a["id"],
                ["prize_bigcompany_id"] = (string)venue["id"],
                ["prize_company_id"] = company,
                ["prize_area_id"] = (string)a["area"],
                ["prize_radio"] = (string)a["radio"],
                ["prize_object_class"] = (string)a["class"],
                ["prize_object_type"] = (string)a["type"],
                ["prize_title"] = (string)a["title"],
                ["prize_title_captured"] = "¡" + (string)a["title"] + "!",
                ["prize_description_captured"] = "Reclama " + (string)a["title"] + " en " + (string)venue["short"],
                ["prize_latitude"] = Num((double)a["lat"]),
                ["prize_longitude"] = Num((double)a["lon"]),
                ["prize_color"] = (string)a["color"],
                ["prize_duration_id"] = (string)a["duration"],
                ["prize_state_id"] = (string)a["state"],
                ["company_picture_url"] = ofVenue ? (string)venue["logo"] : (string)Arr(root["companies"]).First(c => (string)c["id"] == company)["logo"],
                ["companysubsidiary_name"] = place == null ? (string)venue["short"] : (string)place["subName"]
            };
        }

        static Reply Ok(JsonObject response) => Reply.Json(new JsonObject
        {
            ["ws_code_status"] = "200",
            ["ws_result"] = "1",
            ["ws_result_message"] = "OK",
            ["ws_response"] = response
        });

        static Reply UnknownVenue(Dictionary<string, string> args) =>
            Reply.Error(404, "company " + Get(args, "company_id") + Get(args, "bigcompany_id") + " not found");

        JsonNode Venue(string id) => Arr(root["venues"]).FirstOrDefault(v => (string)v["id"] == id);

        static IEnumerable<JsonNode> Arr(JsonNode node) => node == null ? Enumerable.Empty<JsonNode>() : node.AsArray();

        static string Get(Dictionary<string, string> args, string key) => args.TryGetValue(key, out string v) ? v : "";

        static string Num(double d) => d.ToString(Inv);

        /// <summary>Decimal numbers are read with '.' or ',' (a float's ToString in a comma culture).</summary>
        static bool Coord(Dictionary<string, string> args, string key, out double value) =>
            double.TryParse(Get(args, key).Replace(',', '.'), NumberStyles.Float, Inv, out value);

        /// <summary>Haversine distance in km.</summary>
        static double Km(double lat1, double lon1, double lat2, double lon2)
        {
            const double R = 6371.0, Rad = Math.PI / 180;
            double dLat = (lat2 - lat1) * Rad, dLon = (lon2 - lon1) * Rad;
            double h = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1 * Rad) * Math.Cos(lat2 * Rad) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return 2 * R * Math.Asin(Math.Sqrt(h));
        }

        /// <summary>A 2x2 white RGB PNG.</summary>
        static byte[] BlankPng()
        {
            var ms = new MemoryStream();
            ms.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(ms, "IHDR", new byte[] { 0, 0, 0, 2, 0, 0, 0, 2, 8, 2, 0, 0, 0 });
            var pixels = new MemoryStream();
            using (var z = new ZLibStream(pixels, CompressionLevel.Optimal, true))
                for (int row = 0; row < 2; row++) z.Write(new byte[] { 0, 255, 255, 255, 255, 255, 255 });
            Chunk(ms, "IDAT", pixels.ToArray());
            Chunk(ms, "IEND", new byte[0]);
            return ms.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] typed = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            uint crc = 0xFFFFFFFF;
            foreach (byte b in typed)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            crc = ~crc;
            s.Write(BigEndian((uint)data.Length));
            s.Write(typed);
            s.Write(BigEndian(crc));
        }

        static byte[] BigEndian(uint v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
    }
}
