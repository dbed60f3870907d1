/*
 * Tests how BaeminOrder handles pushes from a delivery hub. The hub is a stub server (Server.exe)
 * running in its own mono process, and BaeminOrder joins it as shop S001. A Delivery client joins
 * as S002 and sends status pushes and broadcasts through the hub. The tests check three files: the
 * hub's record (JOIN, LEAVE and COMPLETE lines), Shop.Records, and the monthly log. Each test
 * notes a file's byte length before it acts and reads only what was appended after that, so tests
 * that share these files see only their own lines. The hub process is static: the static
 * constructor starts it once, and only the reconnect test stops and restarts it.
 */
using System;
using System.Collections.Concurrent;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using MelleLio;
using MelleLio.proxy;
using Newtonsoft.Json;
using Xunit;

namespace Tests.MelleLio
{
    /// <summary>
    /// Delivery-status pushes: stubs/server's push hub in its own process at Tests.dll.config's
    /// proxy.IBaeminOrder endpoint, and a delivery system, a second client of the hub that pushes.
    /// </summary>
    [Collection("MelleLio")]
    public class PushTests
    {
        /// <summary>
        /// The hub's endpoint. It is passed to Server.exe on its command line and used by Delivery;
        /// BaeminOrder's own client finds the hub through the config file's endpoint, which the
        /// class summary says is this one.
        /// </summary>
        const string Address = "net.tcp://127.0.0.1:18091/BaeminOrder";
        /// <summary>
        /// A subfolder of Shop.Dir, which is a new temp folder on each run. The hub is given this
        /// path as its first argument.
        /// </summary>
        static readonly string HubDir = Path.Combine(Shop.Dir, "hub");
        /// <summary>
        /// The tests read the hub's tab-separated records from this file: JOIN, LEAVE and COMPLETE
        /// lines.
        /// </summary>
        static readonly string HubRecord = Path.Combine(HubDir, "pushhub.txt");
        /// <summary>
        /// BaeminOrder joins the hub as S001, through StartCallbackService("C25", "S001", ...).
        /// Delivery joins as S002 and addresses its pushes to S001.
        /// </summary>
        static readonly FoodShop S001 = new FoodShop { CCCode = "C25", ShopCode = "S001" }, S002 = new FoodShop { CCCode = "C25", ShopCode = "S002" };
        /// <summary>
        /// Shared by every test. StartHub replaces it and StopHub ends it.
        /// </summary>
        static Process hub;

        static PushTests()
        {
            // Mono's System.Web (HttpUtility, which the order jobs use) swaps in its web configuration, which in
            // xunit's AppDomain reads the runner's config instead of Tests.dll.config: a host program is unaffected.
            System.Web.HttpUtility.UrlEncode("");
            // The type is internal, so it is looked up by name and created with nonPublic = true.
            Type client = typeof(ConfigurationManager).Assembly.GetType("System.Configuration.ClientConfigurationSystem");
            // Runs after the HttpUtility call so that System.Web's swap has already happened; a
            // fresh client configuration system then makes ConfigurationManager read
            // Tests.dll.config again.
            typeof(ConfigurationManager).GetMethod("ChangeConfigurationSystem", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new[] { Activator.CreateInstance(client, true) });
            Directory.CreateDirectory(HubDir);
            StartHub();
        }

        /// <summary>The hub records an earlier test's one-way Leave after that test has ended: it lands first.</summary>
        public PushTests()
        {
            // size starts at -1, so the loop always runs at least once. It ends only when two
            // readings taken 500 ms apart agree. For example, 120 then 140 bytes means another
            // round; 140 then 140 ends the wait. A missing file reads as 0.
            for (long size = -1; size != Shop.Mark(HubRecord); Thread.Sleep(500))
                size = Shop.Mark(HubRecord);
        }

        static void StartHub()
        {
            // Starts Server.exe under mono with three arguments: the record folder, an http
            // address, and the net.tcp Address. The environment passes this process's id.
            hub = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" \"{1}\" http://127.0.0.1:18092/ {2}",
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Server.exe"), HubDir, Address))
            {
                // Must be false for RedirectStandardOutput and EnvironmentVariables to take effect
                // on Process.Start.
                UseShellExecute = false,
                RedirectStandardOutput = true,
                EnvironmentVariables = { { "STUB_SERVER_PARENT_PID", Process.GetCurrentProcess().Id.ToString() } }
            });
            // Blocks on the hub's first output line. Anything other than "ready" fails here,
            // before any test uses Address.
            Assert.Equal("ready", hub.StandardOutput.ReadLine());
        }

        static void StopHub()
        {
            // WaitForExit after Kill makes sure the old process has ended before StartHub starts
            // another on the same address.
            hub.Kill();
            hub.WaitForExit();
        }

        /// <summary>The delivery system: joined to the hub as the shop S002, it keeps what is pushed to it.</summary>
        class Delivery : IBaeminOrderCallback, IDisposable
        {
            /// <summary>
            /// Holds the messages ReceiveToMe gets, in arrival order.
            /// </summary>
            public readonly BlockingCollection<string> Received = new BlockingCollection<string>();
            readonly DuplexChannelFactory<IBaeminOrder> factory;
            public readonly IBaeminOrder Hub;

