using PeltaVex.Infrastructure.Models.Base;

namespace PeltaVex.Core.Models.DataBase;

/// <summary>
/// Push state of the device. The table is expected to hold one row.
/// </summary>
public class PushSettings : BaseItem
{
    public int Login { get; set; }
}
