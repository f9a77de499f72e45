/*
 * What a closed window hands to the callback of whoever opened it: the result the window was
 * closed with (null when it set none).
 */
namespace DorlaVia.View.Window
{
    public class WindowReturnData
    {
        public object Result { get; private set; }

        public WindowReturnData(object result)
        {
            Result = result;
        }
    }
}
