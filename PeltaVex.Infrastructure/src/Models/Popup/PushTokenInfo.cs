namespace PeltaVex.Infrastructure.Models.Popup;

/// <summary>
/// Payload of the push token message; receivers only react to its arrival.
/// </summary>
public class PushTokenInfo
{
}
