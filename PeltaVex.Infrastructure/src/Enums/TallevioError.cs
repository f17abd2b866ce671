/*
 * Error kinds with implicit values from 0, so inserting a member shifts every later value.
 */
namespace PeltaVex.Infrastructure.Enums
{
	public enum TallevioError
	{
		RequestTimeout,
		Error,
		HttpRequestException,
		TaskCanceledException,
		UnauthorizedException,
		AccessTokenExpired,
		Exception,
		TaskCancelled,
		Unauthorized,
		Timeout,
		DataError
	}
}
