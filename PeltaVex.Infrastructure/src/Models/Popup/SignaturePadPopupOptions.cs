using Microsoft.Maui.Controls;

namespace PeltaVex.Infrastructure.Models.Popup;

/// <summary>
/// CurrentSignature is the signature already stored, or null when there is none.
/// </summary>
public class SignaturePadPopupOptions
{
    public ImageSource CurrentSignature { get; set; }
}

/// <summary>
/// ShouldApply with a null SignatureImage means the existing signature was removed.
/// </summary>
public class SignaturePadPopupResult
{
    public bool ShouldApply { get; set; }
    public ImageSource SignatureImage { get; set; }
}
