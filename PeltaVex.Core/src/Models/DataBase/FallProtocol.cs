using PeltaVex.Infrastructure.Models.Base;
using SQLite;

namespace PeltaVex.Core.Models.DataBase;

/// <summary>
/// A fall protocol (sturzprotokoll). Pick-list answers are stored as text with a free comment
/// each; the doctor, hospital and yes/no answers are ints.
/// </summary>
public class FallProtocol : BaseItem
{
    /// <summary>
    /// The longest comment the app accepts for one field.
    /// </summary>
    public const int MaxCommentLength = 1000;

    public int PatientId { get; set; }

    /// <summary>
    /// When the protocol was entered.
    /// </summary>
    public DateTime Date { get; set; }

    public DateTime StaffDate { get; set; }

    /// <summary>
    /// When the fall happened.
    /// </summary>
    public DateTime FallTime { get; set; }

    public string Fallsite { get; set; }

    public string FallsiteComment { get; set; }

    public string Fallart { get; set; }

    public string FallartComment { get; set; }

    public string Fallcause { get; set; }

    public string FallcauseComment { get; set; }

    public string Injurytype { get; set; }

    public string InjurytypeComment { get; set; }

    public string MedicalReport { get; set; }

    public string Footwear { get; set; }

    public string FootwearComment { get; set; }

    public string Falldescription { get; set; }

    public string Bedrail { get; set; }

    public string Roll { get; set; }

    public string Injurysite { get; set; }

    public string InjurysiteComment { get; set; }

    public int Doctorinfo { get; set; }

    public int Measures { get; set; }

    public string Precautions { get; set; }

    public string PrecautionsComment { get; set; }

    public string Aid { get; set; }

    public string AidComment { get; set; }

    public int Familydoctor { get; set; }

    public int Emergencydoctor { get; set; }

    public int Hospitalization { get; set; }

    public int Hospital { get; set; }

    public int RelativesInform { get; set; }

    public string RelativesInformComment { get; set; }

    public int Witnesses { get; set; }

    public string WitnessesComment { get; set; }

    public string Ext1 { get; set; }

    public string Ext2 { get; set; }

    public string Ext3 { get; set; }

    public string Initials { get; set; }

    public int StaffId { get; set; }

    public bool IsNew { get; set; }

    /// <summary>
    /// The time of the fall.
    /// </summary>
    [Ignore]
    public string DateToString => FallTime.ToString("dd.MM.yyyy HH:mm");
}
