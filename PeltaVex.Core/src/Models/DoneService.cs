using PeltaVex.Core.Models.DataBase;

namespace PeltaVex.Core.Models;

/// <summary>
/// A done service with the RAI codes done with it (a row of the done services page).
/// </summary>
public class DoneService
{
    public Service Service { get; set; }

    public List<RaiServiceCode> Children { get; set; } = [];
}
