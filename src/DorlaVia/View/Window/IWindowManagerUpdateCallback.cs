/*
 * Implemented by a screen that wants every window event: the screen manager passes the window
 * manager's events on to the active screen when it implements this.
 */
namespace DorlaVia.View.Window
{
    public interface IWindowManagerUpdateCallback
    {
        void OnWindowManagerUpdate(WindowEventType eventType, WindowDetail windowDetail);
    }
}
