/*
 * The window manager's events: a window starts opening, is open, starts closing, is closed, and
 * the last open window has closed.
 */
namespace DorlaVia.View.Window
{
    public enum WindowEventType
    {
        Opening,
        Open,
        Closing,
        Closed,
        AllClosed
    }
}
