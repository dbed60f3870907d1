using System.Windows.Forms;
using MelleLio.ANewFoodShop;
using Newtonsoft.Json;
using System.Net.Sockets;
using System.ServiceModel;
using MelleLio.Services;

namespace MelleLio
{    
}
