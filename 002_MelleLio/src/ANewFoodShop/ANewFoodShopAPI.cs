/*
 * Turns a free-form address string into structured address data and then into the ADDRESS_INFO
 * shape used for order intake. GetNewAddress POSTs the string as JSON to the address service at
 * URL and returns the parsed AddressInfo. GetAddress then flattens that result, copying in the
 * original and road address strings the caller supplies.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace MelleLio.ANewFoodShop
{
    internal class ANewFoodShopAPI
    {
        // 운영
        private const string URL = "http://api-center.example:11002";
        private const string ContentType = "application/json";

        // 주소 문자열로 주소정보(도로명, 지번, 좌표) 구하기
        public static AddressInfo GetNewAddress(string Address)
        {
            // No try/catch here, so network errors, HTTP error statuses (WebException) and
            // malformed JSON all reach the caller as exceptions.
            WebRequest request = WebRequest.Create(URL + "/Address/GetNewAddress");
            request.Method = "POST";
            request.ContentType = ContentType;

            // The body is {"Address": Address} in UTF-8, and ContentLength is set from its byte
            // count before the request stream is opened.
            byte[] requestBody = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new Dictionary<string, object>() { { "Address", Address } }));
            request.ContentLength = requestBody.Length;
            using (Stream reqStream = request.GetRequestStream())
            {
                reqStream.Write(requestBody, 0, requestBody.Length);
            }

            using (var response = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return JsonConvert.DeserializeObject<AddressInfo>(reader.ReadToEnd());
            }
        }

        // 주소정보를 접수용 주소 정보로
        public static ADDRESS_INFO GetAddress(AddressInfo info, string Address, string RoadAddress)
        {
            // Lot-address parts fill sido, sigungu, bumd and umd_detail, and road-address parts
            // fill humd, road, road_detail and building_name. ObrovioLongitude/ObroVioLatitude
            // become lon/lat and Longitude/Latitude become w_lon/w_lat. A null LotAddressInfo,
            // RoadAddressInfo or GeoCodingInfo throws.
            return new ADDRESS_INFO()
            {
                sido = info.LotAddressInfo.Sido,
                sigungu = info.LotAddressInfo.Sigungu,
                bumd = info.LotAddressInfo.Dong,
                umd_detail = info.LotAddressInfo.Jibun,
                humd = info.RoadAddressInfo.Dong,
                road = info.RoadAddressInfo.Road,
                road_detail = info.RoadAddressInfo.Detail,
                building_name = info.RoadAddressInfo.Etc,
                lon = info.GeoCodingInfo.ObrovioLongitude.ToString(),
                lat = info.GeoCodingInfo.ObroVioLatitude.ToString(),
                w_lon = info.GeoCodingInfo.Longitude.ToString(),
                w_lat = info.GeoCodingInfo.Latitude.ToString(),
                org_address = Address,
                org_address_new = RoadAddress,
            };
        }
    }
}
