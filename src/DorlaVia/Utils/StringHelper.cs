/*
 * A shared StringBuilder for building short display texts without new allocations; callers empty
 * it before use.
 */
using System.Text;

namespace DorlaVia.Utils
{
    public static class StringHelper
    {
        private static readonly StringBuilder _stringBuilder = new StringBuilder();

        public static StringBuilder StringBuilder
        {
            get { return _stringBuilder; }
        }
    }
}
