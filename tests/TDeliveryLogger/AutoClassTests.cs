/*
 * Exercises AutoClass.RequestSearchOrder: one test seeds the stub order server and checks which
 * row comes back and how its fields map, the other points the shared server URL at a closed port
 * and expects a WebException.
 */
using System;
using System.Linq;
using System.Net;
using TDeliveryLogger.WorkingClass;
using Tests.Support;
using Xunit;

namespace Tests.TDeliveryLogger
{
    public class AutoClassTests
    {
        [Fact]
        public void OrderListHoldsOnlyTheAskedShopsUnfinishedOrders()
        {
            // Rows are tab-separated; after the first two columns, the next nine line up in order
            // with the fields asserted below.
            StubServer.Append("orders.txt", "T3\tSHOPA\t배달의민족\tA-1\t대기\t서울 중구 세종대로 110\t3층\t15000\t문 앞\t01012345678\t현장결제");
            // Same shop but a different status, so it must not be returned.
            StubServer.Append("orders.txt", "T3\tSHOPA\t요기요\tA-2\t완료\t서울 중구 을지로 1\t\t9000\t\t01000000000\t선결제");
            StubServer.Append("orders.txt", "T3\tSHOPB\t배달의민족\tB-1\t대기\t부산 중구 중앙대로 1\t\t20000\t\t01099998888\t현장결제");

            ORDER_INFO oi;
            new AutoClass().RequestSearchOrder("T3", "SHOPA", "0", "PROCESS", out oi);

            DISPLAY_DATA dd = Assert.Single(oi);
            Assert.Equal(new[] { "배달의민족", "A-1", "대기", "서울 중구 세종대로 110", "3층", "15000", "문 앞", "01012345678", "현장결제" },
                new[] { dd.program, dd.no, dd.status, dd.address1, dd.address2, dd.amount, dd.memo, dd.telno, dd.pay_method });
        }

        [Fact]
        public void UnreachableServerThrowsSoTheListKeepsItsRows()
        {
            string url = global::TDeliveryLogger.Properties.Settings.Default.ORDER_SERVER_URL;
            // Port 1 on the loopback address normally has no listener, so the connection is
            // refused.
            global::TDeliveryLogger.Properties.Settings.Default.ORDER_SERVER_URL = "http://127.0.0.1:1";
            try
            {
                ORDER_INFO oi;
                Assert.Throws<WebException>(() => new AutoClass().RequestSearchOrder("T3", "SHOPA", "0", "PROCESS", out oi));
            }
            finally
            {
                // Settings.Default is shared by every test, so the URL is restored even when the
                // assertion fails.
                global::TDeliveryLogger.Properties.Settings.Default.ORDER_SERVER_URL = url;
            }
        }
    }
}
