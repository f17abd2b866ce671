using PeltaVex.Infrastructure.Models.Base;

namespace PeltaVex.Core.Models.DataBase;

/// <summary>
/// Allows a catalogue service position for a staff function (standard_funktion).
/// </summary>
public class ServiceStaffMapping : BaseItem
{
    public int KkPos { get; set; }

    public int Function { get; set; }
}
