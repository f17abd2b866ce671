/*
 * Explicit numeric positions for permission areas, so reordering members keeps every value
 * unchanged.
 */
namespace PeltaVex.Infrastructure.Enums
{
	public enum PermissionPosition
	{
		Medication = 19,

		CarePlanning = 21,

		ExtendedServices = 24,

		Progresses = 32,

		SettingsPassword = 55,

		WoundDocumentation = 63,

		TALLEVIOSocial = 64,

		Biography = 65,

		VitalValues = 66,

		FallProtocol = 67,

		PainProtocol = 68,

		UrineTest = 69,

		ImportExport = 70
	}
}