            public Delivery()
            {
                // InstanceContext(this) makes this object the callback target of the duplex
                // channel. The binding has no security, like the hub it connects to.
                factory = new DuplexChannelFactory<IBaeminOrder>(new InstanceContext(this), new NetTcpBinding(SecurityMode.None), Address);
                Hub = factory.CreateChannel();
                // Joins as S002 so the delivery side is a hub client distinct from the shop.
                Hub.Join(S002);
            }

            /// <summary>
            /// Broadcasts that reach the delivery client are dropped.
            /// </summary>
            public void BroadCast(FoodShop sender, string message) { }
            public void ReceiveToMe(FoodShop sender, string message) { Received.Add(message); }

            public void Dispose()
            {
                // Sent before the channel is torn down so the hub can record a LEAVE. Because this
                // call is one-way, that record can appear after the test ends, which is why the
                // constructor waits.
                Hub.Leave();
                factory.Abort(); // Close waits forever under Mono
            }
        }

        /// <summary>
        /// Builds the JSON of one status push for shop S001 and rider R7. code becomes
        /// dvry_status_code, and seq is the push_seq that the hub's COMPLETE line echoes (seq "11"
        /// gives "COMPLETE\tC25\tS001\t11").
        /// </summary>
        static string Status(string code, string no, string seq)
        {
            return JsonConvert.SerializeObject(new API_STATUS_PUSH { order_code = no, shop_code = "S001", dvry_status_code = code, dvry_code = "R7", push_seq = seq });
        }

        /// <summary>As the host does: BaeminOrder started and listened to; the shop joins the hub unless told not to.</summary>
        static BaeminOrder Start(out ConcurrentQueue<string> events, bool join = true)
        {
            BaeminOrder bo = Shop.Start();
            // The out parameter cannot be captured by the lambda, so a local copy of the queue is
            // captured instead.
            ConcurrentQueue<string> list = events = new ConcurrentQueue<string>();
            bo.BaeminEvent += (s, e) => list.Enqueue(e.msg);
            // join: false lets the reconnect test choose when StartCallbackService is called.
            if (join) bo.StartCallbackService("C25", "S001", "shop1");
            return bo;
        }

        static string HubSince(long mark) { return Shop.Since(HubRecord, mark); }

        /// <summary>
        /// Counts non-overlapping occurrences: splitting on the part gives one more piece than
        /// there are matches. "xCOMPLETEyCOMPLETE" gives 3 pieces, so the count is 2.
        /// </summary>
        static int Count(string text, string part) { return text.Split(new[] { part }, StringSplitOptions.None).Length - 1; }

        [Fact]
        public void StartCallbackServiceJoinsTheHubAsThisShop()
        {
            // Marked before Start so that the JOIN written during Start is in what HubSince
            // returns.
            long mark = Shop.Mark(HubRecord);
            using (Start(out _))
            {
                // The first record since the mark, with its trailing newline removed and split
                // into fields: JOIN, cc code, shop, id, and a fifth field.
                string[] join = HubSince(mark).TrimEnd('\n').Split('\t');
                Assert.Equal(new[] { "JOIN", "C25", "S001", "shop1" }, join.Take(4));
                Assert.Matches("^([0-9A-F]{2}(-[0-9A-F]{2})*)?$", join[4]); // the machine's MAC as the code formats it (none without Ethernet)
            }
        }

        [Fact]
        public void APushedStatusIsReportedToBaeminAndAcknowledged()
        {
            string no = Shop.NewNo();
            using (Start(out _))
            using (Delivery delivery = new Delivery())
            {
                // Marked after Delivery has joined, so only what the three pushes cause is read.
                long rec = Shop.Mark(Shop.Records), mark = Shop.Mark(HubRecord), log = Shop.Mark(Shop.Log);
                delivery.Hub.SendMessageTo(S001, Status("2", no, "11"));
                delivery.Hub.SendMessageTo(S001, Status("3", no, "12"));
                delivery.Hub.SendMessageTo(S001, Status("4", no, "13"));
                // Waits for all three acknowledgements before any assertion.
                Shop.Until(() => Count(HubSince(mark), "COMPLETE") == 3);
                // Sorted because the acknowledgements may be written in any order.
                Assert.Equal(new[] { "COMPLETE\tC25\tS001\t11", "COMPLETE\tC25\tS001\t12", "COMPLETE\tC25\tS001\t13" }, HubSince(mark).Split('\n').Where(l => l != "").OrderBy(l => l));
                // Pushed codes 2, 3 and 4 are recorded as 0, 1 and 2, sorted. The reconnect test
                // shows code 3 on its own recorded as 1.
                Assert.Equal(new[] { 0, 1, 2 }.Select(s => "DELIVERY_STATUS\t" + no + "\t" + s + "\tR7\t\t0"), Shop.Since(Shop.Records, rec).Split('\n').Where(l => l != "").OrderBy(l => l));
                string text = Shop.Since(Shop.Log, log);
                Assert.Contains("order code : " + no + ", order status : RIDER_ASSIGNED(*배차), rider key : R7", text);
                Assert.Contains("order code : " + no + ", order status : PICKUP_COMPLETED(*픽업), rider key : R7", text);
                Assert.Contains("order code : " + no + ", order status : DELIVERY_COMPLETED(*완료)", text);
            }
        }

