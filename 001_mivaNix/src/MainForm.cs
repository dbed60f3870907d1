/*
 * Collects receipt data printed to a serial port and routes it through two worker threads that
 * hand off one batch at a time. The constructor reads the CC code, shop code, COM port and parent
 * window handle from the command line. The overridden window procedure lets the parent program
 * exit the plugin, show the form or reset the filter. The collector thread waits until no serial
 * data has arrived for over two seconds, then enqueues the gathered bytes and wakes the queue
 * thread. The queue thread checks each batch for the agency receipt layout, otherwise applies the
 * server or local filter, and optionally passes the bytes on; then it clears the shared buffers
 * and wakes the collector. INI values fix the filter kind, the pass-through settings and the debug
 * mode before monitoring starts.
 */
using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Interop.hhdspmcLib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.ComponentModel;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.Media;


namespace mivaNix
{
    public partial class MainForm : Form, _ISerialMonitorEvents
    {
        /// <summary>
        /// 인스턴스를 반환 한다.
        /// </summary>
        public static MainForm GetInstance
        {
            get
            {
                // The form is created on first access, and every later access returns that same
                // instance.
                if (m_Instance == null)
                {
                    m_Instance = new MainForm();
                }

                return m_Instance;
            }
        }

        /// <summary>
        /// Full path of the INI file next to the executable; Initialize sets it, and every INI read
        /// uses it.
        /// </summary>
        public string m_sINIFilePath = "";
        private InfoTyping m_sInfoTyping; //현재 작업 종류
        private ARGUEMENT m_sArguement;
        private INI_SETTINGS m_stINI_SETTINGS; //FoodShop.INI 파일 설정값
        private string m_sCOMPort = "";
        private MEM_SHOP_INFO m_stSHOP_INFO;
        private string m_sOpenFileDialog_Path = "";
        private string m_sSendProcessName = "";
        private Button m_bt_StartMon;
        private Button m_bt_StopMon;
        private Button m_bt_ClearLog;
        private Button m_bt_PortPassSetting;
        private Button m_bt_RemovePreset;
        private Button m_bt_AddPrest;
        private Button m_bt_SearchText01_Confirm;
        private Button m_bt_SearchText02_Confirm;
        private Button m_bt_SaveLocalFilter;
        private Button m_bt_ConfirmApplyedLocalFilter;
        private Button m_bt_ClearUIData;
        private Button m_btReadTxt;
        private ComboBox m_cb_PresetList;
        private CheckBox m_chkbox_AddNewLine;
        private CheckBox m_cbViewDeviceEventLog;
        private CheckBox m_chkViewReceiptString;
        private CheckBox m_cbAllowAllProcess;
        private ColumnHeader m_ColumnHeader_ColName;
        private ColumnHeader m_ColumnHeader_Port;
        private ColumnHeader m_ColumnHeader_Connected;
        private ColumnHeader m_ColumnHeader_PortMonitoring;
        private GroupBox m_gb_Status;
        private GroupBox m_gb_Setting;
        private GroupBox m_gb_DeleteText;
        private GroupBox m_gb_FindOption;
        private GroupBox m_gb_SelectFilterItem;
        private GroupBox m_gb_SelectFilterNSetting;
        private GroupBox m_gb_PortPassSetting;
        private GroupBox m_gb_PresetAddRemove;
        private GroupBox m_gb_UseServerFilter;
        private GroupBox m_gb_SearchText01;
        private GroupBox m_gb_SearchText02;
        private ListView m_listView_PortInfo;
        private Label m_lb_Status;
        private Label m_lb_Select_FilterItem;
        private Label m_lb_Target;
        private Label m_lb_SelectFilter;
        private Label m_lb_PortPassSetting;
        private Label m_lb_PresetAddNRemove;
        private Label m_lb_UseServerFilter;
        private Label m_lb_SearchText01;
        private Label m_lb_FindOption;
        private Label m_lb_SearchText02_01;
        private Label m_lb_SearchText02_02;
        private Label m_lb_SearchText02_03;
        private Label m_lb_DeleteText;
        private Label m_lb_CompleteParsingTime;
        private RadioButton m_rb_FilterItem_Payment;
        private RadioButton m_rb_FilterItem_CustTel;
        private RadioButton m_rb_FilterItem_Memo;
        private RadioButton m_rb_FilterItem_DetailAddr;
        private RadioButton m_rb_FilterItem_Amount;
        private RadioButton m_rb_FilterItem_Addr;
        private RadioButton m_rb_SelectFilter02;
        private RadioButton m_rb_SelectFilter01;
        private RadioButton m_rb_NotUseServerFilter;
        private RadioButton m_rb_UseServerFilter;
        private RadioButton m_rb_SearchText02_Lower;
        private RadioButton m_rb_SearchText02_Upper;
        private RichTextBox m_richTextBox;
        private TabControl m_TabControl_COMPort;
        private TextBox m_tb_Target;
        private TextBox m_tb_SearchText01;
        private TextBox m_tb_SearchText02;
        private TextBox m_tb_SearchText03;
        private TextBox m_tb_DeleteText01;
        private TextBox m_tb_DeleteText02;
        private TextBox m_tb_DeleteText03;
        private TextBox m_tb_DeleteText04;
        private TextBox m_tb_DeleteText05;
        private SerialMonitor sm;
        private ArrayList CurrentMonitors;
        private List<string> m_ListData;
        private List<FILTERS> m_listFilterInfo;
        /// <summary>
        /// Set just before Close on the exit paths: the exit message and a configured COM port that
        /// is not in the list.
        /// </summary>
        private bool m_bAbortProcess = false;
        public bool m_bViewReceiptString = false;
        /// <summary>
        /// Holds finished byte batches from the collector thread for the queue thread; both threads
        /// touch it only under lock(m_Queue).
        /// </summary>
        public Queue<stQueue> m_Queue;
        public Thread m_QueueThread;
        public Thread m_CollecterThread;
        /// <summary>
        /// The two events form a handshake: the collector sets m_QueueThreadEvent after enqueuing,
        /// and the queue thread sets m_CollecterThreadEvent after it has processed and cleared a
        /// batch.
        /// </summary>
        public AutoResetEvent m_QueueThreadEvent;
        public AutoResetEvent m_CollecterThreadEvent;
        /// <summary>
        /// Loop conditions of the two worker threads; the Stop methods clear them and then set the
        /// event so that a blocked thread wakes and sees the change.
        /// </summary>
        public bool m_bIsRunQueueThread = true;
        public bool m_bIsRunCollecterThread = true;
        private IntPtr m_hwndParent = IntPtr.Zero;
        /// <summary>
        /// Scratch buffer for one embedded text block in CheckSellerexReceiptFormat, so a block is
        /// at most 4096 bytes; a larger one makes Array.Copy throw, and the method then returns an
        /// empty string.
        /// </summary>
        private byte[] m_byteCutting = new byte[4096];
        /// <summary>
        /// Time of the last serial access; DateTime.MinValue means no batch is pending, and
        /// CollectData sleeps until signalled.
        /// </summary>
        private DateTime m_dtSerialAccess = DateTime.MinValue;
        private IntPtr m_handle;
        private int m_nThreadCnt = 0;
        private const int COPY_DATA_SAVE_FILTER = 1;
        private const int COPY_DATA_RECV_PORT_DATA = 2;
        private const int COPY_DATA_INIT_SHOP_DATA = 3;
        private const int COPY_DATA_RECV_ADDRESS_DATA = 4;
        private const int WM_USER = 0x0400;
        /// <summary>
        /// Window message ids are WM_USER (0x0400, that is 1024) plus an offset, so they must agree
        /// with the ids the parent program sends.
        /// </summary>
        private const int UM_AUTO_RECEIPT_FILTER_SETTING = WM_USER + 1500; //2524;
        private const int UM_AUTO_RECEIPT_INIT_SHOP_DATA = WM_USER + 1501; //2525;
        private const int UM_AUTO_RECEIPT_OPENED = WM_USER + 1502; //2526;
        private const int UM_EXIT_HHD = WM_USER + 1900; //2924;
        private const int UM_SET_DEFAULT_FILTER_ITEM = WM_USER + 1901; //2925;
        internal const int WM_COPYDATA = 0x004A;
        private Container components;
        /// <summary>
        /// Gathered receipt bytes; CollectData enqueues whichever of the two is non-null, and the
        /// queue thread clears and nulls both after each batch.
        /// </summary>
        private byte[] m_AllBytes;
        private byte[] m_AddBytes;

