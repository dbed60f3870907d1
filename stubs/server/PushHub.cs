/*
 * Stand-in push hub (README.md, stubs/server) for the IBaeminOrder service that pushes delivery
 * statuses to MelleLio: a WCF ServiceHost on net.tcp (SecurityMode.None) at the net.tcp:// address
 * given on the command line, reached through a relay (see Relay). Join keeps each shop's callback
 * channel, SendMessageTo forwards to the named shop's ReceiveToMe, SendMessage broadcasts, Leave
 * forgets the shop. It records in pushhub.txt in
 * the data folder, tab-separated: JOIN cccode shop-code shop-id mac, LEAVE cccode shop-code and, for
 * SetCompletePushOrder's acknowledgement, COMPLETE cccode shop-code sequence.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using MelleLio;
using MelleLio.proxy;

namespace StubServer
{
    /// <summary>One instance per joined client's session; the shops are shared.</summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class PushHub : IBaeminOrder
    {
        const string HUB_RECORD = "pushhub.txt";
        static readonly Dictionary<string, IBaeminOrderCallback> Shops = new Dictionary<string, IBaeminOrderCallback>();
        FoodShop me;

        static string Key(FoodShop shop)
        {
            return shop.CCCode + "\t" + shop.ShopCode;
        }

        public FoodShop Join(FoodShop name)
        {
            me = name;
            lock (Shops)
            {
                Shops[Key(name)] = OperationContext.Current.GetCallbackChannel<IBaeminOrderCallback>();
                Server.Record(HUB_RECORD, "JOIN\t" + Key(name) + "\t" + name.ShopID + "\t" + name.mac_address);
            }
            return name;
        }

        public void Leave()
        {
            lock (Shops)
            {
                Shops.Remove(Key(me));
                Server.Record(HUB_RECORD, "LEAVE\t" + Key(me));
            }
        }

        public void SendMessage(string msg)
        {
            lock (Shops)
                foreach (IBaeminOrderCallback shop in Shops.Values)
                    try { shop.BroadCast(me, msg); } catch (Exception) { }
        }

        public void SendMessageTo(FoodShop to, string msg)
        {
            IBaeminOrderCallback shop;
            lock (Shops)
                if (Shops.TryGetValue(Key(to), out shop))
                    shop.ReceiveToMe(me, msg);
        }

        public void SetCompletePushOrder(string msg_seq)
        {
            lock (Shops)
                Server.Record(HUB_RECORD, "COMPLETE\t" + Key(me) + "\t" + msg_seq);
        }
    }

    public static partial class Server
    {
        static ServiceHost hub;

        static partial void StartHub(string address)
        {
            Uri front = new Uri(address);
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            hub = new ServiceHost(typeof(PushHub));
            hub.AddServiceEndpoint(typeof(IBaeminOrder), new NetTcpBinding(SecurityMode.None), front, new UriBuilder(front) { Host = "127.0.0.1", Port = port }.Uri);
            hub.Open();
            TcpListener listener = new TcpListener(Dns.GetHostAddresses(front.DnsSafeHost)[0], front.Port);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() =>
                    {
                        try { Relay(client, port); }
                        catch (Exception) { client.Close(); } // the client went away
                    }) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Mono's net.tcp listener now and then loses a client that it has accepted: it never reads the
        /// client's preamble, and the client waits for the answer for ever. So the hub's address is a relay
        /// to the service's own port: it passes the client's preamble on and, when no answer comes within
        /// two seconds, passes it on again over a new connection; then it passes both ways.
        /// </summary>
        static void Relay(TcpClient client, int port)
        {
            NetworkStream front = client.GetStream();
            byte[] preamble = new byte[65536];
            int length = front.Read(preamble, 0, preamble.Length);
            Thread.Sleep(100);
            while (length > 0 && front.DataAvailable)
                length += front.Read(preamble, length, preamble.Length - length);
            if (length <= 0)
            {
                client.Close(); // a check that the port answers
                return;
            }
            TcpClient service;
            int answer;
            while (true)
            {
                service = new TcpClient("127.0.0.1", port) { ReceiveTimeout = 2000 };
                try
                {
                    service.GetStream().Write(preamble, 0, length);
                    answer = service.GetStream().ReadByte();
                    break;
                }
                catch (IOException)
                {
                    service.Close();
                }
            }
            service.ReceiveTimeout = 0;
            if (answer >= 0)
                front.WriteByte((byte)answer);
            new Thread(() => Pass(service.GetStream(), front, service, client)) { IsBackground = true }.Start();
            Pass(front, service.GetStream(), client, service);
        }

        static void Pass(Stream from, Stream to, TcpClient one, TcpClient other)
        {
            byte[] buffer = new byte[65536];
            try
            {
                for (int n; (n = from.Read(buffer, 0, buffer.Length)) > 0; )
                    to.Write(buffer, 0, n);
            }
            catch (Exception) { }
            one.Close();
            other.Close();
        }
    }
}
