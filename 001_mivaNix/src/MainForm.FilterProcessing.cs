/*
 * Takes raw receipt bytes captured from a serial port and turns them into labeled order fields in
 * one of two ways: by posting them to a remote parsing service, or by running local text filters.
 * Either way, the fields are sent as a JSON object to the parent window with a Windows copy-data
 * message. InsertDataToQueue gathers incoming chunks into m_AddBytes and m_AllBytes and then
 * signals m_CollecterThreadEvent. IsUseLocalFilter picks between ProcessingWithServer and
 * ProcessingWithLocalFilter from the INI setting. Both processing methods end the same way: log
 * the JSON, call SendMessageTimeout on m_hwndParent, and update a label on the UI thread. They log
 * exceptions instead of rethrowing them.
 */
using Interop.hhdspmcLib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;

namespace mivaNix
{
    public partial class MainForm : Form, _ISerialMonitorEvents
    {
        /// <summary>
        /// Sends the captured bytes to the parsing service and forwards the fields it returns to
        /// m_hwndParent. Any exception, including a WebException from an error status, is logged by
        /// the outer catch and nothing is sent.
        /// </summary>
        private void ProcessingWithServer(byte[] bytes)
        {
            try
            {
                PortData portData;

                this.ViewReceiptString(bytes);

                // Writes each byte as a decimal number followed by a space, so the bytes {27, 64,
                // 10} become "27 64 10 ". This text is what the service receives in the data
                // field.
                StringBuilder strRawbytes = new StringBuilder(bytes.Length);

                for (int i = 0; i < bytes.Length; i++)
                {
                    strRawbytes.AppendFormat("{0} ", bytes[i]);
                }

                // Overwrites the shared m_sSendProcessName with the FindWindowTitle result, and
                // that result is sent as the code field.
                m_sSendProcessName = this.FindWindowTitle(m_sSendProcessName);
                portData = new PortData()
                {
                    cccode = m_stSHOP_INFO.sCCCode.ToString(),
                    shop_cd = m_stSHOP_INFO.sShopCode.ToString(),
                    data = strRawbytes.ToString(),

                    code = m_sSendProcessName.ToString()
                };

                // The logged length counts characters of the decimal text, not bytes; the
                // three-byte example above logs a length of 9.
                Logger.GetInstance.WriteLog("Send Raw Data to Server (Process Name : " + m_sSendProcessName.ToString() + ") (Length : " + strRawbytes.Length + ") ->  " + strRawbytes.ToString());
                strRawbytes = null;

                string jsonText = JsonConvert.SerializeObject(portData);

                // ContentLength must be the UTF-8 byte count, not the string length, because
                // non-ASCII characters take more than one byte.
                byte[] bytesPostData = Encoding.UTF8.GetBytes(jsonText);
                // This callback is process-wide, so it applies to every later HttpWebRequest too.
                // It accepts a certificate only when there are no SSL policy errors.
                ServicePointManager.ServerCertificateValidationCallback = delegate (object e, X509Certificate i, X509Chain m, SslPolicyErrors s)
                {
                    return s == SslPolicyErrors.None;
                };

                string serverUrl = "";
                // A non-empty configured base URL gets "/SetPortData" appended; otherwise the
                // built-in endpoint is used. A null setting throws here and ends in the catch.
                if (m_stINI_SETTINGS.sDebugServerUrl.Length > 0)
                {
                    serverUrl = m_stINI_SETTINGS.sDebugServerUrl;
                    serverUrl += "/SetPortData";
                }
                else
                {
                    serverUrl = "https://receipt-server.example:8734/SetPortData";
                }

                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(serverUrl);
                httpWebRequest.Method = "POST";
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.ContentLength = bytesPostData.Length;
                using (Stream requestStream = httpWebRequest.GetRequestStream())
                {
                    requestStream.Write(bytesPostData, 0, bytesPostData.Length);
                }

                // GetResponse throws WebException for error statuses, so those reach the catch
                // rather than the failure log below.
                HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                if (httpWebResponse.StatusCode == HttpStatusCode.OK)
                {
                    using (StreamReader streamReader = new StreamReader(httpWebResponse.GetResponseStream(), Encoding.UTF8))
                    {
                        string responseText = streamReader.ReadToEnd();
                        // An empty JSON array means the service found no fields, so only a log
                        // line is written and nothing is sent.
                        if (responseText == "[]" || responseText == null)
                        {
                            Logger.GetInstance.WriteLog("정의 되지 않은 영수증 포멧입니다. 서버로부터 영수증 원본 데이터 변환 결과 값을 빈 값으로 받았습니다.");
                        }
                        else
                        {
                            using (StringReader stringReader = new StringReader(responseText))
                            {
                                using (JsonTextReader jsonTextReader = new JsonTextReader(stringReader))
                                {
                                    List<SEARCH_RESULT> list = new JsonSerializer().Deserialize<List<SEARCH_RESULT>>(jsonTextReader);
                                    if (list != null)
                                    {
                                        JObject jResult = new JObject();

                                        foreach (SEARCH_RESULT searchResult in list)
                                        {
                                            string jsonSubject = "";
                                            // Maps the service's numeric subject codes 0 to 8 onto
                                            // the field labels used in the outgoing JSON. Any
                                            // other code gets an empty key. JObject.Add throws on
                                            // a duplicate key, so two unmapped or repeated
                                            // subjects abort the whole send via the catch.
                                            switch (searchResult.subject)
                                            {
                                                case "0":
                                                    jsonSubject = "주소";
                                                    break;
                                                case "1":
                                                    jsonSubject = "주문금액";
                                                    break;
                                                case "2":
                                                    jsonSubject = "상세주소";
                                                    break;
                                                case "3":
                                                    jsonSubject = "메모";
                                                    break;
                                                case "4":
                                                    jsonSubject = "고객 전화번호";
                                                    break;
                                                case "5":
                                                    jsonSubject = "결제방법";
                                                    break;
                                                case "6":
                                                    jsonSubject = "배달팁";
                                                    break;
                                                case "7":
                                                    jsonSubject = "접수처";
                                                    break;
                                                case "8":
                                                    jsonSubject = "접수번호";
                                                    break;
                                            }
                                            jResult.Add(jsonSubject, searchResult.value);
                                        }

                                        // Sends only when at least one field was produced.
                                        if (jResult.Count > 0)
                                        {
                                            Logger.GetInstance.WriteLog("Received result from Server(*Server Filter) -> " + jResult.ToString());

                                            byte[] bytesSendMsg = System.Text.Encoding.Default.GetBytes(jResult.ToString());
                                            COPYDATASTRUCT copyDataStruct = new COPYDATASTRUCT();

                                            copyDataStruct.dwData = new IntPtr(COPY_DATA_RECV_ADDRESS_DATA);
                                            // cbData is the Default (system ANSI code page) byte
                                            // count of the JSON plus one, while lpData carries the
                                            // string itself.
                                            copyDataStruct.cbData = bytesSendMsg.Length + 1;
                                            copyDataStruct.lpData = jResult.ToString();

                                            UIntPtr msgResult;
                                            // WM_COPYDATA (0x4A) carries the COPYDATASTRUCT.
                                            // m_handle goes as the sending window, with
                                            // SMTO_NORMAL and a timeout argument of 5000.
                                            Utils.SendMessageTimeout(m_hwndParent, WM_COPYDATA, m_handle, ref copyDataStruct, Utils.SendMessageTimeoutFlags.SMTO_NORMAL, 5000, out msgResult);
                                            Logger.GetInstance.WriteLog("SendMessage to FoodShop with ServerFilter Parsing Result Data  -> Parent hwnd : " + m_hwndParent.ToString() + ", Result : " + msgResult.ToString());

                                            // Invoke runs the label update on the UI thread and
                                            // blocks this thread until it finishes.
                                            this.Invoke(new MethodInvoker(delegate ()
                                            {
                                                m_lb_CompleteParsingTime.Text = "- 마지막 영수증 내용 전송 시간 : " + DateTime.Now.ToString("HH시 mm분 ss초");
                                            }));

                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Returns after any OK response, whether or not fields were found, so the
                    // failure log below is reached only for other non-error statuses.
                    return;
                }
                Logger.GetInstance.WriteLog("Fail WebRequest to Server -> " + serverUrl);
            }
            catch (Exception ex)
            {
                Logger.GetInstance.WriteLog("ProcessingWithServer - Exception Error : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Parses the bytes locally: picks a filter by trigger text, extracts fields, expands the
        /// address, and then sends the same kind of JSON message as the server path.
        /// </summary>
        private void ProcessingWithLocalFilter(byte[] bytes)
        {
            try
            {
                StringBuilder strRawbytes = new StringBuilder(bytes.Length);

                for (int i = 0; i < bytes.Length; i++)
                {
                    strRawbytes.AppendFormat("{0} ", bytes[i]);
                }

                Logger.GetInstance.WriteLog("Raw Data (Length : " + strRawbytes.Length + ") ->  " + strRawbytes.ToString());

                // Check SpecialFilter
                foreach (FILTERS it in m_listFilterInfo)
                {
                    // Entries with a null or empty target are skipped, since every string contains
                    // the empty string.
                    if (it.target != null && it.target.Length > 0)
                    {
                        string strPrintChars = new string(Utils.ConvertSpecialChars(bytes, false));

                        // When several entries match, their clicks run in list order on the UI
                        // thread, so the last matching entry's radio button is clicked last.
                        if (strPrintChars.Contains(it.target) == true)
                        {
                            // Only the exact names "filter" and "filter2" have an effect; a
                            // matching entry with any other name is ignored.
                            if (it.filter_name.Equals("filter"))
                            {
                                this.Invoke(new MethodInvoker(delegate ()
                                {
                                    m_rb_SelectFilter01.PerformClick();
                                }));
                            }
                            else if (it.filter_name.Equals("filter2"))
                            {
                                this.Invoke(new MethodInvoker(delegate ()
                                {
                                    m_rb_SelectFilter02.PerformClick();
                                }));
                            }
                        }
                    }
                }

                // The character list built here is what SearchTextAll reads, so this call must
                // come first.
                this.MakeCharsToStringList(Utils.ConvertSpecialChars(bytes, false));
                List<SEARCH_RESULT> searchResults = this.SearchTextAll(false);

                RTN_ORG_ADDR rtn_org_addr = new RTN_ORG_ADDR();
                string strOrgAddr = "";
                // Only the first ADDR result is used; if none exists, an empty string is passed to
                // RequestSplitAddress.
                foreach (SEARCH_RESULT it in searchResults)
                {
                    if (it.subject.Equals("ADDR"))
                    {
                        strOrgAddr = it.value;
                        break;
                    }
                }
                this.RequestSplitAddress(strOrgAddr, ref rtn_org_addr);

                foreach (SEARCH_RESULT it in searchResults)
                {
                    if (it.subject.Equals("ADDR"))
                    {
                        it.value = rtn_org_addr.addr;
                    }
                    else if (it.subject.Equals("ADDR_DETAIL"))
                    {
                        // A non-empty detail is prefixed with the split address; for example, addr
                        // "Main St 12" and value "101-202" give "Main St 12 101-202". An empty
                        // detail is replaced by addr plus rtn_org_addr.detail instead.
                        if (it.value.Length > 0)
                            it.value = new StringBuilder().AppendFormat("{0} {1}", rtn_org_addr.addr, it.value).ToString();
                        else
                            it.value = new StringBuilder().AppendFormat("{0} {1}", rtn_org_addr.addr, rtn_org_addr.detail).ToString();
                    }
                }

                // 결과값
                JObject jResult = new JObject();

                // Subjects not listed get an empty key, and a repeated key makes JObject.Add
                // throw, so nothing is sent for that receipt.
                foreach (SEARCH_RESULT it in searchResults)
                {
                    string jsonSubject = "";
                    switch (it.subject)
                    {
                        case "ADDR":
                            jsonSubject = "주소";
                            break;
                        case "AMOUNT":
                            jsonSubject = "주문금액";
                            break;
                        case "ADDR_DETAIL":
                            jsonSubject = "상세주소";
                            break;
                        case "MEMO":
                            jsonSubject = "메모";
                            break;
                        case "TELNO":
                            jsonSubject = "고객 전화번호";
                            break;
                        case "PAY_METHOD":
                            jsonSubject = "결제방법";
                            break;
                    }
                    // The value written here is the rewritten one from the address step above, not
                    // the raw search text.
                    jResult.Add(jsonSubject, it.value);
                }

                if (jResult.Count > 0)
                {
                    Logger.GetInstance.WriteLog("Parsing Result (*Local Filter) -> " + jResult.ToString());

                    byte[] bytesSendMsg = System.Text.Encoding.Default.GetBytes(jResult.ToString());
                    COPYDATASTRUCT copyDataStruct = new COPYDATASTRUCT();

                    copyDataStruct.dwData = new IntPtr(COPY_DATA_RECV_ADDRESS_DATA);
                    copyDataStruct.cbData = bytesSendMsg.Length + 1;
                    copyDataStruct.lpData = jResult.ToString();

                    UIntPtr msgResult;
                    // Same WM_COPYDATA send as the server path; only the log text differs.
                    Utils.SendMessageTimeout(m_hwndParent, WM_COPYDATA, m_handle, ref copyDataStruct, Utils.SendMessageTimeoutFlags.SMTO_NORMAL, 5000, out msgResult);
                    Logger.GetInstance.WriteLog("SendMessage to FoodShop with LocalFilter Parsing Result Data  -> Parent hwnd : " + m_hwndParent.ToString() + ", Result : " + msgResult.ToString());

                    this.Invoke(new MethodInvoker(delegate ()
                    {
                        m_lb_CompleteParsingTime.Text = "- 마지막 영수증 내용 전송 시간 : " + DateTime.Now.ToString("HH시 mm분 ss초");
                    }));
                }

            }
            catch (Exception ex)
            {
                Logger.GetInstance.WriteLog("ProcessingWithLocalFilter - Exception Error : " + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Concatenates two arrays, so {1, 2} and {3} give {1, 2, 3}. A null argument throws while
        /// the result is being sized, before the try, so that exception reaches the caller.
        /// </summary>
        private byte[] MergeByte(byte[] first, byte[] second)
        {
            byte[] result = new byte[first.Length + second.Length];

            try
            {
                System.Buffer.BlockCopy(first, 0, result, 0, first.Length);
                System.Buffer.BlockCopy(second, 0, result, first.Length, second.Length);
            }
            catch (Exception ex)
            {
                Logger.GetInstance.WriteLog("MergeByte - Exception Error : " + ex.Message.ToString());
            }
            return result;
        }

        /// <summary>
        /// Naive byte search: for each start where the first byte matches, compares the rest from
        /// the last byte back to index 1. Reaching i == 0 means a full match. A pattern longer than
        /// src gives len &lt;= 0 and returns false. The pattern must be non-empty, because
        /// pattern[0] is read.
        /// </summary>
        private bool IsMatchedPattern(byte[] src, byte[] pattern)
        {
            {
                int sl = src.Length, pl = pattern.Length;
                // For src {1, 2, 3, 4} and pattern {2, 3}: len is 3; at x = 1, src[1] matches, the
                // inner loop checks src[2] == 3, i drops to 0, and the method returns true.
                for (int len = sl - pl + 1, i, x = 0; x < len; x++)
                {
                    if (src[x] == pattern[0])
                    {
                        for (i = pl - 1; i >= 1 && src[x + i] == pattern[i]; i--)
                            ;

                        if (i == 0)
                            return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the inverse of bUseServerFilter, so the local path runs whenever the server
        /// filter is off.
        /// </summary>
        public bool IsUseLocalFilter()
        {
            if (m_stINI_SETTINGS.bUseServerFilter == true)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        public bool IsAllowAllProcess()
        {
            if (m_stINI_SETTINGS.bAllowAllProcess == true)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// Appends a received chunk to the pending buffer, records the time and sender, and signals
        /// the waiting event. The first chunk is stored in m_AddBytes; every later chunk is merged
        /// into m_AllBytes, and m_AddBytes is zeroed and set back to null.
        /// </summary>
        public void InsertDataToQueue(byte[] bytes, string sSendProcessName)
        {
            try
            {
                Logger.GetInstance.WriteLog("Received Serial Data from " + sSendProcessName.ToString());

                // m_sSendProcessName set here is the value that ProcessingWithServer later reads
                // and replaces.
                m_dtSerialAccess = DateTime.Now;
                m_sSendProcessName = sSendProcessName;

                if (m_AllBytes != null)
                {
                    // The clone is needed because m_AllBytes is zeroed right after, and the merge
                    // must read the old contents. For example, with {1, 2} held and {3} arriving,
                    // m_AllBytes becomes {1, 2, 3}.
                    m_AddBytes = (byte[])m_AllBytes.Clone();
                    if (m_AllBytes != null)
                    {
                        // Array.Clear zeroes the old buffer before the reference is dropped, so
                        // the old bytes do not linger in that array.
                        Array.Clear(m_AllBytes, 0, m_AllBytes.Length);
                        m_AllBytes = null;
                    }
                    m_AllBytes = MergeByte(m_AddBytes, bytes);

                    if (m_AddBytes != null)
                    {
                        Array.Clear(m_AddBytes, 0, m_AddBytes.Length);
                        m_AddBytes = null;
                    }
                }
                else if (m_AddBytes != null)
                {
                    if (m_AllBytes != null)
                    {
                        Array.Clear(m_AllBytes, 0, m_AllBytes.Length);
                        m_AllBytes = null;
                    }
                    m_AllBytes = MergeByte(m_AddBytes, bytes);

                    if (m_AddBytes != null)
                    {
                        Array.Clear(m_AddBytes, 0, m_AddBytes.Length);
                        m_AddBytes = null;
                    }
                }
                else
                {
                    // Clones the chunk because the caller's array is otherwise kept by reference.
                    m_AddBytes = (byte[])bytes.Clone();
                }

                // The event is set only after the buffers are updated, so a waiter sees the merged
                // data.
                m_CollecterThreadEvent.Set();
            }
            catch (Exception ex)
            {
                Logger.GetInstance.WriteLog("InsertDataToQueue - Exception Error : " + ex.Message.ToString());
            }
        }


        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        //  Clean up any resources being used.

        protected override void Dispose(bool disposing)
        {
            // Owned components are disposed only on an explicit Dispose, not from a finalizer; the
            // base class then releases the window.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
