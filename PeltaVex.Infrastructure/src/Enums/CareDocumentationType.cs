/*
 * Kinds of care documentation, numbered implicitly from 0 in declared order.
 */
namespace PeltaVex.Infrastructure.Enums
{
	public enum CareDocumentationType
	{
		ProgressReport,
		Medication,
		CarePlanning,
		VitalValues,
		WoundDocumentation,
		FallProtocol,
		PainProtocol,
		UrineTest,
		ImportExport,
		Biography
	}
}
