/*
 * Writes error, info and warning lines to the console, each prefixed with the tag and a level
 * marker, while IsEnabled is true. Debug messages are dropped.
 */
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Infrastructure.Services;

public class TallevioLoggingService : ITallevioLoggingService
{
    public bool IsEnabled = true;

    public string TAG = "PeltaVex";

    public void Error(string message)
    {
        // No separator follows the tag, e.g. "PeltaVex[Error] failed".
        Log(TAG + "[Error] " + message);
    }

    public void Info(string message)
    {
        Log(TAG + "[Info] " + message);
    }

    public void Warn(string message)
    {
        Log(TAG + "[Warn] " + message);
    }

    public void Debug(string message)
    {
    }

    private void Log(string message)
    {
        // Clearing IsEnabled silences all levels at once, because every public method routes
        // through this check.
        if (IsEnabled) Console.WriteLine(message);
    }

    public static ITallevioLoggingService Instance = new TallevioLoggingService();
}
