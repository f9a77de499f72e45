namespace DorlaVia.Utils
{
    /// <summary>
    /// Reads the parameters handed to a screen or window.
    /// </summary>
    public static class ParamUtils
    {
        /// <summary>
        /// The first parameter of type T, or default when there is none.
        /// </summary>
        public static T GetType<T>(object[] list)
        {
            if (list != null)
            {
                foreach (var item in list)
                {
                    if (item is T)
                    {
                        return (T)item;
                    }
                }
            }
            return default(T);
        }
    }
}
