/*
 * Declares the nested types and static fields shared by MainForm's partial files, plus two more
 * server and parent-window actions. INI_SETTINGS, MEM_SHOP_INFO and InfoTyping hold the settings,
 * the shop codes with filter names, and the typed order fields. COPYDATASTRUCT is laid out
 * sequentially for WM_COPYDATA, with lpData marshalled as an ANSI string. RemovePreset sends
 * "N|name" to the preset endpoint, the counterpart of AddPreset's "Y|name".
 * ProcessingLogiallFormatDataEx parses label-delimited text that starts with a company name and
 * sends the resulting JSON to the parent window.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32.SafeHandles;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net;

namespace mivaNix
{
    public partial class MainForm : Form, Interop.hhdspmcLib._ISerialMonitorEvents
    {
        /// <summary>
        /// The two codes go into every filter-server request, and GetServerFilterItems replaces
        /// arrFilterItems with the filter names the server returns.
        /// </summary>
        internal struct MEM_SHOP_INFO
        {
            public string sCOMPort;
            public string sCCCode;
            public string sShopCode;
            public string[] arrFilterItems;
        }

        private enum UI_TYPE
        {
            USE_SERVER_FILTER_TYPE,
            USE_LOCAL_FILTER_TYPE
        }

        private delegate void RefreshDevicesInMainThreadDelegate();

        private static MainForm m_Instance = null;
        private static byte[] m_sLicensebytearray = new byte[0];

        private struct Monitoring
        {
            public Interop.hhdspmcLib.Monitoring monitor;
            public Listener listener;
        }

        public struct ARGUEMENT
        {
            public string sCCCode;
            public string sShopCode;
            public string sComPort;
            public string sParentHandle;
        }

        /// <summary>
        /// Pairs a block of receipt bytes with the name of the process that sent them.
        /// </summary>
        public struct stQueue
        {
            public byte[] byteQ;
            public string SendProcessName;
        }

        /// <summary>
        /// sUsePortPassType is "U" or "L" as PortPassData reads it. A non-empty sDebugServerUrl
        /// replaces the built-in server base. Being a struct, it is copied by GetINISettings.
        /// </summary>
        public struct INI_SETTINGS
        {
            public bool bUseServerFilter;
            public string sUsePortPassType;
            public string sPortPass_PortName;
            public int nPortPass_PortBaud;
            public bool bViewEventLogFlag;
            public bool bAllowAllProcess;
            public string sDebugServerUrl;
            public bool bDebugMode;
        }

        /// <summary>
        /// SetTypingInfo fills these fields in declaration order from pipe-separated input.
        /// </summary>
        public struct InfoTyping
        {
            public string sAddr;
            public string sAddrDetail;
            public string sMemo;
            public string sFoodMoney;
            public string sCustTel;
            public string sPayType;
        }

        /// <summary>
        /// These are the Win32 SetErrorMode flag values, combined with bitwise OR.
        /// </summary>
        [Flags]
        public enum ErrorModes : uint
        {
            SYSTEM_DEFAULT = 0x0,
            SEM_FAILCRITICALERRORS = 0x0001,
            SEM_NOALIGNMENTFAULTEXCEPT = 0x0004,
            SEM_NOGPFAULTERRORBOX = 0x0002,
            SEM_NOOPENFILEERRORBOX = 0x8000
        }

        /// <summary>
        /// Matches the Win32 COPYDATASTRUCT layout. The LPStr string is marshalled to a
        /// null-terminated ANSI copy for the call, so senders set cbData to the byte count plus
        /// one.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct COPYDATASTRUCT
        {
            public nint dwData;
            public int cbData;
            [MarshalAs(UnmanagedType.LPStr)] public string lpData;
        }

       private static byte[] m_sXP_Licensebytearray = new byte[0];

        /// <summary>
        /// Maps the short name "ps1" seen in server filter lists to "Preset1", then sends a single
        /// POST with data "N|name". It does not set ServicePointManager's certificate callback
        /// itself, so whichever callback was last set applies. Success is logged only for
        /// result_code "0"; failures are logged and not rethrown.
        /// </summary>
        public void RemovePreset(string sFilterName)
        {
            if (sFilterName == "ps1")
            {
                sFilterName = "Preset1";
            }
            try
            {
                string sUrl = "";
                if (m_stINI_SETTINGS.sDebugServerUrl.Length > 0)
                {
                    sUrl = m_stINI_SETTINGS.sDebugServerUrl;
                    sUrl += "/SetPreset";
                }
                else
                {
                    sUrl = "https://preset-server.example:8734/SetPreset";
                }

                string sFilter = "N|" + sFilterName.ToString();
                string sShopCode = m_stSHOP_INFO.sShopCode.ToString();
                string sCCCode = m_stSHOP_INFO.sCCCode.ToString();

                PortData rSend = new PortData();
                rSend.cccode = sCCCode;
                rSend.shop_cd = sShopCode;
                rSend.data = sFilter;

                string sPostData = JsonConvert.SerializeObject(rSend);
                byte[] arrPostData = Encoding.UTF8.GetBytes(sPostData);

                // 접수 API 서버로 웹 리퀘스트
                HttpWebRequest httpwq = (HttpWebRequest)WebRequest.Create(sUrl);
                httpwq.Method = "POST";
                httpwq.ContentType = "application/json";
                httpwq.ContentLength = arrPostData.Length;

                using (var requestStream = httpwq.GetRequestStream())
                {
                    requestStream.Write(arrPostData, 0, arrPostData.Length);
                }

                // 웹 리퀘스트 응답
                HttpWebResponse httpwp = (HttpWebResponse)httpwq.GetResponse();
                // 언패킹
                if (httpwp.StatusCode == HttpStatusCode.OK)
                {
                    using (StreamReader oStreamReader = new StreamReader(httpwp.GetResponseStream(), UTF8Encoding.UTF8))
                    {
                        using (StringReader stringReader = new StringReader(oStreamReader.ReadToEnd()))
                        {
                            using (JsonTextReader jsw = new JsonTextReader(stringReader))
                            {
                                RESULT result = new JsonSerializer().Deserialize<RESULT>(jsw);
                                if (result != null)
                                {
                                    if (result.result_code.Equals("0"))
                                    {
                                        Logger.GetInstance.WriteLog("Remove Preset -> Success");
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    Logger.GetInstance.WriteLog("Fail WebRequest to Server -> " + sUrl);
                }
            }
            catch (Exception ex)
            {
                Logger.GetInstance.WriteLog("Remove Preset - Exception Error : " + ex.Message);
            }
        }

        /// <summary>
        /// Parses a chain of labels beginning with the company-name label. The road address is
        /// parsed and logged but not sent. A missing label makes an index [1] throw, which the
        /// catch logs, and nothing is sent.
        /// </summary>
        public void ProcessingLogiallFormatDataEx(string sData)
        {
            try
            {
                string[] arrMain = sData.Split(new string[] { "접수 업체명 : " }, StringSplitOptions.None);
                string[] arrCompanyName = arrMain[1].Split(new string[] { "지번 주소 : " }, StringSplitOptions.None);
                string sFilterCompanyName = arrCompanyName[0];

                string[] arrJibun = arrCompanyName[1].Split(new string[] { "도로명 주소 : " }, StringSplitOptions.None);
                string sFilterJibun = arrJibun[0];

                string[] arrRoad = arrJibun[1].Split(new string[] { "상세 주소 : " }, StringSplitOptions.None);
                string sFilterRoad = arrRoad[0];

                string[] arrDetail = arrRoad[1].Split(new string[] { "주문 금액 : " }, StringSplitOptions.None);
                string sFilterDetail = arrDetail[0];

                string[] arrMoney = arrDetail[1].Split(new string[] { "메모 : " }, StringSplitOptions.None);
                string sFilterMoney = arrMoney[0];

                string[] arrMemo = arrMoney[1].Split(new string[] { "전화번호 : " }, StringSplitOptions.None);
                string sFilterMemo = arrMemo[0];

                string[] arrPhone = arrMemo[1].Split(new string[] { "결제 방법 : " }, StringSplitOptions.None);
                string sFilterPhone = arrPhone[0];

                string[] arrPayMethod = arrPhone[1].Split(new string[] { "*위 정보로 생각대로 배달대행 접수됩니다.*" }, StringSplitOptions.None);
                string sFilterPayMethod = arrPayMethod[0];

                Logger.GetInstance.WriteLog("Logiall Receipt Format Parsing Result->\r\n" +
                    "-접수 업체명 : " + sFilterCompanyName + "\r\n" +
                    "-지번 주소 : " + sFilterJibun + "\r\n" +
                    "-도로명 주소 : " + sFilterRoad + "\r\n" +
                    "-상세 주소 : " + sFilterDetail + "\r\n" +
                    "-주문 금액 : " + sFilterMoney + "\r\n" +
                    "-메모 : " + sFilterMemo + "\r\n" +
                    "-전화번호 : " + sFilterPhone + "\r\n" +
                    "-결제 방법 : " + sFilterPayMethod
                    );

                // Unlike the other templates, this one adds subject 7 for the company name, which
                // becomes the "Program" key below.
                string sResultTyping = "[" +
                    "{\"subject\":\"0\",\"value\":\"주소\"}," +
                    "{\"subject\":\"1\",\"value\":\"주문금액\"}," +
                    "{\"subject\":\"2\",\"value\":\"상세\"}," +
                    "{\"subject\":\"3\",\"value\":\"메모\"}," +
                    "{\"subject\":\"4\",\"value\":\"전화번호\"}," +
                    "{\"subject\":\"5\",\"value\":\"결제타입\"}," +
                    "{\"subject\":\"7\",\"value\":\"접수업체명\"}" +
                "]";

                // API 접수업체 앞에 구분자 붙임
                sFilterCompanyName = "API_" + sFilterCompanyName;

                using (StringReader stringReader = new StringReader(
                    sResultTyping.Replace("\"접수업체명\"", Utils.ToJsonString(sFilterCompanyName))
                    .Replace("\"주소\"", Utils.ToJsonString(sFilterJibun))
                    .Replace("\"주문금액\"", Utils.ToJsonString(sFilterMoney))
                    .Replace("\"상세\"", Utils.ToJsonString(sFilterDetail))
                    .Replace("\"메모\"", Utils.ToJsonString(sFilterMemo))
                    .Replace("\"전화번호\"", Utils.ToJsonString(sFilterPhone))
                    .Replace("\"결제타입\"", Utils.ToJsonString(sFilterPayMethod))))
                {
                    using (JsonTextReader jw = new JsonTextReader(stringReader))
                    {
                        List<SEARCH_RESULT> searchResult = new JsonSerializer().Deserialize<List<SEARCH_RESULT>>(jw);
                        if (searchResult != null)
                        {
                            {
                                // 접수이력에 넘겨줄 json string 생성
                                JObject json = new JObject();
                                foreach (var dataSearch in searchResult)
                                {
                                    string subject = "";
                                    switch (dataSearch.subject)
                                    {
                                        case "0":
                                            subject = "주소";
                                            break;
                                        case "1":
                                            subject = "주문금액";
                                            break;
                                        case "2":
                                            subject = "상세주소";
                                            break;
                                        case "3":
                                            subject = "메모";
                                            break;
                                        case "4":
                                            subject = "고객 전화번호";
                                            break;
                                        case "5":
                                            subject = "결제방법";
                                            break;
                                        case "6":
                                            subject = "배달팁";
                                            break;
                                        case "7":
                                            subject = "Program";
                                            break;
                                        case "8":
                                            subject = "OrderID";
                                            break;
                                    }
                               
                                    // The string converts implicitly to a JToken. Adding a key
                                    // already present, such as "" from two unmatched codes,
                                    // throws.
                                    json.Add(subject, dataSearch.value);
                                }

                                if (json.Count > 0)
                                {
                                    // 파라미터를 가져온 key값이 해당 json값이 매칭되도록
                                    byte[] bSendData = Encoding.Default.GetBytes(json.ToString());
                                    // As in the other senders, cbData adds one byte for the null
                                    // terminator that LPStr marshalling appends.
                                    COPYDATASTRUCT Data = new COPYDATASTRUCT()
                                    {
                                        dwData = new IntPtr(COPY_DATA_RECV_ADDRESS_DATA),
                                        cbData = bSendData.Length + 1,
                                        lpData = json.ToString()
                                    };

                                    nint pPosMainHandle = m_hwndParent;
                                    nint pHandle = m_handle;
                                    nuint nResult;
                                    // WM_COPYDATA is cast from the Utils enum; the call waits up
                                    // to 5000 ms and its result is not read.
                                    Utils.SendMessageTimeout(pPosMainHandle, (uint)Utils.WindowsMessages.WM_COPYDATA, pHandle, ref Data, Utils.SendMessageTimeoutFlags.SMTO_NORMAL, 5000, out nResult);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.GetInstance.WriteLog("ProcessingLogiallFormatDataEx - Exception Error : " + ex.Message);
            }
        }
    }
}
