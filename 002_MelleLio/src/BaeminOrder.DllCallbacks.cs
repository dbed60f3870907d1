/*
 * Handles the three callbacks that an order DLL raises once they are registered: a new delivery, a
 * status change and a disconnect. MyOnNewDeliveryFunc checks each new order, records its number in
 * todayOrder, and resolves its address through GetAddress, GET_POI_INFO and
 * Kakao_GetAddressFromLonLat. It then prices the order by area or by distance and passes the
 * filled ADDRESS_INFO to InsertOrder or InsertOrder_POI_INFO, reporting later rejections with
 * SendErrorMsg or SEND_NOT_FOUND_ADDR. initService must run first to create todayOrder and the
 * five-second timer, and StartBaeminShopCallback registers the callbacks. A disconnect calls
 * FinishService and restarts that timer, and each tick calls StartService.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Collections.Concurrent;
using System.Net.Security;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Security;
using System.Text;
using System.Threading;
using System.Timers;
using Newtonsoft.Json;
using System.Security.Cryptography;

using MelleLio;
using MelleLio.slots;


namespace MelleLio
{
    public partial class BaeminOrder : IDisposable
    {
        /// <summary>
        /// Returns false when a pre-check fails (duplicate number, empty phone, zero amount, zero
        /// coordinate) or when an exception is caught. Returns true once the order has been
        /// handled, whether it was inserted, rejected with a notification, or its insert failed.
        /// m_bUsePOIINFO is instance state shared with the rest of the class and is decided again
        /// on each call.
        /// </summary>
        private bool MyOnNewDeliveryFunc(string AOrderNo, string ARoadNameAddress, string AAddress, string AAddressDetail, string APhoneNo, string ALatitude, string ALongitude, string ATitle, int AQuantity, int AAmount, int APaymentType, string AMemo)
        {
            // This must be cleared on every call because only the POI branches below set it, and
            // at the end it chooses between InsertOrder_POI_INFO and InsertOrder.
            m_bUsePOIINFO = false;  // POI 정보로 강제 검색 안하도록...

            // _NewOrder keeps the values exactly as received. The parameters AAddress,
            // ARoadNameAddress and AAddressDetail are rewritten below, while _NewOrder's copies
            // are used for logs, error notifications and fallbacks.
            BaeminOrderInfo _NewOrder = new BaeminOrderInfo() {
                AOrderDate = DateTime.Now, AAddress = AAddress, AAddressDetail = AAddressDetail, AAmount = AAmount, ALatitude = ALatitude, ALongitude = ALongitude, AOrderNo = AOrderNo, APaymentType = APaymentType, APhoneNo = APhoneNo, AQuantitiy = AQuantity, ARoadNameAddress = ARoadNameAddress, ATitle = ATitle, AMemo = AMemo };
            // The log folder is BM_Org under the current working directory, so its location
            // follows the process's working directory rather than the executable's folder.
            LogManager LogManager = new LogManager(Path.Combine(System.IO.Directory.GetCurrentDirectory(), "BM_Org"), LOG_TYPE.MONTHLY, "BMOrder_", "");

            LogManager.writeLine("■ 배달의민족 연동 DLL로부터 받은 정보 -> 구주소 : " + _NewOrder.AAddress + ", 상세주소 : " + _NewOrder.AAddressDetail + ", 신주소:" + _NewOrder.ARoadNameAddress + ", 음식값: " + _NewOrder.AAmount + ", 위도 : " + _NewOrder.ALatitude + ", 경도: " + _NewOrder.ALongitude + ", 주문번호:" + _NewOrder.AOrderNo + ", 결제타입(*0:바로결제->선결제, 1:카드로 결제 예정->카드, 2: 현금으로 결제 예정->현금) : " +  _NewOrder.APaymentType + ", 전화번호:" + _NewOrder.APhoneNo + ", 수량:" + _NewOrder.AQuantitiy + ", 항목:" + _NewOrder.ATitle + ", 메모(*100자 제한):" + _NewOrder.AMemo);
            // Any exception inside the try, including parse errors from the Convert calls, ends in
            // the catch, and the method then returns false.
            try
            {
                // 배민 주문 번호 중복 체크
                if (todayOrder.ContainsKey(_NewOrder.AOrderNo))
                {
                    LogManager.writeLine("＃＃＃ [접수실패] *이유 : 중복되는 주문번호가 들어왔음");
                    // The order number was already accepted once today, so this call is refused
                    // and the earlier entry in todayOrder stays as it was.
                    BaeminEvent?.Invoke(this, new BaeminEventArgs { event_type = BAEMIN_EVENT_TYPE.MESSAGE, msg = "[ Baemin New Delivery event ] Same Baemin order number : " + AOrderNo });

                    return false;
                }

                // Only an empty string is rejected here; the phone number is not checked in any
                // other way.
                if (APhoneNo.Length <= 0)
                {
                    LogManager.writeLine("＃＃＃ [접수실패] *이유 : 배달의민족 연동 DLL로부터 전화번호가 넘어오지 않음");
                    BaeminEvent?.Invoke(this, new BaeminEventArgs { event_type = BAEMIN_EVENT_TYPE.MESSAGE, msg = "[ Baemin New Delivery event ] incorrect phone number " + AOrderNo });

                    return false;
                }

                // 배민 주문 음식 가격 정보 체크
                if (AAmount == 0)
                {
                    // Only an amount of exactly zero is rejected; a negative amount passes this
                    // check.
                    LogManager.writeLine("＃＃＃ [접수실패] *이유 : 배달의민족 연동 DLL로부터 음식값이 넘어오지 않음");
                    BaeminEvent?.Invoke(this, new BaeminEventArgs { event_type = BAEMIN_EVENT_TYPE.MESSAGE, msg = "[ Baemin New Delivery event ] Money received 0 problem : " + AAmount.ToString() });

                    return false;
                }

                // 신주소 **배민 연동 주소정보가 유효하지 않을 경우 비교하여 처리 
                double fLon = Convert.ToDouble(_NewOrder.ALongitude);
                double fLat = Convert.ToDouble(_NewOrder.ALatitude);
                // A coordinate of exactly 0 on either axis rejects the order. The number is not
                // yet in todayOrder at this point, so the same order can arrive again and be
                // checked again.
                if (fLon == 0 || fLat == 0 )
                {
                    LogManager.writeLine("＃＃＃ [접수실패] *이유 : 배달의민족 연동 DLL로부터 좌표가 넘어오지 않음");
                    BaeminEvent?.Invoke(this, new BaeminEventArgs { event_type = BAEMIN_EVENT_TYPE.MESSAGE, msg = string.Format("[ Baemin New Delivery event ] lat =  {0} lon ={1}", fLat, fLon) });

                    return false;
                }//if

                //배민 주문 추가
                todayOrder.Add(_NewOrder.AOrderNo, _NewOrder);

                // The order number is added to todayOrder just above, before the distance check,
                // so from here on any repeat of this number is refused as a duplicate even if this
                // call rejects the order. Degrees are scaled by 360000 and truncated, so a
                // latitude of 37.5 becomes 13500000. The distance, area and pricing calls below
                // work with these integers.
                int lon = (int)(fLon * 360000);
                int lat = (int)(fLat * 360000);

                //접수 가능 거리 이내인지 판별
                if (!GetAbleDeliveryDistance(lon, lat))
                {
                    // Out of range: the customer is told through SendErrorMsg and the method
                    // returns true, because the order was handled even though it was not accepted.
                    LogManager.writeLine("＃＃＃ [접수실패] *이유 : 접수 가능 거리 초과");
                    // Null addresses become empty strings, so the serialized notification carries
                    // empty text for these fields instead of null.
                    if (_NewOrder.ARoadNameAddress == null)
                        _NewOrder.ARoadNameAddress = "";
                    if (_NewOrder.AAddress == null)
                        _NewOrder.AAddress = "";
                    Mailslot.ERROR_NOTIFY_JSON_TYPE errInfo = new Mailslot.ERROR_NOTIFY_JSON_TYPE { OrderNo = _NewOrder.AOrderNo, RoadNameAddress = _NewOrder.ARoadNameAddress, Address = _NewOrder.AAddress, AddressDetail = _NewOrder.AAddressDetail, PhoneNo = _NewOrder.APhoneNo, Message = "해당 배달의민족 주문건은\r\n접수 가능 거리 초과로 접수가 불가능합니다." };
                    // The JSON is stored in _NewOrder.error_msg and sent as it is, so the stored
                    // text and the sent text match.
                    _NewOrder.error_msg = JsonConvert.SerializeObject(errInfo);
                    SendErrorMsg(_NewOrder.error_msg ?? "");
                    return true;
                }

                // bParseAddr and iExtra record what the token scan below finds; iExtra stays -1
                // and the address is left unchanged when nothing matches.
                bool bParseAddr = false;
                int iExtra = -1;
                // The lot address is trimmed and its runs of spaces collapsed before it is split
                // on single spaces, so each word becomes one token.
                AAddress = AAddress.TrimStart();

                //해동리 주소 예외처리 
                AAddress = AAddress.Replace("     ", " ");
                // The replacements run from the longest run to the shortest. A run of six spaces
                // loses five to one, which leaves two, and the last call reduces those to one.
                AAddress = AAddress.Replace("    ", " ");
                AAddress = AAddress.Replace("   ", " ");
                AAddress = AAddress.Replace("  ", " ");

                AAddress = AAddress.TrimEnd();


                string[] lsAddressSplit = AAddress.Split(' ');

                StringBuilder strByr = new StringBuilder();

                // The rewrite is attempted only for addresses of three or more tokens.
                if (lsAddressSplit.Length >= 3)
                {
                    for (int i = 0; i < lsAddressSplit.Length; i++)
                    {
                        // A token that starts with 산 right after a token ending in 동 is marked.
                        // The loop does not stop here, so the last such match wins unless a 읍/면
                        // pair breaks the loop first.
                        if (i > 0 && lsAddressSplit[i - 1].Substring(lsAddressSplit[i - 1].Length - 1, 1).Equals("동")
                            && lsAddressSplit[i].Substring(0, 1).Equals("산"))
                        {
                            iExtra = i;
                            bParseAddr = true;
                        }
                        else if (lsAddressSplit[i].Substring(lsAddressSplit[i].Length - 1, 1).Equals("읍") ||
                            lsAddressSplit[i].Substring(lsAddressSplit[i].Length - 1, 1).Equals("면"))
                        {
                            // For a 읍 or 면 token followed by a token ending in 리, the scan stops
                            // at the first such pair. iExtra points at the 읍/면 token, or at the
                            // token after 리 when that one starts with 산; for A면 B리 산5, iExtra is
                            // the index of 산5.
                            if (i + 1 < lsAddressSplit.Length && lsAddressSplit[i + 1].Substring(lsAddressSplit[i + 1].Length - 1, 1).Equals("리"))
                            {
                                iExtra = i;
                                bParseAddr = true;
                                if (i + 2 < lsAddressSplit.Length && lsAddressSplit[i + 2].Substring(0, 1).Equals("산"))
                                {
                                    iExtra = i + 2;
                                    break;
                                }
                                break;
                            }
                        }

                    }
                    // The address is rebuilt word by word with single spaces, and only the token
                    // at iExtra is rewritten, and only when it starts with 산.
                    if (bParseAddr)
                    {
                        for (int i = 0; i < lsAddressSplit.Length; i++)
                        {
                            if (i == iExtra)
                            {
                                if (lsAddressSplit[i].Substring(0, 1).Equals("산"))
                                {
                                    string[] lsAddressSplit2 = lsAddressSplit[i].Split(' ');

                                    if (lsAddressSplit2.Length == 1)
                                    {
                                        // A bare 산 is kept as it is; otherwise one space is
                                        // inserted after it, so 산12 becomes 산 12.
                                        if (lsAddressSplit2[0].Length == 1)
                                        {
                                            strByr.Append(lsAddressSplit[i]);
                                        }
                                        else
                                        {
                                            string strRealSan = lsAddressSplit2[0].Insert(1, " ");
                                            strByr.Append(strRealSan);
                                        }
                                    }
                                    else
                                    {
                                        strByr.Append(lsAddressSplit[i] + lsAddressSplit[i + 1]);
                                        i++;
                                    }

                                }
                            }
                            else
                            {
                                strByr.Append(lsAddressSplit[i]);
                            }

                            // A separator follows every position except the last, including the
                            // iExtra position.
                            if (i < lsAddressSplit.Length - 1)
                            {
                                strByr.AppendFormat(" ");
                            }

                        }

                        // From here AAddress holds the rewritten form, and that is what GetAddress
                        // and GET_POI_INFO receive, while _NewOrder.AAddress still holds the
                        // original.
                        AAddress = strByr.ToString();
                    }

                }

                BaeminEvent?.Invoke(this, new BaeminEventArgs { event_type = BAEMIN_EVENT_TYPE.MESSAGE, msg = "[ Baemin New Delivery event ] Request parse address " });

                //주소 파싱
                LogManager.writeLine("[주소 변환]");

                // 20211020 주소 변환에 대한 처리 과정 개편
                /* 주소값 검색 리스트 -> 배달의민족에서 주는 주소값 정보와 카카오 API로부터 받아오는 주소값 정보를 리스트로 만들어 놓음... 받아오는 주소값에 따라 변화 처리 되어있음 */
                List<ADDRESS_INFO> lstAddress = null;
                // building_name is filled only on the Kakao path further down, where it is copied
                // onto lstAddress[0].
                string building_name = "";  //건물명
                // With a road-name address the lookups run in this order: GetAddress on the road
                // name, GET_POI_INFO on it, GetAddress on the lot address, then GET_POI_INFO on
                // that. The first non-empty result is kept, and without a road name only the last
                // two steps run.
                if (ARoadNameAddress != null && ARoadNameAddress.Length > 0)
                {
                    ARoadNameAddress = ARoadNameAddress.Replace("     ", " ");
                    ARoadNameAddress = ARoadNameAddress.Replace("    ", " ");
                    ARoadNameAddress = ARoadNameAddress.Replace("   ", " ");
                    ARoadNameAddress = ARoadNameAddress.Replace("  ", " ");

                    // The Count checks after each GetAddress call need it to hand back a list,
                    // possibly empty, and not null.
                    GetAddress(ARoadNameAddress, out lstAddress);
                    if (lstAddress.Count <= 0)
                    {
                        if(GET_POI_INFO(ARoadNameAddress, out lstAddress))
                        {
                            LogManager.writeLine("*POI 도로명 주소 정보 존재 -> POI 정보 사용하여 접수 진행 (*요청 주소값 : " + ARoadNameAddress + ")");
                            m_bUsePOIINFO = true;  // 주소 정보 업로드
                            // A POI hit replaces the scaled order coordinates with the POI's lon
                            // and lat, so the area check, the distance and the stored position all
                            // use the POI location from here on. Convert.ToInt32 requires those
                            // strings to be whole numbers.
                            lon = Convert.ToInt32(lstAddress[0].lon);         //POI 값 x축 경도
                            lat = Convert.ToInt32(lstAddress[0].lat);         //POI 값 y축 위도
                        }
                        else  //20210325 poi 정보 모두 없을 경우
                        {
                            LogManager.writeLine("*POI 도로명 주소 정보 존재하지 않음");
                            // This retry uses the rewritten lot address, which may carry the 산
                            // spacing applied above.
                            GetAddress(AAddress, out lstAddress);
                            if (lstAddress.Count <= 0)
                            {
                                if (GET_POI_INFO(AAddress, out lstAddress))
                                {
                                    LogManager.writeLine("*POI 지번 주소 정보 존재 -> POI 정보 사용하여 접수 진행 (*요청 주소값 : " + AAddress + ")");
                                    m_bUsePOIINFO = true;  // 주소 정보 업로드
                                    lon = Convert.ToInt32(lstAddress[0].lon);         //POI 값 x축 경도
                                    lat = Convert.ToInt32(lstAddress[0].lat);         //POI 값 y축 위도
                                }
                                else
                                {
                                    LogManager.writeLine("*POI 지번 주소 정보 존재하지 않음");
                                }
                            }
                            else
                            {
                                LogManager.writeLine("*지번 주소로 Dawul 검색 성공 -> " + AAddress);
                            }
                        }
                    }
                    else
                    {
                        LogManager.writeLine("*도로명 주소로 Dawul 검색 성공 -> " + ARoadNameAddress);
                    }
                }//if
                else
                {
                    GetAddress(AAddress, out lstAddress);
                    if (lstAddress.Count <= 0)
                    {
                        // Same POI fallback as the road-name branch: a hit sets m_bUsePOIINFO and
                        // takes over the POI coordinates.
                        if (GET_POI_INFO(AAddress, out lstAddress))
                        {
                            LogManager.writeLine("*POI 지번 주소 정보 존재 -> POI 정보 사용하여 접수 진행 (*요청 주소값 : " + AAddress + ")");
                            m_bUsePOIINFO = true;  // 주소 정보 업로드
                            lon = Convert.ToInt32(lstAddress[0].lon);         //POI 값 x축 경도
                            lat = Convert.ToInt32(lstAddress[0].lat);         //POI 값 y축 위도
                        }
                        else
                        {
                            LogManager.writeLine("*POI 지번 주소 정보 존재하지 않음");
                        }
                    }
                    else
                    {
                        LogManager.writeLine("*지번 주소로 Dawul 검색 성공 -> " + AAddress);
                    }
                }

                // Neither the address lookup nor POI found anything, so the order's coordinates go
                // to Kakao_GetAddressFromLonLat. That call fills the road name, the lot name, the
                // building name and the raw response, and those names are then tried again with
                // GetAddress, road name first.
                if (lstAddress.Count <= 0)
                {
                    LogManager.writeLine("＃＃＃ 주소 변환 실패 (*배달의민족 연동 DLL로부터 받은 정보 -> 구주소 : " + _NewOrder.AAddress + ", 상세주소 : " + _NewOrder.AAddressDetail + ", 신주소:" + _NewOrder.ARoadNameAddress + ", 음식값: " + _NewOrder.AAmount + ", 위도 : " + _NewOrder.ALatitude + ", 경도: " + _NewOrder.ALongitude + ", 주문번호:" + _NewOrder.AOrderNo + ", 결제타입(*0:바로결제->선결제, 1:카드로 결제 예정->카드, 2: 현금으로 결제 예정->현금) : " + _NewOrder.APaymentType + ", 전화번호:" + _NewOrder.APhoneNo + ", 수량:" + _NewOrder.AQuantitiy + ", 항목:" + _NewOrder.ATitle + ", 메모:" + _NewOrder.AMemo + ")");
                    LogManager.writeLine("경도, 위도로 카카오 API 서버에게 신주소와 구주소 정보 요청 (*신주소 : " + _NewOrder.ARoadNameAddress + ", 구주소 : " + _NewOrder.AAddress + ")");
                    
                    string sAreaName = "";  //카카오 API로부터 받아온 구주소
                    string sRoadName = ""; //카카오 API로부터 받아온 신주소
                    string sBuildName = ""; //카카오 API로부터 받아온 건물명
                    Rootobject jsonObj = new Rootobject();  //카카오 API로부터 받아온 x,y 좌표값으로 조회했을 때 들어오는 객체
                    // The original coordinate strings from the order are passed here, not the
                    // scaled integers.
                    Kakao_GetAddressFromLonLat(_NewOrder.ALongitude, _NewOrder.ALatitude, ref sAreaName, ref sRoadName, ref sBuildName, _NewOrder, ref jsonObj);
                    
                    if(sRoadName.Length > 0 && sAreaName.Length > 0)
                        LogManager.writeLine("카카오 API 서버로부터 받은 신주소와 구주소 정보 (*신주소 : " + sRoadName + ", 구주소 : " + sAreaName + ")");
                    else if(sRoadName.Length > 0 && sAreaName.Length < 1)
                        LogManager.writeLine("카카오 API 서버로부터 받은 구주소 값이 유효하지 않은 값(null) (*신주소 : " + sRoadName + ", 구주소 : " + sAreaName + ")");
                    else if(sRoadName.Length < 1 && sAreaName.Length > 0)
                        LogManager.writeLine("카카오 API 서버로부터 받은 신주소 값이 유효하지 않은 값(null) (*신주소 : " + sRoadName + ", 구주소 : " + sAreaName + ")");
                    else
                        LogManager.writeLine("카카오 API 서버로부터 받은 구주소, 신주소 값 모두 유효하지 않은 값(null) (*신주소 : " + sRoadName + ", 구주소 : " + sAreaName + ")");

                    // An empty road name skips this retry and leaves lstAddress empty, so control
                    // goes on to the lot-name retry.
                    if (sRoadName.Length > 0) // 신주소 확인
                    {
                        LogManager.writeLine("가맹점 서버에게 카카오 API 서버로부터 받은 신주소로 검색 재요청 (요청 신주소값 : " + sRoadName + ")");
                        //카카오 서버에서 받아온 주소 형식으로 재검색 요청
                        GetAddress(sRoadName, out lstAddress);
                    }

                    if (lstAddress.Count < 1)//다시 검색 요청하니까 검색어가 없을  경우
                    {
                        LogManager.writeLine("신주소로 가맹점 서버에서 검색 된 주소가 없음 (*요청 신주소값 : " + sRoadName + ")");
                        
                        if (sAreaName.Length > 0)
                        {
                            LogManager.writeLine("가맹점 서버에게 카카오 API 서버로부터 받은 구주소로 검색 재요청 (요청 구주소값 : " + sAreaName + ")");
                            GetAddress(sAreaName, out lstAddress);
                        }
                        else //카카오 API로부터 구주소 데이터가 받아지지 않았을 경우
                        {
                            // With no lot name from Kakao, sAreaName falls back to the order's
                            // original lot address, which is what is logged and later stored as
                            // org_address.
                            sAreaName = _NewOrder.AAddress;
                        }

                        if (lstAddress.Count < 1)//구주소로 검색결과가 없을 경우
                        {
                            // When both retries fail, an entry is built straight from the first
                            // document of the Kakao response, but only if its full lot name and
                            // all three region levels are non-empty. Otherwise the address is
                            // reported as not found and the call returns true.
                            if(jsonObj.documents[0].address.address_name.Length > 0
                                && jsonObj.documents[0].address.region_1depth_name.Length > 0
                                && jsonObj.documents[0].address.region_2depth_name.Length > 0
                                && jsonObj.documents[0].address.region_3depth_name.Length > 0)
                            {
                                // 좌표로 주소 찾은 정보로 처리
                                LogManager.writeLine("KAKAO API로 접수 처리 (*요청 신주소값 : " + sRoadName + ", 요청 구주소값 : " + sAreaName + ")");
                                // This makes sure a list exists before the entry built from Kakao
                                // is added.
                                if (lstAddress == null)
                                    lstAddress = new List<ADDRESS_INFO>();

                                ADDRESS_INFO stAddressInfo = new ADDRESS_INFO();
                                // These are the original degree strings; both are overwritten with
                                // the scaled integers after this block.
                                stAddressInfo.lat = _NewOrder.ALatitude.ToString();
                                stAddressInfo.lon = _NewOrder.ALongitude.ToString();
                                stAddressInfo.sido = jsonObj.documents[0].address.region_1depth_name.ToString();
                                stAddressInfo.sigungu = jsonObj.documents[0].address.region_2depth_name.ToString();
                                stAddressInfo.bumd = jsonObj.documents[0].address.region_3depth_name.ToString();
                                if (jsonObj.documents[0].road_address != null)
                                    stAddressInfo.road = jsonObj.documents[0].road_address.road_name;
                                stAddressInfo.humd = "";
                                // umd_detail is the main lot number, with -sub added when a sub
                                // number exists, and the building name is added only in that case.
                                // Main 123, sub 4 and building X give 123-4 X; main 123 with no
                                // sub gives 123 with no building name.
                                if (jsonObj.documents[0].address.main_address_no.Length > 0)
                                {
                                    stAddressInfo.umd_detail += jsonObj.documents[0].address.main_address_no;
                                    if (jsonObj.documents[0].address.sub_address_no.Length > 0)
                                    {
                                        stAddressInfo.umd_detail += "-";
                                        stAddressInfo.umd_detail += jsonObj.documents[0].address.sub_address_no;
                                        if (!sBuildName.Trim().Equals(""))
                                        {
                                            stAddressInfo.umd_detail = stAddressInfo.umd_detail + " " + sBuildName;
                                        }
                                    }
                                }
                                // road_detail follows the same rule with the building numbers, and
                                // only when road_address is present.
                                if (jsonObj.documents[0].road_address != null && 
                                    jsonObj.documents[0].road_address.main_building_no.Length > 0)
                                {
                                    stAddressInfo.road_detail += jsonObj.documents[0].road_address.main_building_no;
                                    if (jsonObj.documents[0].road_address.sub_building_no.Length > 0)
                                    {

                                        stAddressInfo.road_detail += "-";
                                        stAddressInfo.road_detail += jsonObj.documents[0].road_address.sub_building_no;
                                        if (!sBuildName.Trim().Equals(""))
                                        {
                                            stAddressInfo.road_detail = stAddressInfo.road_detail + " " + sBuildName;
                                        }
                                    }
                                }
                                //정보 추가
                                lstAddress.Add(stAddressInfo);
                            }
                            else
                            {
                                LogManager.writeLine("가맹점서버와 카카오 API에 신주소, 구주소 모두로 검색 된 주소가 하나도 없음 (*POI 주소 업로드) (*요청 신주소값 : " + sRoadName + ", 요청 구주소값 : " + sAreaName + ")");
                                // SEND_NOT_FOUND_ADDR receives the original lot address from
                                // _NewOrder, not the rewritten one.
                                SEND_NOT_FOUND_ADDR(_NewOrder.AAddress);

                                return true;
                            }
                        }
                        else//구주소는 검색 결과가 존재할 경우
                        {
                            LogManager.writeLine("카카오API 서버에서 받은 구주소로 주소 변환 성공 ! (구주소값 : " + sAreaName + ")");
                            //20210225 kakaoserver에서 구주소와 상세주소가 합쳐서 오는 경우
                            string tempDetailAddress = AAddress;
                            // The Kakao lot name is normalized by ReplaceSidoGunGu and looked for
                            // inside the rewritten AAddress. When it is found, the text left after
                            // removing it and one space is moved to the front of the detail
                            // address. If the normalized name is X동 12 and AAddress is X동 12 Y빌라,
                            // the detail becomes Y빌라 followed by the old detail.
                            string tempROADAddress = sAreaName;
                            ReplaceSidoGunGu(ref tempROADAddress);
                            if (tempDetailAddress.Contains(tempROADAddress))
                            {
                                tempDetailAddress = tempDetailAddress.Replace(tempROADAddress+" ", "");
                                AAddressDetail = tempDetailAddress + " " + AAddressDetail;
                                LogManager.writeLine("상세주소 앞쪽에 해당 정보 추가 ( 추가 정보 : " + tempDetailAddress + " )");
                            }
                        }
                    }
                    else//새주소로 검색 결과가 존재할 경우
                    {                        
                        LogManager.writeLine("카카오API 서버에서 받은 신주소로 주소 변환 성공 ! (신주소값 : " + sRoadName + ")");
                        //20210225 kakaoserver에서 신주소와 상세주소가 합쳐서 오는 경우
                        string tempDetailAddress = ARoadNameAddress ?? "";
                        string tempROADAddress = sRoadName;
                        // For an address containing 세종특별자치시, the order's road address is also
                        // normalized, so both sides of the Contains test take the same form. For
                        // any other address only the Kakao name is normalized.
                        if (tempDetailAddress.Contains("세종특별자치시"))
                        {
                            ReplaceSidoGunGu(ref tempDetailAddress);
                        }
                        ReplaceSidoGunGu(ref tempROADAddress);                        

                        if (tempDetailAddress.Contains(tempROADAddress))
                        {
                            // Only the first step (name plus a trailing space) is removed, and the
                            // rest is put before the existing detail text.
                            tempDetailAddress = tempDetailAddress.Replace(tempROADAddress + " ", "");
                            AAddressDetail = tempDetailAddress + " " + AAddressDetail;
                            LogManager.writeLine("상세주소 앞쪽에 해당 정보 추가 ( 추가 정보 : " + tempDetailAddress + " )");
                        }
                    }

                    // 가맹점 서버 또는 카카오 API 주소 정보로 수집된 거리 정보 및 경도, 위도 정보를 처리

                    lstAddress[0].lon = lon.ToString();
                    // The scaled coordinates, or the POI's if a POI hit set them, overwrite
                    // whatever lon and lat the found entry carried.
                    lstAddress[0].lat = lat.ToString();
                    if (m_bUsePOIINFO)   // POI 사용
                    {
                        // On the POI path, org_address is the Kakao lot name or its fallback, and
                        // org_address_new is left empty.
                        lstAddress[0].org_address = sAreaName;
                        lstAddress[0].org_address_new = "";
                    }
                    else
                    {
                        // Empty Kakao names fall back to the order's original addresses before
                        // they are stored as org_address and org_address_new.
                        if (sRoadName.Length < 1)
                        {
                            sRoadName = _NewOrder.ARoadNameAddress;
                        }
                        if (sAreaName.Length < 1)
                        {
                            sAreaName = _NewOrder.AAddress;
                        }
                        lstAddress[0].org_address = sAreaName;        // 중요 포인트...! 배민 m_Address 와 구주소 불일치시 튕김.. 
                        lstAddress[0].org_address_new = sRoadName;
                        // Whenever sBuildName is non-null it becomes the entry's building_name,
                        // even when it is an empty string.
                        if (sBuildName != null || sBuildName.Length > 0)
                        {
                            building_name = sBuildName;
                            lstAddress[0].building_name = building_name;
                        }

                    }

                }
                else //주소 정보 또는 POI 정보 상에서 찾았을 경우 밑에 처리
                {
                    // The address was found by the lookup or by POI, so the rewritten AAddress and
                    // the space-collapsed ARoadNameAddress are stored together with the current
                    // coordinates.
                    if (m_bUsePOIINFO)
                    {
                        LogManager.writeLine("POI 위치 정보 기반 주소 변환 성공 ! (신주소값 : " + ARoadNameAddress + ", 구주소값 : " + AAddress + ")");
                    }
                    else
                    {
                        LogManager.writeLine("주소 변환 성공 ! (신주소값 : " + ARoadNameAddress + ", 구주소값 : " + AAddress + ")");
                    }
                    lstAddress[0].lon = lon.ToString();
                    lstAddress[0].lat = lat.ToString();
                    lstAddress[0].org_address = AAddress;        // 중요 포인트...! 배민 m_Address 와 구주소 불일치시 튕김.. 
                    lstAddress[0].org_address_new = ARoadNameAddress;
                }

                LogManager.writeLine("[배송 불가 구역 판단]");

                string Money = "";
                // The int result is cast to AREA_CHEK_RESULT_TYPE. Money is read only for a
                // fixed-fee area, and any value not matched below is priced by distance through
                // the default label.
                int errType_area = GetImposibleOrPosibleeArea(lon, lat, ref Money, _NewOrder);
                switch ((AREA_CHEK_RESULT_TYPE)errType_area)
                {
                    case AREA_CHEK_RESULT_TYPE.IMPOSIBLE_AREA:    //배송 불가 구역
                        LogManager.writeLine("＃＃＃ [접수실패] *이유 : 배송 불가 구역");
                        BaeminEvent?.Invoke(this, new BaeminEventArgs { event_type = BAEMIN_EVENT_TYPE.MESSAGE, msg = "[ Baemin New Delivery event ] Imposible Area" });
                        if (_NewOrder.ARoadNameAddress == null)
                            _NewOrder.ARoadNameAddress = "";
                        if (_NewOrder.AAddress == null)
                            _NewOrder.AAddress = "";
                        // The same notification shape as the distance rejection, with its own
                        // message; the method returns true without inserting the order.
                        Mailslot.ERROR_NOTIFY_JSON_TYPE errInfo = new Mailslot.ERROR_NOTIFY_JSON_TYPE { OrderNo = _NewOrder.AOrderNo, RoadNameAddress = _NewOrder.ARoadNameAddress, Address = _NewOrder.AAddress, AddressDetail = _NewOrder.AAddressDetail, PhoneNo = _NewOrder.APhoneNo, Message = "해당 배달의민족 주문건은\r\n배송 불가 구역으로 접수가 불가능합니다." };
                        _NewOrder.error_msg = JsonConvert.SerializeObject(errInfo);
                        SendErrorMsg(_NewOrder.error_msg ?? "");
                        return true;
                    case AREA_CHEK_RESULT_TYPE.AREA_MONEY:     // 정액 지역 배송  
                        BaeminEvent?.Invoke(this, new BaeminEventArgs { event_type = BAEMIN_EVENT_TYPE.MESSAGE, msg = "[ Baemin New Delivery event ] Set Area Money" });
                        // A fixed-fee area takes its fee from Money; an empty Money gives 0, which
                        // the fee check below rejects. The distance from the shop is still
                        // computed and stored on the entry.
                        lstAddress[0].delivery_money = Money.Length > 0 ? Convert.ToInt32(Money) : 0;

                        /* 정액 배송도 거리를 계산한다. */
                        lstAddress[0].distance = GetDistance(shop_dist_calc_type, Convert.ToInt32(shop_lon), Convert.ToInt32(shop_lat), lon, lat, _NewOrder).ToString();
                        break;

                    case AREA_CHEK_RESULT_TYPE.DISTANCE_MONEY:     // 거리 기준 배송
                    default:
                        BaeminEvent?.Invoke(this, new BaeminEventArgs { event_type = BAEMIN_EVENT_TYPE.MESSAGE, msg = "[ Baemin New Delivery event ] request delivery money" });

                        // 거리 측정
                        LogManager.writeLine("[거리 측정]");
                        // With shop_dist_calc_type "3" and a positive shop_cost_rate, the distance
                        // is scaled by the rate as a percentage and truncated: 2000 at a rate of
                        // 110 becomes 2200, and 2000 at 95 becomes 1900.
                        int distance = GetDistance(shop_dist_calc_type, Convert.ToInt32(shop_lon), Convert.ToInt32(shop_lat), lon, lat, _NewOrder);
                        if (shop_dist_calc_type.Equals("3") && shop_cost_rate > 0)
                        {
                            distance = (int)(distance * (shop_cost_rate / 100f));
                        }
                        LogManager.writeLine("[거리 요금 측정]");
                        // GetDistanceMoney receives the distance after any scaling; an empty
                        // result becomes a fee of 0.
                        Money = GetDistanceMoney(distance, lstAddress[0], _NewOrder);
                        lstAddress[0].delivery_money = Money.Length > 0 ? Convert.ToInt32(Money) : 0;
                        lstAddress[0].distance = distance.ToString();
                        break;
                }//switch
                
                LogManager.writeLine("[측정 된 거리 : " + lstAddress[0].distance + " ]");
                LogManager.writeLine("[측정 된 계산 요금 : " + lstAddress[0].delivery_money + "원 ]");

                // 20220107 배송 중 요금 정보가 정상적으로 생성되지 않았으면 주문 접수 하지 않도록...
                if (lstAddress[0].delivery_money <= 0)
                {
                    // A fee of 0 or less from either branch stops the order here, with a
                    // notification and a return of true, before anything is inserted.
                    LogManager.writeLine("＃＃＃ [접수실패] *이유 : 배송 요금 확인 불가 -> 소속 지점의 배송 기본 요금  및 가맹점의 배송 기본 요금 설정을 확인 또는 해당 가맹점의 거리별 요금 설정을 확인하세요.");
                    if (_NewOrder.ARoadNameAddress == null)
                        _NewOrder.ARoadNameAddress = "";
                    if (_NewOrder.AAddress == null)
                        _NewOrder.AAddress = "";
                    Mailslot.ERROR_NOTIFY_JSON_TYPE errInfo = new Mailslot.ERROR_NOTIFY_JSON_TYPE { OrderNo = _NewOrder.AOrderNo, RoadNameAddress = _NewOrder.ARoadNameAddress, Address = _NewOrder.AAddress, AddressDetail = _NewOrder.AAddressDetail, PhoneNo = _NewOrder.APhoneNo, Message = "해당 배달의민족 주문건은\r\n배송 요금 확인 불가(*배송비:0원)로 접수가 불가능합니다.\r\n소속 지점에 배송비 설정 확인을 요청해주세요." };
                    _NewOrder.error_msg = JsonConvert.SerializeObject(errInfo);
                    SendErrorMsg(_NewOrder.error_msg ?? "");
                    return true;
                }

                // The detail address may carry a prefix moved over on the Kakao path; the other
                // fields come straight from the callback arguments.
                lstAddress[0].buildingDetail = AAddressDetail;
                lstAddress[0].baemin_order_no = AOrderNo;
                lstAddress[0].food_money = AAmount.ToString();
                lstAddress[0].contacts = APhoneNo;
                lstAddress[0].user_addr_type = user_addr_type;
      
                // Payment codes: prepaid maps to 9, card on delivery to 7, and cash on delivery or
                // any unrecognized value to 1.
                if((PAY_METHOD)_NewOrder.APaymentType == PAY_METHOD.PT_PREPAYED)            // 선결제
                {
                    lstAddress[0].pay_type = "9";
                }
                else if((PAY_METHOD)_NewOrder.APaymentType == PAY_METHOD.PT_MEET_CARD)      // 대면 카드
                {
                    lstAddress[0].pay_type = "7";
                }
                else if ((PAY_METHOD)_NewOrder.APaymentType == PAY_METHOD.PT_MEET_CASH)     // 대면 현금
                {
                    lstAddress[0].pay_type = "1";
                }
                else                                                                        // 기본 현금
                {
                    lstAddress[0].pay_type = "1";
                }

                // 배송비 추가 처리 
                BaeminEvent?.Invoke(this, new BaeminEventArgs { event_type = BAEMIN_EVENT_TYPE.MESSAGE, msg = "[ Baemin New Delivery event ] Request Extra Area Money " + AAmount.ToString()});
                string extra = "";
                // GetExtraAreaMoney is given the current scaled coordinates. An empty extra means
                // no surcharge; any other text must parse as an integer, or the catch returns
                // false.
                GetExtraAreaMoney(lon, lat, ref extra, _NewOrder);
                lstAddress[0].delivery_extra_money = extra.Length > 0 ? Convert.ToInt32(extra) : 0;

                //memo 처리 
                if (_NewOrder.AMemo != null  && _NewOrder.AMemo.Length > 100)
                    _NewOrder.AMemo = _NewOrder.AMemo.Substring(0, 100);
                // The memo is cut to its first 100 characters on _NewOrder as well, so later reads
                // of _NewOrder.AMemo see the shortened text; a null memo is stored as null.
                lstAddress[0].memo = _NewOrder.AMemo;

                BaeminEvent?.Invoke(this, new BaeminEventArgs { event_type = BAEMIN_EVENT_TYPE.MESSAGE, msg = "[ Baemin New Delivery event ] Request Delivery " + AAmount.ToString()});

                bool bRes = false;
                // The insert path depends on m_bUsePOIINFO, which is true only when a GET_POI_INFO
                // call in this same call supplied the address.
                if (m_bUsePOIINFO)  // POI INFO 사용
                {
                    bRes = InsertOrder_POI_INFO(lstAddress[0], _NewOrder);
                }
                else  //아니면 주소 정보 업로드 사용
                {
                    bRes = InsertOrder(lstAddress[0], _NewOrder);
                }

                if (bRes)
                {
                    LogManager.writeLine("대기로 접수 성공 ! (주문번호: "+_NewOrder.AOrderNo+")");
                    
                }
                else
                {
                    LogManager.writeLine("[ERROR] 대기로 접수 실패... (주문번호: " + _NewOrder.AOrderNo + ")");

                }

                // true is returned even when the insert failed; that outcome shows only in the
                // log.
                return true;
            }//try
            catch (Exception ex)
            {
                // Only the first frame, where the exception was thrown, is used. Its line and
                // column come from debug symbols and read 0 when none are loaded. The text goes to
                // error_msg and the log, and execution then reaches return false.
                StackFrame[] frames = new StackTrace(ex, true).GetFrames();
                foreach (StackFrame frame in frames)
                {
                    _NewOrder.error_msg = string.Format("[ 배민 App ] {0} {1} {2} {3} ", frame.GetFileLineNumber(), frame.GetFileColumnNumber(), Environment.NewLine, ex.ToString());
                    break;  // 예외가 발생한 위치(첫 프레임)
                }//foreach
                LogManager.writeLine("＃＃＃ [Exeption Error] *이유 :  " + _NewOrder.error_msg);
            }//try catch


            return false;
        }
        /// <summary>
        /// Only the completed status raises a further BaeminEvent, and that event leaves event_type
        /// at its default. New, receipt and canceled only write to the console, and any other
        /// status is ignored.
        /// </summary>
        private void MyOnStatusChangedProc(string AOrderNo, int AOrderStatus)
        {
            BaeminEvent?.Invoke(this, new BaeminEventArgs { event_type = BAEMIN_EVENT_TYPE.MESSAGE, msg = "[ Baemin ] Recv StatusChanged event : " + AOrderNo });

            switch ((ORDER_STATUS)AOrderStatus)
            {
                case ORDER_STATUS.OS_NEW:
                    Console.WriteLine("신규 오더 수집 됨");
                    break;
                case ORDER_STATUS.OS_RECEIPT:
                    Console.WriteLine("신규 오더 접수 됨");
                    break;
                case ORDER_STATUS.OS_CANCELED:
                    Console.WriteLine("오더 취소 됨");
                    break;

                case ORDER_STATUS.OS_COMPLETED:
                    BaeminEvent?.Invoke(this, new BaeminEventArgs { msg = "[ Baemin ] Recv StatusChanged event Receive OK : " + AOrderNo });
                    break;
            }//switch
        }
        /// <summary>
        /// A disconnect calls FinishService and restarts the timer even when FinishService returns
        /// non-zero. From then on each tick calls StartService every five seconds until the timer
        /// is stopped.
        /// </summary>
        private void MyOnDisconnectedProc()
        {
            BaeminEvent?.Invoke(this, new BaeminEventArgs { event_type = BAEMIN_EVENT_TYPE.MESSAGE, msg = "[ Baemin ] Recv Disconnect event " });

            SendMessageToMain("Baemin Disconnect");

            if  (FinishService() != 0)
            {
                BaeminEvent?.Invoke(this, new BaeminEventArgs { event_type = BAEMIN_EVENT_TYPE.MESSAGE, msg = "[ Baemin ] Recv Disconnect event process fail " });
            }

            // Start timer 
            BaeminShopAppServiceTimerStart();
        }
        // shop app Timer event ~!!
        private void TimerStartService_Tick(object sender, ElapsedEventArgs e)
        {
            // Runs on a thread-pool thread each time the timer elapses. It only reports and calls
            // StartService; nothing here stops the timer.
            Console.WriteLine("Baemin Shop Application Live Check Timer in");

            BaeminEvent?.Invoke(this, new BaeminEventArgs { event_type = BAEMIN_EVENT_TYPE.MESSAGE, msg = "Baemin Shop Check Start Timer " });

            // 서비스 구동 시 처리 사항들 
            StartService();
        }
        /// <summary>
        /// Creates a new timer on every call and does not start it. Removing the handler before
        /// adding it keeps exactly one subscription on this instance. The interval is 5000 ms and
        /// AutoReset keeps its default of true, so once started the timer fires again and again.
        /// </summary>
        private void InitServiceTimer()
        {
            // Baemin Shop App Check Timer ~!
            timerBaeminShopApp = new System.Timers.Timer();
            timerBaeminShopApp.Elapsed -= TimerStartService_Tick;
            timerBaeminShopApp.Elapsed += TimerStartService_Tick;
            timerBaeminShopApp.Interval = 5000; //*5초 주기로 살아있는지 체크
        }
        private void BaeminShopAppServiceTimerStart()
        {
            BaeminEvent?.Invoke(this, new BaeminEventArgs { event_type = BAEMIN_EVENT_TYPE.MESSAGE, msg = "Baemin Shop Check ReStart Timer " });

            // The null check turns this into a no-op if initService has not created the timer yet.
            if (timerBaeminShopApp != null)
                timerBaeminShopApp.Start();
        }
        private void BaeminShopAppServiceTimerStop()
        {
            // The null check here works the same way; the stop notice is raised only when a timer
            // exists.
            if (timerBaeminShopApp != null)
            {
                timerBaeminShopApp.Stop();
                BaeminEvent?.Invoke(this, new BaeminEventArgs { event_type = BAEMIN_EVENT_TYPE.MESSAGE, msg = "Baemin Shop Check Stop Timer " });
            }
        }
        /// <summary>
        /// Registers the three callbacks in order and stops at the first failure, so a later
        /// failure leaves the earlier registrations in place. Returns 0 on success, -2, -3 or -4
        /// for the registration that failed, and -1 if an exception is thrown.
        /// </summary>
        private int StartBaeminShopCallback()
        {
            try // 20210220 -> 해당 처리로 배민 App에서 주문이 들어온 상태에서 가맹점 상에서 다시 오더 접수 처리하는 부분 했을 때 배민 App 프로그램 튕길 수 있으니 처리해주는 방향으로 해주는 방향으로 예외처리 
            {
                // 배민 App 연동 관련 콜백 함수 등록 3개 
                if (!RegisterNewDeliveryFunction(s_newDeliveryFunc))
                {
                    BaeminEvent?.Invoke(this, new BaeminEventArgs { event_type = BAEMIN_EVENT_TYPE.MESSAGE, msg = "Error RegisterNewDeliveryFunction" });
                    return -2;
                }

                if (!RegisterStatusChangedFunction(s_statusChangedProc))
                {
                    BaeminEvent?.Invoke(this, new BaeminEventArgs { event_type = BAEMIN_EVENT_TYPE.MESSAGE, msg = "Error RegisterStatusChangedFunction " });
                    return -3;
                }

                if (!RegisterDisconnectedFunction(s_disconnectedProc))
                {
                    BaeminEvent?.Invoke(this, new BaeminEventArgs { event_type = BAEMIN_EVENT_TYPE.MESSAGE, msg = "Error RegisterDisconnectedFunction " });
                    return -4;
                }
            }
            catch(Exception ex)
            {
                BaeminEvent?.Invoke(this, new BaeminEventArgs { event_type = BAEMIN_EVENT_TYPE.MESSAGE, msg = ex.ToString() });
                return -1;
            }

            return 0;
        }
        /// <summary>
        /// Must run before the callbacks or the timer are used. It returns -5 and changes nothing
        /// when BAEMIN_KEY is empty. Otherwise it replaces todayOrder with an empty dictionary, so
        /// earlier order numbers stop counting as duplicates, and it creates the timer without
        /// starting it or registering any callbacks.
        /// </summary>
        public int initService()
        {
            if (BAEMIN_KEY.Length <= 0)
                return -5;

            todayOrder = new Dictionary<string, BaeminOrderInfo>();

            InitServiceTimer();

            return 0;
        }
    }
}
