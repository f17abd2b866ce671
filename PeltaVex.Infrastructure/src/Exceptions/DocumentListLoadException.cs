/*
 * Exception type with the usual empty, message, and message-plus-inner constructors, each
 * delegating directly to the Exception base class.
 */
using System;

namespace PeltaVex.Infrastructure.Exceptions
{
	public class DocumentListLoadException : Exception
	{
		#region Ctors

		public DocumentListLoadException()
		{
		}

		public DocumentListLoadException(string message) : base(message)
		{
		}

		public DocumentListLoadException(string message, Exception inner) : base(message, inner)
		{
		}

		#endregion
	}
}
