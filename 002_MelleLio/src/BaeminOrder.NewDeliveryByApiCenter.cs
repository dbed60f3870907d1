/*
 * Handles one new-order callback: it validates the fields, records the order number, and resolves
 * the address through ANewFoodShopAPI. It then checks distance and area rules, prices the
 * delivery, adds the area surcharge from GetExtraAreaMoney, and inserts the order. Rejections
 * after the address search go out as a serialized Mailslot.ERROR_NOTIFY_JSON_TYPE through
 * SendErrorMsg, or through SEND_NOT_FOUND_ADDR for an unknown address. The instance flag
 * m_bUsePOIINFO carries the address search's choice of insert routine through to the end.
 */
using MelleLio.ANewFoodShop;
using MelleLio.slots;
using Newtonsoft.Json;
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;

namespace MelleLio
{
    public partial class BaeminOrder : IDisposable
    {
        #region Method
        #region New Delivery DLL CallBack
        /// <summary>
        /// Returns false when the order is rejected before being recorded (duplicate number,
        /// missing phone, zero amount, no address) or when an unexpected exception is caught.
        /// Returns true once the order is recorded and handling ends at any final step: address not
        /// found, out of range, blocked area, no fee, or a failed insert.
        /// </summary>
        private Boolean MyOnNewDeliveryFunc_New(String AOrderNo, String ARoadNameAddress, String AAddress, String AAddressDetail, String APhoneNo, String ALatitude, String ALongitude, String ATitle, Int32 AQuantity, Int32 AAmount, Int32 APaymentType, String AMemo)
        {
            // The flag is shared by all orders, so it is cleared first; otherwise a POI result
            // from an earlier order would route this one to InsertOrder_POI_INFO.
            m_bUsePOIINFO = false;

            BaeminOrderInfo l_pBaeminOrderInfo = new BaeminOrderInfo();

            l_pBaeminOrderInfo.AOrderDate = DateTime.Now;
            l_pBaeminOrderInfo.AAddress = AAddress;
            l_pBaeminOrderInfo.AAddressDetail = AAddressDetail;
            l_pBaeminOrderInfo.AAmount = AAmount;
            l_pBaeminOrderInfo.ALatitude = ALatitude;
            l_pBaeminOrderInfo.ALongitude = ALongitude;
            l_pBaeminOrderInfo.AOrderNo = AOrderNo;
            l_pBaeminOrderInfo.APaymentType = APaymentType;
            l_pBaeminOrderInfo.APhoneNo = APhoneNo;
            l_pBaeminOrderInfo.AQuantitiy = AQuantity;
            l_pBaeminOrderInfo.ARoadNameAddress = ARoadNameAddress;
            l_pBaeminOrderInfo.ATitle = ATitle;
            l_pBaeminOrderInfo.AMemo = AMemo;

            // Each call opens its own monthly log under BM_Org in the current working directory.
            LogManager l_orgLog = new LogManager(Path.Combine(Directory.GetCurrentDirectory(), "BM_Org"), LOG_TYPE.MONTHLY, "BMOrder_", "");

            l_orgLog.writeLine("■ 배달의민족 연동 DLL로부터 받은 정보 -> 구주소 : " + l_pBaeminOrderInfo.AAddress + ", " + "상세주소 : " + l_pBaeminOrderInfo.AAddressDetail + ", " + "신주소:" + l_pBaeminOrderInfo.ARoadNameAddress + ", " + "음식값: " + l_pBaeminOrderInfo.AAmount + ", " + "위도 : " + l_pBaeminOrderInfo.ALatitude + ", " + "경도: " + l_pBaeminOrderInfo.ALongitude + ", " + "주문번호:" + l_pBaeminOrderInfo.AOrderNo + ", " + "결제타입(*0:바로결제->선결제, 1:카드로 결제 예정->카드, 2: 현금으로 결제 예정->현금) : " + l_pBaeminOrderInfo.APaymentType + ", " + "전화번호:" + l_pBaeminOrderInfo.APhoneNo + ", " + "수량:" + l_pBaeminOrderInfo.AQuantitiy + ", " + "항목:" + l_pBaeminOrderInfo.ATitle+ ", " + "메모(*100자 제한):" + l_pBaeminOrderInfo.AMemo);

            try
            {
                #region 중복되는 주문번호로 왔는지 확인
                // A number already in todayOrder is rejected before any other check, so a repeated
                // callback does nothing beyond logging and a message event.
                if (todayOrder.ContainsKey(l_pBaeminOrderInfo.AOrderNo))
                {
                    l_orgLog.writeLine("＃＃＃ [접수실패] *이유 : 중복되는 주문번호가 들어왔음");

                    BaeminEvent?.Invoke(this, new BaeminEventArgs()
                    {
                        event_type = BAEMIN_EVENT_TYPE.MESSAGE,
                        msg = "[ Baemin New Delivery event ] Same Baemin order number : " + AOrderNo
                    });

                    return false;
                }
                #endregion

                #region 데이터 제대로 넘어왔는지 체크
                // A null phone number throws here, and the outer catch then returns false.
                if (APhoneNo.Length <= 0)
                {
                    l_orgLog.writeLine("＃＃＃ [접수실패] *이유 : 배달의민족 연동 DLL로부터 전화번호가 넘어오지 않음");

                    BaeminEvent?.Invoke(this, new BaeminEventArgs()
                    {
                        event_type = BAEMIN_EVENT_TYPE.MESSAGE,
                        msg = "[ Baemin New Delivery event ] incorrect phone number " + AOrderNo
                    });

                    return false;
                }

                // Only exactly zero is rejected; a negative amount passes.
                if (AAmount == 0)
                {
                    l_orgLog.writeLine("＃＃＃ [접수실패] *이유 : 배달의민족 연동 DLL로부터 음식값이 넘어오지 않음");

                    BaeminEvent?.Invoke(this, new BaeminEventArgs()
                    {
                        event_type = BAEMIN_EVENT_TYPE.MESSAGE,
                        msg = "[ Baemin New Delivery event ] Money received 0 problem : " + AAmount.ToString()
                    });

                    return false;
                }

                // At least one address form is required. The search below uses the lot address
                // when present and otherwise the road-name address.
                if ((String.IsNullOrEmpty(l_pBaeminOrderInfo.AAddress)) && (String.IsNullOrEmpty(l_pBaeminOrderInfo.ARoadNameAddress)))
                {
                    l_orgLog.writeLine("＃＃＃ [접수실패] *이유 : 배달의민족 연동 DLL로부터 주소가 넘어오지 않음");

                    BaeminEvent?.Invoke(this, new BaeminEventArgs()
                    {
                        event_type = BAEMIN_EVENT_TYPE.MESSAGE,
                        msg = "[ Baemin New Delivery event ] Address =  " + l_pBaeminOrderInfo.AAddress + " RoadNameAddress = " + l_pBaeminOrderInfo.ARoadNameAddress
                    });

                    return false;
                }
                #endregion

                // The number is recorded before the address search, so after any later outcome,
                // including rejections and exceptions, a repeated callback for this order counts
                // as a duplicate.
                todayOrder.Add(l_pBaeminOrderInfo.AOrderNo, l_pBaeminOrderInfo);

                #region 주소검색
                BaeminEvent?.Invoke(this, new BaeminEventArgs()
                {
                    event_type = BAEMIN_EVENT_TYPE.MESSAGE,
                    msg = "[ Baemin New Delivery event ] Request parse address "
                });

                l_orgLog.writeLine("[주소 검색]");
                ADDRESS_INFO l_address;

                #region 구주소로 검색(위치로 좌표)
                if (!String.IsNullOrEmpty(l_pBaeminOrderInfo.AAddress))
                {
                    try
                    {
                        AddressInfo l_AddressInfo = ANewFoodShopAPI.GetNewAddress(l_pBaeminOrderInfo.AAddress);

                        // A POI result switches the final insert to InsertOrder_POI_INFO.
                        if (l_AddressInfo.GeoCodingInfo.UseAPI == UseAPI.POI)
                        {
                            this.m_bUsePOIINFO = true;
                        }

                        // An exception from either call falls to the road-name retry below. If
                        // only GetAddress threw, the flag set above stays true.
                        l_address = ANewFoodShopAPI.GetAddress(l_AddressInfo, AAddress, ARoadNameAddress);
                    }
                    catch
                    {
                        #region 도로명으로 검색(도로명 주소)
                        try
                        {
                            AddressInfo l_AddressInfo = ANewFoodShopAPI.GetNewAddress(l_pBaeminOrderInfo.ARoadNameAddress);

                            if (l_AddressInfo.GeoCodingInfo.UseAPI == UseAPI.POI)
                            {
                                this.m_bUsePOIINFO = true;
                            }

                            l_address = ANewFoodShopAPI.GetAddress(l_AddressInfo, AAddress, ARoadNameAddress);
                        }
                        catch (Exception e)
                        {
                            l_orgLog.writeLine("＃＃＃ 주소 검색 실패 (*배달의민족 연동 DLL로부터 받은 정보 -> 구주소 : " + l_pBaeminOrderInfo.AAddress + ", " + "상세주소 : " + l_pBaeminOrderInfo.AAddressDetail + ", " + "신주소 : " + l_pBaeminOrderInfo.ARoadNameAddress + ", " + "음식값 : " + l_pBaeminOrderInfo.AAmount 
                                               + ", " + "위도 : " + l_pBaeminOrderInfo.ALatitude + ", " + "경도 : " + l_pBaeminOrderInfo.ALongitude + ", " + "주문번호 : " + l_pBaeminOrderInfo.AOrderNo + ", " + "결제타입(*0:바로결제->선결제, 1:카드로 결제 예정->카드, 2: 현금으로 결제 예정->현금) : " + l_pBaeminOrderInfo.APaymentType 
                                               + ", " + "전화번호 : " + l_pBaeminOrderInfo.APhoneNo + ", " + "수량 : " + l_pBaeminOrderInfo.AQuantitiy + ", " + "항목 : " + l_pBaeminOrderInfo.ATitle + ", " + "메모 : " + l_pBaeminOrderInfo.AMemo + ", " + "메세지 :" + e.Message +")");
                            // Both searches failed, so the lot address is reported as not found
                            // and true is returned. The order stays in todayOrder without being
                            // inserted.
                            SEND_NOT_FOUND_ADDR(l_pBaeminOrderInfo.AAddress);

                            return true;
                        }
                        #endregion
                    }
                }
                else
                {
                    #region 도로명으로 검색(도로명 주소)
                    try
                    {
                        AddressInfo l_NewAddressInfo = ANewFoodShopAPI.GetNewAddress(l_pBaeminOrderInfo.ARoadNameAddress);

                        if (l_NewAddressInfo.GeoCodingInfo.UseAPI == UseAPI.POI)
                        {
                            this.m_bUsePOIINFO = true;
                        }

                        l_address = ANewFoodShopAPI.GetAddress(l_NewAddressInfo, AAddress, ARoadNameAddress);
                    }
                    catch (Exception e)
                    {
                        l_orgLog.writeLine("＃＃＃ 주소 검색 실패 (*배달의민족 연동 DLL로부터 받은 정보 -> 구주소 : " + l_pBaeminOrderInfo.AAddress + ", " + "상세주소 : " + l_pBaeminOrderInfo.AAddressDetail + ", " + "신주소 : " + l_pBaeminOrderInfo.ARoadNameAddress + ", " + "음식값 : " + l_pBaeminOrderInfo.AAmount
                                           + ", " + "위도 : " + l_pBaeminOrderInfo.ALatitude + ", " + "경도 : " + l_pBaeminOrderInfo.ALongitude + ", " + "주문번호 : " + l_pBaeminOrderInfo.AOrderNo + ", " + "결제타입(*0:바로결제->선결제, 1:카드로 결제 예정->카드, 2: 현금으로 결제 예정->현금) : " + l_pBaeminOrderInfo.APaymentType
                                           + ", " + "전화번호 : " + l_pBaeminOrderInfo.APhoneNo + ", " + "수량 : " + l_pBaeminOrderInfo.AQuantitiy + ", " + "항목 : " + l_pBaeminOrderInfo.ATitle + ", " + "메모 : " + l_pBaeminOrderInfo.AMemo + ", " + "메세지 :" + e.Message + ")");
                        SEND_NOT_FOUND_ADDR(l_pBaeminOrderInfo.ARoadNameAddress);

                        // With no lot address, only the road-name search runs, and its failure
                        // ends the order here in the same way.
                        return true;
                    }
                    #endregion
                }

                #endregion
                #endregion

                #region 주소 검색 성공
                if (l_address != null)
                {
                    l_orgLog.writeLine("＃＃＃ 주소 검색 성공 (시도 : " + l_address.sido + ", 시군구 : " + l_address.sigungu + ", 동 : " + l_address.humd + ", 지번 : " + l_address.umd_detail
                        + ", 도로명 : " + l_address.road + ", 도로번호 : " + l_address.road_detail + " , 위도 : " + l_address.lon + ", 경도 : " + l_address.lat + ", 주문번호 : " + l_pBaeminOrderInfo.AOrderNo + ")");
                }

                // lon and lat are strings. Convert.ToInt32 accepts only integer text, so a value
                // such as "127.5" throws FormatException, and the outer catch turns that into a
                // false return.
                int convert_lon = Convert.ToInt32(l_address.lon);
                int convert_lat = Convert.ToInt32(l_address.lat);
                #endregion

                #region Check Able Delivery Distance
                // The range check against the shop runs before any pricing.
                if (GetAbleDeliveryDistance(convert_lon, convert_lat) == false)
                {
                    l_orgLog.writeLine("＃＃＃ [접수실패] *이유 : 접수 가능 거리 초과");

                    // Null addresses become empty strings before they are copied into the notice.
                    if (l_pBaeminOrderInfo.ARoadNameAddress == null) l_pBaeminOrderInfo.ARoadNameAddress = "";
                    if (l_pBaeminOrderInfo.AAddress == null) l_pBaeminOrderInfo.AAddress = "";

                    Mailslot.ERROR_NOTIFY_JSON_TYPE l_json = new Mailslot.ERROR_NOTIFY_JSON_TYPE { 
                                                                                  OrderNo = l_pBaeminOrderInfo.AOrderNo, RoadNameAddress = l_pBaeminOrderInfo.ARoadNameAddress, Address = l_pBaeminOrderInfo.AAddress, AddressDetail = l_pBaeminOrderInfo .AAddressDetail, PhoneNo = l_pBaeminOrderInfo.APhoneNo,
                                                                                  Message = "해당 배달의민족 주문건은\r\n접수 가능 거리 초과로 접수가 불가능합니다."
                                                                                };

                    // The serialized notice is stored on error_msg and then sent.
                    l_pBaeminOrderInfo.error_msg = JsonConvert.SerializeObject(l_json);

                    SendErrorMsg(l_pBaeminOrderInfo.error_msg ?? "");

                    return true;
                }
                #endregion

                #region Check Imposible Or Posible Area And Get Area Money
                l_orgLog.writeLine("[배송 불가 구역 판단]");
                String area_result_money = "";
                // The area verdict comes back as an Int32; for a priced area, the fixed charge is
                // written into area_result_money as text.
                Int32 area_check_result = GetImposibleOrPosibleeArea(convert_lon, convert_lat, ref area_result_money, l_pBaeminOrderInfo);
                #endregion

                // A blocked area ends the order, a priced area uses its fixed charge, and any
                // other value falls through to distance-based pricing.
                switch ((AREA_CHEK_RESULT_TYPE)area_check_result)
                {
                    case AREA_CHEK_RESULT_TYPE.IMPOSIBLE_AREA :
                        l_orgLog.writeLine("＃＃＃ [접수실패] *이유 : 배송 불가 구역");

                        BaeminEvent?.Invoke(this, new BaeminEventArgs()
                        {
                            event_type = BAEMIN_EVENT_TYPE.MESSAGE,
                            msg = "[ Baemin New Delivery event ] Imposible Area"
                        });

                        if (l_pBaeminOrderInfo.ARoadNameAddress == null) l_pBaeminOrderInfo.ARoadNameAddress = "";
                        if (l_pBaeminOrderInfo.AAddress == null) l_pBaeminOrderInfo.AAddress = "";

                        Mailslot.ERROR_NOTIFY_JSON_TYPE l_json = new Mailslot.ERROR_NOTIFY_JSON_TYPE
                        {
                            OrderNo = l_pBaeminOrderInfo.AOrderNo,
                            RoadNameAddress = l_pBaeminOrderInfo.ARoadNameAddress,
                            Address = l_pBaeminOrderInfo.AAddress,
                            AddressDetail = l_pBaeminOrderInfo.AAddressDetail,
                            PhoneNo = l_pBaeminOrderInfo.APhoneNo,
                            Message = "해당 배달의민족 주문건은\r\n배송 불가 구역으로 접수가 불가능합니다."
                        };

                        l_pBaeminOrderInfo.error_msg = JsonConvert.SerializeObject(l_json);

                        SendErrorMsg(l_pBaeminOrderInfo.error_msg ?? "");

                        return true;

                    case AREA_CHEK_RESULT_TYPE.AREA_MONEY:

                        BaeminEvent?.Invoke(this, new BaeminEventArgs()
                        {
                            event_type = BAEMIN_EVENT_TYPE.MESSAGE,
                            msg = "[ Baemin New Delivery event ] Set Area Money"
                        });

                        // An empty charge becomes 0, which the fee check after the switch rejects.
                        // Non-numeric text throws and ends in the outer catch.
                        Int32 area_money = area_result_money.Length > 0 ? Convert.ToInt32(area_result_money) : 0;
                        l_address.delivery_money = area_money;

                        // For a priced area, the distance is measured only for the record. It does
                        // not affect the charge, and no shop_cost_rate scaling is applied.
                        l_address.distance = GetDistance(shop_dist_calc_type, Convert.ToInt32(shop_lon), Convert.ToInt32(shop_lat), convert_lon, convert_lat, l_pBaeminOrderInfo).ToString();
                        break;

                    default:

                        BaeminEvent?.Invoke(this, new BaeminEventArgs()
                        {
                            event_type = BAEMIN_EVENT_TYPE.MESSAGE,
                            msg = "[ Baemin New Delivery event ] request delivery money"
                        });

                        #region Get Distance
                        l_orgLog.writeLine("[거리 측정]");
                        Int32 convert_distance = GetDistance(shop_dist_calc_type, Convert.ToInt32(shop_lon), Convert.ToInt32(shop_lat), convert_lon, convert_lat, l_pBaeminOrderInfo);

                        // For calculation type "3" with a positive rate, the distance is scaled by
                        // the rate as a percentage. Dividing by 100f keeps the fraction, so 2001
                        // at rate 120 becomes (Int32)(2001 × 1.2) = 2401 after truncation. The
                        // scaled value is both priced and stored as the distance.
                        if (shop_dist_calc_type.Equals("3") && (shop_cost_rate > 0))
                        {
                            convert_distance = (Int32)(convert_distance * (shop_cost_rate / 100f));
                        }
                        #endregion

                        #region Get Distance Money
                        l_orgLog.writeLine("[거리 요금 측정]");
                        // The charge comes back as text; an empty result becomes 0 and is rejected
                        // below.
                        String delivery_money = GetDistanceMoney(convert_distance, l_address, l_pBaeminOrderInfo);

                        Int32 money = delivery_money.Length > 0 ? Convert.ToInt32(delivery_money) : 0;

                        l_address.delivery_money = money;
                        l_address.distance = Convert.ToString(convert_distance);
                        #endregion
                        break;
                }


                l_orgLog.writeLine("[측정 된 거리 : " + l_address.distance + " ]");

                l_orgLog.writeLine(string.Format("[측정 된 계산 요금 : {0}원 ]", l_address.delivery_money));

                // A zero or negative charge from either branch means no fee could be set. The
                // order is rejected with a notice rather than inserted without a delivery fee.
                if (l_address.delivery_money <= 0)
                {
                    l_orgLog.writeLine("＃＃＃ [접수실패] *이유 : 배송 요금 확인 불가 -> 소속 지점의 배송 기본 요금  및 가맹점의 배송 기본 요금 설정을 확인 또는 해당 가맹점의 거리별 요금 설정을 확인하세요.");

                    if (l_pBaeminOrderInfo.ARoadNameAddress == null) l_pBaeminOrderInfo.ARoadNameAddress = "";
                    if (l_pBaeminOrderInfo.AAddress == null) l_pBaeminOrderInfo.AAddress = "";

                    Mailslot.ERROR_NOTIFY_JSON_TYPE l_json = new Mailslot.ERROR_NOTIFY_JSON_TYPE
                    {
                        OrderNo = l_pBaeminOrderInfo.AOrderNo,
                        RoadNameAddress = l_pBaeminOrderInfo.ARoadNameAddress,
                        Address = l_pBaeminOrderInfo.AAddress,
                        AddressDetail = l_pBaeminOrderInfo.AAddressDetail,
                        PhoneNo = l_pBaeminOrderInfo.APhoneNo,
                        Message = "해당 배달의민족 주문건은\r\n배송 요금 확인 불가(*배송비:0원)로 접수가 불가능합니다.\r\n소속 지점에 배송비 설정 확인을 요청해주세요."
                    };

                    l_pBaeminOrderInfo.error_msg = JsonConvert.SerializeObject(l_json);

                    SendErrorMsg(l_pBaeminOrderInfo.error_msg ?? "");

                    return true;
                }

                #region 추가적으로 들어가는 부분
                // These fields come straight from the callback arguments, not from the address
                // search.
                l_address.buildingDetail = AAddressDetail;
                l_address.baemin_order_no = AOrderNo;
                l_address.food_money = AAmount.ToString();
                l_address.contacts = APhoneNo;
                l_address.user_addr_type = user_addr_type;

                // Payment type maps to the stored codes: prepaid to "9", card on delivery to "7",
                // and cash or any unknown value to "1".
                switch ((PAY_METHOD)l_pBaeminOrderInfo.APaymentType)
                {
                    case PAY_METHOD.PT_PREPAYED:
                        l_address.pay_type = "9";
                        break;
                    case PAY_METHOD.PT_MEET_CARD:
                        l_address.pay_type = "7";
                        break;
                    case PAY_METHOD.PT_MEET_CASH:
                    default:
                        l_address.pay_type = "1";
                        break;
                }

                #region Get Extra Money
                BaeminEvent?.Invoke(this, new BaeminEventArgs()
                {
                    event_type = BAEMIN_EVENT_TYPE.MESSAGE,
                    msg = "[ Baemin New Delivery event ] Request Extra Area Money " + AAmount.ToString()
                });

                String l_Extra_Money = "";
                // The surcharge is looked up for the same coordinates; empty text leaves it at 0.
                GetExtraAreaMoney(convert_lon, convert_lat, ref l_Extra_Money, l_pBaeminOrderInfo);

                Int32 Extra_Money = l_Extra_Money.Length > 0 ? Convert.ToInt32(l_Extra_Money) : 0;
                l_address.delivery_extra_money = Extra_Money;
                #endregion

                #region Delievry Memo

                // The memo is cut to its first 100 UTF-16 characters; a null memo passes through
                // as null.
                if (l_pBaeminOrderInfo.AMemo != null && l_pBaeminOrderInfo.AMemo.Length > 100)
                {
                    l_pBaeminOrderInfo.AMemo = l_pBaeminOrderInfo.AMemo.Substring(0, 100);
                }

                l_address.memo = l_pBaeminOrderInfo.AMemo;
                #endregion
                #endregion
                
                #region 주문 접수 하기
                BaeminEvent?.Invoke(this, new BaeminEventArgs()
                {
                    event_type = BAEMIN_EVENT_TYPE.MESSAGE,
                    msg = "[ Baemin New Delivery event ] Request Delivery " + AAmount.ToString()
                });

                Boolean call_result = false;

                // The flag set during the address search decides which routine stores the order.
                if (this.m_bUsePOIINFO)
                {
                    call_result = InsertOrder_POI_INFO(l_address, l_pBaeminOrderInfo);
                }
                else
                {
                    call_result = InsertOrder(l_address, l_pBaeminOrderInfo);
                }

                // A failed insert is only logged; true is still returned below.
                if (call_result)
                {
                    l_orgLog.writeLine("대기로 접수 성공 ! (주문번호: " + l_pBaeminOrderInfo.AOrderNo + ")");
                }
                else
                {
                    l_orgLog.writeLine("[ERROR] 대기로 접수 실패... (주문번호: " + l_pBaeminOrderInfo.AOrderNo + ")");
                }

                #endregion
                return true;
            }
            catch (Exception e)
            {

                // Only the first frame, where the exception was thrown, is recorded. Its line and
                // column read 0 when no symbol information is loaded.
                StackTrace st = new StackTrace(e, true);

                StackFrame[] frames = st.GetFrames();

                foreach (StackFrame frame in frames)
                {
                    l_pBaeminOrderInfo.error_msg = string.Format("[ 배민 App ] {0} {1} {2} {3} ", frame.GetFileLineNumber(), frame.GetFileColumnNumber(), Environment.NewLine, e.ToString());
                    break;  // 예외가 발생한 위치(첫 프레임)
                }

                l_orgLog.writeLine("＃＃＃ [Exeption Error] *이유 :  " + l_pBaeminOrderInfo.error_msg);
            }

            // Reached only through the catch, so an unexpected exception returns false even though
            // the order number may already be in todayOrder.
            return false;
        }
        #endregion

        #endregion
    }
}
