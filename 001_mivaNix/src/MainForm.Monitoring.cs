/*
 * The form's start and close, the monitored ports (list, tabs, Start/Stop Monitoring, Clear Log),
 * the filter kind radio buttons and the reading of the local filters that the Save button writes.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Interop.hhdspmcLib;

namespace mivaNix
{
    public partial class MainForm : Form, _ISerialMonitorEvents
    {
        private void MainForm_Load(object sender, EventArgs e)
        {
            // Mono raises Load again each time ShowInTaskbar changes, as it recreates the window;
            // once the children are made anew, their Designer z-order and the log tabs' layout return.
            if (sm != null)
            {
                // BeginInvoke queues the fix-up to run after the current Load handling returns,
                // when the recreated child controls exist.
                BeginInvoke(new Action(() =>
                {
                    // Index 0 of Controls is the front-most control, so bringing each one to the
                    // front from last to first leaves the first one on top again and restores the
                    // original stacking.
                    foreach (Control control in Controls.Cast<Control>().Reverse().ToArray())
                        control.BringToFront();
                    foreach (TabPage page in m_TabControl_COMPort.TabPages)
                        page.PerformLayout();
                }));
                return;
            }
            // sm must exist before RefreshDevices reads sm.Devices, and its being non-null is what
            // marks any later Load call as a re-raise.
            sm = new SerialMonitor(this);
            // Out of sight until FoodShop asks for the settings window (UM_AUTO_RECEIPT_FILTER_SETTING).
            this.Opacity = 0;
            this.ShowInTaskbar = false;
            // Reading Handle creates the window handle now if it does not exist yet, and the value
            // is kept in m_handle.
            m_handle = this.Handle;
            m_btReadTxt.Visible = false;
            // The first entry is a prompt shown ahead of the preset names and is not itself a
            // preset.
            m_cb_PresetList.Items.AddRange(new object[] { "추가 할 서버 필터를 선택하세요.", "Preset1", "PresetLotte", "PresetFoodTech", "PresetKyochon", "PresetYoGiYoPC" });

            // CurrentMonitors must exist before RefreshDevices, which scans it for each device.
            CurrentMonitors = new ArrayList();
            RefreshDevices();

            // If Initialize fails, the shop info passed in the arguments is never applied.
            if (!Initialize())
                return;

            RecvShopInfoFromArgument(m_sArguement.sCCCode, m_sArguement.sShopCode, m_sArguement.sComPort);
        }

        private void MainForm_Close(object sender, FormClosingEventArgs e)
        {
            // A user closing the window only hides it; FoodShop's UM_EXIT_HHD (or a port that is
            // not listed) sets the abort flag and ends the plug-in.
            if (!m_bAbortProcess)
            {
                // Cancelling keeps the form and its monitors alive, and opacity 0 with no taskbar
                // entry makes it look closed.
                e.Cancel = true;
                this.Opacity = 0;
                this.ShowInTaskbar = false;
                return;
            }
            Logger.GetInstance.WriteLog("■ Exit Proccess");
            // The handler ignores its arguments, so null is enough; every monitor is disconnected
            // before the worker threads are stopped.
            Button_StopMon_Click(this, null);
            StopQueueThread();
            StopReceivedDataCollecterThread();
        }

        /// <summary>
        /// Lists the monitor's ports: name, port, whether it can be connected, whether it is monitored.
        /// </summary>
        private void RefreshDevices()
        {
            // The list is rebuilt from scratch each time, and the last column is Y when some entry
            // in CurrentMonitors is connected to that device's port.
            m_listView_PortInfo.Items.Clear();
            foreach (Device device in sm.Devices)
            {
                bool bMonitoring = CurrentMonitors.Cast<Monitoring>().Any(m => m.monitor.ConnectedDevice.Port == device.Port);
                // The port must stay the second column, because Button_StartMon_Click reads
                // SubItems[1] as the port name.
                m_listView_PortInfo.Items.Add(new ListViewItem(new string[] { device.Name, device.Port, device.Connected ? "Y" : "N", bMonitoring ? "Y" : "N" }));
            }
        }

        /// <summary>
        /// Monitors the port selected in the list, or else the shop's port, in a log tab of its own.
        /// </summary>
        private void Button_StartMon_Click(object sender, EventArgs e)
        {
            // With no row selected, this falls back to the shop's COM port string.
            string sPort = m_listView_PortInfo.SelectedItems.Count > 0 ? m_listView_PortInfo.SelectedItems[0].SubItems[1].Text : m_stSHOP_INFO.sCOMPort;
            Device device = sm.Devices.FirstOrDefault(d => d.Port == sPort);
            // An unknown port or one already monitored adds nothing, so each port has at most one
            // tab and one Monitoring entry.
            if (device == null || CurrentMonitors.Cast<Monitoring>().Any(m => m.monitor.ConnectedDevice.Port == sPort))
                return;

            // This text box is the tab's only control, and Listener is given it to write into.
            TextBox tbLog = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill };
            TabPage page = new TabPage(sPort);
            page.Controls.Add(tbLog);
            m_TabControl_COMPort.TabPages.Add(page);

            Monitoring monitoring = new Monitoring();
            monitoring.monitor = new Interop.hhdspmcLib.Monitoring();
            monitoring.listener = new Listener(this, monitoring.monitor, tbLog);
            monitoring.monitor.Connect(device, false);
            CurrentMonitors.Add(monitoring);
            Logger.GetInstance.WriteLog("Start Monitoring -> " + sPort);
            // The refresh turns the port's monitored column to Y.
            RefreshDevices();
        }

        private void Button_StopMon_Click(object sender, EventArgs e)
        {
            // Every port is stopped at once, and the tabs and CurrentMonitors are cleared together
            // so that they stay in step.
            foreach (Monitoring monitoring in CurrentMonitors)
            {
                monitoring.monitor.Disconnect();
                Logger.GetInstance.WriteLog("Stop Monitoring -> " + monitoring.monitor.ConnectedDevice.Port);
            }
            CurrentMonitors.Clear();
            m_TabControl_COMPort.TabPages.Clear();
            RefreshDevices();
        }

        private void Button_ClearLog_Click(object sender, EventArgs e)
        {
            // Controls[0] is the log text box that Button_StartMon_Click adds as each tab's only
            // control.
            if (m_TabControl_COMPort.SelectedTab != null)
                m_TabControl_COMPort.SelectedTab.Controls[0].Text = "";
        }

        private void TabControl_COMPort_Layout(object sender, LayoutEventArgs e)
        {
            // The fixed-size tabs share the control's width.
            if (m_TabControl_COMPort.TabCount > 0)
            {
                // The TabCount check avoids dividing by zero, and the division is integer: a
                // 400-pixel-wide control with 3 tabs gives 400/3 = 133, minus 2, so tabs 131 wide
                // and 20 high.
                Size size = new Size(m_TabControl_COMPort.Width / m_TabControl_COMPort.TabCount - 2, 20);
                if (m_TabControl_COMPort.ItemSize != size)
                    m_TabControl_COMPort.ItemSize = size;
            }
        }

        private void Radio_UseServerFilter_CheckedChanged(object sender, EventArgs e)
        {
            // CheckedChanged fires on the button being unchecked as well as the one being checked,
            // so only the newly checked one writes the setting.
            if (!m_rb_UseServerFilter.Checked)
                return;
            // SERVER=Y is stored in the settings INI file and mirrored in m_stINI_SETTINGS.
            Utils.WritePrivateProfileString("설정", "SERVER", "Y", m_sINIFilePath);
            m_stINI_SETTINGS.bUseServerFilter = true;
            ChangeUI(UI_TYPE.USE_SERVER_FILTER_TYPE);
        }

        private void Radio_NotUseServerFilter_CheckedChanged(object sender, EventArgs e)
        {
            if (!m_rb_NotUseServerFilter.Checked)
                return;
            Utils.WritePrivateProfileString("설정", "SERVER", "N", m_sINIFilePath);
            m_stINI_SETTINGS.bUseServerFilter = false;
            ChangeUI(UI_TYPE.USE_LOCAL_FILTER_TYPE);
            // Only local mode reloads the two local filters from their files.
            ReadLocalFilterInfoFromINI();
        }

        /// <summary>
        /// Reads filter.ini and filter2.ini, as m_btSaveLocalFilter_Click writes them, into the two
        /// local filters.
        /// </summary>
        private void ReadLocalFilterInfoFromINI()
        {
            try
            {
                foreach (FILTERS filter in m_listFilterInfo)
                {
                    // Files are looked up in the current working directory, not necessarily the
                    // executable's folder; a filter named filter maps to filter.ini.
                    string inipath = Path.Combine(Directory.GetCurrentDirectory(), filter.filter_name + ".ini");
                    filter.target = ReadINIValue("TARGET", "TARGET", "", inipath);
                    // Missing keys fall back to an empty target and CR "N".
                    filter.CR = ReadINIValue("TARGET", "CR", "N", inipath);
                    foreach (FILTER_INFO filter_info in filter.FilterList)
                    {
                        // Each subject's ToString value names its INI section.
                        string subject = filter_info.subject.ToString();
                        // method defaults to -1 and lineno to 0 when absent; a non-numeric value
                        // makes Convert.ToInt32 throw, which the catch only logs, so the remaining
                        // entries and filters keep their old values.
                        filter_info.method = Convert.ToInt32(ReadINIValue(subject, "method", "-1", inipath));
                        filter_info.searchText = ReadINIValue(subject, "searchtext", "", inipath);
                        filter_info.locator = ReadINIValue(subject, "locator", "", inipath);
                        filter_info.updown = ReadINIValue(subject, "updown", "", inipath);
                        filter_info.lineNo = Convert.ToInt32(ReadINIValue(subject, "lineno", "0", inipath));
                        filter_info.special1 = ReadINIValue(subject, "special1", "", inipath);
                        filter_info.special2 = ReadINIValue(subject, "special2", "", inipath);
                        filter_info.special3 = ReadINIValue(subject, "special3", "", inipath);
                        filter_info.special4 = ReadINIValue(subject, "special4", "", inipath);
                        filter_info.special5 = ReadINIValue(subject, "special5", "", inipath);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.GetInstance.WriteLog("ReadLocalFilterInfoFromINI - Exception Error : " + ex.Message);
            }
        }

        private static string ReadINIValue(string section, string key, string def, string inipath)
        {
            // GetPrivateProfileString returns the default when the key or file is missing and fits
            // the value into the 1024-character buffer, so longer values come back cut short.
            StringBuilder sValue = new StringBuilder(1024);
            Utils.GetPrivateProfileString(section, key, def, sValue, sValue.Capacity, inipath);
            return sValue.ToString();
        }
    }
}
