// Stand-in for CommunityToolkit.Maui's file saver (the package is not served here). The app names
// the namespace CommunityToolkit.Maui.Storage (MainPage) for saving a file the user keeps, e.g. an
// exported database. With no save dialog here, a file is written into the folder given, or else
// into the app's data folder under "Saved"; the device stand-in may put another saver in place
// with FileSaver.SetDefault.
namespace CommunityToolkit.Maui.Storage
{
    public record FileSaverResult(string FilePath, Exception Exception)
    {
        public bool IsSuccessful => Exception == null;

        public void EnsureSuccess()
        {
            if (Exception != null)
            {
                throw Exception;
            }
        }
    }

    public interface IFileSaver
    {
        Task<FileSaverResult> SaveAsync(string initialPath, string fileName, Stream stream, CancellationToken cancellationToken = default);

        Task<FileSaverResult> SaveAsync(string fileName, Stream stream, CancellationToken cancellationToken = default);
    }

    public sealed class FileSaver : IFileSaver
    {
        private static IFileSaver _default = new FileSaver();

        public static IFileSaver Default => _default;

        public static void SetDefault(IFileSaver saver) => _default = saver ?? new FileSaver();

        public Task<FileSaverResult> SaveAsync(string fileName, Stream stream, CancellationToken cancellationToken = default) =>
            SaveAsync(Path.Combine(FileSystem.Current.AppDataDirectory, "Saved"), fileName, stream, cancellationToken);

        public async Task<FileSaverResult> SaveAsync(string initialPath, string fileName, Stream stream, CancellationToken cancellationToken = default)
        {
            try
            {
                Directory.CreateDirectory(initialPath);
                var path = Path.Combine(initialPath, Path.GetFileName(fileName));
                await using var file = File.Create(path);
                await stream.CopyToAsync(file, cancellationToken);
                return new FileSaverResult(path, null);
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                return new FileSaverResult(null, ex);
            }
        }
    }
}
