using strange.extensions.signal.impl;

namespace DorlaVia
{
    /// <summary>
    /// A component that logs in to the game server and tells when it has.
    /// </summary>
    public interface IServerLoginInterface
    {
        bool IsLoggedIn { get; }

        /// <summary>
        /// Dispatched each time a login succeeds.
        /// </summary>
        Signal SignalOnLoginSuccess { get; }
    }
}
