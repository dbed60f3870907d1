/*
 * Stand-in (README.md, stubs/hhdspmc) for HHD's serial port monitoring control (Interop.hhdspmcLib):
 * only SerialMonitor, Device and Monitoring, with the members mivaNix calls. Built into mivaNix,
 * beside the interop types of Global.cs and HHD.cs. The ports are named by the setting
 * HHDSPMC_STUB_PORTS, "COM3=/path/to/fifo;COM4=/dev/pts/5": each is backed by a FIFO or tty that a
 * writer (the shop's POS) writes to. A connected Monitoring reads what is written and raises
 * OnOpen (with the writer's process id, found in /proc), OnWrite with the bytes, and OnClose.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Interop.hhdspmcLib
{
    /// <summary>A monitored port: its name, port name and backing path.</summary>
    public class Device
    {
        public string Name { get; internal set; }
        public string Port { get; internal set; }
        public string Path { get; internal set; }
        /// <summary>True while the backing FIFO or tty exists.</summary>
        public bool Connected { get { return File.Exists(Path); } }
    }

    /// <summary>Lists the ports of the setting and tells its sink when one appears or goes.</summary>
    public class SerialMonitor
    {
        readonly _ISerialMonitorEvents sink;
        readonly Timer timer;
        string state;

        public SerialMonitor(_ISerialMonitorEvents sink)
        {
            this.sink = sink;
            state = State();
            timer = new Timer(_ => Poll(), null, 1000, 1000);
        }

        public Device[] Devices
        {
            get
            {
                return (Environment.GetEnvironmentVariable("HHDSPMC_STUB_PORTS") ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(p => p.Split(new[] { '=' }, 2))
                    .Select(p => new Device { Name = "Serial port stand-in (" + p[0] + ")", Port = p[0], Path = p[1] }).ToArray();
            }
        }

        void Poll()
        {
            string now = State();
            if (now == state)
                return;
            state = now;
            try
            {
                sink.OnChange();
            }
            catch (Exception)
            {
                // a sink that has gone away (a closed window) misses the news, as with COM
            }
        }

        string State()
        {
            return string.Join(";", Devices.Select(d => d.Port + d.Connected));
        }
    }

    /// <summary>Reads what writers write to one device's FIFO or tty and raises the events.</summary>
    public class Monitoring : IMonitoring
    {
        public event _IMonitoringEvents_OnOpenEventHandler OnOpen;
        public event _IMonitoringEvents_OnWriteEventHandler OnWrite;
        public event _IMonitoringEvents_OnCloseEventHandler OnClose;

        volatile bool connected;

        public Device ConnectedDevice { get; private set; }

        public void Connect(object pDevice, bool bVal = false)
        {
            ConnectedDevice = (Device)pDevice;
            connected = true;
            new Thread(Read) { IsBackground = true }.Start();
        }

        public void Disconnect()
        {
            connected = false;
            // wakes a reader waiting for a writer to open the FIFO
            int fd = open(ConnectedDevice.Path, 01 | 04000);
            if (fd >= 0)
                close(fd);
        }

        void Read()
        {
            byte[] buffer = new byte[4096];
            while (connected)
            {
                try
                {
                    using (FileStream port = new FileStream(ConnectedDevice.Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1))
                    {
                        if (!connected)
                            break;
                        OnOpen?.Invoke(DateTime.Now, ConnectedDevice.Port, Writer());
                        int n;
                        while ((n = port.Read(buffer, 0, buffer.Length)) > 0 && connected)
                            OnWrite?.Invoke(DateTime.Now, buffer.Take(n).ToArray());
                    }
                    if (connected)
                        OnClose?.Invoke(DateTime.Now);
                }
                catch (Exception)
                {
                    Thread.Sleep(500);
                }
            }
        }

        /// <summary>The process that has the device open for writing (not read-only), or 0.</summary>
        uint Writer()
        {
            string target = System.IO.Path.GetFullPath(ConnectedDevice.Path);
            foreach (string fd in Directory.GetDirectories("/proc").Where(d => System.IO.Path.GetFileName(d).All(char.IsDigit)).SelectMany(FdsOf))
            {
                try
                {
                    // readlink ends the link with no NUL: its length alone says where it ends
                    byte[] link = new byte[4096];
                    int len = readlink(fd, link, link.Length);
                    if (len <= 0 || Encoding.UTF8.GetString(link, 0, len) != target)
                        continue;
                    string flags = File.ReadAllLines(fd.Replace("/fd/", "/fdinfo/")).First(l => l.StartsWith("flags:")).Substring(6).Trim();
                    if ((Convert.ToInt32(flags, 8) & 3) != 0)
                        return uint.Parse(fd.Split('/')[2]);
                }
                catch (Exception) { }
            }
            return 0;
        }

        static IEnumerable<string> FdsOf(string proc)
        {
            try { return Directory.GetFiles(proc + "/fd"); } catch (Exception) { return new string[0]; }
        }

        [DllImport("libc")] static extern int open(string path, int flags);
        [DllImport("libc")] static extern int close(int fd);
        [DllImport("libc")] static extern int readlink(string path, byte[] buf, int size);
    }
}
