/*
 * Stand-in order server (README.md, stubs/server) for BaeminOrder's calls: address look-up, POIs and
 * destination aliases (GetAreaList), areas, distance and fares (GetMoney), order registration
 * (SetPacket Type=242, into the order store orders.txt) and the Kakao key (PST_GET_MAP_KEY).
 * Data files: addresses.txt, pois.txt, aliases.txt, areas.txt, fares.txt, mapkey.txt (each says
 * its columns on its first line). Coordinates in requests are 1/360000 degree; in the files, degrees.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace StubServer
{
    public static partial class Server
    {
        const double UNIT = 360000.0;
        static readonly string[][] None = new string[0][];

        static string Norm(string s) { return Regex.Replace(s ?? "", @"\s+", " ").Trim(); }
        static bool Same(string stored, string asked) { return stored.Length > 0 && Norm(stored) == Norm(asked); }
        static double Deg(string s) { return double.Parse(s, CultureInfo.InvariantCulture); }
        static string Units(string deg) { return ((long)Math.Round(Deg(deg) * UNIT)).ToString(); }
        static bool KnownShop(string cccode, string shop) { return Rows("fares.txt").Any(r => r[0] == cccode && r[1] == shop); }

        /// <summary>Great-circle distance in metres between two points in degrees.</summary>
        static int Meters(double lon1, double lat1, double lon2, double lat2)
        {
            double r = Math.PI / 180, a = Math.Pow(Math.Sin((lat2 - lat1) * r / 2), 2) + Math.Cos(lat1 * r) * Math.Cos(lat2 * r) * Math.Pow(Math.Sin((lon2 - lon1) * r / 2), 2);
            return (int)Math.Round(6371000 * 2 * Math.Asin(Math.Sqrt(a)));
        }

        /// <summary>addresses.txt rows whose road or lot address is the one asked.</summary>
        static IEnumerable<string[]> FindAddress(string asked)
        {
            return Rows("addresses.txt").Where(a => Same(a[0], asked) || Same(a[1], asked));
        }

        static string GetAreaList(NameValueCollection query, string body)
        {
            string[] f = Fields(query);
            int type = int.Parse(query["Type"]);
            switch (type)
            {
                case 409: // "", address, "Y" -> lat, lon, sido, sigungu, bumd, road, humd, jibun, building no, w_lon, w_lat
                    return Recv(type, FindAddress(f[1]).Select(a => new[] { Units(a[10]), Units(a[9]), a[2], a[3], a[4], a[5], a[6], a[7], a[8], a[9], a[10] }));
                case 900: // "", cccode, shop, lot address, road address -> the shop's alias for that destination
                    return Recv(type, Rows("aliases.txt").Where(r => r[0] == f[1] && r[1] == f[2] && (Same(r[2], f[3]) || Same(r[2], f[4]))).Select(r => new[] { r[3] }));
                case 901: // "", cccode, shop, address -> the POI named in it: sido, sigungu, dong, lon, lat, w_lon, w_lat
                    return Recv(type, Rows("pois.txt").Where(p => Norm(f[3]).Contains(p[0])).Take(1).Select(p => new[] { p[1], p[2], p[3], Units(p[4]), Units(p[5]), p[4], p[5] }));
                case 902: // "", cccode, shop, address, count: an address nobody found, kept for the address team
                    Record("notfound.txt", f[1] + "\t" + f[2] + "\t" + f[3]);
                    return Recv(type, None);
            }
            return Recv(type, None, 200, "FAIL" + FS + "unknown type");
        }

        static string GetMoney(NameValueCollection query, string body)
        {
            string[] f = Fields(query);
            int type = int.Parse(query["Type"]);
            if (type == 1002) // "", from lon, from lat, to lon, to lat -> distance (m)
                return Recv(type, new[] { new[] { Meters(Deg(f[1]) / UNIT, Deg(f[2]) / UNIT, Deg(f[3]) / UNIT, Deg(f[4]) / UNIT).ToString() } });
            if (!KnownShop(f[1], f[2]))
                return Recv(type, new[] { new[] { "99", "unknown shop" } });
            if (type == 237 || type == 240) // "", cccode, shop, lon, lat -> "00", area, kind, money (237 AREA: -1 no delivery, 0 by distance; 240 EXTRA)
            {
                double lon = Deg(f[3]) / UNIT, lat = Deg(f[4]) / UNIT;
                string kind = type == 237 ? "AREA" : "EXTRA";
                string[] area = Rows("areas.txt").FirstOrDefault(r => r[0] == f[1] && r[1] == f[2] && r[2] == kind
                    && lon >= Deg(r[4]) && lon <= Deg(r[6]) && lat >= Deg(r[5]) && lat <= Deg(r[7]));
                return Recv(type, new[] { area == null ? new[] { "00", "", kind, "0" } : new[] { "00", area[3], kind, area[8] } });
            }
            if (type == 116) // "", cccode, shop, distance, ... -> "00", the fare of the first band the distance is within
            {
                int d = int.Parse(f[3]);
                string[] fare = Rows("fares.txt").FirstOrDefault(r => r[0] == f[1] && r[1] == f[2] && d <= int.Parse(r[2]));
                return Recv(type, new[] { fare == null ? new[] { "01", "no fare for " + d } : new[] { "00", fare[3] } });
            }
            return Recv(type, None, 200, "FAIL" + FS + "unknown type");
        }

        /// <summary>Type 242: registers a delivery order as waiting (대기) in the order store.</summary>
        static string SetPacket(NameValueCollection query, string body)
        {
            string[] f = Fields(query);
            int type = int.Parse(query["Type"]);
            if (type != 242 || f.Length < 38)
                return Recv(type, None, 200, "FAIL" + FS + "unknown packet");
            if (!KnownShop(f[1], f[2]))
                return Recv(type, None, 200, "FAIL" + FS + "등록되지 않은 가맹점입니다");
            int no = Rows(ORDERS).Count + 1;
            string pay = f[15] == "9" ? "선결제" : f[15] == "7" ? "현장카드" : "현장현금";
            string address1 = string.Join(" ", new[] { f[4], f[5], f[6], f[7] }.Select(s => s.Trim()).Where(s => s.Length > 0));
            Record(ORDERS, string.Join("\t", f[1], f[2], f[30] == "BAEMIN_ATA" ? "배달의민족" : f[30], f[33], "대기", address1, f[8].Trim(), f[14], f[9], f[3], pay));
            return Recv(type, new[] { new[] { no.ToString(), f[1], f[2], f[33], DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") } }, 100, "OK" + FS + "등록되었습니다");
        }

        /// <summary>The Kakao REST key the shops use (mapkey.txt), bare in Data.</summary>
        static string PST_GET_MAP_KEY(NameValueCollection query, string body)
        {
            string key = Rows("mapkey.txt").Select(r => r[0]).FirstOrDefault() ?? "";
            return JsonConvert.SerializeObject(new { Data = key, Result_Msg = "OK", Result_Type = 100, Type = 0 });
        }
    }
}
