/*
 * Switches the form between a server-filter layout and a local-filter layout, registers or removes
 * server presets, saves and edits local filter definitions, and runs those filters over a receipt.
 * MakeCharsToStringList splits a receipt's characters into lines in m_ListData. SearchTextAll then
 * scans those lines with each entry of m_listFilterInfo. The two filter radio buttons pick the
 * filter index and the item radio buttons pick the subject index, and that pair decides which
 * FILTER_INFO the edit controls show. Each server call posts JSON to a path under sDebugServerUrl,
 * or to the built-in host when that setting is empty, first replaces the process-wide certificate
 * callback, and logs any exception instead of rethrowing it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Interop.hhdspmcLib;
using System.Threading.Tasks;
using System.Net;
using System.IO;
using System.Security.Cryptography;

using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;


namespace mivaNix
{
    public partial class MainForm : Form, _ISerialMonitorEvents
    {
        /// <summary>
        /// Shows either the preset controls or the local-filter editing controls and resizes the
        /// form to fit. Any other UI_TYPE value leaves the layout as it is.
        /// </summary>
        private void ChangeUI(UI_TYPE eUIType)
        {
            switch (eUIType)
            {
                // Server mode keeps only the preset group and the two checkboxes visible, shrinks
                // the setting group to 125 pixels high and sets the client area to 1000 by 355.
                case UI_TYPE.USE_SERVER_FILTER_TYPE:
                    m_gb_PresetAddRemove.Visible = true;
                    m_gb_SelectFilterNSetting.Visible = false;
                    m_gb_SelectFilterItem.Visible = false;
                    m_gb_DeleteText.Visible = false;
                    m_gb_FindOption.Visible = false;
                    m_gb_SearchText01.Visible = false;
                    m_gb_SearchText02.Visible = false;
                    m_bt_SaveLocalFilter.Visible = false;
                    m_bt_ConfirmApplyedLocalFilter.Visible = false;
                    m_richTextBox.Visible = false;
                    m_bt_ClearUIData.Visible = false;

                    m_gb_Setting.Size = new Size(640, 125);

                    this.ClientSize = new Size(1000, 355);
                    this.m_chkViewReceiptString.Visible = true;
                    this.m_cbAllowAllProcess.Visible = true;

                    m_btReadTxt.SetBounds(680, 180, 300, 23);

                    break;
                // Local mode stacks the groups at fixed offsets inside the setting group, which
                // grows to 525 pixels high in a 1000 by 580 client area, and it hides the two
                // checkboxes that server mode shows.
                case UI_TYPE.USE_LOCAL_FILTER_TYPE:
                    m_gb_PresetAddRemove.Visible = false;
                    m_gb_SelectFilterNSetting.Visible = true;
                    m_gb_SelectFilterNSetting.SetBounds(6, 71, 624, 73);
                    m_gb_SelectFilterItem.Visible = true;
                    m_gb_SelectFilterItem.SetBounds(6, 140, 624, 34);
                    m_gb_FindOption.Visible = true;
                    m_gb_FindOption.SetBounds(6, 168, 624, 127);
                    m_gb_SearchText01.Visible = true;
                    m_gb_SearchText02.Visible = true;
                    m_gb_DeleteText.Visible = true;
                    m_gb_DeleteText.SetBounds(6, 294, 624, 180);
                    m_bt_SaveLocalFilter.Visible = true;
                    m_bt_SaveLocalFilter.SetBounds(679, 535, 150, 23);
                    m_bt_ConfirmApplyedLocalFilter.Visible = true;
                    m_bt_ConfirmApplyedLocalFilter.SetBounds(832, 535, 150, 23);
                    m_richTextBox.Visible = true;
                    m_bt_ClearUIData.Visible = true;

                    m_gb_Setting.Size = new Size(640, 525);

                    this.ClientSize = new Size(1000, 580);
                    this.m_chkViewReceiptString.Visible = false;
                    this.m_cbAllowAllProcess.Visible = false;

                    m_btReadTxt.SetBounds(370, 535, 300, 23);

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Maps combo indexes 1 to 5 to preset names. Index 0, any higher index and -1 (nothing
        /// selected) all give an empty string, which both callers treat as an invalid choice.
        /// </summary>
        private String ConvertSelectedPresetName()
        {
            String sPresetName = "";
            switch(m_cb_PresetList.SelectedIndex)
            {
                case 1:
                    sPresetName = "Preset1";
                    break;
                case 2:
                    sPresetName = "PresetLotte";
                    break;
                case 3:
                    sPresetName = "PresetFoodTech";
                    break;
                case 4:
                    sPresetName = "PresetKyochon";
                    break;
                case 5:
                    sPresetName = "PresetYoGiYoPC";
                    break;
                default:
                    sPresetName = "";
                    return sPresetName;
            }

            return sPresetName;
        }
                 
        private void AddPreset_OnClick(object sender, EventArgs e)
        {
            Logger.GetInstance.WriteLog("User Clicked : Add Preset");

            // Index 0 gets its own warning. The empty-name check below catches -1 and any index
            // above 5.
            if (m_cb_PresetList.SelectedIndex == 0)
            {
                MessageBox.Show(new System.Windows.Forms.Form { TopMost = true }, "추가 할 서버 필터를 선택 해주세요.", "예시배송 영수증 접수 플러그인", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            String sPresetName = ConvertSelectedPresetName();
            if(sPresetName.Length < 1)
            {
                MessageBox.Show(new System.Windows.Forms.Form { TopMost = true }, "정의 되지 않은 서버 필터를 선택했습니다. 다시 선택해주세요.", "예시배송 영수증 접수 플러그인", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                PortData pdInfo = new PortData();
                pdInfo.cccode = m_stSHOP_INFO.sCCCode.ToString();
                pdInfo.shop_cd = m_stSHOP_INFO.sShopCode.ToString();
                // Add and remove post to the same SetPreset endpoint. The only difference is this
                // "Y|" prefix, where RemovePreset_OnClick uses "N|".
                pdInfo.data = "Y|" + sPresetName;

                string postSerializedJsonString = Newtonsoft.Json.JsonConvert.SerializeObject(pdInfo);
                var httpContent = Encoding.UTF8.GetBytes(postSerializedJsonString);


                System.Net.ServicePointManager.ServerCertificateValidationCallback = delegate (object s, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors) { return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None; };

                string sURL = "";
                if (m_stINI_SETTINGS.sDebugServerUrl.Length > 0)
                {
                    sURL = m_stINI_SETTINGS.sDebugServerUrl;
                    sURL += "/SetPreset";
                }
                else
                {
                    sURL = "https://receipt-server.example:8734/SetPreset";
                }

                var myHttpWebRequest = (HttpWebRequest)WebRequest.Create(sURL);

                myHttpWebRequest.Method = "POST";
                myHttpWebRequest.ContentType = "application/json";
                myHttpWebRequest.ContentLength = httpContent.Length;

                using (Stream stream = myHttpWebRequest.GetRequestStream())
                {
                    stream.Write(httpContent, 0, httpContent.Length);
                }

                // GetResponse throws WebException for error statuses, so those go to the catch,
                // and the else branch below is reached only for other non-OK statuses.
                var response = (HttpWebResponse)myHttpWebRequest.GetResponse();
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    using (StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    {

                        using (StringReader stringReader = new StringReader(sr.ReadToEnd()))
                        {
                            using (JsonReader reader = new JsonTextReader(stringReader))
                            {
                                JsonSerializer serial = new JsonSerializer();
                                RESULT result = serial.Deserialize<RESULT>(reader);
                                if (result != null)
                                {
                                    // Only result_code "0" is reported to the user. Any other
                                    // code, or a null result, ends silently with no log line. A
                                    // null result_code throws and is logged by the catch.
                                    if (result.result_code.Equals("0"))
                                    {
                                        Logger.GetInstance.WriteLog("Add Preset -> Success");
                                        MessageBox.Show(new System.Windows.Forms.Form { TopMost = true }, "서버 필터 등록을 성공하였습니다.\r\n필터 이름 : " + m_cb_PresetList.SelectedItem.ToString(), "예시배송 영수증 접수 플러그인", MessageBoxButtons.OK, MessageBoxIcon.Information);

                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    Logger.GetInstance.WriteLog("Fail WebRequest to Server -> " + sURL);

                }
            }
            catch (Exception ex)
            {
                Logger.GetInstance.WriteLog("AddPreset_OnClick - Exception Error : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Mirrors AddPreset_OnClick but posts "N|" with the preset name. It also shows a
        /// confirmation box only for result_code "0".
        /// </summary>
        private void RemovePreset_OnClick(object sender, EventArgs e)
        {
            Logger.GetInstance.WriteLog("User Clicked : Remove Preset");

            // Index 0 and an unmapped index both get the same warning here, before any request is
            // built.
            if (m_cb_PresetList.SelectedIndex == 0 || ConvertSelectedPresetName().Length < 1)
            {
                MessageBox.Show(new System.Windows.Forms.Form { TopMost = true }, "제거 할 서버 필터를 선택 해주세요.", "예시배송 영수증 접수 플러그인", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            String sPresetName = ConvertSelectedPresetName();
            if (sPresetName.Length < 1)
            {
                MessageBox.Show(new System.Windows.Forms.Form { TopMost = true }, "정의 되지 않은 서버 필터를 선택했습니다. 다시 선택해주세요.", "예시배송 영수증 접수 플러그인", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            try
            {

                PortData pdInfo = new PortData();
                pdInfo.cccode = m_stSHOP_INFO.sCCCode.ToString();
                pdInfo.shop_cd = m_stSHOP_INFO.sShopCode.ToString();
                pdInfo.data = "N|" + sPresetName;

                string postSerializedJsonString = Newtonsoft.Json.JsonConvert.SerializeObject(pdInfo);
                var httpContent = Encoding.UTF8.GetBytes(postSerializedJsonString);


                System.Net.ServicePointManager.ServerCertificateValidationCallback = delegate (object s, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors) { return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None; };

                string sURL = "";
                if (m_stINI_SETTINGS.sDebugServerUrl.Length > 0)
                {
                    sURL = m_stINI_SETTINGS.sDebugServerUrl;
                    sURL += "/SetPreset";
                }
                else
                {
                    sURL = "https://receipt-server.example:8734/SetPreset";
                }

                var myHttpWebRequest = (HttpWebRequest)WebRequest.Create(sURL);

                myHttpWebRequest.Method = "POST";
                myHttpWebRequest.ContentType = "application/json";
                myHttpWebRequest.ContentLength = httpContent.Length;

                using (Stream stream = myHttpWebRequest.GetRequestStream())
                {
                    stream.Write(httpContent, 0, httpContent.Length);
                }

                var response = (HttpWebResponse)myHttpWebRequest.GetResponse();
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    using (StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    {

                        using (StringReader stringReader = new StringReader(sr.ReadToEnd()))
                        {
                            using (JsonReader reader = new JsonTextReader(stringReader))
                            {
                                JsonSerializer serial = new JsonSerializer();
                                RESULT result = serial.Deserialize<RESULT>(reader);
                                if (result != null)
                                {
                                    if (result.result_code.Equals("0"))
                                    {
                                        Logger.GetInstance.WriteLog("Remove Preset -> Success");
                                        MessageBox.Show(new System.Windows.Forms.Form { TopMost = true }, "서버 필터 제거에 성공 하였습니다.\r\n필터 이름 : " + m_cb_PresetList.SelectedItem.ToString(), "예시배송 영수증 접수 플러그인", MessageBoxButtons.OK, MessageBoxIcon.Information);

                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    Logger.GetInstance.WriteLog("Fail WebRequest to Server -> " + sURL);
 
                }
            }
            catch (Exception ex)
            {
                Logger.GetInstance.WriteLog("RemovePreset_OnClick - Exception Error : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Writes the selected local filter to an INI file and then posts it to SetShopFilter.
        /// Failures inside the try are only logged, with no message box.
        /// </summary>
        private void m_btSaveLocalFilter_Click(object sender, EventArgs e)
        {
            Logger.GetInstance.WriteLog("User Clicked : Save Local Filter");

            // At least one of the two filter radio buttons must be checked, because the saved
            // entry is picked by GetCurrentReceipt.
            if (!m_rb_SelectFilter01.Checked && !m_rb_SelectFilter02.Checked)
            {
                MessageBox.Show(new System.Windows.Forms.Form { TopMost = true }, "저장 할 로컬 필터 항목을 선택 해주세요.", "예시배송 영수증 접수 플러그인", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The target text box is only checked for being non-empty. The TARGET value written
            // below comes from the in-memory filter, not from this box.
            if (m_tb_Target.TextLength < 1)
            {
                MessageBox.Show(new System.Windows.Forms.Form { TopMost = true }, "[필터 선택 및 설정]의 포함 기준 문자열이 빈 값입니다.", "예시배송 영수증 접수 플러그인", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                // The index is 1 when the second filter radio button is checked and 0 otherwise,
                // so m_listFilterInfo must hold an entry at that index.
                int nFilterIndex = GetCurrentReceipt();
                FILTERS filter = m_listFilterInfo[nFilterIndex];

                String sCurPath = Directory.GetCurrentDirectory();

                // The file is named after filter_name in the process's working directory, which is
                // not necessarily the executable's folder. A filter named "filter" writes
                // "filter.ini".
                string fileName = filter.filter_name + ".ini";
                string inipath = Path.Combine(sCurPath, fileName);

                // Each FILTER_INFO gets an INI section named by its subject text, with one key per
                // field. Two entries with the same subject would write into the same section, so
                // the later one overwrites the earlier one.
                for (int i = 0; i < filter.FilterList.Count; i++)
                {
                    FILTER_INFO filter_info = filter.FilterList[i];

                    string subject = filter_info.subject.ToString();
                    Utils.WritePrivateProfileString(subject, "method", filter_info.method.ToString(), inipath);
                    Utils.WritePrivateProfileString(subject, "searchtext", filter_info.searchText, inipath);
                    Utils.WritePrivateProfileString(subject, "locator", filter_info.locator, inipath);
                    Utils.WritePrivateProfileString(subject, "updown", filter_info.updown, inipath);
                    Utils.WritePrivateProfileString(subject, "lineno", filter_info.lineNo.ToString(), inipath);
                    Utils.WritePrivateProfileString(subject, "special1", filter_info.special1, inipath);
                    Utils.WritePrivateProfileString(subject, "special2", filter_info.special2, inipath);
                    Utils.WritePrivateProfileString(subject, "special3", filter_info.special3, inipath);
                    Utils.WritePrivateProfileString(subject, "special4", filter_info.special4, inipath);
                    Utils.WritePrivateProfileString(subject, "special5", filter_info.special5, inipath);
                }

                Utils.WritePrivateProfileString("TARGET", "TARGET", filter.target, inipath);
                // CR is written from the checkbox's current state as "Y" or "N".
                // ReadSubjectFromFilter turns "Y" back into a checked box.
                Utils.WritePrivateProfileString("TARGET", "CR", m_chkbox_AddNewLine.Checked ? "Y" : "N", inipath);

                FilterData FilterStringInfo = new FilterData();
                FilterStringInfo.cccode = m_stSHOP_INFO.sCCCode.ToString();
                FilterStringInfo.shop_cd = m_stSHOP_INFO.sShopCode.ToString();
                FilterStringInfo.Filter = filter;

                // The whole FILTERS object, including every FILTER_INFO, is serialized along with
                // the shop codes.
                string postSerializedJsonString = Newtonsoft.Json.JsonConvert.SerializeObject(FilterStringInfo);
                var httpContent = Encoding.UTF8.GetBytes(postSerializedJsonString);


                System.Net.ServicePointManager.ServerCertificateValidationCallback = delegate (object s, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors) { return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None; };

                string sURL = "";
                if (m_stINI_SETTINGS.sDebugServerUrl.Length > 0)
                {
                    sURL = m_stINI_SETTINGS.sDebugServerUrl;
                    sURL += "/SetShopFilter";
                }
                else
                {
                    sURL = "https://receipt-server.example:8734/SetShopFilter";
                }

                var myHttpWebRequest = (HttpWebRequest)WebRequest.Create(sURL);

                myHttpWebRequest.Method = "POST";

                myHttpWebRequest.ContentType = "application/json; ; charset=utf-8 ";

                myHttpWebRequest.ContentLength = httpContent.Length;

                using (Stream stream = myHttpWebRequest.GetRequestStream())
                {
                    stream.Write(httpContent, 0, httpContent.Length);
                }

                // Any OK status counts as success. The response body is read, but its content does
                // not affect the outcome.
                var response = (HttpWebResponse)myHttpWebRequest.GetResponse();
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var responseString = new StreamReader(response.GetResponseStream()).ReadToEnd();
                    
                    Logger.GetInstance.WriteLog("SetShopFilter -> Success");
                    MessageBox.Show(new System.Windows.Forms.Form { TopMost = true }, "로컬 필터 정보 저장이 완료되었습니다.", "예시배송 영수증 접수 플러그인", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    Logger.GetInstance.WriteLog("Fail WebRequest to Server -> " + sURL);
                    MessageBox.Show(new System.Windows.Forms.Form { TopMost = true }, "서버에 로컬 필터 정보를 전송하는데 실패 했습니다.", "예시배송 영수증 접수 플러그인", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                // Reached only when no exception was thrown, so the response is not closed on the
                // exception path.
                response.Close();
            }
            catch (Exception ex)
            {
                Logger.GetInstance.WriteLog("SaveLocalFilter_OnClick - Exception Error : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Builds one SEARCH_RESULT per FILTER_INFO of every filter whose target appears in
        /// m_ListData. It returns null if an exception occurs.
        /// </summary>
        private List<SEARCH_RESULT> SearchTextAll(bool bClickedBtn = false)
        {
            List<SEARCH_RESULT> searchResults = new List<SEARCH_RESULT>();
            searchResults.Clear();

            try
            {
                foreach (FILTERS filters in m_listFilterInfo)
                {
                    bool hasTarget = true;

                    // A filter with an empty target is skipped entirely, because all of its work
                    // sits inside this check. A null target throws, and the method then returns
                    // null.
                    if (filters.target.Length > 0)
                    {
                        hasTarget = false;

                        // The target must occur within a single line. Text that spans a line break
                        // never matches here, even though ProcessingWithLocalFilter's target check
                        // runs on the unsplit text.
                        for (int n = 0; n < m_ListData.Count; n++)
                        {
                            if (m_ListData[n].Contains(filters.target))
                            {
                                hasTarget = true;
                            }
                        }

                        if (!hasTarget)
                        {
                            continue;
                        }


                        // Results from every matching filter are appended in list order. If two
                        // filters match, their subjects repeat, and the local JSON step rejects
                        // repeated subjects.
                        foreach (FILTER_INFO fi in filters.FilterList)
                        {
                            // Method -1 yields an empty value for its subject. Methods 1 and 2
                            // search, and any other method adds no result for that entry.
                            if (fi.method == -1)
                            {
                                SEARCH_RESULT ss = new SEARCH_RESULT();
                                ss.subject = fi.subject.ToString();
                                ss.value = "";
                                searchResults.Add(ss);
                            }
                            else if (fi.method == 1)
                            {
                                // Whatever FindString returns for searchText has the specials
                                // removed and then passes through RemovePrespace and
                                // RemoveEndspace.
                                string result = Utils.FindString(m_ListData, fi.searchText);
                                result = RemoveSpecials(result, fi);
                                result = Utils.RemovePrespace(result);
                                result = Utils.RemoveEndspace(result);
                                SEARCH_RESULT ss = new SEARCH_RESULT();
                                ss.subject = fi.subject.ToString();
                                ss.value = result;

                                searchResults.Add(ss);
                            }
                            else if (fi.method == 2)
                            {
                                // Method 2 finds the locator's line and then takes the line lineNo
                                // rows above it when updown is "u", or below it for any other
                                // value.
                                int pos = Utils.FindStringPos(m_ListData, fi.locator);

                                if (pos == -1 || (fi.updown.Equals("u") ? pos - fi.lineNo < 0 : pos + fi.lineNo >= m_ListData.Count))
                                {
                                    SEARCH_RESULT ss = new SEARCH_RESULT();
                                    ss.subject = fi.subject.ToString();
                                    ss.value = "";
                                    searchResults.Add(ss);
                                }
                                else
                                {
                                    String addr;
                                    if (fi.updown.Equals("u"))
                                        addr = m_ListData[pos - fi.lineNo];
                                    else
                                        addr = m_ListData[pos + fi.lineNo];
                                    addr = RemoveSpecials(addr, fi);
                                    addr = Utils.RemovePrespace(addr);
                                    addr = Utils.RemoveEndspace(addr);
                                    SEARCH_RESULT ss = new SEARCH_RESULT();
                                    ss.subject = fi.subject.ToString();
                                    ss.value = addr;

                                    searchResults.Add(ss);
                                }
                            }
                        }
                    }
                }

                // The popup runs on a separate task that is not awaited, so the results are
                // returned at once and the box appears afterwards.
                Task.Factory.StartNew(() =>
                {
                    // Only button-driven calls pass true; ProcessingWithLocalFilter passes false.
                    // The form must also be fully opaque for the popup to show.
                    if (this.Opacity == 1 && bClickedBtn == true)
                    {
                        String sSearchResult = "";
                        foreach (SEARCH_RESULT ss in searchResults)
                        {
                            sSearchResult += ss.subject.ToString() + " : " + ss.value.ToString() + "\r\n";
                        }

                        // Each pattern ends in " : ", so "ADDR : " leaves "ADDR_DETAIL : "
                        // untouched. For example, "ADDR_DETAIL : 101" becomes "■ 상세 주소 : 101".
                        sSearchResult = sSearchResult.Replace("ADDR : ", "■ 주소 : ");
                        sSearchResult = sSearchResult.Replace("ADDR_DETAIL : ", "■ 상세 주소 : ");
                        sSearchResult = sSearchResult.Replace("AMOUNT : ", "■ 주문 금액 : ");
                        sSearchResult = sSearchResult.Replace("MEMO : ", "■ 메모 : ");
                        sSearchResult = sSearchResult.Replace("TELNO : ", "■ 고객 전화번호 : ");
                        sSearchResult = sSearchResult.Replace("PAY_METHOD : ", "■ 결제 수단 : ");

                        MessageBox.Show(new System.Windows.Forms.Form { TopMost = true }, sSearchResult.ToString(), "예시배송 영수증 접수 플러그인", MessageBoxButtons.OK, MessageBoxIcon.None);
                    }
                });

                return searchResults;
            }
            catch (Exception ex)
            {
                Logger.GetInstance.WriteLog("SearchTextAll - Exception Error : " + ex.Message.ToString());
            }

            // Reached only after an exception, so callers receive null instead of a list.
            return null;
        }

        /// <summary>
        /// Strips up to five configured strings from the text, in order from special1 to special5.
        /// </summary>
        private string RemoveSpecials(string str, FILTER_INFO filter)
        {
            string ret = str;
            try
            {
                // Empty specials are skipped because String.Replace throws on an empty search
                // string. For example, "Tel: 010-1234" with special1 "Tel:" and special2 "-"
                // becomes " 0101234".
                if (filter.special1.Length > 0)
                {
                    ret = ret.Replace(filter.special1, "");
                }

                if (filter.special2.Length > 0)
                {
                    ret = ret.Replace(filter.special2, "");
                }

                if (filter.special3.Length > 0)
                {
                    ret = ret.Replace(filter.special3, "");
                }

                if (filter.special4.Length > 0)
                {
                    ret = ret.Replace(filter.special4, "");
                }

                if (filter.special5.Length > 0)
                {
                    ret = ret.Replace(filter.special5, "");
                }
            }
            catch (Exception ex)
            {
                Logger.GetInstance.WriteLog("RemoveSpecials - Exception Error : " + ex.Message.ToString());
            }

            // After an exception, such as a null special, the text is returned with only the
            // removals done before the failure.
            return ret;
        }

        /// <summary>
        /// Posts the address to AddrSplitter and copies the split parts into rtnAddr. On any
        /// failure rtnAddr is left unchanged, so the caller keeps its default values.
        /// </summary>
        private void RequestSplitAddress(string address, ref RTN_ORG_ADDR rtnAddr)
        {
            try
            {
                ORG_ADDR rg = new ORG_ADDR();
                rg.addr = address;

                string postSerializedJsonString = Newtonsoft.Json.JsonConvert.SerializeObject(rg);
                var httpContent = Encoding.UTF8.GetBytes(postSerializedJsonString);


                System.Net.ServicePointManager.ServerCertificateValidationCallback = delegate (object s, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors) { return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None; };

                string sURL = "";
                if (m_stINI_SETTINGS.sDebugServerUrl.Length > 0)
                {
                    sURL = m_stINI_SETTINGS.sDebugServerUrl;
                    sURL += "/AddrSplitter";
                }
                else
                {
                    sURL = "https://receipt-server.example:8734/AddrSplitter";
                }

                var myHttpWebRequest = (HttpWebRequest)WebRequest.Create(sURL);

                myHttpWebRequest.Method = "POST";

                myHttpWebRequest.ContentType = "application/json; ; charset=utf-8 ";

                myHttpWebRequest.ContentLength = httpContent.Length;

                using (Stream stream = myHttpWebRequest.GetRequestStream())
                {
                    stream.Write(httpContent, 0, httpContent.Length);
                }

                var response = (HttpWebResponse)myHttpWebRequest.GetResponse();
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    using (StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    {

                        using (StringReader stringReader = new StringReader(sr.ReadToEnd()))
                        {
                            using (JsonReader reader = new JsonTextReader(stringReader))
                            {
                                JsonSerializer serial = new JsonSerializer();
                                RTN_ORG_ADDR result = serial.Deserialize<RTN_ORG_ADDR>(reader);
                                if (result != null)
                                {
                                    // Only addr and detail are copied from the response. The ADDR
                                    // and ADDR_DETAIL rewrite in ProcessingWithLocalFilter uses
                                    // these two values.
                                    rtnAddr.addr = result.addr;
                                    rtnAddr.detail = result.detail;
                                }
                            }
                        }
                    }
                }
                else
                {
                    Logger.GetInstance.WriteLog("Fail WebRequest to Server -> " + sURL);
                }
            }
            catch (Exception ex)
            {
                Logger.GetInstance.WriteLog("RequestSplitAddress - Exception Error : " + ex.Message.ToString());
            }
        }



        /// <summary>
        /// Rebuilds m_ListData from the characters, one entry per line, and shows the lines in the
        /// rich text box. SearchTextAll reads this list.
        /// </summary>
        private void MakeCharsToStringList(char[] chars)
        {
            try
            {
                // The list is created once and then cleared on each call, so after the first
                // receipt it is never null again.
                if (m_ListData == null)
                {
                    m_ListData = new List<string>();
                }
                else
                {
                    m_ListData.Clear();
                }

                string strLine = new string(chars);
                // Splitting on '\n' alone leaves any '\r' at the end of each line, and trailing
                // text ending in '\n' adds an empty last entry. For example, "A\r\nB\n" gives
                // "A\r", "B" and "".
                string[] strSplit = strLine.Split('\n');

                // With the checkbox checked, every '\r' is removed from each line, so the example
                // above gives "A", "B" and "".
                if (m_chkbox_AddNewLine.Checked)
                {
                    for (int n = 0; n < strSplit.Length; n++)
                    {
                        string strTemp = strSplit[n].Replace("\r", "");
                        m_ListData.Add(strTemp);
                    }
                }
                else
                {
                    for (int n = 0; n < strSplit.Length; n++)
                    {
                        m_ListData.Add(strSplit[n]);
                    }
                }

                StringBuilder sb = new StringBuilder();

                foreach (String s in m_ListData)
                {
                    sb.AppendFormat("{0}{1}", s, Environment.NewLine);
                }

                // Invoke blocks until the UI thread has filled the rich text box, so the display
                // matches m_ListData before the search that follows.
                this.Invoke((MethodInvoker)delegate ()
                {
                    m_richTextBox.Text = (sb.ToString());
                    sb = null;
                });
            }
            catch (Exception ex)
            {
                Logger.GetInstance.WriteLog("MakeCharsToStringList - Exception Error : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Re-runs the local filters over the last receipt and shows the results in a popup.
        /// </summary>
        private void m_btConfirmApplyedLocalFilter_Click(object sender, EventArgs e)
        {
            Logger.GetInstance.WriteLog("User Clicked : Confirm Applyed Local Filter");

            // m_ListData stays null until a receipt has passed through MakeCharsToStringList.
            if (m_ListData == null)
            {
                MessageBox.Show(new System.Windows.Forms.Form { TopMost = true }, "유입 된 영수증 데이터가 없어서 필터링 할 수 없습니다.", "예시배송 영수증 접수 플러그인", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // ReadLocalFilterInfoFromINI runs before the search, and passing true lets
            // SearchTextAll show its popup.
            ReadLocalFilterInfoFromINI();

            SearchTextAll(true);

        }

        /// <summary>
        /// Loads the filter's target and CR flag into the controls and returns one of its
        /// FILTER_INFO entries.
        /// </summary>
        private FILTER_INFO ReadSubjectFromFilter(int nFilterNo)
        {
            // The returned entry is FilterList[1] when the second filter radio button is checked
            // and FilterList[0] otherwise, regardless of nFilterNo.
            int nSubjectNo = 0;
            if (m_rb_SelectFilter02.Checked)
            {
                nSubjectNo = 1;
            }

            FILTERS filter = m_listFilterInfo[nFilterNo];
            m_tb_Target.Text = filter.target;

            // A null CR is treated as "N", so the new-line checkbox ends up unchecked.
            if (filter.CR == null)
                filter.CR = "N";

            m_chkbox_AddNewLine.Checked = filter.CR.Equals("Y") ? true : false;
            return m_listFilterInfo[nFilterNo].FilterList[nSubjectNo];
        }


        /// <summary>
        /// CheckedChanged fires both for the radio button being checked and for the one being
        /// unchecked, so this runs for each of them.
        /// </summary>
        private void SelectFilter_OnCheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // Senders that are not RadioButtons give null from the cast and are ignored.
                RadioButton rb = sender as RadioButton;

                if (rb != null)
                {
                    m_rb_FilterItem_Addr.Checked = true;
                    // The radio button's Tag must hold the filter index as integer text. A null or
                    // non-numeric Tag throws and is logged.
                    ReadSubjectFromFilter(System.Convert.ToInt32(rb.Tag.ToString()));
                    m_rb_FilterItem_Addr.PerformClick();
                }
            }
            catch (Exception ex)
            {
                Logger.GetInstance.WriteLog("SelectFilter_OnCheckedChanged - Exception Error : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Shows the FILTER_INFO for the currently selected filter and subject in the edit
        /// controls.
        /// </summary>
        private void FilterItem_OnCheckedChanged(object sender, EventArgs e)
        {
            if (sender is RadioButton)
            {
                // The FILTER value cast to int is used directly as the FilterList index. If no
                // item is checked, that value is FILTER.MAX.
                int subject = CurrentSubjectInt();
                FILTER_INFO fi = m_listFilterInfo[GetCurrentReceipt()].FilterList[subject];

                SetFilterInfoToControl(fi);
            }
        }

        private void SetFilterInfoToControl(FILTER_INFO fi)
        {
            m_tb_SearchText01.Text = fi.searchText;
            m_tb_SearchText02.Text = fi.locator;
            m_tb_SearchText03.Text = fi.lineNo.ToString();

            // Any updown value other than "d" selects the upper button, while SearchTextAll reads
            // upward only for "u".
            if (fi.updown.Equals("d"))
            {
                m_rb_SearchText02_Lower.Checked = true;
            }
            else
            {
                m_rb_SearchText02_Upper.Checked = true;
            }

            m_tb_DeleteText01.Text = fi.special1;
            m_tb_DeleteText02.Text = fi.special2;
            m_tb_DeleteText03.Text = fi.special3;
            m_tb_DeleteText04.Text = fi.special4;
            m_tb_DeleteText05.Text = fi.special5;
        }

        /// <summary>
        /// Returns 1 when the second filter radio button is checked and 0 otherwise, including when
        /// neither is checked.
        /// </summary>
        private int GetCurrentReceipt()
        {
            int nFilterNo = 0;
            try
            {
                if (m_rb_SelectFilter02.Checked)
                {
                    nFilterNo = 1;
                }
            }
            catch (Exception ex)
            {
                Logger.GetInstance.WriteLog("GetCurrentReceipt - Exception Error : " + ex.Message.ToString());
            }

            return nFilterNo;
        }

        private int CurrentSubjectInt()
        {
            return (int)CurrentSubject();
        }
        /// <summary>
        /// Checks the item radio buttons in a fixed order, and the first checked one wins.
        /// FILTER.MAX is returned when none is checked.
        /// </summary>
        private FILTER CurrentSubject()
        {
            try
            {
                if (m_rb_FilterItem_Addr.Checked)
                {
                    return FILTER.ADDR;
                }
                else if (m_rb_FilterItem_Amount.Checked)
                {
                    return FILTER.AMOUNT;
                }
                else if (m_rb_FilterItem_DetailAddr.Checked)
                {
                    return FILTER.ADDR_DETAIL;
                }
                else if (m_rb_FilterItem_Memo.Checked)
                {
                    return FILTER.MEMO;
                }
                else if (m_rb_FilterItem_CustTel.Checked)
                {
                    return FILTER.TELNO;
                }
                else if (m_rb_FilterItem_Payment.Checked)
                {
                    return FILTER.PAY_METHOD;
                }
            }
            catch (Exception ex)
            {
                Logger.GetInstance.WriteLog("CurrentSubject - Exception Error : " + ex.Message.ToString());
            }

            return FILTER.MAX;
        }

        /// <summary>
        /// Runs method 1 for the selected filter against the current receipt lines. m_ListData must
        /// already have been filled.
        /// </summary>
        private void SearchMethod1()
        {
            try
            {
                if (m_ListData == null)
                {
                    MessageBox.Show(new System.Windows.Forms.Form { TopMost = true }, "유입 된 영수증 데이터가 없어서 필터링 할 수 없습니다.", "예시배송 영수증 접수 플러그인", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                int FilterNo = GetCurrentReceipt();
                FILTERS filter = m_listFilterInfo[FilterNo];

                // SearchTextItem runs only when SetMethod returns true for method 1.
                if (SetMethod(filter, 1))
                    SearchTextItem();
            }
            catch (Exception ex)
            {
                Logger.GetInstance.WriteLog("SearchMethod1 - Exception Error : " + ex.Message.ToString());
            }
        }
    }
}
