using PeltaVex.Infrastructure.Models.Base;

namespace PeltaVex.Core.Models.DataBase;

/// <summary>
/// Allows a RAI code for a staff function (raicode_funktion).
/// </summary>
public class RaiCodeFunction : BaseItem
{
    public int RaiId { get; set; }

    public int Function { get; set; }
}
