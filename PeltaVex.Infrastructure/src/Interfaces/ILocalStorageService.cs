/*
 * Stores string values by key and reads them back as string, int, bool or DateTime; clear and
 * remove are synchronous.
 */
namespace PeltaVex.Infrastructure.Interfaces
{
    public interface ILocalStorageService
    {
        void ClearStorage();
        Task<DateTime> GetDateAsync(string key);
        Task<int> GetIntAsync(string key);
        Task<bool> GetBoolAsync(string key);
        Task<string> GetValueAsync(string key);
        void RemoveValue(string key);
        Task SetValueAsync(string key, string value);
    }
}
