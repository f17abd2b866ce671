namespace PeltaVex.Infrastructure.Models.Api.Response;

/// <summary>
/// Carries the name of the file the delete was for, set even when the call fails.
/// </summary>
public class DeleteFileResponse : TallevioBaseResponse
{
    public string FileName { get; set; }
}
