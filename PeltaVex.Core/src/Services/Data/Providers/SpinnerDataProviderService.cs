/*
 * Serves the pick-list entries of the care forms from the local database. Most public methods are
 * one-line wrappers that pass a fixed SpinnerTableType to one of three private helpers:
 * OrderedList returns a whole list, and FindValueById and FindValueByName return a single entry.
 * The localisation list, the pain value list and the row count build their own queries instead.
 * Every query starts from the base class's GetTableQuery. The class keeps no state of its own, so
 * calls need no particular order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Enums;
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Core.Services.Data.Providers;

/// <summary>
/// The pick-lists of the care forms. All lists live in the one SpinnerModel table, told apart by
/// SpinnerTableType; Id is the server id within its list. Pick-list entries hold no dates, so
/// nothing is converted from UTC here.
/// </summary>
public class SpinnerDataProviderService : BaseDataProviderService, ISpinnerDataProviderService
{
    /// <summary>
    /// Only forwards the three services to the base class; nothing is stored here.
    /// </summary>
    public SpinnerDataProviderService(ISettingsService settingsService,
        IDatabaseService databaseService,
        ITallevioCrashlyticsService tallevioCrashlyticsService) : base(settingsService, databaseService, tallevioCrashlyticsService)
    {
    }

    #region Vital values

    /// <summary>
    /// Like most lists below, these come back sorted alphabetically with blank designations kept.
    /// For example, "b", "A", "c" are returned as "A", "b", "c".
    /// </summary>
    public Task<List<SpinnerModel>> GetBowelMovementVitalvalues() => OrderedList(SpinnerTableType.VitalvaluesBowelmovement);

    public Task<List<SpinnerModel>> GetReserve1Vitalvalues() => OrderedList(SpinnerTableType.VitalvaluesVitalreserve1);

    public Task<List<SpinnerModel>> GetReserve2Vitalvalues() => OrderedList(SpinnerTableType.VitalvaluesVitalreserve2);

    public Task<List<SpinnerModel>> GetReserve3Vitalvalues() => OrderedList(SpinnerTableType.VitalvaluesVitalreserve3);

    /// <summary>
    /// A lookup for an unknown id gives an entry whose Designation is empty, so a caller can show
    /// its text without a null check.
    /// </summary>
    public Task<SpinnerModel> GetBowelmovementVitalvalueById(int id) => FindValueById(id, SpinnerTableType.VitalvaluesBowelmovement);

    public Task<SpinnerModel> GetVitalReserve1VitalvalueById(int id) => FindValueById(id, SpinnerTableType.VitalvaluesVitalreserve1);

    public Task<SpinnerModel> GetVitalReserve2VitalvalueById(int id) => FindValueById(id, SpinnerTableType.VitalvaluesVitalreserve2);

    public Task<SpinnerModel> GetVitalReserve3VitalvalueById(int id) => FindValueById(id, SpinnerTableType.VitalvaluesVitalreserve3);

    #endregion

    #region Wound documentation

    /// <summary>
    /// Origin and localisation are the only wound lists that are also looked up by id; the other
    /// wound lists are looked up by their text.
    /// </summary>
    public Task<List<SpinnerModel>> GetWounddocuOriginList() => OrderedList(SpinnerTableType.WounddokuOrigin);

    /// <summary>
    /// Localisation entries keep their server id order instead of being sorted alphabetically.
    /// </summary>
    public async Task<List<SpinnerModel>> GetWounddocuLocalisationList()
    {
        // The sort can run in SQL here because it needs no custom comparer, unlike OrderedList.
        // Blank designations are kept in this list.
        return await GetTableQuery<SpinnerModel>()
            .Where(x => x.SpinnerTableType == SpinnerTableType.WounddokuLocalisation)
            .OrderBy(x => x.Id)
            .ToListAsync();
    }

    public Task<List<SpinnerModel>> GetWounddocuWoundartList() => OrderedList(SpinnerTableType.WounddokuWoundart);

    public Task<List<SpinnerModel>> GetWounddocuStadiumList() => OrderedList(SpinnerTableType.WounddokuStadium);

    public Task<List<SpinnerModel>> GetWounddocuClassificationList() => OrderedList(SpinnerTableType.WounddokuClassification);

    /// <summary>
    /// Blank designations are left out of this list, unlike most other pick-lists.
    /// </summary>
    public Task<List<SpinnerModel>> GetWounddocuExsudationList() => OrderedList(SpinnerTableType.WounddokuExsudation, skipBlank: true);

    public Task<List<SpinnerModel>> GetWounddocuExsudatList() => OrderedList(SpinnerTableType.WounddokuExsudat);

    public Task<List<SpinnerModel>> GetWounddocuWoundodorList() => OrderedList(SpinnerTableType.WounddokuWoundOdor);

    public Task<List<SpinnerModel>> GetWounddocuPeriwoundList() => OrderedList(SpinnerTableType.WounddokuPeriwound);

    /// <summary>
    /// Blank designations are left out of this list, as for the exsudation list.
    /// </summary>
    public Task<List<SpinnerModel>> GetWounddocuWoundedgeList() => OrderedList(SpinnerTableType.WounddokuWoundedge, skipBlank: true);

    public Task<List<SpinnerModel>> GetWounddocuWoundcleaningList() => OrderedList(SpinnerTableType.WounddokuWoundcleaning);

    public Task<List<SpinnerModel>> GetWounddocuSkinprotectionList() => OrderedList(SpinnerTableType.WounddokuSkinprotection);

    public Task<List<SpinnerModel>> GetWounddocuWoundfillerList() => OrderedList(SpinnerTableType.WounddokuWoundfiller);

    public Task<List<SpinnerModel>> GetWounddocuWoundareaList() => OrderedList(SpinnerTableType.WounddokuWoundarea);

    public Task<List<SpinnerModel>> GetWounddocuWounddressingList() => OrderedList(SpinnerTableType.WounddokuWounddressing);

    public Task<List<SpinnerModel>> GetWounddocuBandageList() => OrderedList(SpinnerTableType.WounddokuBandage);

    public Task<List<SpinnerModel>> GetWounddocuVacuumList() => OrderedList(SpinnerTableType.WounddokuVacuum);

    public Task<List<SpinnerModel>> GetWounddocuNutritionalcounselingList() => OrderedList(SpinnerTableType.WounddokuNutritionalcounseling);

    public Task<List<SpinnerModel>> GetScaleList() => OrderedList(SpinnerTableType.WounddokuPainScale);

    /// <summary>
    /// Pain values are shown in server id order; the alphabetical order only decides among equal
    /// ids.
    /// </summary>
    public async Task<List<SpinnerModel>> GetPainValueList()
    {
        // This first sorts alphabetically in memory, which is the order ties keep in the next
        // step.
        var painValues = await OrderedList(SpinnerTableType.WounddokuPainValue);
        // LINQ OrderBy is a stable sort, so entries with equal ids stay in alphabetical order. For
        // example, (2,"b"), (1,"z"), (2,"a") become a, b, z after the first sort, then (1,"z"),
        // (2,"a"), (2,"b") after this one.
        return painValues.OrderBy(x => x.Id).ToList();
    }

    public Task<List<SpinnerModel>> GetExudateAmountList() => OrderedList(SpinnerTableType.WounddokuExsudateQuantity);

    public Task<List<SpinnerModel>> GetWoundMoisteningList() => OrderedList(SpinnerTableType.WounddokuWoundMoisteningTable);

    public Task<SpinnerModel> GetWounddocuOriginById(int id) => FindValueById(id, SpinnerTableType.WounddokuOrigin);

    public Task<SpinnerModel> GetWounddocuLocalisationById(int id) => FindValueById(id, SpinnerTableType.WounddokuLocalisation);

    /// <summary>
    /// Name lookups match the stored text exactly, so a name that differs in case or spacing yields
    /// the empty-designation entry. If two entries in one list share a designation, the query
    /// returns one of them.
    /// </summary>
    public Task<SpinnerModel> GetWounddocuWoundArtByName(string name) => FindValueByName(name, SpinnerTableType.WounddokuWoundart);

    public Task<SpinnerModel> GetWounddocuWoundStadiumByName(string name) => FindValueByName(name, SpinnerTableType.WounddokuStadium);

    public Task<SpinnerModel> GetWounddocuExsudationByName(string name) => FindValueByName(name, SpinnerTableType.WounddokuExsudation);

    public Task<SpinnerModel> GetWounddocuExsudatByName(string name) => FindValueByName(name, SpinnerTableType.WounddokuExsudat);

    public Task<SpinnerModel> GetWounddocuWoundOdorByName(string name) => FindValueByName(name, SpinnerTableType.WounddokuWoundOdor);

    public Task<SpinnerModel> GetWounddocuPeriwoundByName(string name) => FindValueByName(name, SpinnerTableType.WounddokuPeriwound);

    public Task<SpinnerModel> GetWounddocuWoundEdgeByName(string name) => FindValueByName(name, SpinnerTableType.WounddokuWoundedge);

    public Task<SpinnerModel> GetWounddocuWoundCleaningByName(string name) => FindValueByName(name, SpinnerTableType.WounddokuWoundcleaning);

    public Task<SpinnerModel> GetWounddocuSkinProtectionByName(string name) => FindValueByName(name, SpinnerTableType.WounddokuSkinprotection);

    public Task<SpinnerModel> GetWounddocuWoundFillerByName(string name) => FindValueByName(name, SpinnerTableType.WounddokuWoundfiller);

    public Task<SpinnerModel> GetWounddocuWoundAreaByName(string name) => FindValueByName(name, SpinnerTableType.WounddokuWoundarea);

    public Task<SpinnerModel> GetWounddocuWoundDressingByName(string name) => FindValueByName(name, SpinnerTableType.WounddokuWounddressing);

    public Task<SpinnerModel> GetWounddocuBandageByName(string name) => FindValueByName(name, SpinnerTableType.WounddokuBandage);

    public Task<SpinnerModel> GetWounddocuVacuumByName(string name) => FindValueByName(name, SpinnerTableType.WounddokuVacuum);

    public Task<SpinnerModel> GetWounddocuNutritionalCounselingByName(string name) => FindValueByName(name, SpinnerTableType.WounddokuNutritionalcounseling);

    public Task<SpinnerModel> GetWounddocuWoundClassificationByName(string name) => FindValueByName(name, SpinnerTableType.WounddokuClassification);

    #endregion

    #region Fall protocol

    /// <summary>
    /// The fall protocol lists all use the default alphabetical order and keep blank designations.
    /// </summary>
    public Task<List<SpinnerModel>> GetFallprotocolFallsiteList() => OrderedList(SpinnerTableType.FallprotocolFallsite);

    public Task<List<SpinnerModel>> GetFallprotocolFallartList() => OrderedList(SpinnerTableType.FallprotocolFallart);

    public Task<List<SpinnerModel>> GetFallprotocolFallcauseList() => OrderedList(SpinnerTableType.FallprotocolFallcause);

    public Task<List<SpinnerModel>> GetFallprotocolInjurytypeList() => OrderedList(SpinnerTableType.FallprotocolInjurytype);

    public Task<List<SpinnerModel>> GetFallprotocolSituationAfterList() => OrderedList(SpinnerTableType.FallprotocolEventAfter);

    public Task<List<SpinnerModel>> GetFallprotocolFootwearList() => OrderedList(SpinnerTableType.FallprotocolFootwear);

    public Task<List<SpinnerModel>> GetFallprotocolPrecautionsList() => OrderedList(SpinnerTableType.FallprotocolPrecautions);

    public Task<List<SpinnerModel>> GetFallprotocolAidList() => OrderedList(SpinnerTableType.FallprotocolAid);

    public Task<List<SpinnerModel>> GetFallprotocolInjurysiteList() => OrderedList(SpinnerTableType.FallprotocolInjurysite);

    public Task<List<SpinnerModel>> GetFallprotocolDoctorList() => OrderedList(SpinnerTableType.FallprotocolDoctor);

    public Task<List<SpinnerModel>> GetFallprotocolHospitalList() => OrderedList(SpinnerTableType.FallprotocolHospital);

    /// <summary>
    /// Only the doctor and hospital entries of the fall protocol can be looked up by id.
    /// </summary>
    public Task<SpinnerModel> GetFallprotocolDoctorById(int id) => FindValueById(id, SpinnerTableType.FallprotocolDoctor);

    public Task<SpinnerModel> GetFallprotocolHospitalById(int id) => FindValueById(id, SpinnerTableType.FallprotocolHospital);

    #endregion

    #region Pain protocol

    /// <summary>
    /// Each of the eleven pain protocol items has its own list type and a matching by-id lookup
    /// further down. Adding an item therefore means adding both methods with the same
    /// SpinnerTableType.
    /// </summary>
    public Task<List<SpinnerModel>> GetPainprotocolItem1List() => OrderedList(SpinnerTableType.PainprotocolItem1);

    public Task<List<SpinnerModel>> GetPainprotocolItem2List() => OrderedList(SpinnerTableType.PainprotocolItem2);

    public Task<List<SpinnerModel>> GetPainprotocolItem3List() => OrderedList(SpinnerTableType.PainprotocolItem3);

    public Task<List<SpinnerModel>> GetPainprotocolItem4List() => OrderedList(SpinnerTableType.PainprotocolItem4);

    public Task<List<SpinnerModel>> GetPainprotocolItem5List() => OrderedList(SpinnerTableType.PainprotocolItem5);

    public Task<List<SpinnerModel>> GetPainprotocolItem6List() => OrderedList(SpinnerTableType.PainprotocolItem6);

    public Task<List<SpinnerModel>> GetPainprotocolItem7List() => OrderedList(SpinnerTableType.PainprotocolItem7);

    public Task<List<SpinnerModel>> GetPainprotocolItem8List() => OrderedList(SpinnerTableType.PainprotocolItem8);

    public Task<List<SpinnerModel>> GetPainprotocolItem9List() => OrderedList(SpinnerTableType.PainprotocolItem9);

    public Task<List<SpinnerModel>> GetPainprotocolItem10List() => OrderedList(SpinnerTableType.PainprotocolItem10);

    public Task<List<SpinnerModel>> GetPainprotocolItem11List() => OrderedList(SpinnerTableType.PainprotocolItem11);

    public Task<SpinnerModel> GetPainprotocolItem1ById(int id) => FindValueById(id, SpinnerTableType.PainprotocolItem1);

    public Task<SpinnerModel> GetPainprotocolItem2ById(int id) => FindValueById(id, SpinnerTableType.PainprotocolItem2);

    public Task<SpinnerModel> GetPainprotocolItem3ById(int id) => FindValueById(id, SpinnerTableType.PainprotocolItem3);

    public Task<SpinnerModel> GetPainprotocolItem4ById(int id) => FindValueById(id, SpinnerTableType.PainprotocolItem4);

    public Task<SpinnerModel> GetPainprotocolItem5ById(int id) => FindValueById(id, SpinnerTableType.PainprotocolItem5);

    public Task<SpinnerModel> GetPainprotocolItem6ById(int id) => FindValueById(id, SpinnerTableType.PainprotocolItem6);

    public Task<SpinnerModel> GetPainprotocolItem7ById(int id) => FindValueById(id, SpinnerTableType.PainprotocolItem7);

    public Task<SpinnerModel> GetPainprotocolItem8ById(int id) => FindValueById(id, SpinnerTableType.PainprotocolItem8);

    public Task<SpinnerModel> GetPainprotocolItem9ById(int id) => FindValueById(id, SpinnerTableType.PainprotocolItem9);

    public Task<SpinnerModel> GetPainprotocolItem10ById(int id) => FindValueById(id, SpinnerTableType.PainprotocolItem10);

    public Task<SpinnerModel> GetPainprotocolItem11ById(int id) => FindValueById(id, SpinnerTableType.PainprotocolItem11);

    #endregion

    #region Urine test

    /// <summary>
    /// Of the urine test lists, only the expert list has a by-id lookup.
    /// </summary>
    public Task<List<SpinnerModel>> GetUrinetestExpertList() => OrderedList(SpinnerTableType.UrinetestExpert);

    public Task<List<SpinnerModel>> GetUrinetestLcList() => OrderedList(SpinnerTableType.UrinetestLc);

    public Task<List<SpinnerModel>> GetUrinetestNitritList() => OrderedList(SpinnerTableType.UrinetestNitrin);

    public Task<List<SpinnerModel>> GetUrinetestPhList() => OrderedList(SpinnerTableType.UrinetestPh);

    public Task<List<SpinnerModel>> GetUrinetestProteinList() => OrderedList(SpinnerTableType.UrinetestProtein);

    public Task<List<SpinnerModel>> GetUrinetestGlucoseList() => OrderedList(SpinnerTableType.UrinetestGlucose);

    public Task<List<SpinnerModel>> GetUrinetestKetoneList() => OrderedList(SpinnerTableType.UrinetestKetone);

    public Task<List<SpinnerModel>> GetUrinetestUrobilinogenList() => OrderedList(SpinnerTableType.UrinetestUrobilinogen);

    public Task<List<SpinnerModel>> GetUrinetestBilirubinList() => OrderedList(SpinnerTableType.UrinetestBilirubin);

    public Task<List<SpinnerModel>> GetUrinetestBloodList() => OrderedList(SpinnerTableType.UrinetestBlood);

    public Task<List<SpinnerModel>> GetUrinetestHemoglobinList() => OrderedList(SpinnerTableType.UrinetestHemoglobin);

    public Task<SpinnerModel> GetUrinetestExpertById(int id) => FindValueById(id, SpinnerTableType.UrinetestExpert);

    #endregion

    #region Import / export

    /// <summary>
    /// The import and export type lists share the alphabetical ordering of OrderedList.
    /// </summary>
    public Task<List<SpinnerModel>> GetImportExportImporttypeList() => OrderedList(SpinnerTableType.ImportExportImportType);

    public Task<List<SpinnerModel>> GetImportExportExporttypeList() => OrderedList(SpinnerTableType.ImportExportExportType);

    #endregion

    /// <summary>
    /// Counts the rows of one list in the database without loading them. The result is zero when
    /// nothing of that list type is stored. Blank designations are counted too, unlike the
    /// skipBlank lists.
    /// </summary>
    public async Task<int> GetCountOfTable(SpinnerTableType table)
    {
        return await GetTableQuery<SpinnerModel>()
            .Where(x => x.SpinnerTableType == table)
            .CountAsync();
    }

    #region Helpers

    /// <summary>
    /// The entries of one list, ordered by Designation, case-insensitively under the current
    /// culture. sqlite-net cannot translate a StringComparer into SQL, so the rows are read first
    /// and sorted in memory. With skipBlank, entries with a null or empty Designation are left out.
    /// </summary>
    private async Task<List<SpinnerModel>> OrderedList(SpinnerTableType table, bool skipBlank = false)
    {
        // The list type is filtered in SQL, so only the rows of the requested list are read from
        // the table.
        var query = GetTableQuery<SpinnerModel>().Where(x => x.SpinnerTableType == table);
        if (skipBlank)
        {
            // The blank check also runs in the query. A designation made only of spaces is not
            // empty, so it still passes this filter and shows up in the list.
            query = query.Where(x => x.Designation != null && x.Designation != "");
        }

        // The rows must be loaded before sorting, because the culture-aware comparer below can
        // only run in memory.
        var entries = await query.ToListAsync();

        // The order depends on the device's current culture. Case is ignored, so "apple", "Banana"
        // stay in that order, whereas an ordinal sort would put "Banana" first. When blanks are
        // kept, a null Designation sorts before every string.
        return entries.OrderBy(x => x.Designation, StringComparer.CurrentCultureIgnoreCase).ToList();
    }

    /// <summary>
    /// An unknown id yields an entry with an empty Designation, never null.
    /// </summary>
    private async Task<SpinnerModel> FindValueById(int id, SpinnerTableType table)
    {
        // Both the list type and the id must match, because an Id is only unique within its own
        // list. A lookup by id alone could return an entry from another list.
        var entry = await GetTableQuery<SpinnerModel>()
            .FirstOrDefaultAsync(x => x.SpinnerTableType == table && x.Id == id);

        // The fallback is a new object that is not added to the table. Only its Designation is
        // set; its Id and list type keep their default values.
        return entry ?? new SpinnerModel { Designation = "" };
    }

    /// <summary>
    /// Matches the Designation exactly; an unknown name yields an entry with an empty Designation,
    /// never null.
    /// </summary>
    private async Task<SpinnerModel> FindValueByName(string name, SpinnerTableType table)
    {
        // The exact comparison is evaluated in the query, so no ordering or culture rules apply
        // here, unlike the sort in OrderedList.
        var entry = await GetTableQuery<SpinnerModel>()
            .FirstOrDefaultAsync(x => x.SpinnerTableType == table && x.Designation == name);

        // Callers cannot tell a missing name from a stored entry with an empty designation; both
        // give back an empty Designation.
        return entry ?? new SpinnerModel { Designation = "" };
    }

    #endregion
}
