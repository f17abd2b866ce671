namespace PeltaVex.Infrastructure.Models.Popup;

/// <summary>
/// Payload of the RAI sync progress message; receivers only react to its arrival.
/// </summary>
public class SyncRaiProgressInfo
{
}
