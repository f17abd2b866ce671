/*
 * Holds the local database's table names as string constants, each built by appending
 * EmptyRowNewLine, so every stored name ends in a carriage return. OpenDatabase initializes the
 * database at TallevioConstants.DatabasePath with BaseConstants.SQLITE_FLAGS and only then passes
 * the list from GetAllModelTypes to ValidateDataBase. TableSpinnerAllocation uses these same
 * constants as its keys and pairs each pick-list table with a SpinnerTableType, so editing a
 * constant changes both the stored name and the lookup key. Record tables such as ClientTable,
 * ProgressTable or MessageTable have no entry in that map.
 */
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Enums;
using PeltaVex.Infrastructure.Models;
using PeltaVex.Infrastructure.Helpers;
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Core.Helpers
{
    /// <summary>
    /// Table-name constants for the local database, the model types it holds and the mapping of
    /// pick-list tables to SpinnerTableType.
    /// </summary>
    public static class DataBaseHelper
    {
        /// <summary>
        /// Every table constant below ends with this carriage return, so lookups must use the
        /// constants as-is; a name without the trailing "\r" will not match.
        /// </summary>
        public const string EmptyRowNewLine = "\r";
        /// <summary>
        /// Unlike EmptyRowNewLine, this is appended to none of the table names below.
        /// </summary>
        public const string EmptyRow = "";

        /// <summary>
        /// "patient" + "\r" is the stored key, seven characters long, not six.
        /// </summary>
        public const string ClientTable = "patient" + EmptyRowNewLine;
        /// <summary>
        /// Concatenating two constants is folded at compile time, so this is the single literal
        /// "standard_leistung\r". The names therefore stay usable wherever C# requires a constant,
        /// such as case labels or attribute arguments.
        /// </summary>
        public const string ServiceTable = "standard_leistung" + EmptyRowNewLine;
        public const string ServiceStaffMappingTable = "standard_funktion" + EmptyRowNewLine;
        public const string StaffTable = "personal" + EmptyRowNewLine;
        public const string PlanningTable = "planung" + EmptyRowNewLine;
        /// <summary>
        /// RaiServiceCodeTable ("rai_leistungscode\r") and RaiSpitexServiceCodeTable
        /// ("rai_spitex_leistungscode\r") both contain "leistungscode", so a contains-check would
        /// match both; only exact comparison tells them apart.
        /// </summary>
        public const string RaiServiceDetailTable = "rai_leist_verordnung_detail" + EmptyRowNewLine;
        public const string RaiServiceCodeTable = "rai_leistungscode" + EmptyRowNewLine;
        public const string RaiCodeFunctionTable = "raicode_funktion" + EmptyRowNewLine;
        public const string RaiSpitexServiceCodeTable = "rai_spitex_leistungscode" + EmptyRowNewLine;
        /// <summary>
        /// The trailing carriage return keeps ProgressTable from being a prefix of this name:
        /// "verlauf\r" and "verlauf_textbst\r" first differ at the eighth character, '\r' against
        /// '_'.
        /// </summary>
        public const string ProgressBricksTable = "verlauf_textbst" + EmptyRowNewLine;
        public const string CarePlanningTable = "pflegeplanung" + EmptyRowNewLine;
        public const string CatchphraseTable = "schlagwort" + EmptyRowNewLine;
        public const string ProgressTable = "verlauf" + EmptyRowNewLine;
        public const string MedicationTable = "medikation" + EmptyRowNewLine;
        /// <summary>
        /// VitalvaluesTable itself is not a key of TableSpinnerAllocation, while the four vital
        /// values names after it are the first four keys there.
        /// </summary>
        public const string VitalvaluesTable = "vitalwerte" + EmptyRowNewLine;
        public const string VitalvaluesBowelmovementTable = "pdok_stuhlgang" + EmptyRowNewLine;
        /// <summary>
        /// These three names are mixed case while most others are lower case; ordinal string
        /// comparison treats them as distinct from a lower-cased spelling.
        /// </summary>
        public const string VitalvaluesVitalreserve1Table = "PdokVitalreserve1" + EmptyRowNewLine;
        /// <summary>
        /// The reserve names differ only in their digit, so each maps to its own SpinnerTableType
        /// member; swapping two constants would swap which pick list a row belongs to.
        /// </summary>
        public const string VitalvaluesVitalreserve2Table = "PdokVitalreserve2" + EmptyRowNewLine;
        public const string VitalvaluesVitalreserve3Table = "PdokVitalreserve3" + EmptyRowNewLine;
        /// <summary>
        /// WounddocuTable has no entry in TableSpinnerAllocation, while every Wounddoku constant
        /// that follows, through WounddokuWoundMoisteningTable, is a key there.
        /// </summary>
        public const string WounddocuTable = "wunddoku" + EmptyRowNewLine;
        public const string WounddokuOriginTable = "wdoku_entstehungsort" + EmptyRowNewLine;
        public const string WounddokuLocalisationTable = "wdoku_lokalisation" + EmptyRowNewLine;
        public const string WounddokuWoundartTable = "wdoku_wundart" + EmptyRowNewLine;
        public const string WounddokuStadiumTable = "wdoku_stadium" + EmptyRowNewLine;
        /// <summary>
        /// Upper-case names are kept exactly as written, since the dictionary below uses the
        /// default ordinal, case-sensitive comparer.
        /// </summary>
        public const string WounddokuClassificationTable = "KLASSIFIKATION" + EmptyRowNewLine;
        /// <summary>
        /// "EXSUDATION\r" here and "wdoku_exudat\r" on the next line are separate keys with
        /// separate values, WounddokuExsudation and WounddokuExsudat; the member names are close,
        /// so pick by the constant, not by sound.
        /// </summary>
        public const string WounddokuExsudationTable = "EXSUDATION" + EmptyRowNewLine;
        public const string WounddokuExsudatTable = "wdoku_exudat" + EmptyRowNewLine;
        public const string WounddokuWoundOdorTable = "WUNDGERUCH" + EmptyRowNewLine;
        /// <summary>
        /// The carriage return keeps this name from being a prefix of WounddokuSkinprotectionTable:
        /// "WUNDUMGEBUNG\r" and "WUNDUMGEBUNG_H\r" first differ at the thirteenth character, '\r'
        /// against '_'.
        /// </summary>
        public const string WounddokuPeriwoundTable = "WUNDUMGEBUNG" + EmptyRowNewLine;
        public const string WounddokuWoundedgeTable = "wdoku_wundrand" + EmptyRowNewLine;
        public const string WounddokuWoundcleaningTable = "WUNDREINIGUNG" + EmptyRowNewLine;
        public const string WounddokuSkinprotectionTable = "WUNDUMGEBUNG_H" + EmptyRowNewLine;
        public const string WounddokuWoundfillerTable = "WUNDFUELLER" + EmptyRowNewLine;
        public const string WounddokuWoundareaTable = "WUNDFLAECHE_BEF" + EmptyRowNewLine;
        public const string WounddokuWounddressingTable = "WUNDABDECKUNG" + EmptyRowNewLine;
        public const string WounddokuBandageTable = "VERBANDFIXIERUNG" + EmptyRowNewLine;
        public const string WounddokuVacuumTable = "VACUUMVERSIEGELUNG" + EmptyRowNewLine;
        public const string WounddokuNutritionalcounselingTable = "ERNAEHRUNG" + EmptyRowNewLine;
        /// <summary>
        /// From here the wound names switch back to lower case; the map's ordinal comparer means
        /// each must be looked up in exactly the case written here.
        /// </summary>
        public const string WounddokuPainScaleTable = "pain_scale" + EmptyRowNewLine;
        public const string WounddokuPainValueTable = "pain_value" + EmptyRowNewLine;
        public const string WounddokuExsudateQuantityTable = "exsudate_quantity" + EmptyRowNewLine;
        /// <summary>
        /// The map pairs this key with SpinnerTableType.WounddokuWoundMoisteningTable, whose name
        /// ends in Table unlike the other values, so search for that exact member when tracing it.
        /// </summary>
        public const string WounddokuWoundMoisteningTable = "wound_moistening" + EmptyRowNewLine;
        /// <summary>
        /// FallprotocolTable is not a key of TableSpinnerAllocation; every Fallprotocol constant
        /// after it, through FallprotocolEventAfterTable, is one.
        /// </summary>
        public const string FallprotocolTable = "sturzprotokoll" + EmptyRowNewLine;
        public const string FallprotocolFallsiteTable = "STURZORT" + EmptyRowNewLine;
        public const string FallprotocolFallartTable = "STURZART" + EmptyRowNewLine;
        public const string FallprotocolFallcauseTable = "STURZURSACHE" + EmptyRowNewLine;
        public const string FallprotocolInjurytypeTable = "VERLETZUNGSART" + EmptyRowNewLine;
        public const string FallprotocolFootwearTable = "SCHUHWERK" + EmptyRowNewLine;
        public const string FallprotocolPrecautionsTable = "pdok_schutzmassnahmen" + EmptyRowNewLine;
        public const string FallprotocolAidTable = "HILFSMITTEL" + EmptyRowNewLine;
        public const string FallprotocolInjurysiteTable = "pdok_verletzungsort" + EmptyRowNewLine;
        /// <summary>
        /// "arzt\r" and "spital\r" carry no fall-specific prefix, yet they are keys in the map
        /// under FallprotocolDoctor and FallprotocolHospital.
        /// </summary>
        public const string FallprotocolDoctorTable = "arzt" + EmptyRowNewLine;
        public const string FallprotocolHospitalTable = "spital" + EmptyRowNewLine;
        //Event immediately After Fall
        public const string FallprotocolEventAfterTable = "eventafter" + EmptyRowNewLine;
        /// <summary>
        /// PainprotocolTable has no map entry, while each of the eleven item tables below maps to
        /// the PainprotocolItem member with the same number.
        /// </summary>
        public const string PainprotocolTable = "schmerzprotokoll" + EmptyRowNewLine;
        public const string PainprotocolItem1Table = "sp_item1" + EmptyRowNewLine;
        public const string PainprotocolItem2Table = "sp_item2" + EmptyRowNewLine;
        public const string PainprotocolItem3Table = "sp_item3" + EmptyRowNewLine;
        public const string PainprotocolItem4Table = "sp_item4" + EmptyRowNewLine;
        public const string PainprotocolItem5Table = "sp_item5" + EmptyRowNewLine;
        public const string PainprotocolItem6Table = "sp_item6" + EmptyRowNewLine;
        public const string PainprotocolItem7Table = "sp_item7" + EmptyRowNewLine;
        public const string PainprotocolItem8Table = "sp_item8" + EmptyRowNewLine;
        public const string PainprotocolItem9Table = "sp_item9" + EmptyRowNewLine;
        /// <summary>
        /// The carriage return keeps "sp_item1" from being a prefix of the item 10 and 11 names:
        /// "sp_item1\r" and "sp_item10\r" first differ at the ninth character, '\r' against '0'.
        /// </summary>
        public const string PainprotocolItem10Table = "sp_item10" + EmptyRowNewLine;
        public const string PainprotocolItem11Table = "sp_item11" + EmptyRowNewLine;
        /// <summary>
        /// UrinetestTable has no map entry; every Urinetest constant after it, through
        /// UrinetestExpertTable, is a key.
        /// </summary>
        public const string UrinetestTable = "comburtest" + EmptyRowNewLine;
        public const string UrinetestHemoglobinTable = "pdok_haemoglobin" + EmptyRowNewLine;
        public const string UrinetestBloodTable = "pdok_blut" + EmptyRowNewLine;
        public const string UrinetestBilirubinTable = "pdok_bilirubin" + EmptyRowNewLine;
        public const string UrinetestUrobilinogenTable = "pdok_urobilinogen" + EmptyRowNewLine;
        public const string UrinetestKetoneTable = "pdok_keton" + EmptyRowNewLine;
        public const string UrinetestGlucoseTable = "pdok_glucose" + EmptyRowNewLine;
        public const string UrinetestProteinTable = "pdok_eiweiss" + EmptyRowNewLine;
        /// <summary>
        /// Unlike its neighbours, this name ends in an upper-case H, so an ordinal lookup with
        /// "pdok_ph\r" finds no entry.
        /// </summary>
        public const string UrinetestPhTable = "pdok_pH" + EmptyRowNewLine;
        public const string UrinetestNitrinTable = "pdok_nitrit" + EmptyRowNewLine;
        public const string UrinetestLcTable = "pdok_lc" + EmptyRowNewLine;
        /// <summary>
        /// This name lacks the "pdok_" prefix of the other urine test lists but is still a key,
        /// mapped to UrinetestExpert.
        /// </summary>
        public const string UrinetestExpertTable = "fachperson" + EmptyRowNewLine;
        /// <summary>
        /// ImportExportTable has no map entry; only the import type and export type tables after it
        /// are keys.
        /// </summary>
        public const string ImportExportTable = "ein_ausfuhr" + EmptyRowNewLine;
        public const string ImportExportImportTypeTable = "EINFUHRART" + EmptyRowNewLine;
        public const string ImportExportExportTypeTable = "AUSFUHRART" + EmptyRowNewLine;
        /// <summary>
        /// MessageTable is the last name defined and, like the other record tables, has no map
        /// entry.
        /// </summary>
        public const string MessageTable = "message" + EmptyRowNewLine;
        /// <summary>
        /// Returns a new list on every call, so callers may change it freely without affecting
        /// later calls.
        /// </summary>
        /// <summary>
        /// Opens the database file under the app data folder and creates or completes the table of
        /// every model type. The program's start calls it once.
        /// </summary>
        public static async Task OpenDatabase(IDatabaseService databaseService)
        {
            // This call is not awaited and returns before ValidateDataBase starts, so validation
            // always runs after initialization. Because OpenDatabase is async, an exception thrown
            // here is stored in the returned Task instead of escaping at the call, and is only
            // seen by code that awaits that Task.
            databaseService.InitializeDatabase(TallevioConstants.DatabasePath, BaseConstants.SQLITE_FLAGS);
            // The model types come from GetAllModelTypes, which builds its list anew here; a model
            // type left out of that list is not passed to ValidateDataBase.
            await databaseService.ValidateDataBase(GetAllModelTypes());
        }

        /// <summary>
        /// SpinnerModel appears once in the list rather than once per pick-list table; rows of the
        /// different pick lists are told apart by the SpinnerTableType values that
        /// TableSpinnerAllocation assigns to their table names.
        /// </summary>
        public static List<Type> GetAllModelTypes()
        {
            // This list holds every model type the local database uses; a new model type has to be
            // added here as well.
            return new List<Type>
            {
                typeof(Staff),
                typeof(Client),
                typeof(Service),
                typeof(ServiceStaffMapping),
                typeof(RaiServiceCode),
                typeof(RaiCodeFunction),
                typeof(RaiSpitexServiceCode),
                typeof(ProgressBricks),
                typeof(CarePlanning),
                typeof(Medication),
                typeof(Catchphrase),
                typeof(SpinnerModel),
                typeof(Message),
                typeof(ImageDocument),
                typeof(Document),
                typeof(AddedService),
                typeof(AddedRaiServiceCode),
                typeof(PushMessage),
                typeof(ProgressPicture),
                typeof(Progress),
                typeof(VitalValues),
                typeof(WoundDocu),
                typeof(FallProtocol),
                typeof(PainProtocol),
                typeof(Urinetest),
                typeof(Biography),
                typeof(ImportExport),
                typeof(PushSettings),
                typeof(Settings)
            };
        }

        /// <summary>
        /// Maps pick-list table names, including their trailing "\r", to the SpinnerTableType
        /// stored with each row. The field is public and not readonly, so it can be reassigned or
        /// changed at run time. A duplicate key would throw when the class is first used.
        /// </summary>
        public static Dictionary<string, SpinnerTableType> TableSpinnerAllocation = new Dictionary<string, SpinnerTableType>
        {
            {VitalvaluesBowelmovementTable, SpinnerTableType.VitalvaluesBowelmovement},
            {VitalvaluesVitalreserve1Table, SpinnerTableType.VitalvaluesVitalreserve1},
            {VitalvaluesVitalreserve2Table, SpinnerTableType.VitalvaluesVitalreserve2},
            {VitalvaluesVitalreserve3Table, SpinnerTableType.VitalvaluesVitalreserve3},

            {WounddokuVacuumTable, SpinnerTableType.WounddokuVacuum},
            {WounddokuBandageTable, SpinnerTableType.WounddokuBandage},
            {WounddokuWounddressingTable, SpinnerTableType.WounddokuWounddressing},
            {WounddokuWoundareaTable, SpinnerTableType.WounddokuWoundarea},
            {WounddokuWoundfillerTable, SpinnerTableType.WounddokuWoundfiller},
            {WounddokuSkinprotectionTable, SpinnerTableType.WounddokuSkinprotection},
            {WounddokuWoundcleaningTable, SpinnerTableType.WounddokuWoundcleaning},
            {WounddokuWoundedgeTable, SpinnerTableType.WounddokuWoundedge},
            {WounddokuWoundOdorTable, SpinnerTableType.WounddokuWoundOdor},
            {WounddokuPeriwoundTable, SpinnerTableType.WounddokuPeriwound},
            {WounddokuExsudatTable, SpinnerTableType.WounddokuExsudat},
            {WounddokuExsudationTable, SpinnerTableType.WounddokuExsudation},
            {WounddokuClassificationTable, SpinnerTableType.WounddokuClassification},
            {WounddokuStadiumTable, SpinnerTableType.WounddokuStadium},
            {WounddokuWoundartTable, SpinnerTableType.WounddokuWoundart},
            {WounddokuOriginTable, SpinnerTableType.WounddokuOrigin},
            {WounddokuNutritionalcounselingTable, SpinnerTableType.WounddokuNutritionalcounseling},
            {WounddokuLocalisationTable, SpinnerTableType.WounddokuLocalisation },
            {WounddokuPainScaleTable, SpinnerTableType.WounddokuPainScale},
            {WounddokuPainValueTable, SpinnerTableType.WounddokuPainValue},
            {WounddokuExsudateQuantityTable, SpinnerTableType.WounddokuExsudateQuantity},
            {WounddokuWoundMoisteningTable, SpinnerTableType.WounddokuWoundMoisteningTable},

            {FallprotocolFallsiteTable, SpinnerTableType.FallprotocolFallsite},
            {FallprotocolFallartTable, SpinnerTableType.FallprotocolFallart},
            {FallprotocolFallcauseTable, SpinnerTableType.FallprotocolFallcause},
            {FallprotocolInjurytypeTable, SpinnerTableType.FallprotocolInjurytype},
            {FallprotocolFootwearTable, SpinnerTableType.FallprotocolFootwear},
            {FallprotocolPrecautionsTable, SpinnerTableType.FallprotocolPrecautions},
            {FallprotocolAidTable, SpinnerTableType.FallprotocolAid},
            {FallprotocolInjurysiteTable, SpinnerTableType.FallprotocolInjurysite},
            {FallprotocolDoctorTable, SpinnerTableType.FallprotocolDoctor},
            {FallprotocolHospitalTable, SpinnerTableType.FallprotocolHospital},
            {FallprotocolEventAfterTable, SpinnerTableType.FallprotocolEventAfter},

            {PainprotocolItem1Table, SpinnerTableType.PainprotocolItem1},
            {PainprotocolItem2Table, SpinnerTableType.PainprotocolItem2},
            {PainprotocolItem3Table, SpinnerTableType.PainprotocolItem3},
            {PainprotocolItem4Table, SpinnerTableType.PainprotocolItem4},
            {PainprotocolItem5Table, SpinnerTableType.PainprotocolItem5},
            {PainprotocolItem6Table, SpinnerTableType.PainprotocolItem6},
            {PainprotocolItem7Table, SpinnerTableType.PainprotocolItem7},
            {PainprotocolItem8Table, SpinnerTableType.PainprotocolItem8},
            {PainprotocolItem9Table, SpinnerTableType.PainprotocolItem9},
            {PainprotocolItem10Table, SpinnerTableType.PainprotocolItem10},
            {PainprotocolItem11Table, SpinnerTableType.PainprotocolItem11},

            {UrinetestExpertTable, SpinnerTableType.UrinetestExpert},
            {UrinetestLcTable, SpinnerTableType.UrinetestLc},
            {UrinetestNitrinTable, SpinnerTableType.UrinetestNitrin},
            {UrinetestPhTable, SpinnerTableType.UrinetestPh},
            {UrinetestProteinTable, SpinnerTableType.UrinetestProtein},
            {UrinetestGlucoseTable, SpinnerTableType.UrinetestGlucose},
            {UrinetestKetoneTable, SpinnerTableType.UrinetestKetone},
            {UrinetestUrobilinogenTable, SpinnerTableType.UrinetestUrobilinogen},
            {UrinetestBilirubinTable, SpinnerTableType.UrinetestBilirubin},
            {UrinetestBloodTable, SpinnerTableType.UrinetestBlood},
            {UrinetestHemoglobinTable, SpinnerTableType.UrinetestHemoglobin},

            {ImportExportImportTypeTable, SpinnerTableType.ImportExportImportType},
            {ImportExportExportTypeTable, SpinnerTableType.ImportExportExportType}
        };
    }
}
