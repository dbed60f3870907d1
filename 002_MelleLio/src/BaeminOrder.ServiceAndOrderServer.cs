/*
 * Connects to an external order program and forwards its orders to an HTTP order server.
 * StartService checks that the program is running, installs three callback delegates, starts the
 * callback channel and initializes the service with a key. FinishService tears the session down,
 * and StartService calls it on each failure before restarting the service timer. The helper region
 * turns an order into server requests: GetAddress resolves free text into ADDRESS_INFO candidates,
 * GetMoney and the two area queries price a destination, GetDestAlias looks up a per-shop
 * destination key, and InsertOrder or InsertOrder_POI_INFO registers the order. Each HTTP call
 * sends its payload URL-encoded in a Data query parameter to sServerURL and parses a JSON
 * RECV_TYPE reply whose text is split on character code 25 into records and on code 24 into
 * fields; failures inside these calls are caught and reported through BaeminEvent rather than
 * thrown.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Web;
using System.IO;
using MelleLio.slots;
using MelleLio.ANewFoodShop;


using System.Net;
using Newtonsoft.Json;
using System.Text;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data.Odbc;

namespace MelleLio
{
    public partial class BaeminOrder : IDisposable
    {
        /// <summary>
        /// Returns 0 once the program is found, the callbacks are registered and InitializeService
        /// succeeds; otherwise it returns the first non-zero code. A missing program yields -99 and
        /// leaves the timer stopped. A failing StartBaeminShopCallback or InitializeService calls
        /// FinishService and then BaeminShopAppServiceTimerStart before returning that code.
        /// </summary>
        public int StartService()
        {
            // Stopped at the top so the timer is off during the start attempt; only the two
            // failure paths below turn it back on, and success leaves it stopped.
            BaeminShopAppServiceTimerStop();
            // A new logger is created on every call, rooted at BM_Org under the process's current
            // working directory, which need not be the executable's folder.
            LogManager logManager = new LogManager(System.IO.Path.Combine(Directory.GetCurrentDirectory(), "BM_Org"), LOG_TYPE.MONTHLY, "BM_Startup", "");

            // 바민 실행 여부 확인 
            if (IsBaeminRunning())
            {
                logManager.writeLine("Baemin PC Program Running");

                BaeminEvent?.Invoke(this, new BaeminEventArgs() { event_type = BAEMIN_EVENT_TYPE.MESSAGE, msg = "register callback" });


                // 콜백 함수 설정
                s_newDeliveryFunc = new TOnNewDeliveryFunc(MyOnNewDeliveryFunc);
                // Each handler is wrapped in a delegate held by a field rather than a local, so
                // the delegate objects stay reachable for as long as this instance does, not just
                // during this call.
                s_statusChangedProc = new TOnStatusChangedProc(MyOnStatusChangedProc);
                s_disconnectedProc = new TOnDisconnectedProc(MyOnDisconnectedProc);


                // AtoA 콜백을 시작
                int nResult = StartBaeminShopCallback();
                // Any non-zero result from starting the callbacks aborts the start: the session is
                // finished, the timer is restarted and the same code is returned unchanged.
                if (nResult != 0)
                {
                    logManager.writeLine("StartBaeminShopCallback Failed... Result : " + nResult.ToString());
                    // FinishService stops the timer itself, so the restart must come after it;
                    // swapping these two calls would leave the timer stopped.
                    FinishService();
                    BaeminShopAppServiceTimerStart();
                    return nResult;
                }
                logManager.writeLine("StartBaeminShopCallback Success"); ;

                BaeminEvent?.Invoke(this, new BaeminEventArgs() { event_type = BAEMIN_EVENT_TYPE.MESSAGE, msg = "register callback success" });

                BaeminEvent?.Invoke(this, new BaeminEventArgs() { event_type = BAEMIN_EVENT_TYPE.MESSAGE, msg = "App to App try Initialize ... " });

                // 서버 초기화
                nResult = InitializeService(BAEMIN_KEY);
                // Only -99 and 401/404 get a specific text sent through SendMessageToMain; every
                // other non-zero code is only logged and raised as an event before the same
                // teardown as above.
                if (nResult != 0)
                {
                    if (nResult == -99)
                    {
                        SendMessageToMain("BAEMIN NOT RUNNING");
                    }
                    else if (nResult == 401 || nResult == 404) // key error 
                    {
                        SendMessageToMain("BAEMIN AUTH FAIL");
                    }

                    logManager.writeLine("InitializeService Failed... Result : " + nResult.ToString());

                    BaeminEvent?.Invoke(this, new BaeminEventArgs() { event_type = BAEMIN_EVENT_TYPE.MESSAGE, msg = "App to App Initialize Fail " + nResult.ToString() });

                    FinishService();
                    BaeminShopAppServiceTimerStart();
                    return nResult;
                }
                logManager.writeLine("InitializeService Success");

                BaeminEvent?.Invoke(this, new BaeminEventArgs() { event_type = BAEMIN_EVENT_TYPE.MESSAGE, msg = "App to App Initialize Ok " });

                // Sent only after both the callback start and InitializeService returned 0.
                SendMessageToMain("Baemin Connect");
                return 0;
            }
            else
            {
                logManager.writeLine("Baemin PC Program Not Running...");

                // The not-running notice goes over a mailslot instead of SendMessageToMain; if
                // CreateHandle fails the text is dropped without an error, and the using block
                // releases the client either way.
                using (MailslotClient client = new MailslotClient())
                {
                    if (client.CreateHandle(Mailslot.MAILSLOT_SERVER_NAME_FOODSHOP))
                        client.SendMessage("BAEMIN NOT RUNNING");
                }

                BaeminEvent?.Invoke(this, new BaeminEventArgs() { event_type = BAEMIN_EVENT_TYPE.MESSAGE, msg = "Baemin is not running" });
                // This is the same -99 that InitializeService can return, which the code above
                // also maps to the not-running text, so callers can treat both cases alike.
                return -99; // UNKNOWN
            }
        }

        /// <summary>
        /// Stops the timer, calls FinalizeService and returns 0 whatever FinalizeService returns; a
        /// non-zero result there is only raised as a BaeminEvent message. StartService's failure
        /// paths also reach this, so FinalizeService runs even when initialization did not
        /// complete.
        /// </summary>
        public int FinishService()
        {
            // Because StartService calls this on failure, "In FinishService" is also sent after a
            // failed start, following any specific error text.
            SendMessageToMain("In FinishService");
            BaeminShopAppServiceTimerStop();

            int nResult = 0;

            BaeminEvent?.Invoke(this, new BaeminEventArgs() { event_type = BAEMIN_EVENT_TYPE.MESSAGE, msg = "App to App finish.... " });

            nResult = FinalizeService();
            if (nResult != 0)
            {
                BaeminEvent?.Invoke(this, new BaeminEventArgs() { event_type = BAEMIN_EVENT_TYPE.MESSAGE, msg = "App to App finish fail " });
            }
            return 0;
        }

        /// <summary>
        /// Passes the order number unchanged to SetDeliveryCompleted; todayOrder is neither checked
        /// nor updated here.
        /// </summary>
        public void SetComplete(string order_no)
        {
            SetDeliveryCompleted(order_no);
        }

        /// <summary>
        /// Lists the AOrderNo of each todayOrder value in dictionary enumeration order; the keys
        /// are not used. A null todayOrder is replaced by an empty dictionary as a side effect, so
        /// the result is an empty list rather than an exception.
        /// </summary>
        public List<string> ShowCurrentOrderList()
        {
            List<string> currentOrderList = new List<string>();
            if (todayOrder == null)
                todayOrder = new Dictionary<string, BaeminOrderInfo>();


            foreach (KeyValuePair<string, BaeminOrderInfo> item in todayOrder)
            {
                currentOrderList.Add(item.Value.AOrderNo);
            }

            return currentOrderList;
        }


        #region Process Function
        /// <summary>
        /// Resolves free text into candidate addresses with request type 409. Returns true with a
        /// list, possibly empty, whenever a non-empty reply is parsed. Returns false with
        /// address_list null on an empty reply. Returns false on any exception, and address_list
        /// may then already hold the records parsed before the failure.
        /// </summary>
        bool GetAddress(string address, out List<ADDRESS_INFO> address_list)
        {
            address_list = null;

            StringBuilder sRequest = new StringBuilder();
            // The payload is a leading code-24 separator, the address, a separator, the flag Y and
            // a trailing separator, in that order.
            sRequest.AppendFormat(string.Format("{0}", (char)24));
            sRequest.Append(string.Format("{0}{1}", address, (char)24));
            sRequest.AppendFormat(string.Format("{0}{1}", "Y", (char)24));

            // WebRequest defaults to GET, so the whole payload travels URL-encoded in the query
            // string; the process's default credentials are attached in case the server asks for
            // authentication.
            WebRequest request = WebRequest.Create(sServerURL + "/GetAreaList?Type=409&Data=" + HttpUtility.UrlEncode(sRequest.ToString()));
            request.Credentials = CredentialCache.DefaultCredentials;

            try
            {
                using (WebResponse t_response = request.GetResponse())
                {
                    using (Stream t_stream = t_response.GetResponseStream())
                    {
                        using (StreamReader sreader = new StreamReader(t_stream))
                        {
                            string result = sreader.ReadToEnd();
                            // An empty body falls through to return false with address_list still
                            // null.
                            if (result.Length > 0)
                            {
                                RECV_TYPE resultdata = JsonConvert.DeserializeObject<RECV_TYPE>(result);
                                // A reply whose Data is null throws here and ends in the catch
                                // with false.
                                string[] ResultString_Array = resultdata.Data.Split((char)25);

                                // Split always returns at least one element, so this test always
                                // passes; a Data without any code-25 separator yields true with an
                                // empty list.
                                if (ResultString_Array.Length > 0)
                                {
                                    address_list = new List<ADDRESS_INFO>();
                                    // The last piece after the final code-25 separator is skipped,
                                    // so a record is parsed only when a separator follows it. For
                                    // example, two records each followed by the separator split
                                    // into three pieces, and the loop parses the first two.
                                    for (int i = 0; i < ResultString_Array.Length - 1; i++)
                                    {
                                        // Each record needs at least 11 code-24 fields, in the
                                        // order assigned below; a shorter record throws inside the
                                        // try and the whole call returns false.
                                        string[] ResultString_Set = ResultString_Array[i].Split((char)24);

                                        ADDRESS_INFO addrinfo = new ADDRESS_INFO();

                                        addrinfo.lat = ResultString_Set[0];
                                        addrinfo.lon = ResultString_Set[1];
                                        addrinfo.sido = ResultString_Set[2];
                                        addrinfo.sigungu = ResultString_Set[3];
                                        addrinfo.bumd = ResultString_Set[4];
                                        addrinfo.road = ResultString_Set[5];
                                        addrinfo.humd = ResultString_Set[6];
                                        addrinfo.umd_detail = ResultString_Set[7];
                                        addrinfo.road_detail = ResultString_Set[8];
                                        addrinfo.w_lon = ResultString_Set[9];
                                        addrinfo.w_lat = ResultString_Set[10];

                                        address_list.Add(addrinfo);
                                    }

                                    BaeminEvent?.Invoke(this, new BaeminEventArgs() { event_type = BAEMIN_EVENT_TYPE.MESSAGE, msg = "주소 검색 완료" });
                                    return true;
                                }

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception detail is discarded; the event carries only the searched address.
                BaeminEvent?.Invoke(this, new BaeminEventArgs() { event_type = BAEMIN_EVENT_TYPE.MESSAGE, msg = "주소 검색 실패 : " + address });
                return false;
            }
            return false;
        }

        /// <summary>
        /// Asks the server, with request type 1003, for the delivery charge and distance between
        /// the shop and addrInfo. Returns a MONEY_RESULT built from the first record of the reply,
        /// or null on an empty reply or on any exception inside the try.
        /// </summary>
        MONEY_RESULT GetMoney(ADDRESS_INFO addrInfo)
        {
            StringBuilder sRequest = new StringBuilder();
            // The empty leading field opens every payload in this class that is built with
            // AppendData.
            sRequest.Append(AppendData(""));
            sRequest.Append(AppendData(this.cccode));
            sRequest.Append(AppendData(this.shop_cd));
            sRequest.Append(AppendData(this.shop_lon));
            sRequest.Append(AppendData(this.shop_lat));
            sRequest.Append(AppendData(addrInfo.lon));
            sRequest.Append(AppendData(addrInfo.lat));
            sRequest.Append(AppendData(shop_dist_calc_type));
            sRequest.Append(AppendData(addrInfo.sido));
            sRequest.Append(AppendData(addrInfo.sigungu));
            // When bumd and umd_detail are both non-empty the bumd-based set is used (humd here,
            // umd_detail three fields later), otherwise road and road_detail. These are evaluated
            // before the try, so a null bumd or umd_detail throws to the caller instead of
            // returning null.
            sRequest.Append(AppendData(addrInfo.bumd.Length > 0 && addrInfo.umd_detail.Length > 0 ? addrInfo.humd : addrInfo.road));
            sRequest.Append(AppendData("ADDR"));
            sRequest.Append(AppendData(addrInfo.humd));
            sRequest.Append(AppendData(addrInfo.bumd.Length > 0 && addrInfo.umd_detail.Length > 0 ? addrInfo.umd_detail : addrInfo.road_detail));
            sRequest.Append(AppendData(shop_cost_rate.ToString()));
            sRequest.Append(AppendData(this.shop_rounding_type));

            // Request type 1003 goes to SetPacket rather than GetAreaList; the shop fields come
            // from this instance's state, not from addrInfo.
            WebRequest request = WebRequest.Create(sServerURL + "/SetPacket?Type=1003&Data=" + HttpUtility.UrlEncode(sRequest.ToString()));
            request.Credentials = CredentialCache.DefaultCredentials;

            try
            {
                using (WebResponse t_response = request.GetResponse())
                {
                    using (Stream t_stream = t_response.GetResponseStream())
                    {
                        using (StreamReader sreader = new StreamReader(t_stream))
                        {
                            string result = sreader.ReadToEnd();
                            if (result.Length > 0)
                            {
                                RECV_TYPE resultdata = JsonConvert.DeserializeObject<RECV_TYPE>(result);
                                string[] ResultString_Array = resultdata.Data.Split((char)25);
                                if (ResultString_Array.Length > 0)
                                {
                                    // Only the first record is read, because the loop returns on
                                    // its first pass. An empty Data still yields one empty piece,
                                    // whose missing field 1 throws and ends in the catch with a
                                    // null result.
                                    for (int i = 0; i < ResultString_Array.Length; i++)
                                    {
                                        string[] ResultString_Set = ResultString_Array[i].Split((char)24);

                                        BaeminEvent?.Invoke(this, new BaeminEventArgs() { event_type = BAEMIN_EVENT_TYPE.MESSAGE, msg = "calc money complete " });
                                        MONEY_RESULT mr = new MONEY_RESULT();
                                        // Field 1 becomes the charge and field 2 the distance,
                                        // both kept as strings; field 0 is not checked.
                                        mr.money = ResultString_Set[1];
                                        mr.distance = ResultString_Set[2];
                                        return mr;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                BaeminEvent?.Invoke(this, new BaeminEventArgs() { msg = "calc money fail" + ex.ToString() });
            }
            return null;
        }

        /// <summary>
        /// Returns false only when shop_delivery_distance is positive and the estimate from
        /// GetDistanceDirect exceeds it. A limit of zero or less turns the check off, and because
        /// GetDistanceDirect returns 0 when any coordinate is 0, a missing coordinate always
        /// passes.
        /// </summary>
        bool GetAbleDeliveryDistance(int targetLon, int targetLat)
        {
            if (shop_delivery_distance > 0)
            {
                if (GetDistanceDirect(Convert.ToInt32(shop_lon), Convert.ToInt32(shop_lat), targetLon, targetLat) > shop_delivery_distance)
                {
                    return false;
                }
            }
            return true;
        }



        // 경기, 인천(서인천) 사용자 주소의 경우 시도 명칭을 다우 주소로 변경하는 작업
        // Web API단에서 처리하기에는 사용하고 있는 업체가 너무 많음
        void ConvertSiDoGunGuToDawulType(ref string sAddr)
        {
            // Replace rewrites every occurrence of the short form, but because of the else a
            // string holding both short forms gets only the first rewrite. Already expanded names
            // are left as they are, since the short form followed by a space does not occur inside
            // them.
            if (sAddr.Contains("경기 "))
            {
                sAddr = sAddr.Replace("경기 ", "경기도 ");
            }
            else if (sAddr.Contains("인천 "))
            {
                sAddr = sAddr.Replace("인천 ", "인천광역시 ");
            }
        }

        /// <summary>
        /// Looks up a destination key for this shop from the two original address strings with
        /// request type 900. A request is made only when m_sMCode is "456". Any other code, an
        /// empty reply, a reply with other than exactly one record, or any exception returns an
        /// empty string, which InsertOrder treats as having no key.
        /// </summary>
        string GetDestAlias(ADDRESS_INFO addrInfo)
        {
            if (m_sMCode != "456")
                return "";
            
            string AOrgAddr = "";
            string AOrgAddrNew = "";

            // Null and empty original addresses are both turned into an empty string, so
            // ConvertSiDoGunGuToDawulType never calls Contains on null.
            if (addrInfo.org_address == null || addrInfo.org_address.Length < 1)
                AOrgAddr = "";
            else
                AOrgAddr = addrInfo.org_address;
            if (addrInfo.org_address_new == null || addrInfo.org_address_new.Length < 1)
                AOrgAddrNew = "";
            else
                AOrgAddrNew = addrInfo.org_address_new;

            ConvertSiDoGunGuToDawulType(ref AOrgAddr);
            ConvertSiDoGunGuToDawulType(ref AOrgAddrNew);

            StringBuilder sRequest = new StringBuilder();
            sRequest.Append(AppendData(""));
            sRequest.Append(AppendData(this.cccode));
            sRequest.Append(AppendData(this.shop_cd));
            sRequest.Append(AppendData(AOrgAddr));
            sRequest.Append(AppendData(AOrgAddrNew));

            WebRequest request = WebRequest.Create(sServerURL + "/GetAreaList?TYPE=900&DATA=" + HttpUtility.UrlEncode(sRequest.ToString()));
            request.Credentials = CredentialCache.DefaultCredentials;

            try
            {
                using (WebResponse t_response = request.GetResponse())
                {
                    using (Stream t_stream = t_response.GetResponseStream())
                    {
                        using (StreamReader sreader = new StreamReader(t_stream))
                        {
                            string result = sreader.ReadToEnd();
                            if (result.Length > 0)
                            {
                                RECV_TYPE resultdata = JsonConvert.DeserializeObject<RECV_TYPE>(result);
                                string[] ResultString_Array = resultdata.Data.Split((char)25);

                                // Exactly one record followed by its code-25 separator splits into
                                // two pieces; zero records or several records both fall through to
                                // the empty result.
                                if (ResultString_Array.Length - 1 == 1)
                                {
                                    string[] ResultString_Set = ResultString_Array[0].Split((char)24);

                                    return ResultString_Set[0].ToString();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                return "";
            }

            return "";
        }

        /// <summary>
        /// Registers the order with request type 242 and returns true only when the reply confirms
        /// registration. It changes addrInfo: a null building_name becomes empty, and
        /// buildingDetail is cleared when GetCallCenterInfo_func returns false for cccode, after
        /// its value has been saved for the memo line.
        /// </summary>
        bool InsertOrder(ADDRESS_INFO addrInfo, BaeminOrderInfo bmi)
        {
            bool bIsPoiRegxAddress = false;
            // Evaluated once per order; the result only decides whether buildingDetail is blanked.
            bool bIsCallCenter = MelleLio.ANewFoodShop.IISFoodShopAPI.GetCallCenterInfo_func(this.cccode);

            // Saved before the clear below so the memo line keeps the detail; later fields that
            // read addrInfo.buildingDetail directly get the blank value.
            string FinORederMent = addrInfo.buildingDetail;
            if (bIsCallCenter == false)
            {
                addrInfo.buildingDetail = "";
            }

            // Called after buildingDetail may have been cleared, but it reads only the two org
            // address fields, so the clear does not change its result.
            string strAlias = GetDestAlias(addrInfo);


            // Set to empty here so the Length check in the non-R branch below never meets null.
            if (addrInfo.building_name == null)
                addrInfo.building_name = "";

            // Fields are added by AppendData one value at a time in a fixed order, so position
            // alone identifies each one; adding, removing or reordering a call shifts every later
            // field. InsertOrder_POI_INFO sends the same 38 positions with the same request type.
            StringBuilder sRequest = new StringBuilder();
            sRequest.Append(AppendData(""));
            sRequest.Append(AppendData(cccode));
            sRequest.Append(AppendData(shop_cd));
            sRequest.Append(AppendData(addrInfo.contacts));
            sRequest.Append(AppendData(addrInfo.sido));
            sRequest.Append(AppendData(addrInfo.sigungu));

            // Extracts the part of AAddress after its first numeric token. Tokens come from
            // splitting on single spaces. The first token that parses and is not the last sets
            // strAddr to all later tokens, each followed by a space, and the loop stops. For
            // example, A B 12-3 C D gives "C D " and A B C gives an empty string. This runs
            // outside any try, so a null AAddress throws to the caller.
            string[] akAddr = bmi.AAddress.Split(' ');
            string strAddr = string.Empty;

            if (akAddr.Length > 0)
            {
                for (int nIdx = 0; nIdx < akAddr.Length; nIdx++)
                {
                    try
                    {
                        // Hyphens are removed before parsing. Convert.ToInt32 throws on non-digits
                        // and on values beyond Int32, and the catch treats both as not numeric;
                        // the parsed value itself is never used.
                        var nChk = Convert.ToInt32(akAddr[nIdx].Replace("-", ""));
                        if (nIdx != akAddr.Length - 1)
                        {
                            for (int nRdx = nIdx + 1; nRdx < akAddr.Length; nRdx++)
                            {
                                strAddr += akAddr[nRdx] + " ";
                            }
                            break;
                        }
                        // Reached only when the numeric token is the last one, so strAddr becomes
                        // that token with its hyphens kept: A B 12-3 gives "12-3".
                        strAddr = akAddr[nIdx];
                    }
                    catch
                    {
                        strAddr = string.Empty;
                    }
                }
            }

            // Chooses the two destination fields. With user_addr_type R the road pair is used when
            // road and road_detail are both present, otherwise bumd with umd_detail plus
            // buildingDetail. With any other type the bumd pair is used when bumd and umd_detail
            // are present, otherwise the road pair. In every branch a non-empty strAlias replaces
            // the pair with the alias and an empty field, and so does a non-empty building_name
            // when m_sMCode is 456. Either replacement sets bIsPoiRegxAddress.
            if (this.user_addr_type.Equals("R"))    //사용자 도로명 주소
            {
                if (!string.IsNullOrEmpty(addrInfo.road) && !string.IsNullOrEmpty(addrInfo.road_detail))
                {
                    // 주문 도착지 개별화 가능한 사용자는 키값을 대입하고 진행한다.
                    if (!string.IsNullOrEmpty(strAlias))
                    {
                        bIsPoiRegxAddress = true;

                        // 신모드 고유 키값을 대입한다.
                        sRequest.Append(AppendData(strAlias));
                        sRequest.Append(AppendData(""));
                    }
                    else if (m_sMCode == "456")
                    {
                        if (!string.IsNullOrEmpty(addrInfo.building_name))
                        {
                            bIsPoiRegxAddress = true;

                            sRequest.Append(AppendData(addrInfo.building_name));
                            sRequest.Append(AppendData(""));
                        }
                        else
                        {
                            sRequest.Append(AppendData(addrInfo.road));
                            sRequest.Append(AppendData(addrInfo.road_detail));
                        }
                    }
                    else
                    {
                        sRequest.Append(AppendData(addrInfo.road));
                        sRequest.Append(AppendData(addrInfo.road_detail));
                        
                    }
                }
                else
                {
                    // 주문 도착지 개별화 가능한 사용자는 키값을 대입하고 진행한다.
                    if (!string.IsNullOrEmpty(strAlias))
                    {
                        bIsPoiRegxAddress = true;

                        // 신모드 고유 키값을 대입한다.
                        sRequest.Append(AppendData(strAlias));
                        sRequest.Append(AppendData(""));
                    }
                    else if (m_sMCode == "456")
                    {
                        if (!string.IsNullOrEmpty(addrInfo.building_name))
                        {
                            bIsPoiRegxAddress = true;

                            sRequest.Append(AppendData(addrInfo.building_name));
                            sRequest.Append(AppendData(""));
                        }
                        else
                        {
                            sRequest.Append(AppendData(addrInfo.bumd));
                            // buildingDetail here is the possibly cleared value, so for a shop
                            // that is not a call center this field ends with a trailing space.
                            sRequest.Append(AppendData(addrInfo.umd_detail + " " + addrInfo.buildingDetail));
                        }
                    }
                    else
                    {
                        sRequest.Append(AppendData(addrInfo.bumd));
                        sRequest.Append(AppendData(addrInfo.umd_detail + " " + addrInfo.buildingDetail));
                    }
                }
            }
            else    // 사용자 지번 주소
            {
                if (!string.IsNullOrEmpty(addrInfo.bumd) && !string.IsNullOrEmpty(addrInfo.umd_detail))
                {
                    // 다울 POI 테이블에 등록된 상세 주소 정보로 넘김
                    // 주문 도착지 개별화 가능한 사용자는 키값을 대입하고 진행한다.
                    if (!string.IsNullOrEmpty(strAlias))
                    {
                        bIsPoiRegxAddress = true;

                        // 신모드 고유 키값을 대입한다.
                        sRequest.Append(AppendData(strAlias));
                        sRequest.Append(AppendData(""));
                    }
                    else if (m_sMCode == "456")
                    {
                        // building_name was set to a non-null value above, so Length is safe to
                        // read here without a null check.
                        if (addrInfo.building_name.Length > 0)
                        {
                            bIsPoiRegxAddress = true;

                            sRequest.Append(AppendData(addrInfo.building_name));
                            sRequest.Append(AppendData(""));
                        }
                        else
                        {
                            sRequest.Append(AppendData(addrInfo.bumd));
                            sRequest.Append(AppendData(addrInfo.umd_detail + " " + addrInfo.buildingDetail));
                        }
                    }
                    else
                    {
                        sRequest.Append(AppendData(addrInfo.bumd));
                        sRequest.Append(AppendData(addrInfo.umd_detail + " " + addrInfo.buildingDetail));
                    }
                }
                else
                {
                    // 주문 도착지 개별화 가능한 사용자는 키값을 대입하고 진행한다.
                    if (!string.IsNullOrEmpty(strAlias))
                    {
                        bIsPoiRegxAddress = true;

                        // 신모드 고유 키값을 대입한다.
                        sRequest.Append(AppendData(strAlias));
                        sRequest.Append(AppendData(""));
                    }
                    else if (m_sMCode == "456")
                    {
                        if (!string.IsNullOrEmpty(addrInfo.building_name))
                        {
                            bIsPoiRegxAddress = true;

                            sRequest.Append(AppendData(addrInfo.building_name));
                            sRequest.Append(AppendData(""));
                        }
                        else
                        {
                            sRequest.Append(AppendData(addrInfo.road));
                            sRequest.Append(AppendData(addrInfo.road_detail));
                        }
                    }
                    else
                    {
                        sRequest.Append(AppendData(addrInfo.road));
                        sRequest.Append(AppendData(addrInfo.road_detail));
                    }
                }
            }

            // The memo line gets a different prefix when an alias or building name stood in for
            // the address. It always uses the saved FinORederMent rather than the possibly cleared
            // buildingDetail.
            if (bIsPoiRegxAddress == true)
            {
                // 키값으로 조회한 정보 입력 
                sRequest.Append(AppendData("[배민APP#] " + strAddr + " " + FinORederMent));
            }
            else
            {
                sRequest.Append(AppendData("[배민APP] " + strAddr + " " + FinORederMent));
            }

            // A null AMemo is sent as an empty string.
            sRequest.Append(AppendData(bmi.AMemo == null ? "" : bmi.AMemo));

            sRequest.Append(AppendData("10"));  // INSERT_GB
            sRequest.Append(AppendData((addrInfo.delivery_money + addrInfo.delivery_extra_money).ToString()));     // STAR
            sRequest.Append(AppendData(addrInfo.lon));          // XPOS (배민 주문 X 좌표 : WGS -> 120.xxxxxxx)
            sRequest.Append(AppendData(addrInfo.lat));          // YPOS (배민 주문 Y 좌표 : WGS -> 42.xxxxxxx)
            sRequest.Append(AppendData(addrInfo.food_money));

            sRequest.Append(AppendData(addrInfo.pay_type));     // 주문 시 선결제 / 현장 결제 분기처리

            sRequest.Append(AppendData("N"));                   // RIDER_SELECT_YN

            sRequest.Append(AppendData(addrInfo.distance));
            sRequest.Append(AppendData(""));                    // MOBILE
            sRequest.Append(AppendData("1"));                   // VEHICLE_TYPE (1:차량)
            sRequest.Append(AppendData("N"));                   // CALL_DELETE_YN
            sRequest.Append(AppendData(""));                    // DRIVE_PERFULSE_TYPE (차량 인 경우 빈값)
            sRequest.Append(AppendData("3"));                   // RIDER_DECISION_BASIC (3 : 선착순)


            

            
            // Sends the other address form from the one chosen for the destination pair. When the
            // road pair was chosen it sends flags 2 and 3 with the bumd pair, and when the bumd
            // pair was chosen it sends flags 1 and 1 with the road pair. The branch tests repeat
            // those of the block above, so changing the tests in one block without the other
            // breaks that pairing.
            if (this.user_addr_type.Equals("R"))
            {
                if (!string.IsNullOrEmpty(addrInfo.road) && !string.IsNullOrEmpty(addrInfo.road_detail))
                {
                    sRequest.Append(AppendData("2"));                   // 주소 도로명 설정
                    sRequest.Append(AppendData("3"));                   // STR_DISTRICT 사용처리 (2.0 상점 DB 오류)

                    sRequest.Append(AppendData(addrInfo.bumd));
                    sRequest.Append(AppendData(addrInfo.umd_detail));
                }
                else
                {
                    sRequest.Append(AppendData("1"));                   // 주소 지번 설정
                    sRequest.Append(AppendData("1"));                   // STR_DISTRICT 사용처리 (2.0 상점 DB 오류)

                    sRequest.Append(AppendData(addrInfo.road));
                    sRequest.Append(AppendData(addrInfo.road_detail));
                }
            }
            else
            {
                // 다울 POI 테이블에 등록된 상세 주소 정보로 넘김
                if (!string.IsNullOrEmpty(addrInfo.bumd) && !string.IsNullOrEmpty(addrInfo.umd_detail))
                {
                    sRequest.Append(AppendData("1"));                   // 주소 지번 설정
                    sRequest.Append(AppendData("1"));                   // STR_DISTRICT 사용처리 (2.0 상점 DB 오류)

                    sRequest.Append(AppendData(addrInfo.road));
                    sRequest.Append(AppendData(addrInfo.road_detail));
                }
                else
                {
                    sRequest.Append(AppendData("2"));                   // 주소 도로명 설정
                    sRequest.Append(AppendData("3"));                   // STR_DISTRICT 사용처리 (2.0 상점 DB 오류)

                    sRequest.Append(AppendData(addrInfo.bumd));
                    sRequest.Append(AppendData(addrInfo.umd_detail));

                }
            }

            

            // bumd and humd are sent again here, whichever branch ran above.
            sRequest.Append(AppendData(addrInfo.bumd));
            sRequest.Append(AppendData(addrInfo.humd));         // 상세주소
            
            sRequest.Append(AppendData("N"));

            sRequest.Append(AppendData("BAEMIN_ATA"));
            sRequest.Append(AppendData("BMATA"));


            // Combined cccode_shop_cd identifier; the 25 sent below is a fixed literal, not
            // this.cccode.
            sRequest.Append(AppendData(this.cccode + "_" + this.shop_cd));

            sRequest.Append(AppendData(addrInfo.baemin_order_no));  // 배민주문번호
            // Both original addresses, each followed by the current buildingDetail, joined by " |
            // "; a null original address is concatenated as empty text.
            sRequest.Append(AppendData(addrInfo.org_address + " " + addrInfo.buildingDetail + " | " + addrInfo.org_address_new + " " + addrInfo.buildingDetail));

            sRequest.Append(AppendData("25"));  // cccode
            sRequest.Append(AppendData(this.shop_cd));
            sRequest.Append(AppendData(this.shop_name));




            // Built before the try, so only the request and reply handling below are covered by
            // the catch.
            WebRequest request = WebRequest.Create(sServerURL + "/SetPacket?Type=242&Data=" + HttpUtility.UrlEncode(sRequest.ToString()));
            request.Credentials = CredentialCache.DefaultCredentials;

            try
            {
                using (WebResponse t_response = request.GetResponse())
                {
                    using (Stream t_stream = t_response.GetResponseStream())
                    {
                        using (StreamReader sreader = new StreamReader(t_stream))
                        {
                            string result = sreader.ReadToEnd();
                            // An empty body skips all checks and returns false without raising any
                            // event.
                            if (result.Length > 0)
                            {
                                RECV_TYPE resultdata = JsonConvert.DeserializeObject<RECV_TYPE>(result);
                                string[] ResultMsg_Set = resultdata.Result_Msg.Split((char)24);
                                // Success needs all four checks: reply Type 242, Result_Type 100,
                                // and a Result_Msg whose first two code-24 fields are OK and the
                                // registration text. Anything else reports the second field and
                                // returns false. A Result_Msg with no separator makes that index
                                // throw, and the catch turns that into false as well.
                                if (resultdata.Type == 242 && resultdata.Result_Type == 100 && ResultMsg_Set[0].Equals("OK") && ResultMsg_Set[1].Equals("등록되었습니다"))
                                {
                                    BaeminEvent?.Invoke(this, new BaeminEventArgs() { event_type = BAEMIN_EVENT_TYPE.MESSAGE, msg = "insertOrder OK" });

                                    // Fields 0 and 4 of Data go to
                                    // BaeminLog.SetShopBaeminLogInsert with the shop and order. If
                                    // Data has fewer than five code-24 fields the index throws,
                                    // and the call returns false even though the reply above
                                    // already confirmed registration.
                                    string[] ResultData_Set = resultdata.Data.Split((char)24);

                                    // 바로 요청일때 SHOP_BAEMIN_LOG_HISTORY을 INSERT 하기위해 쿼리문에 추가시킴.
                                    BaeminLog.SetShopBaeminLogInsert(ResultData_Set[0], ResultData_Set[4], this.cccode, this.shop_cd, addrInfo, bmi);

                                    return true;
                                }
                                else
                                {
                                    BaeminEvent?.Invoke(this, new BaeminEventArgs() { event_type = BAEMIN_EVENT_TYPE.MESSAGE, msg = "insertOrder Fail " + ResultMsg_Set[1] });
                                    return false;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                BaeminEvent?.Invoke(this, new BaeminEventArgs() { event_type = BAEMIN_EVENT_TYPE.MESSAGE, msg = "insert Order fail" + ex.ToString() });
            }
            return false;
        }

        /// <summary>
        /// Variant of InsertOrder that always sends dong and umd_detail as the destination pair,
        /// flags 1 and 1 with the road pair, and empty strings where InsertOrder sends bumd and
        /// humd. It does not consult GetCallCenterInfo_func, GetDestAlias or m_sMCode, leaves
        /// building_name alone and sends addrInfo.buildingDetail as it is. The reply checks and
        /// logging match InsertOrder.
        /// </summary>
        bool InsertOrder_POI_INFO(ADDRESS_INFO addrInfo, BaeminOrderInfo bmi)
        {
            StringBuilder sRequest = new StringBuilder();
            sRequest.Append(AppendData(""));
            sRequest.Append(AppendData(cccode));
            sRequest.Append(AppendData(shop_cd));
            sRequest.Append(AppendData(addrInfo.contacts));
            sRequest.Append(AppendData(addrInfo.sido));
            sRequest.Append(AppendData(addrInfo.sigungu));
            // dong and umd_detail fill the two positions where InsertOrder puts its chosen
            // destination pair.
            sRequest.Append(AppendData(addrInfo.dong));

            // Same numeric-token extraction as in InsertOrder: strAddr is the text after the first
            // numeric token, the token itself when it is last, or empty; a null AAddress throws to
            // the caller.
            string[] akAddr = bmi.AAddress.Split(' ');
            string strAddr = string.Empty;

            if (akAddr.Length > 0)
            {
                for (int nIdx = 0; nIdx < akAddr.Length; nIdx++)
                {
                    try
                    {
                        var nChk = Convert.ToInt32(akAddr[nIdx].Replace("-", ""));
                        if (nIdx != akAddr.Length - 1)
                        {
                            for (int nRdx = nIdx + 1; nRdx < akAddr.Length; nRdx++)
                            {
                                strAddr += akAddr[nRdx] + " ";
                            }
                            break;
                        }
                        strAddr = akAddr[nIdx];
                    }
                    catch
                    {
                        strAddr = string.Empty;
                    }
                }
            }

            sRequest.Append(AppendData(addrInfo.umd_detail));
            // A separate memo prefix tells orders sent by this variant apart from the two prefixes
            // InsertOrder uses.
            sRequest.Append(AppendData("[배민APP_POI] " + strAddr + " " + addrInfo.buildingDetail));
            sRequest.Append(AppendData(bmi.AMemo == null ? "" : bmi.AMemo));


            sRequest.Append(AppendData("10"));  // INSERT_GB
            sRequest.Append(AppendData((addrInfo.delivery_money + addrInfo.delivery_extra_money).ToString()));     // STAR
            sRequest.Append(AppendData(addrInfo.lon));          // XPOS (배민 주문 X 좌표 : WGS -> 120.xxxxxxx)
            sRequest.Append(AppendData(addrInfo.lat));          // YPOS (배민 주문 Y 좌표 : WGS -> 42.xxxxxxx)
            sRequest.Append(AppendData(addrInfo.food_money));

            sRequest.Append(AppendData(addrInfo.pay_type));     // 주문 시 선결제 / 현장 결제 분기처리

            sRequest.Append(AppendData("N"));                   // RIDER_SELECT_YN



            sRequest.Append(AppendData(addrInfo.distance));
            sRequest.Append(AppendData(""));                    // MOBILE
            sRequest.Append(AppendData("1"));                   // VEHICLE_TYPE (1:차량)
            sRequest.Append(AppendData("N"));                   // CALL_DELETE_YN
            sRequest.Append(AppendData(""));                    // DRIVE_PERFULSE_TYPE (차량 인 경우 빈값)
            sRequest.Append(AppendData("3"));                   // RIDER_DECISION_BASIC (3 : 선착순)

            sRequest.Append(AppendData("1"));                   // 주소 지번 설정
            sRequest.Append(AppendData("1"));                   // STR_DISTRICT 사용처리 (2.0 상점 DB 오류)

            sRequest.Append(AppendData(addrInfo.road));
            sRequest.Append(AppendData(addrInfo.road_detail));
            // Empty placeholders hold the positions where InsertOrder sends bumd and humd, so
            // later fields stay aligned.
            sRequest.Append(AppendData(""));
            sRequest.Append(AppendData(""));

            sRequest.Append(AppendData("N"));

            sRequest.Append(AppendData("BAEMIN_ATA"));
            sRequest.Append(AppendData("BMATA"));


            sRequest.Append(AppendData(this.cccode + "_" + this.shop_cd));

            sRequest.Append(AppendData(addrInfo.baemin_order_no));  // 배민주문번호
            sRequest.Append(AppendData(addrInfo.org_address + " " + addrInfo.buildingDetail + " | " + addrInfo.org_address_new + " " + addrInfo.buildingDetail));

            sRequest.Append(AppendData("25"));  // cccode
            sRequest.Append(AppendData(this.shop_cd));
            sRequest.Append(AppendData(this.shop_name));




            WebRequest request = WebRequest.Create(sServerURL + "/SetPacket?Type=242&Data=" + HttpUtility.UrlEncode(sRequest.ToString()));
            request.Credentials = CredentialCache.DefaultCredentials;

            try
            {
                using (WebResponse t_response = request.GetResponse())
                {
                    using (Stream t_stream = t_response.GetResponseStream())
                    {
                        using (StreamReader sreader = new StreamReader(t_stream))
                        {
                            string result = sreader.ReadToEnd();
                            if (result.Length > 0)
                            {
                                RECV_TYPE resultdata = JsonConvert.DeserializeObject<RECV_TYPE>(result);
                                string[] ResultMsg_Set = resultdata.Result_Msg.Split((char)24);
                                // Same success test as InsertOrder: Type 242, Result_Type 100,
                                // then OK and the registration text in Result_Msg.
                                if (resultdata.Type == 242 && resultdata.Result_Type == 100 && ResultMsg_Set[0].Equals("OK") && ResultMsg_Set[1].Equals("등록되었습니다"))
                                {
                                    BaeminEvent?.Invoke(this, new BaeminEventArgs() { event_type = BAEMIN_EVENT_TYPE.MESSAGE, msg = "insertOrder OK" });

                                    string[] ResultData_Set = resultdata.Data.Split((char)24);

                                    // 바로 요청일때 SHOP_BAEMIN_LOG_HISTORY을 INSERT 하기위해 쿼리문에 추가시킴.
                                    BaeminLog.SetShopBaeminLogInsert(ResultData_Set[0], ResultData_Set[4], this.cccode, this.shop_cd, addrInfo, bmi);

                                    return true;
                                }
                                else
                                {
                                    BaeminEvent?.Invoke(this, new BaeminEventArgs() { event_type = BAEMIN_EVENT_TYPE.MESSAGE, msg = "insertOrder Fail " + ResultMsg_Set[1] });
                                    return false;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                BaeminEvent?.Invoke(this, new BaeminEventArgs() { event_type = BAEMIN_EVENT_TYPE.MESSAGE, msg = "insert Order fail" + ex.ToString() });
            }
            return false;
        }

        /// <summary>
        /// Rough planar distance between two integer coordinate pairs. The absolute differences are
        /// scaled by 0.245 on the lon axis and 0.3 on the lat axis, combined with Pythagoras and
        /// truncated to int. Example: (1000, 2000) to (1400, 2300) gives 400 × 0.245 = 98 and 300 ×
        /// 0.3 = 90, and sqrt(9604 + 8100) ≈ 133.05 becomes 133.
        /// </summary>
        int GetDistanceDirect(int nSLon, int nSLat, int nDLon, int nDLat)
        {
            double dDistanceX_Per = 0.245;	// Default : 0.245
            double dDistanceY_Per = 0.3;    // Default : 0.3
            float dbLon = 0;
            float dbLat = 0;

            // Any zero coordinate is treated as missing and gives distance 0, which
            // GetAbleDeliveryDistance accepts as in range.
            if (nSLon == 0
                    || nSLat == 0
                    || nDLon == 0
                    || nDLat == 0)
            {
                return 0;
            }

            // Differences are taken in int, and the scaled values are narrowed to float before
            // squaring, so the result carries float precision.
            dbLon = (float)(Math.Abs(nSLon - nDLon) * dDistanceX_Per);
            dbLat = (float)(Math.Abs(nSLat - nDLat) * dDistanceY_Per);

            double d1 = dbLon * dbLon;
            double d2 = dbLat * dbLat;
            int nResult = (int)Math.Sqrt(d1 + d2);

            return nResult;
        }

        /// <summary>
        /// Asks the server, with request type 237, about an area rule at lon/lat for this shop.
        /// Returns 1 with money set to a positive amount, or -1 with money set to "-1". Returns 0
        /// when the amount is empty or zero, on status 99 (raising bmi.error_msg as an event), on
        /// an empty reply, on an exception, or when no record has status 00 or 99. Every 0 result
        /// leaves money untouched.
        /// </summary>
        int GetImposibleOrPosibleeArea(int lon, int lat, ref string money, BaeminOrderInfo bmi)
        {
            StringBuilder sRequest = new StringBuilder();
            sRequest.Append(AppendData(""));
            sRequest.Append(AppendData(this.cccode));
            sRequest.Append(AppendData(this.shop_cd));
            sRequest.Append(AppendData(lon.ToString()));
            sRequest.Append(AppendData(lat.ToString()));

            WebRequest request = WebRequest.Create(sServerURL + "/GetMoney?Type=237&Data=" + HttpUtility.UrlEncode(sRequest.ToString()));
            request.Credentials = CredentialCache.DefaultCredentials;

            try
            {
                using (WebResponse t_response = request.GetResponse())
                {
                    using (Stream t_stream = t_response.GetResponseStream())
                    {
                        using (StreamReader sreader = new StreamReader(t_stream))
                        {
                            string result = sreader.ReadToEnd();
                            if (result.Length > 0)
                            {
                                RECV_TYPE resultdata = JsonConvert.DeserializeObject<RECV_TYPE>(result);
                                string[] ResultString_Array = resultdata.Data.Split((char)25);

                                if (ResultString_Array.Length > 0)
                                {
                                    // Records are read in order, and the first one with status 00
                                    // or 99 decides the result; records with other statuses are
                                    // skipped.
                                    for (int i = 0; i < ResultString_Array.Length; i++)
                                    {
                                        string[] ResultString_Set = ResultString_Array[i].Split((char)24);

                                        if (ResultString_Set[0].Equals("00"))
                                        {
                                            // The positive test runs first: "-1" parses to -1,
                                            // fails it and reaches the next branch. A non-empty,
                                            // non-numeric field 3 throws from Convert.ToInt32 and
                                            // ends in the catch with 0, and so does a record with
                                            // fewer than four fields.
                                            if (ResultString_Set[3].Length > 0 && Convert.ToInt32(ResultString_Set[3]) > 0)
                                            {
                                                money = ResultString_Set[3];
                                                return 1;
                                            }
                                            else if (ResultString_Set[3].Length > 0 && ResultString_Set[3].Equals("-1"))
                                            {
                                                money = ResultString_Set[3];
                                                return -1;
                                            }
                                            else
                                            {
                                                return 0;
                                            }
                                        }
                                        else if (ResultString_Set[0].Equals("99"))
                                        {
                                            BaeminEvent?.Invoke(this, new BaeminEventArgs() { event_type = BAEMIN_EVENT_TYPE.MESSAGE, msg = bmi.error_msg });
                                            return 0;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                BaeminEvent?.Invoke(this, new BaeminEventArgs() { event_type = BAEMIN_EVENT_TYPE.MESSAGE, msg = "insert Order fail" + ex.ToString() });
            }
            return 0;
        }


        /// <summary>
        /// Same request and reply shape as GetImposibleOrPosibleeArea, but with request type 240
        /// and no -1 case. Returns 1 with money set when field 3 of the first status-00 record is a
        /// positive integer, otherwise 0 with money unchanged. Status 99 raises bmi.error_msg, and
        /// parsing errors end in the catch with 0.
        /// </summary>
        int GetExtraAreaMoney(int lon, int lat, ref string money, BaeminOrderInfo bmi)
        {
            StringBuilder sRequest = new StringBuilder();
            sRequest.Append(AppendData(""));
            sRequest.Append(AppendData(this.cccode));
            sRequest.Append(AppendData(this.shop_cd));
            sRequest.Append(AppendData(lon.ToString()));
            sRequest.Append(AppendData(lat.ToString()));

            WebRequest request = WebRequest.Create(sServerURL + "/GetMoney?Type=240&Data=" + HttpUtility.UrlEncode(sRequest.ToString()));
            request.Credentials = CredentialCache.DefaultCredentials;

            try
            {
                using (WebResponse t_response = request.GetResponse())
                {
                    using (Stream t_stream = t_response.GetResponseStream())
                    {
                        using (StreamReader sreader = new StreamReader(t_stream))
                        {
                            string result = sreader.ReadToEnd();
                            if (result.Length > 0)
                            {
                                RECV_TYPE resultdata = JsonConvert.DeserializeObject<RECV_TYPE>(result);
                                string[] ResultString_Array = resultdata.Data.Split((char)25);

                                if (ResultString_Array.Length > 0)
                                {
                                    for (int i = 0; i < ResultString_Array.Length; i++)
                                    {
                                        string[] ResultString_Set = ResultString_Array[i].Split((char)24);

                                        if (ResultString_Set[0].Equals("00"))
                                        {
                                            // Here "-1" and "0" both give 0, unlike the type 237
                                            // query, which reports -1 as its own result.
                                            if (ResultString_Set[3].Length > 0 && Convert.ToInt32(ResultString_Set[3]) > 0)
                                            {
                                                money = ResultString_Set[3];
                                                return 1;
                                            }
                                            else
                                            {
                                                return 0;
                                            }
                                        }
                                        else if (ResultString_Set[0].Equals("99"))
                                        {
                                            BaeminEvent?.Invoke(this, new BaeminEventArgs() { event_type = BAEMIN_EVENT_TYPE.MESSAGE, msg = bmi.error_msg });
                                            return 0;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                BaeminEvent?.Invoke(this, new BaeminEventArgs() { event_type = BAEMIN_EVENT_TYPE.MESSAGE, msg = "insert Order fail" + ex.ToString() });
            }
            return 0;
        }
        #endregion
    }
}
