namespace PeltaVex.Core.Models.Parameters;

/// <summary>
/// Options of the popup that copies a wound documentation (the dialog service's
/// ShowWoundDocumentationCopyPopup).
/// </summary>
public class WoundDocumentationPopupOptions
{
}

/// <summary>
/// Outcome of the wound documentation popup; the dialog service returns a fresh instance when the
/// popup closes without one.
/// </summary>
public class WoundDocumentationPopupResult
{
}
