/*
 * Stores items in a fixed array used circularly: start is the slot of the oldest item and Count
 * the number filled, so logical index i lives at (start + i) modulo the array length.
 */
using System.Collections.Generic;

namespace AuxClasses
{
    /// <summary>
    /// Keeps the last Capacity items; adding to a full buffer overwrites the oldest one.
    /// Index 0 is the oldest item.
    /// </summary>
    public class RingBuffer<T>
    {
        private readonly T[] buffer;
        private int start;

        public RingBuffer(int capacity)
        {
            buffer = new T[capacity];
        }

        public int Count { get; private set; }

        public T this[int index]
        {
            get
            {
                if (index < 0 || index >= Count) throw new ArgumentOutOfRangeException(nameof(index));
                return buffer[(start + index) % buffer.Length];
            }
        }

        public void Add(T item)
        {
            if (Count < buffer.Length)
            {
                buffer[(start + Count) % buffer.Length] = item;
                Count++;
            }
            else
            {
                // When full, the newest item overwrites the oldest slot and start advances; e.g.
                // capacity 3 holding a,b,c from start 0, adding d leaves start 1, read as b,c,d.
                buffer[start] = item;
                start = (start + 1) % buffer.Length;
            }
        }

        public void Clear()
        {
            start = 0;
            Count = 0;
        }
    }
}
