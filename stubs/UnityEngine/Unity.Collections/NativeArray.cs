// Stand-in for Unity.Collections.NativeArray<T>: a fixed-length buffer (managed memory here).
using System;

namespace Unity.Collections
{
    public struct NativeArray<T> : IDisposable where T : struct
    {
        private T[] items;

        /// <summary>
        /// The allocator is ignored; Unity uses it to choose the memory's lifetime.
        /// </summary>
        public NativeArray(int length, Allocator allocator)
        {
            items = new T[length];
        }

        public T this[int index]
        {
            get { return items[index]; }
            set { items[index] = value; }
        }

        public void Dispose()
        {
            items = null;
        }
    }
}
