using PeltaVex.Infrastructure.Models.Base;

namespace PeltaVex.Core.Models.DataBase;

/// <summary>
/// Links a RAI code to a catalogue service position (rai_spitex_leistungscode).
/// </summary>
public class RaiSpitexServiceCode : BaseItem
{
    public int RaiId { get; set; }

    public int KkPos { get; set; }
}
