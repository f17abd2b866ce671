using PeltaVex.Infrastructure.Models.Base;
using SQLiteNetExtensions.Attributes;

namespace PeltaVex.Core.Models.DataBase;

/// <summary>
/// A client document from the server's document list; DocumentBytes is filled once it is
/// downloaded.
/// </summary>
public class Document : BaseItem
{
    public string Name { get; set; }

    /// <summary>
    /// The size as the server reports it.
    /// </summary>
    public long Size { get; set; }

    public DateTime LastModified { get; set; }

    /// <summary>
    /// The server's href of the document.
    /// </summary>
    public string Path { get; set; }

    [ForeignKey(typeof(Client))]
    public int ClientId { get; set; }

    public bool IsDownloaded { get; set; }

    public byte[] DocumentBytes { get; set; }
}
