using System;
using System.IO;
using System.Linq;
using System.Threading;
using MelleLio;
using Tests.Support;
using Xunit;

namespace Tests.MelleLio
{
    /// <summary>The MelleLio tests share the Baemin stand-in (one DLL a process): they run one at a time.</summary>
    [CollectionDefinition("MelleLio")]
    public class MelleLioCollection { }

    /// <summary>
    /// FoodShop's side, as the example host (002_MelleLio/host) plays it: the Baemin stand-in's
    /// settings, FoodShop's mailslot folder, and a BaeminOrder with the shop's settings handed in.
    /// </summary>
    public static class Shop
    {
        public const string Key = "BM-KEY-0001";
        public static readonly string Dir = Path.Combine(Path.GetTempPath(), "mellelio-" + Guid.NewGuid().ToString("N"));
        public static readonly string Orders = Path.Combine(Dir, "baemin-orders");
        public static readonly string Records = Path.Combine(Dir, "baemin-records.txt");
        public static readonly string Slot = Path.Combine(Dir, "FoodShop");
        public static string Log { get { return Path.Combine(Directory.GetCurrentDirectory(), "BM_Org", "BMOrder_" + DateTime.Now.ToString("yyyyMM") + ".txt"); } }
        static int seq;

        static Shop()
        {
            Directory.CreateDirectory(Dir);
            File.WriteAllText(Orders, "");
            Environment.SetEnvironmentVariable("WIN32_STUB_MAILSLOT_DIR", Dir);
            Environment.SetEnvironmentVariable("BAEMIN_STUB_ORDERS", Orders);
            Environment.SetEnvironmentVariable("BAEMIN_STUB_KEY", Key);
            Environment.SetEnvironmentVariable("BAEMIN_STUB_RECORD", Records);
            Assert.NotNull(StubServer.DataDir); // the order server, api-center and Kakao are up
        }

        /// <summary>A BaeminOrder with the settings FoodShop hands in before initService.</summary>
        public static BaeminOrder Create(string key = Key)
        {
            return new BaeminOrder
            {
                BAEMIN_KEY = key, sServerURL = StubServer.OrderServerUrl, cccode = "C25", shop_cd = "S001", ID = "shop1", shop_name = "테스트치킨",
                shop_lon = "45712080", shop_lat = "13523940", shop_dist_calc_type = "3", shop_cost_rate = 0, shop_rounding_type = "0",
                shop_delivery_distance = 5000, user_addr_type = "R", m_sMCode = ""
            };
        }

        /// <summary>Create, initService and StartService, as the host does.</summary>
        public static BaeminOrder Start(Action<BaeminOrder> settings = null)
        {
            BaeminOrder bo = Create();
            settings?.Invoke(bo);
            Assert.Equal(0, bo.initService());
            Assert.Equal(0, bo.StartService());
            return bo;
        }

        public static string NewNo() { return "B" + DateTime.Now.ToString("HHmmss") + Interlocked.Increment(ref seq); }

        /// <summary>Writes an order to the Baemin program's order source and waits until the callback has answered: 1 taken, 0 refused.</summary>
        public static int Feed(string no, string road, string addr, string detail = "101동 1001호", string phone = "01012345678",
            string lat = "37.5650", string lon = "126.9800", int amount = 18000, int pay = 2, string memo = "문 앞에 놓아주세요")
        {
            long mark = Mark(Records);
            File.AppendAllText(Orders, string.Join("\t", "ORDER", no, road, addr, detail, phone, lat, lon, "치킨 1", 1, amount, pay, memo) + "\n");
            string line = null;
            Until(() => (line = Since(Records, mark).Split('\n').FirstOrDefault(l => l.StartsWith("NEW\t" + no + "\t"))) != null);
            return int.Parse(line.Split('\t')[2]);
        }

        public static void Until(Func<bool> done, int seconds = 20)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Thread.Sleep(50);
            }
        }

        public static long Mark(string file) { return File.Exists(file) ? new FileInfo(file).Length : 0; }

        public static string Since(string file, long mark)
        {
            if (!File.Exists(file)) return "";
            byte[] all = File.ReadAllBytes(file);
            return System.Text.Encoding.UTF8.GetString(all, (int)mark, all.Length - (int)mark);
        }

        /// <summary>The fields of the last order the order server was asked to register (SetPacket Type=242).</summary>
        public static string[] LastPacket()
        {
            string line = StubServer.Read("requests.log").Split('\n').Last(l => l.StartsWith("/SetPacket") && l.Contains("Type=242"));
            return line.Substring(line.IndexOf("Data=") + 5).Split('\t')[0].Split((char)24);
        }

        /// <summary>The order server's stored row for a Baemin order number.</summary>
        public static string[] Stored(string no)
        {
            return StubServer.Read("orders.txt").Split('\n').Select(l => l.Split('\t')).LastOrDefault(r => r.Length > 3 && r[3] == no);
        }
    }
}
