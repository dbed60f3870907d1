using System.Windows.Forms;
using MelleLio.Api;
using LorbenexTrans.Framework.LorbenexCurl;
using LorbenexTrans.Framework.LorbenexSecuredSerialization;
using LorbenexTrans.IPC.Message;
using LorbenexTrans.IPC.Proxy;
using LorbenexTrans.IPC.Proxy.Impl;
using LorbenexTrans.Ipc.Remote;
using LorbenexTrans.SocketFrame;
using MelleLio.ANewFoodShop;
using MelleLio.AtAHttpClient;
using Newtonsoft.Json;
using DT.Platform.FoodBaedalBaemin;
using System.Net.Sockets;
using System.ServiceModel;
using MelleLio.Services;

namespace MelleLio
{    
}
