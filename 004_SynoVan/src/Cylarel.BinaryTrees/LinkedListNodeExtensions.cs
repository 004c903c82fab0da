using System.Collections.Generic;

namespace Cylarel.BinaryTrees
{
    public static class LinkedListNodeExtensions
    {
        /// <summary>
        /// Returns the next node of the list, or its first node after the last one (walks the list as a ring).
        /// </summary>
        public static LinkedListNode<T> NextOrFirst<T>(this LinkedListNode<T> node)
        {
            return node.Next ?? node.List.First;
        }
    }
}
