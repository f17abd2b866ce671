/*
 * Guesses whether the app runs on an emulator by matching the build's fingerprint, model,
 * manufacturer, brand, device and product strings against known emulator markers.
 */
using System;

namespace Prinonor.Common.MvvmCross.Droid
{
	public static class Environment
	{
		/// <summary>
		/// Any single match makes this true, except that brand and device must both start with
		/// "generic" to count; the checks run again on each access.
		/// </summary>
		public static bool IsRunningOnEmulator => Android.OS.Build.Fingerprint.StartsWith("generic") 
												  || Android.OS.Build.Fingerprint.StartsWith("unknown")
												  || Android.OS.Build.Model.Contains("google_sdk")
												  || Android.OS.Build.Model.Contains("Emulator")
												  || Android.OS.Build.Model.Contains("Android SDK built for x86")                                                                                   || Android.OS.Build.Manufacturer.Contains("Genymotion")
	                                                                                   || (Android.OS.Build.Brand.StartsWith("generic") && Android.OS.Build.Device.StartsWith("generic"))
	                                                                                   || Android.OS.Build.Product == "google_sdk";
	}
}
