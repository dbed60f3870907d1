/*
 * Looks up distances, delivery charges, a map key, reverse-geocoded addresses and POI coordinates
 * for BaeminOrder, through the shop server at sServerURL and through Kakao's coord2address API.
 * Server calls build a Data string from AppendData fields that starts with an empty field,
 * URL-encode it into a GET query, and read a JSON RECV_TYPE whose Data splits into records on
 * '\x19' and fields on '\x18'. Failures while reading the response are caught and raise
 * BaeminEvent with a MESSAGE. The method then returns a neutral value (0, an empty string, -1,
 * empty fields or false) instead of throwing. Both Kakao lookups first call Kakao_GetMapKey to get
 * the authorization key.
 */
using System;
using System.IO;
using System.Text;
using System.Net;
using System.Web;
using System.Collections.Generic;
using Newtonsoft.Json;
using Microsoft.Win32;
using System.Linq;


namespace MelleLio
{
    public partial class BaeminOrder : IDisposable
    {
        /// <summary>
        /// Returns a distance as an integer. A distCalcGBN of "3" or "9" goes straight to
        /// GetDistanceDirect with no server call. Any other value sends start and destination
        /// longitude/latitude to the server as Type=1002. An empty response or any failure returns
        /// 0, so a 0 result also covers the error case. distCalcGBN must not be null, because
        /// Equals is called on it before any try.
        /// </summary>
        int GetDistance(string distCalcGBN, int sLon, int sLat, int dLon, int dLat, BaeminOrderInfo bmi)
        {
            if (distCalcGBN.Equals("3") || distCalcGBN.Equals("9"))
            {
                return GetDistanceDirect(sLon, sLat, dLon, dLat);
            }

            StringBuilder sb = new StringBuilder();
            // After the leading empty field, the order is start longitude, start latitude,
            // destination longitude, destination latitude.
            sb.Append(AppendData(""));
            sb.Append(AppendData(sLon.ToString()));
            sb.Append(AppendData(sLat.ToString()));
            sb.Append(AppendData(dLon.ToString()));
            sb.Append(AppendData(dLat.ToString()));

            WebRequest req = System.Net.WebRequest.Create(sServerURL + "/GetMoney?Type=1002&Data=" + HttpUtility.UrlEncode(sb.ToString()));
            req.Credentials = CredentialCache.DefaultCredentials;
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)req.GetResponse())
                {
                    using (Stream stream = response.GetResponseStream())
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            string sJson = reader.ReadToEnd();
                            if (sJson.Length > 0)
                            {
                                dynamic results = JsonConvert.DeserializeObject<RECV_TYPE>(sJson);
                                string[] lineS = results.Data.Split('\x19');
                                // The loop returns on its first pass, so only the first field of
                                // the first record is used. For example, a first record "1250"
                                // followed by other fields yields 1250. A non-numeric value throws
                                // FormatException, which is caught, and 0 is returned.
                                for (int i = 0; i < lineS.Length; i++)
                                {
                                    return System.Convert.ToInt32(lineS[i].Split('\x18')[0]);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                BaeminEvent?.Invoke(this, new BaeminEventArgs()
                {
                    event_type = BAEMIN_EVENT_TYPE.MESSAGE,
                    msg = "insert Order fail" + ex.ToString()
                });
            }

            return 0;
        }

        /// <summary>
        /// Asks the server (Type=116) for the delivery charge for nDistance at this address,
        /// sending the shop's cccode, shop_cd and shop_rounding_type with it. The result is the
        /// charge as a string, or "" for a refused code, an empty response or any failure.
        /// </summary>
        string GetDistanceMoney(int nDistance, ADDRESS_INFO address, BaeminOrderInfo bmi)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(AppendData(""));
            sb.Append(AppendData(cccode));
            sb.Append(AppendData(shop_cd));
            sb.Append(AppendData(nDistance.ToString()));
            sb.Append(AppendData(address.sido));
            sb.Append(AppendData(address.sigungu));
            // With user_addr_type "R" the road name is sent and the lot detail at the later field
            // is left blank. Any other value sends the legal dong (bumd) and umd_detail instead.
            // These lines run before the try, so a null user_addr_type throws to the caller.
            sb.Append(AppendData(user_addr_type.Equals("R") ? address.road : address.bumd));
            sb.Append(AppendData("ADDR"));
            sb.Append(AppendData(address.humd));
            sb.Append(AppendData(user_addr_type.Equals("R") ? "" : address.umd_detail));
            sb.Append(AppendData(shop_rounding_type));
            WebRequest req = System.Net.WebRequest.Create(sServerURL + "/GetMoney?Type=116&Data=" + HttpUtility.UrlEncode(sb.ToString()));
            req.Credentials = CredentialCache.DefaultCredentials;
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)req.GetResponse())
                {
                    using (Stream stream = response.GetResponseStream())
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            string sJson = reader.ReadToEnd();
                            if (sJson.Length > 0)
                            {
                                dynamic results = JsonConvert.DeserializeObject<RECV_TYPE>(sJson);
                                string[] lineS = results.Data.Split('\x19');
                                for (int i = 0; i < lineS.Length; i++)
                                {
                                    string[] valueS = lineS[i].Split('\x18');
                                    // Only the first record is examined. A code "00" returns its
                                    // second field, so "00","3000" gives "3000". Any other code
                                    // returns "" at once.
                                    if (valueS[0].Equals("00"))
                                        return valueS[1];
                                    else
                                        return "";
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                BaeminEvent?.Invoke(this, new BaeminEventArgs()
                {
                    event_type = BAEMIN_EVENT_TYPE.MESSAGE,
                    msg = "insert Order fail" + ex.ToString()
                });
            }

            return "";
        }

        /// <summary>
        /// POSTs an empty body to /PST_GET_MAP_KEY and returns the Data string when it is
        /// non-empty. An empty Data, an empty response body or any exception falls back to the
        /// constant key string at the end.
        /// </summary>
        string Kakao_GetMapKey(BaeminOrderInfo bmi)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(sServerURL + "/PST_GET_MAP_KEY");
            request.Credentials = CredentialCache.DefaultCredentials;
            request.Method = "POST";
            request.ContentType = "application/json;charset=euc-kr";
            request.ContentLength = 0;
            request.UserAgent = "Mozilla/4.0 (compatible; MSIE 5.0;* Windows NT)";
            try
            {
                using (HttpWebResponse httpResponse = (HttpWebResponse)request.GetResponse())
                {
                    using (Stream stream = httpResponse.GetResponseStream())
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            string sJson = reader.ReadToEnd();
                            if (sJson.Length > 0)
                            {
                                dynamic results = JsonConvert.DeserializeObject<RECV_TYPE>(sJson);
                                if (results.Data.Length > 0)
                                    return results.Data;
                                else
                                    return "YOUR_KAKAO_REST_API_KEY";
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                BaeminEvent?.Invoke(this, new BaeminEventArgs()
                {
                    event_type = BAEMIN_EVENT_TYPE.MESSAGE,
                    msg = "Kakao_GetMapKey Failed..." + ex.ToString()
                });
            }

            return "YOUR_KAKAO_REST_API_KEY";
        }
        /// <summary>
        /// Reverse-geocodes a coordinate through Kakao coord2address, with x as longitude and y as
        /// latitude, authorized by the key from Kakao_GetMapKey. This costs one extra server
        /// request per call. Returns 0 once a response is parsed, otherwise -1. kakao_info receives
        /// the whole parsed response.
        /// </summary>
        int Kakao_GetAddressFromLonLat(string lon, string lat, ref string OldAddress, ref string NewAddress, ref string BuildingName, BaeminOrderInfo bmi, ref Rootobject kakao_info)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(AppendData(""));
            sb.Append(AppendData(cccode));
            sb.Append(AppendData(shop_cd));
            sb.Append(AppendData(lon.ToString()));
            sb.Append(AppendData(lat.ToString()));

            //카카오 주소검색
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(string.Format("http://dapi.kakao.com/v2/local/geo/coord2address.json?x={0}&y={1}", lon, lat));
            request.Credentials = System.Net.CredentialCache.DefaultCredentials;
            request.Headers.Add("Authorization", "KakaoAK " + Kakao_GetMapKey(bmi));
            request.ContentType = "application/json;charset=euc-kr";
            request.Method = "GET";
            request.UserAgent = "Mozilla/4.0 (compatible; MSIE 5.0;* Windows NT)";

            // The ref strings are reset before the request, so on -1 the caller sees empty strings
            // rather than values left over from earlier.
            OldAddress = "";
            NewAddress = "";
            BuildingName = "";
            try
            {
                using (HttpWebResponse httpResponse = (HttpWebResponse)request.GetResponse())
                {
                    using (Stream stream = httpResponse.GetResponseStream())
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            string sJson = reader.ReadToEnd();
                            if (sJson.Length > 0)
                            {
                                kakao_info = JsonConvert.DeserializeObject<Rootobject>(sJson);
                                int total_count = kakao_info.meta.total_count;
                                // Only the first document is read. Its lot address goes to
                                // OldAddress, and its road address goes to NewAddress and
                                // BuildingName. Any missing part stays "". An empty documents
                                // array throws inside the try, which gives -1.
                                if (kakao_info.documents[0].address != null)
                                {
                                    OldAddress = kakao_info.documents[0].address.address_name;
                                }

                                if (kakao_info.documents[0].road_address != null)
                                {
                                    NewAddress = kakao_info.documents[0].road_address.address_name;
                                    if (kakao_info.documents[0].road_address.building_name != null)
                                    {
                                        BuildingName = kakao_info.documents[0].road_address.building_name;
                                    }
                                }
                                return 0;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                BaeminEvent?.Invoke(this, new BaeminEventArgs()
                {
                    event_type = BAEMIN_EVENT_TYPE.MESSAGE,
                    msg = "Kakao_GetAddressFromLonLat Failed" + ex.ToString()
                });
            }
            return -1;
        }

        /// <summary>
        /// Does the same Kakao lookup with float coordinates, but returns an anonymous object with
        /// OldAddress, NewAddress and BuildingName instead of ref parameters. Because the static
        /// type is object, callers must read these properties through dynamic or reflection.
        /// </summary>
        object Kakao_GetAddressFromLonLatEx(float lon, float lat, BaeminOrderInfo bmi)
        {

            StringBuilder sb = new StringBuilder();
            sb.Append(AppendData(""));
            sb.Append(AppendData(cccode));
            sb.Append(AppendData(shop_cd));
            sb.Append(AppendData(lon.ToString()));
            sb.Append(AppendData(lat.ToString()));

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(string.Format("http://dapi.kakao.com/v2/local/geo/coord2address.json?x={0}&y={1}", lon, lat));
            request.Credentials = System.Net.CredentialCache.DefaultCredentials;
            request.Headers.Add("Authorization", "KakaoAK " + Kakao_GetMapKey(bmi));
            request.ContentType = "application/json;charset=euc-kr";
            request.Method = "GET";
            request.UserAgent = "Mozilla/4.0 (compatible; MSIE 5.0;* Windows NT)";

            string OldAddress = "";
            string NewAddress = "";
            string BuildingName = "";
            try
            {
                using (HttpWebResponse httpResponse = (HttpWebResponse)request.GetResponse())
                {
                    using (Stream stream = httpResponse.GetResponseStream())
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            string sJson = reader.ReadToEnd();
                            if (sJson.Length > 0)
                            {
                                Rootobject kakao_info = JsonConvert.DeserializeObject<Rootobject>(sJson);
                                int total_count = kakao_info.meta.total_count;
                                if (kakao_info.documents[0].address != null)
                                {
                                    OldAddress = kakao_info.documents[0].address.address_name;
                                }

                                if (kakao_info.documents[0].road_address != null)
                                {
                                    NewAddress = kakao_info.documents[0].road_address.address_name;
                                    if (kakao_info.documents[0].road_address.building_name != null)
                                    {
                                        BuildingName = kakao_info.documents[0].road_address.building_name;
                                    }
                                }
                                return new { OldAddress, NewAddress, BuildingName };
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                BaeminEvent?.Invoke(this, new BaeminEventArgs()
                {
                    event_type = BAEMIN_EVENT_TYPE.MESSAGE,
                    msg = "Kakao_GetAddressFromLonLat Failed" + ex.ToString()
                });
            }

            // The failure result has the same property names as the success result, with empty
            // strings, so member lookups on the returned object work in both cases.
            return new { OldAddress = "", NewAddress = "", BuildingName = "" };
        }

        /// <summary>
        /// Sends sAddr to the server (Type=902) after cccode and shop_cd, followed by a fixed "1".
        /// The response body is read and discarded, and a failure only raises BaeminEvent.
        /// </summary>
        void SEND_NOT_FOUND_ADDR(string sAddr)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(AppendData(""));
            sb.Append(AppendData(cccode));
            sb.Append(AppendData(shop_cd));
            sb.Append(AppendData(sAddr.ToString()));
            sb.Append(AppendData("1"));

            WebRequest req = System.Net.WebRequest.Create(sServerURL + "/GetAreaList?Type=902&Data=" + System.Web.HttpUtility.UrlEncode(sb.ToString()));
            req.Credentials = CredentialCache.DefaultCredentials;
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)req.GetResponse())
                {
                    using (Stream stream = response.GetResponseStream())
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            string sJson = reader.ReadToEnd();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                BaeminEvent?.Invoke(this, new BaeminEventArgs()
                {
                    event_type = BAEMIN_EVENT_TYPE.MESSAGE,
                    msg = "SEND_NOT_FOUND_ADDR fail" + ex.ToString()
                });
            }
        }

        /// <summary>
        /// Looks up sAddr on the server (Type=901) and returns at most one ADDRESS_INFO, built from
        /// fields 0–6 of the first record: sido, sigungu, dong, lon, lat, w_lon, w_lat. Returns
        /// true only when that record was added. Empty Data, a record with fewer than seven fields
        /// or any exception gives false.
        /// </summary>
        bool GET_POI_INFO(string sAddr, out List<ADDRESS_INFO> address_list)
        {
            // Assigned first so the out list is non-null on every return path, including after an
            // exception.
            address_list = new List<ADDRESS_INFO>();


            StringBuilder sb = new StringBuilder();
            sb.Append(AppendData(""));
            sb.Append(AppendData(cccode));
            sb.Append(AppendData(shop_cd));

            sb.Append(AppendData(sAddr.ToString()));

            WebRequest req = System.Net.WebRequest.Create(sServerURL + "/GetAreaList?Type=901&Data=" + System.Web.HttpUtility.UrlEncode(sb.ToString()));
            req.Credentials = CredentialCache.DefaultCredentials;

            try
            {
                using (HttpWebResponse response = (HttpWebResponse)req.GetResponse())
                {
                    using (Stream stream = response.GetResponseStream())
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            string sJson = reader.ReadToEnd();
                            if (sJson.Length > 0)
                            {
                                dynamic results = JsonConvert.DeserializeObject<RECV_TYPE>(sJson);

                                string[] lineS = results.Data.Split('\x19');
                                if (lineS.Length == 0)
                                    return false;
                                // An empty Data string skips the loop and ends in false.
                                if (results.Data.Length > 0)
                                {
                                    address_list = new List<ADDRESS_INFO>();
                                    for (int i = 0; i < lineS.Length; i++)
                                    {
                                        string[] valueS = lineS[i].Split('\x18');
                                        ADDRESS_INFO addr = new ADDRESS_INFO();
                                        addr.sido = valueS[0];
                                        addr.sigungu = valueS[1];
                                        addr.dong = valueS[2];
                                        addr.lon = valueS[3];
                                        addr.lat = valueS[4];
                                        addr.w_lon = valueS[5];
                                        addr.w_lat = valueS[6];
                                        address_list.Add(addr);
                                        // Returns right after the first record, so any later
                                        // records in Data are ignored.
                                        return true;//1개만 해본다.
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                BaeminEvent?.Invoke(this, new BaeminEventArgs()
                {
                    event_type = BAEMIN_EVENT_TYPE.MESSAGE,
                    msg = "GET_POI_INFO fail" + ex.ToString()
                });
            }
            return false;
        }
    }
}
