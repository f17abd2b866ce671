using PeltaVex.Infrastructure.Models.Base;
using SQLite;

namespace PeltaVex.Core.Models.DataBase;

/// <summary>
/// A staff member (personal). ServerId holds the staff number the settings store for the current
/// user.
/// </summary>
public class Staff : BaseItem
{
    public string Firstname { get; set; }

    public string Lastname { get; set; }

    public string Nickname { get; set; }

    /// <summary>
    /// The staff function, compared with RaiCodeFunction.Function and ServiceStaffMapping.Function.
    /// </summary>
    public int Function { get; set; }

    /// <summary>
    /// barmanid: the staff member's permission string (one digit per permission slot), which the
    /// login stores for the current user with ISettingsService.SetPermissions.
    /// </summary>
    public string BarmanId { get; set; }

    public DateTime? LastMessageDate { get; set; }

    public int NewMessagesCount { get; set; }

    [Ignore]
    public bool HasNewMessages => NewMessagesCount > 0;

    /// <summary>
    /// UI state of the chat list row.
    /// </summary>
    [Ignore]
    public bool IsExpanded { get; set; }

    /// <summary>
    /// "Lastname, Firstname", as the messenger lists the colleagues.
    /// </summary>
    [Ignore]
    public string FullNameWithComma => $"{Lastname}, {Firstname}";
}
