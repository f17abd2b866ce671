namespace PeltaVex.Infrastructure.Enums
{
	/// <summary>
	/// Kept apart from Error because it is a separate outcome.
	/// </summary>
	public enum SyncResult
	{
		Success,
		NoInternetConnection,
		NoNewData,
		UnauthorizedError,
		Error,
		NoSyncRequired,
		// The data layer returns Ok where the view models test for Success: one value.
		Ok = Success,
		NoOperation
	}
}
