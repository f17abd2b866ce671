using Microsoft.Maui.Graphics;
using PeltaVex.Infrastructure.Models.Base;
using SQLite;

namespace PeltaVex.Core.Models.DataBase;

/// <summary>
/// A catalogue service (standard_leistung). The data providers also build Service objects as
/// projection rows of a planning joined with its client, which is what the name and address
/// members are for.
/// </summary>
public class Service : BaseItem
{
    /// <summary>
    /// 0 for catalogue rows.
    /// </summary>
    public int PatientId { get; set; }

    public string Name { get; set; }

    public int KkPos { get; set; }

    /// <summary>
    /// The billing basis of the service (grundlage).
    /// </summary>
    public string Basis { get; set; }

    public string MaterialUnit { get; set; }

    /// <summary>
    /// The price as the server sends it (preis).
    /// </summary>
    public string Price { get; set; }

    public bool Billable { get; set; }

    public int TimePickerType { get; set; }

    public bool HasChildren { get; set; }

    public bool Done { get; set; }

    public bool IsNew { get; set; }

    public string Comment { get; set; }

    /// <summary>
    /// Kept as text, like AddedService.Count.
    /// </summary>
    public string Count { get; set; }

    public DateTime Date { get; set; }

    public DateTime StartTime { get; set; }

    public DateTime EndTime { get; set; }

    public int PlanId { get; set; }

    public int ServiceType { get; set; }

    public string LoggingShownDuration { get; set; }

    public string LoggingCalculatedDuration { get; set; }

    public string Firstname { get; set; }

    public string Lastname { get; set; }

    public string Street { get; set; }

    public string Zipcode { get; set; }

    public string City { get; set; }

    public string Ext1 { get; set; }

    public string Ext2 { get; set; }

    public string Ext3 { get; set; }

    public string Ext4 { get; set; }

    /// <summary>
    /// "Lastname, Firstname". Rows without a last name, such as services without a patient whose
    /// Firstname holds the service name, show Firstname alone.
    /// </summary>
    [Ignore]
    public string FullnameWithComma => string.IsNullOrEmpty(Lastname) ? Firstname : $"{Lastname}, {Firstname}";

    [Ignore]
    public string CommentText => Comment;

    /// <summary>
    /// Colour of the comment icon: gray when there is a comment, transparent (icon hidden) when
    /// there is none.
    /// </summary>
    [Ignore]
    public Color CommentColor => string.IsNullOrWhiteSpace(Comment) ? Colors.Transparent : Colors.Gray;

    // The done services page's row: times, date, the client (or, for a service without a
    // patient, the service name held in Firstname), and the labels the view model sets.
    [Ignore]
    public string StartTimeOnly => StartTime.ToString("HH:mm");

    [Ignore]
    public string EndTimeOnly => EndTime.ToString("HH:mm");

    [Ignore]
    public string DateOnly => Date.ToString("dd.MM.yyyy");

    [Ignore]
    public string Fullname => FullnameWithComma;

    [Ignore]
    public bool HasFullname => !string.IsNullOrEmpty(Fullname);

    [Ignore]
    public bool HasName => !string.IsNullOrEmpty(Name);

    [Ignore]
    public string Duration => EndTime.Subtract(StartTime).ToString(@"hh\:mm");

    [Ignore]
    public string CountText { get; set; }

    [Ignore]
    public string DurationText { get; set; }
}
