/*
 * Logging contract with one string method per level: debug, info, warn and error.
 */
namespace PeltaVex.Infrastructure.Interfaces
{
    public interface ITallevioLoggingService
    {
        void Debug(string message);
        void Error(string message);
        void Info(string message);
        void Warn(string message);
    }
}
