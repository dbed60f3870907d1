/*
 * Stand-in order server (README.md, stubs/server): the shop's order store, data/orders.txt, one order
 * a line: cccode, shop code, program, order no, status, address1, address2, amount, memo, telno,
 * pay method (tab-separated). GetOrderList answers one shop's orders of a status group.
 */
using System.Collections.Specialized;
using System.Linq;

namespace StubServer
{
    public static partial class Server
    {
        public const string ORDERS = "orders.txt";

        /// <summary>
        /// Data: cccode, shop code, rows to skip, status group. "PROCESS" is every order not yet
        /// finished (neither 완료 nor 취소); any other group is taken as one status.
        /// </summary>
        static string GetOrderList(NameValueCollection query, string body)
        {
            string[] f = Fields(query);
            int skip;
            int.TryParse(f[2], out skip);
            var rows = Rows(ORDERS)
                .Where(r => r[0] == f[0] && r[1] == f[1])
                .Where(r => f[3] == "PROCESS" ? r[4] != "완료" && r[4] != "취소" : r[4] == f[3])
                .Skip(skip)
                .Select(r => r.Skip(2));
            return Recv(int.Parse(query["Type"]), rows);
        }
    }
}
