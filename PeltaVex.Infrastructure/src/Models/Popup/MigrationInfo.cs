namespace PeltaVex.Infrastructure.Models.Popup;

/// <summary>
/// Payload of the database migration message; receivers only react to its arrival.
/// </summary>
public class MigrationInfo
{
}
