/*
 * Shows a borderless, always-on-top list of orders that refreshes every five seconds, and forwards
 * a double-clicked waiting order to another process through WM_COPYDATA. Window_Loaded installs
 * the message hook, reads two codes from the command line and starts the timer. Each tick rebuilds
 * the list through SearchOrder, passing both codes to AutoClass. Each row's StackPanel carries a
 * DISPLAY_DATA item, which StackPanel_MouseDown turns into JSON and sends as an ANSI string tagged
 * with dwData 5. Window_Closing stops the timer.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using Newtonsoft.Json.Linq;
using TDeliveryLogger.WorkingClass;

namespace TDeliveryLogger
{
    /// <summary>
    /// TLogger.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MainWindow : Window
    {
        #region --| 상수 선언 |--
        internal const int WM_COPYDATA = 0x4A;

        const int COPY_DATA_SAVE_FILTER = 1;
        const int COPY_DATA_RECV_PORT_DATA = 2;
        const int COPY_DATA_INIT_SHOP_DATA = 3;
        const int COPY_DATA_RECV_ADDRESS_DATA = 4;
        const int COPY_DATA_RECV_ADDRESS_DATA_WAIT_LIST = 5;

        const int WM_USER = 1024;

        /// <summary>
        /// Private message numbers sit above WM_USER, so 1024 + 1500 gives 2524.
        /// </summary>
        const int UM_AUTO_RECEIPT_FILTER_SETTING = WM_USER + 1500;
        const int UM_AUTO_RECEIPT_INIT_SHOP_DATA = WM_USER + 1501;
        const int UM_AUTO_RECEIPT_OPENED = WM_USER + 1502;
        #endregion

        #region --| 구조체 선언 |--
        /// <summary>
        /// Sequential layout keeps the fields in the order the native copy-data structure expects.
        /// The LPStr field is marshalled as a null-terminated ANSI buffer, so cbData must count
        /// bytes including that terminator.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }

        [Flags]
        internal enum SendMessageTimeoutFlags : uint
        {
            /// <summary>
            /// 일반 보내기 메시지 - 응답 대기
            /// </summary>
            SMTO_NORMAL = 0x0,

            /// <summary>
            /// 받는 쪽에서 처리할 동안 보내는 쪽 앱의 입력을 차단함
            /// </summary>
            SMTO_BLOCK = 0x1,

            SMTO_ABORTIFHUNG = 0x2,

            SMTO_NOTIMEOUTIFNOTHUNG = 0x8
        }
        #endregion

        #region --| 외부 API 호출 선언
        [DllImport("user32.dll")]
        internal static extern IntPtr SendMessageTimeout(IntPtr hWnd, uint Msg, IntPtr wParam, ref COPYDATASTRUCT target, SendMessageTimeoutFlags fuFlags, uint uTimeout, out UIntPtr lpdwResult);

        #endregion

        private HwndSource hwndSource;
        private IntPtr handle;
        /// <summary>
        /// Static, so every MainWindow instance shares this one flag for the toggle in
        /// OnMouseLeftButtonDown.
        /// </summary>
        private static bool IsMinimize = false;
        private DispatcherTimer dispTimerOrderLIst;

        /// <summary>
        /// Hooked in Window_Loaded. It returns zero and leaves handled false, so WPF still
        /// processes every message normally.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_COPYDATA)
            {
                COPYDATASTRUCT MyCD_Struct = (COPYDATASTRUCT)Marshal.PtrToStructure(lParam, typeof(COPYDATASTRUCT));
            }
            return (IntPtr)0;
        }

        private string ccCode = "";
        private string shopCode = "";

        public MainWindow()
        {
            InitializeComponent();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            // A double click toggles between full size and 140 by 40. A height of 40 matches the
            // first grid row, so only the toolbar stays visible. A single press starts a drag
            // instead, which works here because the left button is held down.
            if (e.ClickCount > 1)
            {
                if (IsMinimize)
                {
                    this.Height = 380;
                    this.Width = 520;
                    IsMinimize = false;
                }
                else
                {
                    this.Height = 40;
                    this.Width = 140;
                    IsMinimize = true;
                }
            }
            else
            {
                this.DragMove();
            }
        }

        private void Window_Initialized(object sender, EventArgs e)
        {
            // Transparency can only be set before the window is shown. Together with WindowStyle
            // None and the transparent background, it lets the Border's slider-bound opacity show
            // through.
            this.AllowsTransparency = true;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            hwndSource = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            hwndSource.AddHook(WndProc);
			
            this.Topmost = true;
            this.ShowInTaskbar = false;
			
            // The main window's handle goes out as wParam of WM_COPYDATA, so the receiver knows
            // which window sent the data.
            handle = new WindowInteropHelper(System.Windows.Application.Current.MainWindow).Handle;

            #region --| 실행 인자 셋팅 |--
            string[] LAUNCH_ARGS = System.Environment.GetCommandLineArgs();

            // Index 0 holds the program path, so a length of 3 means exactly two arguments. With
            // any other count, both codes stay empty strings.
            if (LAUNCH_ARGS.Length == 3)
            {
                ccCode = LAUNCH_ARGS[1];
                shopCode = LAUNCH_ARGS[2];
            }
            #endregion

            dispTimerOrderLIst = new DispatcherTimer();
            dispTimerOrderLIst.Interval = new TimeSpan(0, 0, 5);
            dispTimerOrderLIst.Tick += DispTimerOrderLIst_Tick;
            dispTimerOrderLIst.Start();
        }

        private void DispTimerOrderLIst_Tick(object sender, EventArgs e)
        {
            DispatcherTimer dt = sender as DispatcherTimer;

            if (dt != null)
            {
                // Stopping before the search and starting again afterwards makes the five seconds
                // count from the end of each search rather than from its start.
                dt.Stop();
                SearchOrder();
                dt.Start();
            }
        }

        private void SearchOrder()
        {
            try
            {
                AutoClass ac = new AutoClass();
                ORDER_INFO oi;

                ac.RequestSearchOrder(ccCode, shopCode, "0", "PROCESS", out oi);
                // Clearing ItemsSource first makes the list re-read the new result. If
                // RequestSearchOrder throws, the catch runs before this point and the list keeps
                // its previous rows.
                slvList.ItemsSource = null;
                slvList.ItemsSource = oi;
            }
            catch(Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {

        }

        private void StackPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a double click on a row sends an order. The row's DataContext is the bound
            // DISPLAY_DATA item, and only items whose status is the waiting text go on.
            if (e.ClickCount > 1)
            {
                StackPanel sp = sender as StackPanel;

                if (sp != null)
                {
                    DISPLAY_DATA dd = sp.DataContext as DISPLAY_DATA;

                    if (dd != null)
                    {
                        if(dd.status.Equals("대기") == false)
                        {
                            MessageBox.Show("대기 상태 오더만 접수 가능 합니다");
                            return;
                        }

                        Console.WriteLine(dd.address1);

                        JObject JOrder = new JObject();
                        JOrder.Add("주소", dd.address1);
                        JOrder.Add("상세주소", dd.address2);
                        JOrder.Add("주문금액", dd.amount);
                        JOrder.Add("메모", dd.memo);
                        JOrder.Add("고객 전화번호", dd.telno);
                        JOrder.Add("결제방법", dd.pay_method);
                        JOrder.Add("배달팁", "");

                        // Maps the delivery app's display name to a short code, and any unknown
                        // name becomes ETC.
                        switch (dd.program)
                        {
                            case "배달의민족":
                                JOrder.Add("Program", "BAE");
                                break;
                            case "요기요":
                                JOrder.Add("Program", "YOGIYO");
                                break;
                            default:
                                JOrder.Add("Program", "ETC");
                                break;
                        }
                        // Newlines are removed from the order number before it goes into the JSON.
                        JOrder.Add("OrderID", dd.no.Replace(Environment.NewLine, ""));

                        #region 전송
                        // Encoding.Default is the ANSI code page, the same one the LPStr
                        // marshalling uses. That keeps the byte count in step with the buffer that
                        // is actually sent. For example, 100 bytes of JSON gives cbData = 101,
                        // counting the null terminator.
                        byte[] arr = Encoding.Default.GetBytes(JOrder.ToString());

                        COPYDATASTRUCT CD = new COPYDATASTRUCT
                        {
                            dwData = (IntPtr)COPY_DATA_RECV_ADDRESS_DATA_WAIT_LIST,
                            cbData = arr.Length + 1,
                            lpData = JOrder.ToString()
                        };

                        // The data goes to the main window of the first process found under that
                        // name. If none is running, or it has no main window, the handle stays
                        // zero and nothing is sent.
                        Process[] ps = System.Diagnostics.Process.GetProcessesByName("FoodShop");

                        IntPtr hWnd = IntPtr.Zero;

                        if (ps.Length > 0)
                        {
                            hWnd = ps[0].MainWindowHandle;
                        }

                        if (hWnd != IntPtr.Zero)
                        {
                            UIntPtr res;

                            // SMTO_NORMAL waits for the receiver to handle the message, so the UI
                            // thread can block for up to 5000 ms.
                            SendMessageTimeout(
                                hWnd,
                                WM_COPYDATA,
                                this.handle,
                                ref CD,
                                SendMessageTimeoutFlags.SMTO_NORMAL,
                                5000,
                                out res);
                        }
                        #endregion
                    }
                }
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (dispTimerOrderLIst != null)
            {
                // The timer is stopped and its handler removed only when the timer is enabled at
                // closing time, so no further tick runs against the closing window.
                if (dispTimerOrderLIst.IsEnabled)
                {
                    dispTimerOrderLIst.Stop();
                    dispTimerOrderLIst.Tick -= DispTimerOrderLIst_Tick;
                    dispTimerOrderLIst = null;
                }
            }
        }
    }
}
