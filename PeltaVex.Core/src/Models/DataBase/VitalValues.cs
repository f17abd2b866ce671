using PeltaVex.Infrastructure.Models.Base;
using SQLite;

namespace PeltaVex.Core.Models.DataBase;

/// <summary>
/// One vital-signs measurement (vitalwerte). Measured values are kept as entered text; the bowel
/// movement and the vital reserves are pick-list ids.
/// </summary>
public class VitalValues : BaseItem
{
    public int PatientId { get; set; }

    public DateTime Date { get; set; }

    public string Pulse { get; set; }

    public string PulseBem { get; set; }

    public string Temperature { get; set; }

    public string TemperatureBem { get; set; }

    public string BloodpressureSys { get; set; }

    public string BloodpressureDia { get; set; }

    public string BloodpressureBem { get; set; }

    public string Bloodsugar { get; set; }

    public string BloodsugarBem { get; set; }

    public string Weight { get; set; }

    public string WeightBem { get; set; }

    public string Height { get; set; }

    public int BowelMovement { get; set; }

    public int VitalReserve1 { get; set; }

    public int VitalReserve2 { get; set; }

    public int VitalReserve3 { get; set; }

    public string VitalReserveBem { get; set; }

    public string Ext1 { get; set; }

    public string Ext2 { get; set; }

    public string Ext3 { get; set; }

    public string Initials { get; set; }

    public int StaffId { get; set; }

    public bool IsNew { get; set; }

    /// <summary>
    /// The designation of the BowelMovement pick-list entry; set for display.
    /// </summary>
    [Ignore]
    public string BowelMovementDesignation { get; set; }

    /// <summary>
    /// The pain-intensity text shown with the measurement; set for display.
    /// </summary>
    [Ignore]
    public string PainIntensityDescription { get; set; }

    [Ignore]
    public string DateToString => Date.ToString("dd.MM.yyyy HH:mm");
}
