/*
 * Times a block of code: the stopwatch starts in the constructor and stops in Dispose, so wrapping
 * work in a using statement measures exactly that scope.
 */
using System.Diagnostics;

namespace PeltaVex.Infrastructure.Utils;

public class StopwatchUtils : IDisposable
{
    private readonly Stopwatch _stopWatch;
    private readonly string _logId;

    public StopwatchUtils(string logId)
    {
        _logId = logId;
        _stopWatch = Stopwatch.StartNew();
    }

    public void Dispose()
    {
        _stopWatch.Stop();
        TraceStopwatch(_stopWatch, _logId);
    }

    public static void TraceStopwatch(Stopwatch stopWatch, string logId)
    {
        var ts = stopWatch.Elapsed;
        // Dividing milliseconds by 10 gives hundredths, so 1 minute 5.237 seconds formats as
        // 00:01:05.23.
        var elapsedTime = $"{ts.Hours:00}:{ts.Minutes:00}:{ts.Seconds:00}.{ts.Milliseconds / 10:00}";
    }
}
