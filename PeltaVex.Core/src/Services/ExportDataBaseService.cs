using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Storage;
using PeltaVex.Core.Helpers;
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Core.Services;

/// <summary>
/// The admin menu's database export: a consistent copy of the open database, zipped with AES-256
/// under <see cref="TallevioConstants.ExportDbPassword"/> into <see cref="TallevioConstants.ZipDatabasePath"/>,
/// handed to the device's share sheet so that the user can send it.
/// </summary>
public class ExportDataBaseService(IDatabaseService databaseService, ITallevioCrashlyticsService crashlyticsService)
    : IExportDataBaseService
{
    public async Task<bool> ExportDatabase()
    {
        var zipPath = TallevioConstants.ZipDatabasePath;
        var copyPath = Path.Combine(FileSystem.Current.CacheDirectory, $"export-{Guid.NewGuid():N}.db3");
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(zipPath)!);
            // The connection stays open: VACUUM INTO writes a snapshot of it through the
            // connection's own lock, so no write of the app is half in the copy.
            await databaseService.CurrentDatabaseConnection.ExecuteAsync("VACUUM INTO ?", copyPath);
            await Task.Run(() => WriteZip(copyPath, zipPath, TallevioConstants.ExportDbPassword));

            await MainThread.InvokeOnMainThreadAsync(() => Share.Default.RequestAsync(new ShareFileRequest
            {
                Title = "Export database",
                File = new ShareFile(zipPath, "application/zip"),
            }));
            return true;
        }
        catch (Exception e)
        {
            crashlyticsService.LogException("ExportDataBaseService.ExportDatabase", e);
            return false;
        }
        finally
        {
            File.Delete(copyPath);
        }
    }

    /// <summary>
    /// One entry, named like the database file, encrypted with AES-256 (an old zip tool that knows
    /// only ZipCrypto cannot open it; 7-Zip and the like can).
    /// </summary>
    private static void WriteZip(string databaseCopyPath, string zipPath, string password)
    {
        File.Delete(zipPath);
        using var database = File.OpenRead(databaseCopyPath);
        using var zip = new ZipOutputStream(File.Create(zipPath));
        zip.SetLevel(9);
        zip.Password = password;
        zip.PutNextEntry(new ZipEntry(TallevioConstants.DATABASE_FILENAME)
        {
            DateTime = DateTime.Now,
            Size = database.Length,
            AESKeySize = 256,
        });
        database.CopyTo(zip);
        zip.CloseEntry();
        zip.Finish();
    }
}
