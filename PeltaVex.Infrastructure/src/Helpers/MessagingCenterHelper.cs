/*
 * Two string constants that name messages; nameof makes AppIsBusy's value exactly "AppIsBusy".
 */
namespace PeltaVex.Infrastructure.Helpers
{
    public static class MessagingCenterHelper
	{
		public const string NavigateToPageMessage = "NavigateToPageMessage";
		public const string AppIsBusy = nameof(AppIsBusy);
	}
}
