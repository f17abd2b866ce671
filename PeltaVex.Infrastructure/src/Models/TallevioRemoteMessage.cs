namespace PeltaVex.Infrastructure.Models;

/// <summary>
/// An incoming push message; one that is not visible never produces a notice.
/// </summary>
public class TallevioRemoteMessage
{
    public bool Visibility { get; set; }
}
