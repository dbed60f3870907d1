/*
 * Stand-in (README.md, stubs/server) for the servers the parts call: the receipt server, the order
 * server, api-center, Kakao's local API and the push hub. It is not those servers: each answer is
 * computed from the request and the data files in the folder named by the first argument.
 * Usage: mono Server.exe DATADIR PREFIX... where each PREFIX is an HttpListener prefix such as
 * http://+:18080/ or a net.tcp:// address for the push hub. A request path /A/B calls the handler
 * method A_B(query, body) of the partial class Server; every request is appended to requests.log.
 * With STUB_SERVER_PARENT_PID set (as the tests start it), it ends when that process has ended.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;

namespace StubServer
{
    public static partial class Server
    {
        public const char FS = (char)24;
        public const char RS = (char)25;

        static string DataDir;
        static readonly object Lock = new object();

        static void Main(string[] args)
        {
            DataDir = args[0];
            HttpListener listener = new HttpListener();
            foreach (string prefix in args.Skip(1))
            {
                if (prefix.StartsWith("net.tcp://"))
                    StartHub(prefix);
                else
                    listener.Prefixes.Add(prefix);
            }
            listener.Start();
            string parent = Environment.GetEnvironmentVariable("STUB_SERVER_PARENT_PID");
            if (parent != null)
                new Thread(() => { while (File.Exists("/proc/" + parent + "/stat")) Thread.Sleep(500); Environment.Exit(0); }) { IsBackground = true }.Start();
            Console.WriteLine("ready");
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        static partial void StartHub(string address);

        static void Handle(HttpListenerContext ctx)
        {
            int status = 200;
            string answer;
            try
            {
                string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                NameValueCollection query = HttpUtility.ParseQueryString(ctx.Request.Url.Query, Encoding.UTF8);
                string name = ctx.Request.Url.AbsolutePath.Trim('/').Replace('/', '_').Replace('.', '_');
                MethodInfo handler = typeof(Server).GetMethod(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.IgnoreCase);
                lock (Lock)
                {
                    Record("requests.log", ctx.Request.Url.AbsolutePath + "\t" + HttpUtility.UrlDecode(ctx.Request.Url.Query) + "\t" + body);
                    if (handler == null)
                    {
                        status = 404;
                        answer = "no handler for " + name;
                    }
                    else
                        answer = (string)handler.Invoke(null, new object[] { query, body });
                }
            }
            catch (Exception ex)
            {
                status = 500;
                answer = ex.ToString();
            }
            byte[] bytes = Encoding.UTF8.GetBytes(answer ?? "");
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        /// <summary>Appends one line to a record file in the data folder.</summary>
        public static void Record(string file, string line)
        {
            File.AppendAllText(Path.Combine(DataDir, file), line.Replace("\r", "").Replace("\n", "\\n") + "\n", new UTF8Encoding(false));
        }

        /// <summary>The rows of a tab-separated data file; blank lines and lines starting with # are skipped.</summary>
        public static List<string[]> Rows(string file)
        {
            string path = Path.Combine(DataDir, file);
            if (!File.Exists(path))
                return new List<string[]>();
            return File.ReadAllLines(path, Encoding.UTF8)
                .Where(l => l.Trim().Length > 0 && !l.StartsWith("#"))
                .Select(l => l.Split('\t')).ToList();
        }

        /// <summary>The order server's answer (RECV_TYPE): rows joined by (char)25, fields by (char)24.</summary>
        public static string Recv(int type, IEnumerable<IEnumerable<string>> rows, int resultType = 100, string resultMsg = "OK")
        {
            StringBuilder data = new StringBuilder();
            foreach (IEnumerable<string> row in rows)
                data.Append(string.Concat(row.Select(f => f + FS))).Append(RS);
            return JsonConvert.SerializeObject(new { Data = data.ToString(), Result_Msg = resultMsg + FS, Result_Type = resultType, Type = type });
        }

        /// <summary>The fields of an order server request's Data parameter.</summary>
        public static string[] Fields(NameValueCollection query)
        {
            return (query["Data"] ?? "").Split(FS);
        }
    }
}
