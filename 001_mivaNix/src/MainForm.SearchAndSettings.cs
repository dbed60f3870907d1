/*
 * Provides the filter-editing UI, settings toggles and test-input paths for the receipt form.
 * SetMethod copies the target, newline flag, search mode and delete texts from the text boxes into
 * the selected receipt's FILTERS entry. SearchTextItem then applies that entry to the captured
 * lines in m_ListData to preview the extracted value. The device-event-log and allow-all-process
 * flags are kept in m_stINI_SETTINGS and also written to the INI file at m_sINIFilePath. Typed
 * test data and label-delimited receipt text are turned into a JSON object keyed by field label
 * and sent to the window m_hwndParent as WM_COPYDATA. The server-filter methods POST the shop
 * codes to a filter service to read or change the shop's presets.
 */
using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Interop.hhdspmcLib;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace mivaNix
{
	public partial class MainForm : Form, _ISerialMonitorEvents
	{
		/// <summary>
		/// Validates the UI input and writes it into filterInfo's entry at the current subject
		/// index. Method 1 stores a search string and clears the locator fields; any other method
		/// stores a locator, a direction and a line offset and clears the search string. A missing
		/// subject or an empty target box returns false before any field is written. Each message
		/// is shown only when the form is fully opaque.
		/// </summary>
		private bool SetMethod(FILTERS filterInfo, int method)
		{
			try
			{
				int subjectIndex = CurrentSubjectInt();
				// An index equal to FILTER.MAX is treated as no selection and is rejected before
				// it could be used to index FilterList.
				if (subjectIndex == (int)FILTER.MAX)
				{
					// Opacity must be exactly 1.0 for the prompt to appear, so at any lower
					// opacity the check fails without a message.
					if (Opacity == 1.0)
					{
						MessageBox.Show(new Form { TopMost = true }, "필터 항목을 설정 해주세요", "생각대로 영수증 접수 플러그인", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					}
					return false;
				}
				if (m_tb_Target.Text.Length <= 0)
				{
					if (Opacity == 1.0)
					{
						MessageBox.Show(new Form { TopMost = true }, "현재 필터 설정의 타겟이 설정 되지 않았습니다. 타겟을 설정해 주세요", "생각대로 영수증 접수 플러그인", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					}
					m_tb_Target.Focus();
					return false;
				}
				filterInfo.target = m_tb_Target.Text;
				// CR becomes "Y" when the add-new-line box is checked, otherwise "N".
				filterInfo.CR = ((!m_chkbox_AddNewLine.Checked) ? "N" : "Y");
				filterInfo.FilterList[subjectIndex].method = method;
				if (method == 1)
				{
					filterInfo.FilterList[subjectIndex].searchText = m_tb_SearchText01.Text;
					filterInfo.FilterList[subjectIndex].locator = "";
					filterInfo.FilterList[subjectIndex].lineNo = 0;
					filterInfo.FilterList[subjectIndex].updown = "";
				}
				else
				{
					filterInfo.FilterList[subjectIndex].locator = m_tb_SearchText02.Text;
					// updown stays "" when neither radio button is checked, and SearchTextItem
					// treats any value other than "u" as downward.
					string updown = "";
					if (m_rb_SearchText02_Upper.Checked)
					{
						updown = "u";
					}
					else if (m_rb_SearchText02_Lower.Checked)
					{
						updown = "d";
					}
					filterInfo.FilterList[subjectIndex].updown = updown;
					int lineNo = 0;
					// An empty line-number box means offset 0, which is the locator line itself.
					// Non-numeric text throws FormatException, which the catch logs and turns into
					// false.
					lineNo = ((m_tb_SearchText03.Text.Length >= 1) ? Convert.ToInt32(m_tb_SearchText03.Text) : 0);
					// Rejects an offset larger than the number of captured lines, for example 12
					// against 10 lines. This message ignores Opacity, and target, CR and method
					// have already been written when it fires.
					if (m_ListData.Count < lineNo)
					{
						MessageBox.Show(new Form { TopMost = true }, "영수증 전체 줄수보다 입력한 라인번호가 큽니다.\r\n다시 입력해주세요.", "생각대로 영수증 접수 플러그인", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						m_tb_SearchText03.Focus();
						return false;
					}
					filterInfo.FilterList[subjectIndex].lineNo = lineNo;
					filterInfo.FilterList[subjectIndex].searchText = "";
				}
				// The five delete texts are saved for both methods, and SearchTextItem passes them
				// to RemoveSpecials together with the entry.
				filterInfo.FilterList[subjectIndex].special1 = m_tb_DeleteText01.Text;
				filterInfo.FilterList[subjectIndex].special2 = m_tb_DeleteText02.Text;
				filterInfo.FilterList[subjectIndex].special3 = m_tb_DeleteText03.Text;
				filterInfo.FilterList[subjectIndex].special4 = m_tb_DeleteText04.Text;
				filterInfo.FilterList[subjectIndex].special5 = m_tb_DeleteText05.Text;
			}
			catch (Exception ex)
			{
				Logger.GetInstance.WriteLog("SetMethod - Exception Error : " + ex.Message.ToString());
				return false;
			}
			return true;
		}

		/// <summary>
		/// Reads the saved entry for the current receipt and subject and extracts a line from
		/// m_ListData. It removes the special strings and leading and trailing spaces, then shows
		/// the result. Method 1 finds the text with Utils.FindString and searchText. Method 2 finds
		/// the locator line's index and moves lineNo lines up for "u" or down otherwise. Any other
		/// method does nothing.
		/// </summary>
		private void SearchTextItem()
		{
			try
			{
				FILTER_INFO filterInfo = m_listFilterInfo[GetCurrentReceipt()].FilterList[CurrentSubjectInt()];
				if (filterInfo.method == 1)
				{
					string text = Utils.FindString(m_ListData, filterInfo.searchText);
					text = RemoveSpecials(text, filterInfo);
					text = Utils.RemovePrespace(text);
					text = Utils.RemoveEndspace(text);
					// The preview box runs on a worker task so the caller is not blocked, and the
					// Opacity check is made on that task.
					Task.Factory.StartNew(() =>
					{
						if (Opacity == 1.0)
						{
							MessageBox.Show(new Form { TopMost = true }, text);
						}
					});
				}
				else
				{
					if (filterInfo.method != 2)
					{
						return;
					}
					string text = "";
					int pos = Utils.FindStringPos(m_ListData, filterInfo.locator);
					// FindStringPos returns -1 when the locator is not found, and then no preview
					// is built.
					if (pos == -1)
					{
						if (Opacity == 1.0)
						{
							MessageBox.Show(new Form { TopMost = true }, "문자열 위치를 찾지 못했습니다.", "생각대로 영수증 접수 플러그인", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						}
						return;
					}
					// For example, a locator at index 5 with lineNo 2 reads index 3 for "u" and
					// index 7 otherwise. An index outside m_ListData throws, and the catch logs
					// it.
					text = ((!filterInfo.updown.Equals("u")) ? m_ListData[pos + filterInfo.lineNo] : m_ListData[pos - filterInfo.lineNo]);
					text = RemoveSpecials(text, filterInfo);
					text = Utils.RemovePrespace(text);
					text = Utils.RemoveEndspace(text);
					Task.Factory.StartNew(() =>
					{
						if (Opacity == 1.0)
						{
							MessageBox.Show(new Form { TopMost = true }, text);
						}
					});
				}
			}
			catch (Exception ex)
			{
				Logger.GetInstance.WriteLog("SearchTextItem - Exception Error : " + ex.Message.ToString());
			}
		}

		/// <summary>
		/// Runs the locator mode. It refuses to run when there is no captured data or no subject
		/// selected. It saves the UI values as method 2 through SetMethod and previews with
		/// SearchTextItem only when saving succeeded, so the preview reads the values just entered.
		/// </summary>
		private void SearchMethod2()
		{
			try
			{
				if (m_ListData == null)
				{
					// Unlike the other prompts here, this one is shown whatever the form's
					// Opacity.
					MessageBox.Show(new Form { TopMost = true }, "유입 된 영수증 데이터가 없어서 필터링 할 수 없습니다.", "생각대로 영수증 접수 플러그인", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					return;
				}
				if (CurrentSubjectInt() == (int)FILTER.MAX)
				{
					if (Opacity == 1.0)
					{
						MessageBox.Show(new Form { TopMost = true }, "필터 항목을 설정 해주세요", "생각대로 영수증 접수 플러그인", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					}
				}
				else
				{
					// The entry is picked by GetCurrentReceipt, the same index SearchTextItem
					// reads back after SetMethod fills it.
					FILTERS filterInfo = m_listFilterInfo[GetCurrentReceipt()];
					if (SetMethod(filterInfo, 2))
					{
						SearchTextItem();
					}
				}
			}
			catch (Exception ex)
			{
				Logger.GetInstance.WriteLog("SearchMethod2 - Exception Error : " + ex.Message.ToString());
			}
		}

		private void m_bt_SearchText01_Confirm_Click(object sender, EventArgs e)
		{
			SearchMethod1();
		}

		private void m_bt_SearchText02_Confirm_Click(object sender, EventArgs e)
		{
			SearchMethod2();
		}

		private void m_bt_ClearUIData_Click(object sender, EventArgs e)
		{
			// m_ListData can be null, so it is cleared only when present.
			if (m_ListData != null)
			{
				m_ListData.Clear();
			}
			m_richTextBox.Text = "";
		}

		private void m_bt_PortPassSetting_Click(object sender, EventArgs e)
		{
			PortPassForm portPassForm = new PortPassForm();
			portPassForm.ShowDialog();
		}

		/// <summary>
		/// INI_SETTINGS is a struct, so callers get a copy; changes take effect only through
		/// SetINISettings.
		/// </summary>
		public INI_SETTINGS GetINISettings => m_stINI_SETTINGS;

		public void SetINISettings(INI_SETTINGS stINI_SETTINGS)
		{
			m_stINI_SETTINGS = stINI_SETTINGS;
		}

		/// <summary>
		/// Forwards raw bytes to a second port. "U" sends them to a serial port with the configured
		/// name and baud rate, "L" to a parallel port by name, and any other value drops them.
		/// </summary>
		private void PortPassData(byte[] bytes)
		{
			if (m_stINI_SETTINGS.sUsePortPassType.Equals("U"))
			{
				Utils.PrintToUSBSerial(bytes, m_stINI_SETTINGS.sPortPass_PortName, m_stINI_SETTINGS.nPortPass_PortBaud);
			}
			else if (m_stINI_SETTINGS.sUsePortPassType.Equals("L"))
			{
				Utils.PrintToLPT(bytes, m_stINI_SETTINGS.sPortPass_PortName);
			}
		}

		/// <summary>
		/// Reads ViewDeviceEventLog from the INI section, defaulting to "N". The buffer capacity of
		/// 2 leaves room for one character plus the terminator, so only the value's first character
		/// is compared with "Y". Returns false only if an exception is caught.
		/// </summary>
		private bool LoadViewDeviceEventLogFlag()
		{
			try
			{
				StringBuilder stringBuilder = new StringBuilder(2);
				Utils.GetPrivateProfileString("설정", "ViewDeviceEventLog", "N", stringBuilder, stringBuilder.Capacity, m_sINIFilePath);
				// The flag is reset here but never set to true directly. Checking the box raises
				// m_cbViewDeviceEventLog_CheckedChanged, which sets the flag and writes "Y" back
				// to the INI file.
				m_stINI_SETTINGS.bViewEventLogFlag = false;
				m_cbViewDeviceEventLog.Checked = false;
				if (stringBuilder.ToString().CompareTo("Y") == 0)
				{
					// Invoke runs the change on the control's thread and waits until it is done.
					Invoke(new MethodInvoker(() =>
					{
						m_cbViewDeviceEventLog.Checked = true;
					}));
				}
				stringBuilder = null;
				return true;
			}
			catch (Exception ex)
			{
				Logger.GetInstance.WriteLog("LoadViewDeviceEventLogFlag - Exception Error : " + ex.Message);
				return false;
			}
		}

		/// <summary>
		/// Persists the checkbox state to the INI file at once and mirrors it into
		/// m_stINI_SETTINGS, which GetViewDeviceEventLogFlag returns.
		/// </summary>
		private void m_cbViewDeviceEventLog_CheckedChanged(object sender, EventArgs e)
		{
			try
			{
				if (m_cbViewDeviceEventLog.Checked)
				{
					Utils.WritePrivateProfileString("설정", "ViewDeviceEventLog", "Y", m_sINIFilePath);
					m_stINI_SETTINGS.bViewEventLogFlag = true;
					return;
				}
				Utils.WritePrivateProfileString("설정", "ViewDeviceEventLog", "N", m_sINIFilePath);
				m_stINI_SETTINGS.bViewEventLogFlag = false;
			}
			catch (Exception ex)
			{
				Logger.GetInstance.WriteLog("ViewDeviceEventLog_CheckedChanged - Exception Error : " + ex.Message);
			}
		}

		public bool GetViewDeviceEventLogFlag()
		{
			return m_stINI_SETTINGS.bViewEventLogFlag;
		}

		private void m_cb_PresetList_DropDown(object sender, EventArgs e)
		{
			// Item 0 is the prompt text. It is removed while the list is open so it cannot be
			// picked, and it is put back on close.
			m_cb_PresetList.Items.RemoveAt(0);
		}

		private void m_cb_PresetList_DropDownClosed(object sender, EventArgs e)
		{
			object selectedItem = m_cb_PresetList.SelectedItem;
			// Inserting at 0 shifts every index, so the selection is restored by object. When
			// nothing was selected, the prompt at index 0 is selected.
			m_cb_PresetList.Items.Insert(0, "추가 할 서버 필터를 선택하세요.");
			m_cb_PresetList.SelectedItem = selectedItem;
			if (m_cb_PresetList.SelectedIndex == -1)
			{
				m_cb_PresetList.SelectedIndex = 0;
			}
		}

		private void m_chkViewReceiptString_CheckedChanged(object sender, EventArgs e)
		{
			// m_bViewReceiptString decides whether ViewReceiptString shows anything.
			m_bViewReceiptString = false;
			if (m_chkViewReceiptString.Checked)
			{
				m_bViewReceiptString = true;
			}
		}

		/// <summary>
		/// Converts the bytes with ConvertSpecialChars (crtospace true) and splits on '\n'. It
		/// rejoins the lines with Environment.NewLine so each one shows on its own row, and the box
		/// is shown on a background task when the form is opaque.
		/// </summary>
		private void ViewReceiptString(byte[] bytes)
		{
			if (m_bViewReceiptString)
			{
				char[] array = Utils.ConvertSpecialChars(bytes, crtospace: true);
				string text = new string(array);
				string[] lines = text.Split('\n');
				StringBuilder sb = new StringBuilder();
				foreach (string line in lines)
				{
					sb.AppendFormat("{0}{1}", line, Environment.NewLine);
				}
				Task.Factory.StartNew(() =>
				{
					if (Opacity == 1.0)
					{
						MessageBox.Show(new Form { TopMost = true }, sb.ToString(), "생각대로 영수증 접수 플러그인");
					}
					sb = null;
				});
			}
		}

		private void GetOSInfo()
		{
			try
			{
				// If any intermediate key is missing, the next chained OpenSubKey call throws, and
				// the catch logs it. A missing ProductName value throws the same way at ToString.
				RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE").OpenSubKey("Microsoft").OpenSubKey("Windows NT").OpenSubKey("CurrentVersion");
				string text = "";
				if (registryKey != null)
				{
					text = registryKey.GetValue("ProductName").ToString();
					if (text.Length > 0)
					{
						Logger.GetInstance.WriteLog("＃ OS Info : " + text);
					}
					else
					{
						Logger.GetInstance.WriteLog("＃ OS Info : Unknown");
					}
				}
				if (Environment.Is64BitOperatingSystem)
				{
					Logger.GetInstance.WriteLog("＃ OS bits : 64bit OS");
				}
				else
				{
					Logger.GetInstance.WriteLog("＃ OS bits : 32bit OS");
				}
			}
			catch (Exception ex)
			{
				Logger.GetInstance.WriteLog("GetOSInfo - Exception Error : " + ex.Message);
			}
		}

		/// <summary>
		/// Reads the file at m_sOpenFileDialog_Path with the system default ANSI encoding and
		/// splits it on single spaces. Each token is parsed as a decimal number and cast to byte.
		/// The array is one shorter than the token count, so the last token is skipped: "27 64 10 "
		/// splits into "27","64","10","" and gives {27,64,10}. The unchecked cast wraps large
		/// values, for example 300 becomes 44. Any exception returns null.
		/// </summary>
		private byte[] ReadByteFromTextFile()
		{
			try
			{
				using (TextReader textReader = new StreamReader(m_sOpenFileDialog_Path, Encoding.Default))
				{
					string text = textReader.ReadToEnd();
					char[] separator = new char[1] { ' ' };
					string[] array = text.Split(separator);
					byte[] bytes = new byte[array.Length - 1];
					for (int i = 0; i < bytes.Length; i++)
					{
						bytes[i] = (byte)Convert.ToInt32(array[i]);
					}
					return bytes;
				}
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Test entry point. Yes opens the InputTyping dialog and sends the typed fields to the
		/// parent window as JSON. No picks a text file of byte values and routes them through
		/// CheckSellerexReceiptFormat and then the server or local filter.
		/// </summary>
		private void m_btReadTxt_Click(object sender, EventArgs e)
		{
			if (MessageBox.Show("영수증 데이터를 임의로 생성하시겠습니까?\r\n[예]를 누르면 영수증 데이터를 임의로 생성합니다.\r\n[아니오]를 누르면 영수증 데이터 텍스트 파일을 읽어와서 전송합니다.", "", MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				// Each placeholder is replaced together with its surrounding quotes.
				// Utils.ToJsonString must therefore yield a complete JSON string literal for the
				// template to parse.
				string text = "[{\"subject\":\"0\",\"value\":\"주소\"},{\"subject\":\"1\",\"value\":\"주문금액\"},{\"subject\":\"2\",\"value\":\"상세\"},{\"subject\":\"3\",\"value\":\"메모\"},{\"subject\":\"4\",\"value\":\"전화번호\"},{\"subject\":\"5\",\"value\":\"결제타입\"}]";
				InputTyping inputTyping = new InputTyping();
				if (inputTyping.ShowDialog() == DialogResult.OK)
				{
					// m_sInfoTyping is read after the dialog returns OK; SetTypingInfo is the
					// method in this class that fills it.
					text = text.Replace("\"주소\"", Utils.ToJsonString(m_sInfoTyping.sAddr));
					text = text.Replace("\"주문금액\"", Utils.ToJsonString(m_sInfoTyping.sFoodMoney));
					text = text.Replace("\"상세\"", Utils.ToJsonString(m_sInfoTyping.sAddrDetail));
					text = text.Replace("\"메모\"", Utils.ToJsonString(m_sInfoTyping.sMemo));
					text = text.Replace("\"전화번호\"", Utils.ToJsonString(m_sInfoTyping.sCustTel));
					text = text.Replace("\"결제타입\"", Utils.ToJsonString(m_sInfoTyping.sPayType));
					using (TextReader textReader = new StringReader(text))
					{
						using (JsonReader jsonReader = new JsonTextReader(textReader))
						{
							List<SEARCH_RESULT> list = new JsonSerializer().Deserialize<List<SEARCH_RESULT>>(jsonReader);
							if (list != null)
							{
								JObject jObject = new JObject();
								foreach (SEARCH_RESULT item in list)
								{
									string jsonSubject = "";
									// Subject codes map to the label keys put in the JSON object;
									// codes 6 to 8 never occur in this template. An unmatched code
									// gives the key "", and a second key already present would
									// make JObject.Add throw.
									switch (item.subject)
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
									jObject.Add(jsonSubject, new JValue(item.value));
								}
								if (jObject.Count > 0)
								{
									// cbData counts the default-encoding bytes plus one for the
									// terminating null that LPStr marshalling appends to lpData.
									byte[] bytes = Encoding.Default.GetBytes(jObject.ToString());
									COPYDATASTRUCT copyData = new COPYDATASTRUCT
									{
										dwData = new IntPtr(COPY_DATA_RECV_ADDRESS_DATA),
										cbData = bytes.Length + 1,
										lpData = jObject.ToString()
									};
									UIntPtr result;
									// Waits up to 5000 ms for the parent window to handle the
									// message; the result value is not read.
									Utils.SendMessageTimeout(m_hwndParent, WM_COPYDATA, m_handle, ref copyData, Utils.SendMessageTimeoutFlags.SMTO_NORMAL, 5000u, out result);
								}
							}
						}
					}
				}
			}
			else
			{
				// OpenFileDialog needs an STA thread. Join blocks until the dialog closes, so the
				// path is set before ReadByteFromTextFile runs. On cancel, the previous path is
				// reused.
				Thread thread = new Thread(StartOpenFileDialogThreading);
				thread.SetApartmentState(ApartmentState.STA);
				thread.Start();
				thread.Join();
				byte[] array = ReadByteFromTextFile();
				m_sSendProcessName = "mivaNix.exe";
				// An empty result means the text is not in that label format, and the bytes go to
				// the server filter when bUseServerFilter is set, otherwise to the local filter.
				string sSellerexResult = CheckSellerexReceiptFormat(array);
				if (sSellerexResult.Length > 0)
				{
					ProcessingSellerexFormatData(sSellerexResult);
				}
				else if (m_stINI_SETTINGS.bUseServerFilter)
				{
					ProcessingWithServer(array);
				}
				else
				{
					ProcessingWithLocalFilter(array);
				}
			}
		}

		private void StartOpenFileDialogThreading()
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				m_sOpenFileDialog_Path = openFileDialog.FileName;
			}
		}

		private bool IsXP()
		{
			// Major version 5 covers Windows 2000, XP and Server 2003.
			if (Environment.OSVersion.Version.Major == 5)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Opens the file with FileShare.ReadWrite, so files other processes hold open for writing
		/// can still be read, and fills the buffer with a single Read call. A failure before
		/// allocation returns null; a failure after it returns the allocated array.
		/// </summary>
		public byte[] FileToByteArray(string path)
		{
			byte[] array = null;
			try
			{
				using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				{
					array = new byte[fileStream.Length];
					fileStream.Read(array, 0, array.Length);
					return array;
				}
			}
			catch (Exception)
			{
				return array;
			}
		}

		private void m_cbAllowAllProcess_CheckedChanged(object sender, EventArgs e)
		{
			// Mirrors the checkbox into bAllowAllProcess and writes FILTER_ALLOW_ALLPROCESS to the
			// INI file immediately.
			if (m_cbAllowAllProcess.Checked)
			{
				m_stINI_SETTINGS.bAllowAllProcess = true;
				Utils.WritePrivateProfileString("설정", "FILTER_ALLOW_ALLPROCESS", "Y", m_sINIFilePath);
			}
			else
			{
				m_stINI_SETTINGS.bAllowAllProcess = false;
				Utils.WritePrivateProfileString("설정", "FILTER_ALLOW_ALLPROCESS", "N", m_sINIFilePath);
			}
		}

		/// <summary>
		/// Expects six pipe-separated fields in InfoTyping's field order, for example
		/// "a|b|c|1000|d|e". Fewer than six parts throw IndexOutOfRangeException to the caller,
		/// since there is no catch here, and extra parts are ignored.
		/// </summary>
		public void SetTypingInfo(string sInput)
		{
			m_sInfoTyping = default(InfoTyping);
			string[] array = sInput.Split('|');
			m_sInfoTyping.sAddr = array[0];
			m_sInfoTyping.sAddrDetail = array[1];
			m_sInfoTyping.sMemo = array[2];
			m_sInfoTyping.sFoodMoney = array[3];
			m_sInfoTyping.sCustTel = array[4];
			m_sInfoTyping.sPayType = array[5];
		}

		/// <summary>
		/// Appends "_" plus the main window title of each running process with that name, looked up
		/// without ".exe". For example, "x.exe" with processes titled T1 and T2 gives
		/// "x.exe_T1_T2". With no matching process, the input is returned unchanged.
		/// </summary>
		public string FindWindowTitle(string sProcessName)
		{
			try
			{
				Process[] processesByName = Process.GetProcessesByName(sProcessName.Replace(".exe", ""));
				foreach (Process process in processesByName)
				{
					sProcessName += "_";
					sProcessName += process.MainWindowTitle;
				}
			}
			catch (Exception ex)
			{
				Logger.GetInstance.WriteLog("FindWindowTitle - Exception Error : " + ex.Message);
				return sProcessName;
			}
			return sProcessName;
		}

		/// <summary>
		/// Splits the text on a fixed chain of labels, each field being what lies between one label
		/// and the next. A missing label makes an index [1] throw; the catch logs it and nothing is
		/// sent. The road address is parsed and logged but not sent, while the jibun address fills
		/// the address field. The JSON and WM_COPYDATA steps match m_btReadTxt_Click.
		/// </summary>
		public void ProcessingSellerexFormatData(string sData)
		{
			try
			{
				string[] arrJibun = sData.Split(new string[1] { "지번 주소 : " }, StringSplitOptions.None)[1].Split(new string[1] { "도로명 주소 : " }, StringSplitOptions.None);
				string sFilterJibun = arrJibun[0];
				string[] arrRoad = arrJibun[1].Split(new string[1] { "상세 주소 : " }, StringSplitOptions.None);
				string sFilterRoad = arrRoad[0];
				string[] arrDetail = arrRoad[1].Split(new string[1] { "주문 금액 : " }, StringSplitOptions.None);
				string sFilterDetail = arrDetail[0];
				string[] arrMoney = arrDetail[1].Split(new string[1] { "메모 : " }, StringSplitOptions.None);
				string sFilterMoney = arrMoney[0];
				string[] arrMemo = arrMoney[1].Split(new string[1] { "전화번호 : " }, StringSplitOptions.None);
				string sFilterMemo = arrMemo[0];
				string[] arrPhone = arrMemo[1].Split(new string[1] { "결제 방법 : " }, StringSplitOptions.None);
				string sFilterPhone = arrPhone[0];
				// When the closing line is absent, the pay method runs to the end of the text,
				// because Split always yields element [0].
				string sFilterPayMethod = arrPhone[1].Split(new string[1] { "*위 정보로 생각대로 배달대행 접수됩니다.*" }, StringSplitOptions.None)[0];
				Logger.GetInstance.WriteLog("Sellerex Receipt Format Parsing Result->\r\n-지번 주소 : " + sFilterJibun + "\r\n-도로명 주소 : " + sFilterRoad + "\r\n-상세 주소 : " + sFilterDetail + "\r\n-주문 금액 : " + sFilterMoney + "\r\n-메모 : " + sFilterMemo + "\r\n-전화번호 : " + sFilterPhone + "\r\n-결제 방법 : " + sFilterPayMethod);
				string s = "[{\"subject\":\"0\",\"value\":\"주소\"},{\"subject\":\"1\",\"value\":\"주문금액\"},{\"subject\":\"2\",\"value\":\"상세\"},{\"subject\":\"3\",\"value\":\"메모\"},{\"subject\":\"4\",\"value\":\"전화번호\"},{\"subject\":\"5\",\"value\":\"결제타입\"}]".Replace("\"주소\"", Utils.ToJsonString(sFilterJibun)).Replace("\"주문금액\"", Utils.ToJsonString(sFilterMoney)).Replace("\"상세\"", Utils.ToJsonString(sFilterDetail))
					.Replace("\"메모\"", Utils.ToJsonString(sFilterMemo))
					.Replace("\"전화번호\"", Utils.ToJsonString(sFilterPhone))
					.Replace("\"결제타입\"", Utils.ToJsonString(sFilterPayMethod));
				using (TextReader textReader = new StringReader(s))
				{
					using (JsonReader jsonReader = new JsonTextReader(textReader))
					{
						List<SEARCH_RESULT> list = new JsonSerializer().Deserialize<List<SEARCH_RESULT>>(jsonReader);
						if (list != null)
						{
							JObject jObject = new JObject();
							foreach (SEARCH_RESULT item in list)
							{
								string jsonSubject = "";
								switch (item.subject)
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
								jObject.Add(jsonSubject, new JValue(item.value));
							}
							if (jObject.Count > 0)
							{
								byte[] bytes = Encoding.Default.GetBytes(jObject.ToString());
								COPYDATASTRUCT copyData = new COPYDATASTRUCT
								{
									dwData = new IntPtr(COPY_DATA_RECV_ADDRESS_DATA),
									cbData = bytes.Length + 1,
									lpData = jObject.ToString()
								};
								UIntPtr result;
								Utils.SendMessageTimeout(m_hwndParent, WM_COPYDATA, m_handle, ref copyData, Utils.SendMessageTimeoutFlags.SMTO_NORMAL, 5000u, out result);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logger.GetInstance.WriteLog("ProcessingSellerexFormatData - Exception Error : " + ex.Message);
			}
		}

		/// <summary>
		/// Reads BM_SHOP_KEY from HKLM, using the WOW6432Node path on 64-bit Windows. Any value
		/// other than "N", including "" when the key is missing, removes "ps1" if listed and
		/// ensures the two named presets. "N" ensures all three. AddPreset re-posts every name
		/// given, including ones the server already has.
		/// </summary>
		public void SetDefaultServerFilter()
		{
			string sBMShopKey = "";
			try
			{
				if (Environment.Is64BitOperatingSystem)
				{
					RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\FoodShop\BM");
					if (registryKey != null)
					{
						sBMShopKey = registryKey.GetValue("BM_SHOP_KEY", "").ToString();
					}
				}
				else
				{
					RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\FoodShop\BM");
					if (registryKey != null)
					{
						sBMShopKey = registryKey.GetValue("BM_SHOP_KEY", "").ToString();
					}
				}
				string sPreset1 = "Preset1";
				string sPresetLotte = "PresetLotte";
				string sPresetYoGiYoPC = "PresetYoGiYoPC";
				string[] serverFilterItems = GetServerFilterItems();
				// A missing registry key or value leaves sBMShopKey empty, which takes this
				// branch.
				if (sBMShopKey != "N")
				{
					if (serverFilterItems == null)
					{
						AddPreset(new string[2] { sPresetLotte, sPresetYoGiYoPC });
						return;
					}
					foreach (string sFilterItem in serverFilterItems)
					{
						// Only the first "ps1" found is removed; the loop stops after it.
						if (sFilterItem == "ps1")
						{
							RemovePreset(sFilterItem);
							break;
						}
					}
					// If either preset is missing, both are sent again.
					if (!serverFilterItems.Contains(sPresetLotte) || !serverFilterItems.Contains(sPresetYoGiYoPC))
					{
						AddPreset(new string[2] { sPresetLotte, sPresetYoGiYoPC });
					}
				}
				else if (serverFilterItems == null || !serverFilterItems.Contains("ps1") || !serverFilterItems.Contains(sPresetLotte) || !serverFilterItems.Contains(sPresetYoGiYoPC))
				{
					// No list, or any one of the three names missing, sends all three.
					AddPreset(new string[3] { sPreset1, sPresetLotte, sPresetYoGiYoPC });
				}
			}
			catch (Exception ex)
			{
				Logger.GetInstance.WriteLog("SetDefaultServerFilter - Exception Error : " + ex.Message);
			}
		}

		/// <summary>
		/// Clears the old names in place, which nulls the elements but keeps the length. It then
		/// POSTs cccode and shop_cd with data null and replaces arrFilterItems with each returned
		/// filter_name. The result is null if the names were never filled, an array of nulls after
		/// a failure or an empty reply, or the new names on success.
		/// </summary>
		public string[] GetServerFilterItems()
		{
			if (m_stSHOP_INFO.arrFilterItems != null)
			{
				Array.Clear(m_stSHOP_INFO.arrFilterItems, 0, m_stSHOP_INFO.arrFilterItems.Length);
			}
			string sURL = "";
			try
			{
				// A non-empty sDebugServerUrl replaces the built-in base, and the endpoint path is
				// appended to it.
				sURL = ((m_stINI_SETTINGS.sDebugServerUrl.Length <= 0) ? "https://filter-server.example:8734/GetShopFilter" : (m_stINI_SETTINGS.sDebugServerUrl + "/GetShopFilter"));
				PortData portData = new PortData();
				portData.cccode = m_stSHOP_INFO.sCCCode.ToString();
				portData.shop_cd = m_stSHOP_INFO.sShopCode.ToString();
				portData.data = null;
				string s = JsonConvert.SerializeObject(portData);
				byte[] bytes = Encoding.UTF8.GetBytes(s);
				// ServicePointManager's callback is process-wide. This one accepts a certificate
				// only when there are no SSL policy errors, and it stays in effect for later
				// requests.
				ServicePointManager.ServerCertificateValidationCallback = (object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors errors) => errors == SslPolicyErrors.None;
				HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(sURL);
				httpWebRequest.Method = "POST";
				httpWebRequest.ContentType = "application/json";
				httpWebRequest.ContentLength = bytes.Length;
				using (Stream requestStream = httpWebRequest.GetRequestStream())
				{
					requestStream.Write(bytes, 0, bytes.Length);
				}
				HttpWebResponse response = (HttpWebResponse)httpWebRequest.GetResponse();
				if (response.StatusCode == HttpStatusCode.OK)
				{
					using (StreamReader streamReader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
					{
						using (TextReader textReader = new StringReader(streamReader.ReadToEnd()))
						{
							using (JsonReader jsonReader = new JsonTextReader(textReader))
							{
								JsonSerializer jsonSerializer = new JsonSerializer();
								List<FILTERS> list = jsonSerializer.Deserialize<List<FILTERS>>(jsonReader);
								if (list != null)
								{
									if (list.Count > 0)
									{
										int index = 0;
										m_stSHOP_INFO.arrFilterItems = new string[list.Count];
										foreach (FILTERS item in list)
										{
											m_stSHOP_INFO.arrFilterItems[index++] = item.filter_name;
										}
									}
								}
								else
								{
									Logger.GetInstance.WriteLog("Not Exist Server Filter Setting Item...");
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
				Logger.GetInstance.WriteLog("GetServerFilterItems - Exception Error : " + ex.Message);
				if (m_stSHOP_INFO.arrFilterItems != null)
				{
					Array.Clear(m_stSHOP_INFO.arrFilterItems, 0, m_stSHOP_INFO.arrFilterItems.Length);
				}
			}
			return m_stSHOP_INFO.arrFilterItems;
		}

		/// <summary>
		/// Sends one POST per name with data "Y|name". Success is logged only for result_code "0".
		/// An exception stops the remaining names.
		/// </summary>
		public void AddPreset(string[] sFilterItems)
		{
			try
			{
				int count = sFilterItems.Count();
				string sURL = "";
				sURL = ((m_stINI_SETTINGS.sDebugServerUrl.Length <= 0) ? "https://filter-server.example:8734/SetPreset" : (m_stINI_SETTINGS.sDebugServerUrl + "/SetPreset"));
				for (int i = 0; i < count; i++)
				{
					string sFilter = "Y|" + sFilterItems[i].ToString();
					PortData portData = new PortData();
					portData.cccode = m_stSHOP_INFO.sCCCode.ToString();
					portData.shop_cd = m_stSHOP_INFO.sShopCode.ToString();
					portData.data = sFilter;
					string s = JsonConvert.SerializeObject(portData);
					byte[] bytes = Encoding.UTF8.GetBytes(s);
					ServicePointManager.ServerCertificateValidationCallback = (object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors errors) => errors == SslPolicyErrors.None;
					HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(sURL);
					httpWebRequest.Method = "POST";
					httpWebRequest.ContentType = "application/json";
					httpWebRequest.ContentLength = bytes.Length;
					using (Stream requestStream = httpWebRequest.GetRequestStream())
					{
						requestStream.Write(bytes, 0, bytes.Length);
					}
					HttpWebResponse response = (HttpWebResponse)httpWebRequest.GetResponse();
					if (response.StatusCode == HttpStatusCode.OK)
					{
						using (StreamReader streamReader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
						{
							using (TextReader textReader = new StringReader(streamReader.ReadToEnd()))
							{
								using (JsonReader jsonReader = new JsonTextReader(textReader))
								{
									RESULT result = new JsonSerializer().Deserialize<RESULT>(jsonReader);
									if (result != null && result.result_code.Equals("0"))
									{
										Logger.GetInstance.WriteLog("Add Preset -> Success");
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
			}
			catch (Exception ex)
			{
				Logger.GetInstance.WriteLog("AddPreset - Exception Error : " + ex.Message);
			}
		}
	}
}
