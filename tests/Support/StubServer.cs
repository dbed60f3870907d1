/*
 * Runs the server process once per test run, started lazily by the first read of DataDir, and Read
 * and Append go through DataDir too. Start copies the serverdata files into a fresh temp folder
 * and launches Server.exe under mono with that folder, three listen prefixes and the hub address.
 * It passes this process's id in the environment and blocks until the server prints "ready".
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Tests.Support
{
    /// <summary>
    /// Starts stubs/server once for the whole run, on a copy of its data files, with the order and
    /// receipt servers at OrderServerUrl, api-center on 11002, Kakao's API on 80 and the push hub.
    /// </summary>
    public static class StubServer
    {
        public const string OrderServerUrl = "http://127.0.0.1:18080";
        public const string HubAddress = "net.tcp://127.0.0.1:18090/BaeminOrder";

        static readonly object Lock = new object();
        static string dataDir;

        /// <summary>The server's data folder, where its stores and records are read.</summary>
        public static string DataDir
        {
            get
            {
                // The lock makes concurrent first callers start a single server.
                lock (Lock)
                {
                    if (dataDir == null)
                        Start();
                    return dataDir;
                }
            }
        }

        public static string Read(string file)
        {
            string path = Path.Combine(DataDir, file);
            // A missing file reads as "".
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }

        public static void Append(string file, string line)
        {
            File.AppendAllText(Path.Combine(DataDir, file), line + "\n");
        }

        static void Start()
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            string dir = Path.Combine(Path.GetTempPath(), "stubserver-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            foreach (string f in Directory.GetFiles(Path.Combine(bin, "serverdata")))
                File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));

            Process p = Process.Start(new ProcessStartInfo("mono",
                string.Format("\"{0}\" \"{1}\" http://+:18080/ http://+:11002/ http://+:80/ {2}", Path.Combine(bin, "Server.exe"), dir, HubAddress))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                EnvironmentVariables = { { "STUB_SERVER_PARENT_PID", Process.GetCurrentProcess().Id.ToString() } }
            });
            string line;
            // Output lines before "ready" are skipped.
            while ((line = p.StandardOutput.ReadLine()) != null && line != "ready") { }
            // A null line means the server's output closed before "ready"; dataDir stays null, so
            // the next DataDir read tries to start it again.
            if (line == null)
                throw new InvalidOperationException("stubs/server did not start");
            dataDir = dir;
        }
    }
}
