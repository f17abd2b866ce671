using System;
using PeltaVex.Infrastructure.Enums;
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Infrastructure.EventArgs
{
	/// <summary>
	/// Carries the navigation mode to ITallevioNavigateEventArgs handlers. The mode stays settable after
	/// construction.
	/// </summary>
	public class TALLEVIONavigateEventArgs : System.EventArgs, ITallevioNavigateEventArgs
	{
		#region Properties

		public TallevioNavigationMode Mode { get; set; }

		#endregion

		#region Ctors

		public TALLEVIONavigateEventArgs(TallevioNavigationMode mode)
		{
			Mode = mode;
		}

		#endregion
	}
}
