/*
 * Tests mivaNix's start-up checks and its exit on FoodShop's message. The missing-INI test uses
 * the fixture's shared form: it swaps the process's main arguments through
 * mono_runtime_set_main_args, moves FoodShop.ini aside, and puts both back in a finally block. The
 * other tests start mivaNix.exe as a separate mono process in its own folder. Each child gets a
 * FIFO as COM3 and its own copydata file; the tests drive its windows through xdotool and read its
 * Log folder. End always cleans up a child, whether or not it has exited.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using mivaNix;
using Xunit;

namespace Tests.MivaNix
{
    /// <summary>
    /// The start's checks and FoodShop's exit message: a missing FoodShop.ini on the shared form,
    /// the rest on mivaNix.exe as a child (a second form here unsettles Mono's X11 layer).
    /// </summary>
    [Collection("mivaNix")]
    public class BranchTests
    {
        readonly MivaNixApp app;
        /// <summary>
        /// The folder of the assembly holding MainForm, where mivaNix.exe lies. The stub script's
        /// path is also built from it.
        /// </summary>
        static readonly string Bin = Path.GetDirectoryName(typeof(MainForm).Assembly.Location);

        /// <summary>
        /// xunit passes in the "mivaNix" collection's shared fixture.
        /// </summary>
        public BranchTests(MivaNixApp app) { this.app = app; }

        [Fact]
        public void MissingIni_WarnsAndInitializeStopsBeforeTheThreads()
        {
            string ini = app.Get<string>("m_sINIFilePath"), aside = ini + ".aside";
            // Kept so the test can show that Initialize started no new threads when the INI was
            // missing.
            Thread queue = app.Form.m_QueueThread, collecter = app.Form.m_CollecterThread;
            string[] own = Environment.GetCommandLineArgs();
            // the program's folder, as the fixture's start has it
            mono_runtime_set_main_args(5, new[] { Path.Combine(app.Dir, "mivaNix.exe"), "CC01", "SHOP01", "COM3", "777" });
            File.Move(ini, aside);
            try
            {
                Assert.Equal(ini, Path.Combine(System.Windows.Forms.Application.StartupPath, "FoodShop.ini"));
                // Runs on a pool thread because Initialize blocks on its message box until the
                // test thread answers it through Box.
                Task<object> init = Task.Run(() => app.Call("Initialize"));
                Assert.Equal("설정 파일이 존재하지 않습니다. 재설치 하시길 바랍니다.", MivaNixApp.Box());
                Assert.True(init.Wait(10000));
                // Initialize reports failure, and neither the INI path nor the threads change.
                Assert.False((bool)init.Result);
                Assert.Equal(ini, app.Get<string>("m_sINIFilePath"));
                Assert.Same(queue, app.Form.m_QueueThread);
                Assert.Same(collecter, app.Form.m_CollecterThread);
            }
            finally
            {
                File.Move(aside, ini);
                mono_runtime_set_main_args(own.Length, own);
            }
        }

        [Fact]
        public void Child_NoArgumentsOrUnlistedPort_WarnsThenEndsWithoutMonitoring()
        {
            // With no arguments, the child shows a box and exits without reading any.
            string log = RunAnsweringTheBox("");
            Assert.Contains("Fail to Start Monitoring : Argument is empty, Exit Program", log);
            Assert.DoesNotContain("Received Argument", log);

            // COM9 is not in the child's HHDSPMC_STUB_PORTS, which lists only COM3.
            log = RunAnsweringTheBox("CC01 SHOP01 COM9 777");
            Assert.Contains("COM Port : COM9", log);
            Assert.Contains("■ Exit Proccess", log);
            Assert.DoesNotContain("Start Monitoring", log);
            Assert.DoesNotContain("Load INI Settings", log);
        }

        [Fact]
        public void Child_ExitMessage_StopsMonitoringAndEndsTheProgram()
        {
            string dir = Path.Combine(app.Dir, "child-exit");
            // A snapshot of the existing windows, so the child's window can be told apart from the
            // shared form's.
            HashSet<string> before = new HashSet<string>(TopLevels());
            Process child = Child(dir, "CC01 SHOP01 COM3 777");
            try
            {
                // The log is the failure message, which shows how far the child got.
                Assert.True(MivaNixApp.WaitFor(() => Log(dir).Contains("Start Monitoring -> COM3"), 30000), Log(dir));
                Thread.Sleep(500);
                Assert.False(child.HasExited);
                // the child's settings window: new since it started, under the form's title
                string[] forms = TopLevels().Where(w => !before.Contains(w) && Xdo("getwindowname " + w) == "영수증 설정").ToArray();
                Assert.NotEmpty(forms);
                // FoodShop's UM_EXIT_HHD, posted by its stand-in to these windows alone
                Process.Start("python3", Path.Combine(Bin, "../../../../stubs/foodshop/post_message.py") + " 2924 " + string.Join(" ", forms)).WaitForExit(20000);
                Assert.True(child.WaitForExit(15000), Log(dir));
                Assert.Equal(0, child.ExitCode);
                string log = Log(dir);
                Assert.Contains("■ Exit Proccess", log);
                // Only the log after the exit marker is searched, so the stop must follow the exit
                // message.
                Assert.Contains("Stop Monitoring -> COM3", log.Substring(log.IndexOf("■ Exit Proccess")));
            }
            finally
            {
                End(child);
            }
        }

        /// <summary>Starts the child, waits for its message box, answers it; the child's log.</summary>
        string RunAnsweringTheBox(string args)
        {
            // Folders are named by argument length: "" gives child0 and "CC01 SHOP01 COM9 777" (20
            // characters) gives child20, so each run has its own log.
            string dir = Path.Combine(app.Dir, "child" + args.Length);
            Process child = Child(dir, args);
            try
            {
                string ok = "";
                // xdotool's search can fail on a window that goes while it looks: look again
                MivaNixApp.WaitFor(() => (ok = Xdo("search --name ^OK$").Split('\n')[0]) != "", 20000);
                Assert.NotEqual("", ok);
                Assert.False(child.HasExited); // it waits on its box
                // Clicks at 20,10 inside that window.
                Xdo("mousemove --window " + ok + " 20 10 click 1");
                Assert.True(child.WaitForExit(15000), Log(dir));
                Assert.Equal(0, child.ExitCode);
                return Log(dir);
            }
            finally
            {
                End(child);
            }
        }

        /// <summary>mivaNix.exe beside FoodShop.ini, run from dir with its own COM3 and FoodShop's end.</summary>
        static Process Child(string dir, string args)
        {
            Directory.CreateDirectory(dir);
            // A named pipe that the child opens as COM3.
            Process.Start("mkfifo", Path.Combine(dir, "com3")).WaitForExit(5000);
            // The working folder is dir, which is where Log(dir) looks for the child's Log folder.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(Bin, "mivaNix.exe") + "\" " + args) { UseShellExecute = false, WorkingDirectory = dir };
            start.EnvironmentVariables["HHDSPMC_STUB_PORTS"] = "COM3=" + Path.Combine(dir, "com3");
            start.EnvironmentVariables["WIN32_STUB_COPYDATA_FILE"] = Path.Combine(dir, "copydata.txt");
            return Process.Start(start);
        }

        static void End(Process child)
        {
            // Kill runs only on a child that is still running, so a finished one is just waited
            // for and disposed.
            if (!child.HasExited)
                child.Kill();
            child.WaitForExit(5000);
            child.Dispose();
        }

        static string Log(string dir)
        {
            try
            {
                string logs = Path.Combine(dir, "Log");
                // Joins the text of every file in the Log folder. A missing folder gives "".
                return Directory.Exists(logs) ? string.Concat(Directory.GetFiles(logs).Select(File.ReadAllText)) : "";
            }
            catch (IOException) { return ""; }
        }

        static string[] TopLevels()
        {
            // Matches any top-level window whose name has at least one character.
            return Xdo("search --maxdepth 1 --name .").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }

        internal static string Xdo(string args)
        {
            using (Process p = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                // Reading starts before the wait so that a full output pipe cannot hold xdotool
                // up.
                Task<string> output = p.StandardOutput.ReadToEndAsync();
                if (!p.WaitForExit(20000))
                    p.Kill();
                // Gives "" if the output does not finish within 2 seconds, for example after a
                // kill.
                return output.Wait(2000) ? output.Result.Trim() : "";
            }
        }

        /// <summary>
        /// Resolved in the running Mono runtime. It replaces the arguments that
        /// Environment.GetCommandLineArgs returns.
        /// </summary>
        [DllImport("__Internal")] static extern void mono_runtime_set_main_args(int argc, string[] argv);
    }
}
