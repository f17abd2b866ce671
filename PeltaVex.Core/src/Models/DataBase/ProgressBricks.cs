using PeltaVex.Infrastructure.Models.Base;

namespace PeltaVex.Core.Models.DataBase;

/// <summary>
/// A text brick for progress notes (verlauf_textbst).
/// </summary>
public class ProgressBricks : BaseItem
{
    public string TextBrick { get; set; }
}
