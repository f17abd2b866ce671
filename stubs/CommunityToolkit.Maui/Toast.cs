// Stand-in for CommunityToolkit.Maui's toast (the package is not served here): a toast is a short
// text that the device shows; here it is written to the console, which the device stand-in shows.
using CommunityToolkit.Maui.Core;

namespace CommunityToolkit.Maui.Core
{
    public enum ToastDuration
    {
        Short,
        Long
    }

    public interface IToast
    {
        string Text { get; }
        Task Show(CancellationToken token = default);
    }
}

namespace CommunityToolkit.Maui.Alerts
{
    public class Toast : IToast
    {
        public string Text { get; private init; }

        public ToastDuration Duration { get; private init; }

        /// <summary>
        /// The last toast shown, for whoever shows the screen.
        /// </summary>
        public static IToast Last { get; private set; }

        public static IToast Make(string message, ToastDuration duration = ToastDuration.Short, double textSize = 14) =>
            new Toast { Text = message, Duration = duration };

        public Task Show(CancellationToken token = default)
        {
            Last = this;
            Console.WriteLine($"[toast] {Text}");
            return Task.CompletedTask;
        }
    }
}
