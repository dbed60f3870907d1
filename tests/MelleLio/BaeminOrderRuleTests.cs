/*
 * Feeds single Baemin orders through a started BaeminOrder and checks which are taken, refused or
 * rewritten. Each test reads the outcome from Feed's return value, the current order list, the
 * stored order row, the last packet sent, and the text written after a mark taken before the run.
 * Every test draws fresh order numbers from NewNo and looks up only those. The xUnit collection
 * "MelleLio" is shared with BaeminOrderTests, so these tests do not run alongside those.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelleLio;
using Tests.Support;
using Xunit;

namespace Tests.MelleLio
{
    /// <summary>The rules a new Baemin order passes through, grouped (data: stubs/server/data).</summary>
    [Collection("MelleLio")]
    public class BaeminOrderRuleTests
    {
        /// <summary>
        /// Road and Lot are the same place given both ways; tests that only need an accepted order
        /// feed these two and vary the other fields.
        /// </summary>
        const string Road = "서울 중구 세종대로 110", Lot = "서울 중구 태평로1가 31";

        [Fact]
        public void OrderChecksRefuseDuplicatesMissingPhoneZeroAmountNoCoordinatesAndTooFar()
        {
            List<string> events = new List<string>();
            string no = Shop.NewNo(), far = Shop.NewNo();
            // The slot mark is taken before Start so that the Since call at the end reads the
            // refusal messages sent during this run.
            long slot = Shop.Mark(Shop.Slot);
            using (BaeminOrder bo = Shop.Start())
            {
                bo.BaeminEvent += (s, e) => { lock (events) events.Add(e.msg); };
                Assert.Equal(1, Shop.Feed(no, Road, Lot));
                // Feeding the same number a second time returns 0 and raises the "Same Baemin
                // order number" event checked below.
                Assert.Equal(0, Shop.Feed(no, Road, Lot));
                Assert.Equal(0, Shop.Feed(Shop.NewNo(), Road, Lot, phone: ""));
                Assert.Equal(0, Shop.Feed(Shop.NewNo(), Road, Lot, amount: 0));
                // Coordinates of 0,0 are refused like a missing position, and the event text shows
                // them as lat and lon.
                Assert.Equal(0, Shop.Feed(Shop.NewNo(), Road, Lot, lat: "0", lon: "0"));
                Assert.Equal(1, Shop.Feed(far, Road, Lot, lon: "127.0500")); // about 6.3 km; the shop takes 5 km
                // The far order returns 1 and stays in the order list although it is refused: the
                // refusal shows only in the slot text and in Stored returning null.
                Assert.Equal(new[] { no, far }, bo.ShowCurrentOrderList());
            }
            Assert.Contains("[ Baemin New Delivery event ] Same Baemin order number : " + no, events);
            Assert.Contains(events, m => m.StartsWith("[ Baemin New Delivery event ] incorrect phone number"));
            Assert.Contains("[ Baemin New Delivery event ] Money received 0 problem : 0", events);
            Assert.Contains("[ Baemin New Delivery event ] lat =  0 lon =0", events);
            string sent = Shop.Since(Shop.Slot, slot);
            Assert.Contains("{\"OrderNo\":\"" + far + "\",\"RoadNameAddress\":\"" + Road + "\"", sent);
            Assert.Contains("접수 가능 거리 초과로 접수가 불가능합니다.", sent);
            Assert.Null(Shop.Stored(far));
        }

        [Fact]
        public void AddressRewriteDropsTheEupMyeonBeforeRiAndSpacesSan()
        {
            string ri = Shop.NewNo(), san = Shop.NewNo();
            // Road is left empty, so the lot address is the only one there to rewrite, and index 5
            // of the stored row holds the result.
            using (Shop.Start(bo => bo.user_addr_type = "J"))
            {
                Shop.Feed(ri, "", "경기 가평군 가평읍 읍내리 100", "");
                Shop.Feed(san, "", "서울 종로구 평창동 산12", "");
                Assert.Equal(1, Shop.Feed(Shop.NewNo(), "", "경기 가평군 가평읍 읍내리", "")); // no lot number after the ri
            }
            // 가평읍 is removed because a 리 follows it.
            Assert.Equal("경기 가평군 읍내리 100", Shop.Stored(ri)[5]);
            // 산12 gains a space before its number.
            Assert.Equal("서울 종로구 평창동 산 12", Shop.Stored(san)[5]);
        }

        [Fact]
        public void LookUpFallsBackFromRoadToLotToPoiToKakao()
        {
            string road = Shop.NewNo(), lot = Shop.NewNo(), poi = Shop.NewNo(), kakao = Shop.NewNo();
            long log = Shop.Mark(Shop.Log);
            using (Shop.Start())
            {
                Shop.Feed(road, Road, Lot);
                // The log line below shows the lot address was searched here, and the stored road
                // address keeps only 30 of 30-1.
                Shop.Feed(lot, "서울 중구 을지로 30-1", "서울 중구 소공동 1");
                // A 지하 road address falls through to the POI: address1 is the lot address without
                // its number, and 99 moves into the detail tagged [배민APP_POI].
                Shop.Feed(poi, "서울 중구 세종대로 지하 101 시청역", "서울 중구 태평로1가 99", "2번 출구");
                // The road address comes from Kakao's answer; the trailing 신관 leaves it and joins
                // the detail after the lot number 123-4.
                Shop.Feed(kakao, "서울 중구 남대문로 81 신관", "서울 중구 소공동 123-4", "5층", lat: "37.56410", lon: "126.98150");
            }
            Assert.Equal("서울 중구 세종대로 110", Shop.Stored(road)[5]);
            Assert.Equal("서울 중구 을지로 30", Shop.Stored(lot)[5]);
            Assert.Equal(new[] { "서울 중구 태평로1가", "[배민APP_POI] 99 2번 출구" }, Shop.Stored(poi).Skip(5).Take(2));
            Assert.Equal(new[] { "서울 중구 남대문로 81", "[배민APP] 123-4 신관 5층" }, Shop.Stored(kakao).Skip(5).Take(2));
            string text = Shop.Since(Shop.Log, log);
            Assert.Contains("*지번 주소로 Dawul 검색 성공 -> 서울 중구 소공동 1", text);
            Assert.Contains("*POI 도로명 주소 정보 존재 -> POI 정보 사용하여 접수 진행", text);
            Assert.Contains("카카오API 서버에서 받은 신주소로 주소 변환 성공 ! (신주소값 : 서울 중구 남대문로 81)", text);
        }

        [Fact]
        public void AreaRulesRefuseImpossibleAreasFixAreaMoneyAddExtraMoneyAndRefuseZeroMoney()
        {
            string none = Shop.NewNo(), zero = Shop.NewNo();
            long slot = Shop.Mark(Shop.Slot);
            List<string> money = new List<string>();
            using (Shop.Start())
            {
                // This point lies in an impossible area. Feed still returns 1, but the slot text
                // carries the refusal and no row is stored.
                Assert.Equal(1, Shop.Feed(none, Road, Lot, lat: "37.5530", lon: "126.9650"));
                foreach (string[] at in new[] { new[] { "37.5620", "126.9850" }, new[] { "37.5650", "126.9800" }, new[] { "37.5710", "126.9710" } })
                {
                    Shop.Feed(Shop.NewNo(), Road, Lot, lat: at[0], lon: at[1]);
                    money.Add(Shop.LastPacket()[11]);
                }
                Assert.Equal(1, Shop.Feed(zero, Road, Lot, lat: "37.5665", lon: "127.0150")); // 3.3 km: past the last fare band
            }
            Assert.Equal(new[] { "4500", "3000", "3500" }, money); // fixed area, by distance, by distance + extra 500
            string sent = Shop.Since(Shop.Slot, slot);
            Assert.Contains("\"OrderNo\":\"" + none + "\"", sent);
            Assert.Contains("배송 불가 구역으로 접수가 불가능합니다.", sent);
            Assert.Contains("\"OrderNo\":\"" + zero + "\"", sent);
            Assert.Contains("배송 요금 확인 불가(*배송비:0원)로 접수가 불가능합니다.", sent);
            Assert.Null(Shop.Stored(none));
            Assert.Null(Shop.Stored(zero));
        }

        [Fact]
        public void DistanceIsDirectForTypes3And9AndTheServersOtherwise()
        {
            List<string> distance = new List<string>();
            using (BaeminOrder bo = Shop.Start(b => b.shop_cost_rate = 150))
            {
                // shop_cost_rate 150 scales only type 3: 239 × 1.5 = 358.5, sent as 358. Type 9
                // sends the same 239 m unscaled, and type 1 sends the server's 243.
                foreach (string type in new[] { "3", "9", "1" })
                {
                    bo.shop_dist_calc_type = type;
                    Shop.Feed(Shop.NewNo(), Road, Lot);
                    // Index 17 of the last packet holds the distance in metres.
                    distance.Add(Shop.LastPacket()[17]);
                }
            }
            // direct: 720 x 0.245 m east, 540 x 0.3 m south = 239 m, type 3 at the shop's rate 150%; the server's great circle: 243 m
            Assert.Equal(new[] { "358", "239", "243" }, distance);
        }

        [Fact]
        public void InsertOrderSendsRoadOrLotPartsOrTheShopsAlias()
        {
            List<string[]> sent = new List<string[]>();
            using (BaeminOrder bo = Shop.Start())
            {
                Action<string, string, string, string, string> feed = (type, mcode, road, lot, at) =>
                {
                    bo.user_addr_type = type;
                    bo.m_sMCode = mcode;
                    Shop.Feed(Shop.NewNo(), road, lot, "3층", lat: at.Split(',')[0], lon: at.Split(',')[1]);
                    sent.Add(Shop.LastPacket());
                };
                feed("R", "", Road, Lot, "37.5650,126.9800");
                feed("J", "", Road, Lot, "37.5650,126.9800");
                feed("R", "456", "서울 중구 을지로 30", "서울 중구 소공동 1", "37.5650,126.9800");
                feed("R", "456", "서울 중구 남대문로 81 신관", "서울 중구 소공동 123-4", "37.56410,126.98150");
            }
            // Field 23 is the address type sent (2 road, 1 lot); fields 6 and 7 carry that
            // address's name and number, 8 the tagged detail, and 25 and 26 the other address's
            // name and number.
            Func<string[], string> parts = f => string.Join("|", f[6], f[7], f[8], f[23], f[25], f[26]);
            Assert.Equal("세종대로|110|[배민APP] 31 3층|2|태평로1가|31", parts(sent[0]));
            Assert.Equal("태평로1가|31 3층|[배민APP] 31 3층|1|세종대로|110", parts(sent[1]));
            // With m_sMCode 456, field 6 carries a name in place of the road, field 7 is empty and
            // the detail tag gains a #; in sent[3] the lot number 123-4 goes out as 123.
            Assert.Equal("롯데호텔 정문||[배민APP#] 1 3층|2|소공동|1", parts(sent[2]));
            Assert.Equal("롯데백화점||[배민APP#] 123-4 신관 3층|2|소공동|123", parts(sent[3]));
        }
    }
}
