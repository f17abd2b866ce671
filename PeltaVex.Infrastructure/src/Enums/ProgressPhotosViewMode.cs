/*
 * View modes for progress photos, with Preview as the default value 0.
 */
namespace PeltaVex.Infrastructure.Enums
{
	public enum ProgressPhotosViewMode
	{
		Preview,
		Edit,
		ViewEdit
	}
}
