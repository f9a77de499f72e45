namespace DorlaVia
{
    /// <summary>
    /// A logged-in server account that the device's push notification token can be registered with.
    /// </summary>
    public interface IRegisterForPushNotifications : IServerLoginInterface
    {
        void RegisterForPushNotifications(string tokenID);
    }
}
