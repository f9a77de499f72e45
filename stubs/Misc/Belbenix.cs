// Stand-in for Belbenix's pool (Belbenix.DataStructures.Pool.TrackingPool): items made by a factory,
// fetched from the free ones (or made anew) and released back, with the fetched ones listed.
using System;
using System.Collections.Generic;

namespace Belbenix.DataStructures.Pool
{
    public class TrackingPool<T>
    {
        private readonly Func<T> _factory;
        private readonly Stack<T> _free = new Stack<T>();

        /// <summary>The items fetched and not yet released.</summary>
        public List<T> ActiveItems { get; } = new List<T>();

        public TrackingPool(Func<T> factory, int initialSize)
        {
            _factory = factory;
            for (int i = 0; i < initialSize; i++)
            {
                _free.Push(factory());
            }
        }

        public T Fetch()
        {
            T item = _free.Count > 0 ? _free.Pop() : _factory();
            ActiveItems.Add(item);
            return item;
        }

        public void Release(T item)
        {
            if (ActiveItems.Remove(item))
            {
                _free.Push(item);
            }
        }
    }
}
