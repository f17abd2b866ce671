/*
 * Exception type with the three usual constructors: none, a message, or a message and an inner
 * exception, each passed unchanged to Exception.
 */
using System;

namespace PeltaVex.Infrastructure.Exceptions
{
	public class DocumentEndpointMisingException : Exception
	{
		#region Ctors

		public DocumentEndpointMisingException()
		{
		}

		public DocumentEndpointMisingException(string message) : base(message)
		{
		}

		public DocumentEndpointMisingException(string message, Exception inner) : base(message, inner)
		{
		}

		#endregion
	}
}
