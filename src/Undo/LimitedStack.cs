/*
 * A stack built on a linked list that holds no more than a set number of items. Push adds to the
 * front, and once Count goes past the limit it drops the oldest item from the back. Pop on an
 * empty stack throws, because First is null.
 */
namespace Telranor.Forms.Undo {
    using System.Collections.Generic;

    internal class LimitedStack<T> : LinkedList<T> {
        private readonly int _maxSize;

        public LimitedStack(int maxSize) {
            _maxSize = maxSize;
        }

        public new void Push(T item) {
            AddFirst(item);

            if (Count > _maxSize)
                RemoveLast();
        }

        public T Pop() {
            var result = First.Value;
            RemoveFirst();
            return result;
        }
    }
}
