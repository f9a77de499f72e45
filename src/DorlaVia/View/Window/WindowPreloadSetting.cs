/*
 * How a window's instance is kept: loaded on each open and destroyed on close (None), loaded at
 * start and kept for reuse (LoadOnce), or loaded on first open and kept for reuse (LoadAndStore).
 */
namespace DorlaVia.View.Window
{
    public enum WindowPreloadSetting
    {
        None,
        LoadOnce,
        LoadAndStore
    }
}
