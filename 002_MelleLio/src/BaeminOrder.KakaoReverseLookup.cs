/*
 * Resolves an order's delivery address into ADDRESS_INFO entries through a chain of fallbacks.
 * GetAddress is tried with the road-name address and then the lot address. If neither matches, the
 * order's coordinates are reverse-geocoded and both returned address forms are retried. POI data
 * is the last resort. On a match, the first entry receives the caller's coordinates and the
 * original addresses; when every step fails, the address is reported through SEND_NOT_FOUND_ADDR
 * and null is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelleLio
{
    public partial class BaeminOrder : IDisposable
    {
        /// <summary>
        /// The incoming address_list is never read, because every branch replaces it through an out
        /// argument. nLon and nLat end up on the result unless the POI path replaces them.
        /// </summary>
        private List<ADDRESS_INFO> USE_KAKAO_REVERSE(string sAddress, string sRoadAddress,
            int nLon, int nLat, List<ADDRESS_INFO> address_list, BaeminOrderInfo bmi, LogManager log)
        {
            //1차 : 재래식 혹은 도로명 주소 가져오기// 자체 Api셋에서 검색
            if ((sRoadAddress != null) && (sRoadAddress.Length > 0))
            {
                // The lot address is searched only when the road-name search returns an empty
                // list.
                this.GetAddress(sRoadAddress, out address_list);
                if (address_list.Count <= 0)
                {
                    this.GetAddress(sAddress, out address_list);
                }
            }
            else
            {
                this.GetAddress(sAddress, out address_list);
            }

            //2차 : 가맹점에게 주소요청
            if (address_list.Count <= 0)
            {
                // The geocode uses the coordinates stored in bmi, parsed as float, not nLon and
                // nLat. The result is dynamic, so its members are resolved at run time.
                dynamic kakaoGeocode = Kakao_GetAddressFromLonLatEx(float.Parse(bmi.ALongitude), float.Parse(bmi.ALatitude), bmi);
                if (kakaoGeocode.RoadAddress.Length > 0 && kakaoGeocode.Address.Length > 0)
                {
                    log.writeLine("카카오 API 서버로부터 받은 신주소와 구주소 정보 (*신주소 : " + kakaoGeocode.RoadAddress + ", 구주소 : " + kakaoGeocode.Address + ")");
                }
                else if (kakaoGeocode.RoadAddress.Length > 0 && kakaoGeocode.Address.Length < 1)
                {
                    log.writeLine("카카오 API 서버로부터 받은 구주소 값이 유효하지 않은 값(null) (*신주소 : " + kakaoGeocode.RoadAddress + ", 구주소 : " + kakaoGeocode.Address + ")");
                }
                else if (kakaoGeocode.RoadAddress.Length < 1 && kakaoGeocode.Address.Length > 0)
                {
                    log.writeLine("카카오 API 서버로부터 받은 신주소 값이 유효하지 않은 값(null) (*신주소 : " + kakaoGeocode.RoadAddress + ", 구주소 : " + kakaoGeocode.Address + ")");
                }
                else
                {
                    log.writeLine("카카오 API 서버로부터 받은 구주소, 신주소 값 모두 유효하지 않은 값(null) (*신주소 : " + kakaoGeocode.RoadAddress + ", 구주소 : " + kakaoGeocode.Address + ")");
                }

                // An empty geocoded road address skips this search, so address_list still holds
                // the empty first-stage result and the lot address is tried next.
                if (kakaoGeocode.RoadAddress.Length > 0)
                {
                    log.writeLine("가맹점 서버에게 카카오 API 서버로부터 받은 신주소로 검색 재요청 (요청 신주소값 : " + kakaoGeocode.RoadAddress + ")");
                    GetAddress(kakaoGeocode.RoadAddress, out address_list);
                }
                if (address_list.Count < 1)
                {
                    log.writeLine("신주소로 가맹점 서버에서 검색 된 주소가 없음 (*요청 신주소값 : " + kakaoGeocode.RoadAddress + ")");
                    if (kakaoGeocode.Address.Length > 0)
                    {
                        log.writeLine("가맹점 서버에게 카카오 API 서버로부터 받은 구주소로 검색 재요청 (요청 구주소값 : " + kakaoGeocode.Address + ")");
                        GetAddress(kakaoGeocode.Address, out address_list);
                    }
                    else
                    {
                        // With no geocoded lot address, the order's own lot address replaces it
                        // for the POI lookup and for org_address below.
                        kakaoGeocode.Address = bmi.AAddress;
                    }
                    if (address_list.Count < 1)
                    {
                        log.writeLine("가맹점 서버에서 카카오 API 서버에게 받은 신주소, 구주소 모두로 검색 된 주소가 하나도 없음 (*요청 신주소값 : " + kakaoGeocode.RoadAddress + ", 요청 구주소값 : " + kakaoGeocode.Address + ")");
                        // On success, the first POI entry's lon and lat replace the caller's
                        // coordinates, and m_bUsePOIINFO changes how the entry is filled below.
                        if (GET_POI_INFO(kakaoGeocode.Address, out address_list))
                        {
                            log.writeLine("* POI 정보 존재 -> POI 정보 사용하여 접수 진행 (*요청 주소값 : " + kakaoGeocode.Address + ")");

                            m_bUsePOIINFO = true;
                            nLon = Convert.ToInt32(address_list[0].lon);
                            nLat = Convert.ToInt32(address_list[0].lat);
                        }
                        else
                        {
                            SEND_NOT_FOUND_ADDR(kakaoGeocode.Address);
                            return null;
                        }
                    }
                    else
                    {
                        log.writeLine("카카오API 서버에서 받은 구주소로 주소 변환 성공 ! (구주소값 : " + kakaoGeocode.Address + ")");
                        string sAddr = bmi.AAddress;

                        //지역명 필터링
                        string sGungu = kakaoGeocode.Address;
                        // ReplaceSidoGunGu rewrites sGungu in place. If it becomes "X" and the
                        // order address is "X rest", every "X " is removed and the detail becomes
                        // "rest <old detail>". If "X" occurs only without a trailing space,
                        // nothing is removed and the whole address is prepended.
                        ReplaceSidoGunGu(ref sGungu);
                        if (sAddr.Contains(sGungu))//구주소에 앞부분에 중복되는 시구구 조합이 포함된다면...
                        {
                            sAddr = sAddr.Replace(sGungu + " ", "");
                            bmi.AAddressDetail = sAddr + " " + bmi.AAddressDetail;
                            log.writeLine("상세주소 앞쪽에 해당 정보 추가 ( 추가 정보 : " + sAddr + " )");
                        }
                    }
                }
                else
                {
                    log.writeLine("카카오API 서버에서 받은 신주소로 주소 변환 성공 ! (신주소값 : " + kakaoGeocode.RoadAddress + ")");
                    var sAddrNew = bmi.ARoadNameAddress;
                    //지역명 필터링
                    string sGunguNew = kakaoGeocode.RoadAddress;
                    ReplaceSidoGunGu(ref sGunguNew);
                    if (sAddrNew.Contains(sGunguNew))//신주소에 앞부분에 중복되는 시구구 조합이 포함된다면...
                    {
                        sAddrNew = sAddrNew.Replace(sGunguNew + " ", "");
                        bmi.AAddressDetail = sAddrNew + " " + bmi.AAddressDetail;
                        log.writeLine("상세주소 앞쪽에 해당 정보 추가 ( 추가 정보 : " + sAddrNew + " )");
                    }
                }

                // Only the first entry is filled in.
                address_list[0].lon = nLon.ToString();
                address_list[0].lat = nLat.ToString();
                // This method sets m_bUsePOIINFO but never clears it, so the flag may already be
                // true from before the call.
                if (m_bUsePOIINFO)
                {
                    address_list[0].org_address = kakaoGeocode.Address;
                    address_list[0].org_address_new = "";
                }
                else
                {
                    // Empty geocoded fields fall back to the order's own addresses.
                    if (kakaoGeocode.RoadAddress.Length < 1)
                    {
                        kakaoGeocode.RoadAddress = bmi.ARoadNameAddress;
                    }
                    if (kakaoGeocode.Address.Length < 1)
                    {
                        kakaoGeocode.Address = bmi.AAddress;
                    }
                    address_list[0].org_address = kakaoGeocode.Address;
                    address_list[0].org_address_new = kakaoGeocode.RoadAddress;
                    if (kakaoGeocode.BDName != null && kakaoGeocode.BDName.Length > 0)
                    {
                        address_list[0].building_name = kakaoGeocode.BDName;
                    }
                }
            }
            else
            {
                log.writeLine("가맹점 서버에서 주소 변환 성공 ! (신주소값 : " + bmi.ARoadNameAddress + ", 구주소값 : " + bmi.AAddress + ")");
                address_list[0].lon = nLon.ToString();
                address_list[0].lat = nLat.ToString();
                address_list[0].org_address = bmi.AAddress;
                address_list[0].org_address_new = bmi.ARoadNameAddress;
            }

            return address_list;
        }
    }
}
