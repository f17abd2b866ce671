/*
 * Exception type offering empty, message, and message-plus-inner constructors, all forwarding
 * straight to Exception's matching ones.
 */
using System;

namespace PeltaVex.Infrastructure.Exceptions
{
	public class UnauthorizedException : Exception
	{
		#region Ctors

		public UnauthorizedException()
		{
		}

		public UnauthorizedException(string message) : base(message)
		{
		}

		public UnauthorizedException(string message, Exception inner) : base(message, inner)
		{
		}

		#endregion
	}
}
