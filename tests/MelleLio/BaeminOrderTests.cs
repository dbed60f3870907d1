/*
 * Runs BaeminOrder's service calls end to end and checks their effects: return codes, the current
 * order list, the stored order row, and the records and slot text written after a mark, plus the
 * events raised. Some tests change the shared Shop.Orders file, either by moving it aside or by
 * appending control lines. Because of that they rely on the "MelleLio" collection to keep tests
 * from overlapping.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MelleLio;
using Tests.Support;
using Xunit;

namespace Tests.MelleLio
{
    /// <summary>BaeminOrder's jobs as the example host runs them, against the Baemin stand-in and the servers' stand-ins.</summary>
    [Collection("MelleLio")]
    public class BaeminOrderTests
    {
        /// <summary>
        /// Counts the occurrences of part by splitting on it: "a,b,a" split on "a" gives three
        /// pieces, so the count is 2.
        /// </summary>
        static int Count(string text, string part) { return text.Split(new[] { part }, StringSplitOptions.None).Length - 1; }

        [Fact]
        public void InitServiceNeedsTheKeyAndTheOrderListStartsEmpty()
        {
            // An empty key makes initService return -5; once BAEMIN_KEY is set it returns 0.
            using (BaeminOrder bo = Shop.Create(""))
            {
                Assert.Equal(-5, bo.initService());
                bo.BAEMIN_KEY = Shop.Key;
                Assert.Equal(0, bo.initService());
                Assert.Empty(bo.ShowCurrentOrderList());
            }
        }

        [Fact]
        public void StartServiceConnectsOrTellsFoodShopWhyNot()
        {
            long slot = Shop.Mark(Shop.Slot), rec = Shop.Mark(Shop.Records);
            using (Shop.Start())
                Assert.Contains("Baemin Connect", Shop.Since(Shop.Slot, slot));
            // The records for this run start with an INIT line holding the key and the result 0.
            Assert.StartsWith("INIT\t" + Shop.Key + "\t0\n", Shop.Since(Shop.Records, rec));

            slot = Shop.Mark(Shop.Slot);
            // With Shop.Orders moved aside, StartService returns -99 and BAEMIN NOT RUNNING is
            // sent. The finally moves the file back so that later tests find it.
            File.Move(Shop.Orders, Shop.Orders + ".away");
            try
            {
                using (BaeminOrder bo = Shop.Create())
                {
                    bo.initService();
                    Assert.Equal(-99, bo.StartService());
                }
            }
            finally
            {
                File.Move(Shop.Orders + ".away", Shop.Orders);
            }
            Assert.Contains("BAEMIN NOT RUNNING", Shop.Since(Shop.Slot, slot));

            slot = Shop.Mark(Shop.Slot);
            rec = Shop.Mark(Shop.Records);
            // A wrong key gives 401 and BAEMIN AUTH FAIL. Two or more INIT records with 401 show
            // that the start was tried again.
            using (BaeminOrder bo = Shop.Create("WRONG-KEY"))
            {
                bo.initService();
                Assert.Equal(401, bo.StartService());
                Assert.Contains("BAEMIN AUTH FAIL", Shop.Since(Shop.Slot, slot));
                Shop.Until(() => Count(Shop.Since(Shop.Records, rec), "INIT\tWRONG-KEY\t401") >= 2, 12); // the retry timer tries again
            }
        }

        [Fact]
        public void ANewOrderIsRegisteredWaitingOnTheOrderServer()
        {
            string no = Shop.NewNo(), memo = new string('가', 120);
            long log = Shop.Mark(Shop.Log);
            using (BaeminOrder bo = Shop.Start())
            {
                // The 120-character memo is stored cut to its first 100 characters, and pay 0 is
                // stored as 선결제.
                Assert.Equal(1, Shop.Feed(no, "서울 중구 세종대로 110", "서울 중구 태평로1가 31", "3층", "01011112222", pay: 0, memo: memo));
                Assert.Equal(new[] { no }, bo.ShowCurrentOrderList());
            }
            Assert.Equal(new[] { "C25", "S001", "배달의민족", no, "대기", "서울 중구 세종대로 110", "[배민APP] 31 3층", "18000", memo.Substring(0, 100), "01011112222", "선결제" },
                Shop.Stored(no));
            Assert.Contains("\"BaeminOrderNo\":\"" + no + "\"", StubServer.Read("baeminlog.txt"));
            string text = Shop.Since(Shop.Log, log);
            Assert.Contains("*도로명 주소로 Dawul 검색 성공 -> 서울 중구 세종대로 110", text);
            Assert.Contains("[측정 된 계산 요금 : 3000원 ]", text);
            Assert.Contains("대기로 접수 성공 ! (주문번호: " + no + ")", text);
        }

        [Fact]
        public void StatusChangesAreToldAndADisconnectRestartsTheLink()
        {
            List<string> events = new List<string>();
            string no = Shop.NewNo();
            using (BaeminOrder bo = Shop.Start())
            {
                bo.BaeminEvent += (s, e) => { lock (events) events.Add(e.msg); };
                long slot = Shop.Mark(Shop.Slot), rec = Shop.Mark(Shop.Records);
                // The appended lines drive a status change for this order and then a disconnect.
                // The test waits for FINALIZE in the records before it checks the slot text and
                // events.
                File.AppendAllText(Shop.Orders, "CHANGE\t" + no + "\t2\nDISCONNECT\n");
                Shop.Until(() => Shop.Since(Shop.Records, rec).Contains("FINALIZE"));
                Assert.Contains("Baemin Disconnect", Shop.Since(Shop.Slot, slot));
                lock (events)
                {
                    Assert.Contains("[ Baemin ] Recv StatusChanged event Receive OK : " + no, events);
                    Assert.Contains("[ Baemin ] Recv Disconnect event ", events);
                }
                Shop.Until(() => Shop.Since(Shop.Records, rec).Contains("INIT\t" + Shop.Key + "\t0"), 12); // StartService again after 5 s
                // Exactly one Baemin Connect after the mark shows that the restart connected once.
                Shop.Until(() => Count(Shop.Since(Shop.Slot, slot), "Baemin Connect") == 1);
            }
        }

        [Fact]
        public void SetCompleteReachesBaeminAndFinishServiceEndsTheLink()
        {
            string no = Shop.NewNo();
            using (BaeminOrder bo = Shop.Start())
            {
                Shop.Feed(no, "서울 중구 세종대로 110", "서울 중구 태평로1가 31");
                bo.SetComplete(no);
                Assert.Contains("COMPLETED\t" + no + "\n", File.ReadAllText(Shop.Records));
                // SetComplete records COMPLETED but leaves the order in the list; only ClearOrder
                // empties it.
                Assert.Equal(new[] { no }, bo.ShowCurrentOrderList());
                bo.ClearOrder();
                Assert.Empty(bo.ShowCurrentOrderList());
                Assert.Equal(0, bo.FinishService());
            }
        }
    }
}
