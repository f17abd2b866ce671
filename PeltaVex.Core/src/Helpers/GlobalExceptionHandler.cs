namespace PeltaVex.Core.Helpers
{
    /// <summary>
    /// Merges the .NET, task-scheduler, Android runtime and Java thread crash sources into one
    /// event.
    /// </summary>
    public static class GlobalExceptionHandler
    {
        /// <summary>
        /// Subscribers receive args.IsTerminating; it is false only for unobserved task exceptions.
        /// </summary>
        public static event UnhandledExceptionEventHandler? UnhandledException;

        /// <summary>
        /// These hooks are attached only when the class is first used, so the app has to touch it
        /// early on.
        /// </summary>
        static GlobalExceptionHandler()
        {
            AppDomain.CurrentDomain.UnhandledException += (sender, args) => UnhandledException?.Invoke(sender, args);

            TaskScheduler.UnobservedTaskException += (sender, args) => UnhandledException?.Invoke(sender, new UnhandledExceptionEventArgs(args.Exception, false));

#if ANDROID
            Android.Runtime.AndroidEnvironment.UnhandledExceptionRaiser += (sender, args) =>
            {
                // Leaving the exception unhandled lets the Android runtime terminate the app,
                // as subscribers are told, after they run.
                args.Handled = false;
                UnhandledException?.Invoke(sender, new UnhandledExceptionEventArgs(args.Exception, true));
            };

            // This replaces any Java default handler that was set before, so one installed earlier
            // stops being called.
            Java.Lang.Thread.DefaultUncaughtExceptionHandler = new CustomUncaughtExceptionHandler(e => UnhandledException?.Invoke(null, new UnhandledExceptionEventArgs(e, true)));
#endif
        }
    }
}
