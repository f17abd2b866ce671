using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Enums;

namespace PeltaVex.Core.Models.Common;

/// <summary>
/// Result of downloading a client document into the database. Document is set only on success;
/// ErrorType is set only when the download itself failed.
/// </summary>
public class DownloadedDocument
{
    public bool IsSuccess { get; set; }
    public Document Document { get; set; }
    public TallevioError ErrorType { get; set; }
}
