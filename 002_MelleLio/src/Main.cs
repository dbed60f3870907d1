using System.Windows.Forms;
using MelleLio.ANewFoodShop;
using Newtonsoft.Json;
using System.Net.Sockets;
using System.ServiceModel;
using MelleLio.Services;
using MelleLio.proxy;

namespace MelleLio
{
    /// <summary>
    /// 주문 로그 타입
    /// </summary>
    public enum LOG_TYPE
    {
        /// <summary> 주문 로그 생성 단위별 생성 </summary>
        DAILY   ,
        /// <summary> 주문 로그 저장소 생성       </summary>
        MONTHLY ,
    }
    /// <summary>
    /// 배민 이벤트 타입
    /// </summary>
    public enum BAEMIN_EVENT_TYPE
    {
        /// <summary> 배민 발주 수신 화면 타입  </summary>
        MESSAGE ,
        /// <summary> 배민 브라우저 앱 화면 타입 </summary>
        APP ,
        /// <summary> 이벤트 타입 최대 크기      </summary>
        MAX
    }
}
