/*
 * Copies the last count items of a list in their original order; a count above the size copies
 * everything, and zero or less gives an empty list.
 */
using System.Collections.Generic;

namespace Branovia.BitcoinDealer.Library.Collections
{
    public static class CollectionUtils
    {
        public static List<T> TakeLast<T>(this List<T> list, int count)
        {
            List<T> retList = new List<T>();
            for (int i = list.Count - 1, j = count; i >= 0 && j > 0; i--, j--)
            {
                retList.Insert(0, list[i]);
            }
            return retList;
        }
    }
}
