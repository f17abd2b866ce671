namespace PeltaVex.Infrastructure.Enums
{
	/// <summary>
	/// Values 0 to 21 are implicit: Vvs 0-3, then WdOrigin 4 through WdNutritionalcounseling 21.
	/// </summary>
	public enum SpinnerTableType
	{
		VvsBowelmovement,
		VvsReserve1,
		VvsReserve2,
		VvsReserve3,
		WdOrigin,
		WdLocalisation,
		WdWoundart,
		WdStadium,
		WdClassification,
		WdExsudation,
		WdExsudat,
		WdWoundodor,
		WdPeriwound,
		WdWoundedge,
		WdWoundcleaning,
		WdSkinprotection,
		WdWoundfiller,
		WdWoundarea,
		WdWounddressing,
		WdBandage,
		WdVacuum,
		WdNutritionalcounseling,
		/// <summary>
		/// These explicit values sit after members numbered up to 21 and are not in numeric order.
		/// WdPainValue is 57, below WdScale at 58.
		/// </summary>
		WdScale = 58,
		WdPainValue = 57,
		WdExudateAmount = 59,
		WdWoundMoistening = 60,

		/// <summary>
		/// FpHospital 22 continues right after WdNutritionalcounseling (21). The Fp block runs to
		/// FpFallsite 31, and FpSituationAfter is 56.
		/// </summary>
		FpHospital = 22,
		FpDoctor,
		FpInjurysite,
		FpAid,
		FpPrecautions,
		FpFootwear,
		FpInjurytype,
		FpFallcause,
		FpFallart,
		FpFallsite,
		FpSituationAfter = 56,

		/// <summary>
		/// PpItem1 to PpItem11 are 32-42, Ut members are 43-53 and Ie members are 54-55. Inserting
		/// a member shifts every implicit value after it.
		/// </summary>
		PpItem1 = 32,
		PpItem2,
		PpItem3,
		PpItem4,
		PpItem5,
		PpItem6,
		PpItem7,
		PpItem8,
		PpItem9,
		PpItem10,
		PpItem11,

		Utexpert,
		UtLc,
		UtNitrit,
		UtPh,
		UtProtein,
		UtGlucose,
		UtKeton,
		UtUrobilinogen,
		UtBilirubin,
		UtBlood,
		UtHemoglobin,

		IeImporttype,
		IeExporttype
	}
}
