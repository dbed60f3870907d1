/*
 * Enums shared by the hub client: callback kinds, ProxyEvent prefixes (Connected, Disconnected)
 * and order update types starting at NONE = 0.
 */
using MelleLio.ANewFoodShop;
using MelleLio.proxy;
using System.ServiceModel;


namespace MelleLio.Services
{
    #region service Enviorment

    public enum CallBackType
    {
        Broadcast,
        SendTo,
        UserEnter,
        UserLeave,
    }

    public enum ProxyType
    {
        Connected,
        Disconnected,
    }

    public enum UPDATE_TYPE
    {
        NONE = 0,
        PICKUP,
        COMPLETE,
        ASSIGNED,
        UPDATE_TYPE_MAX
    }
    #endregion
}
