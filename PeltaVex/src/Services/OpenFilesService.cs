using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Models;

namespace PeltaVex.Services;

/// <summary>
/// Opens a file in another app through the device's launcher (the port of the old Android
/// OpenDocumentService): the bytes are written to a folder of their own in the cache first.
/// </summary>
public class OpenFilesService : IOpenFilesService
{
    public Task OpenWithExternalApp(Document doc) => Open(doc.Name, doc.DocumentBytes);

    public Task OpenWithExternalApp(ImageDocument attachment) =>
        attachment.ImageBytes != null ? Open(attachment.Name, attachment.ImageBytes) : Launch(attachment.GetPath());

    public Task OpenWithExternalApp(TallevioAttachment tallevioAttachment) =>
        Launch(((FileImageSource)tallevioAttachment.Image).File);

    private static Task Open(string name, byte[] bytes)
    {
        var dir = Path.Combine(FileSystem.CacheDirectory, "tallevioFiles");

        // Files from earlier opens are deleted first, so the folder holds only the document being
        // opened now.
        if (Directory.Exists(dir))
        {
            Directory.Delete(dir, true);
        }
        Directory.CreateDirectory(dir);

        var path = Path.Combine(dir, Path.GetFileName(name));
        File.WriteAllBytes(path, bytes);
        return Launch(path);
    }

    private static Task Launch(string path) =>
        Launcher.Default.OpenAsync(new OpenFileRequest(Path.GetFileName(path), new ReadOnlyFile(path)));
}
