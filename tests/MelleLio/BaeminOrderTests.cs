using System.IO;
using MelleLio;
using Xunit;

namespace Tests.MelleLio
{
    [Collection("MelleLio")]
    public class BaeminOrderTests
    {
        [Fact]
        public void InitServiceNeedsTheKeyAndTheOrderListStartsEmpty()
        {
            using (BaeminOrder bo = Shop.Create(""))
            {
                Assert.Equal(-5, bo.initService());
                bo.BAEMIN_KEY = Shop.Key;
                Assert.Equal(0, bo.initService());
                Assert.Empty(bo.ShowCurrentOrderList());
                bo.ClearOrder();
                Assert.Empty(bo.ShowCurrentOrderList());
            }
        }
    }
}
