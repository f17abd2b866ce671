using PeltaVex.Infrastructure.Models.Base;
using SQLite;

namespace PeltaVex.Core.Models.DataBase;

/// <summary>
/// A RAI service code (rai_leistungscode). Id is the server code, which AddedRaiServiceCode.RefRaiId
/// and RaiSpitexServiceCode.RaiId refer to.
/// </summary>
public class RaiServiceCode : BaseItem
{
    public string Designation { get; set; }

    /// <summary>
    /// Filled by queries that join RaiSpitexServiceCode and select its KkPos under this name.
    /// </summary>
    public int KkPos { get; set; }

    /// <summary>
    /// UI state: whether the code is checked in a selection list.
    /// </summary>
    [Ignore]
    public bool Selected { get; set; }
}
