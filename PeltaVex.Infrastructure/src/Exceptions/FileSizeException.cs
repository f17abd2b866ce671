/*
 * Exception type with empty, message and message-plus-inner constructors that all forward their
 * arguments to Exception.
 */
using System;

namespace PeltaVex.Infrastructure.Exceptions
{
	public class FileSizeException : Exception
	{
		#region Ctors

		public FileSizeException()
		{
		}

		public FileSizeException(string message) : base(message)
		{
		}

		public FileSizeException(string message, Exception inner) : base(message, inner)
		{
		}

		#endregion
	}
}
