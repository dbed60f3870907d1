using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using Newtonsoft.Json;

namespace TDeliveryLogger.WorkingClass
{
    /// <summary>
    /// 주문 서버에 상점의 주문 목록을 요청한다.
    /// </summary>
    public class AutoClass
    {
        /// <summary>
        /// Asks the order server (the ORDER_SERVER_URL setting) for one shop's orders and fills oi.
        /// The request is the server's own form: fields joined by (char)24 in Data, the answer's rows
        /// joined by (char)25. A server that can't be reached throws, so the caller keeps its rows.
        /// </summary>
        public void RequestSearchOrder(string cccode, string shop_cd, string start_row, string status, out ORDER_INFO oi)
        {
            oi = new ORDER_INFO();

            StringBuilder sRequest = new StringBuilder();
            sRequest.Append(cccode).Append((char)24);
            sRequest.Append(shop_cd).Append((char)24);
            sRequest.Append(start_row).Append((char)24);
            sRequest.Append(status).Append((char)24);

            WebRequest request = WebRequest.Create(Properties.Settings.Default.ORDER_SERVER_URL + "/GetOrderList?Type=250&Data=" + HttpUtility.UrlEncode(sRequest.ToString()));

            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                RECV_TYPE resultdata = JsonConvert.DeserializeObject<RECV_TYPE>(reader.ReadToEnd());
                string[] rows = resultdata.Data.Split((char)25);

                for (int i = 0; i < rows.Length - 1; i++)
                {
                    string[] f = rows[i].Split((char)24);

                    oi.Add(new DISPLAY_DATA
                    {
                        program = f[0],
                        no = f[1],
                        status = f[2],
                        address1 = f[3],
                        address2 = f[4],
                        amount = f[5],
                        memo = f[6],
                        telno = f[7],
                        pay_method = f[8]
                    });
                }
            }
        }
    }

    /// <summary>
    /// 목록에 바인딩 되는 주문 목록
    /// </summary>
    public class ORDER_INFO : List<DISPLAY_DATA>
    {
    }

    /// <summary>
    /// 목록의 한 줄 (WPF 바인딩을 위해 속성으로 둔다)
    /// </summary>
    public class DISPLAY_DATA
    {
        public string program { get; set; }
        public string no { get; set; }
        public string status { get; set; }
        public string address1 { get; set; }
        public string address2 { get; set; }
        public string amount { get; set; }
        public string memo { get; set; }
        public string telno { get; set; }
        public string pay_method { get; set; }
    }

    /// <summary>
    /// 주문 서버의 응답
    /// </summary>
    public class RECV_TYPE
    {
        public string Data { get; set; }
    }
}
