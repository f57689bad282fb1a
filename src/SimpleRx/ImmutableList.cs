using System;

namespace SimpleRx
{
    /// <summary>
    /// Array-backed list that never changes: Add and Remove return a new list, so a reader holding
    /// Data keeps a stable snapshot while others subscribe or unsubscribe.
    /// </summary>
    public class ImmutableList<T>
    {
        private readonly T[] data;

        public ImmutableList()
        {
            this.data = new T[0];
        }

        private ImmutableList(T[] data)
        {
            this.data = data;
        }

        public T[] Data
        {
            get { return data; }
        }

        public ImmutableList<T> Add(T value)
        {
            var newData = new T[data.Length + 1];
            Array.Copy(data, newData, data.Length);
            newData[data.Length] = value;
            return new ImmutableList<T>(newData);
        }

        /// <summary>
        /// Only the first equal entry goes; a value not in the list gives back this same list.
        /// </summary>
        public ImmutableList<T> Remove(T value)
        {
            int idx = Array.IndexOf(data, value);
            if (idx < 0)
            {
                return this;
            }

            var newData = new T[data.Length - 1];
            Array.Copy(data, 0, newData, 0, idx);
            Array.Copy(data, idx + 1, newData, idx, data.Length - idx - 1);
            return new ImmutableList<T>(newData);
        }
    }
}
