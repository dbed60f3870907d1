/*
 * Stand-in (README.md, stubs/server) for api-center (api-center.example:11002): a call center's
 * settings (data/callcenters.txt), the Baemin order log (recorded in baeminlog.txt) and the
 * address service ANewFoodShopAPI asks (from data/addresses.txt and pois.txt).
 */
using System.Collections.Specialized;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StubServer
{
    public static partial class Server
    {
        /// <summary>{"CCCode"} -> the call center's row as a table (CCCODE, NAME, ADDRESS_DETAIL_GBN).</summary>
        static string CallCenter_GetCallCenterInfo(NameValueCollection query, string body)
        {
            string cc = (string)JObject.Parse(body)["CCCode"];
            return JsonConvert.SerializeObject(Rows("callcenters.txt").Where(r => r[0] == cc)
                .Select(r => new { CCCODE = r[0], NAME = r[1], ADDRESS_DETAIL_GBN = r[2] }));
        }

        /// <summary>Keeps one Baemin order's log row; "00" when it names the order on both sides.</summary>
        static string BaeminLog_SetShopBaeminLogInsert(NameValueCollection query, string body)
        {
            JObject log = JObject.Parse(body);
            if ((int)log["VOrderNo"] <= 0 || string.IsNullOrEmpty((string)log["BaeminOrderNo"]))
                return JsonConvert.SerializeObject(new { code = "99", message = "VOrderNo and BaeminOrderNo are needed" });
            Record("baeminlog.txt", log.ToString(Formatting.None));
            return JsonConvert.SerializeObject(new { code = "00", message = "OK" });
        }

        /// <summary>{"Address"} -> its road, lot and coordinates (AddressInfo), or a POI's; null when unknown.</summary>
        static string Address_GetNewAddress(NameValueCollection query, string body)
        {
            string asked = (string)JObject.Parse(body)["Address"];
            string[] a = FindAddress(asked).FirstOrDefault();
            string[] p = Rows("pois.txt").FirstOrDefault(r => Norm(asked).Contains(r[0]));
            if (a == null && p == null)
                return "null";
            return JsonConvert.SerializeObject(a != null ? new
            {
                RequestAddress = new { OriginAddress = asked },
                RoadAddressInfo = new { UseAPI = 2, FullAddress = a[0], Sido = a[2], Sigungu = a[3], Dong = a[6], Road = a[5], Detail = a[8], Etc = a[11] },
                LotAddressInfo = new { UseAPI = 2, FullAddress = a[1], Sido = a[2], Sigungu = a[3], Dong = a[4], Jibun = a[7], Etc = "" },
                GeoCodingInfo = new { UseAPI = 2, Longitude = Deg(a[9]), Latitude = Deg(a[10]) }
            } : new
            {
                RequestAddress = new { OriginAddress = asked },
                RoadAddressInfo = new { UseAPI = 1, FullAddress = "", Sido = p[1], Sigungu = p[2], Dong = p[3], Road = "", Detail = "", Etc = p[0] },
                LotAddressInfo = new { UseAPI = 1, FullAddress = "", Sido = p[1], Sigungu = p[2], Dong = p[3], Jibun = "", Etc = "" },
                GeoCodingInfo = new { UseAPI = 1, Longitude = Deg(p[4]), Latitude = Deg(p[5]) }
            });
        }
    }
}
