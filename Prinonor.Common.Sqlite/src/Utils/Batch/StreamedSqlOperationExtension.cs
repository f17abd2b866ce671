/*
 * Streams a sequence through a batched operation, awaiting each Push before the next and finishing
 * with Flush so a partial last batch is written.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Prinonor.Common.Extensions;

namespace Prinonor.Common.Sqlite.Utils.Batch
{
    public static class StreamedSqlOperationExtension
    {
        public static async Task PushAll<T>(this IStreamedSqlOperation<T> streamer, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                await streamer.Push(item).AnyContext();
            }

            await streamer.Flush().AnyContext();
        }
    }
}
