/*
 * MelleLio's example host: FoodShop's part and no more. It reads the shop's settings from its
 * App.config, hands them to BaeminOrder, prints every BaeminEvent, calls initService,
 * StartService and StartCallbackService (the push hub of its config), and on Enter calls
 * FinishService and Dispose.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using MelleLio;

namespace MelleLioHost
{
    static class Program
    {
        static int Main()
        {
            NameValueCollection s = ConfigurationManager.AppSettings;
            using (BaeminOrder order = new BaeminOrder
            {
                BAEMIN_KEY = s["BAEMIN_KEY"], sServerURL = s["SERVER_URL"], cccode = s["CCCODE"], shop_cd = s["SHOP_CD"], ID = s["SHOP_ID"], shop_name = s["SHOP_NAME"],
                shop_lon = s["SHOP_LON"], shop_lat = s["SHOP_LAT"], shop_dist_calc_type = s["SHOP_DIST_CALC_TYPE"], shop_cost_rate = int.Parse(s["SHOP_COST_RATE"]),
                shop_rounding_type = s["SHOP_ROUNDING_TYPE"], shop_delivery_distance = int.Parse(s["SHOP_DELIVERY_DISTANCE"]), user_addr_type = s["USER_ADDR_TYPE"], m_sMCode = s["MCODE"]
            })
            {
                order.BaeminEvent += (sender, e) => Console.WriteLine("[" + e.event_type + "] " + e.msg);
                Console.WriteLine("initService: " + order.initService());
                Console.WriteLine("StartService: " + order.StartService());
                order.StartCallbackService(order.cccode, order.shop_cd, order.ID);
                Console.WriteLine("Enter stops.");
                Console.ReadLine();
                order.FinishService();
            }
            return 0;
        }
    }
}
