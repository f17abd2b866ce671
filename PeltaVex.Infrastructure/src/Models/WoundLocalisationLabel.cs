namespace PeltaVex.Infrastructure.Models;

/// <summary>
/// A localisation number on the wound body map; XPos is the centre and YPos the baseline of the
/// number, in pixels of the unscaled map.
/// </summary>
public class WoundLocalisationLabel
{
    public int Label { get; set; }
    public int XPos { get; set; }
    public int YPos { get; set; }
}
