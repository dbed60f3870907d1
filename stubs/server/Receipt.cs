/*
 * Stand-in (README.md, stubs/server) for mivaNix's receipt server (FoodShop.ini HHD_SERVER). It does
 * not parse receipts by presets: SetPortData turns the decimal bytes back into text and answers the
 * labelled lines it finds ("label : value") as subjects 0 to 5 (address, amount, detail, memo,
 * phone, payment); SetPreset and GetShopFilter keep each shop's presets in receipt_presets.txt
 * (GetShopFilter lists Preset1 as "ps1", the name SetDefaultServerFilter looks for and removes);
 * SetShopFilter keeps a shop's local filter in receipt_filters.txt; AddrSplitter splits an address
 * after its first part that holds a number (the building number) into addr and detail.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StubServer
{
    public static partial class Server
    {
        // a label holding the first word is answered as the subject beside it
        static readonly string[][] ReceiptLabels =
        {
            new[] { "상세", "2" }, new[] { "주소", "0" }, new[] { "금액", "1" }, new[] { "메모", "3" }, new[] { "요청", "3" }, new[] { "전화", "4" }, new[] { "결제", "5" }
        };

        static string Ok()
        {
            return JsonConvert.SerializeObject(new { result_code = "0", result_msg = "OK" });
        }

        public static string SetPortData(NameValueCollection query, string body)
        {
            JObject request = JObject.Parse(body);
            byte[] bytes = ((string)request["data"] ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(byte.Parse).ToArray();
            Dictionary<string, string> found = new Dictionary<string, string>();
            foreach (string line in Encoding.UTF8.GetString(bytes).Split('\n'))
            {
                int colon = line.IndexOf(':');
                string[] label = colon < 0 ? null : ReceiptLabels.FirstOrDefault(l => line.Substring(0, colon).Contains(l[0]));
                if (label != null && !found.ContainsKey(label[1]))
                    found[label[1]] = line.Substring(colon + 1).Trim();
            }
            return JsonConvert.SerializeObject(found.Select(f => new { subject = f.Key, value = f.Value }));
        }

        public static string SetPreset(NameValueCollection query, string body)
        {
            JObject request = JObject.Parse(body);
            string[] data = ((string)request["data"]).Split('|');
            string shop = request["cccode"] + "\t" + request["shop_cd"] + "\t";
            List<string> lines = Rows("receipt_presets.txt").Select(r => string.Join("\t", r)).Where(l => l != shop + data[1]).ToList();
            if (data[0] == "Y")
                lines.Add(shop + data[1]);
            File.WriteAllLines(Path.Combine(DataDir, "receipt_presets.txt"), lines);
            return Ok();
        }

        public static string GetShopFilter(NameValueCollection query, string body)
        {
            JObject request = JObject.Parse(body);
            return JsonConvert.SerializeObject(Rows("receipt_presets.txt")
                .Where(r => r[0] == (string)request["cccode"] && r[1] == (string)request["shop_cd"])
                .Select(r => new { filter_name = r[2] == "Preset1" ? "ps1" : r[2] }));
        }

        public static string SetShopFilter(NameValueCollection query, string body)
        {
            JObject request = JObject.Parse(body);
            Record("receipt_filters.txt", request["cccode"] + "\t" + request["shop_cd"] + "\t" + request["Filter"]["filter_name"] + "\t" + request["Filter"].ToString(Formatting.None));
            return Ok();
        }

        public static string AddrSplitter(NameValueCollection query, string body)
        {
            string[] parts = ((string)JObject.Parse(body)["addr"] ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int number = Array.FindIndex(parts, p => p.Any(char.IsDigit));
            int split = number < 0 ? parts.Length : number + 1;
            return JsonConvert.SerializeObject(new { addr = string.Join(" ", parts.Take(split)), detail = string.Join(" ", parts.Skip(split)) });
        }
    }
}
