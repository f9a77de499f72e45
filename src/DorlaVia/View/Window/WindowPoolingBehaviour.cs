/*
 * What a window kept for reuse does when it is opened again: keep its state from the last time
 * (KeepState) or run InitializeWindow again as if it were new (Reinitialize).
 */
namespace DorlaVia.View.Window
{
    public enum WindowPoolingBehaviour
    {
        KeepState,
        Reinitialize
    }
}
