using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Extensions;
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Core.Services.Data.Providers;

public class WoundDocuDataProviderService : BaseDataProviderService, IWoundDocuDataProviderService
{
    public WoundDocuDataProviderService(ISettingsService settingsService,
        IDatabaseService databaseService,
        ITallevioCrashlyticsService tallevioCrashlyticsService) : base(settingsService, databaseService, tallevioCrashlyticsService)
    {
    }

    /// <summary>
    /// Newest validity start first, then by wound number and localisation, and within one wound the
    /// newest documentation first.
    /// </summary>
    public async Task<List<WoundDocu>> GetWounddocuListByClientId(int patientId)
    {
        var woundDocuList = await GetTableQuery<WoundDocu>().Where(x => x.PatientId == patientId)
            .OrderByDescending(x => x.DateFrom)
            .ThenBy(x => x.WoundNr)
            .ThenBy(x => x.Localisation)
            .ThenByDescending(x => x.Date)
            .ToListAsync();

        foreach (var woundDocu in woundDocuList)
        {
            woundDocu.DeepConvertFromUtc(TimeZoneInfo.Local);
        }

        return woundDocuList;
    }

    /// <summary>
    /// Counts every unread record for the patient, matching the rows GetWounddocuListByClientId
    /// returns.
    /// </summary>
    public async Task<int> NewWounddocuCount(int patientId)
    {
        return await GetTableQuery<WoundDocu>().Where(x => x.PatientId == patientId && !x.EntryHasBeenRead)
            .CountAsync();
    }

    public async Task<WoundDocu> GetWoundDocuById(int woundDocuId)
    {
        // Throws when no record has this id.
        var woundDocu = await GetTableQuery<WoundDocu>().FirstAsync(x => x.Id == woundDocuId);
        woundDocu.DeepConvertFromUtc(TimeZoneInfo.Local);

        return woundDocu;
    }

    /// <summary>
    /// Creates a new unread record of the same wound, dated now and assigned to the given staff
    /// member, copying the wound fields. Nothing is stored: SaveWoundDocuCopy does that. Id,
    /// ServerId, the transfer code, the sync date and the stop/deletion fields are not copied.
    /// </summary>
    public Task<WoundDocu> CopyWoundDocu(WoundDocu item, int staffId, string nickname)
    {
        var now = DateTime.Now;

        var woundDocuCopy = new WoundDocu
        {
            EntryHasBeenRead = false,
            PatientId = item.PatientId,
            Date = now,
            DateFrom = item.DateFrom,
            DateTo = item.DateTo,
            WoundHealDate = item.WoundHealDate,
            HealedInitials = item.HealedInitials,
            WoundHealing = item.WoundHealing,
            WoundNr = item.WoundNr,
            Localisation = item.Localisation,
            WoundClassification = item.WoundClassification,
            WoundType = item.WoundType,
            Area = item.Area,
            AreaUnit = item.AreaUnit,
            Depth = item.Depth,
            DepthUnit = item.DepthUnit,
            IsTasche = item.IsTasche,
            IsUnterminierung = item.IsUnterminierung,
            NekroseSt = item.NekroseSt,
            Infection = item.Infection,
            Exsudation = item.Exsudation,
            GranulationSt = item.GranulationSt,
            EpithelSt = item.EpithelSt,
            WoundOdor = item.WoundOdor,
            WoundOdorComment = item.WoundOdorComment,
            Periwound = item.Periwound,
            WoundCare = item.WoundCare,
            WoundPosX = item.WoundPosX,
            WoundPosY = item.WoundPosY,
            WoundCleaning = item.WoundCleaning,
            SkinProtection = item.SkinProtection,
            WoundFiller = item.WoundFiller,
            WoundArea = item.WoundArea,
            WoundDressing = item.WoundDressing,
            Bandage = item.Bandage,
            Vacuum = item.Vacuum,
            NutritionalCounseling = item.NutritionalCounseling,
            Others = item.Others,
            StaffId = staffId,
            Initials = nickname,
            WoundArt = item.WoundArt,
            WoundStadium = item.WoundStadium,
            Pain = item.Pain,
            Exsudat = item.Exsudat,
            WoundEdge = item.WoundEdge,
            Origin = item.Origin,
            OriginComment = item.OriginComment,
            DoctorInfo = item.DoctorInfo,
            Duration = item.Duration,
            Recurrence = item.Recurrence,
            PainScale = item.PainScale,
            PainValue = item.PainValue,
            PocketFistula = item.PocketFistula,
            WoundbedComment = item.WoundbedComment,
            ExsudateQuantity = item.ExsudateQuantity,
            EdgeProtection = item.EdgeProtection,
            WoundMoistening = item.WoundMoistening,
            BandageChangeInterval = item.BandageChangeInterval,
            Ext1 = item.Ext1,
            Ext2 = item.Ext2,
            Ext3 = item.Ext3,
            Ext4 = item.Ext4,
            Extension5 = item.Extension5,
            Extension6 = item.Extension6,
            Extension7 = item.Extension7,
            Extension8 = item.Extension8,
            Extension9 = item.Extension9,
            CurrentDate = now,
            StaffDate = now,
            IsNew = true,
            IsChanged = false
        };

        return Task.FromResult(woundDocuCopy);
    }

    /// <summary>
    /// Stores the copy and returns the stored row, converted to local time like the other readers.
    /// AddItemAsync converts the given object's dates to UTC in place.
    /// </summary>
    public async Task<WoundDocu> SaveWoundDocuCopy(WoundDocu woundDocu)
    {
        await AddItemAsync(woundDocu);

        // As in CopyCarePlanning, the copy is looked up by the last inserted row id, which relies
        // on no other insert happening on this connection between the add and this call.
        var lastId = await GetLastInsertRowId();

        // FirstAsync throws if no row has that id.
        var newWoundDocu = await GetTableQuery<WoundDocu>().FirstAsync(x => x.Id == lastId);
        newWoundDocu.DeepConvertFromUtc(TimeZoneInfo.Local);

        return newWoundDocu;
    }
}