        public MainForm()
        {
            InitializeComponent();
            // Keeps Windows from showing critical-error and GP-fault dialogs for this process, so
            // a failure cannot block the hidden plugin with a modal box.
            SetErrorMode(ErrorModes.SEM_FAILCRITICALERRORS | ErrorModes.SEM_NOGPFAULTERRORBOX);
            this.StartPosition = FormStartPosition.CenterScreen;
            Logger.GetInstance.WriteLog("■ Start Proccess");
            GetOSInfo();

            // Index 0 is the program path, so indexes 1 to 4 carry the CC code, the shop code, the
            // COM port and the parent window handle, in that order.
            string[] arguments = System.Environment.GetCommandLineArgs();

            if (arguments.Length > 4)
            {
                m_sArguement = new ARGUEMENT();
                m_sArguement.sCCCode = arguments[1];
                m_sArguement.sShopCode = arguments[2];
                m_sArguement.sComPort = arguments[3];
                m_sArguement.sParentHandle = arguments[4];

                Logger.GetInstance.WriteLog("Received Argument from FoodShop -> ShopCode : " + m_sArguement.sShopCode +
                                                                              ", CCCode : " + m_sArguement.sCCCode +
                                                                              ",  COM Port : " + m_sArguement.sComPort +
                                                                              ", Parent Window Handle : " + m_sArguement.sParentHandle);
            }

            else
            {
                // Without all four arguments the plugin cannot know its port or parent, so it warns
                // the user and ends the process at once.
                Logger.GetInstance.WriteLog("Fail to Start Monitoring : Argument is empty, Exit Program");
                MessageBox.Show(new Form { TopMost = true }, "모듈 실행을 위한 정보를 수신 하지 못해서\r\n모듈을 시작 할 수 없습니다.", "생각대로 영수증 접수 플러그인",
                                MessageBoxButtons.OK, MessageBoxIcon.Hand);
                Environment.Exit(0);
            }
        }

