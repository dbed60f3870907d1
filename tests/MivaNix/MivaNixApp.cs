using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using mivaNix;
using Tests.Support;
using Xunit;

namespace Tests.MivaNix
{
    [CollectionDefinition("mivaNix")]
    public class MivaNixCollection : ICollectionFixture<MivaNixApp> { }

    /// <summary>
    /// Starts mivaNix in this process as FoodShop starts it: "mivaNix.exe CC01 SHOP01 COM3 777"
    /// from a temp folder that holds FoodShop.ini (the program's and the working folder), COM3
    /// backed by a FIFO, the receipt server at stubs/server; the form runs its own message loop.
    /// </summary>
    public class MivaNixApp : IDisposable
    {
        public const int Parent = 777;
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "mivanix-" + Guid.NewGuid().ToString("N"));
        public MainForm Form;

        [DllImport("__Internal")]
        static extern void mono_runtime_set_main_args(int argc, string[] argv);

        public MivaNixApp()
        {
            Directory.CreateDirectory(Dir);
            Ini = "[설정]\nSERVER=N\nPortPass=N\nHHD_SERVER=" + StubServer.OrderServerUrl + "\nHHD_DEBUG_FLAG=Y\n";
            Process.Start("mkfifo", Path.Combine(Dir, "com3")).WaitForExit();
            Environment.SetEnvironmentVariable("HHDSPMC_STUB_PORTS", "COM3=" + Path.Combine(Dir, "com3") + ";COM4=" + Path.Combine(Dir, "com4"));
            Environment.SetEnvironmentVariable("WIN32_STUB_COPYDATA_FILE", Path.Combine(Dir, "copydata.txt"));
            Environment.CurrentDirectory = Dir;
            Form = Start(Dir, null, "CC01", "SHOP01", "COM3", Parent.ToString());
        }

        /// <summary>FoodShop ends the plug-in at the end of the run.</summary>
        public void Dispose()
        {
            Send(0x400 + 1900);
            WaitFor(() => Form.IsDisposed, 10000);
        }

        public string Ini
        {
            get { return File.ReadAllText(Path.Combine(Dir, "FoodShop.ini")); }
            set { File.WriteAllText(Path.Combine(Dir, "FoodShop.ini"), value); }
        }

        /// <summary>
        /// Runs the shared MainForm from folder dir with these arguments on an STA thread, or
        /// another one on that same thread; whileLoading runs meanwhile (to answer a message box).
        /// </summary>
        public MainForm Start(string dir, Action whileLoading, params string[] args)
        {
            string[] own = Environment.GetCommandLineArgs();
            mono_runtime_set_main_args(args.Length + 1, new[] { Path.Combine(dir, "mivaNix.exe") }.Concat(args).ToArray());
            MainForm form = null;
            if (Form == null)
            {
                Thread ui = new Thread(() => Application.Run(form = MainForm.GetInstance)) { IsBackground = true };
                ui.SetApartmentState(ApartmentState.STA);
                ui.Start();
                // the arguments and the program's folder are read by the time the INI path is set
                WaitFor(() => form != null && form.m_sINIFilePath.Length > 0, 30000);
                // every test calls the form through Invoke: wait until it has its window and monitors
                if (!WaitFor(() => form.IsHandleCreated && File.Exists(Logger.GetInstance.m_sLogPath) && Log().Contains("Start Monitoring"), 60000))
                    throw new InvalidOperationException("mivaNix did not start");
            }
            else
            {
                System.Threading.Tasks.Task answer = System.Threading.Tasks.Task.Run(whileLoading ?? (() => { }));
                Form.Invoke(new Action(() => { form = new MainForm(); form.Show(); }));
                answer.Wait();
            }
            mono_runtime_set_main_args(own.Length, own);
            return form;
        }

        public T Ui<T>(Func<T> f, MainForm form = null) { return (T)Ready(form ?? Form).Invoke(f); }
        public void Ui(Action a) { Ready(Form).Invoke(a); }

        /// <summary>Mono makes the form's window anew when ShowInTaskbar changes: wait for it.</summary>
        static MainForm Ready(MainForm form)
        {
            WaitFor(() => form.IsHandleCreated || form.IsDisposed, 10000);
            return form;
        }

        /// <summary>Calls one of the form's own methods on its thread.</summary>
        public object Call(string method, params object[] args) { return Call(Form, method, args); }
        public object Call(MainForm form, string method, params object[] args)
        {
            MethodInfo m = typeof(MainForm).GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return Ready(form).Invoke(new Func<object>(() => m.Invoke(form, args)));
        }

        public T Get<T>(string field, MainForm form = null)
        {
            return (T)typeof(MainForm).GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(form ?? Form);
        }

        /// <summary>FoodShop's message to the window.</summary>
        public void Send(int msg, MainForm form = null)
        {
            form = form ?? Form;
            Call(form, "WndProc", Message.Create(form.Handle, msg, IntPtr.Zero, IntPtr.Zero));
        }

        /// <summary>The POS writes to COM3; this process is the writer.</summary>
        public void Write(string text) { Write(System.Text.Encoding.UTF8.GetBytes(text)); }

        public void Write(byte[] bytes)
        {
            using (FileStream port = new FileStream(Path.Combine(Dir, "com3"), FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
            {
                port.Write(bytes, 0, bytes.Length);
                port.Flush();
                Thread.Sleep(300); // a POS holds the port while it prints
            }
        }

        /// <summary>What FoodShop has received in WM_COPYDATA: hwnd, dwData, text.</summary>
        public string[][] Received()
        {
            string path = Path.Combine(Dir, "copydata.txt");
            return File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Split(new[] { '\t' }, 3)).Select(r => new[] { r[0], r[1], Regex.Unescape(r[2]) }).ToArray() : new string[0][];
        }

        public string Log() { return File.ReadAllText(Logger.GetInstance.m_sLogPath); }

        public static bool WaitFor(Func<bool> condition, int ms = 15000)
        {
            for (Stopwatch w = Stopwatch.StartNew(); w.ElapsedMilliseconds < ms; Thread.Sleep(100))
                if (condition())
                    return true;
            return condition();
        }

        /// <summary>Waits for one of the code's message boxes, answers it and returns its text.</summary>
        public static string Box(DialogResult answer = DialogResult.OK, int ms = 15000)
        {
            Form box = null;
            WaitFor(() => (box = Application.OpenForms.Cast<Form>().ToArray().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Visible)) != null, ms);
            if (box == null)
                return null;
            string text = (string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);
            box.Invoke(new Action(() => box.DialogResult = answer));
            WaitFor(() => !box.Visible, 5000);
            return text;
        }
    }
}
