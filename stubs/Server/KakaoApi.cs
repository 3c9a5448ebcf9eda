// Stand-in for the Kakao local API (address search and coordinate to address), over the small
// address table shipped beside the program (addresses.tsv).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace DraviTix.Server
{
    public static class KakaoApi
    {
        /// <summary>One address: jibun and road forms of the same place.</summary>
        class Place
        {
            public string Sido, Gungu, Dong, HDong, Main, Sub, Road, BuildingNo, Building, Zone;
            public double Lon, Lat;
            public string Jibun => $"{Sido} {Gungu} {Dong} {Main}" + (string.IsNullOrEmpty(Sub) ? "" : "-" + Sub);
            public string RoadName => $"{Sido} {Gungu} {Road} {BuildingNo}";
        }

        static List<Place> places;

        static readonly Dictionary<string, string> SidoShort = new Dictionary<string, string>
        {
            ["서울특별시"] = "서울", ["서울시"] = "서울", ["경기도"] = "경기", ["인천광역시"] = "인천", ["부산광역시"] = "부산"
        };

        public static void Map(WebApplication app)
        {
            places = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "addresses.tsv"))
                .Where(l => l.Length > 0 && !l.StartsWith("#")).Select(l => l.Split('\t').Select(f => f.Trim()).ToArray())
                .Select(f => new Place
                {
                    Sido = f[0], Gungu = f[1], Dong = f[2], HDong = f[3], Main = f[4], Sub = f[5], Road = f[6], BuildingNo = f[7],
                    Building = f[8], Zone = f[9], Lon = double.Parse(f[10], CultureInfo.InvariantCulture), Lat = double.Parse(f[11], CultureInfo.InvariantCulture)
                }).ToList();
            string key = (string)Program.Settings.SelectToken("defined.KAKAO_HEADER.Authorization");

            app.MapGet("/kakao/v2/local/search/address.json", (HttpRequest req) =>
            {
                // A wrong or missing key gets a bare 401 with no body in this stub, while Kakao
                // answers it with a JSON body that carries errorType and message.
                if (req.Headers["Authorization"] != key)
                {
                    return Results.StatusCode(401);
                }
                // A blank query gives an empty list here, while Kakao refuses a request that lacks
                // its required query parameter.
                string[] words = (req.Q("query") ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries)
                    .Select(w => SidoShort.TryGetValue(w, out string s) ? s : w).ToArray();
                var found = new List<Dictionary<string, object>>();
                foreach (var p in places.Where(p => words.Length > 0))
                {
                    if (words.All(w => p.Jibun.Contains(w)))
                    {
                        found.Add(Doc(p, "REGION_ADDR", p.Jibun));
                    }
                    else if (words.All(w => p.RoadName.Contains(w) || p.Building.Contains(w)))
                    {
                        found.Add(Doc(p, "ROAD_ADDR", p.RoadName));
                    }
                }
                // Neither size nor page is capped in this stub, while Kakao takes size from 1 to
                // 30 and page from 1 to 45.
                int size = req.N("size") > 0 ? (int)req.N("size") : 10;
                int page = req.N("page") > 0 ? (int)req.N("page") : 1;
                return Program.Json(new Dictionary<string, object>
                {
                    ["documents"] = found.Skip((page - 1) * size).Take(size).ToList(),
                    ["meta"] = new Dictionary<string, object> { ["is_end"] = page * size >= found.Count, ["pageable_count"] = found.Count, ["total_count"] = found.Count }
                });
            });

            // Places whose building, jibun or road address holds every word; 15 a page as Kakao gives.
            app.MapGet("/kakao/v2/local/search/keyword.json", (HttpRequest req) =>
            {
                if (req.Headers["Authorization"] != key)
                {
                    return Results.StatusCode(401);
                }
                string[] words = (req.Q("query") ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
                var found = places.Where(p => words.Length > 0 && words.All(w => (p.Building + " " + p.Jibun + " " + p.RoadName).Contains(w))).ToList();
                // The size, x, y, radius and sort arguments are ignored here and a page always
                // holds up to 15, while Kakao takes size from 1 to 15 and can sort or narrow
                // results by position.
                int page = req.N("page") > 0 ? (int)req.N("page") : 1;
                return Program.Json(new Dictionary<string, object>
                {
                    ["documents"] = found.Skip((page - 1) * 15).Take(15).Select(p => new Dictionary<string, object>
                    {
                        ["place_name"] = string.IsNullOrEmpty(p.Building) ? p.Jibun : p.Building, ["address_name"] = p.Jibun,
                        ["road_address_name"] = p.RoadName, ["phone"] = "", ["x"] = p.Lon.ToString(CultureInfo.InvariantCulture),
                        ["y"] = p.Lat.ToString(CultureInfo.InvariantCulture)
                    }).ToList(),
                    ["meta"] = new Dictionary<string, object> { ["is_end"] = page * 15 >= found.Count, ["pageable_count"] = found.Count, ["total_count"] = found.Count }
                });
            });

            app.MapGet("/kakao/v2/local/geo/coord2address.json", (HttpRequest req) =>
            {
                if (req.Headers["Authorization"] != key)
                {
                    return Results.StatusCode(401);
                }
                double x = req.N("x"), y = req.N("y");
                // The nearest place within 2 km stands for the point.
                var near = places.OrderBy(p => Store.Dist(x, y, p.Lon, p.Lat)).FirstOrDefault(p => Store.Dist(x, y, p.Lon, p.Lat) <= 2000);
                var docs = new List<Dictionary<string, object>>();
                if (near != null)
                {
                    var address = Address(near);
                    address["zip_code"] = "";
                    docs.Add(new Dictionary<string, object> { ["address"] = address, ["road_address"] = RoadAddress(near) });
                }
                return Program.Json(new Dictionary<string, object>
                {
                    ["meta"] = new Dictionary<string, object> { ["total_count"] = docs.Count }, ["documents"] = docs
                });
            });
        }

        static Dictionary<string, object> Doc(Place p, string type, string name)
        {
            return new Dictionary<string, object>
            {
                ["address_name"] = name, ["address_type"] = type, ["x"] = p.Lon.ToString(CultureInfo.InvariantCulture),
                ["y"] = p.Lat.ToString(CultureInfo.InvariantCulture), ["address"] = Address(p), ["road_address"] = RoadAddress(p)
            };
        }

        static Dictionary<string, object> Address(Place p)
        {
            // b_code and h_code are always empty here, while Kakao fills them with the legal and
            // administrative region codes.
            return new Dictionary<string, object>
            {
                ["address_name"] = p.Jibun, ["region_1depth_name"] = p.Sido, ["region_2depth_name"] = p.Gungu, ["region_3depth_name"] = p.Dong,
                ["region_3depth_h_name"] = p.HDong, ["main_address_no"] = p.Main, ["sub_address_no"] = p.Sub, ["mountain_yn"] = "N",
                ["b_code"] = "", ["h_code"] = "", ["x"] = p.Lon.ToString(CultureInfo.InvariantCulture), ["y"] = p.Lat.ToString(CultureInfo.InvariantCulture)
            };
        }

        static Dictionary<string, object> RoadAddress(Place p)
        {
            return new Dictionary<string, object>
            {
                ["address_name"] = p.RoadName, ["region_1depth_name"] = p.Sido, ["region_2depth_name"] = p.Gungu, ["region_3depth_name"] = p.Dong,
                ["road_name"] = p.Road, ["underground_yn"] = "N", ["main_building_no"] = p.BuildingNo, ["sub_building_no"] = "",
                ["building_name"] = p.Building, ["zone_no"] = p.Zone, ["x"] = p.Lon.ToString(CultureInfo.InvariantCulture),
                ["y"] = p.Lat.ToString(CultureInfo.InvariantCulture)
            };
        }
    }
}