        #region 1.Method

        /// <summary>
        /// Hooking WndProc For Communication with FoodShop
        /// </summary>
        /// <param name="m"></param>
        protected override void WndProc(ref Message m)
        {
            // Setting the abort flag before Close lets the close path tell a requested exit apart
            // from a user closing the window.
            if (m.Msg == UM_EXIT_HHD) //생각대로에서 SendData로 보낸 메세지임
            {
                m_bAbortProcess = true;
                this.Close();
            }
            else if (m.Msg == UM_AUTO_RECEIPT_FILTER_SETTING) //FoodShop에서 SendData로 자동접수 필터설정 Show 전송했을때...
            {
                // The form is otherwise kept out of sight; full opacity plus a taskbar entry is
                // how the filter-settings window is shown on request.
                this.Opacity = 1;
                this.ShowInTaskbar = true;
            }
            else if (m.Msg == UM_SET_DEFAULT_FILTER_ITEM)
            {
                SetDefaultServerFilter();
            }
            // Always forwarded, so any message not handled above, and the handled ones too, still
            // get default form processing.
            base.WndProc(ref m);
        }
        #endregion

        #region 2.Event
        void _ISerialMonitorEvents.OnChange()
        {
            // The serial monitor may raise this off the UI thread; Invoke runs RefreshDevices on
            // the UI thread and blocks until it finishes, so the device list view is updated
            // safely.
            this.Invoke(new RefreshDevicesInMainThreadDelegate(RefreshDevices));
        }
        #endregion

