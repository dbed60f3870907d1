/*
 * Takes the serial monitor's events for one monitored port. The bytes that a writer sends to the
 * port go to the form's InsertDataToQueue with the writer's process name and are noted in the
 * port's log tab; the monitor's other events reach that tab only while GetViewDeviceEventLogFlag()
 * is true.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace mivaNix
{
    public class Listener
    {
        private readonly MainForm m_Form;
        private readonly TextBox m_tbLog;
        private string m_sProcessName = "";

        public Listener(MainForm form, Interop.hhdspmcLib.Monitoring monitor, TextBox tbLog)
        {
            m_Form = form;
            m_tbLog = tbLog;
            monitor.OnOpen += OnOpen;
            monitor.OnWrite += OnWrite;
            monitor.OnClose += OnClose;
        }

        private void OnOpen(DateTime time, string Name, uint ProcessId)
        {
            try
            {
                m_sProcessName = Process.GetProcessById((int)ProcessId).ProcessName + ".exe";
            }
            catch (Exception)
            {
                m_sProcessName = "";
            }
            WriteEventLog(time, "Open " + Name + " : " + m_sProcessName + " (" + ProcessId + ")");
        }

        private void OnWrite(DateTime time, byte[] array)
        {
            WriteLog(time, "Write " + array.Length + " bytes : " + m_sProcessName);
            m_Form.InsertDataToQueue(array, m_sProcessName);
        }

        private void OnClose(DateTime time)
        {
            WriteEventLog(time, "Close");
        }

        private void WriteEventLog(DateTime time, string sText)
        {
            if (m_Form.GetViewDeviceEventLogFlag())
                WriteLog(time, sText);
        }

        private void WriteLog(DateTime time, string sText)
        {
            m_Form.BeginInvoke(new MethodInvoker(() => m_tbLog.AppendText(time.ToString("[HH:mm:ss] ") + sText + Environment.NewLine)));
        }
    }
}
