/*
 * These are shorthands for ConfigureAwait(false), so code after the await resumes on any thread
 * instead of the captured context. The generic overload keeps the result type.
 */
using System.Runtime.CompilerServices;

namespace PeltaVex.Core.Extensions
{
    public static class TaskExtensions
    {
        public static ConfiguredTaskAwaitable AnyContext(this Task task)
        {
            const bool continueOnCapturedContext = false;
            return task.ConfigureAwait(continueOnCapturedContext);
        }

        public static ConfiguredTaskAwaitable<T> AnyContext<T>(this Task<T> task)
        {
            const bool continueOnCapturedContext = false;
            return task.ConfigureAwait(continueOnCapturedContext);
        }
    }
}
