/*
 * Stand-in push hub (PLAN.md, stubs/server) for the IBaeminOrder service that pushes delivery
 * statuses to MelleLio: a WCF ServiceHost on net.tcp (SecurityMode.None) at the net.tcp:// address
 * given on the command line. Join keeps each shop's callback channel, SendMessageTo forwards to the
 * named shop's ReceiveToMe, SendMessage broadcasts, Leave forgets the shop. It records in pushhub.txt in
 * the data folder, tab-separated: JOIN cccode shop-code shop-id mac, LEAVE cccode shop-code and, for
 * SetCompletePushOrder's acknowledgement, COMPLETE cccode shop-code sequence.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace StubServer
{
    // the wire names of MelleLio's proxy.cs contract and its FoodShop
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/MelleLio")]
    public class FoodShop
    {
        [DataMember] public string CCCode { get; set; }
        [DataMember] public string ShopCode { get; set; }
        [DataMember] public string ShopID { get; set; }
        [DataMember] public string mac_address { get; set; }
    }

    [ServiceContract(CallbackContract = typeof(IBaeminOrderCallback), SessionMode = SessionMode.Required)]
    public interface IBaeminOrder
    {
        [OperationContract(Action = "http://tempuri.org/IBaeminOrder/Join", ReplyAction = "http://tempuri.org/IBaeminOrder/JoinResponse")]
        FoodShop Join(FoodShop name);
        [OperationContract(IsOneWay = true, IsTerminating = true, IsInitiating = false, Action = "http://tempuri.org/IBaeminOrder/Leave")]
        void Leave();
        [OperationContract(IsOneWay = true, IsInitiating = false, Action = "http://tempuri.org/IBaeminOrder/SendMessage")]
        void SendMessage(string msg);
        [OperationContract(IsOneWay = true, IsInitiating = false, Action = "http://tempuri.org/IBaeminOrder/SendMessageTo")]
        void SendMessageTo(FoodShop to, string msg);
        [OperationContract(IsOneWay = true, IsInitiating = false, Action = "http://tempuri.org/IBaeminOrder/SetCompletePushOrder")]
        void SetCompletePushOrder(string msg_seq);
    }

    public interface IBaeminOrderCallback
    {
        [OperationContract(IsOneWay = true, Action = "http://tempuri.org/IBaeminOrder/BroadCast")]
        void BroadCast(FoodShop sender, string message);
        [OperationContract(IsOneWay = true, Action = "http://tempuri.org/IBaeminOrder/ReceiveToMe")]
        void ReceiveToMe(FoodShop sender, string message);
    }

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
            hub = new ServiceHost(typeof(PushHub));
            hub.AddServiceEndpoint(typeof(IBaeminOrder), new NetTcpBinding(SecurityMode.None), address);
            hub.Open();
        }
    }
}