        #region 3.User Function
        /// <summary>
        /// 초기화 한다.
        /// </summary>
        private bool Initialize()
        {

            try
            {
                // The parent handle arrives as decimal text; a non-numeric value throws here, and
                // Initialize logs it and returns false.
                m_hwndParent = new IntPtr(Int32.Parse(m_sArguement.sParentHandle));

                m_sINIFilePath = Path.Combine(Application.StartupPath, "FoodShop.ini");

                if (!System.IO.File.Exists(m_sINIFilePath))
                {
                    MessageBox.Show(new Form { TopMost = true }, "설정 파일이 존재하지 않습니다. 재설치 하시길 바랍니다.", "생각대로 영수증 접수 플러그인",
                                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }

                // Defaults are set first so that later INI loads only overwrite them: local
                // filter, no pass-through, no debug server.
                m_stINI_SETTINGS = new INI_SETTINGS();
                m_stINI_SETTINGS.bUseServerFilter = false;
                m_stINI_SETTINGS.sUsePortPassType = "";
                m_stINI_SETTINGS.sPortPass_PortName = "";
                m_stINI_SETTINGS.nPortPass_PortBaud = 0;
                m_stINI_SETTINGS.sDebugServerUrl = "";
                m_stINI_SETTINGS.bDebugMode = false;

                m_listFilterInfo = new List<FILTERS>();
                // Two filter slots keyed "filter" and "filter2".
                m_listFilterInfo.Add(new FILTERS("filter"));
                m_listFilterInfo.Add(new FILTERS("filter2"));

                // The queue and both events must exist before the threads start, since
                // MonitoringQueue and CollectData use them from their first loop.
                m_Queue = new Queue<stQueue>();
                m_QueueThreadEvent = new AutoResetEvent(false);
                m_CollecterThreadEvent = new AutoResetEvent(false);

                LoadViewDeviceEventLogFlag();       

                StartQueueThread();
                StartReceivedDataCollecterThread();
            }
            catch (Exception e)
            {
                Logger.GetInstance.WriteLog("Initialize - Exception Error : " + e.Message);
                return false;
            }

            return true;
        }
        #region INI 관련
        /// <summary>
        /// INI에서 서버필터/로컬필터 필터종류를 불러옴
        /// </summary>
        private bool LoadUseServerFilterFlag()
        {
            try
            {
                StringBuilder sUseServerFilter = new StringBuilder(5);
                // The buffer holds up to four characters; a missing key yields "N", and only the
                // exact value "Y" selects the server filter.
                Utils.GetPrivateProfileString("설정", "SERVER", "N", sUseServerFilter, sUseServerFilter.Capacity, m_sINIFilePath);
                // The settings flag and its radio button change together on the UI thread, so the
                // shown choice always matches the flag MonitoringQueue reads.
                this.Invoke(new MethodInvoker(() =>
                {
                    if (sUseServerFilter.ToString().Equals("Y"))
                    {
                        Logger.GetInstance.WriteLog("Load INI Settings : Detected Use Server Filter ");
                        m_stINI_SETTINGS.bUseServerFilter = true;
                        m_rb_UseServerFilter.Checked = true;
                    }
                    else
                    {
                        Logger.GetInstance.WriteLog("Load INI Settings : Detected Use Local Filter ");
                        m_stINI_SETTINGS.bUseServerFilter = false;
                        m_rb_NotUseServerFilter.Checked = true;
                    }

                    sUseServerFilter = null;
                }));
            }
            catch (Exception e)
            {
                Logger.GetInstance.WriteLog("Load INI Settings - Exception Error : " + e.Message);
                return false;
            }

            return true;
        }
        /// <summary>
        /// INI에서 패스모드 타입, 포트, 패스모드 속도 불러옴
        /// </summary>
        /// <returns></returns>
        private bool LoadPortPassInfo()
        {
            try
            {
                // A capacity of 2 reads a one-character type; any value other than "N" turns
                // pass-through on in MonitoringQueue.
                StringBuilder sUsePortPassType = new StringBuilder(2);
                Utils.GetPrivateProfileString("설정", "PortPass", "N", sUsePortPassType, sUsePortPassType.Capacity, m_sINIFilePath);
                StringBuilder sPortPassPortName = new StringBuilder();
                Utils.GetPrivateProfileString("설정", "PortPassPortName", "", sPortPassPortName, sPortPassPortName.Capacity, m_sINIFilePath);
                StringBuilder sPortPass_PortBaud = new StringBuilder();
                // The key PortPassPort holds the baud rate, read into a default-capacity buffer.
                Utils.GetPrivateProfileString("설정", "PortPassPort", "", sPortPass_PortBaud, sPortPass_PortBaud.Capacity, m_sINIFilePath);

                m_stINI_SETTINGS.sUsePortPassType = sUsePortPassType.ToString();
                m_stINI_SETTINGS.sPortPass_PortName = sPortPassPortName.ToString();
                string sPortPassPort = sPortPass_PortBaud.ToString();

                if (sPortPassPort.Length < 1)
                {
                    // An empty baud becomes 0 so Int32.Parse does not fail; non-numeric text still
                    // throws and returns false after the type and port name are already stored.
                    sPortPassPort = "0";
                }
                m_stINI_SETTINGS.nPortPass_PortBaud = Int32.Parse(sPortPassPort);

                if (m_stINI_SETTINGS.sUsePortPassType != "N")
                {
                    Logger.GetInstance.WriteLog("LoadPortPassInfo : Detected Use Port Pass (*Port Pass Type : " + m_stINI_SETTINGS.sUsePortPassType + ", Port Pass Port : " + m_stINI_SETTINGS.sPortPass_PortName + ")");
                }
                else
                {
                    Logger.GetInstance.WriteLog("LoadPortPassInfo : Detected Not Use Port Pass");
                }
                sPortPassPortName = null;
                sUsePortPassType = null;
                sPortPass_PortBaud = null;
            }
            catch (Exception e)
            {
                Logger.GetInstance.WriteLog("LoadPortPassInfo - Exception Error : " + e.Message);
                return false;
            }

            return true;
        }

        private bool LoadDebugInfo()
        {
            try
            {
                // Reads a server address of up to 49 characters; empty means none is set, and it
                // is only logged.
                StringBuilder sDebugServerUrl = new StringBuilder(50);
                Utils.GetPrivateProfileString("설정", "HHD_SERVER", "", sDebugServerUrl, sDebugServerUrl.Capacity, m_sINIFilePath);

                StringBuilder sDebugFlag = new StringBuilder();
                Utils.GetPrivateProfileString("설정", "HHD_DEBUG_FLAG", "", sDebugFlag, sDebugFlag.Capacity, m_sINIFilePath);

                m_stINI_SETTINGS.sDebugServerUrl = sDebugServerUrl.ToString();
                m_stINI_SETTINGS.bDebugMode = false;
                // Only "Y" turns debug mode on, which makes the read-text button visible.
                if (sDebugFlag.ToString() == "Y")
                {
                    m_stINI_SETTINGS.bDebugMode = true;
                }

                if (m_stINI_SETTINGS.bDebugMode)
                {
                    Logger.GetInstance.WriteLog("### HHD DEBUG MODE ###");
                    m_btReadTxt.Visible = true;
                }

                if (m_stINI_SETTINGS.sDebugServerUrl.Length > 0)
                {
                    Logger.GetInstance.WriteLog("### HHD DEBUG SERVER INFO ->" + m_stINI_SETTINGS.sDebugServerUrl + " ###");
                }

                sDebugServerUrl = null;
                sDebugFlag = null;
            }
            catch (Exception e)
            {
                Logger.GetInstance.WriteLog("LoadDebugInfo - Exception Error : " + e.Message);
                return false;
            }

            return true;
        }
        #endregion
        #region COM 설정
        /// <summary>
        /// FoodShop에서 SendData로 보낸 정보로 COM 포트설정, 가맹점코드, CC코드 불러옴
        /// </summary>
        /// <param name="info"></param>
        private void RecvShopInfoFromFoodShop(string info)
        {
            try
            {
                using (var reader = new StringReader(info))
                using (JsonTextReader textReader = new JsonTextReader(reader))
                {
                    // The JSON must carry ShopInfo with port, cccode and shop_cd; a missing
                    // ShopInfo throws on the next line and is only logged.
                    InitShop _data = new JsonSerializer().Deserialize<InitShop>(textReader);
                    if (_data == null)
                    {
                        MessageBox.Show(new Form { TopMost = true }, "COM 포트 정보를 수신하지 못 했습니다. 가맹점 프로그램에서 COM 포트 설정을 확인 해 주세요.", "생각대로 영수증 접수 플러그인",
                                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }

                    m_stSHOP_INFO.sCOMPort = _data.ShopInfo.port;
                    m_stSHOP_INFO.sCCCode = _data.ShopInfo.cccode;
                    m_stSHOP_INFO.sShopCode = _data.ShopInfo.shop_cd;

                    bool bExistComPort = false;
                    // The port counts as present only if some row's second column text equals it
                    // exactly, for example "COM3"; the match is case-sensitive.
                    foreach (ListViewItem item in m_listView_PortInfo.Items)
                    {
                        if (item.SubItems[1].Text == m_stSHOP_INFO.sCOMPort)
                        {
                            bExistComPort = true;
                            break;
                        }
                    }

                    if (bExistComPort == false)
                    {
                        MessageBox.Show(new Form { TopMost = true }, "[영수증 접수 모듈 시작 불가]" + "\r\n\r\n"
                                        + "영수증 접수 COM Port가 존재 하지 않은 " + m_stSHOP_INFO.sCOMPort + "로 설정 되어 있습니다." + "\r\n"
                                        + "해당 COM Port가 존재하는지 확인하고" + "\r\n"
                                        + "설정에서 영수증 COM Port를 다시 설정하세요.", "생각대로 영수증 접수 플러그인", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        // With no matching port the plugin shows the error and closes instead of
                        // monitoring.
                        m_bAbortProcess = true;
                        this.Close();
                        return;
                    }

                    // Filter kind and pass-through settings must be loaded before monitoring
                    // starts, because the queue thread reads them for each batch.
                    LoadUseServerFilterFlag();
                    LoadPortPassInfo();

                    // Called directly with null event args to start monitoring the configured
                    // port.
                    Button_StartMon_Click(this, null);
                }
            }
            catch (Exception e)
            {
                Logger.GetInstance.WriteLog("RecvShopInfoFromFoodShop - Exception Error : " + e.Message.ToString());
            }
        }
        /// <summary>
        /// Argument로 보낸 정보로 COM 포트설정, 가맹점코드, CC코드 불러옴
        /// </summary>
        private void RecvShopInfoFromArgument(string sCCCode, string sShopCode, string sComPort)
        {
            try
            {
                // Nothing is stored and monitoring is not started when the port is null or empty.
                if (sComPort == null || sComPort.Length < 1)
                {
                    MessageBox.Show(new Form { TopMost = true }, "COM 포트 정보를 수신하지 못 했습니다. 가맹점 프로그램에서 COM 포트 설정을 확인 해 주세요.", "생각대로 영수증 접수 플러그인",
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                m_stSHOP_INFO.sCCCode = sCCCode;
                m_stSHOP_INFO.sShopCode = sShopCode;
                m_stSHOP_INFO.sCOMPort = sComPort;

                bool bExistComPort = false;
                foreach (ListViewItem item in m_listView_PortInfo.Items)
                {
                    if (item.SubItems[1].Text == m_stSHOP_INFO.sCOMPort)
                    {
                        bExistComPort = true;
                        break;
                    }
                }

                if (bExistComPort == false)
                {
                    MessageBox.Show(new Form { TopMost = true }, "[영수증 접수 모듈 시작 불가]" + "\r\n\r\n"
                                    + "영수증 접수 COM Port가 존재 하지 않은 " + m_stSHOP_INFO.sCOMPort + "로 설정 되어 있습니다." + "\r\n"
                                    + "해당 COM Port가 존재하는지 확인하고" + "\r\n"
                                    + "설정에서 영수증 COM Port를 다시 설정하세요.", "생각대로 영수증 접수 플러그인", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    m_bAbortProcess = true;
                    this.Close();
                    return;
                }


                LoadUseServerFilterFlag();
                LoadPortPassInfo();
                // Unlike the JSON path, this one also loads the debug settings.
                LoadDebugInfo();

                Button_StartMon_Click(this, null);

            }
            catch (Exception e)
            {
                Logger.GetInstance.WriteLog("RecvShopInfoFromArgument - Exception Error : " + e.Message.ToString());
            }
        }
        #endregion
        #region 스레드 처리
        /// <summary>
        /// Queue 쓰레드 시작함
        /// </summary>
        private void StartQueueThread()
        {
            try
            {
                // Stale batches are dropped on each start; an existing thread is kept rather than
                // replaced.
                m_Queue.Clear();

                if (m_QueueThread == null)
                {
                    m_QueueThread = new Thread(new ThreadStart(MonitoringQueue));
                    m_QueueThread.Priority = ThreadPriority.Normal;

                    // Set before Start so that MonitoringQueue's first loop test passes.
                    m_bIsRunQueueThread = true;

                    m_QueueThread.Start();
                }
            }
            catch (Exception e)
            {
                Logger.GetInstance.WriteLog("StartQueueThread - Exception Error : " + e.Message);
            }
        }
        /// <summary>
        /// Queue 쓰레드 종료함
        /// </summary>
        private void StopQueueThread()
        {
            try
            {
                if (m_QueueThread != null)
                {
                    m_bIsRunQueueThread = false;
                    // Wakes the thread if it is blocked in WaitOne, so it can see the cleared flag
                    // before Abort.
                    m_QueueThreadEvent.Set(); //차단된 스레드의 실행을 시작하도록 신호를 보냄
                    m_QueueThread.Abort();
                    m_QueueThread = null;
                }
            }
            catch (Exception e)
            {
                Logger.GetInstance.WriteLog("StopQueueThread - Exception Error : " + e.Message);
            }
        }
        /// <summary>
        /// 데이터 Collect 쓰레드 시작함
        /// </summary>
        private void StartReceivedDataCollecterThread()
        {
            try
            {
                if (m_CollecterThread == null)
                {
                    m_CollecterThread = new Thread(new ThreadStart(CollectData));
                    m_CollecterThread.Priority = ThreadPriority.Normal;

                    m_bIsRunCollecterThread = true;

                    m_CollecterThread.Start();
                }
            }
            catch (Exception e)
            {
                Logger.GetInstance.WriteLog("StartReceivedDataCollecterThread - Exception Error : " + e.Message);
            }
        }
        /// <summary>
        /// 데이터 Collect 쓰레드 종료함
        /// </summary>
        private void StopReceivedDataCollecterThread()
        {
            try
            {
                if (m_CollecterThread != null)
                {
                    m_bIsRunCollecterThread = false;
                    // Same wake-then-abort order as StopQueueThread, for a collector blocked on
                    // its event.
                    m_CollecterThreadEvent.Set(); //차단된 스레드의 실행을 시작하도록 신호를 보냄
                    m_CollecterThread.Abort();
                    m_CollecterThread = null;
                }
            }
            catch (Exception e)
            {
                Logger.GetInstance.WriteLog("StopReceivedDataCollecterThread - Exception Error : " + e.Message);
            }
        }
        #endregion
        #region 영수증 포맷
        /// <summary>
        /// 프린터 포맷을 체크해서 텍스트 포맷일 경우 반환
        /// </summary>
        private string CheckSellerexReceiptFormat(byte[] bytearr)
        {
            Int32 nStart = 0;
            Int32 nEnd = 0;
            string sResult = "";

            // The shared scratch buffer is zeroed first so no bytes from an earlier block leak
            // into this conversion.
            Array.Clear(m_byteCutting, 0, m_byteCutting.Length);

            try
            {
                // Scans for GS (0x1D) followed by 'v' (0x76); each such block is decoded and
                // tested, and the first one holding both markers is returned.
                for (int i = 0; i < bytearr.Length; i++)
                {
                    byte b1 = bytearr[i];

                    if (b1 == 0x1d)//GS: different from printer brand
                    {
                        b1 = bytearr[i + 1];

                        if (b1 == 0x76)
                        {
                            // Offsets 4 to 7 after GS are read as two little-endian 16-bit counts,
                            // x and y, whose product is the length of the block that starts at
                            // offset 8.
                            byte xL = bytearr[i + 4];
                            byte xH = bytearr[i + 5];
                            byte yL = bytearr[i + 6];
                            byte yH = bytearr[i + 7];

                            nStart = i + 8;
                            // Example: GS at i = 10 with xL=4, xH=0, yL=2, yH=0 gives nStart = 18
                            // and nEnd = 17 + 4*2 = 25, so bytes 18 through 25 (8 bytes) are
                            // copied.
                            nEnd = i + 7 + (xL + xH * 256) * (yL + yH * 256);
                            Array.Copy(bytearr, nStart, m_byteCutting, 0, nEnd - nStart + 1);

                            sResult = new string(Utils.ConvertSpecialChars(m_byteCutting, false));
                            // Cleared again right after conversion so the next GS block starts
                            // from zeros.
                            Array.Clear(m_byteCutting, 0, m_byteCutting.Length);

                            string[] format =
                            {
                            "[생각대로 배달대행 접수]"  //First index must be [생각대로 배달대행 접수]
                            ,"*위 정보로 생각대로 배달대행 접수됩니다.*"  //Last index must be *위 정보로 생각대로 배달대행 접수됩니다.*
                            };

                            // Only the presence of both markers is tested; their order and
                            // position in the text are not checked.
                            if (format.All(sResult.Contains)) //format 요소가 모두 sResult에 있으면 True, 하나라도 없으면 False
                            {
                                Logger.GetInstance.WriteLog("Detected Sellerex Receipt Format ! -> \r\n" + sResult);
                                // The match is flattened to one line and every '?' is removed
                                // before it is returned; a non-matching block lets the scan
                                // continue.
                                sResult = sResult.Replace("\n", "");
                                sResult = sResult.Replace("\r", "");
                                sResult = sResult.Replace("?", "");
                                return sResult;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.GetInstance.WriteLog("CheckSellerexReceiptFormat - Exception Error : " + e.Message);
                // Any failure, including a read past the end of the array or an oversized block,
                // ends the scan and gives the empty result, which callers treat as "not this
                // layout".
                return "";
            }

            return "";
        }
        #endregion
        #region 큐쓰레드
        /// <summary>
        /// QueueCollector 스레드 : 수신된 데이터 처리, CollectData 스레드가 종료시점을 체크하여, Queue에 데이터 추가함
        /// </summary>
        private void MonitoringQueue()
        {
            while (m_bIsRunQueueThread)
            {
                try
                {
                    int nQueueCount = 0;
                    // The count is read under the lock, and the lock is not held while waiting, so
                    // the collector can still enqueue.
                    lock (m_Queue)
                    {
                        nQueueCount = m_Queue.Count;
                    }
                    if (nQueueCount <= 0)
                    {
                        // Idles until the collector signals a new batch.
                        m_QueueThreadEvent.WaitOne();
                    }
                    else
                    {
                        stQueue Q;
                        lock (m_Queue)
                        {
                            Q = m_Queue.Dequeue();
                        }

                        // The layout check comes first, so a recognised agency receipt skips both
                        // the server and the local filter.
                        string sSellerexResult = CheckSellerexReceiptFormat(Q.byteQ);
                        if (sSellerexResult.Length > 0)
                        {
                            ProcessingSellerexFormatData(sSellerexResult);
                        }
                        else
                        {
                            if (m_stINI_SETTINGS.bUseServerFilter) //SERVER
                                ProcessingWithServer(Q.byteQ);
                            else //LOCAL
                                ProcessingWithLocalFilter(Q.byteQ);
                        }
                        //포트 패스모드
                        if (m_stINI_SETTINGS.sUsePortPassType != "N")
                        {
                            // Pass-through is independent of the filter path and gets the same
                            // batch bytes either way.
                            PortPassData(Q.byteQ);
                        }

                        // The batch array is one of the two shared buffers, so clearing them
                        // zeroes its bytes as well; this must stay after all processing of the
                        // batch.
                        Q.byteQ = null;
                        if (m_AddBytes != null)
                        {
                            Array.Clear(m_AddBytes, 0, m_AddBytes.Length);
                            m_AddBytes = null;
                        }
                        if (m_AllBytes != null)
                        {
                            Array.Clear(m_AllBytes, 0, m_AllBytes.Length);
                            m_AllBytes = null;
                        }

                        // Hands control back to the collector and then blocks until the next batch
                        // is enqueued, so only one batch is in flight at a time.
                        m_CollecterThreadEvent.Set();
                        m_QueueThreadEvent.WaitOne();
                    }
                }
                catch (Exception e)
                {
                    // On failure the buffers are still dropped and the handshake still runs, so
                    // the collector is not left waiting forever.
                    Logger.GetInstance.WriteLog("MonitoringQueue - Exception Error : " + e.Message.ToString());
                    if (m_AddBytes != null)
                    {
                        Array.Clear(m_AddBytes, 0, m_AddBytes.Length);
                        m_AddBytes = null;
                    }
                    if (m_AllBytes != null)
                    {
                        Array.Clear(m_AllBytes, 0, m_AllBytes.Length);
                        m_AllBytes = null;
                    }

                    m_CollecterThreadEvent.Set();
                    m_QueueThreadEvent.WaitOne();
                }
            }
        }

        /// <summary>
        /// RCCHR 데이터가 다른 바이트 단위로 넘어올 경우 데이터 수집해서 Queue에 넣음
        /// </summary>
        private void CollectData()
        {
            while (m_bIsRunCollecterThread)
            {
                try
                {
                    // No batch is pending, so the thread sleeps until signalled.
                    if (m_dtSerialAccess == DateTime.MinValue)
                    {
                        m_CollecterThreadEvent.WaitOne();
                    }
                    // Example: a last access 2.5 seconds ago gives Total = 2.5 > 2, so the data
                    // counts as complete; at 1.5 seconds the loop goes round again.
                    TimeSpan diffResult = DateTime.Now - m_dtSerialAccess;
                    double Total = diffResult.TotalSeconds;

                    if (m_dtSerialAccess != DateTime.MinValue && Total > 2)
                    {
                        // Exactly one of the two buffers must be non-null to be sent; with neither
                        // or both set, nothing is enqueued.
                        if (m_AllBytes == null && m_AddBytes != null)
                        {
                            lock (m_Queue)
                            {
                                stQueue Q = new stQueue();
                                Q.byteQ = m_AddBytes;

                                m_Queue.Enqueue(Q);
                            }

                            // The stamp is reset before the queue thread is woken so that the next
                            // loop waits for new data instead of sending the same buffer again.
                            m_dtSerialAccess = DateTime.MinValue;
                            m_QueueThreadEvent.Set();
                            // Blocks until the queue thread has processed this batch and cleared
                            // the buffers.
                            m_CollecterThreadEvent.WaitOne();
                        }
                        else if (m_AllBytes != null && m_AddBytes == null)
                        {
                            lock (m_Queue)
                            {
                                stQueue Q = new stQueue();
                                Q.byteQ = m_AllBytes;

                                m_Queue.Enqueue(Q);
                            }

                            m_dtSerialAccess = DateTime.MinValue;
                            m_QueueThreadEvent.Set();
                            m_CollecterThreadEvent.WaitOne();
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.GetInstance.WriteLog("CollectData - Exception Error : " + e.Message.ToString());
                    // An error drops the partial data and resets the stamp, so collection starts
                    // over with the next bytes.
                    m_dtSerialAccess = DateTime.MinValue;
                    if (m_AddBytes != null)
                    {
                        Array.Clear(m_AddBytes, 0, m_AddBytes.Length);
                        m_AddBytes = null;
                    }
                    if (m_AllBytes != null)
                    {
                        Array.Clear(m_AllBytes, 0, m_AllBytes.Length);
                        m_AllBytes = null;
                    }
                }
            }
        }
        #endregion
        #endregion
        #region 기타처리
        // 문제점 해결을 위해 추가한 부분
        [DllImport("kernel32.dll")]
        static extern ErrorModes SetErrorMode(ErrorModes uMode);
        #endregion
    }
}
