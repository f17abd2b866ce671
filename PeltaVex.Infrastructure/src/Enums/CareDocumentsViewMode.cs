/*
 * View modes for care documents; EditFromDetails separates editing entered from details.
 */
namespace PeltaVex.Infrastructure.Enums
{
	public enum CareDocumentsViewMode
	{
		Add,
		Edit,
		Details,
		EditFromDetails
	}
}
