/*
 * Stand-in (README.md, stubs/server) for api-center (api-center.example:11002): a call center's
 * settings (data/callcenters.txt) and the Baemin order log (recorded in baeminlog.txt).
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
    }
}
