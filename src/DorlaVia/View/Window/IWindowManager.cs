/*
 * Marks the component that opens and closes the game's windows.
 */
namespace DorlaVia.View.Window
{
    public interface IWindowManager
    {
    }
}
