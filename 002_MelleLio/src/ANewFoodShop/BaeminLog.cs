/*
 * Sends one order's received address and its converted address as a JSON record to an HTTP
 * endpoint, and returns whether the server accepted it. The full-parameter overload builds a
 * dictionary of fixed key names and serializes it with Json.NET. It posts the result synchronously
 * as a UTF-8 body and checks the reply's "code" field against OK. The short overload flattens an
 * ADDRESS_INFO and a BaeminOrderInfo into those parameters and delegates. Both overloads turn
 * every exception into false, so a network failure and a rejected insert look the same to the
 * caller.
 */
using MelleLio.proxy;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace MelleLio.ANewFoodShop
{
    public class BaeminLog
    {
        // 운영
        private const string URL = "http://api-center.example:11002";
        private const string ContentType = "application/json";
        /// <summary>
        /// The value is compared as text, so the reply's "code" must render as exactly these two
        /// characters; a numeric 0 would render as "0" and fail the check.
        /// </summary>
        private const string OK = "00";

        /// <summary>
        /// Blocks the calling thread until the response arrives. The received coordinates are
        /// passed through as strings, while the converted ones are already integers. Each argument
        /// goes out under the dictionary key written beside it, spelling included.
        /// </summary>
        public static bool SetShopBaeminLogInsert(int    VOrderNo
                                                , string VOrderDate
                                                , string CCCode
                                                , string ShopCode
                                                , DateTime BaeminOrderDate
                                                , string BaeminOrderNo
                                                , string BaeminRoadNameAddress
                                                , string BaeminAddress
                                                , string BaeminAddressDetail
                                                , string BaeminLatityde
                                                , string BaeminLongitude
                                                , string BaeminMemo
                                                , string ConvertRoadNameAddress
                                                , string ConvertAddress
                                                , string ConvertAddressDetail
                                                , int    ConvertLatityde
                                                , int    ConvertLongitude)
        {
            string url = URL + "/BaeminLog/SetShopBaeminLogInsert";
            WebRequest request = WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = ContentType;

            // send message
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"VOrderNo"              , VOrderNo},
                {"VOrderDate"            , VOrderDate},
                {"CCCode"                , CCCode},
                {"ShopCode"              , ShopCode},
                {"BaeminOrderDate"       , BaeminOrderDate.ToString("yyyy-MM-ddTHH:mm:ss.fff")},
                {"BaeminOrderNo"         , BaeminOrderNo},
                {"BaeminRoadNameAddress" , BaeminRoadNameAddress},
                {"BaeminAddress"         , BaeminAddress},
                {"BaeminAddressDetail"   , BaeminAddressDetail},
                {"BaeminLatityde"        , BaeminLatityde},
                {"BaeminLongitude"       , BaeminLongitude},
                {"BaeminMemo"            , BaeminMemo},
                {"ConvertRoadNameAddress", ConvertRoadNameAddress},
                {"ConvertAddress"        , ConvertAddress},
                {"ConvertAddressDetail"  , ConvertAddressDetail},
                {"ConvertLatityde"       , ConvertLatityde},
                {"ConvertLongitude"      , ConvertLongitude},
            };

            // By this point BaeminOrderDate is already text with no time zone. For example, a time
            // of 15:05:07.25 becomes "…T15:05:07.250".
            byte[] requestBody = System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(parameters));
            // The length must be the UTF-8 byte count, not the string length. Each Hangul
            // character takes three bytes, so a 10-character Korean address adds 30 bytes.
            request.ContentLength = requestBody.Length;

            // Writing the body, reading the response and parsing it all sit inside this try. A
            // non-success HTTP status makes GetResponse throw WebException, which ends in the
            // catch.
            try
            {
                // The request stream is disposed before GetResponse is called, which completes the
                // body.
                using (Stream reqStream = request.GetRequestStream())
                {                
                    reqStream.Write(requestBody, 0, requestBody.Length);
                }

                using (var response = (HttpWebResponse)request.GetResponse())
                {                        
                    using (var result = response.GetResponseStream())                        
                    using (var reader = new StreamReader(result, Encoding.UTF8))
                    {
                        string body = reader.ReadToEnd();
                        // JObject.Parse throws if the body is not a JSON object. A missing "code"
                        // property makes the indexer return null and ToString throw; both cases
                        // end in false.
                        return (JObject.Parse(body)["code"].ToString().Equals(OK)? true:false);
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }                    
        }

        /// <summary>
        /// OrederNo goes through Convert.ToInt32, so non-numeric text throws and yields false. A
        /// null OrederNo becomes 0. The two converted addresses are parts joined by single spaces
        /// and are not trimmed, so an empty part leaves a double space. Only the detail line is
        /// trimmed: building_name "" and buildingDetail "101호" give "101호".
        /// </summary>
        public static bool SetShopBaeminLogInsert(string OrederNo, string OrderDate, string CCCode, string ShopCode, ADDRESS_INFO addrInfo, BaeminOrderInfo bmi)
        {
            // A null addrInfo or bmi, or a lat/lon that cannot convert to Int32, throws inside
            // this try and returns false.
            try
            {
                // call api-centers-APi
                return SetShopBaeminLogInsert(Convert.ToInt32(OrederNo)
                                            , OrderDate   //yyyy-MM-dd HH:mm:ss.fff
                                            , CCCode
                                            , ShopCode
                                            , bmi.AOrderDate
                                            , bmi.AOrderNo
                                            , bmi.ARoadNameAddress
                                            , bmi.AAddress
                                            , bmi.AAddressDetail
                                            , bmi.ALatitude
                                            , bmi.ALongitude
                                            , bmi.AMemo
                                            , addrInfo.sido + " " + addrInfo.sigungu + " " + addrInfo.road + " " + addrInfo.road_detail
                                            , addrInfo.sido + " " + addrInfo.sigungu + " " + addrInfo.bumd + " " + addrInfo.umd_detail
                                            , (addrInfo.building_name + " " + addrInfo.buildingDetail).Trim()
                                            , Convert.ToInt32(addrInfo.lat)
                                            , Convert.ToInt32(addrInfo.lon)
                                            );
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
