using System;

namespace DorlaVia
{
    /// <summary>
    /// A logged-in server account that the device's advertising id can be linked to.
    /// </summary>
    public interface IRegisterAAIDInterface : IServerLoginInterface
    {
        /// <summary>
        /// Links the advertising id to the account; the callback gets whether it worked and the
        /// server's error message when it did not.
        /// </summary>
        void LinkAAID(string aaid, Action<bool, string> resultCallback);
    }
}
