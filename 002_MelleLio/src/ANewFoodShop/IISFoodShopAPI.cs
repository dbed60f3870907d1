/*
 * Asks the API center for a call center's record by code and reports whether the first returned
 * row has ADDRESS_DETAIL_GBN equal to "Y". The request body is a JSON object with a single CCCode
 * field. The reply is deserialized into a DataTable with Json.NET, so it has to be a JSON array of
 * row objects. GetCallCenterInfo_func wraps the call in a second catch, so any failure ends as
 * false.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Text;

namespace MelleLio.ANewFoodShop
{
    internal class IISFoodShopAPI
    {
        // 운영
        private const string URL = "http://api-center.example:11002";
        private const string ContentType = "application/json";

        // 콜센터 아이디로 콜센터 정보 구하기
        public static bool GetCallCenterInfo(string CCCode)
        {
            string url = URL + "/CallCenter/GetCallCenterInfo";
            WebRequest request = WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = ContentType;

            // send message
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"CCCode", CCCode}
            };

            byte[] requestBody = System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(parameters));
            request.ContentLength = requestBody.Length;

            try
            {
                using (Stream reqStream = request.GetRequestStream())
                {
                    reqStream.Write(requestBody, 0, requestBody.Length);
                }

                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    using (var result = response.GetResponseStream())
                    using (var reader = new StreamReader(result, Encoding.UTF8))
                    {
                        // Json.NET converts the array into a DataTable. An empty array gives zero
                        // rows, and a reply that is not an array throws, which ends in the catch.
                        DataTable dt = JsonConvert.DeserializeObject<DataTable>(reader.ReadToEnd());
                        
                        // The comparison is case-sensitive, so "y" counts as false. A DBNull value
                        // renders as "" and also gives false. If the column is absent, the indexer
                        // throws and the catch returns false.
                        if(dt != null && dt.Rows?.Count > 0 && dt.Rows[0]["ADDRESS_DETAIL_GBN"].ToString().Equals("Y"))
                        {
                            return true;
                        }                              
                        else
                        {
                            return false;
                        }                           
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }            
        }

        /// <summary>
        /// WebRequest.Create and the serialization run outside GetCallCenterInfo's try; this
        /// wrapper also catches exceptions raised there.
        /// </summary>
        public static bool GetCallCenterInfo_func(string CCCode)
        {
            try
            {
                return GetCallCenterInfo(CCCode);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }    
}
