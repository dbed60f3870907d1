/*
 * Keeps one shop joined to a duplex WCF hub and passes the hub's callbacks on as .NET events.
 * Connect stores the shop, joins, and starts a 5-second timer. The timer rejoins when there is no
 * channel or when a raw TCP probe to the endpoint's host and port fails. Join, Abort and
 * DisConnect share the sync lock, and every join builds a fresh factory. Because Connect calls
 * DisConnect, which clears both events, handlers have to be subscribed after Connect returns.
 */
using System.Windows.Forms;
using MelleLio.ANewFoodShop;
using Newtonsoft.Json;
using System.Net.Sockets;
using System.ServiceModel;
using MelleLio.Services;
using MelleLio.proxy;
using System;
using System.Runtime.Serialization;

namespace MelleLio
{
    /// <summary>
    /// 푸시 허브(proxy.IBaeminOrder)에 참여하는 가게 정보 입니다.
    /// </summary>
    [DataContract]
    public class FoodShop
    {
        /// <summary>
        /// All four properties are data members, so all of them travel to the hub in Join.
        /// </summary>
        [DataMember] public string CCCode { get; set; }
        [DataMember] public string ShopCode { get; set; }
        [DataMember] public string ShopID { get; set; }
        [DataMember] public string mac_address { get; set; }
    }

    public class ProxyEventArgs : EventArgs
    {
        public string msg { get; set; }
    }

    public class ProxyCallBackEventArgs : EventArgs
    {
        public CallBackType callbackType { get; set; }
        public string message { get; set; }
    }

    /// <summary>
    /// 푸시 허브의 duplex 클라이언트 입니다. 주소는 호스트 config의 proxy.IBaeminOrder 엔드포인트,
    /// 허브가 없는 동안은 타이머가 다시 접속합니다.
    /// </summary>
    [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    public class MelleLioService : IBaeminOrderCallback
    {
        /// <summary>
        /// The single shared instance, created on the first call to GetInstance.
        /// </summary>
        private static MelleLioService instance;
        private readonly object sync = new object();
        /// <summary>
        /// A System.Timers.Timer repeats by default and raises Elapsed on a thread-pool thread
        /// every 5000 ms.
        /// </summary>
        private readonly System.Timers.Timer timerServerCheck = new System.Timers.Timer(5000);
        private DuplexChannelFactory<IBaeminOrder> factory;
        private IBaeminOrder channel;
        private FoodShop foodShop;

        public event EventHandler<ProxyEventArgs> ProxyEvent;
        public event EventHandler<ProxyCallBackEventArgs> ProxyCallbackEvent;

        private MelleLioService()
        {
            // The null check short-circuits, so ServerAlive, which reads factory, only runs while
            // a channel exists; Abort always clears both together.
            timerServerCheck.Elapsed += (s, e) => { if (channel == null || !ServerAlive()) Join(); };
        }

        public static MelleLioService GetInstance()
        {
            return instance ?? (instance = new MelleLioService());
        }

        public void Connect(FoodShop foodshop)
        {
            // Tears down any earlier session first: it stops the timer, unsubscribes every handler
            // and leaves the hub.
            DisConnect();
            foodShop = foodshop;
            Join();
            timerServerCheck.Start();
        }

        private void Join()
        {
            lock (sync)
            {
                Abort();
                // "*" selects the one client endpoint configured for proxy.IBaeminOrder.
                // InstanceContext(this) routes the hub's callbacks to this object.
                factory = new DuplexChannelFactory<IBaeminOrder>(new InstanceContext(this), "*");
                try
                {
                    channel = factory.CreateChannel();
                    // Join is the only operation that starts a session; every other operation is
                    // marked non-initiating and must come after it. The FoodShop it returns is
                    // discarded.
                    channel.Join(foodShop);
                    OnProxyEvent(ProxyType.Connected + " : " + factory.Endpoint.Address);
                }
                catch (Exception ex)
                {
                    // Leaves channel and factory null, so the next timer tick retries the join.
                    Abort();
                    OnProxyEvent(ProxyType.Disconnected + " : " + ex.Message);
                }
            }
        }

        // 허브 포트가 응답하는지 (채널 상태로는 허브가 내려간 것을 알 수 없음)
        private bool ServerAlive()
        {
            Uri uri = factory.Endpoint.Address.Uri;
            using (TcpClient probe = new TcpClient())
            {
                try
                {
                    probe.Connect(uri.Host, uri.Port);
                    return true;
                }
                catch (SocketException)
                {
                    return false;
                }
            }
        }

        // 채널을 닫으면 팩토리도 닫히므로 접속마다 팩토리를 새로 만듭니다.
        private void Abort()
        {
            // Abort drops the factory and its channels at once instead of waiting for a graceful
            // close.
            if (factory != null) factory.Abort();
            factory = null;
            channel = null;
        }

        public void StopCallbackServerCheck()
        {
            timerServerCheck.Stop();
        }

        // 가게가 허브를 떠나면 듣던 BaeminOrder도 떼어 냅니다 (Dispose는 이벤트를 직접 떼지 않음).
        public void DisConnect()
        {
            // The timer is stopped before the lock is taken, so a tick cannot rejoin while the
            // shop is leaving.
            timerServerCheck.Stop();
            ProxyEvent = null;
            ProxyCallbackEvent = null;
            lock (sync)
            {
                if (channel == null) return;
                try
                {
                    // Leave is one-way and ends the session. Its failures are ignored because the
                    // channel is aborted right afterwards anyway.
                    channel.Leave();
                }
                catch (Exception)
                {
                }
                Abort();
            }
        }

        public void SetCompletePushOrder(string seq, UPDATE_TYPE type)
        {
            // Requires a joined channel; while channel is null this throws NullReferenceException.
            // Only seq is sent to the hub.
            channel.SetCompletePushOrder(seq);
        }

        public void BroadCast(FoodShop sender, string message)
        {
            // With ConcurrencyMode.Multiple and no synchronization context, callbacks can arrive
            // at the same time on WCF threads. WinForms handlers must marshal onto the UI thread
            // themselves.
            ProxyCallbackEvent?.Invoke(this, new ProxyCallBackEventArgs { callbackType = CallBackType.Broadcast, message = message });
        }

        public void ReceiveToMe(FoodShop sender, string message)
        {
            ProxyCallbackEvent?.Invoke(this, new ProxyCallBackEventArgs { callbackType = CallBackType.SendTo, message = message });
        }

        private void OnProxyEvent(string msg)
        {
            // Raises ProxyEvent with text such as "Connected : " followed by the endpoint address,
            // or the exception message on failure.
            ProxyEvent?.Invoke(this, new ProxyEventArgs { msg = msg });
        }
    }
}
