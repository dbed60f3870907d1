using System.ServiceModel;

namespace MelleLio.proxy
{
    /// <summary>
    /// 콜백함수는 서비스에서 자유롭게 구성할 수 있습니다. 그래서 서비스와 Callback을 관리하기 위한 인터페이스 생성합니다.
    /// </summary>
    #region interface

    /// <summary>
    /// callback 서비스의 인터페이스 입니다.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [ServiceContract(ConfigurationName = "proxy.IBaeminOrder", CallbackContract = typeof(IBaeminOrderCallback), SessionMode = SessionMode.Required)]
    public interface IBaeminOrder
    {
        /// <summary>
        /// Join
        /// </summary>
        ///<returns>foodshop</returns>
        [OperationContract(Action = "http://tempuri.org/IBaeminOrder/Join", ReplyAction = "http://tempuri.org/IBaeminOrder/JoinResponse")]
        FoodShop Join(FoodShop name);

        /// <summary>
        /// Leave
        /// </summary>
        [OperationContract(IsOneWay = true, IsTerminating = true, IsInitiating = false, Action = "http://tempuri.org/IBaeminOrder/Leave")]
        void Leave();

        [OperationContract(IsOneWay = true, IsInitiating = false, Action = "http://tempuri.org/IBaeminOrder/SendMessage")]
        void SendMessage(string msg);

        [OperationContract(IsOneWay = true, IsInitiating = false, Action = "http://tempuri.org/IBaeminOrder/SendMessageTo")]
        void SendMessageTo(FoodShop to, string msg);

        [OperationContract(IsOneWay = true, IsInitiating = false, Action = "http://tempuri.org/IBaeminOrder/SetCompletePushOrder")]
        void SetCompletePushOrder(string msg_seq);

    }

    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public interface IBaeminOrderCallback
    {
        [OperationContract(IsOneWay = true, Action = "http://tempuri.org/IBaeminOrder/BroadCast")]
        void BroadCast(FoodShop sender, string message);

        [OperationContract(IsOneWay = true, Action = "http://tempuri.org/IBaeminOrder/ReceiveToMe")]
        void ReceiveToMe(FoodShop sender, string message);
    }
    #endregion
}
