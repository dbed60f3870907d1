/*
 * Shows a dialog for choosing how receipts pass through a port: not at all, over a serial port
 * with a baud rate, or over an LPT port. On load, Initialize fills the combo boxes with defaults
 * and the local serial and LPT ports. SetPortPassInfo then selects the stored choice from the main
 * form's settings. Changing the type combo shows only the matching controls and resizes the form.
 * Save writes the type, port name and baud to the INI file, updates the settings object and hands
 * it back through SetINISettings before closing.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO.Ports;
using System.Windows.Forms;


namespace mivaNix
{
    public partial class PortPassForm : Form
    {
        /// <summary>
        /// Holds the settings fetched from MainForm in Initialize. Save edits it and passes it back
        /// with SetINISettings.
        /// </summary>
        MainForm.INI_SETTINGS m_sINISettingsFromMain;

        public PortPassForm()
        {
            InitializeComponent();
        }

        private void PortPassForm_Load(object sender, EventArgs e)
        {
            // Initialize must run first, because SetPortPassInfo reads m_sINISettingsFromMain and
            // searches combo items that only exist after it.
            Initialize();

            SetPortPassInfo();
            this.CenterToScreen();
        }

        private void Initialize()
        {
            this.Text = "포트 패스 정보를 설정합니다.";
            m_bt_Save.Text = "저장";
            m_bt_Cancel.Text = "닫기";

            m_sINISettingsFromMain = MainForm.GetInstance.GetINISettings;

            foreach (string sPortName in SerialPort.GetPortNames())
            {
                m_cb_ComPort.Items.Add(sPortName);
            }

            // The index starts at -1, so setting 0 fires Combo_PortPassType_SelectedIndexChanged.
            // That hides the port rows and collapses the form before the stored setting is
            // applied.
            m_cb_PortPassType.SelectedIndex = (int)PortPassTypexIndex.NOT_USE_PORTPASS;
            if (m_cb_ComPort.Items.Count > 0)
                m_cb_ComPort.SelectedIndex = 0;
            // Index 0 is "4800", the first entry in the designer's baud list.
            m_cb_Baud.SelectedIndex = 0;
            m_cb_LPTPortList.Text = "";

            GetLPTPortList();
        }

        private void SetPortPassInfo()
        {
            switch (m_sINISettingsFromMain.sUsePortPassType.ToString())
            {
                case "U":
                    m_cb_PortPassType.SelectedIndex = (int)PortPassTypexIndex.USB_TO_SERIAL;
                    // The stored values are shown as they are, whether or not the lists hold them
                    // (a port not plugged in now, a baud typed by hand); a listed one is selected.
                    m_cb_ComPort.Text = m_sINISettingsFromMain.sPortPass_PortName.ToString();
                    m_cb_Baud.Text = m_sINISettingsFromMain.nPortPass_PortBaud.ToString();
                    break;

                case "L":
                    m_cb_PortPassType.SelectedIndex = (int)PortPassTypexIndex.LPT;
                    m_cb_LPTPortList.SelectedIndex = m_cb_LPTPortList.FindString(m_sINISettingsFromMain.sPortPass_PortName.ToString());
                    // If the stored name is missing (-1), this falls back to the first listed LPT
                    // port or to the placeholder item; an empty list stays without a selection.
                    if (m_cb_LPTPortList.SelectedIndex < 1 && m_cb_LPTPortList.Items.Count > 0)
                        m_cb_LPTPortList.SelectedIndex = 0;
                    break;

                default:
                    m_cb_PortPassType.SelectedIndex = (int)PortPassTypexIndex.NOT_USE_PORTPASS;
                    break;
            }
        }

        private void m_bt_Save_Click(object sender, EventArgs e)
        {
            int nIndex = m_cb_PortPassType.SelectedIndex;
            // The INI file is written directly with WritePrivateProfileString. Key PortPass holds
            // N, U or L, PortPassPortName holds the port name, and PortPassPort holds the baud as
            // text.
            string sINIPath = MainForm.GetInstance.m_sINIFilePath;

            switch (nIndex)
            {
                case (int)PortPassTypexIndex.NOT_USE_PORTPASS:
                    Utils.WritePrivateProfileString("설정", "PortPass", "N", sINIPath);
                    Utils.WritePrivateProfileString("설정", "PortPassPortName", "", sINIPath);
                    Utils.WritePrivateProfileString("설정", "PortPassPort", "", sINIPath);

                    m_sINISettingsFromMain.sUsePortPassType = "N";
                    m_sINISettingsFromMain.sPortPass_PortName = "";
                    m_sINISettingsFromMain.nPortPass_PortBaud = 0;
                    break;

                case (int)PortPassTypexIndex.USB_TO_SERIAL:
                    // Both values are the combos' text, picked from the lists or typed. The baud
                    // string is written to the INI as shown and parsed to an int for the in-memory
                    // settings.
                    string sPortName = m_cb_ComPort.Text;
                    string sBaud = m_cb_Baud.Text;

                    Utils.WritePrivateProfileString("설정", "PortPass", "U", sINIPath);
                    Utils.WritePrivateProfileString("설정", "PortPassPortName", sPortName, sINIPath);
                    Utils.WritePrivateProfileString("설정", "PortPassPort", sBaud, sINIPath);

                    m_sINISettingsFromMain.sUsePortPassType = "U";
                    m_sINISettingsFromMain.sPortPass_PortName = sPortName;
                    m_sINISettingsFromMain.nPortPass_PortBaud = Convert.ToInt32(sBaud);

                    break;
                case (int)PortPassTypexIndex.LPT:
                    string sLPTPortName = m_cb_LPTPortList.Text;

                    // Both LPT checks return before anything is written, so an invalid choice
                    // leaves the INI file, the settings and the open dialog unchanged.
                    if (sLPTPortName.Length < 1)
                    {
                        MessageBox.Show(new Form() { TopMost = true }, "LPT 포트 항목 값이 비어 있습니다.\r\n" + "연결 가능한 LPT 포트가 없을 경우 PARALLEL 연결 방식을 사용 할 수 없습니다.", "한빛배송 영수증 접수 플러그인", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                    // This compares against the exact placeholder text that GetLPTPortList adds
                    // when the registry key is absent.
                    if (sLPTPortName.CompareTo("연결 가능한 LPT 포트 없음")==0)
                    {
                        MessageBox.Show(new Form() { TopMost = true }, "연결 가능한 LPT 포트가 없습니다.\r\n" + "연결 가능한 LPT 포트가 없을 경우 PARALLEL 연결 방식을 사용 할 수 없습니다.", "한빛배송 영수증 접수 플러그인", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                    Utils.WritePrivateProfileString("설정", "PortPass", "L", sINIPath);
                    Utils.WritePrivateProfileString("설정", "PortPassPortName", sLPTPortName, sINIPath);
                    Utils.WritePrivateProfileString("설정", "PortPassPort", "", sINIPath);

                    m_sINISettingsFromMain.sUsePortPassType = "L";
                    m_sINISettingsFromMain.sPortPass_PortName = sLPTPortName;
                    m_sINISettingsFromMain.nPortPass_PortBaud = 0;

                    break;
            }

            // This is reached only after one of the three branches has written the INI file. It
            // keeps the running application in step with the file.
            MainForm.GetInstance.SetINISettings(m_sINISettingsFromMain);

            MessageBox.Show(new Form() { TopMost = true }, "포트패스 정보가 저장 되었습니다.", "한빛배송 영수증 접수 플러그인", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            Close();
        }

        private void m_bt_Cancel_Click(object sender, EventArgs e)
        {
            // Closes without writing anything, so edits are discarded.
            Close();
        }

        private void Combo_PortPassType_SelectedIndexChanged(object sender, EventArgs e)
        {
            switch (m_cb_PortPassType.SelectedIndex)
            {
                case (int)PortPassTypexIndex.NOT_USE_PORTPASS:
                    m_lb_ComPortList.Visible = false;
                    m_cb_ComPort.Visible = false;
                    m_lb_Baud.Visible = false;
                    m_cb_Baud.Visible = false;
                    m_lb_LPTName.Visible = false;
                    m_cb_LPTPortList.Visible = false;

                    // Each branch sets the group box height, the client height and the button row
                    // together. The heights are 70, 150 or 110; the client is 125, 207 or 177; the
                    // buttons sit at y 90, 173 or 135.
                    m_gb_PortPass.Size = new Size(801, 70);
                    this.ClientSize = new Size(455, 125);
                    m_bt_Save.Location = new Point(122, 90);
                    m_bt_Cancel.Location = new Point(251, 90);
                    break;

                case (int)PortPassTypexIndex.USB_TO_SERIAL:
                    m_lb_ComPortList.Visible = true;
                    m_cb_ComPort.Visible = true;

                    m_lb_Baud.Visible = true;
                    m_cb_Baud.Visible = true;

                    m_lb_LPTName.Visible = false;
                    m_cb_LPTPortList.Visible = false;

                    m_gb_PortPass.Size = new Size(801, 150);
                    this.ClientSize = new Size(455, 207);
                    m_bt_Save.Location = new Point(122, 173);
                    m_bt_Cancel.Location = new Point(251, 173);
                    break;

                case (int)PortPassTypexIndex.LPT:
                    m_lb_ComPortList.Visible = false;
                    m_cb_ComPort.Visible = false;

                    m_lb_Baud.Visible = false;
                    m_cb_Baud.Visible = false;

                    m_lb_LPTName.Visible = true;
                    // The designer places the LPT row at y 151. Here it is moved up into the row
                    // the COM port controls use, since those are hidden.
                    m_lb_LPTName.Left = 20;
                    m_lb_LPTName.Top = 72;

                    m_cb_LPTPortList.Visible = true;
                    m_cb_LPTPortList.Left = 186;
                    m_cb_LPTPortList.Top = 70;

                    m_gb_PortPass.Size = new Size(801, 110);
                    this.ClientSize = new Size(455, 177);
                    m_bt_Save.Location = new Point(122, 135);
                    m_bt_Cancel.Location = new Point(251, 135);
                    break;                    
            }
        }

        private void GetLPTPortList()
        {
            // Each value under this registry key maps a device to a name such as
            // "\DosDevices\LPT1". The loop strips the prefix, so that value is listed as "LPT1".
            Microsoft.Win32.RegistryKey ldm = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"HARDWARE\DEVICEMAP\PARALLEL PORTS");

            if (ldm != null)
            {
                this.m_cb_LPTPortList.Enabled = true;

                foreach (string sName in ldm.GetValueNames())
                {
                    string value1 = ldm.GetValue(sName).ToString();
                    value1 = value1.Replace(@"\DosDevices\", "");
                    this.m_cb_LPTPortList.Items.Add(value1);
                }
                ldm.Close();
            }
            else
            {
                // If the key exists but has no values, the list stays empty instead. Save then
                // rejects the empty text.
                this.m_cb_LPTPortList.Items.Add("연결 가능한 LPT 포트 없음");
                this.m_cb_LPTPortList.Enabled = false;
            }
        }

        /// <summary>
        /// These values match the item order of m_cb_PortPassType and are used directly as its
        /// SelectedIndex.
        /// </summary>
        public enum PortPassTypexIndex : int
        {
            NOT_USE_PORTPASS = 0,
            USB_TO_SERIAL = 1,
            LPT = 2,
        }
    }
}
