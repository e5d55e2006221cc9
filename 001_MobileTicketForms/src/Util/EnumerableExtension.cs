/*
 * Splits a sequence lazily into consecutive lists of batchSize items, with a shorter final list
 * for any remainder; for example 5 items with batchSize 2 yield batches of 2, 2 and 1.
 */
using System.Collections.Generic;

namespace MobileTicket.Forms.Util
{
    public static class EnumerableExtension
    {
        public static IEnumerable<IEnumerable<T>> AsBatches<T>(this IEnumerable<T> input, int batchSize)
        {
            var count = 0;
            var buffer = new List<T>();

            foreach (var item in input)
            {
                count++;
                buffer.Add(item);

                // A batchSize of 0 throws DivideByZeroException on the first item.
                if (count % batchSize == 0)
                {
                    yield return buffer;
                    // A new list is started because the yielded one now belongs to the caller;
                    // refilling it would change a batch already returned.
                    buffer = new List<T>();
                    count = 0;
                }
            }
            if (buffer.Count > 0)
                yield return buffer;
        }
    }
}
