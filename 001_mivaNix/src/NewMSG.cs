/*
 * Plain data classes for filter settings, shop and port identifiers, send details, search results,
 * addresses and result codes, with constructors only on the two filter classes. FILTERS owns a
 * list of FILTER_INFO entries, one per FILTER value below FILTER.MAX, built in enum order.
 * FilterData pairs shop codes with one FILTERS, and InitShop wraps a ShopInfo.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Windows.Forms;

namespace mivaNix
{
    /// <summary>
    /// Settings for one filter subject; after either constructor every string is "", method is -1
    /// and lineNo is 0.
    /// </summary>
    public class FILTER_INFO
    {
        public FILTER subject { get; set; }

        public int method;

        public string searchText { get; set; }

        public string locator { get; set; }

        public string updown { get; set; }

        public string special1 { get; set; }

        public string special2 { get; set; }

        public string special3 { get; set; }

        public string special4 { get; set; }

        public string special5 { get; set; }

        public int lineNo;

        /// <summary>
        /// Chains to FILTER_INFO(0) and then replaces the subject with FILTER.MAX, so it differs
        /// from FILTER_INFO(0) only in subject.
        /// </summary>
        public FILTER_INFO() : this(0)
        {
            subject = FILTER.MAX;
        }

        public FILTER_INFO(int no)
        {
            method = -1;
            lineNo = 0;
            // The int is cast without a range check, so any number becomes a FILTER, even one
            // outside the named values.
            subject = (FILTER)no;
            searchText = "";
            locator = "";
            updown = "";
            special1 = "";
            special2 = "";
            special3 = "";
            special4 = "";
            special5 = "";
        }

    }

    public class FILTERS
    {
        public string CR { get; set; }
        public string target { get; set; }
        public string filter_name { get; set; }
        public string serial_data { get; set; }
        public string result { get; set; }

        public string posname { get; set; }

        public List<FILTER_INFO> FilterList;

        /// <summary>
        /// Leaves FilterList null and every string property null; only the named constructor builds
        /// the list.
        /// </summary>
        public FILTERS()
        {

        }

        public FILTERS(string filtername)
        {
            filter_name = filtername;
            FilterList = new List<FILTER_INFO>();
            // Adds entries for indexes 0 to MAX-1, so FilterList[i] holds the entry whose subject
            // is (FILTER)i; with MAX equal to 3 there would be entries for subjects 0, 1 and 2.
            for (int i = 0; i < (int)FILTER.MAX; i++)
            {
                FilterList.Add(new FILTER_INFO(i));
            }
        }

    }

    public class ShopInfo
    {
        public string cccode { get; set; }

        public string port { get; set; }

        public string shop_cd { get; set; }
    }

    public class InitShop
    {
        public ShopInfo ShopInfo { get; set; }
    }

    public class SEND_INFO
    {
        public string cust_telno { get; set; }

        public string memo { get; set; }

        public string addrdetail { get; set; }

        public string amount { get; set; }

        public string addr { get; set; }

        public string pay_method { get; set; }
    }

    public class SEARCH_RESULT
    {
        public string subject { get; set; }

        public string value { get; set; }
    }

    public class PortData
    {
        public string cccode { get; set; }

        public string shop_cd { get; set; }

        public string data { get; set; }

        public string code { get; set; }
    }

    public class FilterData
    {
        public string cccode { get; set; }

        public string shop_cd { get; set; }

        public FILTERS Filter { get; set; }
    }

    public class ORG_ADDR
    {
        public string addr { get; set; }
    }

    public class RTN_ORG_ADDR
    {
        public string addr { get; set; }

        public string detail { get; set; }
    }

    public class RESULT
    {
        public string result_code { get; set; }

        public string result_msg { get; set; }
    }
}
