/*
 * A fixed-capacity stack kept in a linked list with the newest item last and the oldest first.
 * This lets Push drop the oldest item in constant time once the capacity is exceeded.
 */
using System.Collections.Generic;

namespace AuxClasses
{
    /// <summary>
    /// A stack with a fixed capacity: pushing onto a full stack drops the oldest item.
    /// </summary>
    public class DropoutStack<T>
    {
        private readonly LinkedList<T> items = new LinkedList<T>();
        private readonly int capacity;

        public DropoutStack(int capacity)
        {
            this.capacity = capacity;
        }

        public int Count
        {
            get { return items.Count; }
        }

        public void Push(T item)
        {
            items.AddLast(item);
            // With capacity 3 and items a, b, c, pushing d drops a; with capacity 0, every push
            // leaves the stack empty.
            if (items.Count > capacity) items.RemoveFirst();
        }

        public T Pop()
        {
            // Peek throws on an empty stack, so Pop never reaches RemoveLast when empty.
            T item = Peek();
            items.RemoveLast();
            return item;
        }

        public T Peek()
        {
            if (items.Count == 0) throw new InvalidOperationException("The stack is empty.");
            return items.Last.Value;
        }

        public void Clear()
        {
            items.Clear();
        }
    }
}
