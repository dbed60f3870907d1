/*
 * Declares an internal enum with two values: OLD as 0 and NEW as 1.
 */
using System.ServiceModel;
using MelleLio.ANewFoodShop;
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
