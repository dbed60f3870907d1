/*
 * Stand-in (README.md, stubs/server) for Kakao's local API, coord2address: the address of data/
 * addresses.txt nearest to x (longitude), y (latitude), within 300 m, in Kakao's answer form.
 */
using System.Collections.Specialized;
using System.Linq;
using Newtonsoft.Json;

namespace StubServer
{
    public static partial class Server
    {
        static string Part(string no, int i)
        {
            string[] p = no.TrimStart('산', ' ').Split('-');
            return i < p.Length ? p[i] : "";
        }

        static string v2_local_geo_coord2address_json(NameValueCollection query, string body)
        {
            double x = Deg(query["x"]), y = Deg(query["y"]);
            // underground_yn is always "N" and zone_no is always empty in this stub, while Kakao
            // fills both from the address it finds.
            var docs = Rows("addresses.txt").Select(a => new { a, m = Meters(x, y, Deg(a[9]), Deg(a[10])) })
                .Where(n => n.m <= 300).OrderBy(n => n.m).Take(1).Select(n => n.a)
                .Select(a => new
                {
                    road_address = a[0].Length == 0 ? null : new
                    {
                        address_name = a[0], region_1depth_name = a[2], region_2depth_name = a[3], region_3depth_name = a[4], road_name = a[5],
                        underground_yn = "N", main_building_no = Part(a[8], 0), sub_building_no = Part(a[8], 1), building_name = a[11], zone_no = ""
                    },
                    address = new
                    {
                        address_name = a[1], region_1depth_name = a[2], region_2depth_name = a[3], region_3depth_name = a[4],
                        mountain_yn = a[7].StartsWith("산") ? "Y" : "N", main_address_no = Part(a[7], 0), sub_address_no = Part(a[7], 1), zip_code = ""
                    }
                }).ToList();
            return JsonConvert.SerializeObject(new { meta = new { total_count = docs.Count }, documents = docs });
        }
    }
}
