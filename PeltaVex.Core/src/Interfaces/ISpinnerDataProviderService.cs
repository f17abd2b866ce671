/*
 * Declares lookups for the option lists that fill spinner controls: bowel movement, fall protocol,
 * import/export, pain protocol, reserve vital value, urine test and wound documentation options,
 * all typed as SpinnerModel. Most categories have a List method and some also have a single-item
 * lookup, either by int id or by string name. GetCountOfTable returns a row count chosen by a
 * SpinnerTableType value rather than by category method.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Enums;
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Core.Interfaces;
public interface ISpinnerDataProviderService : IBaseDataProviderService, IBaseDataService
{
    /// <summary>
    /// Bowel movement values have both a lookup by id and a full list, the same pairing used by
    /// several categories below.
    /// </summary>
    Task<SpinnerModel> GetBowelmovementVitalvalueById(int id);
    Task<List<SpinnerModel>> GetBowelMovementVitalvalues();
    /// <summary>
    /// This list has no single-item lookup and is separate from the wound documentation Exsudat and
    /// Exsudation lists further down.
    /// </summary>
    Task<List<SpinnerModel>> GetExudateAmountList();
    Task<List<SpinnerModel>> GetFallprotocolAidList();
    /// <summary>
    /// Doctor and hospital are the only fall protocol categories with an id lookup, and the other
    /// fall protocol categories offer only a list.
    /// </summary>
    Task<SpinnerModel> GetFallprotocolDoctorById(int id);
    Task<List<SpinnerModel>> GetFallprotocolDoctorList();
    Task<List<SpinnerModel>> GetFallprotocolFallartList();
    Task<List<SpinnerModel>> GetFallprotocolFallcauseList();
    Task<List<SpinnerModel>> GetFallprotocolFallsiteList();
    Task<List<SpinnerModel>> GetFallprotocolFootwearList();
    Task<SpinnerModel> GetFallprotocolHospitalById(int id);
    Task<List<SpinnerModel>> GetFallprotocolHospitalList();
    Task<List<SpinnerModel>> GetFallprotocolInjurysiteList();
    Task<List<SpinnerModel>> GetFallprotocolInjurytypeList();
    Task<List<SpinnerModel>> GetFallprotocolPrecautionsList();
    Task<List<SpinnerModel>> GetFallprotocolSituationAfterList();
    Task<List<SpinnerModel>> GetImportExportExporttypeList();
    Task<List<SpinnerModel>> GetImportExportImporttypeList();
    /// <summary>
    /// Pain protocol items 1 to 11 each have a ById and a List method, declared in text order, so
    /// 10 and 11 come before 1.
    /// </summary>
    Task<SpinnerModel> GetPainprotocolItem10ById(int id);
    Task<List<SpinnerModel>> GetPainprotocolItem10List();
    Task<SpinnerModel> GetPainprotocolItem11ById(int id);
    Task<List<SpinnerModel>> GetPainprotocolItem11List();
    Task<SpinnerModel> GetPainprotocolItem1ById(int id);
    Task<List<SpinnerModel>> GetPainprotocolItem1List();
    Task<SpinnerModel> GetPainprotocolItem2ById(int id);
    Task<List<SpinnerModel>> GetPainprotocolItem2List();
    Task<SpinnerModel> GetPainprotocolItem3ById(int id);
    Task<List<SpinnerModel>> GetPainprotocolItem3List();
    Task<SpinnerModel> GetPainprotocolItem4ById(int id);
    Task<List<SpinnerModel>> GetPainprotocolItem4List();
    Task<SpinnerModel> GetPainprotocolItem5ById(int id);
    Task<List<SpinnerModel>> GetPainprotocolItem5List();
    Task<SpinnerModel> GetPainprotocolItem6ById(int id);
    Task<List<SpinnerModel>> GetPainprotocolItem6List();
    Task<SpinnerModel> GetPainprotocolItem7ById(int id);
    Task<List<SpinnerModel>> GetPainprotocolItem7List();
    Task<SpinnerModel> GetPainprotocolItem8ById(int id);
    Task<List<SpinnerModel>> GetPainprotocolItem8List();
    Task<SpinnerModel> GetPainprotocolItem9ById(int id);
    Task<List<SpinnerModel>> GetPainprotocolItem9List();
    /// <summary>
    /// Pain value and scale are list-only, with no single-item lookup.
    /// </summary>
    Task<List<SpinnerModel>> GetPainValueList();
    /// <summary>
    /// The reserve lists are named Reserve1Vitalvalues to Reserve3Vitalvalues, while their id
    /// lookups are GetVitalReserve1VitalvalueById to GetVitalReserve3VitalvalueById.
    /// </summary>
    Task<List<SpinnerModel>> GetReserve1Vitalvalues();
    Task<List<SpinnerModel>> GetReserve2Vitalvalues();
    Task<List<SpinnerModel>> GetReserve3Vitalvalues();
    Task<List<SpinnerModel>> GetScaleList();
    Task<List<SpinnerModel>> GetUrinetestBilirubinList();
    Task<List<SpinnerModel>> GetUrinetestBloodList();
    /// <summary>
    /// Expert is the only urine test category with a single-item lookup, and all other urine test
    /// categories are list-only.
    /// </summary>
    Task<SpinnerModel> GetUrinetestExpertById(int id);
    Task<List<SpinnerModel>> GetUrinetestExpertList();
    Task<List<SpinnerModel>> GetUrinetestGlucoseList();
    Task<List<SpinnerModel>> GetUrinetestHemoglobinList();
    Task<List<SpinnerModel>> GetUrinetestKetoneList();
    Task<List<SpinnerModel>> GetUrinetestLcList();
    Task<List<SpinnerModel>> GetUrinetestNitritList();
    Task<List<SpinnerModel>> GetUrinetestPhList();
    Task<List<SpinnerModel>> GetUrinetestProteinList();
    Task<List<SpinnerModel>> GetUrinetestUrobilinogenList();
    Task<SpinnerModel> GetVitalReserve1VitalvalueById(int id);
    Task<SpinnerModel> GetVitalReserve2VitalvalueById(int id);
    Task<SpinnerModel> GetVitalReserve3VitalvalueById(int id);
    /// <summary>
    /// Wound documentation lookups go by string name, except localisation and origin, which go by
    /// int id.
    /// </summary>
    Task<SpinnerModel> GetWounddocuBandageByName(string name);
    Task<List<SpinnerModel>> GetWounddocuBandageList();
    Task<List<SpinnerModel>> GetWounddocuClassificationList();
    /// <summary>
    /// Exsudat and Exsudation are two separate categories, each with its own name lookup and list.
    /// </summary>
    Task<SpinnerModel> GetWounddocuExsudatByName(string name);
    Task<SpinnerModel> GetWounddocuExsudationByName(string name);
    Task<List<SpinnerModel>> GetWounddocuExsudationList();
    Task<List<SpinnerModel>> GetWounddocuExsudatList();
    Task<SpinnerModel> GetWounddocuLocalisationById(int id);
    Task<List<SpinnerModel>> GetWounddocuLocalisationList();
    Task<SpinnerModel> GetWounddocuNutritionalCounselingByName(string name);
    Task<List<SpinnerModel>> GetWounddocuNutritionalcounselingList();
    Task<SpinnerModel> GetWounddocuOriginById(int id);
    Task<List<SpinnerModel>> GetWounddocuOriginList();
    Task<SpinnerModel> GetWounddocuPeriwoundByName(string name);
    Task<List<SpinnerModel>> GetWounddocuPeriwoundList();
    Task<SpinnerModel> GetWounddocuSkinProtectionByName(string name);
    Task<List<SpinnerModel>> GetWounddocuSkinprotectionList();
    Task<List<SpinnerModel>> GetWounddocuStadiumList();
    Task<SpinnerModel> GetWounddocuVacuumByName(string name);
    Task<List<SpinnerModel>> GetWounddocuVacuumList();
    Task<SpinnerModel> GetWounddocuWoundAreaByName(string name);
    Task<List<SpinnerModel>> GetWounddocuWoundareaList();
    Task<SpinnerModel> GetWounddocuWoundArtByName(string name);
    Task<List<SpinnerModel>> GetWounddocuWoundartList();
    /// <summary>
    /// This name lookup includes "Wound" in its name, while its list is
    /// GetWounddocuClassificationList.
    /// </summary>
    Task<SpinnerModel> GetWounddocuWoundClassificationByName(string name);
    Task<SpinnerModel> GetWounddocuWoundCleaningByName(string name);
    Task<List<SpinnerModel>> GetWounddocuWoundcleaningList();
    Task<SpinnerModel> GetWounddocuWoundDressingByName(string name);
    Task<List<SpinnerModel>> GetWounddocuWounddressingList();
    Task<SpinnerModel> GetWounddocuWoundEdgeByName(string name);
    Task<List<SpinnerModel>> GetWounddocuWoundedgeList();
    Task<SpinnerModel> GetWounddocuWoundFillerByName(string name);
    Task<List<SpinnerModel>> GetWounddocuWoundfillerList();
    Task<SpinnerModel> GetWounddocuWoundOdorByName(string name);
    Task<List<SpinnerModel>> GetWounddocuWoundodorList();
    /// <summary>
    /// Likewise pairs with GetWounddocuStadiumList even though that name lacks "Wound".
    /// </summary>
    Task<SpinnerModel> GetWounddocuWoundStadiumByName(string name);
    /// <summary>
    /// List-only, and unlike its neighbours the name has no Wounddocu prefix.
    /// </summary>
    Task<List<SpinnerModel>> GetWoundMoisteningList();
    /// <summary>
    /// Returns a count for whichever table the enum value selects.
    /// </summary>
    Task<int> GetCountOfTable(SpinnerTableType table);
}
