/*
 * xUnit tests that drive the one form the collection fixture started, so every test sees the state
 * the others leave behind (tests in one collection run one at a time). They reach the form's
 * private controls by reflection through app.Ui, app.Get and app.Call, which run on the form's own
 * thread. They feed the port by writing to the COM3 FIFO and send window messages. Then they check
 * the port list view, the text of the log tabs, the log file and the INI file. A test that changes
 * a shared setting sets it back.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Tests.MivaNix
{
    /// <summary>mivaNix starts as FoodShop starts it, monitors its port, answers FoodShop's messages.</summary>
    [Collection("mivaNix")]
    public class StartTests
    {
        /// <summary>
        /// Message numbers are 0x400 plus an offset, so UM_AUTO_RECEIPT_FILTER_SETTING is 0x400 +
        /// 1500 = 2524.
        /// </summary>
        const int UM_AUTO_RECEIPT_FILTER_SETTING = 0x400 + 1500, UM_EXIT_HHD = 0x400 + 1900;
        readonly MivaNixApp app;

        public StartTests(MivaNixApp app) { this.app = app; }

        /// <summary>
        /// Finds the list row whose second column is the port name and returns all of its column
        /// texts, or null when no row matches. The asserts below use column 2 for whether the port
        /// exists and column 3 for whether it is monitored.
        /// </summary>
        string[] Row(string port)
        {
            return app.Ui(() => app.Get<ListView>("m_listView_PortInfo").Items.Cast<ListViewItem>()
                .Where(i => i.SubItems[1].Text == port).Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()).FirstOrDefault());
        }

        /// <summary>
        /// Joins each tab as "title:text" with no separator. With only the COM3 tab and a cleared
        /// log it gives "COM3:", and with no tabs it gives "".
        /// </summary>
        string TabLog()
        {
            return app.Ui(() => string.Concat(app.Get<TabControl>("m_TabControl_COMPort").TabPages.Cast<TabPage>().Select(p => p.Text + ":" + p.Controls[0].Text)));
        }

        [Fact]
        public void Start_ListsPortsMonitorsTheArgumentPortAndStaysHidden()
        {
            Assert.Equal(new[] { "COM3", "Y", "Y" }, Row("COM3").Skip(1));
            Assert.Equal("N", Row("COM4")[3]);
            Assert.StartsWith("COM3:", TabLog());
            Assert.True(app.Ui(() => app.Get<RadioButton>("m_rb_NotUseServerFilter").Checked));
            Assert.True(app.Ui(() => app.Get<Button>("m_btReadTxt").Visible));
            Assert.Contains("Start Monitoring -> COM3", app.Log());
            Assert.Equal(0.0, app.Ui(() => app.Form.Opacity));
            Assert.False(app.Ui(() => app.Form.ShowInTaskbar));
        }

        [Fact]
        public void Monitoring_WritesReachTheQueueWithTheWriterAndTwoQuietSecondsMakeOneBatch()
        {
            // Write opens the FIFO from this test process, so the writer the form reports is this
            // process's name plus ".exe".
            string writer = System.Diagnostics.Process.GetCurrentProcess().ProcessName + ".exe";
            Thread.Sleep(2500); // an earlier test's last write is a batch of its own
            app.Write("AB");
            Thread.Sleep(700);
            app.Write("CD");
            Thread.Sleep(700);
            app.Write("EF");
            // The writes are 700 ms apart, each gap under two seconds, so all six bytes make one
            // batch, logged in decimal as 65 to 70. Both line endings are accepted.
            Assert.True(MivaNixApp.WaitFor(() => app.Log().Contains("->  65 66 67 68 69 70 \n") || app.Log().Contains("->  65 66 67 68 69 70 \r\n")));
            Assert.Contains("Received Serial Data from " + writer, app.Log());
            // The tab log records each write on its own (2 bytes), unlike the batched log line.
            Assert.Contains("Write 2 bytes : " + writer, TabLog());
        }

        [Fact]
        public void PortList_RefreshesOnChange_StartStopClearLog_DeviceEventsOnlyWhenViewed()
        {
            // COM4 is mapped to this path, so creating the file makes the port exist and the list
            // refreshes its column 2 to Y. Deleting it afterwards puts the list back.
            string com4 = Path.Combine(app.Dir, "com4");
            File.WriteAllText(com4, "");
            Assert.True(MivaNixApp.WaitFor(() => Row("COM4")[2] == "Y"));
            File.Delete(com4);

            // With device events off, only write lines reach the tab and "Open COM3" must not
            // appear.
            app.Ui(() => app.Get<CheckBox>("m_cbViewDeviceEventLog").Checked = false);
            app.Write("x");
            Assert.True(MivaNixApp.WaitFor(() => TabLog().Contains("Write 1 bytes")));
            Assert.DoesNotContain("Open COM3", TabLog());
            app.Call("Button_ClearLog_Click", null, null);
            Assert.Equal("COM3:", TabLog());
            app.Ui(() => app.Get<CheckBox>("m_cbViewDeviceEventLog").Checked = true);
            // Ticking the box also persists it to the INI file.
            Assert.Contains("ViewDeviceEventLog=Y", app.Ini);
            app.Write("y");
            Assert.True(MivaNixApp.WaitFor(() => TabLog().Contains("Open COM3")));
            // Turned off again so later tests see the default tab text.
            app.Ui(() => app.Get<CheckBox>("m_cbViewDeviceEventLog").Checked = false);

            // Stopping removes the tab entirely, so TabLog is "", and sets the monitor column to
            // N.
            app.Call("Button_StopMon_Click", null, null);
            Assert.Equal("", TabLog());
            Assert.Equal("N", Row("COM3")[3]);
            app.Call("Button_StartMon_Click", null, null);
            Assert.Equal("Y", Row("COM3")[3]);
        }

        [Fact]
        public void Messages_ShowSettings_UserCloseOnlyHides()
        {
            // Puts the form in local-filter mode before the settings message shows it.
            app.Ui(() => app.Get<RadioButton>("m_rb_NotUseServerFilter").Checked = true);
            // The settings message makes the hidden window visible: opacity 1 and a taskbar entry.
            app.Send(UM_AUTO_RECEIPT_FILTER_SETTING);
            Assert.Equal(1.0, app.Ui(() => app.Form.Opacity));
            Assert.True(app.Ui(() => app.Form.ShowInTaskbar));
            // the window made anew: a mouse click at the Save button's point reaches it, the log tab fills its page
            System.Drawing.Rectangle save = app.Ui(() => app.Get<Button>("m_bt_SaveLocalFilter").Bounds);
            // Moves the pointer to the centre of the Save button's bounds within the window and
            // clicks once. Box then waits for the message box that Save shows.
            BranchTests.Xdo(string.Format("mousemove --window {0} {1} {2} click 1", app.Ui(() => (long)app.Form.Handle), save.X + save.Width / 2, save.Y + save.Height / 2));
            Assert.NotNull(MivaNixApp.Box());
            // Each log tab's first control must fill its page's client height.
            Assert.True(app.Ui(() => app.Get<TabControl>("m_TabControl_COMPort").TabPages.Cast<TabPage>().All(p => p.Controls[0].Height == p.ClientSize.Height)));
            // A user close only hides the form: opacity goes back to 0 and the taskbar entry goes,
            // but the form is not disposed.
            app.Ui(() => app.Form.Close());
            Assert.Equal(0.0, app.Ui(() => app.Form.Opacity));
            Assert.False(app.Ui(() => app.Form.IsDisposed || app.Form.ShowInTaskbar));

        }

        [Fact]
        public void FilterKind_RadiosWriteServerFlagAndSwitchTheUi()
        {
            app.Ui(() => app.Get<RadioButton>("m_rb_UseServerFilter").Checked = true);
            Assert.Contains("SERVER=Y", app.Ini);
            Assert.True(app.Form.GetINISettings.bUseServerFilter);
            Assert.True(app.Ui(() => app.Get<GroupBox>("m_gb_PresetAddRemove").Visible));

            // filter2.ini is written before switching back, so the reload on switching to local
            // filters reads it into the second filter entry.
            File.WriteAllText(Path.Combine(app.Dir, "filter2.ini"), "[TARGET]\nTARGET=두번째\n");
            app.Ui(() => app.Get<RadioButton>("m_rb_NotUseServerFilter").Checked = true);
            Assert.Contains("SERVER=N", app.Ini);
            Assert.False(app.Form.GetINISettings.bUseServerFilter);
            Assert.False(app.Ui(() => app.Get<GroupBox>("m_gb_PresetAddRemove").Visible));
            Assert.Equal("두번째", app.Get<System.Collections.Generic.List<mivaNix.FILTERS>>("m_listFilterInfo")[1].target);
        }

        /// <summary>
        /// Reads a non-public instance field of any form by reflection. Public fields are not
        /// found.
        /// </summary>
        static T Of<T>(Form form, string field)
        {
            return (T)form.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(form);
        }

        /// <summary>Opens the port-pass dialog from its button, sets it, presses Save; the dialog and the message shown.</summary>
        Tuple<Form, string> PortPassSave(Action<Form> set)
        {
            // The click is queued with BeginInvoke so this Ui call returns at once. PerformClick
            // opens a modal dialog that would otherwise block the call until the dialog closed.
            app.Ui(() => { app.Get<Button>("m_bt_PortPassSetting").BeginInvoke(new Action(() => app.Get<Button>("m_bt_PortPassSetting").PerformClick())); return 0; });
            Form dialog = null;
            // A visible PortPassForm with this title means the dialog has loaded.
            Assert.True(MivaNixApp.WaitFor(() => (dialog = Application.OpenForms.Cast<Form>().ToArray().FirstOrDefault(f => f is mivaNix.PortPassForm && f.Visible && f.Text == "포트 패스 정보를 설정합니다.")) != null)); // loaded
            dialog.Invoke(new Action(() =>
            {
                set(dialog);
                // Save is also queued, so dialog.Invoke returns and Box can answer the message box
                // that Save raises.
                Of<Button>(dialog, "m_bt_Save").BeginInvoke(new Action(() => Of<Button>(dialog, "m_bt_Save").PerformClick()));
            }));
            // Returns the dialog, still open if Save refused, together with the message text, or
            // null if no box appeared.
            return Tuple.Create(dialog, MivaNixApp.Box());
        }

        [Fact]
        public void PortPassSettings_SaveTheKindPortAndBaudAndHandThemBack()
        {
            // a key that Windows has (README.md): PortPassForm lists the LPT ports from it
            Microsoft.Win32.RegistryKey ports = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"HARDWARE\DEVICEMAP\PARALLEL PORTS");
            // With this value the registry lists LPT1, so the dialog has an LPT port to offer.
            ports.SetValue(@"\Device\Parallel0", @"\DosDevices\LPT1");
            mivaNix.MainForm.INI_SETTINGS settings = app.Form.GetINISettings;
            try
            {
                // Choosing index 1 stores the kind as U with the 4800 baud shown.
                Assert.Contains("포트패스 정보가 저장", PortPassSave(d => Of<ComboBox>(d, "m_cb_PortPassType").SelectedIndex = 1).Item2);
                Assert.Contains("PortPass=U", app.Ini);
                Assert.Contains("PortPassPort=4800", app.Ini);
                Assert.Equal(4800, app.Form.GetINISettings.nPortPass_PortBaud);
                // a baud typed, not in the list
                Assert.Contains("포트패스 정보가 저장", PortPassSave(d => Of<ComboBox>(d, "m_cb_Baud").Text = "14400").Item2);
                Assert.Contains("PortPassPort=14400", app.Ini);
                Assert.Equal(14400, app.Form.GetINISettings.nPortPass_PortBaud);

                // LPT stored, but the machine lists no LPT port: the dialog opens and Save refuses
                ports.DeleteValue(@"\Device\Parallel0");
                // The setting now names LPT1 while the registry lists no parallel port.
                settings.sUsePortPassType = "L";
                settings.sPortPass_PortName = "LPT1";
                app.Form.SetINISettings(settings);
                Exception failed = null;
                // Catches any exception raised on the UI thread while the dialog loads, so the
                // test can assert that none occurred.
                System.Threading.ThreadExceptionEventHandler seen = (s, e) => failed = e.Exception;
                app.Ui(() => Application.ThreadException += seen);
                // The stored kind L opens the dialog with index 2 selected.
                Tuple<Form, string> lpt = PortPassSave(d => Assert.Equal(2, Of<ComboBox>(d, "m_cb_PortPassType").SelectedIndex));
                app.Ui(() => Application.ThreadException -= seen);
                Assert.Null(failed);
                Assert.StartsWith("LPT 포트 항목 값이 비어 있습니다.", lpt.Item2);
                // Closing the refused dialog leaves the stored kind unchanged.
                lpt.Item1.Invoke(new Action(lpt.Item1.Close));
                Assert.Equal("L", app.Form.GetINISettings.sUsePortPassType);
            }
            finally
            {
                // Restores the registry value and port pass N for the tests that follow.
                ports.SetValue(@"\Device\Parallel0", @"\DosDevices\LPT1");
                settings.sUsePortPassType = "N";
                app.Form.SetINISettings(settings);
            }
        }
    }
}