        [Fact]
        public void APushOfAnotherStatusIsNeitherReportedNorAcknowledged()
        {
            using (Start(out ConcurrentQueue<string> events))
            using (Delivery delivery = new Delivery())
            {
                long rec = Shop.Mark(Shop.Records), mark = Shop.Mark(HubRecord);
                // Code 1 is not among the reported statuses.
                delivery.Hub.SendMessageTo(S001, Status("1", Shop.NewNo(), "22"));
                delivery.Hub.SendMessage("뒤"); // reaches the shop after the push
                // Once the broadcast's event is seen, the earlier push has been handled.
                Shop.Until(() => events.Contains("[ Broadcast ] System Message : 뒤"));
                // Gives any record or acknowledgement of the push time to be written before the
                // empty checks.
                Thread.Sleep(500);
                Assert.Equal("", HubSince(mark));
                Assert.Equal("", Shop.Since(Shop.Records, rec));
            }
        }

        [Fact]
        public void ABroadcastBecomesASystemMessage()
        {
            using (Start(out ConcurrentQueue<string> events))
            using (Delivery delivery = new Delivery())
            {
                delivery.Hub.SendMessage("점검 안내");
                // Broadcast text reaches BaeminEvent with this prefix added.
                Shop.Until(() => events.Contains("[ Broadcast ] System Message : 점검 안내"));
            }
        }

        [Fact]
        public void StopCallbackServiceAndDisposeLeaveTheHubForGood()
        {
            // Both marks come before Start, so its JOIN and the FINALIZE from disposal are both
            // counted.
            long mark = Shop.Mark(HubRecord), rec = Shop.Mark(Shop.Records);
            using (BaeminOrder bo = Start(out _))
            {
                bo.StopCallbackService();
                Shop.Until(() => HubSince(mark).EndsWith("LEAVE\tC25\tS001\n"));
                // Joins again; the end of the using block then leaves a second time.
                bo.StartCallbackService("C25", "S001", "shop1");
            }
            Shop.Until(() => Count(HubSince(mark), "LEAVE\tC25\tS001\n") == 2);
            Assert.Contains("FINALIZE", Shop.Since(Shop.Records, rec));
            Thread.Sleep(6000); // a reconnect timer left running would join again
            // Exactly two joins: the first start and the restart.
            Assert.Equal(2, Count(HubSince(mark), "JOIN"));
        }

        [Fact]
        public void TheClientJoinsAgainWhenTheHubComesBack()
        {
            string no = Shop.NewNo();
            // The hub is stopped before the shop starts, so the first join attempt has nothing to
            // reach.
            StopHub();
            try
            {
                using (BaeminOrder bo = Start(out ConcurrentQueue<string> events, false))
                {
                    long slot = Shop.Mark(Shop.Slot), mark = Shop.Mark(HubRecord), rec = Shop.Mark(Shop.Records);
                    bo.StartCallbackService("C25", "S001", "shop1"); // no hub yet: the timer tries again
                    // Shop.Slot is FoodShop's mailslot folder; with no hub, the start must not
                    // report a failure there.
                    Assert.DoesNotContain("콜백 클라이언트 시작 실패", Shop.Since(Shop.Slot, slot));
                    StartHub();
                    // 12 seconds leaves room for the reconnect timer to fire after the hub is
                    // back.
                    Shop.Until(() => events.Any(e => e.StartsWith("Connected")), 12);
                    Assert.Contains("JOIN\tC25\tS001", HubSince(mark));
                    // Later waits skip the events already seen, so an old "Connected" cannot
                    // satisfy them.
                    int seen = events.Count;
                    StopHub();
                    Shop.Until(() => events.Skip(seen).Any(e => e.StartsWith("Disconnected")), 12);
                    seen = events.Count;
                    // A new mark, so the JOIN checked next comes from the rejoin.
                    mark = Shop.Mark(HubRecord);
                    StartHub();
                    Shop.Until(() => events.Skip(seen).Any(e => e.StartsWith("Connected")), 12);
                    Assert.Contains("JOIN\tC25\tS001", HubSince(mark));
                    // Created only after the rejoin; it pushes code 3 and leaves at once.
                    using (Delivery delivery = new Delivery())
                        delivery.Hub.SendMessageTo(S001, Status("3", no, "41"));
                    Shop.Until(() => Shop.Since(Shop.Records, rec).Contains("DELIVERY_STATUS\t" + no + "\t1\tR7"));
                }
            }
            finally
            {
                // Leaves a running hub for the tests that follow, even if this test failed between
                // StopHub and StartHub.
                if (hub.HasExited) StartHub();
            }
        }
    }
}
