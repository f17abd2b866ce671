namespace PeltaVex.Infrastructure.Models.Api.Response;

/// <summary>
/// One downloaded file. The file API sends Data as base64 text, which Newtonsoft reads into the
/// byte array; a raw download fills Data directly.
/// </summary>
public class DownloadDataResponse : TallevioBaseResponse
{
    public byte[] Data { get; set; }
    public string FileName { get; set; }
}
