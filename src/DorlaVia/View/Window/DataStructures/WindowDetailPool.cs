/*
 * Spare WindowDetail objects, so opening a window does not allocate a new one each time. A detail
 * given back is recycled before it is kept.
 */
using System.Collections.Generic;

namespace DorlaVia.View.Window.DataStructures
{
    public class WindowDetailPool
    {
        private readonly Stack<WindowDetail> _pool = new Stack<WindowDetail>();

        public void InitWindowDetailsPool(int count)
        {
            for (int i = 0; i < count; i++)
                _pool.Push(new WindowDetail());
        }

        /// <summary>
        /// A spare detail, or a new one when the pool is empty.
        /// </summary>
        public WindowDetail GetWindowDetailFromPool()
        {
            return _pool.Count > 0 ? _pool.Pop() : new WindowDetail();
        }

        public void AddWindowDetailToPool(WindowDetail windowDetail)
        {
            windowDetail.Recycle();
            if (!_pool.Contains(windowDetail))
                _pool.Push(windowDetail);
        }
    }
}
