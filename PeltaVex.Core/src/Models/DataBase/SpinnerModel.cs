using PeltaVex.Infrastructure.Enums;
using SQLite;

namespace PeltaVex.Core.Models.DataBase;

/// <summary>
/// One entry of a server pick-list. All lists share this table, and their server ids collide, so a
/// row is identified by its list (SpinnerTableType) together with its Id. The table therefore has
/// its own single primary key, SpinnerKey, built from both, instead of the AutoIncrement Id of
/// BaseItem or a composite key; DeleteItemByKeyAsync&lt;SpinnerModel&gt; must be given
/// CreateKey(spinnerTableType, id).
/// </summary>
public class SpinnerModel
{
    public SpinnerModel()
    {
    }

    /// <summary>
    /// type is the server's transfer code for the entry (codtr), not the list it belongs to.
    /// </summary>
    public SpinnerModel(int id, string designation, int type, SpinnerTableType spinnerTableType)
    {
        Id = id;
        Designation = designation;
        Type = type;
        SpinnerTableType = spinnerTableType;
    }

    /// <summary>
    /// Always derived from SpinnerTableType and Id, for example "22_5" for id 5 of list 22.
    /// sqlite-net maps only properties with a public setter, so the setter exists; the value read
    /// back from the table is the one the getter builds, so it is not stored separately.
    /// </summary>
    [PrimaryKey]
    public string SpinnerKey
    {
        get => CreateKey(SpinnerTableType, Id);
        set { }
    }

    /// <summary>
    /// The server id of the entry, unique only within its list.
    /// </summary>
    public int Id { get; set; }

    public string Designation { get; set; }

    /// <summary>
    /// The server transfer code of the entry.
    /// </summary>
    public int Type { get; set; }

    /// <summary>
    /// The pick-list the entry belongs to, stored as its int value.
    /// </summary>
    [Indexed]
    public SpinnerTableType SpinnerTableType { get; set; }

    /// <summary>
    /// The number a localisation is shown and marked with on the body map; set by the wound form.
    /// </summary>
    [Ignore]
    public int Nr { get; set; }

    public static string CreateKey(SpinnerTableType spinnerTableType, int id) => $"{(int)spinnerTableType}_{id}";
}
