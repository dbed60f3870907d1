using System.ServiceModel;
using MelleLio.Api;
using MelleLio.ANewFoodShop;
using MelleLio.AtAHttpClient;
using Newtonsoft.Json;
using MelleLio.proxy;
using MelleLio.Services;

namespace MelleLio
{
    internal enum ADDR_TYPE
    {
        OLD = 0,
        NEW = 1,
    }
}
