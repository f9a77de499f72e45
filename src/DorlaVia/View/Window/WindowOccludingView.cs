/*
 * Whether a window covers what lies below it: not at all (None), from the moment it starts opening
 * (SinceOpening) or once it is fully open (SinceOpened).
 */
namespace DorlaVia.View.Window
{
    public enum WindowOccludingView
    {
        None,
        SinceOpening,
        SinceOpened
    }
}
