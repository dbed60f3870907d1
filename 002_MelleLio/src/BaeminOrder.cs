/*
 * Links a shop to a delivery-status push service and relays what it receives to a native Baemin
 * app-to-app DLL and to the host through events. StartCallbackService builds a FoodShop from the
 * shop identifiers and the formatted MAC address of the first active Ethernet card, connects the
 * push service and subscribes two handlers. StopCallbackService and Dispose disconnect it again.
 * Status pushes arrive as JSON, are mapped to DRALANOR_DELIVERY_STATUS values, passed to the DLL
 * through UpDateDeliveryStatus and then acknowledged to the service by push sequence. The rest
 * declares the native entry points, their callback delegates and the JSON shapes for orders,
 * status pushes and Kakao address search.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text;
using MelleLio.proxy;
using MelleLio.Services;
using MelleLio.slots;
using Newtonsoft.Json;

namespace MelleLio
{
    public partial class BaeminOrder : IDisposable
    {
        // Private function Area!!
        private string AppendData(string data)
        {
            // Appends the single character 0x18 after the data, so "abc" becomes a four-character
            // string; a null argument yields just that one character, because C# concatenation
            // treats null as empty.
            return data + (char)0x18;
        }

        public void ClearOrder()
        {
            // Empties the order cache keyed by order string but keeps the dictionary object
            // itself.
            todayOrder.Clear();
        }

        #region Disponse base

        public void Dispose()
        {
            // The null check lets Dispose run even when StartCallbackService was never called; the
            // push service is disconnected before FinishService runs.
            if (apptoappPushService != null) apptoappPushService.DisConnect();
            FinishService();
        }

        #endregion

        #region Sequential order service

        public object MessageBox
        {
            get;
            private set;
        }
        public void StartCallbackService(string cccode, string shop_cd, string shop_id)
        {
            FoodShop foodshop = new FoodShop();
            // The chained assignments store each identifier both on the new FoodShop and in this
            // instance's public fields, so later code reads the same values that were sent on
            // connect.
            foodshop.CCCode = this.cccode = cccode;
            foodshop.ShopCode = this.shop_cd = shop_cd;
            foodshop.ShopID = this.ID = shop_id;
            // A MAC read as "AABBCCDDEEFF" is sent as "AA-BB-CC-DD-EE-FF"; with no matching
            // adapter both helpers return an empty string.
            foodshop.mac_address = MacFormat(Mac());

            try
            {
                // Handlers are detached from the previous service object before the field is
                // replaced; if GetInstance hands back the same object, re-subscribing without this
                // would make every push run each handler twice.
                if (apptoappPushService != null)
                {
                    apptoappPushService.ProxyCallbackEvent -= Ata_ProxyCallbackEvent;
                    apptoappPushService.ProxyEvent -= Ata_ProxyEvent;
                }
                // Any exception from obtaining, connecting or subscribing is caught and reported
                // to the main program over the mailslot, not rethrown, so the caller gets no
                // failure signal from this method.
                apptoappPushService = MelleLioService.GetInstance();
                apptoappPushService.Connect(foodshop);
                apptoappPushService.ProxyCallbackEvent += Ata_ProxyCallbackEvent;
                apptoappPushService.ProxyEvent += Ata_ProxyEvent;
            }
            catch (Exception)
            {
                SendMessageToMain("콜백 클라이언트 시작 실패");
            }
        }

        private string Mac()
        {
            string MAC = "";

            // Only the first interface that is both Ethernet and up is used; wireless or down
            // adapters are skipped. PhysicalAddress.ToString gives the hex digits without
            // separators.
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.NetworkInterfaceType == NetworkInterfaceType.Ethernet && nic.OperationalStatus == OperationalStatus.Up)
                {
                    MAC += nic.GetPhysicalAddress().ToString();
                    break;
                }
            }

            return MAC;
        }

        private string MacFormat(string addr)
        {
            StringBuilder macFormat = new StringBuilder();

            char[] address = addr.ToCharArray();
            for (int i = 0; i < address.Length; i++)
            {
                int loc = i + 1;
                // Working with 1-based positions, a dash goes before every odd position except the
                // first, which groups the characters in pairs; odd-length input leaves a lone last
                // group, so "ABC" becomes "AB-C".
                if (macFormat.Length > 0)
                    if (loc % 2 != 0) macFormat.Append("-");
                macFormat.Append(address[i]);
            }

            return macFormat.ToString();
        }

        public void StopCallbackService()
        {
            // The mailslot server is stopped first, then the handlers are detached before the
            // check is stopped and the connection closed, so no push is handled during shutdown.
            if (mailSlot != null) mailSlot.StopServer();
            if (apptoappPushService != null)
            {
                apptoappPushService.ProxyCallbackEvent -= Ata_ProxyCallbackEvent;
                apptoappPushService.ProxyEvent -= Ata_ProxyEvent;
                apptoappPushService.StopCallbackServerCheck();
                apptoappPushService.DisConnect();
            }
        }

        /// <summary>
        /// Shortens region names in the caller's string in place through ref, so "대전광역시 유성구"
        /// becomes "대전 유성구".
        /// </summary>
        private void ReplaceSidoGunGu(ref string sKakaoAddr)
        {
            //대전 <-> 대전광역시 두가지다 있음.
            //주소표기:대전 > 대전광역시.
            sKakaoAddr = sKakaoAddr.Replace("특별시", "");
            sKakaoAddr = sKakaoAddr.Replace("광역시", "");
            // "특별자치시" doesn't contain "특별시", so the earlier removals leave it intact and "세종특별자치시"
            // becomes "세종시" here.
            sKakaoAddr = sKakaoAddr.Replace("특별자치시", "시");

            sKakaoAddr = sKakaoAddr.Replace("경기도", "경기");
            sKakaoAddr = sKakaoAddr.Replace("강원도", "강원");
            sKakaoAddr = sKakaoAddr.Replace("충청북도", "충북");
            sKakaoAddr = sKakaoAddr.Replace("충청남도", "충남");
            sKakaoAddr = sKakaoAddr.Replace("전라북도", "전북");
            sKakaoAddr = sKakaoAddr.Replace("전라남도", "전남");
            sKakaoAddr = sKakaoAddr.Replace("경상북도", "경북");
            sKakaoAddr = sKakaoAddr.Replace("경상남도", "경남");
            // None of the earlier replacements matches inside "제주특별자치도", so the full name still
            // reaches this line and collapses to "제주".
            sKakaoAddr = sKakaoAddr.Replace("제주특별자치도", "제주");
        }

        private void Ata_ProxyEvent(object sender, ProxyEventArgs args)
        {
            // Plain proxy text is passed on unchanged as a MESSAGE event.
            BaeminEvent(this, new BaeminEventArgs() { event_type = BAEMIN_EVENT_TYPE.MESSAGE, msg = args.msg });
        }

        private void Ata_ProxyCallbackEvent(object sender, ProxyCallBackEventArgs e)
        {
            // Callbacks with a null message are dropped without any event or log.
            if (e.message != null)
            {
                try
                {
                    switch (e.callbackType)
                    {
                        case CallBackType.Broadcast://시스템메게시는 meesage : e.message
                            {
                                // System broadcasts are only forwarded as text with a prefix; they
                                // never touch delivery status.
                                BaeminEvent(this, new BaeminEventArgs() { event_type = BAEMIN_EVENT_TYPE.MESSAGE, msg = "[ Broadcast ] System Message : " + e.message });
                            }
                            break;
                        case CallBackType.SendTo://state push message
                            {
                                // Malformed JSON throws here and is reported by the catch below; a
                                // JSON literal null gives a null push, and the member access that
                                // follows throws into the same catch.
                                var push = JsonConvert.DeserializeObject<API_STATUS_PUSH>(e.message);

                                // A new logger is built for every status push, writing monthly
                                // files prefixed "BMOrder_" under BM_Org in the current working
                                // directory.
                                LogManager LOG = new LogManager(Path.Combine(Directory.GetCurrentDirectory(), "BM_Org"), LOG_TYPE.MONTHLY, "BMOrder_", "");

                                // Mapping: "4" to DS_DELIVERY_COMPLETED (2), "2" to
                                // DS_RIDER_ASSIGNED (0), "3" to DS_PICKUP_COMPLETED (1). Any other
                                // code, "1" included, changes nothing and isn't acknowledged. A
                                // null status code throws NullReferenceException into the catch.
                                if (push.dvry_status_code.Equals("4"))// 배달완료
                                {
                                    // The rider code comes from dvry_code; the text and number
                                    // arguments are always empty and zero here.
                                    UpDateDeliveryStatus(push.order_code, (int)DRALANOR_DELIVERY_STATUS.DS_DELIVERY_COMPLETED, push.dvry_code, "", 0);
                                    LOG.writeLine("UpdateDeliveryStatus -> order code : " + push.order_code + ", order status : DELIVERY_COMPLETED(*완료)");
                                    if (apptoappPushService != null)
                                    {
                                        // The push is acknowledged by its push_seq only after the
                                        // DLL call and the log line, each branch using the
                                        // UPDATE_TYPE that matches its status.
                                        apptoappPushService.SetCompletePushOrder(push.push_seq, UPDATE_TYPE.COMPLETE);
                                    }
                                }
                                else if (push.dvry_status_code.Equals("2"))// 배차완료
                                {
                                    UpDateDeliveryStatus(push.order_code, (int)DRALANOR_DELIVERY_STATUS.DS_RIDER_ASSIGNED, push.dvry_code, "", 0);
                                    LOG.writeLine("UpdateDeliveryStatus -> order code : " + push.order_code + ", order status : RIDER_ASSIGNED(*배차), rider key : " + push.dvry_code);
                                    if (apptoappPushService != null)
                                    {
                                        apptoappPushService.SetCompletePushOrder(push.push_seq, UPDATE_TYPE.ASSIGNED);
                                    }
                                }
                                else if (push.dvry_status_code.Equals("3"))// 픽업완료
                                {
                                    UpDateDeliveryStatus(push.order_code, (int)DRALANOR_DELIVERY_STATUS.DS_PICKUP_COMPLETED, push.dvry_code, "", 0);
                                    LOG.writeLine("UpdateDeliveryStatus -> order code : " + push.order_code + ", order status : PICKUP_COMPLETED(*픽업), rider key : " + push.dvry_code);
                                    if (apptoappPushService != null)
                                    {
                                        apptoappPushService.SetCompletePushOrder(push.push_seq, UPDATE_TYPE.PICKUP);
                                    }
                                }
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Every failure, including DLL and JSON errors, reaches subscribers as a
                    // MESSAGE event carrying the full exception text.
                    BaeminEvent(this, new BaeminEventArgs() { event_type = BAEMIN_EVENT_TYPE.MESSAGE, msg = "UpDateDeliveryStatus Fail " + ex.ToString() });
                }
            }
        }
        #endregion

        public delegate void BaeminEventHandler(object sender, BaeminEventArgs args);

        /// <summary>
        /// Subscribers get both proxy text and failure reports through this one event, told apart
        /// only by event_type and msg.
        /// </summary>
        public event BaeminEventHandler BaeminEvent;

        private void SendMessageToMain(string msg)
        {
            // A fresh client is opened and disposed for each message; if the handle to the main
            // program's slot can't be created, the message is dropped silently.
            using (MailslotClient client = new MailslotClient())
            {
                if (client.CreateHandle(Mailslot.MAILSLOT_SERVER_NAME_FOODSHOP))
                    client.SendMessage(msg);
            }
        }

        private void SendErrorMsg(string json)
        {
            SendMessageToMain(json);
        }

        #region WIN API

        /// <summary>
        /// Flag values for the Win32 SetErrorMode call; they combine with bitwise OR, and
        /// SYSTEM_DEFAULT as zero means no flag set.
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

        #endregion

        #region Library Delegate Test

        /// <summary>
        /// LPWStr marshaling means the native side hands over UTF-16 strings for the order number.
        /// </summary>
        public delegate void TOnStatusChangedProc([MarshalAs(UnmanagedType.LPWStr)] string AOrderNo, int AOrderStatus);
        /// <summary>
        /// Its parameters parallel BaeminOrderInfo's properties; the bool result is returned to the
        /// native caller.
        /// </summary>
        public delegate bool TOnNewDeliveryFunc([MarshalAs(UnmanagedType.LPWStr)] string AOrderNo,
                                                [MarshalAs(UnmanagedType.LPWStr)] string ARoadNameAddress,
                                                [MarshalAs(UnmanagedType.LPWStr)] string AAddress,
                                                [MarshalAs(UnmanagedType.LPWStr)] string AAddressDetail,
                                                [MarshalAs(UnmanagedType.LPWStr)] string APhoneNo,
                                                [MarshalAs(UnmanagedType.LPWStr)] string ALatitude,
                                                [MarshalAs(UnmanagedType.LPWStr)] string ALongitude,
                                                [MarshalAs(UnmanagedType.LPWStr)] string ATitle,
                                                int AQuantity,
                                                int AAmount,
                                                int APaymentType,
                                                [MarshalAs(UnmanagedType.LPWStr)] string AMemo);

        public delegate void TOnDisconnectedProc();

        // 배민 PC 프로그램의 App to App 연동 DLL
        private const string BAEMIN_DLL = "BaeminApp.dll";
        /// <summary>
        /// Without a MarshalAs attribute, these bool returns are marshaled as 4-byte Win32 BOOL
        /// values.
        /// </summary>
        [DllImport(BAEMIN_DLL)]
        private static extern bool IsBaeminRunning();
        [DllImport(BAEMIN_DLL)]
        private static extern bool RegisterNewDeliveryFunction(TOnNewDeliveryFunc func);
        [DllImport(BAEMIN_DLL)]
        private static extern bool RegisterStatusChangedFunction(TOnStatusChangedProc proc);
        [DllImport(BAEMIN_DLL)]
        private static extern bool RegisterDisconnectedFunction(TOnDisconnectedProc proc);
        /// <summary>
        /// CharSet.Unicode makes the string arguments of this and the following imports go across
        /// as UTF-16.
        /// </summary>
        [DllImport(BAEMIN_DLL, CharSet = CharSet.Unicode)]
        private static extern int InitializeService(string AKey);
        [DllImport(BAEMIN_DLL)]
        private static extern int FinalizeService();
        [DllImport(BAEMIN_DLL, CharSet = CharSet.Unicode)]
        private static extern int SetDeliveryCompleted(string AOrderNo);
        /// <summary>
        /// The status handler calls this with a DRALANOR_DELIVERY_STATUS value cast to int.
        /// </summary>
        [DllImport(BAEMIN_DLL, CharSet = CharSet.Unicode)]
        private static extern int UpDateDeliveryStatus(string AOrderCode, int AStatus, string ARiderCode, string AText, int ANumber);

        #endregion

        /// <summary>
        /// Order cache keyed by order string, emptied through ClearOrder.
        /// </summary>
        private Dictionary<string, BaeminOrderInfo> todayOrder;
        private bool m_bUsePOIINFO;
        private System.Timers.Timer timerBaeminShopApp;
        private MelleLioService apptoappPushService;
        private MailslotServer mailSlot;

        // FoodShop이 initService 전에 넘겨주는 가맹점 설정
        public string BAEMIN_KEY = "", sServerURL = "", cccode = "", shop_cd = "", ID = "", shop_name = "", m_sMCode = "";
        /// <summary>
        /// Public, writable shop settings; cccode, shop_cd and ID are also overwritten by
        /// StartCallbackService.
        /// </summary>
        public string shop_lon = "", shop_lat = "", shop_dist_calc_type = "", shop_rounding_type = "", user_addr_type = "";
        public int shop_cost_rate, shop_delivery_distance;

        #region Order Library Static Value

        // 콜백은 DLL이 들고 있는 동안 살아 있어야 함
        private static TOnNewDeliveryFunc s_newDeliveryFunc;
        /// <summary>
        /// Being static, these references are shared by every BaeminOrder instance, so the last one
        /// registered replaces the earlier one.
        /// </summary>
        private static TOnStatusChangedProc s_statusChangedProc;
        private static TOnDisconnectedProc s_disconnectedProc;

        /// <summary>
        /// Only the first member is numbered explicitly; the others follow as 1 and 2, the integers
        /// passed to UpDateDeliveryStatus.
        /// </summary>
        private enum DRALANOR_DELIVERY_STATUS : int
        {
            DS_RIDER_ASSIGNED = 0,//배차
            DS_PICKUP_COMPLETED,// 픽업완료
            DS_DELIVERY_COMPLETED // 배달완료(*완료)
        }

        //주문상태.
        private enum ORDER_STATUS : int
        {
            OS_NEW = 0,
            OS_RECEIPT = 1,   //READY("무응답 - 접수 전")
            OS_COMPLETED = 2, //COMPLETE("주문 완료")
            OS_CANCELED = 3   //CANCEL("주문 취소")
        }

        //결제수단.
        private enum PAY_METHOD : int
        {
            /// <summary>
            /// Later members take 1 and 2 implicitly.
            /// </summary>
            PT_PREPAYED = 0, //온라인 결제
            PT_MEET_CARD,    // 대면결제(카드)
            PT_MEET_CASH     // 대면결제(현금)
        }

        #endregion
    }

    /// <summary>
    /// event_type says how msg should be treated; in this file it is always MESSAGE.
    /// </summary>
    public class BaeminEventArgs : EventArgs
    {
        public BAEMIN_EVENT_TYPE event_type { get; set; }
        public string msg { get; set; }
    }

    /// <summary>
    /// The properties mirror the TOnNewDeliveryFunc parameters plus an order time and error text.
    /// </summary>
    public class BaeminOrderInfo
    {
        //0. 주문번호
        public string AOrderNo { get; set; }
        //1. 도로명주소
        public string ARoadNameAddress { get; set; }
        //2. 지번주소
        public string AAddress { get; set; }
        //3. 상세주소
        public string AAddressDetail { get; set; }
        //4. 전화번호
        public string APhoneNo { get; set; }
        //5. 위도
        public string ALatitude { get; set; }
        //6. 경도
        public string ALongitude { get; set; }
        //7. 가게명
        public string ATitle { get; set; }
        //8. 배달메모(참고사항)
        public string AMemo { get; set; }
        //9. 수량
        public int AQuantitiy { get; set; }
        //10. 금액
        public int AAmount { get; set; }
        //11. 결제수단
        public int APaymentType { get; set; }
        //12. 주문시간
        public DateTime AOrderDate { get; set; }
        /// <summary>
        /// Error text for the order, kept apart from the order fields.
        /// </summary>
        public string error_msg { get; set; }
    }

    #region 주문상태 API

    //주문상태 API
    public class API_STATUS_PUSH
    {
        public string order_code { get; set; }// 주문번호
        public string shop_code { get; set; }// 상점번호
        /// <summary>
        /// Arrives as text; the handler acts only on "2", "3" and "4".
        /// </summary>
        public string dvry_status_code { get; set; }// 배달상태
        public string dvry_status_time { get; set; }// 배달상태변경시간
        public string dvry_code { get; set; }// 배달기사고유번호
        /// <summary>
        /// Returned to the service by SetCompletePushOrder to acknowledge this push.
        /// </summary>
        public string push_seq { get; set; }// 푸시 고유번호
        public string api_msg { get; set; }// 푸시결과
        public string order_no { get; set; }// 주문번호
    }

    //주문상태 API LIST
    public class API_STATUS_PUSH_LIST
    {
        /// <summary>
        /// Several status pushes wrapped in one JSON object.
        /// </summary>
        public List<API_STATUS_PUSH> push_list { get; set; } // 푸시리스트
    }

    #endregion

    #region 카카오 주소검색 API

    //카카오 키 리턴
    public class KakaoKeyObject
    {
        public string mcode { get; set; }
    }

    /// <summary>
    /// Root of a Kakao address search response; Newtonsoft.Json binds these snake_case property
    /// names to the JSON keys by name.
    /// </summary>
    public class Rootobject
    {
        public Meta meta { get; set; }
        public Document[] documents { get; set; }
    }

    public class Meta
    {
        /// <summary>
        /// Total number of matches the search reports.
        /// </summary>
        public int total_count { get; set; }
    }

    public class Document
    {
        // 결과 도로명 주소
        public Road_Address road_address { get; set; }

        // 결과 지번 주소
        public Address address { get; set; }
    }


    // 결과 도로명 주소
    public class Road_Address
    {
        // 전체 도로명 주소
        public string address_name { get; set; }
        // 지역명1
        public string region_1depth_name { get; set; }
        // 지역명2
        public string region_2depth_name { get; set; }
        // 지역명3
        public string region_3depth_name { get; set; }
        // 도로명 이름
        public string road_name { get; set; }
        // 지하 여부
        public string underground_yn { get; set; }
        // 건물 주번지
        public string main_building_no { get; set; }
        // 건물 부번지
        public string sub_building_no { get; set; }
        // 건물 이름
        public string building_name { get; set; }
        // X, Y로부터 구한 우편번호(5자리)
        // EPSG:5179 좌표계를 제외한 좌표 조회(WGS84, WCONGNAMUL, CONGNAMUL, WTM, TM) 또는 주소 검색 후 조건 PAGE_SIZE, PAGE=1 일 때 결과의 첫 번째 항목에서 제공. 만약 구한 값이 없는 경우 ""(빈 문자열)로 내려간다.
        public string zone_no { get; set; }
    }

    // 결과 지번 주소
    public class Address
    {
        // 문서상 전체 주소
        public string address_name { get; set; }
        // 지역명1
        public string region_1depth_name { get; set; }
        // 지역명2
        public string region_2depth_name { get; set; }
        // 지역명3
        public string region_3depth_name { get; set; }
        //산여부
        public string mountain_yn { get; set; }
        //지번주소 주번지
        public string main_address_no { get; set; }
        //지번주소 부번지
        public string sub_address_no { get; set; }
        //X, Y로부터 구한 우편번호(6자리)
        //EPSG:5179 좌표계를 제외한 좌표 조회(WGS84,WCONGNAMUL,CONGNAMUL,WTM,TM) 또는 주소 검색 후 조건 PAGE_SIZE, PAGE=1 일 때 결과의 첫 번째 항목에서 제공. 만약 구한 값이 없는 경우 ""(빈 문자열)로 내려간다.
        public string zip_code { get; set; }
    }
    #endregion   
   
    #region POP메세지
    /// <summary>
    /// Result wrapper carrying payload text, a result message and two integer codes.
    /// </summary>
    public class RECV_TYPE
    {
        public string Data { get; set; }
        public string Result_Msg { get; set; }
        public int Result_Type { get; set; }
        public int Type { get; set; }
    }
    #endregion
}
