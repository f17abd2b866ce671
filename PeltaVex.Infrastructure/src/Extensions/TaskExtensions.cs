/*
 * Task helpers: a fire-and-forget starter that logs failures with where the call came from, and a
 * shorthand for ConfigureAwait.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using PeltaVex.Infrastructure.Services;

namespace PeltaVex.Infrastructure.Extensions
{
	public static class TaskExtensions
	{
		public static void FireAndForget(this Task task, 
			[CallerMemberName] string caller = "Unknown", 
			[CallerLineNumber] int lineNumber = -1,
			[CallerFilePath] string path = "???")
        {
			// The continuation runs only when the task faults. Caller name, line and file are
			// filled in by the compiler at the call site.
			task.ContinueWith(t => HandleTaskFailure(t, caller, lineNumber, path), TaskContinuationOptions.OnlyOnFaulted);
        }

        #region Private Methods

        private static void HandleTaskFailure(Task task, string caller, int lineNumber, string path)
        {
	        // Builds a tag such as "Foo.cs#Load@42" from the file name only.
	        var source = $"{Path.GetFileName(path)}#{caller}@{lineNumber}";
	        // Each inner exception is logged and marked handled because the lambda returns true,
	        // so Handle does not rethrow.
	        task.Exception?.Handle(e =>
	        {
		        TallevioLoggingService.Instance.Error($"Task called at {source} failed: {e.Message}");
		        return true;
	        });
            // Stops in the debugger when one is attached, so failures are not missed during
            // debugging.
            if (System.Diagnostics.Debugger.IsAttached)
                System.Diagnostics.Debugger.Break();
        }

        #endregion

		/// <inheritdoc cref="Task.ConfigureAwait(bool)"/>
		public static ConfiguredTaskAwaitable BaseAnyContext(this Task task, bool continueOnCapturedContext = false) => task.ConfigureAwait(continueOnCapturedContext);
    }
}
