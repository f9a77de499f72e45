// Stand-in engine internals (not an engine API): the one network setting. When it is off, the
// engine reports no internet and the stand-in server cannot be reached.
namespace Stubs.Engine
{
    public static class Network
    {
        /// <summary>Whether this device has a network and the stand-in server answers.</summary>
        public static bool Reachable = true;
    }
}
