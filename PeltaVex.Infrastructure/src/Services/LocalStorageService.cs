/*
 * Stores string values by key in the platform secure storage, and offers typed getters that parse
 * the stored string. Failed reads and writes are logged and not rethrown. A missing key or a
 * failed read gives null, and the typed getters then fall back to their type's default value.
 */
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Infrastructure.Services;

public class LocalStorageService(ITallevioCrashlyticsService tallevioCrashlyticsService) : BaseService(tallevioCrashlyticsService), ILocalStorageService
{
    public async Task SetValueAsync(string key, string value)
    {
        try
        {
            await SecureStorage.SetAsync(key, value);
        }
        catch (Exception e)
        {
            SimpleLog.Error($"LocalStorageService.SetValueAsync error:{e}");
        }
    }

    public async Task<DateTime> GetDateAsync(string key)
    {
        // An unparsable or missing value gives default(DateTime), which is DateTime.MinValue, not
        // null.
        return DateTime.TryParse(await GetValueAsync(key), out var date) ? date : default;
    }

    public async Task<int> GetIntAsync(string key)
    {
        return int.TryParse(await GetValueAsync(key), out var number) ? number : 0;
    }

    public async Task<bool> GetBoolAsync(string key)
    {
        return bool.TryParse(await GetValueAsync(key), out var flag) ? flag : false;
    }

    public async Task<string> GetValueAsync(string key)
    {
        // The result is set exactly once on either branch, so a caller awaiting this method never
        // sees the storage exception.
        var tsc = new TaskCompletionSource<string>();
        try
        {
            var value = await SecureStorage.GetAsync(key);
            tsc.TrySetResult(value);
        }
        catch (Exception e)
        {
            tsc.TrySetResult(null);
            SimpleLog.Error($"LocalStorageService.SetValueAsync error:{e}");
        }

        return await tsc.Task;
    }

    public void RemoveValue(string key)
    {
        // Neither Remove nor RemoveAll is wrapped in a try, so exceptions from secure storage
        // reach the caller here, unlike the get and set methods.
        SecureStorage.Remove(key);
    }

    public void ClearStorage()
    {
        SecureStorage.RemoveAll();
    }
}
