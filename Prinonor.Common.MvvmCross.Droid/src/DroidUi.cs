/*
 * Exposes the assembly that holds this class, for callers needing a reflection handle on it.
 */
using System.Reflection;

namespace Prinonor.Common.MvvmCross.Droid
{
	public static class DroidUi
	{
		public static Assembly AssemblyReference {
			get { return typeof(DroidUi).Assembly; }
		}
	}
}
